using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace App.Catalog
{
    internal class RecordEntry : IRecordMeta
    {

        /// <summary>
        /// Khóa ánh xạ.
        /// </summary>
        private Guid shapeValuesItemId;

        /// <summary>
        /// Tập thông tin.
        /// </summary>
        private Record shapeValues;

        /// <summary>
        /// Giao diện.
        /// </summary>
        private FieldValues shapeValueValuesManager;

        /// <summary>
        /// Giữ động các giá trị biết được.
        /// </summary>
        private Dictionary<Guid, FileItem> Items_ = new Dictionary<Guid, FileItem>();

        /// <summary>
        /// Giữ tần số chỉnh sửa giá trị.
        /// </summary>
        private SortedDictionary<UpdateKey, bool> Hidden_ = new SortedDictionary<UpdateKey, bool>();

        /// <summary>
        /// Tạo mới.
        /// </summary>
        internal RecordEntry(Record shapeValues, Guid shapeId)
        {

            // An empty record id is refused.
            if (shapeId == Guid.Empty)
                throw new ApplicationException("Ánh xạ danh sách A với 0%.");

            shapeValuesItemId = shapeId;
            this.shapeValues = shapeValues;
            // The value set is built here, so Values is never null.
            shapeValueValuesManager = new FieldValues(this);

        }

        /// <summary>
        /// Trả về tập thông tin đưuọc mở.
        /// </summary>
        public Record Table
        {
            get { return shapeValues; }
        }

        /// <summary>
        /// SetStoredValue.
        /// </summary>
        public void SetValue(FieldRecord shape, DateTime updateUtc, string storedValue)
        {

            if (Listener == null)
                throw new ApplicationException(ResourceStrings.dgw(59691));

            // Calculated fields cannot be written, because their value is always rendered.
            if (shape.HasTextLink)
                throw new ApplicationException("Xin chớ biết được giá trị nằm ở kệ khác, khác với cái sẽ được viết vào ở kệ này. Có vẻ người viết code bên đây nhầm lẫn.");

            // Loại bỏ lệnh thừa.

            if (storedValue == shapeValueValuesManager[shape.ItemId].StoredValueLatest)
                return;

            // Tính toán mã cập nhật ExecID và thời điểm cập nhật ExecUTC.


            // Thi hành.

            AddValue(shape, Guid.NewGuid(), updateUtc, storedValue);

        }

        /// <summary>
        /// aeShapeValueAddToSetStoredValue.
        /// </summary>
        internal void AddValue(FieldRecord shape, Guid updateId, DateTime updateUtc, string storedValue)
        {

            // This call's result is not used. It looks up the field in the table before the value
            // is written.
            shapeValues.GetField(shape.ItemId);

            // Thi hành.

            shapeValueValuesManager.SetValue(Id2, shape, updateId, updateUtc, storedValue);

        }

        /// <summary>
        /// dbeFindNewSet.
        /// </summary>
        public FileItem CreateFile(IBinaryEntry sets)
        {

            if (Listener == null)
                throw new ApplicationException("Unload trước khi điều khiển.");

            if (sets == null)
                throw new ApplicationException("Giá trị sai.");

            if (!sets.IsCompressed)
                throw new ApplicationException("newnil? bnewory server bug or version not compatible?");

            string v = sets.FileName;
            // A name that is too long is cut to 100 characters instead of refused. It must still
            // not be blank.
            if (v.Length > FileItem.MaxNameLength)
                v = v.Substring(0, FileItem.MaxNameLength);
            FileItem.ValidateName(v);

            // Each call creates a new file id, so adding the same file twice gives two entries.
            Guid u = Guid.NewGuid();
            FileItem value = GetOrAddFile(u, sets);
            value.SetName(v);
            return value;

        }

        /// <summary>
        /// Lấy giá trị mới.
        /// </summary>
        internal FileItem GetOrAddFile(Guid shapeValueId, IBinaryEntry sets)
        {

            // For an id that is already known, content is imported only if storage does not hold
            // it yet.
            if (Items_.ContainsKey(shapeValueId))
            {

                // Có giá trị rồi, gửi nội dung xuống lấy.

                if (Listener != null)
                    if (!Listener.Exists(shapeValuesItemId, shapeValueId))
                        if (sets.IsCompressed)
                            {
                                // The reader and its stream are both disposed here once the import
                                // is done.
                                using (BinaryReader source = sets.OpenReader())
                                {
                                    if (source != null)
                                    {
                                        Listener.ImportStream(shapeValuesItemId, shapeValueId, source);
                                        // Disposes the stream itself as well as the reader.
                                        source.BaseStream.Dispose();
                                    }
                                }
                            }

                return Items_[shapeValueId];

            }
            else
            {

                // Nếu chưa có thì tải về nội dung.

                if (Listener != null)
                        if (sets.IsCompressed)
                        {
                            using (BinaryReader host = sets.OpenReader())
                            {
                                if (host != null)
                                {
                                    Listener.ImportStream(shapeValuesItemId, shapeValueId, host);
                                    host.BaseStream.Dispose();
                                }
                            }
                        }

                // Và nạp.

                FileItem value = new FileItem(this, shapeValueId);
                // The entry is registered in memory, then the listener is told about the new file
                // under this record.
                Items_.Add(shapeValueId, value);
                if (Listener != null)
                        Listener.WriteNestedRemove(shapeValues.Id, shapeValuesItemId, value.Id);
                return value;

            }

        }

        /// <summary>
        /// dbeSetHidden.
        /// </summary>
        public void SetFlag(bool hideShapeValue)
        {

            // Setting the current value again adds nothing.
            if (hideShapeValue == Flag)
                return;

            // Kiểm tra "điều kiện chỉnh sửa".

            if (Listener == null)
                throw new ApplicationException("Microsoft bug? Hiển bug? HOẶc unloading lúc đang cố đến setter?");

            // Thi hành.

            AddFlag(Guid.NewGuid(), DateTime.UtcNow, hideShapeValue);

        }

        /// <summary>
        /// Gọi trong dbeSetHidden() chỉ nếu relevant.
        /// </summary>
        internal void AddFlag(Guid updateId, DateTime updateUtc, bool previousValueOfHiddenShapeValue)
        {

            // Kiểm tra tồn tại nhờ ExecID.

            if (!UpdateKey.ContainsId(updateId, Hidden_.Keys))
            {
                // Duplicate update ids are ignored, so replaying an update is harmless.
                UpdateKey u = new UpdateKey(updateId, updateUtc);
                Hidden_.Add(u, previousValueOfHiddenShapeValue);
                // Nạp.
                if (Listener != null)
                        Listener.WriteItemSetFlagAt(shapeValues.Id, shapeValuesItemId, u, previousValueOfHiddenShapeValue);
            }

        }

        /// <summary>
        /// Trả về tập thông tin các giá trị biết được.
        /// </summary>
        public FieldValues Values
        {
            get { return shapeValueValuesManager; }
        }

        /// <summary>
        /// Trả về giá trị ẩn hay không.
        /// </summary>
        public bool Flag
        {
            get {

                // A record with no flag updates is not hidden.
                if (Hidden_.Count == 0)
                    return false;
                else
                    return Hidden_.Last().Value;

            }
        }

        /// <summary>
        /// Trả về giá trị theo UUID.
        /// </summary>
        public FileItem GetFile(Guid uuid)
        {
            // An unknown id throws instead of returning null.
            if (!Items_.ContainsKey(uuid))
                throw new ApplicationException("Giá trị được truy vấn là " + uuid.ToString() + ". Lại là giá trị không tìm thấy." + Id2.ToString());
            return Items_[uuid];
        }

        /// <summary>
        /// Trả về danh sách giá trị sắp xếp theo tên.
        /// </summary>
        /// <param name="hidden">Giá trị ẩn hay không.</param>
        public IReadOnlyList<FileItem> GetFiles(bool hidden)
        {
            // Puts the files with the given flag into one list, sorted by FileItem.CompareTo.
            List<FileItem> a = new List<FileItem>();
            foreach (Guid g in Items_.Keys)
                if (Items_[g].IsFlagged == hidden) // Ẩn hay không ẩn.
                    a.Add(Items_[g]);
            a.Sort();
            return a;
        }

        internal IRepositorySession Listener
        {
            get { return shapeValues.Engine; }
        }

        public Guid Id2
        {
            get { return shapeValuesItemId; }
        }


        #region Wrapper functions.

        //=======================================================================================================

        public string GetTextAt(Guid an, uint arc)
        {
            // The call depth is passed on so that chains of computed values can be limited.
            return Values[an].GetStoredValueLatest(arc);
        }

        /// <summary>
        /// Đọc bản tin mới nhất, của lần đầu điền form, nếu có, hoặc lần đầu lấy xuống dòng dữ liệu của giá trị mạnh bạo.
        /// </summary>
        public string GetText(Guid an)
        {
            return Values[an].StoredValueLatest;
        }

        /// <summary>
        /// With a field id, this returns that field's earliest value update. Guid.Empty means the
        /// earliest over all fields that are not hidden.
        /// </summary>
        public DateTime? GetCreated(Guid an/*Shapeid*/)
        {
            
            // Xác định giá trị.

            if (an != Guid.Empty)
            {
                FieldRecord an2 = Table.GetField(an);
                // A field with the searchable flag set gives no date.
                if (an2.CurrentFlag)
                    return null;
                else
                {
                    var a2 = Values[an2.ItemId].EarliestUpdate;
                    if (a2 != null)
                    {
                        UpdateKey a = (UpdateKey)a2;
                        return a.Timestamp;
                    }
                    return null;
                }
            }
            else
            {
                // Lấy cái nhỏ nhất.
                DateTime? a = null;
                // Only fields that are not hidden are counted. Fields with no history, including
                // computed ones, are skipped.
                foreach (FieldRecord i in Table.GetFields(false/*ẩn*/))
                {
                    var a2 = Values[i.ItemId].EarliestUpdate;
                    if (a2 != null)
                    {
                        UpdateKey a3 = (UpdateKey)a2;
                        // Keeps the smallest timestamp. The second check below seeds it with the
                        // first one found.
                        if (a != null && a3.Timestamp < (DateTime)a)
                            a = a3.Timestamp;
                        if (a == null)
                            a = a3.Timestamp;
                    }
                }
                // Null when no field has any update.
                return a;
            }
        }

        /// <summary>
        /// The same as GetCreated, but it takes the latest update instead of the earliest.
        /// </summary>
        public DateTime? GetModified(Guid an/*Shapeid*/)
        {

            // Xác định giá trị.

            if (an != Guid.Empty)
            {
                FieldRecord an2 = Table.GetField(an);
                if (an2.CurrentFlag)
                    return null;
                else
                {
                    var a2 = Values[an2.ItemId].LatestUpdate;
                    if (a2 != null)
                    {
                        UpdateKey a = (UpdateKey)a2;
                        return a.Timestamp;
                    }
                    return null;
                }
            }
            else
            {
                // Lấy cái lớn nhất.
                DateTime? a = null;
                foreach (FieldRecord i in Table.GetFields(false/*ẩn*/))
                {
                    var a2 = Values[i.ItemId].LatestUpdate;
                    if (a2 != null)
                    {
                        UpdateKey a3 = (UpdateKey)a2;
                        // Keeps the largest timestamp seen so far.
                        if (a != null && a3.Timestamp > (DateTime)a)
                            a = a3.Timestamp;
                        if (a == null)
                            a = a3.Timestamp;
                    }
                }
                // Null when no field has any update.
                return a;
            }
        }

        //=======================================================================================================
        #endregion

    }
}
