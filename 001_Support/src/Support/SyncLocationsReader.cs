/*
 * Loads sync locations from the XML that SyncLocationsWriter saves and adds each one to the given
 * SyncLocationStore. ReadSyncLocations finds the root, ReadRoot walks it for the set element,
 * ReadLocations walks that set, and ReadLocation turns one location element's attributes into a
 * SyncLocation. Each level returns with the reader on its own end tag so the level above can
 * continue. Locations are added as they are read, so a bad entry throws after earlier ones are
 * already in the store.
 */
using System;
using System.IO; // For TextReader.
using System.Xml; // For XmlReader / XmlWriter.
using CymeNex;
using CymeNex.Sync;

namespace Support
{
    /// <summary>
    /// Gets HasAttribute, ReadAttribute and ReadBoolAttribute from XmlAttributeParser. One instance
    /// is bound to one text source and one store.
    /// </summary>
    internal class SyncLocationsReader : XmlAttributeParser
    {
        private TextReader textReader;
        private SyncLocationStore locationStore;

        public SyncLocationsReader(TextReader reader, SyncLocationStore syncSet)
        {
            textReader = reader;
            locationStore = syncSet;
        }

        /// <summary>
        /// Acts only on element nodes. A root with any name other than the shared root name throws
        /// before any location is added.
        /// </summary>
        public void ReadSyncLocations()
        {
            using (XmlReader xr = XmlReader.Create(textReader))
            {
                while (xr.Read())
                {
                    if (xr.NodeType == XmlNodeType.Element)
                    {
                        if (xr.Name == SyncLocationsWriter.SyncRootElement)
                        {
                            ReadRoot(xr);
                        }
                        else
                        {
                            throw new ApplicationException("Unrecognised tag name '" + xr.Name + "'. Expected '" + SyncLocationsWriter.SyncRootElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The root carries no attributes and accepts only the set element as a child. Several set
        /// elements would all be read into the same store.
        /// </summary>
        private void ReadRoot(XmlReader reader)
        {
            if (reader.IsEmptyElement) return;
            while ((reader.NodeType != XmlNodeType.EndElement || reader.Name != SyncLocationsWriter.SyncRootElement))
            {
                reader.Read();
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == SyncLocationsWriter.LocationsElement)
                    {
                        ReadLocations(reader);
                    }
                    else
                    {
                        throw new ApplicationException("Unrecognised tag name '" + reader.Name + "' expected '" + SyncLocationsWriter.LocationsElement + "'.");
                    }
                }
            }
        }

        /// <summary>
        /// Each location element is handed to ReadLocation. Location elements are self-closed when
        /// written, so the reader never needs to skip any content inside them.
        /// </summary>
        private void ReadLocations(XmlReader reader)
        {
            if (reader.IsEmptyElement) return;
            while ((reader.NodeType != XmlNodeType.EndElement || reader.Name != SyncLocationsWriter.LocationsElement))
            {
                reader.Read();
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == SyncLocationsWriter.LocationElement)
                    {
                        ReadLocation(reader);
                    }
                    else
                    {
                        throw new ApplicationException("Unrecognised tag name '" + reader.Name + "'. Expected '" + SyncLocationsWriter.LocationElement);
                    }
                }
            }
        }

        /// <summary>
        /// Name and LocationFullPath are required. The four flags are optional: database settings
        /// default to true and table, form and view settings to false. So a location with only Name
        /// and LocationFullPath syncs database settings only.
        /// </summary>
        private void ReadLocation(XmlReader reader)
        {
            string name, fullPath;
            bool databaseSettings = true;
            bool tableSettings = false;
            bool formSettings = false;
            bool viewSettings = false;

            if (HasAttribute(reader, SyncLocationsWriter.LocationNameAttribute))
            {
                name = ReadAttribute(reader, SyncLocationsWriter.LocationNameAttribute);
            }
            else
            {
                throw new ApplicationException(SyncLocationsWriter.LocationNameAttribute + " is missing for XML element " + SyncLocationsWriter.LocationElement + ". Can't read XML.");
            }

            if (HasAttribute(reader, SyncLocationsWriter.LocationPathAttribute))
            {
                fullPath = ReadAttribute(reader, SyncLocationsWriter.LocationPathAttribute);
            }
            else
            {
                throw new ApplicationException(SyncLocationsWriter.LocationPathAttribute + " is missing for XML element " + SyncLocationsWriter.LocationElement + ". Can't read XML.");
            }

            if (HasAttribute(reader, SyncLocationsWriter.SynchroniseDatabaseAttribute))
            {
                databaseSettings = ReadBoolAttribute(reader, SyncLocationsWriter.SynchroniseDatabaseAttribute);
            }

            if (HasAttribute(reader, SyncLocationsWriter.SynchroniseTablesAttribute))
            {
                tableSettings = ReadBoolAttribute(reader, SyncLocationsWriter.SynchroniseTablesAttribute);
            }

            if (HasAttribute(reader, SyncLocationsWriter.SynchroniseFormsAttribute))
            {
                formSettings = ReadBoolAttribute(reader, SyncLocationsWriter.SynchroniseFormsAttribute);
            }

            if (HasAttribute(reader, SyncLocationsWriter.SynchroniseViewsAttribute))
            {
                viewSettings = ReadBoolAttribute(reader, SyncLocationsWriter.SynchroniseViewsAttribute);
            }
            // A new SyncLocation is built for each element and added at once, with its arguments
            // in the order name, path, database, tables, forms, views.
            locationStore.AddLocation(new SyncLocation(name, fullPath, databaseSettings, tableSettings, formSettings, viewSettings));
        }
    }
}
