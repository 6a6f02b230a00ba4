/*
 * Moves keyboard focus along a fixed chain of entries (Name, Plant, Hall, Cell, Additional) as
 * each one is completed; completing Additional simply drops focus. Entries using OnTextChanged
 * have their angle brackets stripped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.ArcSensor
{
	public partial class SetupLocale : ContentView
	{
		public SetupLocale ()
		{
			InitializeComponent();
		}

		private void Name_Completed(object sender, EventArgs e)
		{
			Plant.Focus();
		}

		private void Plant_Completed(object sender, EventArgs e)
		{
			Hall.Focus();
		}

		private void Hall_Completed(object sender, EventArgs e)
		{
			Cell.Focus();
		}

		private void Cell_Completed(object sender, EventArgs e)
		{
			Additional.Focus();
		}

		private void Additional_Completed(object sender, EventArgs e)
		{
			Additional.Unfocus();
		}

		/// <summary>
		/// The text is stripped in place, so typing "a&lt;b&gt;" leaves "ab"; the cleaned text has
		/// no brackets, so any further change event leaves it as it is.
		/// </summary>
		private void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			(sender as Entry).Text = e.NewTextValue.Replace("<", "").Replace(">", "");
		}
	}
}
