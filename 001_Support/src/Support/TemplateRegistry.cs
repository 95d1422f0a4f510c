/*
 * Appends built-in templates to a list that TemplateLoader has already filled with web templates.
 * Two are always added. When AppContext.Instance.IsPathOverridden is true, a sample template and
 * six stress-test templates follow.
 */
using System;
using System.Collections.Generic;

namespace Support
{
    static class TemplateRegistry
    {
        public static void AddDefaults(List<CymeNex.DatabaseTemplate.Base.DatabaseTemplate> templates)
        {
            templates.Add(new CymeNex.DatabaseTemplate.DatabaseTemplate_CollectionOther());
            templates.Add(new ImageOrientationTemplate());

	        if (AppContext.Instance.IsPathOverridden)
	        {
		        templates.Add(new SampleDatabaseTemplate());
				// Six sizes from 100 to 250000; each value appears in that template's name and
				// default filename.
				templates.Add(new CymeNex.DatabaseTemplate.DatabaseTemplate_StressTest(100));
				templates.Add(new CymeNex.DatabaseTemplate.DatabaseTemplate_StressTest(500));
				templates.Add(new CymeNex.DatabaseTemplate.DatabaseTemplate_StressTest(1000));
				templates.Add(new CymeNex.DatabaseTemplate.DatabaseTemplate_StressTest(10000));
				templates.Add(new CymeNex.DatabaseTemplate.DatabaseTemplate_StressTest(50000));
				templates.Add(new CymeNex.DatabaseTemplate.DatabaseTemplate_StressTest(250000));
			}
		}
    }
}
