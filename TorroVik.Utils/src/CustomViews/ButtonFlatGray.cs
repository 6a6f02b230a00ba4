/*
 * A Button whose only change is a fixed requested height of 40.
 */
using Xamarin.Forms;

namespace TorroVik.Utils.CustomViews
{
	public class ButtonFlatGray : Button
	{
		public ButtonFlatGray()
		{
			HeightRequest = 40;
		}
	}
}
