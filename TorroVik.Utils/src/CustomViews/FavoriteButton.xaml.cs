/*
 * A ToggleImageButton subclass whose constructor only loads its XAML-defined content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TorroVik.Utils.CustomViews
{
    public partial class FavoriteButton:ToggleImageButton
    {
        public FavoriteButton()
        {
            InitializeComponent();
        }
    }
}
