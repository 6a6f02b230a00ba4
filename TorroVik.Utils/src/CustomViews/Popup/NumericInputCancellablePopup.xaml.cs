using System;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.CustomViews.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NumericInputCancellablePopup : ContentView
    {
        public EventHandler SaveButtonEventHandler { get; set; }
        public EventHandler CancelButtonEventHandler { get; set; }
        public string TextInputResult { get; set; }

        internal void setEntryFocus() {
            InputEntry.Focus();
        }

        public NumericInputCancellablePopup(string titleText, string saveButtonText, string cancelButtonText, string preInput, float minValue, float maxValue)
        {
            //Popup constructor
            InitializeComponent();

            //Assign Save button behaviour
            SaveButton.Clicked += Save_Clicked;

            //Assign Cancel button behaviour
            CancelButton.Clicked += CancelButton_Clicked;

            //Assign input entry behaviour
            InputEntry.TextChanged += InputEntry_TextChanged;
            InputEntry.Completed += Save_Clicked;

            //Set the title text and the initial input
            TitleLabel.Text = titleText;
            InputEntry.Text = preInput;

            //Button Text
            SaveButton.Text = saveButtonText;
            CancelButton.Text = cancelButtonText;
        }

        void Save_Clicked(object sender, EventArgs e)
        {
            //Invoke the event handler, if it exists
            SaveButtonEventHandler?.Invoke(this, e);
        }

        void CancelButton_Clicked(object sender, EventArgs e)
        {
            //Invoke the event handler, if it exists
            CancelButtonEventHandler?.Invoke(this, e);
        }

        void InputEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            //Remove the / symbol from the entry
            InputEntry.Text = InputEntry.Text.Replace("/", "");

            TextInputResult = InputEntry.Text;
        }
    }
}
