/*
 * Plain data holder with field-backed properties: names, a key, reference and default minimum and
 * maximum integers, a list of reference wire strings and a default thickness. Each min and max
 * pair is two separate fields, and nothing enforces that the minimum stays at or below the
 * maximum.
 */
using System.Collections.Generic;

namespace TorroVik.MigMagWizard.Model
{
    public class QrMaterial
    {
        string _cname;
        string _pname;
        string _key;

		int _tmin_reference;
		int _tmax_reference;
		int _tmin_default;
		int _tmax_default;

		public string cname
		{
			get { return _cname; }
			set { _cname = value; }
		}

		public string pname
		{
			get { return _pname; }
			set { _pname = value; }
		}

		public string key
		{
			get { return _key; }
			set { _key = value; }
		}

		public int tmin_reference
		{
			get { return _tmin_reference; }
			set { _tmin_reference = value; }
		}

		public int tmax_reference
		{
			get { return _tmax_reference; }
			set { _tmax_reference = value; }
		}

		public int tmin_default
		{
			get { return _tmin_default; }
			set { _tmin_default = value; }
		}

		public int tmax_default
		{
			get { return _tmax_default; }
			set { _tmax_default = value; }
		}

		/// <summary>
		/// Returns the key property's value, which is null until key is set.
		/// </summary>
		public string getKey()
		{
			return key;
		}

		List<string> _reference_wire;
		public List<string> reference_wire
        {
			get { return _reference_wire; }
            set { _reference_wire = value; }
        }

        double _defaultThickness;
        public double defaultThickness
        {
            get { return _defaultThickness; }
            set { _defaultThickness = value; }
        }
    }
}
