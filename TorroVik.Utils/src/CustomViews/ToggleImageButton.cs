/*
 * ImageButton that flips a bindable IsToggled on each click, raises Toggled with the new value and
 * enters visual state "ToggledOn" or "ToggledOff" for styles to react to. The state is set again
 * when the button gets a parent, so a value given before it joins a layout is reflected.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.CustomViews
{
    public class ToggleImageButton : ImageButton
    {
        public event EventHandler<ToggledEventArgs> Toggled;

        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }

        public ToggleImageButton()
        {
            Clicked += (object sender, EventArgs args) => { IsToggled = !IsToggled; };
            MinimumHeightRequest = 24;
            MinimumWidthRequest = 24;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            VisualStateManager.GoToState(this, IsToggled ? "ToggledOn" : "ToggledOff");
        }

        /// <summary>
        /// Called only when the value really changes, so assigning the current value raises no
        /// Toggled. Handlers run before the visual state switches.
        /// </summary>
        private static void OnIsToggledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var _this = (ToggleImageButton)bindable;
            var isToggled = (bool)newValue;
            _this.Toggled?.Invoke(_this, new ToggledEventArgs(isToggled));
            VisualStateManager.GoToState(_this, isToggled ? "ToggledOn" : "ToggledOff");
        }

        /// <summary>
        /// Binds two-way by default, so a toggle by click is written back to a bound source.
        /// </summary>
        public static BindableProperty IsToggledProperty = BindableProperty.Create("IsToggled", typeof(bool), typeof(ToggleImageButton), false, BindingMode.TwoWay, null, OnIsToggledChanged);
    }
}
