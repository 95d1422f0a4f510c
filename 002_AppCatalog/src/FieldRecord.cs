/*
 * Keeps the edit history of one field of a Record: its name, its description (read back as
 * CurrentSortValue), its searchable flag and its field type. Each history is a SortedDictionary
 * keyed by UpdateKey, and the current value is the last entry in key order, or a default when the
 * history is empty. Each public Set method skips a value that equals the current one, requires a
 * session, validates, and then calls its Add counterpart with a fresh Guid and the UTC time. Each
 * Add method ignores an update id it already holds and forwards new entries to the session. The
 * comparers order stored values and list items through the current field type.
 */
using CymeNex.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using newd = System.DateTime;

namespace App.Catalog
{
    /// <summary>
    /// Thông tin về một tập trường dữ liệu.
    /// </summary>
    internal class FieldRecord : IComparer<ValueListItem>, IComparer<string>, IComparable<FieldRecord>
    {

        /// <summary>
        /// Mặc định.
        /// </summary>
        private const int maxNameLength = 100;

        /// <summary>
        /// Upper bound used by ValidateText: a description of 1000 characters passes and one of
        /// 1001 is rejected.
        /// </summary>
        private const int maxDescriptionLength = 1000;

        /// <summary>
        /// Identity of this field inside its owner Record, and the key used in each record's
        /// Values; the constructor guarantees it is never Guid.Empty.
        /// </summary>
        private Guid shapeId_;

        /// <summary>
        /// Tập thông tin cụ thể.
        /// </summary>
        private Record shapes;

        /// <summary>
        /// Ghi nhận cập nhật mới nhất biết được tên là gì.
        /// </summary>
        private SortedDictionary<UpdateKey, string> Names_ = new SortedDictionary<UpdateKey, string>();

        /// <summary>
        /// Ghi nhận cập nhật mới nhất biết được mô tả là gì.
        /// </summary>
        private SortedDictionary<UpdateKey, string> Descriptions_ = new SortedDictionary<UpdateKey, string>();

        /// <summary>
        /// Ghi nhận cập nhật mới nhất biết được có bật tìm kiếm không.
        /// </summary>
        private SortedDictionary<UpdateKey, bool> Searchables_ = new SortedDictionary<UpdateKey, bool>();

        /// <summary>
        /// Ghi nhận cập nhật mới nhất biết được giao diện là gì.
        /// </summary>
        private SortedDictionary<UpdateKey, FieldType> Layout_ = new SortedDictionary<UpdateKey, FieldType>();

        /// <summary>
        /// Tạo mới.
        /// </summary>
        internal FieldRecord(Record shapes, Guid shapeId)
        {

            // The empty id is rejected before any state is stored, so a FieldRecord never exists
            // with an empty id.
            if (shapeId == Guid.Empty)
                throw new ApplicationException("Client sent malformed requests.\r\nShape Ids kept somehow mixed up.");

            this.shapeId_ = shapeId;
            this.shapes = shapes;

        }

        /// <summary>
        /// Địa chỉ UUID.
        /// </summary>
        public Guid ItemId
        {
            get { return shapeId_; }
        }

        /// <summary>
        /// Tập thông tin cụ thể.
        /// </summary>
        public Record Owner
        {
            get { return shapes; }
        }

        /// <summary>
        /// dbeAssertValidName.
        /// </summary>
        internal static void ValidateName(Record shapes, Guid shapeId, string shapeName)
        {

            // A null name throws NullReferenceException here, before any rule is checked. A name
            // of 100 characters passes; one of 101 is rejected.
            if (shapeName.Length > maxNameLength)
                throw new UnlicensedException("Tên \"" + maxNameLength.ToString() + "\" kí tự.");

            // Whitespace-only names are rejected because Trim reduces them to the empty string.
            if (shapeName.Trim() == "")
                throw new UnlicensedException("Đừng để trống.");

            // The duplicate check ignores case and skips this field by id. Renaming "price" to
            // "Price" on the same field passes, while reusing another field's name in any casing
            // is rejected. A field with no recorded name counts as "no_name" here.
            foreach (FieldRecord j in shapes.Fields)
                if (j.shapeId_ != shapeId && j.CurrentValue.ToUpper() == shapeName.ToUpper())
                    throw new UnlicensedException("Trùng với tập trường dữ liệu khác.");

        }

