using System.IO;
using System.Xml;


namespace Support
{
	/// <summary>
	/// Writer for mobile version settings.
	/// </summary>
	internal class MobileOptionsWriter : XmlAttributeParser
	{

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sourceSettings">Settings to save.</param>
        public MobileOptionsWriter(MobileOptions sourceSettings)
        {
            this.settings = sourceSettings;
        }

        /// <summary>
        /// Name of root element node.
        /// </summary>
        public static string RootElementName = StringTable.GetString(112941);

	    /// <summary>
	    /// Name of options node.
	    /// </summary>
	    public static string SettingsElementName = StringTable.GetString(113119);

	    /// <summary>
	    /// Name of enable option.
	    /// </summary>
	    public static string EnabledAttributeName = StringTable.GetString(113102);

	    /// <summary>
	    /// Port option.
	    /// </summary>
	    public static string PortAttributeName = StringTable.GetString(113124);

	    /// <summary>
	    /// Synchronise database settings option.
	    /// </summary>
	    public static string SyncDatabaseAttributeName = StringTable.GetString(113040);

	    /// <summary>
	    /// Synchronise table settings option.
	    /// </summary>
	    public static string SyncTableAttributeName = StringTable.GetString(113072);

        /// <summary>
        /// Synchronise form settings option.
        /// </summary>
        public static string SyncFormsAttributeName = StringTable.GetString(112211);

        /// <summary>
        /// Synchronise view settings option.
        /// </summary>
        public static string SyncViewsAttributeName = StringTable.GetString(112206);

        /// <summary>
        /// Writes the configuration for this assembly to a stream.
        /// </summary>
        /// <param name="writer">Stream to write to.</param>
        public void Write(StreamWriter writer)
        {
            // This local shadows the settings field, so the option values below are read through
            // this.settings.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (System.Xml.XmlWriter xw = XmlWriter.Create(writer, settings))
            {
                // Document
                xw.WriteStartDocument();
                xw.WriteStartElement(RootElementName);

                // Mobile options
                xw.WriteAttributeString(EnabledAttributeName, this.FormatBool(this.settings.Enabled));
                // Enabled sits on the root element and the rest on the child element.
                // MobileOptionsReader expects exactly this layout.
                xw.WriteStartElement(SettingsElementName);
                // Every option is always written, so a saved file never depends on the defaults.
                xw.WriteAttributeString(PortAttributeName, this.FormatInt(this.settings.Port));
                xw.WriteAttributeString(SyncDatabaseAttributeName, this.FormatBool(this.settings.SynchroniseDatabaseSettings));
                xw.WriteAttributeString(SyncTableAttributeName, this.FormatBool(this.settings.SynchroniseTableSettings));
                xw.WriteAttributeString(SyncFormsAttributeName, this.FormatBool(this.settings.SynchroniseForms));
                xw.WriteAttributeString(SyncViewsAttributeName, this.FormatBool(this.settings.SynchroniseViews));
                xw.WriteEndElement();

                // Document
                xw.WriteEndElement();
                xw.WriteEndDocument();

                // Close
                xw.Flush();
                // XmlWriter.Create leaves the output open by default, so the StreamWriter is still
                // closed by the caller's using block.
                xw.Close();
            }
        }
        /// <summary>
        /// Settings to store.
        /// </summary>
        private MobileOptions settings;
	}
}
