/*
 * Plain data holder with field-backed properties: three name strings, a key, a file name, two link
 * strings and two diameter values, one of them named imperial. Every getter and setter only reads
 * or writes its own backing field, with no checks or conversion. Because of that, diameter and
 * diameterImperial are never derived from or kept in step with each other.
 */
namespace TorroVik.MigMagWizard.Model
{
    public class QrFiller
    {

		string _cname;
        string _pname;
        string _sname;
		double _diameter;
        double _diameterImperial;
        string _fname;
		string _key;

        string _link_en;
        string _link_de;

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

		public string sname
		{
			get { return _sname; }
			set { _sname = value; }
		}

		public double diameter
		{
			get { return _diameter; }
			set { _diameter = value; }
		}

		public double diameterImperial
		{
			get { return _diameterImperial; }
			set { _diameterImperial = value; }
		}

		public string fname
		{
			get { return _fname; }
			set { _fname = value; }
		}

		public string key
		{
			get { return _key; }
			set { _key = value; }
		}

		public string link_en
		{
			get { return _link_en; }
			set { _link_en = value; }
		}

		public string link_de
		{
			get { return _link_de; }
			set { _link_de = value; }
		}
	}
}
