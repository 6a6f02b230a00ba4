/*
 * Builds a yes/no popup whose title, info text and button captions come from the constructor, and
 * whose button clicks are passed on to the caller through two public handlers. A tap on the link
 * area tries to open the given address with the platform launcher.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.CustomViews.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AskYesOrNoPopupWithHtmlLabels : ContentView
    {
        /// <summary>
        /// Both handlers receive this popup as sender and the button's original event args; if a
        /// handler is unset, its click does nothing.
        /// </summary>
        public EventHandler SaveButtonEventHandler { get; set; }
        public EventHandler CancelButtonEventHandler { get; set; }

        public AskYesOrNoPopupWithHtmlLabels(string titleText, string infoText, string okButtonText, string cancelButtonText, string linkToOpen)
        {
            InitializeComponent();

            TitleLabel.Text = titleText;
            InfoLabel.Text = infoText;
            SaveButton.Text = okButtonText;
            CancelButton.Text = cancelButtonText;

            SaveButton.Clicked += SaveButton_Clicked;
            CancelButton.Clicked += CancelButton_Clicked;

            // The lambda captures linkToOpen, so every tap parses that same string again.
            TapLink.Tapped += (a, b) => { OpenLink(linkToOpen); };
        }

        private void OpenLink(string linkToOpen)
        {
            // Null, relative or malformed strings make TryCreate return false, and the tap is
            // ignored.
            if (Uri.TryCreate(linkToOpen, UriKind.Absolute, out Uri uri))
                Launcher.OpenAsync(uri);
        }

        private void SaveButton_Clicked(object sender, EventArgs e)
        {
            SaveButtonEventHandler?.Invoke(this, e);
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButtonEventHandler?.Invoke(this, e);
        }
    }
}
