/*
 * Drives the visible state of a multi-step wizard page: a progress list of subtitles with ok or
 * help icons, the step panels, and stepping back. While the page is shown, "ShowContent" messages
 * pass a step number to SwitchSteps and "ShowSubTitle" messages reveal one subtitle. Back presses
 * walk currentStep down until it drops below 1.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using TorroVik.Utils;
using TorroVik.WigWizard.Steps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.WigWizard
{
    public partial class WigWizardPage : ContentPage
    {
        // Methods
        private  void setSubTitleVisibleUntil(int arg)
        {
            int i;

            if (arg <= 6)
            {
                for (i = 1; i < arg; i++)
                {
                    ((Label)FindByName("SubTitel" + i)).IsVisible = true;
                    ((SvgCachedImage)FindByName("ImageStack" + i)).Source = "resource://TorroVik.Utils.Images.ok.svg?assembly=TorroVik.Utils";
                }
                for (i = arg; i <= 6; i++)
                {
                    ((Label)FindByName("SubTitel" + i)).IsVisible = false;
                    ((SvgCachedImage)FindByName("ImageStack" + i)).Source = "resource://TorroVik.Utils.Images.help.svg?assembly=TorroVik.Utils";
                }
                // Step 6 keeps its help icon, but its subtitle is shown again after the loop hid
                // it.
                if (arg == 6)
                    SubTitel6.IsVisible = true;
            }
        }

        private void HideAllSteps()
        {
            // Hides every step panel, including StackStep22, and the bottom taskbar.
            StackStep1.IsVisible = false;
            StackStep2.IsVisible = false;
            StackStep22.IsVisible = false;
            StackStep3.IsVisible = false;
            StackStep4.IsVisible = false;
            StackStep5.IsVisible = false;
            StackStep6.IsVisible = false;
            BottomTaskbar.IsVisible = false;
        }
        
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // When we want to change the content inside of the Page
            MessagingCenter.Subscribe<Object, int>(this, "ShowContent", (sender, arg) =>
            {
                SwitchSteps(arg);
            });

            // When we want to add a Checkmark to the the Subtitle
            MessagingCenter.Subscribe<Object, int>(this, "ShowSubTitle", (sender, arg) =>
            {
                ((Label)FindByName("SubTitel" + arg)).IsVisible = true;
            });

            // Scrolling to the Labels if we are in Step 6
            if (currentStep == 6)
            {
                await Task.Yield (); // Waits until Rendering is done
                await this.SV.ScrollToAsync(ImageStack5,ScrollToPosition.MakeVisible, false);
            }
            return;
        }
      
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Pairs with the subscriptions in OnAppearing, so a page shown again does not register
            // its handlers twice.
            MessagingCenter.Unsubscribe<Object, int>(this, "ShowContent");
            MessagingCenter.Unsubscribe<Object, int>(this, "ShowSubTitle");
        }
        protected override bool OnBackButtonPressed()
        {
            if (PopupNavigation.Instance.PopupStack.Count == 0)
            {
                // The tens digit is dropped before stepping back, so step 22 goes to 1 and step 5
                // to 4.
                currentStep = ((this.currentStep %  10) - 1);
                if (this.currentStep < 1)
                {
                    // Returning false leaves the press to the default back navigation.
                    return false;
                }
                SwitchSteps(this.currentStep);
                return true;
            }
            // While a popup is open, the press is consumed and the step stays unchanged.
            return true;
        }
    }

}
