/*
 * A setup step that, when applied, turns on the defaults flag of the session's query; its name and
 * code come from resource strings and its description is empty.
 */
namespace App.Catalog
{
    /// <summary>
    /// A setup step that switches the session's query to its defaults
    /// </summary>
    internal class DefaultStep : ImportStepBase
    {
        public override string StepName
        {
            get
            {
                return ResourceStrings.Get(8545);
            }
        }

        public override string StepCode
        {
            get
            {
                return ResourceStrings.Get(8325);
            }
        }

        public override string StepDescription
        {
            get
            {
                return "";
            }
        }

        internal override void Apply(DataSession session, int fromVersion, int toVersion)
        {
            // Both version arguments are ignored.
            session.Query.UseDefaults = true;
        }
    }
}
