/*
 * Rebuilds a View for a given table from the XML that ViewXmlWriter produces. ReadView scans for
 * the root view element and hands it to ReadViewElement. That method checks the id and parent
 * table, copies the optional attributes onto a new View and, unless only a summary is wanted,
 * walks down through ReadColumns and ReadValueList. Each of these loops reads forward until the
 * end tag of its own element, so every nested call returns with the reader on that end tag and the
 * caller's loop resumes from there. The result is kept in the view field, and unexpected element
 * names throw ApplicationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CymeNex;
using CymeNex.Database;
using CymeNex.Design;
using CymeNex.Design.View;
using System.Xml;

namespace Support
{
	class ViewXmlReader : XmlAttributeParser
	{
		private Table table;
		private TextReader textReader;
		private View view;

		public ViewXmlReader(Table parentTable, TextReader reader)
		{
			this.table = parentTable;
			this.textReader = reader;
		}

		/// <summary>
		/// When summaryOnly is true only the root element's attributes are read and columns are
		/// skipped. The id attribute must equal expectedViewId or the read fails.
		/// </summary>
		public View ReadView(bool summaryOnly, System.Guid expectedViewId)
		{
			// Reset so this call never returns a view left over from an earlier call.
			this.view = null;

			using (XmlReader reader = XmlReader.Create(this.textReader))
			{
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						if (reader.Name == ViewXmlWriter.ViewElementName)
						{
							// A full read returns true, and the loop keeps reading to the end of
							// the document. A summary read returns false, and the view is returned
							// at once without consuming the columns.
							if (this.ReadViewElement(reader, summaryOnly, expectedViewId))
								continue;

							return view;
						}

						// The first element must be the view element; any other element throws
						// instead of being skipped.
						throw new System.ApplicationException(StringTable.GetString(86710) + reader.Name + StringTable.GetString(86689) + ViewXmlWriter.ViewElementName);
					}
				}

				// Reached after a full read, or with null when the input holds no element at all.
				return view;
			}
		}

		private bool ReadViewElement(XmlReader reader, bool summaryOnly, System.Guid expectedViewId)
		{
			// The id attribute is required and must equal expectedViewId; a missing id and a
			// different id both throw before any View is created.
			if (XmlAttributeParser.HasAttribute(reader, ViewXmlWriter.IdAttributeName))
			{
				Guid viewId = this.ReadGuidAttribute(reader, ViewXmlWriter.IdAttributeName);

				if (viewId != expectedViewId)
					throw new System.ApplicationException(ViewXmlWriter.IdAttributeName + StringTable.GetString(86794) + ViewXmlWriter.ViewElementName + StringTable.GetString(86843));

				view = new View(viewId, table);
			}
			else
				throw new System.ApplicationException(ViewXmlWriter.IdAttributeName + StringTable.GetString(87001) + ViewXmlWriter.ViewElementName + StringTable.GetString(86984));


			if (XmlAttributeParser.HasAttribute(reader, ViewXmlWriter.NameAttributeName))
				view.Name = this.ReadAttribute(reader, ViewXmlWriter.NameAttributeName);

			// The parent table attribute is only checked against view.ParentTable.Id and never
			// copied; a mismatch throws.
			if (XmlAttributeParser.HasAttribute(reader, ViewXmlWriter.ParentTableAttributeName))
			{
				if (this.ReadGuidAttribute(reader, ViewXmlWriter.ParentTableAttributeName) != view.ParentTable.Id)
					throw new System.ApplicationException(ViewXmlWriter.ParentTableAttributeName + StringTable.GetString(86309));
			}

			// An absent optional attribute leaves the View's own default in place.
			if (XmlAttributeParser.HasAttribute(reader, ViewXmlWriter.ViewGroupFieldAttributeName))
				view.ViewGroupFieldId = this.ReadGuidAttribute(reader, ViewXmlWriter.ViewGroupFieldAttributeName);

			if (XmlAttributeParser.HasAttribute(reader, ViewXmlWriter.ViewGroupValueAttributeName))
				view.ViewGroupStoredValue = this.ReadAttribute(reader, ViewXmlWriter.ViewGroupValueAttributeName);

			if (XmlAttributeParser.HasAttribute(reader, ViewXmlWriter.LastSavedAttributeName))
				view.LastDateTimeSaved = XmlAttributeParser.ReadUtcDateAttribute(reader, ViewXmlWriter.LastSavedAttributeName);

			if (XmlAttributeParser.HasAttribute(reader, ViewXmlWriter.IsDeletedAttributeName))
				view.IsDeleted = this.ReadBoolAttribute(reader, ViewXmlWriter.IsDeletedAttributeName);

			if (XmlAttributeParser.HasAttribute(reader, ViewXmlWriter.GroupByFirstAttributeName))
				view.GroupByFirstViewField = this.ReadBoolAttribute(reader, ViewXmlWriter.GroupByFirstAttributeName);

			// Summary mode stops here, leaving the reader on the view start tag.
			if (summaryOnly)
				return false;

			// Loops until the matching end tag; an empty view element never produces an EndElement
			// node, so it is read here as a view with no columns.
			if (reader.IsEmptyElement)
				return true;
			// Text and whitespace nodes between children are passed over; only element nodes are
			// checked.
			while (!(reader.NodeType == XmlNodeType.EndElement && reader.Name == ViewXmlWriter.ViewElementName))
			{
				reader.Read();

				if (reader.NodeType == XmlNodeType.Element)
				{
					// ReadColumns returns with the reader on the columns end tag, which this
					// loop's condition does not match, so reading continues to the view end tag.
					if (reader.Name == ViewXmlWriter.ColumnsElementName)
						this.ReadColumns(reader);
					else
						throw new System.ApplicationException(StringTable.GetString(86710) + reader.Name + StringTable.GetString(86689) + ViewXmlWriter.ColumnsElementName + StringTable.GetString(87038));
				}
			}

			return true;
		}

		private void ReadColumns(XmlReader reader)
		{

			// An empty columns element has no end tag, so the loop below would never reach its
			// stop condition.
			if (reader.IsEmptyElement)
				return;

			while (!(reader.NodeType == XmlNodeType.EndElement && reader.Name == ViewXmlWriter.ColumnsElementName))
			{

				reader.Read();

				if (reader.NodeType == XmlNodeType.Element)
				{
					if (reader.Name == ViewXmlWriter.ColumnElementName)
					{
						Field field;
						// These defaults apply when the column element omits the attributes:
						// sorted ascending, shown on the report, and no prefilter criterion.
						Boolean sortAscending = true;
						Boolean showOnReport = true;
						Guid? langugeExpId = null;
						List<string> filterStoredValues = new List<string>();
						List<string> filterStoredValueLabels = new List<string>();

						if (XmlAttributeParser.HasAttribute(reader, ViewXmlWriter.FieldAttributeName))
						{
							Guid fieldId = this.ReadGuidAttribute(reader, ViewXmlWriter.FieldAttributeName);
							// The field attribute is required, and its id is looked up in the
							// table given to the constructor.
							field = this.table.GetTableField(fieldId);
						}
						else
							throw new System.ApplicationException(ViewXmlWriter.FieldAttributeName + StringTable.GetString(87001) + ViewXmlWriter.ColumnElementName + StringTable.GetString(86984));


						if (XmlAttributeParser.HasAttribute(reader, ViewXmlWriter.SortAscendingAttributeName))
							sortAscending = this.ReadBoolAttribute(reader, ViewXmlWriter.SortAscendingAttributeName);

						if (XmlAttributeParser.HasAttribute(reader, ViewXmlWriter.ShowOnReportAttributeName))
							showOnReport = this.ReadBoolAttribute(reader, ViewXmlWriter.ShowOnReportAttributeName);

						if (XmlAttributeParser.HasAttribute(reader, ViewXmlWriter.ColumnGroupIdAttributeName))
							langugeExpId = this.ReadGuidAttribute(reader, ViewXmlWriter.ColumnGroupIdAttributeName);

						// An empty column element still yields a column, with both value lists
						// empty.
						if (!reader.IsEmptyElement)
						{
							while (!(reader.NodeType == XmlNodeType.EndElement && reader.Name == ViewXmlWriter.ColumnElementName))
							{

								reader.Read();

								if (reader.NodeType == XmlNodeType.Element)
								{
									// The values list feeds the prefilter created below, and the
									// filter list feeds AddFilterValue. The two lists are accepted
									// in either order, and a repeated list appends to the earlier
									// one.
									if (reader.Name == ViewXmlWriter.ValuesElementName)
										this.ReadValueList(reader, ViewXmlWriter.ValuesElementName, ViewXmlWriter.ValueElementName, ViewXmlWriter.ValueAttributeName, filterStoredValues);
									else if (reader.Name == ViewXmlWriter.FilterElementName)
										this.ReadValueList(reader, ViewXmlWriter.FilterElementName, ViewXmlWriter.FilterValueElementName, ViewXmlWriter.StoredValueAttributeName, filterStoredValueLabels);
									else
										throw new System.ApplicationException(StringTable.GetString(86710) + reader.Name + StringTable.GetString(86689) + ViewXmlWriter.ValuesElementName + StringTable.GetString(87038));
								}
							}
						}

						// The column is added to the view before its filters are set, so the
						// filters land on the same instance the view holds.
						ViewColumn viewColumn = new ViewColumn(field, sortAscending, showOnReport);
						view.AddColumn(viewColumn);

						// A prefilter is created only when the criterion id attribute was present;
						// without that attribute, the values collected from the values list are
						// not used.
						if (langugeExpId != null)
							viewColumn.PreFilter = FilterCriterionFactory.Instance.CreateFromValues(langugeExpId.Value, filterStoredValues);

						foreach (string filterStoredValueLabel in filterStoredValueLabels)
							viewColumn.AddFilterValue(filterStoredValueLabel);
					}
					else
						throw new System.ApplicationException(StringTable.GetString(86710) + reader.Name + StringTable.GetString(86689) + ViewXmlWriter.ColumnElementName);
				}
			}
		}

		/// <summary>
		/// Collects attribute attributeName of every child element itemElementName inside element
		/// listElementName into values, in order. Any other child element throws, and a child
		/// without the attribute throws.
		/// </summary>
		private void ReadValueList(XmlReader reader, String listElementName, String itemElementName, String attributeName, List<string> values)
		{
			// An empty list element has no end tag and adds nothing.
			if (reader.IsEmptyElement)
				return;

			while (!(reader.NodeType == XmlNodeType.EndElement && reader.Name == listElementName))
			{
				reader.Read();

				if (reader.NodeType == XmlNodeType.Element)
				{
					// An item that contains a child element throws, because this loop reaches that
					// child and its name is not the item name.
					if (reader.Name == itemElementName)
					{
						if (XmlAttributeParser.HasAttribute(reader, attributeName))
							values.Add(this.ReadAttribute(reader, attributeName));
						else
							throw new System.ApplicationException(attributeName + StringTable.GetString(87001) + itemElementName + StringTable.GetString(86984));
					}
					else
						throw new System.ApplicationException(StringTable.GetString(86710) + reader.Name + StringTable.GetString(86689) + itemElementName);
				}
			}
		}

	}
}
