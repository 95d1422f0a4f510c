/*
 * Loads a project XML document from a text reader into an existing FormRoot and stops with an
 * exception at the first element it does not expect. ReadDocumentFile accepts only the project
 * root. ReadProject checks the project id against the form's source, then hands each child section
 * to ReadItems, ReadGroups, ReadVariables or ReadReferences. All section readers share one
 * XmlReader and follow one pattern: return at once for an empty element, otherwise read until
 * their own end element and skip non-element nodes. ReadGroup reuses ReadItems, passing the new
 * group as the target list instead of the form.
 */
using CymeNex.DataEntry;
using System;
using System.Xml;

namespace App.Catalog
{
    /// <summary>
    /// Results go only into the form given to the constructor: its Timestamp, its entry list, its
    /// groups, its Triggers and its Callbacks.
    /// </summary>
    class DocumentReader : XmlSerializerBase
    {
        private System.IO.TextReader reader;

        private FormRoot form;

        /// <summary>
        /// Neither argument is checked here. The form must already have a Source, because the
        /// project id check and every field lookup go through form.Source.
        /// </summary>
        public DocumentReader(System.IO.TextReader reader, FormRoot form)
        {
            this.reader = reader;
            this.form = form;
        }

        public void ReadDocumentFile()
        {
            using (XmlReader xr = XmlReader.Create(reader))
            {
                // The outer loop passes over the XML declaration, whitespace and other non-element
                // nodes. After ReadProject returns on the project's end element, reading carries
                // on, so any later top-level element is still checked.
                while (xr.Read())
                {
                    if (xr.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    

                    // Only the project element is allowed at top level. Any other element stops
                    // the load with a message built from the found name and the expected name.
                    if (xr.Name == ProjectXmlWriter.cos)
                    {
                        this.ReadProject(xr);
                    }
                    else
                    {
                        throw new System.ApplicationException(ResourceStrings.dgw(117612) + xr.Name + ResourceStrings.dgw(117383) + ProjectXmlWriter.cos);
                    }
                }
            }
        }

        private void ReadProject(XmlReader xr)
        {
            // Taken before any attribute is read, while the reader is still on the element node,
            // because XmlReader reports IsEmptyElement as false on any other node.
            bool isEmpty = xr.IsEmptyElement;
            // The project id attribute is required and must equal form.Source.Id. A document for
            // another source is refused before anything is applied to the form.
            if (XmlSerializerBase.rt(xr, ProjectXmlWriter.ProjectIdAttribute))
            {
                if (XmlSerializerBase.rv(xr, ProjectXmlWriter.ProjectIdAttribute) != this.form.Source.Id)
                {
                    throw new System.ApplicationException(ProjectXmlWriter.ProjectIdAttribute + ResourceStrings.dgw(117472) + ProjectXmlWriter.cos + ResourceStrings.dgw(117489));
                }
            }
            else
            {
                throw new System.ApplicationException(ProjectXmlWriter.ProjectIdAttribute + ResourceStrings.dgw(117279) + ProjectXmlWriter.cos + ResourceStrings.dgw(117294));
            }
            // This attribute is optional. When present, its value goes through sb into
            // form.Timestamp; when absent, the form keeps its current timestamp.
            if (XmlSerializerBase.rt(xr, ProjectXmlWriter.ProjectNameAttribute))
            {
                this.form.Timestamp = XmlSerializerBase.sb(xr, ProjectXmlWriter.ProjectNameAttribute);
            }


            // An empty element has no separate EndElement node. The loop below would never meet
            // one and would read past the project, so it returns here instead.
            if (isEmpty)
                return;

            // The condition is tested before each Read. On entry the reader sits on the project
            // start element, so the loop runs at least once and stops when it lands on the
            // matching end element. Each child reader returns on its own end element, and the next
            // Read moves past it.
            while (xr.NodeType != XmlNodeType.EndElement || xr.Name != ProjectXmlWriter.cos)
            {
                xr.Read();
                if (xr.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                // An items section directly under the project fills the form itself. The same
                // element inside a group fills that group instead, through ReadGroup.
                if (xr.Name == ProjectXmlWriter.ItemsElement)
                {
                    this.ReadItems(xr, this.form);
                }
                else if (xr.Name == ProjectXmlWriter.GroupsElement)
                {
                    this.ReadGroups(xr);
                }
                else if (xr.Name == ProjectXmlWriter.VariablesElement)
                {
                    this.ReadVariables(xr);
                }
                else if (xr.Name == ProjectXmlWriter.ReferencesElement)
                {
                    this.ReadReferences(xr);
                }
                else
                {
                    // Any other child element stops the load. Entries, groups and rules already
                    // added to the form stay there, because nothing is rolled back.
                    throw new System.ApplicationException(ResourceStrings.dgw(117612) + xr.Name + ResourceStrings.dgw(117383) + ProjectXmlWriter.ItemsElement + ResourceStrings.dgw(117300));
                }
            }

        }

        /// <summary>
        /// Adds one entry to list for each item element until the ItemsElement end tag. The list is
        /// the form for top-level items, or a group passed in by ReadGroup.
        /// </summary>
        private void ReadItems(XmlReader xr, EntryListBase list)
        {
            if (xr.IsEmptyElement)
                return;

            while (xr.NodeType != XmlNodeType.EndElement || xr.Name != ProjectXmlWriter.ItemsElement)
            {
                xr.Read();
                if (xr.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (xr.Name == ProjectXmlWriter.ItemElement)
                {
                    System.Guid id;
                    // Defaults for the optional attributes: nameCode starts as FieldEntry.dte and
                    // the three flags start as false. Only the id is required.
                    uint nameCode = FieldEntry.dte;
                    bool start = false;
                    bool end = false;
                    bool limit = false;

                    // An item without an id stops the load at that item. Entries created from
                    // earlier items remain in the list.
                    if (XmlSerializerBase.rt(xr, ProjectXmlWriter.ItemIdAttribute))
                    {
                        id = XmlSerializerBase.rv(xr, ProjectXmlWriter.ItemIdAttribute);
                    }
                    else
                    {
                        throw new System.ApplicationException(ProjectXmlWriter.ItemIdAttribute + ResourceStrings.dgw(117279) + ProjectXmlWriter.ItemElement + ResourceStrings.dgw(117294));
                    }


                    if (XmlSerializerBase.rt(xr, ProjectXmlWriter.ItemNameAttribute))
                    {
                        nameCode = XmlSerializerBase.rx(xr, ProjectXmlWriter.ItemNameAttribute);
                    }
                    if (XmlSerializerBase.rt(xr, ProjectXmlWriter.ItemStartAttribute))
                    {
                        start = XmlSerializerBase.rz(xr, ProjectXmlWriter.ItemStartAttribute);
                    }
                    if (XmlSerializerBase.rt(xr, ProjectXmlWriter.ItemEndAttribute))
                    {
                        end = XmlSerializerBase.rz(xr, ProjectXmlWriter.ItemEndAttribute);
                    }
                    if (XmlSerializerBase.rt(xr, ProjectXmlWriter.ItemLimitAttribute))
                    {
                        limit = XmlSerializerBase.rz(xr, ProjectXmlWriter.ItemLimitAttribute);
                    }

                    // Entries are created in document order, one CreateEntry call per item
                    // element, with the defaults kept for any attribute that is absent.
                    list.CreateEntry(id, nameCode, start, end, limit);
                }
                else
                {
                    throw new System.ApplicationException(ResourceStrings.dgw(117612) + xr.Name + ResourceStrings.dgw(117383) + ProjectXmlWriter.ItemElement);
                }
            }
        }

        /// <summary>
        /// Only group elements may appear in the groups section. Each one goes to ReadGroup, which
        /// returns on that group's end element so this loop can go on.
        /// </summary>
        private void ReadGroups(XmlReader xr)
        {
            if (xr.IsEmptyElement)
                return;


            while (xr.NodeType != XmlNodeType.EndElement || xr.Name != ProjectXmlWriter.GroupsElement)
            {
                xr.Read();
                if (xr.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (xr.Name == ProjectXmlWriter.GroupElement)
                {
                    this.ReadGroup(xr);
                }
                else
                {
                    throw new System.ApplicationException(ResourceStrings.dgw(117612) + xr.Name + ResourceStrings.dgw(117383) + ProjectXmlWriter.GroupElement);
                }
            }
        }

        private void ReadGroup(XmlReader xr)
        {
            // Read before the name attribute, while the reader is still on the group element
            // itself.
            bool isEmpty = xr.IsEmptyElement;
            string groupName;
            if (XmlSerializerBase.rt(xr, ProjectXmlWriter.GroupNameAttribute))
            {
                groupName = XmlSerializerBase.ru(xr, ProjectXmlWriter.GroupNameAttribute);
            }
            else
            {
                throw new System.ApplicationException(ProjectXmlWriter.GroupNameAttribute + ResourceStrings.dgw(117279) + ProjectXmlWriter.GroupElement + ResourceStrings.dgw(117294));
            }

            // The group is added to the form before the empty check, so a self-closing group
            // element still yields a named group with no entries.
            NamedEntryList group = this.form.AddGroup(groupName);
            if (isEmpty)
                return;
            // Inside a group only items sections are accepted, and their entries go into this
            // group rather than into the form.
            while (xr.NodeType != XmlNodeType.EndElement || xr.Name != ProjectXmlWriter.GroupElement)
            {
                xr.Read();
                if (xr.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (xr.Name == ProjectXmlWriter.ItemsElement)
                {
                    this.ReadItems(xr, group);
                }
                else
                {
                    throw new System.ApplicationException(ResourceStrings.dgw(117612) + xr.Name + ResourceStrings.dgw(117383) + ProjectXmlWriter.ItemsElement + ResourceStrings.dgw(117300));
                }
            }
        }

        /// <summary>
        /// Each variable element needs all five attributes. A missing one stops the load at that
        /// element, and variables registered before it stay in form.Triggers.
        /// </summary>
        private void ReadVariables(XmlReader xr)
        {
            if (xr.IsEmptyElement)
                return;


            while (xr.NodeType != XmlNodeType.EndElement || xr.Name != ProjectXmlWriter.VariablesElement)
            {
                xr.Read();
                if (xr.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (xr.Name == ProjectXmlWriter.VariableElement)
                {
                    System.Guid variableId;
                    if (XmlSerializerBase.rt(xr, ProjectXmlWriter.VariableIdAttribute))
                    {
                        variableId = XmlSerializerBase.rv(xr, ProjectXmlWriter.VariableIdAttribute);
                    }
                    else
                    {
                        throw new System.ApplicationException(ProjectXmlWriter.VariableIdAttribute + ResourceStrings.dgw(117279) + ProjectXmlWriter.VariableElement + ResourceStrings.dgw(117294));
                    }

                    System.Guid typeId;
                    if (XmlSerializerBase.rt(xr, ProjectXmlWriter.VariableTypeIdAttribute))
                    {
                        typeId = XmlSerializerBase.rv(xr, ProjectXmlWriter.VariableTypeIdAttribute);
                    }
                    else
                    {
                        throw new System.ApplicationException(ProjectXmlWriter.VariableTypeIdAttribute + ResourceStrings.dgw(117279) + ProjectXmlWriter.VariableElement + ResourceStrings.dgw(117294));
                    }

                    bool nameFlag;
                    if (XmlSerializerBase.rt(xr, ProjectXmlWriter.VariableNameAttribute))
                    {
                        nameFlag = XmlSerializerBase.rz(xr, ProjectXmlWriter.VariableNameAttribute);
                    }
                    else
                    {
                        throw new System.ApplicationException(ProjectXmlWriter.VariableNameAttribute + ResourceStrings.dgw(117279) + ProjectXmlWriter.VariableElement + ResourceStrings.dgw(117294));
                    }

                    UnavailableStyle kind;
                    if (XmlSerializerBase.rt(xr, ProjectXmlWriter.VariableKindAttribute))
                    {
                        // The kind text is converted by sa against the UnavailableStyle type and
                        // cast back to that enum.
                        kind = (UnavailableStyle)XmlSerializerBase.sa(xr, ProjectXmlWriter.VariableKindAttribute, typeof(UnavailableStyle));
                    }
                    else
                    {
                        throw new System.ApplicationException(ProjectXmlWriter.VariableKindAttribute + ResourceStrings.dgw(117279) + ProjectXmlWriter.VariableElement + ResourceStrings.dgw(117294));
                    }

                    bool valueFlag;
                    if (XmlSerializerBase.rt(xr, ProjectXmlWriter.VariableValueAttribute))
                    {
                        valueFlag = XmlSerializerBase.rz(xr, ProjectXmlWriter.VariableValueAttribute);
                    }
                    else
                    {
                        throw new System.ApplicationException(ProjectXmlWriter.VariableValueAttribute + ResourceStrings.dgw(117279) + ProjectXmlWriter.VariableElement + ResourceStrings.dgw(117294));
                    }

                    // typeId is looked up as a field of form.Source. That field, both flags and
                    // the kind form an UnavailableRule, which is stored in form.Triggers under
                    // variableId through ayv.
                    FieldRecord field = this.form.Source.GetField(typeId);
                    this.form.Triggers.ayv(variableId, new UnavailableRule(field, nameFlag, kind, valueFlag));
                }
                else
                {
                    throw new System.ApplicationException(ResourceStrings.dgw(117612) + xr.Name + ResourceStrings.dgw(117383) + ProjectXmlWriter.VariableElement);
                }
            }
        }

        /// <summary>
        /// Reads each reference element. Only the id is required; the target id and the name are
        /// optional alternatives for building the rule.
        /// </summary>
        private void ReadReferences(XmlReader xr)
        {
            if (xr.IsEmptyElement)
                return;


            while (xr.NodeType != XmlNodeType.EndElement || xr.Name != ProjectXmlWriter.ReferencesElement)
            {
                xr.Read();
                if (xr.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (xr.Name == ProjectXmlWriter.ReferenceElement)
                {
                    System.Guid referenceId;
                    System.Guid? targetId = null;
                    string name = null;

                    if (XmlSerializerBase.rt(xr, ProjectXmlWriter.ReferenceIdAttribute))
                    {
                        referenceId = XmlSerializerBase.rv(xr, ProjectXmlWriter.ReferenceIdAttribute);
                    }
                    else
                    {
                        throw new System.ApplicationException(ProjectXmlWriter.ReferenceIdAttribute + ResourceStrings.dgw(117279) + ProjectXmlWriter.ReferenceElement + ResourceStrings.dgw(117294));
                    }

                    if (XmlSerializerBase.rt(xr, ProjectXmlWriter.ReferenceTargetAttribute))
                    {
                        targetId = XmlSerializerBase.rv(xr, ProjectXmlWriter.ReferenceTargetAttribute);
                    }
                    if (XmlSerializerBase.rt(xr, ProjectXmlWriter.ReferenceNameAttribute))
                    {
                        name = XmlSerializerBase.ru(xr, ProjectXmlWriter.ReferenceNameAttribute);
                    }

                    // A target id takes precedence over a name: with both present, the rule is
                    // built from the field and the name is ignored. With neither present, nothing
                    // is registered and the element is skipped without error.
                    if (targetId != null)
                    {
                        FieldRecord field = this.form.Source.GetField((System.Guid)targetId);
                        // The field found by target id in form.Source becomes a DefaultValueRule,
                        // stored in form.Callbacks under referenceId.
                        this.form.Callbacks.ayv(referenceId, new DefaultValueRule(field));
                    }
                    else if (name != null)
                    {
                        this.form.Callbacks.ayv(referenceId, new DefaultValueRule(name));
                    }
                }
                else
                {
                    throw new System.ApplicationException(ResourceStrings.dgw(117612) + xr.Name + ResourceStrings.dgw(117383) + ProjectXmlWriter.ReferenceElement);
                }
            }
        }

    }
}
