/*
 * Builds one MatchNavigator per tag of the option set, in tag order, and adds an empty-prefix
 * navigator over all files last when IsLocked is set. Nothing is built unless IsReadOnly is set.
 * Example: tags A and B with IsLocked give three navigators.
 */
using System.Collections.Generic;

namespace App.Catalog
{
    internal class OptionBuilder
    {
        private RecordEntry m_entry;
        private OptionSet m_options;

        public OptionBuilder(RecordEntry entry, OptionSet options)
        {
            m_entry = entry;
            m_options = options;
        }

        public IReadOnlyList<MatchNavigator> BuildChoices()
        {
            List<MatchNavigator> choices = new List<MatchNavigator>();
            if (!m_options.IsReadOnly)
            {
                return choices;
            }
            foreach (string tag in m_options.Tags)
            {
                MatchNavigator navigator = new MatchNavigator(tag, m_entry);
                choices.Add(navigator);
            }
            if (m_options.IsLocked)
            {
                MatchNavigator untagged = new MatchNavigator("", m_entry);
                choices.Add(untagged);
            }
            return choices;
        }
    }
}
