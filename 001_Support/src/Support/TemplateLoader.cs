using System;
using System.Collections.Generic;

namespace Support
{
    /// <summary>
    /// Klasse zum Laden der DatabaseTemplates aus dem Internet
    /// </summary>
    class TemplateLoader
    {
        /// <summary>
        /// Ladet die DatabaseTemplates aus dem Internet
        /// </summary>
        /// <param name="templates">Kann NULL sein, wenn ein Fehler beim Laden auftritt</param>
        /// <returns>True, wenn die Ladung erfolgreich ist</returns>
        public bool TryLoad(IActivatableItem settings, out IReadOnlyList<CymeNex.DatabaseTemplate.Base.DatabaseTemplate> templates)
        {
            // settings is passed to TemplateSource, whose Source property reads it, so it must not
            // be null here.
            TemplateSource intranetLoader = new TemplateSource(settings);
            IReadOnlyList<string> urlStrings;
            try
            {
                urlStrings = intranetLoader.ReadLines();
            }
            catch (Exception ex)
            {
                // DatabaseTemplates aus Intranet konnten nicht geladen werden
                LogWriter.Current.LogException(ex); // Log the incident!
                // On failure nothing is returned, not even the built-in templates.
                templates = null;
                return false;
            }
            List<CymeNex.DatabaseTemplate.Base.DatabaseTemplate> webtemplates = new List<CymeNex.DatabaseTemplate.Base.DatabaseTemplate>();

            foreach (string url in urlStrings)
            {
                // One web template per line of the list; the constructor makes no network call.
                webtemplates.Add(new CymeNex.DatabaseTemplate.Web.DatabaseTemplateWeb(url));
            }

            // Built-in templates are appended after the web templates, so they always follow them
            // in the list.
            TemplateRegistry.AddDefaults(webtemplates);
            templates = webtemplates;
            return true;
        }
                                        
    }
}
