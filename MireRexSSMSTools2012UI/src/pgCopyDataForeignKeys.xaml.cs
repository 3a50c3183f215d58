/*
 * Plugs the view model's foreign-key list of the chosen table, and its select-all, into the shared
 * details page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MireRex.SSMSTools2012.SaveFiles.Data;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for pgCopyDataForeignKeys.xaml
    /// </summary>
    public partial class pgCopyDataForeignKeys : pgCopyDataDetails
    {
        public pgCopyDataForeignKeys(object DataContext, pgCopyDataTables TablesPage)
            : base(DataContext, TablesPage)
        {
            this.InitializeComponent();
        }

        protected override IList CurrentList
        {
            get { return MVVMData.CurrentForeignKeysList; }
            // The grid's source is the list this getter gave, so it casts back to
            // List<CopyForeignKeys>.
            set { MVVMData.CurrentForeignKeysList = (List<CopyForeignKeys>)value; }
        }

        protected override void SelectAllCurrent(Boolean IsSelected)
        {
            MVVMData.SelectAllCurrentForeignKeys(IsSelected);
        }
    }
}
