/*
 * Shows the seam types available for the chosen base material as tappable labelled images, and
 * passes navigation requests on through MessagingCenter. StartView first filters the given
 * synergic lines by the model's SqName, then adds one label and image per distinct seam type.
 * Tapping an image stores that seam type on the WigModel binding context and requests view 22; the
 * back button requests view 1.
 */
using FFImageLoading.Svg.Forms;
using TorroVik.Utils.Enums;
using TorroVik.Utils.SynergicLines.Wig;
using TorroVik.WigWizard.ViewModel;
using System;
using System.Collections.Generic;
using TorroVik.Utils.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TorroVik.WigWizard.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Step2 : ContentView
    {
        public Step2()
        {
            InitializeComponent();
            // The back button requests view 1 through the same message as the seam-type taps.
            Back3.Clicked += (d, e) => NextView(1);
        }

        /// <summary>
        /// The BindingContext must be a WigModel, or the casts throw; RemoveAll below removes
        /// entries from the caller's own list.
        /// </summary>
        internal void StartView(List<WigSynergicLine> synergicLines)
        {
            if (((WigModel)this.BindingContext).SqName == "TT 230i")
            {
                synergicLines.RemoveAll(item => item.polarity == "AC");
            }
            if (((WigModel)this.BindingContext).SqName == "MW 190")
            {
                // Lines whose first parameter entry has power above 190 are dropped; this needs a
                // non-empty parameter list.
                synergicLines.RemoveAll(item => item.parameter[0].power > 190);
            }
            // Clearing first keeps repeated calls from stacking duplicate entries.
            SeamtypeList.Children.Clear();
            Enum_Grundmaterial material = ((WigModel)this.BindingContext).Basematerial;
            double fillerDiameter = ((WigModel)this.BindingContext).FillerDiameter;
            // Records the seam types already shown, so three lines with the same seam type produce
            // only one label and image.
            List<Enum_Nahtform> created = new List<Enum_Nahtform>();
            foreach (WigSynergicLine line in synergicLines)
            {
                if (line.material == material)
                {
                    Enum_Nahtform type = line.seamtype;
                    if (!created.Contains(type))
                    {
                        created.Add(type);
                        Label s = new Label { Text = type.ToLocalizationString(), HorizontalTextAlignment = TextAlignment.Center };
                        var image = new SvgCachedImage
                        {
                            Source = type.ImageSourceStringohneBemassung(1),
                            HeightRequest = 80,
                            WidthRequest = 80,
                            Margin = 0
                        };

                        var tapGestureRecognizer = new TapGestureRecognizer();
                        // The handler captures this iteration's type, so each image reports its
                        // own seam type.
                        tapGestureRecognizer.Tapped += (d, e) => NextViewDetail(type);

                        image.GestureRecognizers.Add(tapGestureRecognizer);

                        SeamtypeList.Children.Add(s);
                        SeamtypeList.Children.Add(image);
                    }
                }
            }
        }

        private void NextViewDetail(Enum_Nahtform n)
        {
            ((WigModel)this.BindingContext).Seamtype = n;
            // The seam type is stored on the model before view 22 is requested.
            NextView(22);
        }

        private void NextView(int i)
        {
            MessagingCenter.Send<object, int>(this, "ShowContent", i);
        }
    }
}
