/*
 * Holds the profile settings (title, note, selected record id and an enabled flag), loads them
 * when the repository is open and writes them back in full on every setter call. SelectedName and
 * Choices resolve the selected id against the data session, and both use the same blank text for
 * no selection.
 */
namespace App.Catalog
{
    class ProfileSettings
    {
        private DataSession session;
        private IRepositorySession repository;

        private System.DateTime lastSaved;

        private string title = "";
        private string note = "";
        private System.Guid selectedId = System.Guid.Empty;

        private bool isEnabled;


        internal ProfileSettings(DataSession session, IRepositorySession repository)
        {
            this.session = session;

            this.lastSaved = new System.DateTime(1, 1, 1, 1, 1, 1, System.DateTimeKind.Utc);

            // When the repository is not open, the defaults stay: empty title and note, Guid.Empty
            // selection and a false flag.
            if (repository.IsOpen)
            {
                try
                {
                    using (System.IO.TextReader reader = repository.OpenReader())
                    {
                        ProfileSettingsReader settingsReader = new ProfileSettingsReader(reader, this);
                        settingsReader.ReadDocument();
                        reader.Close();
                    }
                }
                catch (System.Exception ex)
                {
                    throw new System.ApplicationException(ResourceStrings.dgw(117146), ex);
                }
            }

            // Assigned only after reading, so the setters called while loading find a null
            // repository and do not write.
            this.repository = repository;

        }

        public System.DateTime LastSaved
        {
            get { return this.lastSaved; }
            internal set { this.lastSaved = value; }
        }

        public string Title
        {
            get { return this.title; }
            set
            {
                this.title = value;
                this.Save();
            }
        }
        public string Note
        {
            get { return this.note; }
            set
            {
                this.note = value;
                this.Save();
            }
        }
        public System.Guid SelectedId
        {
            get { return this.selectedId; }
            set
            {
                this.selectedId = value;
                this.Save();
            }
        }

        public string SelectedName
        {
            get
            {
                // The blank text is returned when nothing is selected, when the session does not
                // know the id, when the record's Enabled is true, or when its proxy is not
                // visible. Only otherwise is the record's DisplayName used.
                if (this.selectedId == System.Guid.Empty)
                    return ResourceStrings.dgw(117202);
                if (!this.session.HasRecord(this.selectedId))
                    return ResourceStrings.dgw(117202);

                Record record = this.session.GetRecord(this.selectedId);
                if (record.Enabled)
                    return ResourceStrings.dgw(117202);
                if (!record.Proxy.IsVisible)
                    return ResourceStrings.dgw(117202);

                return record.DisplayName;
            }

        }

        /// <summary>
        /// {SelectedId}の候補値。空白、もしくは表示対象のレコードの一覧。
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<ProfileChoice> Choices
        {
            get
            {
                System.Collections.Generic.List<ProfileChoice> list = new System.Collections.Generic.List<ProfileChoice>();
                // The blank choice comes first and uses Guid.Empty, so it is marked current when
                // SelectedId is empty.
                list.Add(new ProfileChoice(System.Guid.Empty, ResourceStrings.dgw(117202), this.SelectedId));
                foreach (IdentifiedName item in this.session.ListRecords())
                {
                    // Only records whose Proxy.IsVisible is true are offered.
                    if (this.session.GetRecord(item.Id).Proxy.IsVisible)
                    {
                        list.Add(new ProfileChoice(item.Id, item.Name, this.SelectedId));
                    }
                }
                return list;
            }
        }

        public bool IsEnabled
        {
            get { return this.isEnabled; }

            set
            {
                this.isEnabled = value;
                this.Save();
            }
        }

        private void Save()
        {
            System.DateTime dateTime = System.DateTime.UtcNow;

            // Null while the constructor is still reading, so setters called then write nothing.
            if (this.repository == null)
                return;

            using (System.IO.TextWriter writer = this.repository.OpenWriter())
            {
                this.lastSaved = dateTime;

                ProfileSettingsWriter settingsWriter = new ProfileSettingsWriter(this);
                settingsWriter.WriteSettings(writer);
                writer.Close();
            }
        }

    }
}
