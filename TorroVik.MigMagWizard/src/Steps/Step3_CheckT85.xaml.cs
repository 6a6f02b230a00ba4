/*
 * Shows a wizard page that checks a temperature range held in a MigMagModel, and moves the wizard
 * by sending a step number through MessagingCenter as "ShowContent". StartView decides on entry
 * whether this page is skipped. The Next button advances only when the model does not report
 * IsTminGrtTmax.
 */
using System;
using TorroVik.MigMagWizard.Model;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Enums;
using TorroVik.Utils.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.MigMagWizard.Steps
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class Step3_CheckT85 : ContentView
  {
    public Step3_CheckT85()
    {
      InitializeComponent ();
      Back3_Request85.Clicked += delegate
      {
        NextStep(3);
      };
      Next3_Request85.Clicked += delegate
      {
        NextViewfromt85();
      };
    }
    void NextViewfromt85()
    {
      // BindingContext must be a MigMagModel, or the cast throws.
      if (((MigMagModel)BindingContext).IsTminGrtTmax)
      {
        // The alert runs on the main thread, and the wizard stays on this step.
        Device.BeginInvokeOnMainThread(async () =>
        {
        await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.TminIsGrtTmax, AppResources.Ok);
      });
      }
      else
      {
        NextStep(4);
      }
    }
    int CheckIfCustom(){
      if (((MigMagModel)BindingContext).Basematerial == Enum_Grundmaterial.Individuell){
        // FindIndex returns -1 when the filler name is not in reference_wire, so only a listed
        // wire skips this page.
        if(((MigMagModel)BindingContext).QrMaterial.reference_wire.FindIndex(item => item == ((MigMagModel)BindingContext).Filler_ProductName)>=0){
          NextStep(4);
          return 4;
        }else{
          NichtEmpfohlenVon.Text = String.Format(AppResources.DrahtNichtEmpfohlen, ((MigMagModel)BindingContext).QrMaterial.cname);
          ((MigMagModel)BindingContext).CurrentTmin = ((MigMagModel)BindingContext).QrMaterial.tmin_default;
          ((MigMagModel)BindingContext).CurrentTmax = ((MigMagModel)BindingContext).QrMaterial.tmax_default;
          // Returning 33 keeps this page shown with the warning and the default range loaded, and
          // no step message is sent.
          return 33;
        }
      } else {
        NextStep(4);
        return 4;
      }
    }

    void NextStep(int i) {
      MessagingCenter.Send<Object, int>(this, "ShowContent", i);
    }
    internal int StartView(){
      return CheckIfCustom();
    }
  }
}
