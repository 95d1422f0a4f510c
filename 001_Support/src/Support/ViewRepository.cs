/*
 * Gives one table access to its stored views, its entry form and its per-table settings through
 * the parent database's session. Flags, default ids and the name and id mappings are delegated to
 * a ViewStore created on first use. Each view is read and written separately, keyed by table id
 * and view id, while the form is one locked file per table. The listing members load each view in
 * summary form, skip deleted views, and log and skip any view that fails to load. Deleting a view
 * only sets its IsDeleted flag and saves it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CymeNex;
using CymeNex.Database;
using CymeNex.Design.Form;
using CymeNex.Design.View;

namespace Support
{
    public class ViewRepository
    {
        private CymeNex.Database.Table table;
        /// <summary>
        /// The Store property creates this lazily; it is null until then.
        /// </summary>
        private ViewStore store;

        internal ViewRepository(CymeNex.Database.Table table)
        {
            this.table = table;
        }

        // Whole storage

        public bool IsActive
        {
            get
            {
                // Reading this creates and loads the ViewStore if it does not exist yet.
                return this.Store.IsEnabled;
            }
            set
            {
                // ViewStore's setter saves the table settings immediately.
                this.Store.IsEnabled = value;
            }
        }
        /// <summary>
        /// An archived table is one taken out of the main tables, so the flag is the inverse of
        /// IsActive.
        /// </summary>
        public bool ArchivedFlag
        {
            get
            {
                return !this.IsActive;
            }
            set
            {
                this.IsActive = !value;
            }
        }
        /// <summary>
        /// This value is held only in memory on this object. Unlike the other settings, it is not
        /// passed to the ViewStore and is never saved.
        /// </summary>
        private bool debugCalculation;
        public bool DebugCalculation
        {
            get
            {
                return this.debugCalculation;
            }
            set
            {
                this.debugCalculation = value;
            }
        }
        public string Group
        {
            get
            {
                return this.Store.Group;
            }
            set
            {
                this.Store.Group = value;
            }
        }
        /// <summary>
        /// All three default ids are stored and saved by ViewStore; these properties only forward.
        /// </summary>
        public System.Guid DefaultViewId
        {
            get
            {
                return this.Store.DefaultViewId;
            }
            set
            {
                this.Store.DefaultViewId = value;
            }
        }
        public System.Guid DefaultFormId
        {
            get
            {
                return this.Store.DefaultFormId;
            }
            set
            {
                this.Store.DefaultFormId = value;
            }
        }
        public System.Guid DefaultTabId
        {
            get
            {
                return this.Store.DefaultTabId;
            }
            set
            {
                this.Store.DefaultTabId = value;
            }
        }
        public bool HasViews
        {
            get
            {
                // Returns at the first view that loads and is not deleted. Views that fail to load
                // count as absent.
                System.Collections.Generic.IReadOnlyList<System.Guid> ids = this.Session.ListIds(this.table.Id);
                for(int index = 0; index < ids.Count; index++)
                {
                    try
                    {
                        View view = this.LoadView(ids[index], true);
                        if(!view.IsDeleted)
                        {
                            return true;
                        }
                    }
                    catch(Exception exception)
                    {
                        // The failure is logged through the current LogWriter and the loop moves
                        // on to the next id.
                        LogWriter.Current.LogException(exception);
                    }
                }
                return false;
            }
        }
        public System.Collections.Generic.IReadOnlyList<ViewGroupListItem> ViewGroups
        {
            get
            {
                System.Collections.Generic.List<ViewGroupListItem> groups = new System.Collections.Generic.List<ViewGroupListItem>();
                System.Collections.Generic.IReadOnlyList<System.Guid> ids = this.Session.ListIds(this.table.Id);
                for(int index = 0; index < ids.Count; index++)
                {
                    try
                    {
                        View view = this.LoadView(ids[index], true);

                        if(!view.IsDeleted)
                        {
                            // Each group is kept once, as judged by CollectionContainsViewGroup,
                            // and the list is sorted after the loop.
                            if(!ViewGroupListItem.CollectionContainsViewGroup(groups, view.ViewGroup))
                            {
                                groups.Add(view.ViewGroup);
                            }
                        }
                    }
                    catch(Exception exception)
                    {
                        LogWriter.Current.LogException(exception);
                    }
                }
                groups.Sort();
                return groups;
            }
        }

        // Orientation interface

        public System.Guid GetIdByName(string name)
        {
            // Name and id mappings are held and saved by ViewStore; these members only forward to
            // it.
            return this.Store.GetIdByName(name);
        }
        public void SetIdByName(string name, System.Guid id)
        {
            this.Store.SetIdByName(name, id);
        }
        public System.Guid GetMappedId(System.Guid id)
        {
            return this.Store.GetMappedId(id);
        }
        public void SetMappedId(System.Guid id, System.Guid mappedId)
        {
            this.Store.SetMappedId(id, mappedId);
        }

        // Views: Metadata

        public System.Collections.Generic.IReadOnlyList<ViewListItem> GetViewsInGroup(string groupIdentifier)
        {
            System.Collections.Generic.List<ViewListItem> items = new System.Collections.Generic.List<ViewListItem>();

            System.Collections.Generic.IReadOnlyList<System.Guid> ids = this.Session.ListIds(this.table.Id);
            for(int index = 0; index < ids.Count; index++)
            {
                try
                {
                    View view = this.LoadView(ids[index], true);

                    if(!view.IsDeleted)
                    {
                        // Views are matched by exact group identifier, and the result is sorted
                        // before it is returned.
                        if(view.ViewGroup.Identifier == groupIdentifier)
                        {
                            items.Add(new ViewListItem(ids[index], view.Name));
                        }
                    }
                }
                catch(Exception exception)
                {
                    LogWriter.Current.LogException(exception);
                }
            }
            items.Sort();
            return items;
        }
        public bool ViewExists(System.Guid id)
        {
            // This is checked before loading, so an id not linked to this table returns false
            // without reading anything.
            if(!this.Session.IsLinked(this.table.Id, id))
            {
                return false;
            }

            try
            {
                View view = this.LoadView(id, true);
                if(!view.IsDeleted)
                {
                    return true;
                }
            }
            catch(Exception exception)
            {
                LogWriter.Current.LogException(exception);
            }
            return false;
        }

        // Views: Data

        public View LoadView(System.Guid id)
        {
            // Loads the full view. The private overload with summaryOnly set to true is used by
            // the listing members.
            return this.LoadView(id, false);
        }
        private View LoadView(System.Guid id, bool summaryOnly)
        {
            try
            {
                // The session opens the reader for this table and view id, and the using block
                // disposes it.
                using (System.IO.TextReader reader = this.Session.OpenLinkedReader(this.table.Id, id))
                {
                    Support.ViewXmlReader viewReader;
                    viewReader = new Support.ViewXmlReader(this.table, reader);
                    View view = viewReader.ReadView(summaryOnly, id);
                    reader.Close();
                    return view;
                }
            }
            catch(Exception exception)
            {
                // Any failure is rethrown with both the table id and the view id in the message,
                // keeping the original as the inner exception.
                throw new System.ApplicationException(Support.StringTable.GetString(87284) + this.table.Id.ToString(Support.StringTable.GetString(8457)) + Support.StringTable.GetString(9954) + id.ToString(Support.StringTable.GetString(8457)) + Support.StringTable.GetString(87273), exception);
            }
        }

        public void SaveView(View view)
        {
            // Public saves require the parent database to be linked. WriteView skips this check
            // for internal callers.
            if(!this.table.ParentDatabase.IsLinked)
            {
                throw new Support.ReportDisabledException(Support.StringTable.GetString(18327));
            }

            this.WriteView(view);
        }
        internal void WriteView(View view)
        {
            System.DateTime now = System.DateTime.UtcNow;

            using (System.IO.TextWriter writer = this.Session.OpenLinkedWriter(this.table.Id, view.Id))
            {
                // The timestamp is set after the writer opens and before writing, so the saved
                // file carries the new time.
                view.LastDateTimeSaved = now;

                Support.ViewXmlWriter viewWriter;
                viewWriter = new Support.ViewXmlWriter(view);
                viewWriter.Write(writer);
                writer.Close();
            }
        }
        public void DeleteView(System.Guid id)
        {
            // This is a soft delete: the view stays in the session and is hidden only because
            // every listing skips views marked IsDeleted. It goes through SaveView, so it also
            // fails when the database is not linked.
            View view = this.LoadView(id);
            view.IsDeleted = true;
            this.SaveView(view);
        }

        // Form

        public bool HasForm
        {
            get
            {
                // HasForm is whatever the session's IsLocked reports for this table.
                return this.Session.IsLocked(this.table.Id);
            }
        }
        /// <summary>
        /// Unlike LoadForm, this does not check IsLocked first. Any failure is wrapped in an
        /// ApplicationException naming the table id.
        /// </summary>
        public RowEntryForm LoadViewDetails(System.Guid id)
        {
            try
            {
                using (System.IO.TextReader reader = this.Session.OpenLockedReader(this.table.Id))
                {
                    RowEntryForm form;
                    form = new RowEntryForm(this.table, id);
                    // The layout reader fills the new form, which is built for the given id, from
                    // the table's locked file.
                    Support.FormLayoutReader layoutReader = new Support.FormLayoutReader(reader, form);
                    layoutReader.ReadLayout();
                    reader.Close();
                    return form;
                }
            }
            catch(Exception exception)
            {
                throw new System.ApplicationException(Support.StringTable.GetString(87184) + this.table.Id.ToString(Support.StringTable.GetString(8457)) + Support.StringTable.GetString(87178), exception);
            }
        }

        public Form LoadForm()
        {
            if (!this.Session.IsLocked(this.table.Id))
            {
                // When no form is stored, a new empty Form for the table is returned instead of an
                // error.
                return new Form(table);
            }

            try
            {
                using (System.IO.TextReader reader = this.Session.OpenLockedReader(this.table.Id))
                {
                    Form form;
                    form = new Form(this.table);
                    Support.FormLayoutReader layoutReader = new Support.FormLayoutReader(reader, form);
                    layoutReader.ReadLayout();
                    reader.Close();
                    return form;
                }
            }
            catch(Exception exception)
            {
                throw new System.ApplicationException(Support.StringTable.GetString(87184) + this.table.Id.ToString(Support.StringTable.GetString(8457)) + Support.StringTable.GetString(87178), exception);
            }
        }

        public void SaveForm(Form form)
        {
            System.DateTime now = System.DateTime.UtcNow;

            using (System.IO.TextWriter writer = this.Session.OpenLockedWriter(this.table.Id))
            {
                // Uses the same order as WriteView: the time is stamped only once the writer is
                // open.
                form.LastDateTimeSaved = now;

                Support.FormLayoutWriter layoutWriter;
                layoutWriter = new Support.FormLayoutWriter(form);
                layoutWriter.Save(writer);
                writer.Close();
            }
        }

        // Helper

        public Support.IIdentifierProvider Storage
        {
            get
            {
                // Exposes the store through the IIdentifierProvider interface; reading this
                // property also creates the store.
                return this.Store;
            }
        }
        private ISyncSession Session
        {
            get
            {
                // The session is fetched from the parent database on every access rather than
                // cached.
                return this.table.ParentDatabase.Store;
            }
        }
        private Support.ViewStore Store
        {
            get
            {
                if(this.store == null)
                {
                    // RemoveStaleNames runs once, right after the store loads. It must follow
                    // construction, because the store's session field is assigned only at the end
                    // of its constructor.
                    this.store = new Support.ViewStore(this.table, this.Session);
                    this.store.RemoveStaleNames();
                }
                return this.store;
            }
        }
    }
}
