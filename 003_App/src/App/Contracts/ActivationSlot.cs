/*
 * Holds one editable text value, which Clear resets to an empty string while leaving the object in
 * place.
 */
namespace App.Contracts
{
    internal class ActivationSlot
    {
        private string mText;

        public ActivationSlot(string text)
        {
            mText = text;
        }

        public string Text { get => mText; set => mText = value; }

        public void Clear()
        {
            mText = "";
        }
    }
}
