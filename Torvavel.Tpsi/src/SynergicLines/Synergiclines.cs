using System.Collections.Generic;

namespace Torvavel.Synergiclines
{
    /// <summary>
    /// The synergic-line database as the storage server and the embedded backups give it (JSON):
    /// each line with its material, wire diameter, gas, process (weldingmode), property and the
    /// host parameter tables (number 1027 current, 1028 wire-feed speed ...).
    /// </summary>
    public class Synergiclines
    {
        public List<Synergicline> synergiclines = new List<Synergicline>();

        public class Synergicline
        {
            public class mapEntry
            {
                public string name;
                public float ID;
            }

            public class parTable
            {
                public uint number;
                public List<float> values = new List<float>();
            }

            public class oemEntry
            {
                public float ID;
                public List<string> licenseRequired = new List<string>();
            }

            public int humanID;
            public float weldingmode;
            public string gas;
            public string property;
            public int replacedBy;
            public bool @private;
            public List<float> powersourcesDefault = new List<float>();
            public List<mapEntry> material = new List<mapEntry>();
            public List<mapEntry> diameter = new List<mapEntry>();
            public List<oemEntry> oems = new List<oemEntry>();
            public List<parTable> hostParameter = new List<parTable>();
            public float FdMinIntermediateArc;
            public float FdMaxIntermediateArc;
        }
    }
}
