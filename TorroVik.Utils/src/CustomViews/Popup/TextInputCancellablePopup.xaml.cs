/*
 * A Xamarin.Forms view with a title, a text entry, save and cancel buttons and a validation label.
 * The constructor fills in the texts and wires the buttons and the entry's Completed event to the
 * public handlers, which receive the popup itself. Each text change strips slashes and copies the
 * text into TextInputResult, and the bindable property shows or hides the label.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.CustomViews.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextInputCancellablePopup : ContentView
    {
        public EventHandler SaveButtonEventHandler { get; set; }
        public EventHandler CancelButtonEventHandler { get; set; }

        /// <summary>
        /// Variable to hold the user input value.
        /// Note: Initialized to the PreInput of constructor in case the user does not change the value.
        /// </summary>
        public string TextInputResult { get; set; }

        /// <summary>
        /// Boolean we use to toggle the validation label.
        /// </summary>
        public bool IsValidationLabelVisible 
        { 
            get => (bool)GetValue(IsValidationLabelVisibleProperty);
            set => SetValue(IsValidationLabelVisibleProperty, value);
        }
        public static readonly BindableProperty IsValidationLabelVisibleProperty =
            BindableProperty.Create(propertyName: "IsValidationLabelVisible", returnType: typeof(bool), declaringType: typeof(TextInputCancellablePopup), defaultValue: false, defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) =>
            {
                // The label's visibility follows the property's new value, so binding code can
                // toggle the message without reaching into the view.
                if ((bool)newValue)
                {
                    ((TextInputCancellablePopup)bindable).ValidationLabel.IsVisible = true;
                }
                else
                {
                    ((TextInputCancellablePopup)bindable).ValidationLabel.IsVisible = false;
                }
            });

        /// <summary>
        /// Internal, so only code in this assembly can move keyboard focus to the entry.
        /// </summary>
        internal void setEntryFocus()
        {
            InputEntry.Focus();
        }

        public TextInputCancellablePopup(string titleText, string placeHolderText, string saveButtonText, string cancelButtonText, string validationText, string preInput, int maxEntryLength)
        {
            InitializeComponent();

            SaveButton.Clicked += Save_Clicked;
            CancelButton.Clicked += CancelButton_Clicked;
            // This is attached before the preset text is assigned, so that assignment raises
            // TextChanged and seeds TextInputResult with preInput.
            InputEntry.TextChanged += InputEntry_TextChanged;
            // Pressing return in the entry acts the same as tapping save.
            InputEntry.Completed += Save_Clicked;

            TitleLabel.Text = titleText;
            InputEntry.Placeholder = placeHolderText;
            InputEntry.Text = preInput;
            // A negative length leaves the entry's default MaxLength; zero is applied.
            if (maxEntryLength >= 0)
            {
                InputEntry.MaxLength = maxEntryLength;
            }
            SaveButton.Text = saveButtonText;
            CancelButton.Text = cancelButtonText;
            ValidationLabel.Text = validationText;
        }

        private void Save_Clicked(object sender, EventArgs e)
        {
            // The popup is passed as sender, so a handler can read TextInputResult from it.
            SaveButtonEventHandler?.Invoke(this, e);
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButtonEventHandler?.Invoke(this, e);
        }

        private void InputEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Assigning Text raises TextChanged again, but the second pass finds no slash and
            // stops: "a/b" becomes "ab".
            InputEntry.Text = InputEntry.Text.Replace("/", "");
            TextInputResult = InputEntry.Text;
        }
    }
}
