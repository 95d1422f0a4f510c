/*
 * Saves every location in a SyncLocationStore as indented XML: a root, one set element, and one
 * element per location holding its name, path and four sync flags as attributes. The static names
 * are shared with SyncLocationsReader, so they define the saved format for both sides.
 */
using CymeNex.Sync;
using System.Xml; // For XmlReader / XmlWriter.


namespace Support
{
    internal class SyncLocationsWriter : XmlAttributeParser
    {
        private SyncLocationStore locationStore;

        public SyncLocationsWriter(SyncLocationStore syncLocationSet)
        {
            locationStore = syncLocationSet;
        }

        /// <summary>
        /// The set element is written even when the store has no locations, giving a self-closed
        /// tag that ReadLocations returns from at once.
        /// </summary>
        public void Save(System.IO.TextWriter writer)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter xw = XmlWriter.Create(writer, settings))
            {
                xw.WriteStartDocument();

                xw.WriteStartElement(SyncRootElement);

                xw.WriteStartElement(LocationsElement);
                foreach (SyncLocation sl in locationStore.Locations)
                {
                    WriteLocation(xw, sl);
                }
                xw.WriteEndElement();

                xw.WriteEndElement(); // End of root element.

                xw.WriteEndDocument();
                xw.Flush();
                xw.Close();
            }
        }
        /// <summary>
        /// All four flags are always written, so the reader's defaults never apply to this output.
        /// </summary>
        private void WriteLocation(XmlWriter xw, SyncLocation sl)
        {
            xw.WriteStartElement(LocationElement);
            xw.WriteAttributeString(LocationNameAttribute, sl.Name);
            xw.WriteAttributeString(LocationPathAttribute, sl.LocationFullPath);
            xw.WriteAttributeString(SynchroniseDatabaseAttribute, FormatBool(sl.SynchroniseDatabaseSettings));
            xw.WriteAttributeString(SynchroniseTablesAttribute, FormatBool(sl.SynchroniseTableSettings));
            xw.WriteAttributeString(SynchroniseFormsAttribute, FormatBool(sl.SynchroniseForms));
            xw.WriteAttributeString(SynchroniseViewsAttribute, FormatBool(sl.SynchroniseViews));
            xw.WriteEndElement();
        }

        /// <summary>
        /// The reader matches these names exactly, so changing any of them changes the saved format
        /// and stops existing files from loading.
        /// </summary>
        public static string SyncRootElement = "SyncLocations";
        public static string LocationsElement = "SyncLocationSet";
        public static string LocationElement = "SyncLocation";
        public static string LocationNameAttribute = "Name";
        public static string LocationPathAttribute = "LocationFullPath";
        public static string SynchroniseDatabaseAttribute = "SynchroniseDatabaseSettings";
        public static string SynchroniseTablesAttribute = "SynchroniseTableSettings";
        public static string SynchroniseFormsAttribute = "SynchroniseForms";
        public static string SynchroniseViewsAttribute = "SynchroniseViews";
    }
}
