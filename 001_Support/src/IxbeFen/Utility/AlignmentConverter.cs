using System.Windows;
using System.Windows.Media.Effects;
using CymeNex;

namespace IxbeFen.Utility
{
	/// <summary>
	/// An object that can convert between Windows text alignment and KitBase format text alignment
	/// </summary>
	public class AlignmentConverter
	{
		/// <summary>
		/// Determines the most appropriate text alignment for a given KitBase format text alignment.
		/// </summary>
		/// <param name="alignment">The KitBase format text alignment</param>
		/// <returns>
		/// The Windows TextAlignment to apply to a TextBlock
		/// </returns>
		public static TextAlignment ConvertTextAlignment(CymeNex.Database.TextAlignment alignment)
		{
			// Only Center and Right are mapped explicitly. Every other KitBase alignment value,
			// including any added later, falls back to Left.
			if (alignment == CymeNex.Database.TextAlignment.Center)
			{
				return TextAlignment.Center;
			}

			if (alignment == CymeNex.Database.TextAlignment.Right)
			{
				return TextAlignment.Right;
			}

			return TextAlignment.Left;
		}
	}
}
