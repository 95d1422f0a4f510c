/*
 * Rebuilds a Form's layout from the XML that FormLayoutWriter saves, using that class's public
 * element and attribute names so both sides share one format. ReadLayout finds the root element
 * and hands the positioned XmlReader to ReadForm. ReadForm checks the table id and then sends each
 * child section to ReadFields, ReadGroups, ReadAvailabilityRules or ReadDefaultRules. Each Read*
 * method takes the shared reader at its start tag, reads that element's attributes first, and
 * returns with the reader on the matching end tag. Parsed items go straight into the target form,
 * so an exception partway through leaves the form partly filled.
 */
using System;
using System.IO; // For TextReader.
using System.Xml; // For XmlReader / XmlWriter.

using CymeNex.Design.Form;

namespace Support
{
    /// <summary>
    /// Gets its attribute helpers, HasAttribute and the typed Read*Attribute calls, from
    /// XmlAttributeParser. One instance serves one text source and one form, both fixed in the
    /// constructor.
    /// </summary>
    internal class FormLayoutReader : XmlAttributeParser
    {
        /// <summary>
        /// Source of the XML text; ReadLayout wraps it in an XmlReader that the using block
        /// disposes when reading ends.
        /// </summary>
        private TextReader textReader;
        /// <summary>
        /// Receives the parsed fields, groups and rules. Its AssociatedTable supplies the id the
        /// XML must carry and resolves the field ids named in the rules.
        /// </summary>
        private Form targetForm;

        public FormLayoutReader(TextReader reader, Form form)
        {
            textReader = reader;
            targetForm = form;
        }

