/*
 * A tappable check box drawn as an SVG image. Each tap flips Checked, and every change of the
 * bindable property swaps the image between the selected and unselected resources.
 */
using System;

using Xamarin.Forms;
using FFImageLoading.Svg.Forms;

namespace TorroVik.Utils.CustomViews
{
	public class CheckBox : SvgCachedImage
	{
		public CheckBox()
		{
			Source = "resource://TorroVik.Utils.Images.checkboxNotSelected.svg?assembly=TorroVik.Utils";

			TapGestureRecognizer tgr = new TapGestureRecognizer();
			tgr.Tapped += delegate(object sender, EventArgs e)
			{
				// This goes through the Checked setter, so a tap swaps the image and also raises
				// CheckedChanged.
				Checked = !Checked;
			};
			GestureRecognizers.Add(tgr);
		}

		public static BindableProperty CheckedProperty = BindableProperty.Create (
			propertyName: "Checked",
			returnType:typeof(bool),
			declaringType:typeof(CheckBox),
			defaultValue: false,
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: CheckedValueChanged
		);

		public bool Checked
		{
			get { return (bool)GetValue(CheckedProperty); }
			set
			{
				base.SetValue(CheckedProperty, value);
				OnPropertyChanged("Checked");
				// CheckedChanged is raised on every set, even when the value did not change.
				// Changes that arrive through a binding write the bindable property directly, so
				// they update the image but do not raise this event.
				RaiseCheckedChanged();
			}
		}

		private static void CheckedValueChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (newValue != null && (bool)newValue)
			{
				((CheckBox)bindable).Source = "resource://TorroVik.Utils.Images.checkboxSelected.svg?assembly=TorroVik.Utils";
			}
			else
			{
				((CheckBox)bindable).Source = "resource://TorroVik.Utils.Images.checkboxNotSelected.svg?assembly=TorroVik.Utils";
			}
		}

		public event EventHandler<EventArgs> CheckedChanged;

		private void RaiseCheckedChanged()
		{
			if (CheckedChanged != null)
				CheckedChanged(this, EventArgs.Empty);
		}
	}
}
