/*
 * A Frame subclass whose empty constructor adds no behavior.
 */
using Xamarin.Forms;
using TorroVik.Utils;
using TorroVik.Utils.Extensions;

namespace TorroVik.Utils.CustomViews
{
	public class BlueFilledFrame:Frame
	{ 
		public BlueFilledFrame()
			
		{


		}
	}
}
