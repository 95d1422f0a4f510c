/*
 * Holds one editable set of options and checks it before it is stored. The default constructor
 * fills defaults, and the copy constructor makes an independent copy with its own Tags array.
 * Validate either restores the default profile fields or requires custom ones to be filled in,
 * then checks lengths and tags in both cases.
 */
namespace App.Catalog
{
    class OptionSet
    {
        /// <summary>{Caption}、{Name}の最大文字数</summary>
        private const int MaxLength = 100;

        private bool useCustomValues;
        private System.Guid profileId;
        private string caption;
        private string name;
        private bool isHidden;
        private bool isReadOnly;
        private string[] tags;
        private bool isLocked;
        private System.Guid defaultTargetId;
        private int retentionCount;
        private string notes;


        /// <summary>
        /// IsReadOnly, IsLocked and DefaultTargetId keep their type defaults: false, false and
        /// Guid.Empty.
        /// </summary>
        internal OptionSet()
        {
            UseCustomValues = false;

            this.ResetDefaults();

            this.Tags = new string[0];
            this.RetentionCount = 5;
            this.Notes = "";
        }

        /// <summary>
        /// Restores only the profile-related fields: ProfileId, Caption, Name and IsHidden.
        /// Validate calls it whenever UseCustomValues is false.
        /// </summary>
        private void ResetDefaults()
        {
            this.ProfileId = System.Guid.Empty;
            this.Caption = ResourceStrings.dgw(19803);
            this.Name = ResourceStrings.dgw(117111);
            this.IsHidden = false;
        }


        internal OptionSet(OptionSet source)
        {
            this.UseCustomValues = source.UseCustomValues;
            this.ProfileId = source.ProfileId;
            this.Caption = source.Caption;
            this.Name = source.Name;
            this.IsHidden = source.IsHidden;
            this.IsReadOnly = source.IsReadOnly;
            // The array is cloned so that changes to one copy's array do not show in the other.
            // The strings themselves are shared, which needs no copy since strings cannot be
            // changed.
            this.Tags = (string[])source.Tags.Clone();
            this.IsLocked = source.IsLocked;
            this.DefaultTargetId = source.DefaultTargetId;
            this.RetentionCount = source.RetentionCount;
            this.Notes = source.Notes;
        }


        public bool UseCustomValues
        {
            get { return this.useCustomValues; }
            set { this.useCustomValues = value; }
        }
        public System.Guid ProfileId
        {
            get { return this.profileId; }
            set { this.profileId = value; }
        }
        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        public bool IsHidden
        {
            get { return this.isHidden; }
            set { this.isHidden = value; }
        }
        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            set { this.isReadOnly = value; }
        }
        public string[] Tags
        {
            get { return this.tags; }
            set { this.tags = value; }
        }
        public bool IsLocked
        {
            get { return this.isLocked; }
            set { this.isLocked = value; }
        }
        public System.Guid DefaultTargetId
        {
            get { return this.defaultTargetId; }
            set { this.defaultTargetId = value; }
        }
        public int RetentionCount
        {
            get { return this.retentionCount; }
            set { this.retentionCount = value; }
        }

        public System.Collections.Generic.IReadOnlyList<int> AvailableCounts
        {
            get
            {
                // Builds a new list holding 1 through 30 on every read.
                System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>(30);
                for (int i = 1; i <= 30; i++)
                {
                    list.Add(i);
                }
                return list;
            }
        }

        public string Notes
        {
            get { return this.notes; }
            set { this.notes = value; }
        }


        internal void Validate()
        {
            if (!this.UseCustomValues)
            {
                // Overwrites whatever the caller put in the four profile fields, on the very
                // object being validated.
                this.ResetDefaults();
            }
            else
            {
                // With custom values, a profile id is required, and Caption and Name must each
                // contain a non-space character.
                if (this.ProfileId == System.Guid.Empty)
                {
                    throw new UnlicensedException(ResourceStrings.dgw(117112));
                }

                if (this.Caption.Trim() == "")
                {
                    throw new UnlicensedException(ResourceStrings.dgw(116945));
                }

                if (this.Name.Trim() == "")
                {
                    throw new UnlicensedException(ResourceStrings.dgw(116781));
                }
            }

            // The length limit applies in both branches and to the untrimmed text: 100 characters
            // pass and 101 fail.
            if (this.Caption.Length > MaxLength)
            {
                throw new UnlicensedException(ResourceStrings.dgw(117647) + MaxLength + ResourceStrings.dgw(37873));
            }
            if (this.Name.Length > MaxLength)
            {
                throw new UnlicensedException(ResourceStrings.dgw(117686) + MaxLength + ResourceStrings.dgw(37873));
            }

            if (this.Tags == null)
            {
                throw new UnlicensedException(ResourceStrings.dgw(117731));
            }

            // Every tag must contain a non-space character; an empty array passes.
            foreach (string tag in this.Tags)
            {
                if (tag.Trim() == "")
                {
                    throw new UnlicensedException(ResourceStrings.dgw(117508));
                }
            }

        }

    }
}
