using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace TorroVik.Utils.CustomViews.Popup
{
    public class PopupHelper
    {
        public PopupHelper()
        {
        }


        /// <summary>
        /// Opens a customizable popup with a text input and a cancel button. The input view's text is being set to the returned value of this function
        /// </summary>
        /// <returns>The input text or null in case of a cancelation</returns>
        public static async Task<string> OpenCancellableTextInputAlertDialog(string titleText, string placeholder,
            string saveButtonText, string cancelButtonText, string validationText, string preInput = "", int maxEntryLength = -1)
        {
            var inputView = new TextInputCancellablePopup(titleText, placeholder, saveButtonText, cancelButtonText, validationText,
                preInput, maxEntryLength);   

            var popup = new InputAlertDialogBase<string>(inputView);

            inputView.SaveButtonEventHandler = null; // Clean unregistered handlers
            inputView.SaveButtonEventHandler += (object sender, EventArgs obj) =>
            {
                if (popup.PageClosedTaskCompletionSource.Task.IsCompleted == false) // Make sure the task can only return once
                {
                    if (!string.IsNullOrEmpty(((TextInputCancellablePopup) sender).TextInputResult))
                    {
                        ((TextInputCancellablePopup) sender).IsValidationLabelVisible = false;
                        popup.PageClosedTaskCompletionSource
                            .SetResult(((TextInputCancellablePopup) sender).TextInputResult);
                    }
                    else
                    {
                        ((TextInputCancellablePopup) sender).IsValidationLabelVisible = true;
                    }
                }
            };

            inputView.CancelButtonEventHandler = null; // Clean unregistered handlers
            inputView.CancelButtonEventHandler += (object sender, EventArgs obj) =>
            {
                if (popup.PageClosedTaskCompletionSource.Task.IsCompleted == false) // Make sure the task can only return once
                {
                    popup.PageClosedTaskCompletionSource.SetResult(null);
                }
            };

            await PopupNavigation.Instance.PushAsync(popup, true);

            inputView.setEntryFocus();
            
            string result = await popup.PageClosedTask;

            await PopupNavigation.Instance.PopAsync(true);

            return result;
        }
        /// <summary>
        /// Opens a customizable popup with a numeric input and clamped number entry.
        /// The input view's text is being set to the returned value of this function.
        /// </summary>
        /// <returns>The input number or null in case of a cancelation</returns>
        public static async Task<string> OpenCancellableNumericInputAlertDialog(string titleText, string saveButtonText, string cancelButtonText, float minValue, float maxValue, string preInput = "")
        {
            var inputView = new NumericInputCancellablePopup(titleText, saveButtonText, cancelButtonText, preInput, minValue, maxValue);

            var popup = new InputAlertDialogBase<string>(inputView);

            inputView.SaveButtonEventHandler = null; // Clean unregistered handlers
            inputView.SaveButtonEventHandler += (object sender, EventArgs obj) =>
            {
                if (popup.PageClosedTaskCompletionSource.Task.IsCompleted == false) // Make sure the task can only return once
                {
                    float parsedInput;
                    if (!float.TryParse(((NumericInputCancellablePopup)sender).TextInputResult?.Replace(",", "."), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out parsedInput)) return;
                    if (parsedInput < minValue) parsedInput = minValue; else if (parsedInput > maxValue) parsedInput = maxValue;               
                    popup.PageClosedTaskCompletionSource.SetResult(parsedInput.ToString());
                }
            };

            inputView.CancelButtonEventHandler = null; // Clean unregistered handlers
            inputView.CancelButtonEventHandler += (object sender, EventArgs obj) =>
            {
                if (popup.PageClosedTaskCompletionSource.Task.IsCompleted == false) // Make sure the task can only return once
                {
                    popup.PageClosedTaskCompletionSource.SetResult(null);
                }
            };

            await PopupNavigation.Instance.PushAsync(popup, true);

            inputView.setEntryFocus();

            string result = await popup.PageClosedTask;

            await PopupNavigation.Instance.PopAsync(true);

            return result;
        }
        /// <summary>
        /// Opens a popup that asks the user if he wants to confirm a decision between two buttons
        /// </summary>
        /// <returns>A bool indicating the decision the user has taken</returns>
        public static async Task<bool> OpenAskYesOrNoAlertDialog(string titleText, string infoText, string okButtonText, string cancelButtonText)
        {
            var inputView = new AskYesOrNoPopup(titleText, infoText, okButtonText, cancelButtonText);

            var popup = new InputAlertDialogBase<bool>(inputView);

            // Save+Cancel is clicked
            inputView.SaveButtonEventHandler = null;
            inputView.SaveButtonEventHandler += (object sender, EventArgs obj) =>
            {
                if (popup.PageClosedTaskCompletionSource.Task.IsCompleted == false) // Make sure the task can only return once
                {
                    popup.PageClosedTaskCompletionSource.SetResult(true);
                }
            };

            inputView.CancelButtonEventHandler = null;
            inputView.CancelButtonEventHandler += (object sender, EventArgs obj) =>
            {
                if (popup.PageClosedTaskCompletionSource.Task.IsCompleted == false) // Make sure the task can only return once
                {
                    popup.PageClosedTaskCompletionSource.SetResult(false);
                }
            };

            await PopupNavigation.Instance.PushAsync(popup, true);

            bool result = await popup.PageClosedTask;

            await PopupNavigation.Instance.PopAsync(true);

            return result;
        }

        /// <summary>
        /// Opens a popup with html labels that asks the user if he wants to confirm a decision between two buttons
        /// </summary>
        /// <returns>A bool indicating the decision the user has taken</returns>
        public static async Task<bool> OpenAskYesOrNoAlertDialogWithHtmlLabels(string titleText, string infoText, string okButtonText, string cancelButtonText,string linkToOpen = "")
        {
            var inputView = new AskYesOrNoPopupWithHtmlLabels(titleText, infoText, okButtonText, cancelButtonText, linkToOpen);

            var popup = new InputAlertDialogBase<bool>(inputView);

            // Save+Cancel is clicked
            inputView.SaveButtonEventHandler = null;
            inputView.SaveButtonEventHandler += (object sender, EventArgs obj) =>
            {
                if (popup.PageClosedTaskCompletionSource.Task.IsCompleted == false) // Make sure the task can only return once
                {
                    popup.PageClosedTaskCompletionSource.SetResult(true);
                }
            };

            inputView.CancelButtonEventHandler = null;
            inputView.CancelButtonEventHandler += (object sender, EventArgs obj) =>
            {
                if (popup.PageClosedTaskCompletionSource.Task.IsCompleted == false) // Make sure the task can only return once
                {
                    popup.PageClosedTaskCompletionSource.SetResult(false);
                }
            };
            
            await PopupNavigation.Instance.PushAsync(popup, true);

            bool result = await popup.PageClosedTask;

            await PopupNavigation.Instance.PopAsync(true);

            return result;
        }
        /// <summary>
        /// Opens a popup that informs the user with 1 save button and an optional mail address
        /// </summary>
        public static async Task OpenInfoAlertDialogMailAsync(string titleText, string infoText, string okButtonText, string optinalMail)
        {
            await generatePopupAsync(new InfoPopup(titleText, infoText, okButtonText, optinalMail));
        }
        /// <summary>
        /// Opens a popup that informs the user with 1 save button
        /// </summary>
        public static async Task OpenInfoAlertDialogAsync(string titleText, string infoText, string okButtonText)
        {
            await generatePopupAsync(new InfoPopup(titleText, infoText, okButtonText));
        }

        /// <summary>
        /// Opens a popup that does not have content but only info text with one button
        /// </summary>
        private static async Task generatePopupAsync(InfoPopup inputView)
        {
            var popup = new InputAlertDialogBase<bool>(inputView);

            inputView.SaveButtonEventHandler = null;
            inputView.SaveButtonEventHandler += (object sender, EventArgs obj) =>
            {
                if (popup.PageClosedTaskCompletionSource.Task.IsCompleted == false) // Make sure the task can only return once
                {
                    popup.PageClosedTaskCompletionSource.SetResult(true);
                }
            };
            await PopupNavigation.Instance.PushAsync(popup, true);
            await popup.PageClosedTask;
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
