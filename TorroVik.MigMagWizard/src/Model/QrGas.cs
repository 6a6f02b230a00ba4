/*
 * Plain data holder for three name strings, a key and a file name, each property only reading or
 * writing its backing field with no checks.
 */
namespace TorroVik.MigMagWizard.Model
{
	public class QrGas
	{
		string _cname;
		string _pname;
		string _key;
		string _fname;
		string _sname;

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

		public string fname
		{
			get { return _fname; }
			set { _fname = value; }
		}

		public string sname
		{
			get { return _sname; }
			set { _sname = value; }
		}
	}
}
