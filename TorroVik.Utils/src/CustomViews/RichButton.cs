/*
 * Button that keeps an enabled and a disabled image and background color and swaps between them
 * when IsEnabled changes. The setter for each pair applies its value at once if it matches the
 * current state. OnPropertyChanged applies the matching pair on IsEnabled changes. While enabled,
 * it also copies direct ImageSource or BackgroundColor assignments back into the enabled pair, so
 * a later re-enable restores them.
 */
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace TorroVik.Utils.CustomViews
{
    public class RichButton : Button
    {
        /// <summary>
        /// Plain fields behind CLR properties, so the images are not bindable, unlike the two
        /// colors.
        /// </summary>
        private ImageSource enabledImage;
        private ImageSource disabledImage;

        public RichButton() : base() {
        }

        public static readonly BindableProperty EnabledBackgroundColorProperty =
            BindableProperty.Create("EnabledBackgroundColor", typeof(Color), typeof(RichButton), null);

        public static readonly BindableProperty DisabledBackgroundColorProperty =
            BindableProperty.Create("DisabledBackgroundColor", typeof(Color), typeof(RichButton), null);

        public ImageSource EnabledImage
        {
            get
            {
                return enabledImage;
            }
            set
            {
                enabledImage = value;
                // Writing ImageSource raises OnPropertyChanged, which writes EnabledImage again
                // with the same value. The loop stops there because ImageSource then already holds
                // that value.
                if(IsEnabled) ImageSource = enabledImage;
            }
        }

        public ImageSource DisabledImage
        {
            get
            {
                return disabledImage;
            }
            set
            {
                disabledImage = value;
                if (!IsEnabled) ImageSource = disabledImage;
            }
        }

        public Color EnabledBackgroundColor
        {
            get
            {
                return (Color)GetValue(EnabledBackgroundColorProperty);
            }
            set
            {
                // This check ends the round trip: BackgroundColor's change handler assigns the
                // same color back here, and the equal value causes no further write.
                if(EnabledBackgroundColor != value)
                {
                    SetValue(EnabledBackgroundColorProperty, value);
                    if(IsEnabled) BackgroundColor = EnabledBackgroundColor;
                }
            }
        }

        public Color DisabledBackgroundColor
        {
            get
            {
                return (Color)GetValue(DisabledBackgroundColorProperty);
            }
            set
            {
                if (DisabledBackgroundColor != value)
                {
                    SetValue(DisabledBackgroundColorProperty, value);
                    if (!IsEnabled) BackgroundColor = DisabledBackgroundColor;
                }
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "IsEnabled")
            {
                if (IsEnabled)
                {
                    if(EnabledImage != null)
                        ImageSource = EnabledImage;
                    // Colors are applied without a null check, unlike images, so a switch of state
                    // always rewrites BackgroundColor.
                    BackgroundColor = EnabledBackgroundColor;
                }
                else
                {
                    if (DisabledImage != null)
                        ImageSource = DisabledImage;
                    BackgroundColor = DisabledBackgroundColor;
                }
            }
            else if(propertyName == "ImageSource")
            {
                // Only while enabled: an image set while disabled is shown but not stored. The
                // next enable then replaces it with EnabledImage if that is non-null.
                if (IsEnabled)
                    EnabledImage = ImageSource;
            }
            else if(propertyName == "BackgroundColor")
            {
                if (IsEnabled)
                    EnabledBackgroundColor = BackgroundColor;
            }
        }
    }
}
