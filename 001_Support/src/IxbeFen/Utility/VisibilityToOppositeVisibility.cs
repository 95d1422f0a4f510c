using System;
using System.Windows;
using System.Windows.Data;

namespace IxbeFen.Utility
{
	/// <summary>
	/// Converts Visible to Collapsed and any other visibility to Visible, both ways.
	/// </summary>
	class VisibilityToOppositeVisibility
		: IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return (Visibility)value == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return (Visibility)value == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
		}
	}
}
