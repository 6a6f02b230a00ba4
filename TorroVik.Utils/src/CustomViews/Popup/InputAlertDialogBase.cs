/*
 * Hosts any view in a popup page over a translucent black backdrop; PageClosedTask completes once
 * some caller sets a result on the completion source.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace TorroVik.Utils.CustomViews.Popup
{
    public class InputAlertDialogBase<T>
        : PopupPage
    {
        public Task<T> PageClosedTask
        {
            get { return PageClosedTaskCompletionSource.Task; }
        }

        public TaskCompletionSource<T> PageClosedTaskCompletionSource { get; set; }

        public InputAlertDialogBase(View contentBody)
        {
            Content = contentBody;
            
            PageClosedTaskCompletionSource = new TaskCompletionSource<T>();
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }
        
        /// <summary>
        /// Returning true consumes the back press, keeping the popup open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
    }
}
