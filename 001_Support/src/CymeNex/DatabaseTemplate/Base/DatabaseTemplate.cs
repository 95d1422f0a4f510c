using Support;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Design.Form;
using CymeNex.Design.View;

namespace CymeNex.DatabaseTemplate.Base
{
    /// <summary>
    /// Base class for any database template.
    /// A database template can be used to quickly create a new database.
    /// </summary>
    public abstract class DatabaseTemplate
    {
        /// <summary>
        /// The name of this database template.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// The description for this database template.
        /// </summary>
        public abstract string Description { get; }

        /// <summary>
        /// Gets the default filename used when creating a new database, or null if this isn't valid in this context.
        /// </summary>
        public abstract string DefaultNewDatabaseFilename { get; }

        /// <summary>
        /// Creates the database described by this database template.
        /// </summary>
        internal abstract void ApplyTo(DatabaseContext database, int majorVersion, int minorVersion);

        /// <summary>
        /// This function gets called to perform any last-minute operations to a table field.
        /// </summary>
        internal static Field ConfigureField(Table table, System.Guid fieldId)
        {
            Field field = table.GetOrAddField(fieldId);
            field.ApplyNameUpdate(System.Guid.NewGuid(), System.DateTime.UtcNow, "0");
            field.ApplyDescriptionUpdate(System.Guid.NewGuid(), System.DateTime.UtcNow, "½");
            field.ApplyFieldDefinitionUpdate(System.Guid.NewGuid(), System.DateTime.UtcNow, new FieldDefinitionSystem_DateTime_ImportStarted());
            return field;
        }

        /// <summary>
        /// Returns true if this database template works with the specified version of application.
        /// Returns false if it doesn't, in which case an output string describing the incompatibility is also returned.
        /// </summary>
        public virtual bool IsCompatibleWithApplicationVersion(int applicationMajorVersion, int applicationMinorVersion, out string incompatibleMessageOut)
        {
            incompatibleMessageOut = "";
            return true;
        }
    }
}