        /// <summary>
        /// Acts only on element nodes, so the declaration, whitespace and comments are skipped.
        /// ReadForm returns on the root's end tag, and the next Read moves past it, so the loop
        /// ends at the end of input. A root element with any other name throws before anything
        /// reaches the form.
        /// </summary>
        public void ReadLayout()
        {
            using (XmlReader xr = XmlReader.Create(textReader))
            {
                while (xr.Read())
                {
                    if (xr.NodeType == XmlNodeType.Element)
                    {
                        if (xr.Name == FormLayoutWriter.RootElement)
                        {
                            ReadForm(xr);
                        }
                        else
                        {
                            throw new ApplicationException("Unrecognised tag name '" + xr.Name + "'. Expected '" + FormLayoutWriter.RootElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entered with the reader on the Form start tag. Attributes must be read before any Read
        /// call, because moving the reader loses them. The table id is mandatory and must equal the
        /// form's table id, so a layout saved for one table cannot be loaded onto another.
        /// LastSaved is optional, and when it is absent the form keeps its previous timestamp.
        /// </summary>
        private void ReadForm(XmlReader reader)
        {

            if (HasAttribute(reader, FormLayoutWriter.TableIdAttribute))
            {
                if (ReadGuidAttribute(reader, FormLayoutWriter.TableIdAttribute) != targetForm.AssociatedTable.Id)
                {
                    throw new ApplicationException(FormLayoutWriter.TableIdAttribute + " in the XML does not match the table the " + FormLayoutWriter.RootElement + " is to have. Can't read XML.");
                }
            }
            else
            {
                throw new ApplicationException(FormLayoutWriter.TableIdAttribute + " is missing for XML element " + FormLayoutWriter.RootElement + ". Can't read XML.");
            }

            if (HasAttribute(reader, FormLayoutWriter.LastSavedAttribute))
            {
                targetForm.LastDateTimeSaved = ReadUtcDateAttribute(reader, FormLayoutWriter.LastSavedAttribute);
            }

            // A self-closed root has nothing inside it and no end tag for the loop below to stop
            // on.
            if (reader.IsEmptyElement) return;

            // The condition holds on the start tag itself, so the first pass always reads, and the
            // loop stops only on the end tag named Form. Each section reader returns on its own
            // end tag, which this loop then steps past. Sections may appear in any order and may
            // repeat, because each match simply calls its reader again.
            while ((reader.NodeType != XmlNodeType.EndElement || reader.Name != FormLayoutWriter.RootElement))
            {
                reader.Read();
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == FormLayoutWriter.FieldsElement)
                    {
                        ReadFields(reader, targetForm);
                    }
                    else if (reader.Name == FormLayoutWriter.GroupsElement)
                    {
                        ReadGroups(reader);
                    }
                    else if (reader.Name == FormLayoutWriter.AvailabilityRulesElement)
                    {
                        ReadAvailabilityRules(reader);
                    }
                    else if (reader.Name == FormLayoutWriter.DefaultRulesElement)
                    {
                        ReadDefaultRules(reader);
                    }
                    else
                    {
                        throw new ApplicationException("Unrecognised tag name '" + reader.Name + "'. Expected '" + FormLayoutWriter.FieldsElement + "'.");
                    }
                }
            }
        }

        /// <summary>
        /// Shared by the form's top level and by each group: destFieldInfo is either the Form
        /// itself or a FormGroup, and each Field element becomes one CreateField call on it, in
        /// document order. Returns on the Fields end tag and leaves the caller to continue its own
        /// loop.
        /// </summary>
        private void ReadFields(XmlReader reader, FormFieldContainer destFieldInfo)
        {
            if (reader.IsEmptyElement) return;
            while (reader.NodeType != XmlNodeType.EndElement || reader.Name != FormLayoutWriter.FieldsElement)
            {
                reader.Read();
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == FormLayoutWriter.FieldElement)
                    {
                        Guid fieldId;
                        // These are the values used when an optional attribute is absent; only
                        // FieldId is required. For example, a Field carrying just FieldId and
                        // StartNewLine="true" yields DefaultSize, true, false and false.
                        uint fieldSize = FormField.DefaultSize;
                        bool startsNewLine = false;
                        bool copiedIntoDuplicateData = false;
                        bool copiedIntoAccessoryData = false;

                        if (HasAttribute(reader, FormLayoutWriter.FieldIdAttribute))
                        {
                            fieldId = ReadGuidAttribute(reader, FormLayoutWriter.FieldIdAttribute);
                        }
                        else
                        {
                            throw new ApplicationException(FormLayoutWriter.FieldIdAttribute + " is missing for XML element " + FormLayoutWriter.FieldElement + ". Can't read XML.");
                        }
                        if (HasAttribute(reader, FormLayoutWriter.SizeAttribute))
                        {
                            fieldSize = ReadUIntAttribute(reader, FormLayoutWriter.SizeAttribute);
                        }

                        if (HasAttribute(reader, FormLayoutWriter.StartNewLineAttribute))
                        {
                            startsNewLine = ReadBoolAttribute(reader, FormLayoutWriter.StartNewLineAttribute);
                        }

                        if (HasAttribute(reader, FormLayoutWriter.CopiedIntoDuplicateAttribute))
                        {
                            copiedIntoDuplicateData = ReadBoolAttribute(reader, FormLayoutWriter.CopiedIntoDuplicateAttribute);
                        }

                        if (HasAttribute(reader, FormLayoutWriter.CopiedIntoAccessoryAttribute))
                        {
                            copiedIntoAccessoryData = ReadBoolAttribute(reader, FormLayoutWriter.CopiedIntoAccessoryAttribute);
                        }

                        // The arguments go in the order id, size, new line, duplicate, accessory.
                        // The writer emits the same five values from FieldId, Size, StartNewLine,
                        // CopiedIntoDuplicate and CopiedIntoAccessory.
                        destFieldInfo.CreateField(fieldId, fieldSize, startsNewLine, copiedIntoDuplicateData, copiedIntoAccessoryData);
                    }
                    else
                    {
                        throw new ApplicationException("Unrecognised tag name '" + reader.Name + "'. Expected '" + FormLayoutWriter.FieldElement);
                    }
                }
            }
        }

        /// <summary>
        /// Each Group child goes to ReadGroup, which returns on its own end tag. This loop
        /// therefore meets only Group start tags and the final Groups end tag.
        /// </summary>
        private void ReadGroups(XmlReader reader)
        {
            if (reader.IsEmptyElement) return;
            while ((reader.NodeType != XmlNodeType.EndElement || reader.Name != FormLayoutWriter.GroupsElement))
            {
                reader.Read();
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == FormLayoutWriter.GroupElement)
                    {
                        ReadGroup(reader);
                    }
                    else
                    {
                        throw new ApplicationException("Unrecognised tag name '" + reader.Name + "'. Expected '" + FormLayoutWriter.GroupElement);
                    }
                }
            }
        }

