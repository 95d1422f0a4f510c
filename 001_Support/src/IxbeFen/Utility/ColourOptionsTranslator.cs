/*
 * Turns colour settings stored in the application options into WPF brushes. A colour the user has
 * set wins unless forceDefault is true. Otherwise a fixed default per colour Id is used, most of
 * them taken from the system colours.
 */
using System.Windows;
using System.Windows.Media;
using CymeNex.ApplicationSettings;

namespace IxbeFen.Utility
{
    public class ColourOptionsTranslator
    {
        private Support.ApplicationOptions objRecognitionOptions;

        public ColourOptionsTranslator(Support.ApplicationOptions options)
		{
			objRecognitionOptions = options;
		}
        public SolidColorBrush GetColour(Support.ApplicationOptions.ColourId colourId, bool forceDefault = false)
		{
			// The options are asked twice, once for the null test and once for the value. Passing
			// forceDefault true skips any user colour and returns the built-in default.
			if (!forceDefault && objRecognitionOptions.GetColour(colourId) != null)
			{
				return asText((CymeNex.ApplicationSettings.Colour)objRecognitionOptions.GetColour(colourId));
			}

			switch (colourId)
			{
				// Both gridline kinds default to null, meaning no brush rather than a colour.
				case Support.ApplicationOptions.ColourId.HorizontalGridline:
					return null;
				case Support.ApplicationOptions.ColourId.VerticalGridLine:
					return null;
				case Support.ApplicationOptions.ColourId.Text:
					return SystemColors.WindowTextBrush;
				case Support.ApplicationOptions.ColourId.TextDeletedRow:
					return SystemColors.WindowTextBrush;
				case Support.ApplicationOptions.ColourId.RowBackground:
					return SystemColors.WindowBrush;
				case Support.ApplicationOptions.ColourId.RowBackgroundAlternate:
					return SystemColors.WindowBrush;
				case Support.ApplicationOptions.ColourId.SelectedText:
					return SystemColors.HighlightTextBrush;
				case Support.ApplicationOptions.ColourId.SelectedRowBackground:
					return SystemColors.HighlightBrush;
				case Support.ApplicationOptions.ColourId.SelectedCellBorder:
					return SystemColors.WindowTextBrush;
				// Any colour Id not listed above falls back to purple.
				default:
					return Brushes.Purple;
			}

		}

        private SolidColorBrush asText(Colour colour)
        {
            // Builds an opaque brush from scRGB components (alpha 1), so Red, Green and Blue are
            // used as 0 to 1 floats rather than bytes.
            return new SolidColorBrush(Color.FromScRgb(1f, colour.Red, colour.Green, colour.Blue));
        }
    }
}
