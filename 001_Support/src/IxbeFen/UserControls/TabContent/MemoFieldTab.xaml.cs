/*
 * Shows, in a tab, the latest display value of one memo field for the row selected in a parent
 * grid. Only ParentSelectionChanged does any work; the other controller methods are empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CymeNex.Database;
using Support;

namespace IxbeFen.UserControls.TabContent
{
    /// <summary>
    /// Interaction logic for MemoFieldTab.xaml
    /// </summary>
    public partial class MemoFieldTab : UserControl, IViewGroupController
    {
        #region Local Vars

        private Table _table;

        private Field _memoField;

        #endregion

        public MemoFieldTab(Table table, Field memoField)
        {
            // This call is required by the designer.
            InitializeComponent();

            _table = table;
            _memoField = memoField;
        }

        #region Interface Implementation

        public void EnableSave(Action saveFunction)
        {
        }

        public void Load()
        {
            // noop
        }

        /// <summary>
        /// Guid.Empty means no parent row is selected, so the label is blanked. Otherwise the row
        /// is fetched from the table given to the constructor, and the memo field's value is looked
        /// up by the field's id.
        /// </summary>
        public void ParentSelectionChanged(Guid viewGroupFieldId, string viewGroupSelectedValue, Guid selectedParentRowId)
        {
            try
            {
                if (selectedParentRowId == Guid.Empty)
                {
                    this.lbl.Content = "";
                }
                else
                {
                    this.lbl.Content = _table.GetTableRow(selectedParentRowId).Values[_memoField.Id].DisplayValueLatest;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup is logged, and its message is shown in the label
                // in place of the value.
                LogWriter.Current.LogException(ex);
                this.lbl.Content = ex.Message;
            }
        }

        public void GridFormatChanged()
        {
            // do nothing
        }

        #endregion
    }
}
