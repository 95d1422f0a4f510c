// Resource class written for this build: the sources name it but do not hold it (README, "Resources written for this build").
namespace Support
{
    /// <summary>
    /// Texts of the table views by id, each text read off its id's name.
    /// </summary>
    internal class Language
    {
        private static readonly Language current = new Language();

        internal enum StringId
        {
            AddNewRecord,
            ChangingTheLayoutOfYourForm,
            Details,
            Edit,
            SelectRecordToEditTheQuestion,
            SelectedView,
            ViewRecordDetails,
            YouMustBeASystemAdministratorToViewRecordChangeHistory
        }

        internal static Language Current
        {
            get { return current; }
        }

        internal string GetString(StringId id)
        {
            switch (id)
            {
                case StringId.AddNewRecord: return "Add new record";
                case StringId.ChangingTheLayoutOfYourForm: return "changing-the-layout-of-your-form";
                case StringId.Details: return "Details";
                case StringId.Edit: return "Edit";
                case StringId.SelectRecordToEditTheQuestion: return "Select a record to edit.";
                case StringId.SelectedView: return "Selected view";
                case StringId.ViewRecordDetails: return "View record details";
                default: return "You must be a system administrator to view the record change history.";
            }
        }
    }
}
