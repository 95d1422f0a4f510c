using Support;

namespace CymeNex.DatabaseTemplate.Base
{
    /// <summary>
    /// Version numbering database template.
    /// </summary>
    public abstract class DatabaseTemplateVersioned : DatabaseTemplate
    {
        /// <summary>
        /// The major version must match exactly. The minor version of the application must be at
        /// least the template's. For example, template 2.3 is accepted by 2.3 and 2.5, and rejected
        /// by 2.1, 1.x and 3.x.
        /// </summary>
        public override bool IsCompatibleWithApplicationVersion(int applicationMajorVersion, int applicationMinorVersion, out string incompatibleMessage)
        {
            if (applicationMajorVersion < MajorVersion)
            {
                incompatibleMessage = string.Format("This database template requires {0}.{1}. You are using {2}.{3}. You need to upgrade.", MajorVersion, MinorVersion, applicationMajorVersion, applicationMinorVersion);
                return false;
            }
            else if (applicationMajorVersion > MajorVersion)
            {
                incompatibleMessage = string.Format("This database template requires {0}.{1}. You are using {2}.{3}. You need to downgrade, or see if there is a {4} version of this database template available.", MajorVersion, MinorVersion, applicationMajorVersion, applicationMinorVersion, applicationMajorVersion);
                return false;
            }
            else if (applicationMinorVersion < MinorVersion)
            {
                incompatibleMessage = string.Format("This database template is from a {0}.{1} database. You have a {2}.{3} database. This version of the software isn't new enough. You need to upgrade. Alternatively, check {4}.x media for another version of this database template.", MajorVersion, MinorVersion, applicationMajorVersion, applicationMinorVersion, applicationMajorVersion);
                return false;
            }
            else
            {
                incompatibleMessage = "";
                return true;
            }
        }

        /// <summary>
        /// Creates the database described by this database template.
        /// </summary>
        internal override void ApplyTo(DatabaseContext database, int majorVersion, int minorVersion)
        {
            string incompatibleMessage;
            // The check runs before any reading, so an incompatible template leaves the database
            // untouched.
            if (!IsCompatibleWithApplicationVersion(majorVersion, minorVersion, out incompatibleMessage))
            {
                throw new ReportDisabledException(incompatibleMessage);
            }
            // The file is read again from the start, this time with a database, so every command
            // is applied.
            CreateDatabaseTemplateReader().ReadInto(database);
        }

        /// <summary>
        /// Create a reader that can be used to recreate this database template into a new database.
        /// </summary>
        protected abstract TemplateReader CreateDatabaseTemplateReader();

        /// <summary>
        /// The major version used by this database template.
        /// </summary>
        internal abstract int MajorVersion { get; }

        /// <summary>
        /// The minor version used by this database template.
        /// </summary>
        internal abstract int MinorVersion { get; }
    }
}
