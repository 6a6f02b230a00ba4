/*
 * Runs a multi-step wizard on one page by showing one step container at a time, creating each step
 * view the first time it is needed, and marking the numbered headers as done, current or pending.
 * Codes 1 to 7 are main steps, while 22, 33 and 66 are sub-steps that reuse the header of the main
 * step given by their last digit. Steps are switched by "ShowContent" messages, which are received
 * only while the page is visible, and by the back button. Both paths go through SwitchSteps, which
 * stores the active code in currentStep for back navigation to read.
 */
using System;
using System.Linq;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using TorroVik.MigMagWizard.Steps;
using Xamarin.Forms;

namespace TorroVik.MigMagWizard
{
    public partial class WizardPage : ContentPage
    {
        /// <summary>
        /// Hides every step, refreshes the header states, then marks the active header with the
        /// edit icon. The header is found through i % 10, so 66 selects ImageStack6. Then it shows
        /// and starts the matching container and scrolls to its header.
        /// </summary>
        private async void SwitchSteps(int i)
        {
            HideAllSteps();

            // Header states change only for codes 1 to 7. For sub-step codes such as 22 they stay
            // as they were, and only the edit icon below changes.
            setSubTitleVisibleUntil(i);

            ((CachedImage)FindByName("ImageStack" + i % 10)).Source = "resource://TorroVik.Utils.Images.edit.svg?assembly=TorroVik.Utils";

            // An unmatched code leaves every container hidden, but currentStep is still set to it
            // at the end.
            switch (i)
            {
                case 1:
                    StackStep1.IsVisible = true;
                    StackStep1.StartView();
                    // The short delay hands control back before scrolling, so the scroll happens
                    // after the visibility change has been processed.
                    await System.Threading.Tasks.Task.Delay(1);
                    await SV.ScrollToAsync(ImageStack1, ScrollToPosition.Start, false);
                    break;
                case 2:
                    // Each step view is created once and reused afterwards. The later ElementAt(0)
                    // cast expects it to stay the container's first child.
                    if (StackStep2.Children.Count == 0)
                    {
                        StackStep2.Children.Add(new Step2());
                    }
                    StackStep2.IsVisible = true;
                    (StackStep2.Children.ElementAt(0) as Step2).StartView();
                    await System.Threading.Tasks.Task.Delay(1);
                    await SV.ScrollToAsync(ImageStack2, ScrollToPosition.Start, false);
                    break;
                case 22:
                    if (StackStep22.Children.Count == 0)
                    {
                        StackStep22.Children.Add(new Step2_Nahtdetail());
                    }
                    StackStep22.IsVisible = true;
                    (StackStep22.Children.ElementAt(0) as Step2_Nahtdetail).StartView();
                    await System.Threading.Tasks.Task.Delay(1);
                    await SV.ScrollToAsync(ImageStack2, ScrollToPosition.Start, false);
                    break;
                case 3:
                    if (StackStep3.Children.Count == 0)
                    {
                        StackStep3.Children.Add(new Step3());
                    }
                    StackStep3.IsVisible = true;
                    (StackStep3.Children.ElementAt(0) as Step3).StartView(synergicLines.synergicLines.synergiclines);
                    await System.Threading.Tasks.Task.Delay(1);
                    await SV.ScrollToAsync(ImageStack3, ScrollToPosition.Start, false);
                    break;
                case 33:
                    if (StackStep33.Children.Count == 0)
                    {
                        StackStep33.Children.Add(new Step3_CheckT85());
                    }
                    StackStep33.IsVisible = true;
                    // This view's StartView returns a step code that replaces i. The page scrolls
                    // only if the code is still 33. Otherwise the returned code is stored in
                    // currentStep, but no container for it is shown here.
                    i = (StackStep33.Children.ElementAt(0) as Step3_CheckT85).StartView();
                    if (i == 33)
                    {
                        await System.Threading.Tasks.Task.Delay(1);
                        await SV.ScrollToAsync(ImageStack3, ScrollToPosition.Start, false);
                    }
                    break;
                case 4:
                    if (StackStep4.Children.Count == 0)
                    {
                        StackStep4.Children.Add(new Step4());
                    }
                    StackStep4.IsVisible = true;
                    (StackStep4.Children.ElementAt(0) as Step4).StartView(synergicLines.synergicLines.synergiclines);
                    await System.Threading.Tasks.Task.Delay(1);
                    await SV.ScrollToAsync(ImageStack4, ScrollToPosition.Start, false);
                    break;
                case 5:
                    if (StackStep5.Children.Count == 0)
                    {
                        StackStep5.Children.Add(new Step5());
                    }
                    StackStep5.IsVisible = true;
                    (StackStep5.Children.ElementAt(0) as Step5).StartView(synergicLines.synergicLines.synergiclines);
                    await System.Threading.Tasks.Task.Delay(1);
                    await SV.ScrollToAsync(ImageStack5, ScrollToPosition.Start, false);
                    break;
                case 6:
                    if (StackStep6.Children.Count == 0)
                    {
                        StackStep6.Children.Add(new Step6());
                    }
                    StackStep6.IsVisible = true;
                    (StackStep6.Children.ElementAt(0) as Step6).StartView();
                    await System.Threading.Tasks.Task.Delay(1);
                    await SV.ScrollToAsync(ImageStack6, ScrollToPosition.Start, false);
                    break;

                case 66:
                    if (StackStep66.Children.Count == 0)
                    {
                        StackStep66.Children.Add(new Step6_Lagendetail());
                    }
                    StackStep66.IsVisible = true;
                    (StackStep66.Children.ElementAt(0) as Step6_Lagendetail).StartView();
                    await System.Threading.Tasks.Task.Delay(1);
                    await SV.ScrollToAsync(ImageStack6, ScrollToPosition.Start, false);
                    (StackStep66.Children.ElementAt(0) as Step6_Lagendetail).RedrawPlot();
                    break;
                case 7:
                    if (StackStep7.Children.Count == 0)
                    {
                        StackStep7.Children.Add(new Step7());
                    }
                    StackStep7.IsVisible = true;
                    (StackStep7.Children.ElementAt(0) as Step7).StartView(synergicLines.synergicLines.synergiclines);
                    // The bottom taskbar appears only on step 7. HideAllSteps hides it again on
                    // every other switch.
                    BottomTaskbar.IsVisible = true;
                    await System.Threading.Tasks.Task.Delay(1);
                    await SV.ScrollToAsync(ImageStack7, ScrollToPosition.Start, false);
                    break;
            }

            currentStep = i;
        }

