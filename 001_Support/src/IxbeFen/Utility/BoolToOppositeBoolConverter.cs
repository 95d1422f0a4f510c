using System;
using System.Windows.Data;

namespace IxbeFen.Utility
{
	/// <summary>
	/// Converts a boolean value to its opposite, both ways.
	/// </summary>
	class BoolToOppositeBoolConverter
		: IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return !(bool)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return !(bool)value;
		}
	}
}
