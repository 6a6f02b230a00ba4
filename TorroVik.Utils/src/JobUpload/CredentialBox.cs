/*
 * Shows a login form with a user name entry, a password entry and a remember switch. When the
 * login button is clicked or the password entry is completed, it raises OkSelected with those
 * three values. It raises Closed once when the page is detached from its parent.
 * ShowActivityIndicator locks the inputs while work runs and is switched off again when the page
 * disappears. The form and a translucent loading overlay both fill a shared AbsoluteLayout, with
 * the overlay stacked on top.
 */
using TorroVik.Utils.Resources;
using Xamarin.Forms;
using TorroVik.Utils.CustomViews;
using System;
using Torvavel.MCUConnect.UI;

namespace TorroVik.Utils.JobUpload
{
    public class CredentialEventArgs : EventArgs
    {
        public readonly string Username;
        public readonly string Password;
        public readonly bool Remember;

        public CredentialEventArgs(string username, string password, bool remember)
        {
            Username = username;
            Password = password;
            Remember = remember;
        }
    }
    public class CredentialBox : ContentPage
    {
        /// <summary>
        /// Makes Closed fire only once per detachment: it is set when Closed is raised and cleared
        /// when the page gets a parent again, so a reused page can raise Closed again.
        /// </summary>
        private bool alreadClosed;

        private readonly Button okButton;
        private readonly UserNameEntry userEntry;
        private readonly Entry passEntry;
        private readonly Switch rememberValue;
        private readonly ActivityIndicator indicator;

        public event CredentialHandler OkSelected;
        public event EventHandler Closed;
        /// <summary>
        /// The getter reports the indicator's IsRunning, so it reflects whatever state
        /// Entertainer.ShowActivityIndicator leaves. The setter disables the button, both entries
        /// and the switch while true and re-enables them while false.
        /// </summary>
        public bool ShowActivityIndicator
        {
            get { return indicator.IsRunning; }
            set
            {
                okButton.IsEnabled = !value;
                userEntry.IsEnabled = !value;
                passEntry.IsEnabled = !value;
                rememberValue.IsEnabled = !value;
                Entertainer.ShowActivityIndicator(indicator, value);
            }
        }

        public CredentialBox(string title, string defaultUser, String defaultPass, bool defaultRemember)
        {
            // The "as" cast yields null when the resource is not a ControlTemplate, so the page
            // then has no template.
            ControlTemplate = Application.Current.Resources["SubWindowTemplate"] as ControlTemplate;
            Title = title;
            // Null defaults become empty strings, so the entries start blank instead of holding
            // null text.
            userEntry = new UserNameEntry { Text = defaultUser ?? "", Placeholder = AppResources.JobUpload_Credentials_User, IsSpellCheckEnabled = false };
            passEntry = new Entry { Text = defaultPass ?? "", IsPassword = true, Placeholder = AppResources.JobUpload_Credentials_Password };
            Label rememberLabel = new Label { Text = AppResources.JobUpload_Credentials_Remember, HorizontalOptions= LayoutOptions.StartAndExpand };
            rememberValue = new Switch { IsToggled = defaultRemember, HorizontalOptions = LayoutOptions.End };
            StackLayout rememberLayout = new StackLayout{
                Orientation = StackOrientation.Horizontal,
                Children ={ rememberLabel, rememberValue }
             };
            // A direct cast, so a resource under this key that is not a Style throws
            // InvalidCastException.
            var buttonStyle = (Style)Application.Current.Resources["Button_Blue"];
            okButton = new ButtonFlatBlue { Text = AppResources.JobUpload_Credentials_Login, WidthRequest = 100, Style = buttonStyle };
            okButton.Clicked += Login_Clicked;

            StackLayout contentLayout = new StackLayout
            {
                Padding = new Thickness(0, 40, 0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = {
                    userEntry,
                    passEntry,
                    rememberLayout,
                    okButton
                }
            };
            // SizeProportional with bounds (0, 0, 1, 1) pins the layout at the origin and makes it
            // 100% of the AbsoluteLayout's width and height. The overlay below uses the same
            // bounds to cover the form exactly.
            AbsoluteLayout.SetLayoutFlags(contentLayout, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(contentLayout, new Rectangle(0, 0, 1, 1));

            indicator = new ActivityIndicator { IsRunning = false, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            Label rightLabel = new Label { Text = "", HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            StackLayout rightRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    new BoxView{HorizontalOptions=LayoutOptions.Start, VerticalOptions=LayoutOptions.FillAndExpand, WidthRequest=20 },
                    rightLabel,
                    new BoxView{ HorizontalOptions=LayoutOptions.End, VerticalOptions=LayoutOptions.FillAndExpand, WidthRequest=20 }
                }
            };
            StackLayout loadingLayout = new StackLayout
            {
                BackgroundColor = Color.FromRgba(255, 255, 255, 175),
                Orientation = StackOrientation.Vertical,
                IsVisible = false,
                Children = {
                    new BoxView(){ HorizontalOptions=LayoutOptions.FillAndExpand, VerticalOptions=LayoutOptions.FillAndExpand},
                    indicator,
                    rightRow
                }
            };
            AbsoluteLayout.SetLayoutFlags(loadingLayout, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(loadingLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout absolute_layout = new AbsoluteLayout();
            absolute_layout.Children.Add(contentLayout);
            // Added after contentLayout, so the overlay is drawn above the form.
            absolute_layout.Children.Add(loadingLayout);

            Content = absolute_layout;
            // Focus choice: with no user name the user entry gets focus; with a user name but no
            // password the password entry gets focus; with both filled the user entry gets focus.
            if (defaultUser == null || defaultUser.Length == 0)
            {
                userEntry.Focus();
            }
            else if (defaultPass == null || defaultPass.Length == 0)
            {
                passEntry.Focus();
            }
            else
            {
                userEntry.Focus();
            }

            // Pressing return in the user entry moves to the password entry. Pressing return in
            // the password entry submits, just like the login button.
            userEntry.Completed += (o, e) => { passEntry.Focus();};
            passEntry.Completed += Login_Clicked;
        }
        protected void Login_Clicked(Object Sender, EventArgs eventArgs)
        {
            // Sends the current texts and switch state as they are, including empty strings,
            // without checking them. Nothing happens if OkSelected has no subscriber.
            OkSelected?.Invoke(this, new CredentialEventArgs(userEntry.Text, passEntry.Text, rememberValue.IsToggled));
        }
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null Parent means the page was removed. The flag stops a repeated null assignment
            // from raising Closed twice.
            if(Parent==null)
            {
                if(!alreadClosed)
                {
                    alreadClosed = true;
                    Closed?.Invoke(this, EventArgs.Empty);
                }
            }
            else
            {
                alreadClosed = false;
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clears busy mode when the page leaves the screen, so the inputs are enabled if the
            // page is shown again.
            ShowActivityIndicator = false;
        }
    }

    public delegate void CredentialHandler(object sender, CredentialEventArgs eventArgs);
}
