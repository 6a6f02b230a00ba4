/*
 * A toolbar item with a bindable IsVisible that adds itself to, or removes itself from, its parent
 * ContentPage's ToolbarItems when the value changes.
 */
using System;
using Xamarin.Forms;

namespace TorroVik.Utils.CustomViews
{
	public class BindableToolbarItem : ToolbarItem
	{

		public static readonly BindableProperty IsVisibleProperty =
			BindableProperty.Create("IsVisible", typeof(bool), typeof(BindableToolbarItem), true, propertyChanged: OnIsVisibleChanged);

		public bool IsVisible
		{
			set { SetValue(IsVisibleProperty, value); }
			get { return (bool)GetValue(IsVisibleProperty); }
		}

		private static void OnIsVisibleChanged(BindableObject bindable, object oldvalue, object newvalue)
		{

			var bindablebutton = bindable as BindableToolbarItem;
			// Changes made before the item has a parent do nothing, and they are not applied
			// later.
			if (bindablebutton == null || bindablebutton.Parent == null)
			{
				return;
			}

			// Assumes the parent is a ContentPage; any other parent type makes this cast throw.
			var items = ((ContentPage)bindablebutton.Parent).ToolbarItems;
			if ((bool)newvalue && !items.Contains(bindablebutton))
			{

				// The Contains check runs now, but the add is queued to the main thread.
				Device.BeginInvokeOnMainThread(() => { items.Add(bindablebutton); });
				return;
			}
			if (!(bool)newvalue && items.Contains(bindablebutton))
			{
				Device.BeginInvokeOnMainThread(() => { items.Remove(bindablebutton); });
			}
		}
	}
}
