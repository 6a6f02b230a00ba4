/*
 * Page that shows a machine's HTTPS web interface, either in an embedded web view or, on Android,
 * in the external browser with a hint label in its place. An Android page is kept in a static
 * field, so OnResumeDroid can remove it from navigation once called. The object that the machine
 * connection returns for its TCP endpoint is held until another machine is loaded or the page is
 * disposed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;

using Xamarin.Forms;

namespace Torvavel.MCUConnect.UI
{
	/// <summary>
	/// Xamarin.Forms browser for MCU-Web-Pages.
	/// </summary>
	public partial class MachineBrowser:
		ContentPage,
		IDisposable
	{
		IDisposable connectionHolder = null;

		private MachineBrowser(ControlTemplate controlTemplate)
		{
			InitializeComponent();// adds controls to obj, eg WebView
			if (controlTemplate != null)
			{
				ControlTemplate = controlTemplate;
			}
		}

		/// <summary>
		/// Instantiates a browser on the machine's web page.
		/// </summary>
		/// <param name="machineConnection">
		/// </param>
		public MachineBrowser(MachineConnection machineConnection)
			: this(machineConnection, null)
		{
		}

		/// <summary>
		/// Instantiates a browser on the machine's web page.
		/// </summary>
		/// <param name="machineConnection">
		/// </param>
		public MachineBrowser(MachineConnection machineConnection, ControlTemplate controlTemplate)
			: this(controlTemplate)
		{
			LoadMachinePage(machineConnection);
		}

		/// <summary>
		/// Instantiates a browser on a given address.
		/// </summary>
		/// <param name="uri">
		/// Http Uri.
		/// </param>
		public MachineBrowser(string uri)
			: this(uri, null)
		{
		}

		/// <summary>
		/// Instantiates a browser on a given address.
		/// </summary>
		/// <param name="uri">
		/// Http Uri.
		/// </param>
		public MachineBrowser(string uri, ControlTemplate controlTemplate)
			: this(controlTemplate)
		{
			LoadMachinePage(uri);
		}

		public void LoadMachinePage(MachineConnection machineConnection)
		{
			// The previous machine's holder is released before the new endpoint is requested, so
			// at most one is kept.
			if (connectionHolder != null)
			{
				connectionHolder.Dispose();
			}

			IPEndPoint e;
			connectionHolder = machineConnection.GetTCPEndPoint(MachineConnection.DefaultHTTPSPort, out e);
			var addrString = string.Format("https://{0}:{1}", e.Address, e.Port);
			Title = machineConnection.Name;

			LoadMachinePage(addrString);

			this.BindingContext = machineConnection;
			// The binding replaces the fixed Title, so later Name changes update the page title.
			this.SetBinding(TitleProperty, new Binding("Name"));
		}

		public void LoadMachinePage(string uri)
		{
			if (Device.RuntimePlatform == "Android")
			{
				var name = DependencyService.Get<IMachineConnectionHelper>().DefaultBrowserName();
				ExternalBrowserHint.Text = (!string.IsNullOrEmpty(name) ? name : "Browser") + "...";
				ExternalBrowserHint.IsVisible = true;
				WebView.IsVisible = false;
				Device.OpenUri(new Uri(uri));
				// Only the most recent page is remembered; a later Android load replaces it.
				toCloseWhenResumeDroid = this;
			}
			else
			{
				WebView.IsVisible = true;
				WebView.Uri = uri;
				ExternalBrowserHint.IsVisible = false;
			}
		}

		public static void OnResumeDroid()
		{
			if (toCloseWhenResumeDroid != null)
			{
				var navigation = toCloseWhenResumeDroid.Navigation;
				if (navigation != null)
				{
					navigation.RemovePage(toCloseWhenResumeDroid);
				}
				toCloseWhenResumeDroid = null;
			}
		}

		static MachineBrowser toCloseWhenResumeDroid = null;

		private void Handle_Reload_Clicked(object sender, EventArgs e)
		{
			WebView.Reload();
		}

		public event EventHandler<EventArgs> Closed;

		protected override void OnParentSet()
		{
			base.OnParentSet();
			// A null Parent means the page has been removed from its parent, and this is reported
			// to Closed subscribers.
			if (Parent == null)
			{
				if (Closed != null)
				{
					Closed(this, EventArgs.Empty);
				}
			}
		}

		#region IDisposable implementation
		[SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Not relevant")]
		public void Dispose()
		{
			Dispose(true);
		}

		protected void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (connectionHolder != null)
				{
					connectionHolder.Dispose();
					connectionHolder = null;
				}
				// Clearing the Uri empties the embedded web view.
				WebView.Uri = "";
			}
		}
		#endregion
	}
}
