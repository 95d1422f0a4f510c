/*
 * Serialises an ApplicationOptions instance as one indented XML document on a caller-supplied
 * StreamWriter. The root element carries two attributes and holds four child elements in a fixed
 * order: colours, general, synchronise and forms. Each child holds its values as attributes,
 * formatted through the XmlAttributeParser helpers. Element and attribute names come from the
 * public static fields at the end, each read once from StringTable. Only the XmlWriter is closed;
 * the caller's StreamWriter is left open.
 */
using System.IO;
using System.Xml;
using CymeNex.ApplicationSettings;

namespace Support
{
	internal class SettingsXmlWriter : XmlAttributeParser
	{

		private ApplicationOptions options;

		public SettingsXmlWriter(ApplicationOptions options)
		{
			this.options = options;
		}

		/// <summary>
		/// Serialise the application settings.
		/// </summary>
		public void Write(StreamWriter stream)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartDocument();

				writer.WriteStartElement(RootElementName);
				// The root attribute named by VersionAttributeName carries DefaultDatabasePath as
				// raw text with no formatter, and FlagAttributeName carries AutoSaveEnabled.
				writer.WriteAttributeString(VersionAttributeName, options.DefaultDatabasePath);
				writer.WriteAttributeString(FlagAttributeName, FormatBool(options.AutoSaveEnabled));

				writer.WriteStartElement(ColoursElementName);
				// Three numeric options sit on the colours element itself, ahead of its colour
				// children: FontSize under WidthAttributeName, CellPadding under
				// HeightAttributeName and BorderWidth under ScaleAttributeName.
				writer.WriteAttributeString(WidthAttributeName, FormatUInt(options.FontSize));
				writer.WriteAttributeString(HeightAttributeName, FormatUInt(options.CellPadding));
				writer.WriteAttributeString(ScaleAttributeName, FormatUInt(options.BorderWidth));
				// Enum.GetValues yields every ColourId in ascending order of its underlying value,
				// so one colour element is written per member, and adding a member adds an element
				// with no change here.
				foreach (var cId in System.Enum.GetValues(typeof(ApplicationOptions.ColourId)))
				{
					WriteColour(writer, (ApplicationOptions.ColourId)cId, options.GetColour((ApplicationOptions.ColourId)cId));
				}
				writer.WriteEndElement();

				writer.WriteStartElement(GeneralElementName);
				// ListenPort is stored under PathAttributeName and SecondaryPort under
				// FolderAttributeName; the attribute names, not the option names, fix the file
				// layout.
				writer.WriteAttributeString(PathAttributeName, FormatInt(options.ListenPort));
				writer.WriteAttributeString(FolderAttributeName, FormatInt(options.SecondaryPort));
				writer.WriteAttributeString(EnabledAttributeName, FormatBool(options.ShowHiddenTables));
				writer.WriteEndElement();

				writer.WriteStartElement(SynchroniseElementName);
				// RetryCount is stored under SynchroniseModeAttributeName, and the four booleans
				// follow it.
				writer.WriteAttributeString(SynchroniseModeAttributeName, FormatInt(options.RetryCount));
				writer.WriteAttributeString(SynchroniseDatabaseSettingsAttributeName, FormatBool(options.SynchroniseDatabaseSettings));
				writer.WriteAttributeString(SynchroniseTableSettingsAttributeName, FormatBool(options.SynchroniseTableSettings));
				writer.WriteAttributeString(SynchroniseFormsAttributeName, FormatBool(options.SynchroniseForms));
				writer.WriteAttributeString(SynchroniseViewsAttributeName, FormatBool(options.SynchroniseViews));
				writer.WriteEndElement();

				writer.WriteStartElement(FormsElementName);
				writer.WriteAttributeString(ShowHiddenAttributeName, FormatBool(options.ShowTips));
				writer.WriteAttributeString(LabelAttributeName, options.Language);
				writer.WriteEndElement();

				// This closes the root. The start and end calls above must stay balanced so that
				// each child element closes before its next sibling opens.
				writer.WriteEndElement();

				writer.WriteEndDocument();
				writer.Flush();
				writer.Close();
			}
		}

		private void WriteColour(XmlWriter writer, ApplicationOptions.ColourId colourId, CymeNex.ApplicationSettings.Colour colour)
		{
			writer.WriteStartElement(ColourElementName);
			writer.WriteAttributeString(NameAttributeName, System.Enum.GetName(typeof(ApplicationOptions.ColourId), colourId));
			// A null colour still yields an element carrying only the name attribute, so the enum
			// member is recorded without components.
			if (colour != null)
			{
				writer.WriteAttributeString(RedAttributeName, FormatFloat(colour.Red));
				writer.WriteAttributeString(GreenAttributeName, FormatFloat(colour.Green));
				writer.WriteAttributeString(BlueAttributeName, FormatFloat(colour.Blue));
			}
			writer.WriteEndElement();
		}
		public static string RootElementName = StringTable.GetString(112249);
		public static string ColoursElementName = StringTable.GetString(112225);
		public static string ColourElementName = StringTable.GetString(112150);
		public static string GeneralElementName = StringTable.GetString(112159);
		public static string SynchroniseElementName = StringTable.GetString(113119);
		public static string FormsElementName = StringTable.GetString(112132);
		/// <summary>
		/// VersionAttributeName and NameAttributeName read the same StringTable entry; they sit on
		/// different elements, root and colour, so no element gets that attribute twice.
		/// </summary>
		public static string VersionAttributeName = StringTable.GetString(85924);
		public static string FlagAttributeName = StringTable.GetString(113102);
		public static string WidthAttributeName = StringTable.GetString(112181);
		public static string HeightAttributeName = StringTable.GetString(112166);
		public static string ScaleAttributeName = StringTable.GetString(112336);
		public static string NameAttributeName = StringTable.GetString(85924);
		public static string RedAttributeName = StringTable.GetString(112332);
		public static string GreenAttributeName = StringTable.GetString(112328);
		public static string BlueAttributeName = StringTable.GetString(112370);
		public static string PathAttributeName = StringTable.GetString(112381);
		public static string FolderAttributeName = StringTable.GetString(112361);
		public static string EnabledAttributeName = StringTable.GetString(112286);
		public static string SynchroniseModeAttributeName = StringTable.GetString(113124);
		public static string SynchroniseDatabaseSettingsAttributeName = StringTable.GetString(113040);
		public static string SynchroniseTableSettingsAttributeName = StringTable.GetString(113072);
		public static string SynchroniseFormsAttributeName = StringTable.GetString(112211);
		public static string SynchroniseViewsAttributeName = StringTable.GetString(112206);
		public static string ShowHiddenAttributeName = StringTable.GetString(112265);
		public static string LabelAttributeName = StringTable.GetString(112313);
	}
}
