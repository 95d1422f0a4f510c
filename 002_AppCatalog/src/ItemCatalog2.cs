/*
 * Keeps an in-memory list of ExportOptions, loaded from the repository's default document, and
 * writes the whole list back after every add, remove or replace. Names must stay unique when case
 * and surrounding spaces are ignored, and that is checked before any add or replace changes the
 * list.
 */
using System.Collections.Generic;

namespace App.Catalog
{
    class ItemCatalog2
    {
        private IRepositorySession repository;

        private System.Collections.Generic.List<ExportOptions> items;


        /// <summary>
        /// The repository field is set only after reading finishes, so any Save reached while
        /// loading finds it null and writes nothing. When repository.IsDirty is false, the catalog
        /// starts empty.
        /// </summary>
        internal ItemCatalog2(IRepositorySession repository)
        {
            this.items = new List<ExportOptions>();

            if (repository.IsDirty)
            {
                try
                {
                    using (System.IO.TextReader reader = repository.OpenDefaultReader())
                    {
                        ItemListReader listReader = new ItemListReader(reader, this);
                        listReader.ReadDocument();
                        reader.Close();
                    }
                }
                catch (System.Exception ex)
                {
                    throw new System.ApplicationException(ResourceStrings.dgw(117220), ex);
                }
            }

            this.repository = repository;
        }

        public void AddItem(ExportOptions item)
        {
            this.CheckDuplicate(item);
            this.items.Add(item);
            this.Save();
        }

        public void RemoveItem(ExportOptions item)
        {
            // List.Remove drops the first equal item. When none matches, the list is unchanged but
            // is still written back.
            this.items.Remove(item);
            this.Save();
        }

        public void ReplaceItem(ExportOptions oldItem, ExportOptions newItem)
        {
            // The item being replaced is left out of the duplicate check, so renaming it from
            // "Report" to "report " passes.
            this.CheckDuplicate(newItem, oldItem);
            this.items.Remove(oldItem);
            this.items.Add(newItem);
            this.Save();
        }

        public IReadOnlyList<ExportOptions> Items
        {
            get
            {
                // Sorts the stored list in place on every read and returns that same list, so
                // reading reorders the items.
                items.Sort();
                return items;
            }
        }



        /// <summary>
        /// 名前の重複チェック。
        /// </summary>
        /// <param name="item">チェック対象</param>
        /// <param name="excluded">除外対象。追加の場合はnull</param>
        private void CheckDuplicate(ExportOptions item, ExportOptions excluded = null)
        {
            foreach (ExportOptions existing in this.items)
            {
                // Only the excluded object itself is skipped, by reference. Example: an existing "
                // Alpha" and a new "ALPHA" both become "ALPHA", so the new one is refused.
                if (!ReferenceEquals(existing, excluded) && existing.Name.Trim().ToUpper() == item.Name.Trim().ToUpper())
                {
                    throw new UnlicensedException(ResourceStrings.dgw(117011) + existing.Name + ResourceStrings.dgw(117020));
                }
            }
        }

        private void Save()
        {
            if (this.repository == null)
            {
                return;
            }

            using (System.IO.TextWriter writer = this.repository.OpenDefaultWriter())
            {
                ItemListWriter listWriter = new ItemListWriter(this);
                listWriter.WriteDocument(writer);
                writer.Close();
            }
        }
    }
}
