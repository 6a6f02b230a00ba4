/*
 * Holds one display title as separate English and German strings.
 */
namespace TorroVik.MigMagWizard.Model
{
	public class Display_title
	{
		public string lang_en { get; set; }
		public string lang_de { get; set; }
	}
}
