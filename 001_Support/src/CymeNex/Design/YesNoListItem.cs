/*
 * Pairs a boolean with a display name taken from the string table. One table entry is used for
 * true and another for false. Both setters are private, so the pair is fixed once the constructor
 * has run.
 */
using System.Text;

namespace CymeNex.Design
{
    public class YesNoListItem
    {
        private bool value;
        private string name;
 
        public YesNoListItem(bool value)
        {
            Value = value;
            if (value)
            {
                Name = Support.StringTable.GetString(18427);
            }
            else
            {
                Name = Support.StringTable.GetString(18407);
            }
        }

        public bool Value
        {
            get { return value; }
            private set { this.value = value; }
        }

        public string Name
        {
            get { return name; }
            private set { name = value; }
        }
    }
}
