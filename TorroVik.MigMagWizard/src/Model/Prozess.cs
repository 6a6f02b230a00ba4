/*
 * Pairs a property string with an integer id and a list of parTable entries. The constructor sets
 * all three, and each stays writable afterwards through its public setter.
 */
using static Torvavel.Synergiclines.Synergiclines.Synergicline;
using System.Collections.Generic;

namespace TorroVik.MigMagWizard.Model
{
    class Prozess
    {
        public Prozess(string property, int humanID, List<parTable> hostParameter)
        {
            Property = property;
            KennlinienID = humanID;
            HostParameter = hostParameter;
        }

        public string Property { get; set; }

		public int KennlinienID { get; set; }

		public List<parTable> HostParameter { get; set; }
	}
}
