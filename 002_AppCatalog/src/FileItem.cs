/*
 * Tracks one file attached to a RecordEntry: the file's name history and flag history, both kept
 * in SortedDictionaries keyed by UpdateKey, where the last entry in key order is current. SetName
 * and SetFlag skip unchanged values, require the session, and record a new update through AddName
 * or AddFlag. Those Add methods ignore an update id already present and notify the session of new
 * ones. The file's content is reached through the session using the owning entry's Id2 and this
 * item's id, and CompareTo supplies the order used when RecordEntry sorts its files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace App.Catalog
{
    /// <summary>
    /// Sắp xếp tăng dần trước.
    /// </summary>
    internal class FileItem : IComparable<FileItem>
    {

        /// <summary>
        /// RecordEntry.CreateFile also uses this limit to truncate incoming file names before
        /// validating them.
        /// </summary>
        internal const int MaxNameLength = 100;

        private Guid shapeId_;

        private RecordEntry value;

        private SortedDictionary<UpdateKey, string> StoredValues_ = new SortedDictionary<UpdateKey, string>();

        private SortedDictionary<UpdateKey, bool> Searchables_ = new SortedDictionary<UpdateKey, bool>();

        internal FileItem(RecordEntry value, Guid shapeId)
        {

            // The empty id is rejected before any state is stored.
            if (shapeId == Guid.Empty)
                throw new ApplicationException("Client sent malformed requests.\r\nShape Ids kept somehow mixed up.");

            shapeId_ = shapeId;
            this.value = value;

        }

        public Guid Id
        {
            get { return shapeId_; }
        }

        public RecordEntry Record
        {
            get { return value; }
        }

        /// <summary>
        /// Hàm aeShapeValueCheckStoredValue.
        /// </summary>
        internal static void ValidateName(string storedValue)
        {

            // Names longer than 100 characters and whitespace-only names are rejected. Unlike
            // field names, file names are not checked for uniqueness.
            if (storedValue.Length > FileItem.MaxNameLength)
                throw new UnlicensedException("Tên \"" + FileItem.MaxNameLength.ToString() + "\" kí tự.");

            if (storedValue.Trim() == "")
                throw new UnlicensedException("Đừng để trống.");

        }

        /// <summary>
        /// SetStoredValue.
        /// </summary>
        public void SetName(string storedValue)
        {

            // Loại bỏ lệnh thừa.

            if (storedValue == Name)
                return;

            // Kiểm tra "điều kiện chỉnh sửa".

            if (Listener == null)
                throw new ApplicationException("Giá trị biết từ thời điểm này đang có nhiều người cùng chỉnh.");

            // Kiểm tra giá trị.

            ValidateName(storedValue);

            // Tính toán mã cập nhật ExecID và thời điểm cập nhật ExecUTC.

            // Thi hành.

            AddName(Guid.NewGuid(), DateTime.UtcNow, storedValue);

        }

        /// <summary>
        /// aeShapeValueAddToSetStoredValue.
        /// </summary>
        internal void AddName(Guid updateId, DateTime updateUtc, string storedValue)
        {

            // Kiểm tra tồn tại.

            if (!UpdateKey.ContainsId(updateId, StoredValues_.Keys))
            {
                // The key's place in the sorted order decides whether this entry becomes Name.
                UpdateKey u = new UpdateKey(updateId, updateUtc);
                StoredValues_.Add(u, storedValue);
                // Nạp.
                if (Listener != null)
                    Listener.__ndda48569bfc6d60795556a5d(value.Table.Id, value.Id2, shapeId_, u, storedValue);
            }

        }

        public void SetFlag(bool e)
        {

            // Loại bỏ lệnh thừa.

            if (e == IsFlagged)
                return;

            // Kiểm tra "điều kiện chỉnh sửa".

            if (Listener == null)
                throw new ApplicationException("Giá trị biết từ thời điểm này đang có nhiều người cùng chỉnh.");

            // Thi hành.

            AddFlag(Guid.NewGuid(), DateTime.UtcNow, e);

        }

        /// <summary>
        /// The bool given is stored as the latest flag value for this update. Ids already present
        /// are skipped.
        /// </summary>
        internal void AddFlag(Guid updateId, DateTime updateUtc, bool previousValueOfSearchable23)
        {

            // Kiểm tra tồn tại.

            if (!UpdateKey.ContainsId(updateId, Searchables_.Keys))
            {
                UpdateKey u = new UpdateKey(updateId, updateUtc);
                Searchables_.Add(u, previousValueOfSearchable23);
                // Nạp.
                if (Listener != null)
                    Listener.WriteNestedSetFlag(value.Table.Id, value.Id2, shapeId_, u, previousValueOfSearchable23);
            }

        }

        public string Name
        {
            get {

                // "no_name" is returned before any name is recorded, and NameStem and CompareTo
                // then work on it.
                if (StoredValues_.Count == 0)
                    return "no_name";
                else
                    return StoredValues_.Last().Value;

            }

        }

        /// <summary>
        /// aeShapeValueGetStrippedStoredValue.
        /// </summary>
        public string NameStem
        {

            get {

                string w = Name;
                // The stem is cut at the last dot: "report.final.pdf" gives "report.final",
                // "readme" stays "readme", and ".bashrc" gives "no_name".
                int t = w.LastIndexOf('.');

                if (t == -1)
                    return w; // "aaa".

                if (t == 0)
                    return "no_name"; // ".bbb"

                return w.Substring(0, t); // Thẻ đầu.

            }
        }

        /// <summary>
        /// aeShapeValueGetIsSearchable23.
        /// </summary>
        public bool IsFlagged
        {
            get {

                if (Searchables_.Count == 0)
                    return false;
                else
                    return Searchables_.Last().Value;

            }
        }

        /// <summary>
        /// Ngày cập nhật.
        /// </summary>
        public string ModifiedDate
        {
            get
            {

                if (StoredValues_.Count == 0)
                    return "";

                // Uses the first name entry in key order, not the latest. The timestamp is
                // converted to local time, and the "/" in the format is replaced by the current
                // culture's date separator.
                DateTime mtime = StoredValues_.First().Key.Timestamp;

                mtime = mtime.ToLocalTime();
                return mtime.ToString("yyyy/MM/dd");
            }
        }

        /// <summary>
        /// Trả về true nếu tồn tại nội dung kèm theo biết thì cái nội dung này đã được tải về bộ nhớ trong này, không cần cần phải hỏi bên chủ nhà.
        /// </summary>
        public bool HasData
        {
            get
            {
                // Each content accessor needs the session, because the data is looked up by the
                // entry's Id2 and this item's id.
                if (Listener == null)
                    throw new ApplicationException("Giá trị đang nắm là tĩnh.");
                return Listener.Exists(value.Id2, shapeId_);
            }
        }

        /// <summary>
        /// Lấy cái dòng dữ liệu.
        /// </summary>
        public Stream OpenStream()
        {
            if (Listener == null)
                throw new ApplicationException("Giá trị đang nắm là tĩnh.");
            return Listener.OpenBlob(value.Id2, shapeId_);
        }

        public string ContentText
        {
            get
            {
                if (Listener == null)
                    throw new ApplicationException("Giá trị đang nắm là tĩnh.");
                return Listener.ReadText(value.Id2, shapeId_);
            }
        }

        public int CompareTo(FileItem other)
        {
            // Files are ordered by stem, then full name, then date text, then id. For example,
            // "a.txt" and "a.pdf" share the stem "a", so the full names decide the order.
            int n = NameStem.CompareTo(other.NameStem);
            if (n == 0)
            {
                int m = Name.CompareTo(other.Name);
                if (m == 0)
                {
                    int o = ModifiedDate.CompareTo(other.ModifiedDate);
                    if (o == 0)
                        return Id.CompareTo(other.Id);
                    else return o;
                }
                else
                {
                    return m;
                }
            }
            else
            {
                return n;
            }
        }

        internal IRepositorySession Listener
        {
            // The session comes through the owning RecordEntry, so it is null exactly when that
            // entry has none.
            get { return value.Listener; }
        }

    }
}