        /// <summary>
        /// For arg from 1 to 7, steps below arg show their subtitle and the ok icon, and steps from
        /// arg to 7 hide it and show the help icon. For example, arg 4 marks steps 1 to 3 ok and
        /// steps 4 to 7 help. SwitchSteps then gives step 4 the edit icon. Values above 7 change
        /// nothing.
        /// </summary>
        void setSubTitleVisibleUntil(int arg)
        {
            if (arg <= 7)
            {
                for (int i = 1; i < arg; i++)
                {
                    this.FindByName<Label>("SubTitel" + i).IsVisible = true;
                    ((CachedImage)FindByName("ImageStack" + i)).Source = "resource://TorroVik.Utils.Images.ok.svg?assembly=TorroVik.Utils";
                }
                for (int i = arg; i <= 7; i++)
                {
                    this.FindByName<Label>("SubTitel" + i).IsVisible = false;
                    ((CachedImage)FindByName("ImageStack" + i)).Source = "resource://TorroVik.Utils.Images.help.svg?assembly=TorroVik.Utils";
                }
                // Step 7 is the last step, so its subtitle stays visible even though the loop
                // above hid it.
                if (arg == 7)
                {
                    SubTitel7.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Clears the previous step before SwitchSteps shows the next one, so at most one step
        /// container is visible at a time.
        /// </summary>
        private void HideAllSteps()
        {
            StackStep1.IsVisible = false;
            StackStep2.IsVisible = false;
            StackStep22.IsVisible = false;
            StackStep3.IsVisible = false;
            StackStep33.IsVisible = false;
            StackStep4.IsVisible = false;
            StackStep5.IsVisible = false;
            StackStep6.IsVisible = false;
            StackStep66.IsVisible = false;
            StackStep7.IsVisible = false;
            BottomTaskbar.IsVisible = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // These subscriptions are paired with the unsubscribes in OnDisappearing, so messages
            // reach this page only while it is shown and are not registered twice.
            MessagingCenter.Subscribe<object, int>(this, "ShowContent", (sender, arg) =>
            {
                SwitchSteps(arg);
            });
            MessagingCenter.Subscribe<object, int>(this, "ShowSubTitle", (sender, arg) =>
            {
                this.FindByName<Label>("SubTitel" + arg).IsVisible = true;
            });
            // On returning to the page at step 7, it scrolls back to that step's header after
            // yielding once.
            if (currentStep == 7)
            {
                await System.Threading.Tasks.Task.Yield();
                await SV.ScrollToAsync(ImageStack7, ScrollToPosition.Start, false);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<object, int>(this, "ShowContent");
            MessagingCenter.Unsubscribe<object, int>(this, "ShowSubTitle");
        }

        /// <summary>
        /// While a popup is open, the press is consumed and the step stays the same. Otherwise it
        /// moves to the main step before the current one: 66 goes to 5, 3 goes to 2, and 22 goes to
        /// 1.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count == 0)
            {
                currentStep = ((currentStep % 10) - 1);
                // From step 1 the result is 0, so it returns false to let the platform's default
                // back handling run, with currentStep left at 0.
                if (currentStep < 1)
                {
                    return false;
                }
                SwitchSteps(currentStep);
                return true;
            }
            return true;
        }
    }
}
