/*
 * Maps a bool binding to Visibility: false gives Hidden and true gives Visible. Hidden keeps the
 * element's layout space, unlike Collapsed.
 */
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Effects;

using CymeNex.Database;


namespace IxbeFen.Utility
{
	/// <summary>
	/// Converts a true or false boolean value to a visible or hidden control
	/// </summary>
	class BooleanToVisibleOrHiddenValueConverter
		: IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The cast requires a boxed bool, so a null or non-bool value throws here.
			if ((bool)value == false)
			{
				return Visibility.Hidden;
			}
			else
			{
				return Visibility.Visible;
			}

		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Only Hidden maps back to false, so Collapsed and Visible both give true.
			if ((Visibility)value == Visibility.Hidden)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

	}
}
