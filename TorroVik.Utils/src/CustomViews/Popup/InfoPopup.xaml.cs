/*
 * Builds a popup body with a title, a message and one button, and passes the button's click on to
 * whatever handler a caller stores in SaveButtonEventHandler, with this view as sender. Both
 * constructors load the XAML before filling any label. The four-argument form also shows a mail
 * label that opens a mailto link when tapped.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.CustomViews.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPopup : ContentView
    {
        /// <summary>
        /// If nothing is assigned when the button is clicked, the click is ignored.
        /// </summary>
        public EventHandler SaveButtonEventHandler { get; set; }

        public InfoPopup(string titleText, string infoText, string okButtonText)
        {
            InitializeComponent();
            setStandardInfo(titleText, infoText, okButtonText);            
        }

        private void setStandardInfo(string titleText, string infoText, string okButtonText)
        {
            TitleLabel.Text = titleText;
            InfoLabel.Text = infoText;
            SaveButton.Text = okButtonText;
            SaveButton.Clicked += SaveButton_Clicked;
        }

        public InfoPopup(string titleText, string infoText, string okButtonText, string optionalMail)
        {
            InitializeComponent();
            setStandardInfo(titleText, infoText, okButtonText);
            MailLabel.IsVisible = true;
            MailLabel.Text = optionalMail;
            var hyperlinkRecognizer = new TapGestureRecognizer();
            hyperlinkRecognizer.Tapped += (s, e) =>
            {
                // The address comes from the tapped label's current text, not from optionalMail.
                var text = s as LabelHtml;
                _ = Launcher.OpenAsync(new Uri("mailto:"+text.Text));
            };
            MailLabel.GestureRecognizers.Add(hyperlinkRecognizer);
        }
        
        void SaveButton_Clicked(object sender, EventArgs e)
        {
            SaveButtonEventHandler?.Invoke(this, e);
        }
    }
}
