/*
 * An entry for a tab list, holding an id, a display name and whether it is the default. Its values
 * can only be set by its constructor.
 */
namespace Support
{
    public class TabItem2
    {
        // Core

        private System.Guid id;
        public System.Guid Id
        {
            get
            {
                return this.id;
            }
            private set
            {
                this.id = value;
            }
        }
        private string name;
        public string Name
        {
            get
            {
                return this.name;
            }
            private set
            {
                this.name = value;
            }
        }
        private bool isDefault;
        public bool IsDefault
        {
            get
            {
                return this.isDefault;
            }
            private set
            {
                this.isDefault = value;
            }
        }

        internal TabItem2(System.Guid id, string name, System.Guid defaultId)
        {
            this.Id = id;
            this.Name = name;
            // Decided once at construction by comparing against the default id passed in. It does
            // not follow later changes to the default tab.
            this.IsDefault = id == defaultId;
        }
    }
}