        /// <summary>
        /// dbeAssertValidDescription.
        /// </summary>
        internal static void ValidateText(Record shapes, Guid shapeId, string shapeDescription)
        {

            // Kiểm tra độ dài.

            if (shapeDescription.Length > maxDescriptionLength)
                throw new UnlicensedException("Mô tả \"" + maxDescriptionLength.ToString() + "\" kí tự.");

        }

        /// <summary>
        /// Đặt tên cho tập trường dữ liệu.
        /// </summary>
        public void SetValue(string shapeName)
        {

            // Loại bỏ lệnh thừa.

            if (shapeName == CurrentValue)
                return;

            // Kiểm tra điều kiện chỉnh sửa.

            if (Listener == null)
                throw new ApplicationException("Trường đang được sửa bởi hai người.");

            // Kiểm tra giá trị.

            ValidateName(Owner, shapeId_, shapeName);

            // Thi hành.

            AddValue(Guid.NewGuid(), newd.UtcNow, shapeName);
        }

        /// <summary>
        /// Đặt tên cho tập trường dữ liệu.
        /// </summary>
        internal void AddValue(Guid e, newd f, string n)
        {

            // Kiểm tra tồn tại.

            if (!UpdateKey.ContainsId(e, Names_.Keys))
            {
                // The UpdateKey pairs the update id with its timestamp. Its position in the sorted
                // keys decides whether this name becomes CurrentValue.
                UpdateKey u = new UpdateKey(e, f);
                Names_.Add(u, n);
                // Nạp.
                if (Listener != null)
                    Listener.__n0b3edbad315b449626d018b2(shapes.Id, shapeId_, u, n);
            }

        }

        /// <summary>
        /// dbeUpdateCountName.
        /// </summary>
        internal int ValueCount
        {
            // Counts every recorded rename, including renames back to an earlier name, not
            // distinct names.
            get { return Names_.Count; }
        }

        /// <summary>
        /// Sets the description through the same steps as SetValue: skip if unchanged, require a
        /// session, check the length, then record it in Descriptions_.
        /// </summary>
        public void SetSortValue(string d)
        {

            // The comparison runs before the session check, so an unchanged value returns quietly
            // even when there is no session.
            if (d == CurrentSortValue)
                return;

            if (Listener == null)
                throw new ApplicationException("Mô tả của tập trường dữ liệu đang bị sửa bởi hai người.");

            ValidateText(Owner, shapeId_, d);

            AddSortValue(Guid.NewGuid(), newd.UtcNow, d);

        }

        /// <summary>
        /// Replaying an update id already held adds nothing and sends no second notification, so
        /// the same update can be applied more than once.
        /// </summary>
        internal void AddSortValue(Guid e, newd f, string d)
        {
            if (!UpdateKey.ContainsId(e, Descriptions_.Keys))
            {
                UpdateKey s = new UpdateKey(e, f);
                Descriptions_.Add(s, d);
                if (Listener != null)
                    Listener.__n484a6faa015631815fedf69a(shapes.Id, shapeId_, s, d);
            }
        }

        internal int SortValueCount
        {
            get { return Descriptions_.Count; }
        }

        /// <summary>
        /// Case-sensitive prefix test on the current name: "search_title" gives true, while
        /// "Search_title" and the default "no_name" give false.
        /// </summary>
        public bool IsSpecial
        {
            get { return CurrentValue.StartsWith("search_"); }
        }

        public void SetFlag(bool d)
        {
            if (d == CurrentFlag)
                return;

            if (Listener == null)
                throw new ApplicationException("Đừng nên bật/tắt tìm kiếm với cùng lúc hai người.");

            AddFlag(Guid.NewGuid(), newd.UtcNow, d);
        }