        /// <summary>
        /// The Name attribute is required and is read first because AddGroup needs it. The group is
        /// added to the form before the empty check, so a self-closed Group still produces an empty
        /// group. Its fields go into the returned FormGroup, not into the form's top-level list.
        /// </summary>
        private void ReadGroup(XmlReader reader)
        {
            string groupName;
            if (HasAttribute(reader, FormLayoutWriter.GroupNameAttribute))
            {
                groupName = ReadAttribute(reader, FormLayoutWriter.GroupNameAttribute);
            }
            else
            {
                throw new ApplicationException(FormLayoutWriter.GroupNameAttribute + " is missing for XML element " + FormLayoutWriter.GroupElement + ". Can't read XML.");
            }

            FormGroup destFieldInfo = targetForm.AddGroup(groupName);

            // An empty <Group/> has no end tag, so without this return the loop below would
            // keep reading into the following elements.
            if (reader.IsEmptyElement) return;
            // Only a nested Fields element is accepted inside a group. ReadFields stops on the
            // Fields end tag, and this loop then continues until the Group end tag. The two loops
            // tell their end tags apart by name alone.
            while ((reader.NodeType != XmlNodeType.EndElement || reader.Name != FormLayoutWriter.GroupElement))
            {
                reader.Read();
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == FormLayoutWriter.FieldsElement)
                    {
                        ReadFields(reader, destFieldInfo);
                    }
                    else
                    {
                        throw new ApplicationException("Unrecognised tag name '" + reader.Name + "'. Expected '" + FormLayoutWriter.FieldsElement + "'.");
                    }
                }
            }
        }

        /// <summary>
        /// All five attributes of each Availability element are required, and any missing one
        /// throws. The rule is registered under the FieldId key and points at the table field named
        /// by ColumnDependency, which is looked up through the form's table.
        /// </summary>
        private void ReadAvailabilityRules(XmlReader reader)
        {
            if (reader.IsEmptyElement) return;
            while ((reader.NodeType != XmlNodeType.EndElement || reader.Name != FormLayoutWriter.AvailabilityRulesElement))
            {
                reader.Read();
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == FormLayoutWriter.AvailabilityRuleElement)
                    {
                        Guid columnId;
                        if (HasAttribute(reader, FormLayoutWriter.RuleKeyAttribute))
                        {
                            columnId = ReadGuidAttribute(reader, FormLayoutWriter.RuleKeyAttribute);
                        }
                        else
                        {
                            throw new ApplicationException(FormLayoutWriter.RuleKeyAttribute + " is missing for XML element " + FormLayoutWriter.AvailabilityRuleElement + ". Can't read XML.");
                        }

                        Guid columnDependency;
                        if (HasAttribute(reader, FormLayoutWriter.RuleTableFieldAttribute))
                        {
                            columnDependency = ReadGuidAttribute(reader, FormLayoutWriter.RuleTableFieldAttribute);
                        }
                        else
                        {
                            throw new ApplicationException(FormLayoutWriter.RuleTableFieldAttribute + " is missing for XML element " + FormLayoutWriter.AvailabilityRuleElement + ". Can't read XML.");
                        }

                        // The AndOtherwiseInheritsPermissions value becomes the second constructor
                        // argument and DependenciesMustAllSatisfiedToBeAvailable the fourth. The
                        // writer fills those attributes from the rule's ExpectedValue and
                        // IsEnabled, so this pairing must stay the same on both sides.
                        bool andOtherwiseInheritsPermissions;
                        if (HasAttribute(reader, FormLayoutWriter.RuleEnabledAttribute))
                        {
                            andOtherwiseInheritsPermissions = ReadBoolAttribute(reader, FormLayoutWriter.RuleEnabledAttribute);
                        }
                        else
                        {
                            throw new ApplicationException(FormLayoutWriter.RuleEnabledAttribute + " is missing for XML element " + FormLayoutWriter.AvailabilityRuleElement + ". Can't read XML.");
                        }

                        CymeNex.DataEntry.UnavailableStyle unavailableStyle;
                        if (HasAttribute(reader, FormLayoutWriter.RuleStyleAttribute))
                        {
                            unavailableStyle = (CymeNex.DataEntry.UnavailableStyle)ReadEnumAttribute(reader, FormLayoutWriter.RuleStyleAttribute, typeof(CymeNex.DataEntry.UnavailableStyle));
                        }
                        else
                        {
                            throw new ApplicationException(FormLayoutWriter.RuleStyleAttribute + " is missing for XML element " + FormLayoutWriter.AvailabilityRuleElement + ". Can't read XML.");
                        }

                        bool thessDependenciesMustAllSatisfiedToBeAvailable;
                        if (HasAttribute(reader, FormLayoutWriter.RuleRequiredAttribute))
                        {
                            thessDependenciesMustAllSatisfiedToBeAvailable = ReadBoolAttribute(reader, FormLayoutWriter.RuleRequiredAttribute);
                        }
                        else
                        {
                            throw new ApplicationException(FormLayoutWriter.RuleRequiredAttribute + " is missing for XML element " + FormLayoutWriter.AvailabilityRuleElement + ". Can't read XML.");
                        }

                        // The dependency is turned back into a table field object at load time,
                        // while the writer stores only that field's Id.
                        var databaseField = targetForm.AssociatedTable.GetTableField(columnDependency);
                        targetForm.FieldAvailabilityRules.Register(columnId, new FieldAvailabilityRule(databaseField, andOtherwiseInheritsPermissions, unavailableStyle, thessDependenciesMustAllSatisfiedToBeAvailable));
                    }
                    else
                    {
                        throw new ApplicationException("Unrecognised tag name '" + reader.Name + "'. Expected '" + FormLayoutWriter.AvailabilityRuleElement);
                    }
                }
            }
        }

        /// <summary>
        /// FieldId is required on each Default element; NominatedId and Custom are both optional.
        /// </summary>
        private void ReadDefaultRules(XmlReader reader)
        {
            if (reader.IsEmptyElement) return;
            while (reader.NodeType != XmlNodeType.EndElement || reader.Name != FormLayoutWriter.DefaultRulesElement)
            {
                reader.Read();
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == FormLayoutWriter.DefaultRuleElement)
                    {
                        Guid columnId;
                        Guid? nominatedId = null;
                        string customValue = null;

                        if (HasAttribute(reader, FormLayoutWriter.DefaultFieldIdAttribute))
                        {
                            columnId = ReadGuidAttribute(reader, FormLayoutWriter.DefaultFieldIdAttribute);
                        }
                        else
                        {
                            throw new ApplicationException(FormLayoutWriter.DefaultFieldIdAttribute + " is missing for XML element " + FormLayoutWriter.DefaultRuleElement + ". Can't read XML.");
                        }

                        if (HasAttribute(reader, FormLayoutWriter.DefaultValueFieldIdAttribute))
                        {
                            nominatedId = ReadGuidAttribute(reader, FormLayoutWriter.DefaultValueFieldIdAttribute);
                        }

                        if (HasAttribute(reader, FormLayoutWriter.DefaultValueAttribute))
                        {
                            customValue = ReadAttribute(reader, FormLayoutWriter.DefaultValueAttribute);
                        }

                        // NominatedId wins, so when both attributes are present Custom is ignored.
                        // When neither is present the element is accepted but no rule is
                        // registered for that field. Example: a Default with FieldId a and
                        // Custom="5" registers the fixed text "5" for a.
                        if (nominatedId.HasValue)
                        {
                            // Will be defaulting from another column in its row.
                            var defaultFromField = targetForm.AssociatedTable.GetTableField(nominatedId.Value);
                            targetForm.FieldDefaultRules.Register(columnId, new DefaultValueSource(defaultFromField));
                        }
                        else if (customValue != null)
                        {
                            // Always use this value
                            targetForm.FieldDefaultRules.Register(columnId, new DefaultValueSource(customValue));
                        }
                    }
                    else
                    {
                        throw new ApplicationException("Unrecognised tag name '" + reader.Name + "'. Expected '" + FormLayoutWriter.DefaultRuleElement);
                    }
                }
            }
        }
    }
}
