/*
 * Gives access to one record's stored entries, its project document and its option store, all
 * through the record's database store. Entry files are read with EntityReader into ViewFilterSet
 * objects and written with EntityWriter. The project document goes through DocumentReader when
 * read and ProjectXmlWriter when written. The listing members walk each id the store returns for
 * the record, read each entry and skip hidden ones; an entry that fails to load is logged, not
 * rethrown. The option properties forward to an OptionsStore created on first use, whose setters
 * save at once.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace App.Catalog
{
    class EntryRepository
    {
        /// <summary>
        /// Its id is passed to every store call, and its Database supplies the store behind this
        /// repository.
        /// </summary>
        private Record record;

        /// <summary>
        /// Null until the Options property builds it on first access.
        /// </summary>
        private OptionsStore options;


        internal EntryRepository(Record record)
        {
            this.record = record;
        }

        /// <summary>
        /// Like the other option properties below, reads and writes go to OptionsStore, and every
        /// assignment there rewrites the options file.
        /// </summary>
        public bool IsVisible
        {
            get { return this.Options.IsVisible; }
            set { this.Options.IsVisible = value; }

        }

        public string DisplayName
        {
            get { return this.Options.DisplayName; }
            set { this.Options.DisplayName = value; }
        }

        public Guid RootId
        {
            get { return this.Options.RootId; }
            set { this.Options.RootId = value; }

        }

        public Guid ParentId
        {
            get { return this.Options.ParentId; }
            set { this.Options.ParentId = value; }

        }

        public Guid OwnerId
        {
            get { return this.Options.OwnerId; }
            set { this.Options.OwnerId = value; }

        }


        /// <summary>
        /// {IsHidden}がfalseのエントリが残っているか。
        /// </summary>
        public bool HasActiveEntries
        {
            get
            {
                // Returns on the first visible entry, so later entries are not read. An entry that
                // fails to load is logged and counted as not visible.
                foreach (Guid entryId in this.Storage.__nc1f947181590251bdde34357(this.record.Id))
                {
                    try
                    {
                        if (!this.ReadEntry(entryId, true).IsHidden)
                        {
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        SessionLogger.Current.LogException(ex);
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// {IsHidden}がfalseの{GroupingOption}の一覧。
        /// </summary>
        public IReadOnlyList<GroupingOption> Categories
        {
            get
            {
                List<GroupingOption> list = new List<GroupingOption>();

                foreach (Guid entryId in this.Storage.__nc1f947181590251bdde34357(this.record.Id))
                {
                    try
                    {
                        ViewFilterSet entry = ReadEntry(entryId, true);
                        // Each visible entry's GroupingOption is kept once, with
                        // GroupingOption.ContainsKey deciding what counts as already present. The
                        // list is sorted before it is returned.
                        if (!entry.IsHidden && !GroupingOption.ContainsKey(list, entry.GroupingOption))
                        {
                            list.Add(entry.GroupingOption);
                        }
                    }
                    catch (Exception ex)
                    {
                        SessionLogger.Current.LogException(ex);
                    }
                }

                list.Sort();

                return list;
            }
        }

        public System.Guid FindIdByName(string name)
        {
            // Returns Guid.Empty for a null or unknown name, as OptionsStore.LookupIdByName does.
            return this.Options.LookupIdByName(name);
        }

        public void RegisterName(string name, System.Guid id)
        {
            // Adds the name or overwrites its id, then the option store writes its file.
            this.Options.SetIdByName(name, id);
        }

        public System.Guid FindMappedId(System.Guid id)
        {
            // Returns Guid.Empty for an id with no mapping.
            return this.Options.LookupMappedId(id);
        }

        public void RegisterMapping(System.Guid id, System.Guid mappedId)
        {
            this.Options.SetMappedId(id, mappedId);
        }

        public IReadOnlyList<NamedReference> GetEntriesByCategory(string category)
        {
            List<NamedReference> list = new List<NamedReference>();

            foreach (Guid entryId in this.Storage.__nc1f947181590251bdde34357(this.record.Id))
            {
                try
                {
                    ViewFilterSet entry = ReadEntry(entryId, true);
                    // Uses string ==, an ordinal, case-sensitive match against
                    // GroupingOption.UniqueKey, so "A" does not select entries keyed "a".
                    if (!entry.IsHidden && entry.GroupingOption.UniqueKey == category)
                    {
                        list.Add(new NamedReference(entryId, entry.Name));
                    }
                }
                catch (Exception ex)
                {
                    SessionLogger.Current.LogException(ex);
                }
            }

            list.Sort();

            return list;
        }

        public bool IsActiveEntry(Guid id)
        {
            // An id not linked to this record returns false without opening any entry file.
            if (!this.Storage.IsLinked(this.record.Id, id))
            {
                return false;
            }

            try
            {
                if (!this.ReadEntry(id, true).IsHidden)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SessionLogger.Current.LogException(ex);
            }

            return false;
        }

        public ViewFilterSet LoadEntry(Guid id)
        {
            return this.ReadEntry(id, false);
        }

        /// <summary>
        /// skipCheck is passed to EntityReader.FindEntity: the listing members pass true and
        /// LoadEntry passes false. Any failure, including one while opening the store reader, is
        /// wrapped in an ApplicationException. Its message includes the record id and the entry id,
        /// and the original exception is kept as the inner one.
        /// </summary>
        private ViewFilterSet ReadEntry(Guid id, bool skipCheck)
        {
            try
            {
                using (System.IO.TextReader reader = this.Storage.OpenLinkReader(this.record.Id, id))
                {
                    EntityReader entityReader = new EntityReader(this.record, reader);
                    ViewFilterSet entry = entityReader.FindEntity(skipCheck, id);
                    reader.Close();
                    return entry;
                }
            }
            catch (System.Exception ex)
            {
                throw new System.ApplicationException(ResourceStrings.dgw(117034) + this.record.Id.ToString(ResourceStrings.dgw(33238)) + ResourceStrings.dgw(33224) + id.ToString(ResourceStrings.dgw(33238)) + ResourceStrings.dgw(117071), ex);
            }
        }

        /// <summary>
        /// {ViewFilterSet}を保存。
        /// </summary>
        public void SaveEntry(ViewFilterSet entry)
        {
            // The public save path requires record.Database.HasParentChanges; WriteEntry itself
            // has no such check.
            if (!this.record.Database.HasParentChanges)
            {
                throw new UnlicensedException(ResourceStrings.dgw(56851));
            }

            this.WriteEntry(entry);
        }

        internal void WriteEntry(ViewFilterSet entry)
        {
            // The time is taken before the writer opens but is stamped only once the writer is
            // open, so a failed open leaves the entry's Timestamp unchanged.
            DateTime dateTime = DateTime.UtcNow;

            using (TextWriter writer = this.Storage.OpenLinkWriter(this.record.Id, entry.Id))
            {
                entry.Timestamp = dateTime;

                EntityWriter entityWriter = new EntityWriter(entry);
                entityWriter.WriteDocument(writer);
                writer.Close();
            }
        }

        public void DeleteEntry(Guid id)
        {
            // Deletion only sets IsHidden and saves. The entry stays linked to the record, but the
            // listing members and IsActiveEntry skip it from then on. Going through SaveEntry
            // applies the HasParentChanges rule, and LoadEntry failures reach the caller.
            ViewFilterSet entry = this.LoadEntry(id);
            entry.IsHidden = true;
            this.SaveEntry(entry);
        }



        public bool HasDocument
        {
            // LoadDefaultDocument uses the same IsLocked test to decide whether there is a
            // document to read.
            get { return this.Storage.IsLocked(this.record.Id); }
        }

        public RecordForm LoadDocument(Guid id)
        {
            try
            {
                using (System.IO.TextReader reader = this.Storage.OpenLockReader(this.record.Id))
                {
                    // A new form is built for the given id and filled by DocumentReader. Any read
                    // or check failure reaches the caller wrapped with the record id.
                    RecordForm form = new RecordForm(this.record, id);
                    DocumentReader documentReader = new DocumentReader(reader, form);
                    documentReader.ReadDocumentFile();
                    reader.Close();

                    return form;
                }
            }
            catch (System.Exception ex)
            {
                throw new System.ApplicationException(ResourceStrings.dgw(117078) + this.record.Id.ToString(ResourceStrings.dgw(33238)) + ResourceStrings.dgw(117088), ex);
            }
        }

        /// <summary>
        /// {FormRoot}を取得。
        /// </summary>
        public FormRoot LoadDefaultDocument()
        {
            // With no stored document, a new FormRoot for the record is returned instead of an
            // exception.
            if (!this.Storage.IsLocked(this.record.Id))
            {
                return new FormRoot(this.record);
            }

            try
            {
                using (System.IO.TextReader reader = this.Storage.OpenLockReader(this.record.Id))
                {
                    FormRoot form = new FormRoot(this.record);
                    DocumentReader documentReader = new DocumentReader(reader, form);
                    documentReader.ReadDocumentFile();
                    reader.Close();

                    return form;
                }
            }
            catch (System.Exception ex)
            {
                throw new System.ApplicationException(ResourceStrings.dgw(117078) + this.record.Id.ToString(ResourceStrings.dgw(33238)) + ResourceStrings.dgw(117088), ex);
            }
        }

        /// <summary>
        /// {FormRoot}を保存。
        /// </summary>
        public void SaveDocument(FormRoot form)
        {
            System.DateTime dateTime = System.DateTime.UtcNow;

            using (System.IO.TextWriter writer = this.Storage.OpenLockWriter(this.record.Id))
            {
                // Stamped with the time taken before the writer opened, so a failed open leaves
                // the form's Timestamp unchanged.
                form.Timestamp = dateTime;

                ProjectXmlWriter projectWriter = new ProjectXmlWriter(form);
                projectWriter.WriteProject(writer);
                writer.Close();
            }
        }

        public IBatchSource OptionsView
        {
            get { return this.Options; }
        }

        private IRepositorySession Storage
        {
            // Looked up through the record's database on every use rather than kept in a field.
            get { return this.record.Database.Store; }
        }

        private OptionsStore Options
        {
            get
            {
                // The store is built on first access and pruned once, dropping names whose ids are
                // no longer linked to the record. That pruning is not saved at this point.
                if (this.options == null)
                {
                    this.options = new OptionsStore(this.record, this.Storage);
                    this.options.PruneMissingIds();
                }
                return this.options;
            }
        }
    }
}
