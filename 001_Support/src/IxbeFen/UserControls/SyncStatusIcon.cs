/*
 * Gives a small icon one of five status colours by recolouring two colour stops. Setting Status
 * stores the value, then takes the fill colour from GetRedColour and the border colour from
 * GetOrangeColour; in every case the border is a darker shade of the fill. The constructor starts
 * the icon at Grey, and a value outside the enum falls through both switches to opaque black.
 */
using System.Windows;
using System.Windows.Media;

namespace IxbeFen.UserControls
{
    public partial class SyncStatusIcon
    {
        /// <summary>
        /// Explicit numbers 0 to 4; an int cast to this type outside that range reaches the black
        /// fallback in both colour methods.
        /// </summary>
        public enum StatusColour
        {
            Grey = 0,
            Yellow = 1,
            Green = 2,
            Amber = 3,
            Red = 4,
        }

        private StatusColour iconStatus;

        public SyncStatusIcon()
        {
            InitializeComponent();

            Status = StatusColour.Grey;
        }

        public StatusColour Status
        {
            get
            {
                return iconStatus;
            }
            set
            {
                iconStatus = value;

                // Example: Amber gives a fill of (255, 192, 32) and a border of (192, 96, 0).
                fillStop.Color = GetRedColour(value);
                borderStop.Color = GetOrangeColour(value);
            }
        }

        private Color GetRedColour(StatusColour status)
        {
            switch (status)
            {
                case StatusColour.Grey:
                {
                    return GetColour(192, 192, 192);
                }
                case StatusColour.Yellow:
                {
                    return GetColour(255, 255, 128);
                }
                case StatusColour.Green:
                {
                    return GetColour(32, 255, 32);
                }
                case StatusColour.Amber:
                {
                    return GetColour(255, 192, 32);
                }
                case StatusColour.Red:
                {
                    return GetColour(255, 32, 32);
                }
            }

            // Reached only for a value not named in the enum, such as (StatusColour)7.
            return GetColour(0, 0, 0);
        }

        private Color GetOrangeColour(StatusColour status)
        {
            switch (status)
            {
                case StatusColour.Grey:
                {
                    return GetColour(128, 128, 128);
                }
                case StatusColour.Yellow:
                {
                    return GetColour(224, 224, 16);
                }
                case StatusColour.Green:
                {
                    return GetColour(0, 192, 0);
                }
                case StatusColour.Amber:
                {
                    return GetColour(192, 96, 0);
                }
                case StatusColour.Red:
                {
                    return GetColour(160, 0, 0);
                }
            }

            return GetColour(0, 0, 0);
        }

        private Color GetColour(byte r, byte g, byte b)
        {
            // A default Color is all zeros, so alpha is set to 0xff explicitly; without it every
            // colour would be fully transparent.
            return new Color { R = r, G = g, B = b, A = 0xff };
        }
    }
}
