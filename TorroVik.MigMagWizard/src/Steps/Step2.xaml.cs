/*
 * Second wizard page, where the user picks a seam shape: each tap stores its shape on the bound
 * MigMagModel and requests content 22 through a "ShowContent" message, while Back2 requests
 * content 1. StartView resets the shape to Undefined, and the handlers and StartView all expect
 * BindingContext to be a MigMagModel.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorroVik.MigMagWizard.Model;
using TorroVik.Utils.Enums;
using TorroVik.Utils.Extensions;
using FFImageLoading.Svg.Forms;

namespace TorroVik.MigMagWizard.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Step2 : ContentView
    {

        public Step2()
        {
            // Must run before the handlers are attached, because it creates the named controls
            // they use.
            InitializeComponent();
            Back2.Clicked += (object a, EventArgs b) =>
            {
               NextView(1);


            };
            this.tapKehlnaht.Tapped += (object a, EventArgs b) => { NextViewDetail(Enum_Nahtform.Kehlnaht); };
            this.tapVNaht.Tapped += (object a, EventArgs b) => { NextViewDetail(Enum_Nahtform.VNaht); };
            this.tapÜberlappnaht.Tapped += (object a, EventArgs b) => { NextViewDetail(Enum_Nahtform.Überlappnaht); };
            this.tapHVNaht.Tapped += (object a, EventArgs b) => { NextViewDetail(Enum_Nahtform.HVNaht); };
            this.tapEcknaht.Tapped += (object a, EventArgs b) => { NextViewDetail(Enum_Nahtform.Ecknaht); };
            this.tapINaht.Tapped += (object a, EventArgs b) => { NextViewDetail(Enum_Nahtform.INaht); };
            this.tapStirnflankennaht.Tapped += (object a, EventArgs b) => { NextViewDetail(Enum_Nahtform.Stirnflankennaht); };
            this.tapAuftragung.Tapped += (object a, EventArgs b) => { NextViewDetail(Enum_Nahtform.Auftragung); };

        }
        void NextViewDetail(Enum_Nahtform n)
        {
            ((MigMagModel)base.BindingContext).Seamtype = n;
            // The shape is stored before the message is sent, so whoever shows content 22 already
            // sees the new choice.
            NextView(22);
        }
        void NextView(int i)
        {

            // The page itself is the sender; subscribers to "ShowContent" decide what the number
            // selects.
            MessagingCenter.Send((object)this, "ShowContent", i);
        }
        /// <summary>
        /// Clears any earlier choice, so a page shown again starts with no shape picked.
        /// </summary>
        public void StartView()
        {

            ((MigMagModel)base.BindingContext).Seamtype = Enum_Nahtform.Undefined;
        }
    }

}
