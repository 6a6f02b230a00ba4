/*
 * Drives the WIG wizard as an accordion of six steps on one page, with a single WigModel as
 * BindingContext. Steps advance through the "ShowContent" message or a tapped step title:
 * ShowContent(n) marks step n−1 done with a check arrow and a grey title and opens step n with a
 * down arrow and a machine-specific dimension drawing. From step four on, the finished step's
 * summary text is copied into its label. State 7 only closes step six, and state 8 resolves the
 * gas nozzle, records analytics and navigates to the connection page with the model. A separate
 * handler mails or saves the model as JSON.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using TorroVik.Projektmanager.Models;
using TorroVik.Utils.Resources;

using PCLStorage;
using Newtonsoft.Json;
using TorroVik.WigWizard.ViewModel;
using TorroVik.Utils.Enums;
using TorroVik.Utils.SynergicLines.Mag;
using TorroVik.Utils.SynergicLines.Wig;
using TorroVik.Utils;
using TorroVik.Utils.BLE_Connection;
using TorroVik.Utils.Protocol;
using TorroVik.IAM.Models;
using ObjectReader = TorroVik.IAM.ObjectReader;


namespace TorroVik.WigWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WigWizardPage : ContentPage
    {
        /// <summary>
        /// Same instance as BindingContext; the save and mail handlers use this field, while
        /// ShowContent casts BindingContext.
        /// </summary>
        WigModel wigModel;
        /// <summary>
        /// One flag per step title so that its scroll handler is attached once; ShowContent runs
        /// again whenever a step is revisited, and without the flag each visit would add another
        /// handler and scroll repeatedly.
        /// </summary>
        bool scrollTap1Added;
        bool scrollTap4Added;
        bool scrollTap2Added, scrollTap3Added, scrollTap5Added, scrollTap6Added;
        public WigWizardPage()
        {
            InitializeComponent();
            wigModel = new WigModel();
            BindingContext = wigModel;

            // Step views send this message with the next state number, for example Step1 sends 2
            // after a material button is clicked.
            MessagingCenter.Subscribe<object, int>(this, "ShowContent", (s, i) =>
            {
                ShowContent(i);
            });

        }

        /// <summary>
        /// zustand is the step to open (1–6), 7 finishes the last step and 8 starts welding; other
        /// numbers do nothing. Each opening case makes the step title grey if the model already
        /// holds a value for that step and black otherwise.
        /// </summary>
        private void ShowContent(int zustand)
        {
            switch (zustand)
            {
                case 1:
                    ImageStack1.Source = ImageSource.FromFile("steps_arrowdown.svg");
                    // Compares the enum's underlying value, so a material whose value is 0 counts
                    // as unset.
                    if (((WigModel)BindingContext).Basematerial != 0) Titel1.TextColor = Color.FromHex("#777777");
                    else Titel1.TextColor = Color.Black;
                    SubTitel1.IsVisible = true;
                    StackStep1.IsVisible = true;
                    // Tapping the title re-runs ShowContent with CommandParameter 1 and reopens
                    // this step; the Tapped handler added below also scrolls to the top.
                    AllTitle1.Command = new Command(arg => ShowContent((int)arg));
                    AllTitle1.CommandParameter = 1;
                    if (!scrollTap1Added)
                    {
                        AllTitle1.Tapped += async (s, e) => await SV.ScrollToAsync(0, 0, true);
                        scrollTap1Added = true;
                    }

                    break;
                case 2:
                    ImageStack1.Source = ImageSource.FromFile("steps_arrowright_ok.svg");
                    Titel1.TextColor = Color.FromHex("#777777");
                    SubTitel1.IsVisible = false;

                    // Rebuilds step one's buttons from the synergic lines for the current model
                    // before hiding it, so they are ready if the user reopens step one.
                    StackStep1.StartView(WigSynergicLine.getSynergieLinien((WigModel)this.BindingContext));
                    StackStep1.IsVisible = false;

                    ImageStack2.Source = ImageSource.FromFile("steps_arrowdown.svg");
                    // Both SeamparameterModel constructors set a range, so the title turns black
                    // only if the range has been set to null.
                    if (((WigModel)BindingContext).SeamparameterModel.MinMaxThroatThickness != null) Titel2.TextColor = Color.FromHex("#777777");
                    else Titel2.TextColor = Color.Black;
                    SubTitel2.IsVisible = false;
                    StackStep2.IsVisible = true;

                    // Default drawing size; the two named machines get their own drawing and
                    // dimensions, any other machine shows the seam image if one is set, and
                    // otherwise the arrow stays.
                    ImageStack2.WidthRequest = 179;
                    ImageStack2.HeightRequest = 169;
                    if (((WigModel)BindingContext).SqName == "T4.0 Synergic")
                    {
                        ImageStack2.Source = ImageSource.FromFile("Steps_InstaMat/Images/dimensiondrawing1_T4.0.png");
                        ImageStack2.WidthRequest = 196;
                        ImageStack2.HeightRequest = 136;
                    }
                    else if (((WigModel)BindingContext).SqName == "TT 230i")
                    {
                        ImageStack2.Source = ImageSource.FromFile("Steps_InstaMat/Images/dimensiondrawing1_TT230i.png");
                        ImageStack2.WidthRequest = 200;
                        ImageStack2.HeightRequest = 144;

                    }
                    else if (((WigModel)BindingContext).SeamtypeImageLink != null) ImageStack2.Source = ImageSource.FromFile(((WigModel)BindingContext).SeamtypeImageLink);

                    if (!scrollTap2Added)
                    {
                        // The scroll offset is computed on each tap from the image's position
                        // inside SV and MainGrid, so it follows layout changes made after the
                        // handler was attached.
                        AllTitle2.Tapped += async (s, e) => await SV.ScrollToAsync(0, ImageStack2.ScrollViewPosition(SV, MainGrid), true);
                        scrollTap2Added = true;
                    }

                    // Step two's inner area is 70 high while open and grows to 150 once step three
                    // opens.
                    StackStep22.HeightRequest = 70;
                    break;
                case 3:
                    ImageStack2.Source = ImageSource.FromFile("steps_arrowright_ok.svg");

                    Titel2.TextColor = Color.FromHex("#777777");
                    SubTitel2.IsVisible = false;
                    StackStep22.HeightRequest = 150;

                    ImageStack3.Source = ImageSource.FromFile("steps_arrowdown.svg");
                    // Only -1 leaves the title black; the default 0, meaning no filler, already
                    // counts as answered.
                    if (((WigModel)BindingContext).FillerDiameter != -1) Titel3.TextColor = Color.FromHex("#777777");
                    else Titel3.TextColor = Color.Black;
                    SubTitel3.IsVisible = true;
                    StackStep3.IsVisible = true;

                    // Same drawing choice as step two, with the step-three drawings.
                    ImageStack3.WidthRequest = 179;
                    ImageStack3.HeightRequest = 169;
                    if (((WigModel)BindingContext).SqName == "T4.0 Synergic")
                    {
                        ImageStack3.Source = ImageSource.FromFile("Steps_InstaMat/Images/dimensiondrawing2_T4.0.png");
                        ImageStack3.WidthRequest = 196;
                        ImageStack3.HeightRequest = 136;
                    }
                    else if (((WigModel)BindingContext).SqName == "TT 230i")
                    {
                        ImageStack3.Source = ImageSource.FromFile("Steps_InstaMat/Images/dimensiondrawing2_TT230i.png");
                        ImageStack3.WidthRequest = 200;
                        ImageStack3.HeightRequest = 144;

                    }
                    else if (((WigModel)BindingContext).SeamtypeImageLink != null) ImageStack3.Source = ImageSource.FromFile(((WigModel)BindingContext).SeamtypeImageLink);


                    if (!scrollTap3Added)
                    {
                        AllTitle3.Tapped += async (s, e) => await SV.ScrollToAsync(0, ImageStack3.ScrollViewPosition(SV, MainGrid), true);
                        scrollTap3Added = true;
                    }
                    break;
                case 4:
                    // Copies the filler summary into the label directly rather than through a
                    // binding.
                    SubTitel3.Text = ((WigModel)BindingContext).SubTitle.SubTitleFiller;

                    ImageStack3.Source = ImageSource.FromFile("steps_arrowright_ok.svg");

                    Titel3.TextColor = Color.FromHex("#777777");
                    SubTitel3.IsVisible = true;


                    ImageStack4.Source = ImageSource.FromFile("steps_arrowdown.svg");
                    if (((WigModel)BindingContext).Gas != null) Titel4.TextColor = Color.FromHex("#777777");
                    else Titel4.TextColor = Color.Black;
                    SubTitel4.IsVisible = true;
                    StackStep4.IsVisible = true;

                    //Filler abschätzen
                    bool filler = Gas.FillerAbsch(((WigModel)BindingContext).SqName, ((WigModel)BindingContext).Basematerial, 
                        ((WigModel)BindingContext).FillerDiameter, out bool isMag, out string f_id);
                    Console.WriteLine($"Filler={filler}, polarität ka, sq = {((WigModel)BindingContext).SqName}");

                    // FillerAbsch also returns isMag and the filler id f_id through out values,
                    // and FillFiller later receives both back unchanged.
                    if (filler)
                    {
                        // The map is looked up by the base material's enum name, so it needs an
                        // entry for every material that can reach this step. current_filler takes
                        // the machine filler of whichever entry matches f_id and stays unchanged
                        // if neither matches.
                        var not_valid_combination = new ObjectReader().GetMaterialNotValidCombinationWithFiller();

                        var filler_map = not_valid_combination.mat_filler[((WigModel)BindingContext).Basematerial.ToString()];

                        if (filler_map.EwFiller == f_id)
                        {
                            Console.WriteLine($"{filler_map.EwFiller} == {f_id}");
                            InstaMat.SQVarStandard.current_filler = filler_map.EwFillerMaschine;
                        }
                        else if (filler_map.MagFiller == f_id)
                        {
                            Console.WriteLine($"{filler_map.MagFiller} == {f_id}");
                            InstaMat.SQVarStandard.current_filler = filler_map.MagFillerMaschine;
                        }

                        Gas.FillFiller(((WigModel)BindingContext).SqName, ((WigModel)BindingContext).Basematerial,
                            ((WigModel)BindingContext).FillerDiameter, isMag, f_id);
                        // Returning here skips the rest of this case, so step four's title
                        // command, scroll handler and drawing are set up only when no filler was
                        // detected.
                        return;
                    }
                    else
                    {
                        Shared.getToast("No filler detected.");
                    }

                    // Tapping step four's title reopens it through ShowContent(4).
                    AllTitle4.Command = new Command(arg => ShowContent((int)arg));
                    AllTitle4.CommandParameter = 4;
                    if (!scrollTap4Added)
                    {
                        AllTitle4.Tapped += async (s, e) => await SV.ScrollToAsync(0, ImageStack4.ScrollViewPosition(SV, MainGrid), true);
                        scrollTap4Added = true;
                    }

                    ImageStack4.WidthRequest = 179;
                    ImageStack4.HeightRequest = 169;
                    if (((WigModel)BindingContext).SqName == "T4.0 Synergic") 
                    {
                        ImageStack4.Source = ImageSource.FromFile("Steps_InstaMat/Images/dimensiondrawing3_T4.0.png");
                        ImageStack4.WidthRequest = 196;
                        ImageStack4.HeightRequest = 136;
                    }
                    else if (((WigModel)BindingContext).SqName == "TT 230i") 
                    {
                        ImageStack4.Source = ImageSource.FromFile("Steps_InstaMat/Images/dimensiondrawing3_TT230i.png");
                        ImageStack4.WidthRequest = 200;
                        ImageStack4.HeightRequest = 144;
                        
                    }
                    else if (((WigModel)BindingContext).SeamtypeImageLink != null) ImageStack4.Source = ImageSource.FromFile(((WigModel)BindingContext).SeamtypeImageLink);
                    break;
                case 5:
                    // Copies the gas summary; step five's title counts as answered once an
                    // electrode diameter other than 0 is set.
                    SubTitel4.Text = (BindingContext as WigModel).SubTitle.SubTitleGas;

                    ImageStack4.Source = ImageSource.FromFile("steps_arrowright_ok.svg");

                    Titel4.TextColor = Color.FromHex("#777777");
                    SubTitel4.IsVisible = true;

                    ImageStack5.Source = ImageSource.FromFile("steps_arrowdown.svg");
                    if (((WigModel)BindingContext).Elektrodendurchmesser != 0) Titel5.TextColor = Color.FromHex("#777777");
                    else Titel5.TextColor = Color.Black;
                    SubTitel5.IsVisible = true;
                    StackStep5.IsVisible = true;

                    ImageStack5.WidthRequest = 179;
                    ImageStack5.HeightRequest = 169;
                    if (((WigModel)BindingContext).SqName == "T4.0 Synergic") 
                    {
                        ImageStack5.Source = ImageSource.FromFile("Steps_InstaMat/Images/dimensiondrawing4_T4.0.png");
                        ImageStack5.WidthRequest = 196;
                        ImageStack5.HeightRequest = 136;
                    }
                    else if (((WigModel)BindingContext).SqName == "TT 230i")
                    {
                        ImageStack5.Source = ImageSource.FromFile("Steps_InstaMat/Images/dimensiondrawing4_TT230i.png");
                        ImageStack5.WidthRequest = 200;
                        ImageStack5.HeightRequest = 144;

                    }
                    else if (((WigModel)BindingContext).SeamtypeImageLink != null) ImageStack5.Source = ImageSource.FromFile(((WigModel)BindingContext).SeamtypeImageLink);
                    
                    
                    if (!scrollTap5Added)
                    {
                        AllTitle5.Tapped += async (s, e) => await SV.ScrollToAsync(0, ImageStack5.ScrollViewPosition(SV, MainGrid), true);
                        scrollTap5Added = true;
                    }
                    break;
                case 6:
                    // Copies the electrode diameter text; step six counts as answered once Gasdüse
                    // holds any value, and it starts as null.
                    SubTitel5.Text = (BindingContext as WigModel).SubTitle.SubTitleElectrodeDiameter;

                    ImageStack5.Source = ImageSource.FromFile("steps_arrowright_ok.svg");

                    Titel5.TextColor = Color.FromHex("#777777");
                    SubTitel5.IsVisible = true;


                    ImageStack6.Source = ImageSource.FromFile("steps_arrowdown.svg");
                    if (((WigModel)BindingContext).Gasdüse != null) Titel6.TextColor = Color.FromHex("#777777");
                    else Titel6.TextColor = Color.Black;
                    SubTitel6.IsVisible = true;
                    StackStep6.IsVisible = true;

                    AllTitle6.Command = new Command(arg => ShowContent((int)arg));
                    AllTitle6.CommandParameter = 6;
                    if (!scrollTap6Added)
                    {
                        AllTitle6.Tapped += async (s, e) => await SV.ScrollToAsync(0, ImageStack6.ScrollViewPosition(SV, MainGrid), true);
                        scrollTap6Added = true;
                    }

                    // Same drawing choice as the earlier steps, with the step-six drawings.
                    ImageStack6.WidthRequest = 179;
                    ImageStack6.HeightRequest = 169;
                    if (((WigModel)BindingContext).SqName == "T4.0 Synergic") 
                    {
                        ImageStack6.Source = ImageSource.FromFile("Steps_InstaMat/Images/dimensiondrawing5_T4.0.png");
                        ImageStack6.WidthRequest = 196;
                        ImageStack6.HeightRequest = 136;
                    }
                    else if (((WigModel)BindingContext).SqName == "TT 230i")
                    {
                        ImageStack6.Source = ImageSource.FromFile("Steps_InstaMat/Images/dimensiondrawing5_TT230i.png");
                        ImageStack6.WidthRequest = 200;
                        ImageStack6.HeightRequest = 144;
                    }
                    else if (((WigModel)BindingContext).SeamtypeImageLink != null) ImageStack6.Source = ImageSource.FromFile(((WigModel)BindingContext).SeamtypeImageLink);
                    
                    break;

                case 7:
                    // State 7 closes step six with its seam parameter summary and opens no further
                    // step.
                    SubTitel6.Text = (BindingContext as WigModel).SubTitle.SubTitleSeamParameter;

                    ImageStack6.Source = ImageSource.FromFile("steps_arrowright_ok.svg");

                    Titel6.TextColor = Color.FromHex("#777777");
                    SubTitel6.IsVisible = true;
                    break;
                case 8:
                    // The nozzle is looked up by the text currently shown in step six's title, so
                    // that text must be a key of the collection returned by getGasnozzles().
                    BottomTaskbar.IsVisible = false;

                    ((WigModel)BindingContext).Gasdüse = Shared.getGasnozzles()[Titel6.Text];

                   
                    //start synergisches Schweissen!
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Analytics receive the material and machine names from SQVarStandard, the
                        // current filler, the nozzle, the sizes with an "mm" suffix, the process
                        // "WIG" and a machine family chosen by name: "T4.0 Synergic" gives
                        // "Klischee5" and any other name gives "ConnectACDC".
                        Shared.Analytics.Event.Digital(
                        SQVarStandard.BasematerialCustom(((WigModel)BindingContext).Basematerial.ToString()).Name,
                        SQVarStandard.SQ_NameCustom(((WigModel)BindingContext).SqName),
                        SQVarStandard.current_filler, ((WigModel)BindingContext).Gasdüse,
                        ((WigModel)BindingContext).Elektrodendurchmesser.ToString() + "mm",
                        ((WigModel)BindingContext).MaterialThickness.ToString() + "mm", ((WigModel)BindingContext).ThroatThickness.ToString() + "mm",
                        "WIG", ((WigModel)BindingContext).SqName == $"T4.0 Synergic" ? "Klischee5" : "ConnectACDC");
                        Shared.Analytics.Event.Socket(ConnectionPage.model);
                        Shared.Analytics.Event.EventPath.simulate();
                        Shared.Analytics.Event.EventPath.lifecycle();

                        // The connection page receives the welding page type together with this
                        // page's model instance.
                        await App.MainPageInstance.Navigation.PushAsync(new ConnectionPage(typeof(WeldingPageNativeXamMService), ((WigModel)BindingContext)));
                    });
                    
                    break;

            }
        }
        
        public async void AbschließendeAktionen(object sender, EventArgs e)
        {
            if (sender == Send2machine) 
            {

            }
            else if (sender == SendMail)
            {
                // StorageName and StorageTime are set just before mailing and saving, so the
                // exported JSON carries them.
                wigModel.StorageName = "LetzteAuswahl";
                wigModel.StorageTime = DateTime.Now.ToShortTimeString();
                try
                {
                    await Shared.OpenEmail(ConnectionPage.serial_num, "WigWizard", wigModel);
                }
                catch
                {
                    // Any exception from opening the mail program leads to this prompt on the main
                    // thread; only a Yes answer shows a toast.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        bool answer = await DisplayAlert(AppResources.NoMailProg, AppResources.DoYouWantTheSave, AppResources.Yes, AppResources.No);
                        if (answer == true)
                        {
                            DependencyService.Get<IToastService>().SendToast(AppResources.NotImplementedYet);
                        }
                    });


                }
            }
            else if (sender == Save) 
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    bool answer = await DisplayAlert(AppResources.StorageLocationQuestion, "", AppResources.Save, AppResources.Cancel);
                    if (answer == true)
                    {
                        // The file is named Token.ConToken plus ".WigWizardSave" in the
                        // Schweißdaten_laden folder of local storage, so each save with the same
                        // token replaces the previous file.
                        IFolder rootFolder = FileSystem.Current.LocalStorage;
                        IFolder folder = await rootFolder.CreateFolderAsync("Schweißdaten_laden",
                        CreationCollisionOption.OpenIfExists);
                        IFile file = await folder.CreateFileAsync(Token.ConToken + ".WigWizardSave",
                        CreationCollisionOption.ReplaceExisting); //1. Parameter: Name seiner Datei, 2. Parameter: Anweisung was bei doppelten Datei-Namen passieren soll, in dem Fall diese überschrieben werden

                        wigModel.StorageName = "LetzteAuswahl";
                        wigModel.StorageTime = DateTime.Now.ToShortTimeString();

                        // Json.NET writes the public properties except SubTitle and
                        // SeamtypeImageLink, which are marked JsonIgnore; SeamparameterModel is
                        // written together with its range.
                        var serializedTable = JsonConvert.SerializeObject(wigModel);
                        await file.WriteAllTextAsync(serializedTable);
                        DependencyService.Get<IToastService>().SendToast(AppResources.SaveInfo);

                    }
                });
            }
        }

        /// <summary>
        /// Expects a TappedEventArgs whose Parameter is an int step number, as set through the
        /// title CommandParameter values; any other argument makes the cast throw. The named step
        /// is then reopened through ShowContent.
        /// </summary>
        public void CancelandClean(object sender, EventArgs e)
        {
            ShowContent((int)((TappedEventArgs)e).Parameter);
        }

    }


}