        internal void AddFlag(Guid e, newd f, bool t)
        {
            if (!UpdateKey.ContainsId(e, Searchables_.Keys))
            {
                UpdateKey s = new UpdateKey(e, f);
                Searchables_.Add(s, t);
                if (Listener != null)
                    Listener.WriteItemSetFlag(shapes.Id, shapeId_, s, t);
            }
        }

        /// <summary>
        /// Unlike the other setters, the session and null checks come before the no-op test, so a
        /// null type never reaches IsSameAs.
        /// </summary>
        public void SetLink(FieldType d)
        {

            if (Listener == null)
                throw new ApplicationException("Hãy chờ.");

            if (d == null)
                throw new ApplicationException("Sai cấu trúc tham số vào.");

            if (CurrentLink.IsSameAs(d))
                return;

            // Once any type is recorded, a change between reference and non-reference kinds is
            // refused. The first assignment is exempt because Layout_ is empty and the placeholder
            // is current.
            if (Layout_.Count != 0 && CurrentLink.IsReference != d.IsReference)
                throw new ApplicationException("Loại tập trường hiển thị bên chủ nhà có vẻ đã thay đổi. Bạn nên mở lại tập trường này và sửa lại cho đúng với bên chủ nhà. Mở lại tập trường bằng cách quay về rồi mở vào lại.");

            AddLink(Guid.NewGuid(), newd.UtcNow, d);
        }

        internal void AddLink(Guid e, newd f, FieldType l)
        {
            if (!UpdateKey.ContainsId(e, Layout_.Keys))
            {
                UpdateKey s = new UpdateKey(e, f);
                Layout_.Add(s, l);
                // The session receives the type's id and Pairs rather than the FieldType object.
                if (Listener != null)
                    Listener.WriteRelation(shapes.Id, shapeId_, s, l.TypeId, l.Pairs);
            }
        }
        /// <summary>
        /// True when the current type derives from CalculatedFieldBase. SampleValue refuses such
        /// fields.
        /// </summary>
        internal bool HasTextLink
        {
            get { return CurrentLink is CalculatedFieldBase; }
        }

        internal bool LinkIsReadOnly
        {
            get { return CurrentLink.IsHidden; }
        }

        public string CurrentValue
        {
            get {

                // "no_name" is returned before the first rename. This default also takes part in
                // ValidateName's duplicate check and in DisplayName.
                if (Names_.Count == 0)
                    return "no_name";
                else
                    return Names_.Last().Value;

            }
        }

        public string DisplayName
        {
            get {
                string s = CurrentValue;
                // When the owner holds more than one field with this name, the id is appended. For
                // example, two fields named "Price" each show as "Price (<their guid>)".
                if (shapes.CountByName(s) > 1)
                    return s + " (" + shapeId_.ToString() + ")";
                else
                    return s;
            }
        }

        public string CurrentSortValue
        {
            get {

                if (Descriptions_.Count == 0)
                    return "";
                else
                    return Descriptions_.Last().Value;
            }
        }

        public bool CurrentFlag
        {
            get {

                if (Searchables_.Count == 0)
                    return false;
                else
                    return Searchables_.Last().Value;

            }
        }

        public string FlagLabel
        {
            get
            {
                if (CurrentFlag)
                    return " is searchable";
                else
                    return "";
            }
        }

        public FieldType CurrentLink
        {
            get {

                // A new PlaceholderField is returned on each call while no type is recorded, so
                // the Link properties and conversions never see null.
                if (Layout_.Count == 0)
                    return new PlaceholderField();
                else
                    return Layout_.Last().Value;

            }
        }

        internal CalculatedFieldBase TextLink
        {
            get {

                // TextLink and SampleLink throw when the current type has been replaced by one of
                // another kind, instead of returning null.
                CalculatedFieldBase q = CurrentLink as CalculatedFieldBase;

                if (q == null)
                    throw new ApplicationException("Tập trường dữ liệu " + this.DisplayName + " đã bị viết lại thành kiểu thông tin khác.");

                return q;
            }
        }

