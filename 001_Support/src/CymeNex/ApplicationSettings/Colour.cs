namespace CymeNex.ApplicationSettings
{
	/// <summary>
	/// Class to describe a display colour.
	/// </summary>
	public class Colour
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="red">Red component.</param>
		/// <param name="green">Green component.</param>
		/// <param name="blue">Blue component.</param>
		public Colour(float red, float green, float blue)
		{
			this.Red=red;
			this.Green=green;
			this.Blue=blue;
		}

		/// <summary>
		/// Constructor with a colour to copy.
		/// </summary>
		/// <param name="colourToCopy">Colour to copy.</param>
		public Colour(Colour colourToCopy)
		{
			// Copies each component so the new colour shares no state with the source colour.
			this.Red=colourToCopy.Red;
			this.Green=colourToCopy.Green;
			this.Blue=colourToCopy.Blue;
		}

		/// <summary>
		/// Red component, in the range 0.0 to 1.0.
		/// </summary>
		public float Red
		{
			get
			{
				return red;
			}
			set
			{
				red=value;
			}
		}

		/// <summary>
		/// Green component, in the range 0.0 to 1.0.
		/// </summary>
		public float Green
		{
			get
			{
				return green;
			}
			set
			{
				green=value;
			}
		}

		/// <summary>
		/// Blue component, in the range 0.0 to 1.0.
		/// </summary>
		public float Blue
		{
			get
			{
				return blue;
			}
			set
			{
				blue=value;
			}
		}

		/// <summary>
		/// Gets whether this colour is the same as another colour.
		/// </summary>
		/// <param name="other">Other colour to compare with.</param>
		public bool SameColourAs(Colour other)
		{
			// A null colour never matches, so a set colour compared with an unset one counts as
			// different.
			if (other==null) return false;
			// Exact float equality is used, so 0.75f and a value read back as 0.7500001f are
			// different colours.
			return (Red==other.Red && Green==other.Green && Blue==other.Blue);
		}

		private float red;
		private float green;
		private float blue;
	}

}
