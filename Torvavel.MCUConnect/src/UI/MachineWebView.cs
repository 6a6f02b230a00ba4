/*
 * Exposes a platform web view to Xamarin.Forms code by passing calls and results through events
 * that each platform renderer handles. A query raises a get-value event whose argument the
 * renderer fills in, and a command raises a plain event. Renderer notifications come back through
 * the ForRendererUseOnly methods, which raise them again on the main thread. A renderer must
 * subscribe before the queries and commands are used.
 */
using System;
using Xamarin.Forms;

namespace Torvavel.MCUConnect.UI
{
    public class MachineWebViewErrorEventArgs : EventArgs
    {
        public readonly string ErrorDescription;
        public readonly int ErrorNumber;

        public MachineWebViewErrorEventArgs(string description, int number)
        {
            ErrorDescription = description;
            ErrorNumber = number;
        }
    }

    public delegate void MachineWebViewErrorEventHandler(object sender, MachineWebViewErrorEventArgs e);

    public class MachineWebViewGetValueEventArgs : EventArgs
    {
        /// <summary>
        /// Set by the renderer's handler to answer the query.
        /// </summary>
        public object Value;
    }

    public delegate void MachineWebViewGetValueEventHandler(object sender, MachineWebViewGetValueEventArgs e);

    public class MachineWebView : View
    {
        public string Uri
        {
            get
            {
                return (string)GetValue(UriProperty);
            }
            set
            {
                SetValue(UriProperty, value);
            }
        }

        /// <summary>
        /// Defaults to null and binds one way, from the source to this view.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(MachineWebView), null, BindingMode.OneWay);

        #region Functions provided by renderers

        public bool CanGoForward
        {
            get
            {
                var eventArgs = new MachineWebViewGetValueEventArgs();
                ForRendererUseOnlyCanGoForward?.Invoke(this, eventArgs);
                // The renderer's handler must set Value to a bool; with no handler, or with no
                // value set, reading the empty nullable throws InvalidOperationException.
                return (eventArgs.Value as bool?).Value;
            }
        }

        public event MachineWebViewGetValueEventHandler ForRendererUseOnlyCanGoForward;

        public bool CanGoBack
        {
            get
            {
                var eventArgs = new MachineWebViewGetValueEventArgs();
                ForRendererUseOnlyCanGoBack?.Invoke(this, eventArgs);
                // Same rule as CanGoForward: without a bool from the handler, this throws.
                return (eventArgs.Value as bool?).Value;
            }
        }

        public event MachineWebViewGetValueEventHandler ForRendererUseOnlyCanGoBack;

        public void Reload()
        {
            // The event is raised without a null check, so calling this before a renderer
            // subscribes throws NullReferenceException; GoForward and GoBack behave the same way.
            ForRendererUseOnlyReload(this, EventArgs.Empty);
        }

        public event EventHandler ForRendererUseOnlyReload;

        public void GoForward()
        {
            ForRendererUseOnlyGoForward(this, EventArgs.Empty);
        }

        public event EventHandler ForRendererUseOnlyGoForward;

        public void GoBack()
        {
            ForRendererUseOnlyGoBack(this, EventArgs.Empty);
        }

        public event EventHandler ForRendererUseOnlyGoBack;

        #endregion Functions provided by renderers

        #region Forward functions to subscribers

        // Note: To forward functions of the renderers, ForRendererUseOnlyXX functions must
        // be sent to the Device main thread with Forms.BeginInvokeOnMainThread() to avoid
        // mutual lock of the native UI thread and the Forms main thread.

        public event EventHandler LoadingStarted;

        public void ForRendererUseOnlyLoadingStarted()
        {
            // Subscribers run later on the main thread; this method does not wait for them.
            Device.BeginInvokeOnMainThread(() =>
            {
                LoadingStarted?.Invoke(this, EventArgs.Empty);
            });
        }

        public event EventHandler LoadingFinished;

        public void ForRendererUseOnlyLoadingFinished()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                LoadingFinished?.Invoke(this, EventArgs.Empty);
            });
        }

        public event MachineWebViewErrorEventHandler LoadingError;

        public void ForRendererUseOnlyLoadingError(string description, int number)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                LoadingError?.Invoke(this, new MachineWebViewErrorEventArgs(description, number));
            });
        }

        #endregion Forward functions to subscribers
    }
}
