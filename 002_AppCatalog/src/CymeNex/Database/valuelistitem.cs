namespace CymeNex.Database
{
    /// <summary>
    /// Lưu một giá trị trong danh sách (chọn được để gán vào Value).
    /// </summary>
    internal class ValueListItem
    {

        /// <summary>
        /// Tạo mới.
        /// </summary>
        public ValueListItem(string storedValue, string displayValue, string sortFieldStoredValue)
        {
            // The stored value is fixed once built. Only DisplayValue can change later, so
            // DisplayValueOriginal keeps the text given here.
            StoredValue = storedValue;
            DisplayValue = displayValue;
            // Keeps the first display text so it is still there after DisplayValue has been
            // edited.
            DisplayValueOriginal = displayValue;
            SortFieldStoredValue = sortFieldStoredValue;
        }

        /// <summary>
        /// Giá trị lưu trữ.
        /// </summary>
        public string StoredValue { get; private set; }

        /// <summary>
        /// Giá trị hiển thị (có thể được sửa).
        /// </summary>
        public string DisplayValue { get; internal set; }

        /// <summary>
        /// Giá trị hiển thị gốc.
        /// </summary>
        public string DisplayValueOriginal { get; private set; }

        /// <summary>
        /// Giá trị của trường sắp xếp, cho biết thứ tự trong danh sách.
        /// </summary>
        public string SortFieldStoredValue { get; private set; }

    }

}