        internal OptionedFieldType SampleLink
        {
            get {
                OptionedFieldType q = CurrentLink as OptionedFieldType;
                if (q == null)
                    throw new ApplicationException("Tập trường dữ liệu " + this.DisplayName + " đã bị viết lại thành kiểu thông tin khác.");
                return q;
            }
        }

        public string LinkLabel
        {
            get
            {
                return CurrentLink.TypeName;
            }
        }

        public SortDirection LinkKind
        {
            get
            {
                return CurrentLink.ValueFormat;
            }
        }

        public bool LinkIsEnabled
        {
            get
            {
                return CurrentLink.IsMultiValue;
            }
        }

        public bool LinkIsHidden
        {
            get
            {
                return CurrentLink.IsCalculated;
            }
        }

        internal string ConvertToDisplay(string d)
        {
            // The three conversions delegate to the current type, so their results change whenever
            // SetLink records a new type.
            return CurrentLink.GetDisplayText(d);
        }

        internal object ConvertToSortKey(string d)
        {
            return CurrentLink.GetObjectValue(d);
        }

        internal string ConvertToEdit(string d)
        {
            return CurrentLink.GetText(d);
        }

        /// <summary>
        /// Trả về thứ tự gán cá tính cho từng giá trị mã của một tập trường danh sách chỉ mục.
        /// </summary>
        public IReadOnlyList<string> DistinctEditValues
        {
            get {

                // Sắp xếp theo trường đích.

                List<string> sortedIndexes = new List<string>();

                // The empty stored value is seeded first, so the list always contains a blank
                // entry, even when the owner has no records.
                sortedIndexes.Add("");

                // Bỏ những giá trị mã trùng nhau.

                foreach (RecordEntry value in Owner.Items)
                {
                    // First pass: each record's latest stored value for this field, with raw
                    // duplicates dropped.
                    string o = value.Values[shapeId_].StoredValueLatest;
                    if (!sortedIndexes.Contains(o))
                        sortedIndexes.Add(o);
                }

                // The list is sorted with this object as IComparer<string>, which orders the
                // values through the current type's TryCompare.
                sortedIndexes.Sort(this);

                // Sắp xếp theo trường đích.

                List<string> n = new List<string>();

                // Second pass: stored values are converted to edit text and deduplicated again,
                // because distinct stored values can render the same. The first occurrence in
                // sorted order is kept.
                foreach (string d in sortedIndexes)
                {
                    string o = ConvertToEdit(d);
                    if (!n.Contains(o))
                        n.Add(o);
                }

                return n;

            }
        }

        /// <summary>
        /// Lấy một giá trị mạnh bạo cho tập trường chỉ mục, chỉ khác giá trị chính tại đây.
        /// </summary>
        internal string SampleValue(Random random, int maxLength)
        {
            // Calculated fields are refused. Other fields must be OptionedFieldType, or SampleLink
            // throws.
            if (HasTextLink)
                throw new ApplicationException("Khởi kiến tập trường chỉ mục mà nạp giá trị mạnh bạo thế này không phải là một ý hay.");
            return SampleLink.GenerateSample(random, maxLength);
        }

        public int Compare(ValueListItem x, ValueListItem y)
        {
            // List items are ordered by their sort-field value through the current type. Ties fall
            // back to string CompareTo on StoredValue.
            int n = Compare(x.SortFieldStoredValue, y.SortFieldStoredValue);
            if (n == 0)
                return x.StoredValue.CompareTo(y.StoredValue);
            else
                return n;
        }

        public int Compare(string storedValueX, string storedValueY)
        {
            return CurrentLink.TryCompare(storedValueX, storedValueY);
        }

        public int CompareTo(FieldRecord other)
        {
            // Fields are ordered by current name, with the id breaking ties, so same-named fields
            // still sort in a stable order.
            int n = CurrentValue.CompareTo(other.CurrentValue);
            if (n == 0)
                return ItemId.CompareTo(other.ItemId);
            else
                return n;
        }

        internal IRepositorySession Listener
        {
            // Taken from the owner's Engine. When it is null, the Set methods throw and the Add
            // methods record without notifying.
            get { return shapes.Engine; }
        }

    }
}
