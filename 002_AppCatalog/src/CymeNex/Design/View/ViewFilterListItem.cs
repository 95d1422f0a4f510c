/*
 * One row in a value picker: a stored value, the text shown for it, and a selection flag. The flag
 * raises PropertyChanged when it actually changes, so bound views can follow its state. The stored
 * and display values cannot change after construction.
 */
using System.ComponentModel;

namespace CymeNex.Design.View
{
    public class ViewFilterListItem : INotifyPropertyChanged
    {
        private bool selectedFlag;

        private string storedValue;

        private string displayValue;

        public ViewFilterListItem(string storedValue, string displayValue, bool selectedFlag)
        {
            StoredValue = storedValue;
            DisplayValue = displayValue;
            // The field is written directly rather than through the property, so no change event
            // fires for the starting state.
            this.selectedFlag = selectedFlag;
        }

        public string StoredValue
        {
            get
            {
                return storedValue;
            }

            private set
            {
                storedValue = value;
            }
        }

        public string DisplayValue
        {
            get
            {
                return displayValue;
            }

            private set
            {
                displayValue = value;
            }
        }

        public bool SelectedFlag
        {
            get
            {
                return selectedFlag;
            }

            set
            {
                // Assigning the current value again raises nothing. The handler is copied to a
                // local first so the null check and the call see the same delegate.
                if (selectedFlag != value)
                {
                    selectedFlag = value;
                    var args = new PropertyChangedEventArgs("SelectedFlag");
                    var handler = PropertyChanged;
                    if (handler != null)
                    {
                        handler(this, args);
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
