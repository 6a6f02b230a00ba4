// Stand-in for Xamarin.RangeSlider.Forms (not served here): a two-thumb slider view with its
// bindable values and change events. Nothing draws it; the host sets its values.
using System;
using Xamarin.Forms;

namespace Xamarin.RangeSlider.Forms
{
    public class RangeSlider : View
    {
        public static readonly BindableProperty MinimumValueProperty = BindableProperty.Create(nameof(MinimumValue), typeof(float), typeof(RangeSlider), 0f);
        public static readonly BindableProperty MaximumValueProperty = BindableProperty.Create(nameof(MaximumValue), typeof(float), typeof(RangeSlider), 100f);
        public static readonly BindableProperty LowerValueProperty = BindableProperty.Create(nameof(LowerValue), typeof(float), typeof(RangeSlider), 0f, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RangeSlider)b).LowerValueChanged?.Invoke(b, EventArgs.Empty));
        public static readonly BindableProperty UpperValueProperty = BindableProperty.Create(nameof(UpperValue), typeof(float), typeof(RangeSlider), 0f, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RangeSlider)b).UpperValueChanged?.Invoke(b, EventArgs.Empty));
        public static readonly BindableProperty StepValueProperty = BindableProperty.Create(nameof(StepValue), typeof(float), typeof(RangeSlider), 0f);
        public static readonly BindableProperty StepValueContinuouslyProperty = BindableProperty.Create(nameof(StepValueContinuously), typeof(bool), typeof(RangeSlider), false);
        public static readonly BindableProperty MinThumbHiddenProperty = BindableProperty.Create(nameof(MinThumbHidden), typeof(bool), typeof(RangeSlider), false);
        public static readonly BindableProperty BarHeightProperty = BindableProperty.Create(nameof(BarHeight), typeof(int), typeof(RangeSlider), 0);

        public event EventHandler LowerValueChanged;
        public event EventHandler UpperValueChanged;

        public float MinimumValue { get => (float)GetValue(MinimumValueProperty); set => SetValue(MinimumValueProperty, value); }
        public float MaximumValue { get => (float)GetValue(MaximumValueProperty); set => SetValue(MaximumValueProperty, value); }
        public float LowerValue { get => (float)GetValue(LowerValueProperty); set => SetValue(LowerValueProperty, value); }
        public float UpperValue { get => (float)GetValue(UpperValueProperty); set => SetValue(UpperValueProperty, value); }
        public float StepValue { get => (float)GetValue(StepValueProperty); set => SetValue(StepValueProperty, value); }
        public bool StepValueContinuously { get => (bool)GetValue(StepValueContinuouslyProperty); set => SetValue(StepValueContinuouslyProperty, value); }
        public bool MinThumbHidden { get => (bool)GetValue(MinThumbHiddenProperty); set => SetValue(MinThumbHiddenProperty, value); }
        public int BarHeight { get => (int)GetValue(BarHeightProperty); set => SetValue(BarHeightProperty, value); }
    }
}
