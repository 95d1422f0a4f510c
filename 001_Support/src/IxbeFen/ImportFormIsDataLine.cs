/*
 * WPF value converter that, for an import preview row, reports whether it is treated as a data
 * line. The converter is given the DataGridRow itself and walks up the visual tree to its DataGrid
 * and then to the enclosing ImportForm, whose FirstDataLine sets the cut-off. The binding is
 * one-way only: ConvertBack throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace IxbeFen
{
    public class ImportFormIsDataLine : IValueConverter
    {
        /// <summary>
        /// One shared instance, usable from XAML or code, as the converter keeps no state.
        /// </summary>
        public static readonly IValueConverter Instance = new ImportFormIsDataLine();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                DataGridRow row = (DataGridRow)value;
                DataGrid dataGrid = findParent<DataGrid>(row);
                // The selected row always counts as a data line, whatever its number.
                if (dataGrid.SelectedItem == row.DataContext)
                {
                    return true;
                }
                // Column 0 of the row's DataRowView holds the line number as text; for example,
                // with FirstDataLine 3, a row "2" gives false and a row "3" gives true.
                int lineNumber = Int32.Parse((string)((System.Data.DataRowView)row.DataContext)[0]);
                int firstDataLine = findParent<ImportForm>(dataGrid).FirstDataLine;
                return lineNumber >= firstDataLine;
            }
            catch (Exception)
            {

                // Any failure, such as a wrong cast, unparsable text or no parent grid or form,
                // makes the row count as a data line.
                return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Starts with the child's parent, so the child itself is never returned; gives null when
        /// no ancestor of type T is found.
        /// </summary>
        private static T findParent<T>(DependencyObject child) where T : DependencyObject
        {
            Object current = child;
            while (current != null)
            {
                current = VisualTreeHelper.GetParent((DependencyObject)current);
                if (current != null && current is T)
                {
                    return (T)current;
                }
            }
            return default(T);
        }
    }
}
