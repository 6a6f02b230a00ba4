/*
 * Builds a login dialog page with user name, password, a remember switch and a login button,
 * placed under a full-size overlay that can show a busy indicator. Pressing the button or
 * completing the password field raises OkSelected, passing the current field values in a
 * CredentialEventArgs. ShowActivityIndicator disables the inputs while busy, and OnDisappearing
 * switches it off again. Closed is raised once each time the page is removed from its parent.
 */
using System;
using Torvavel.MCUConnect.UI;
using TorroVik.Utils.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.CustomViews
{
	/// <summary>
	/// Immutable snapshot of the three credential values, taken at the moment of submission.
	/// </summary>
	public class CredentialEventArgs : EventArgs
	{
		public readonly string Username;
		public readonly string Password;
		public readonly bool Remember;

		public CredentialEventArgs( string username, string password, bool remember )
		{
			Username = username;
			Password = password;
			Remember = remember;
		}
	}

	public class CredentialBox : ContentPage, IEntertainerPage
	{
		/// <summary>
		/// Keeps Closed from firing twice for one removal from a parent; it is reset when the page
		/// gets a parent again.
		/// </summary>
		private bool alreadClosed;

		public event CredentialHandler OkSelected;
		public event EventHandler Closed;

		private readonly Entry passEntry;
		private readonly Switch rememberValue;
		private readonly Button okButton;
		private readonly UserNameEntry userEntry;

		/// <summary>
		/// The getter reports only Indicator's running state. The setter sets all four inputs'
		/// enabled state to the opposite of value, then passes value on.
		/// </summary>
		public bool ShowActivityIndicator { get { return Indicator.IsRunning; } set { okButton.IsEnabled = !value; userEntry.IsEnabled = !value; passEntry.IsEnabled = !value; rememberValue.IsEnabled = !value; Entertainer.ShowActivityIndicator( this, value ); } }

		public ActivityIndicator Indicator { get; private set; }

		public StackLayout IndicatorLayout { get; private set; }
		public AbsoluteLayout BaseLayout { get; private set; }
		public Label SmartAlek { get; private set; }

		public CredentialBox(string title, string defaultUser, string defaultPass, bool defaultRemember)
		{
			// A missing key throws from the resource indexer; a value of another type becomes null
			// through the as cast.
			ControlTemplate s = Application.Current.Resources["SubWindowTemplate"] as ControlTemplate;

			ControlTemplate = s;

			Title = title;

			userEntry = new UserNameEntry
			{
				Text = defaultUser != null ? defaultUser : "",
				Placeholder = TorroVik.Utils.Resources.AppResources.JobUpload_Credentials_User,
				IsSpellCheckEnabled=false
			};

			passEntry = new Entry
			{
				Text = defaultPass != null ? defaultPass : "",
				IsPassword = true,
				Placeholder = TorroVik.Utils.Resources.AppResources.JobUpload_Credentials_Password,
			};

			var rememberLbl = new Label
			{
				Text = TorroVik.Utils.Resources.AppResources.JobUpload_Credentials_Remember,
				HorizontalOptions = LayoutOptions.StartAndExpand,
			};

			// Remember Me switch
			rememberValue = new Switch
			{
				IsToggled = defaultRemember,
				HorizontalOptions = LayoutOptions.End
			};

			var spaceFillRem = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = { rememberLbl, rememberValue }
			};

			var loginButtonStyle = (Style)Application.Current.Resources["Button_Blue"];
			okButton = new ButtonFlatBlue
			{
				Text = TorroVik.Utils.Resources.AppResources.JobUpload_Credentials_Login,
				WidthRequest = 100,
				Style = loginButtonStyle
			};
			okButton.Clicked += Login_Clicked;

			var spaceFillUserPassLogButton = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(0.0, 40.0, 0.0, 0.0),
				Children = { userEntry, passEntry, spaceFillRem, okButton }
			};

			// Proportional size 1,1 at the origin stretches the form over the whole
			// AbsoluteLayout. The overlay uses the same bounds and is added later, so it is drawn
			// above the form.
			AbsoluteLayout.SetLayoutFlags( spaceFillUserPassLogButton, AbsoluteLayoutFlags.SizeProportional );
			AbsoluteLayout.SetLayoutBounds( spaceFillUserPassLogButton, new Rectangle( 0, 0, 1, 1 ) );

			Indicator = new ActivityIndicator
			{
				IsRunning = false,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			SmartAlek = new Label
			{
				Text = "",
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var labelLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = { new BoxView { WidthRequest = 20, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.FillAndExpand }, SmartAlek, new BoxView { WidthRequest = 20, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.FillAndExpand } }
			};

			// ------------------------- Indicator -------------------------

			IndicatorLayout = new StackLayout
			{
				BackgroundColor = Color.FromRgba(255, 255, 255, 175),
				Orientation = StackOrientation.Vertical,
				IsVisible = false,
				Children = { new BoxView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand }, Indicator, labelLayout }
			};

			// Alpha 175 of 255 leaves the form faintly visible behind the overlay. The expanding
			// BoxView and the label layout share the spare height, which places the indicator
			// between them.
			AbsoluteLayout.SetLayoutFlags( IndicatorLayout, AbsoluteLayoutFlags.SizeProportional );
			AbsoluteLayout.SetLayoutBounds( IndicatorLayout, new Rectangle( 0, 0, 1, 1 ) );

			// ------------------------- Create AbsoluteLayoutView -------------------------

			BaseLayout = new AbsoluteLayout()
			{
				Children = { spaceFillUserPassLogButton, IndicatorLayout }
			};

			// -------------------------------------------------------------------------
			// ------------------------- Actually Create the Page ----------------------

			Content = BaseLayout;

			// initially set the focus
			if ( defaultUser == null || defaultUser.Length == 0)
			{
				// Focus goes to the first empty field: the user name if it is null or empty,
				// otherwise the password if that is empty. When both are filled, it goes back to
				// the user name.
				userEntry.Focus();
			}
			else
			if ( defaultPass == null || defaultPass.Length == 0 )
			{
				passEntry.Focus();
			}
			else
			{
				userEntry.Focus();
			}

			userEntry.Completed += ( sender, e ) =>
			{
				passEntry.Focus();
			};

			// Editing the user name clears the password. This handler is attached after the
			// defaults are assigned, so the initial password survives construction.
			userEntry.TextChanged += (sender, e) =>
			{
				passEntry.Text = "";
			};

			// Pressing return in the password field submits, the same as the login button.
			passEntry.Completed += Login_Clicked;
		}

		/// <summary>
		/// Does nothing when OkSelected has no subscribers. The fields are read here, so the event
		/// carries whatever is typed at submission time.
		/// </summary>
		protected void Login_Clicked(Object Sender, EventArgs eventArgs)
		{
			if (OkSelected != null)
			{
				OkSelected(
					this,
					new CredentialEventArgs(
						userEntry.Text,
						passEntry.Text,
						rememberValue.IsToggled
					)
				);
			}
		}


		protected override void OnParentSet()
		{
			base.OnParentSet();

			// A null Parent means the page was removed from its parent, which counts as closing.
			if (Parent == null)
			{
				if (!alreadClosed)
				{
					alreadClosed = true;

					if (Closed != null)
					{
						Closed(this, EventArgs.Empty);
					}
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
			// Hides the overlay and re-enables the inputs, so the page is not left locked if it is
			// shown again.
			ShowActivityIndicator = false;
		}
	}
}
