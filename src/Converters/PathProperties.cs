/*
 * Registers a string attached property named Data with an empty default. XAML reads and writes it
 * as PathProperties.Data through the static Get and Set pair.
 */
using System.Windows;

namespace CydeTra.Converters
{
	public static class PathProperties
	{
		/// <summary>
		/// The metadata default is string.Empty, so GetData never returns null unless null is set
		/// explicitly.
		/// </summary>
		public static readonly DependencyProperty DataProperty = DependencyProperty.RegisterAttached("Data", typeof(string), typeof(PathProperties), new FrameworkPropertyMetadata(string.Empty));

		public static void SetData(DependencyObject element, string value)
		{
			element.SetValue(DataProperty, value);
		}

		public static string GetData(DependencyObject element)
		{
			return (string)element.GetValue(DataProperty);
		}
	}
}
