/*
 * Serializes a View to indented XML in the shape that ViewXmlReader reads back. The output is one
 * view element carrying the view's attributes and a columns element. Each column holds a values
 * list taken from its prefilter and a filter list taken from its stored filter values. Element and
 * attribute names are public static fields filled from the string table when the type is first
 * used. The reader looks up names through these same fields, so the format stays identical in both
 * directions.
 */
using System;
using System.IO;
using CymeNex.Design.View;
using System.Text;
using System.Xml;

namespace Support
{
	class ViewXmlWriter : XmlAttributeParser
	{
		private View view;

		public static String ViewElementName = StringTable.GetString(85964);
		public static String ColumnsElementName = StringTable.GetString(86007);
		public static String ColumnElementName = StringTable.GetString(86015);
		public static String ValuesElementName = StringTable.GetString(86008);
		public static String ValueElementName = StringTable.GetString(85992);
		public static String FilterElementName = StringTable.GetString(85913);
		public static String FilterValueElementName = StringTable.GetString(85942);
		public static String IdAttributeName = StringTable.GetString(85924);
		public static String LastSavedAttributeName = StringTable.GetString(86850);
		public static String GroupByFirstAttributeName = StringTable.GetString(85921);
		public static String IsDeletedAttributeName = StringTable.GetString(85083);
		public static String NameAttributeName = StringTable.GetString(86056);
		public static String ParentTableAttributeName = StringTable.GetString(85057);
		public static String ViewGroupFieldAttributeName = StringTable.GetString(85109);
		public static String ViewGroupValueAttributeName = StringTable.GetString(85092);
		public static String FieldAttributeName = StringTable.GetString(86122);
		public static String SortAscendingAttributeName = StringTable.GetString(85023);
		public static String ShowOnReportAttributeName = StringTable.GetString(84993);
		public static String ColumnGroupIdAttributeName = StringTable.GetString(85044);
		/// <summary>
		/// ValueAttributeName and StoredValueAttributeName read the same string-table entry, so
		/// items in both lists carry one attribute name.
		/// </summary>
		public static String ValueAttributeName = StringTable.GetString(85981);
		public static String StoredValueAttributeName = StringTable.GetString(85981);

		public ViewXmlWriter(View viewToWrite)
		{
			this.view = viewToWrite;
		}

		public void Write(TextWriter textWriter)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;

			// XmlWriter.Create leaves the supplied TextWriter open by default, so the caller still
			// has to dispose it; for a CallbackStringWriter, that dispose is what delivers the
			// text.
			using (XmlWriter writer = XmlWriter.Create(textWriter, settings))
			{
				writer.WriteStartDocument();
				writer.WriteStartElement(ViewXmlWriter.ViewElementName);

				// Every attribute is written even when it holds a default value, and a null name
				// or stored value is written as an empty attribute.
				writer.WriteAttributeString(ViewXmlWriter.IdAttributeName, FormatGuid(view.Id));
				writer.WriteAttributeString(ViewXmlWriter.LastSavedAttributeName, FormatUtcDate(view.LastDateTimeSaved));
				writer.WriteAttributeString(ViewXmlWriter.GroupByFirstAttributeName, FormatBool(view.GroupByFirstViewField));
				writer.WriteAttributeString(ViewXmlWriter.IsDeletedAttributeName, FormatBool(view.IsDeleted));
				writer.WriteAttributeString(ViewXmlWriter.NameAttributeName, view.Name);
				writer.WriteAttributeString(ViewXmlWriter.ParentTableAttributeName, FormatGuid(view.ParentTable.Id));
				writer.WriteAttributeString(ViewXmlWriter.ViewGroupFieldAttributeName, FormatGuid(view.ViewGroupFieldId));
				writer.WriteAttributeString(ViewXmlWriter.ViewGroupValueAttributeName, view.ViewGroupStoredValue);

				writer.WriteStartElement(ViewXmlWriter.ColumnsElementName);

				foreach (ViewColumn gridColumn in view.ViewColumns)
					this.WriteColumn(writer, gridColumn);

				// Closes the columns element and then the view element; the reader's loops stop on
				// these end tags.
				writer.WriteEndElement();

				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Flush();
				writer.Close();
			}
		}

		private void WriteColumn(XmlWriter writer, ViewColumn gridColumn)
		{
			writer.WriteStartElement(ViewXmlWriter.ColumnElementName);

			writer.WriteAttributeString(ViewXmlWriter.FieldAttributeName, FormatGuid(gridColumn.Field.Id));
			writer.WriteAttributeString(ViewXmlWriter.SortAscendingAttributeName, FormatBool(gridColumn.SortAscending));
			writer.WriteAttributeString(ViewXmlWriter.ShowOnReportAttributeName, FormatBool(gridColumn.ShowOnReport));
			// The criterion id is always written, so on read-back ReadColumns rebuilds a prefilter
			// for every column.
			writer.WriteAttributeString(ViewXmlWriter.ColumnGroupIdAttributeName, FormatGuid(gridColumn.PreFilter.CriterionId));

			// The values and filter lists are written even when empty, producing empty elements
			// that the reader accepts through its IsEmptyElement checks.
			writer.WriteStartElement(ViewXmlWriter.ValuesElementName);

			foreach (string filterStoredValue in gridColumn.PreFilter.Values)
			{
				writer.WriteStartElement(ViewXmlWriter.ValueElementName);
				writer.WriteAttributeString(ViewXmlWriter.ValueAttributeName, filterStoredValue);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();

			writer.WriteStartElement(ViewXmlWriter.FilterElementName);

			foreach (string filterStoredValueLabel in gridColumn.FilterStoredValues)
			{
				writer.WriteStartElement(ViewXmlWriter.FilterValueElementName);
				writer.WriteAttributeString(ViewXmlWriter.StoredValueAttributeName, filterStoredValueLabel);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
			writer.WriteEndElement();
		}

	}
}
