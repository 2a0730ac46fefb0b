/*
 * Registers a bool attached property named IsLink with a default of false.
 */
using System.Windows;

namespace CydeTra.Converters
{
	public static class MenuItemExtensions
	{
		public static readonly DependencyProperty IsLinkProperty = DependencyProperty.RegisterAttached("IsLink", typeof(bool), typeof(MenuItemExtensions), new PropertyMetadata(false));

		/// <summary>
		/// The accessors take UIElement, so XAML can attach the property only to UIElement types.
		/// </summary>
		public static void SetIsLink(UIElement element, bool value)
		{
			element.SetValue(IsLinkProperty, value);
		}

		public static bool GetIsLink(UIElement element)
		{
			return (bool)element.GetValue(IsLinkProperty);
		}
	}
}
