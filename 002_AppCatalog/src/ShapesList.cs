using System;
using System.Collections.Generic;

namespace App.Catalog
{
    /// <summary>
    /// Puts an empty entry before the real items, for example so a selector can offer "none".
    /// </summary>
    internal static class ListWithEmptyItem
    {

        /// <summary>
        /// Trả về danh sách tập trường kết hợp rỗng.
        /// </summary>
        public static IReadOnlyList<IdentifiedName> WithEmptyFirst(IReadOnlyList<IdentifiedName> ss)
        {
            // Copies the list, so the caller's list is left unchanged.
            List<IdentifiedName> ss_ = new List<IdentifiedName>(ss);
            // Guid.Empty with an empty name stands for "no selection". Real field sets never use
            // Guid.Empty, because their constructor rejects it.
            ss_.Insert(0, new IdentifiedName(Guid.Empty, ""));
            return ss_;
        }

    }

    /// <summary>
    /// Thông tin cần thiết khi thể hiện danh sách các tập trường mà không cần mở từng cái một.
    /// </summary>
    internal class IdentifiedName : IComparable<IdentifiedName>
    {

        public IdentifiedName(Guid shapeId, string shapeName)
        {
            Id = shapeId;
            Name = shapeName;
        }

        public Guid Id
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Để tìm kiếm.
        /// </summary>
        public static bool ContainsId(IEnumerable<IdentifiedName> shapes, Guid shape)
        {
            // This is a linear scan and does not depend on the sort order.
            foreach (IdentifiedName info in shapes)
                if (info.Id == shape)
                    return true;
            return false;
        }

        /// <summary>
        /// Sắp xếp cho tìm kiếm nhị phân.
        /// </summary>
        public int CompareTo(IdentifiedName other)
        {
            // Name first, then id. Equal names still compare as different, which keeps binary
            // search exact.
            int n = Name.CompareTo(other.Name);
            if (n == 0)
                return Id.CompareTo(other.Id);
            else return n;
        }
    }

}
