/*
 * Holds a colour as three float components with no range checks, and offers a copying constructor
 * and an exact-equality comparison.
 */
namespace App.Catalog
{
    class RgbColour
    {
        private float _Red;
        private float _Green;
        private float _Blue;

        public RgbColour(float R, float G, float B)
        {
            Red = R;
            Green = G;
            Blue = B;
        }
        /// <summary>
        /// Copies the three components, so the new object is independent of param; a null param
        /// throws.
        /// </summary>
        public RgbColour(RgbColour param)
        {
            Red = param.Red;
            Green = param.Green;
            Blue = param.Blue;
        }

        public float Red
        {
            get { return _Red; }
            set { _Red = value; }
        }
        public float Green
        {
            get { return _Green; }
            set { _Green = value; }
        }
        public float Blue
        {
            get { return _Blue; }
            set { _Blue = value; }
        }

        public bool Matches(RgbColour param)
        {
            if (param == null)
            {
                return false;
            }
            else
            {
                // Exact float comparison: 0.75f equals 0.75f, but a value that differs in the last
                // bit does not match.
                return ((this.Red == param.Red) && (this.Green == param.Green) && (this.Blue == param.Blue));
            }
        }
    }
}
