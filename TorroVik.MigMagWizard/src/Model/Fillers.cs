/*
 * Filler holds an id and two norm strings, and Fillers gathers a list of them under an id and a
 * display title.
 */
using System.Collections.Generic;

namespace TorroVik.MigMagWizard.Model
{
	public class Filler
	{
		public string id { get; set; }
		public string norm_aws { get; set; }
		public string norm_en { get; set; }
	}

	public class Fillers
	{
		public string id { get; set; }
		public Display_title display_title { get; set; }  
		public List<Filler> list { get; set; }
	}

	

	
}
