/*
 * Shows a title, message and two buttons whose texts the caller supplies, and forwards each
 * button's click to a settable handler, passing the popup itself as sender.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.CustomViews.Popup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AskYesOrNoPopup : ContentView
	{
		public EventHandler SaveButtonEventHandler { get; set; }
		public EventHandler CancelButtonEventHandler { get; set; }

		public AskYesOrNoPopup(string titleText, string infoText, string okButtonText, string cancelButtonText)
		{
			// This must run first, because it creates the labels and buttons set below.
			InitializeComponent();
			TitleLabel.Text = titleText;
			InfoLabel.Text = infoText;
			SaveButton.Text = okButtonText;
			CancelButton.Text = cancelButtonText;

			SaveButton.Clicked += SaveButton_Clicked;
			CancelButton.Clicked += CancelButton_Clicked;
		}

		void SaveButton_Clicked(object sender, EventArgs e)
		{
			// If no handler is assigned, the click does nothing.
			SaveButtonEventHandler?.Invoke(this, e);
		}

		void CancelButton_Clicked(object sender, EventArgs e)
		{
			CancelButtonEventHandler?.Invoke(this, e);
		}
	}
}
