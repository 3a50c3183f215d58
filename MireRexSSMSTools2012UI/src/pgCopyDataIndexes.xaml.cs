/*
 * Plugs the view model's index list of the chosen table, and its select-all, into the shared
 * details page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MireRex.SSMSTools2012.SaveFiles.Data;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for pgCopyDataIndexes.xaml
    /// </summary>
    public partial class pgCopyDataIndexes : pgCopyDataDetails
    {
        public pgCopyDataIndexes(object DataContext, pgCopyDataTables TablesPage)
            : base(DataContext, TablesPage)
        {
            this.InitializeComponent();
        }

        protected override IList CurrentList
        {
            get { return MVVMData.CurrentIndexesList; }
            // The grid's source is the list this getter gave, so it casts back to
            // List<CopyIndexes>.
            set { MVVMData.CurrentIndexesList = (List<CopyIndexes>)value; }
        }

        protected override void SelectAllCurrent(Boolean IsSelected)
        {
            MVVMData.SelectAllCurrentIndexes(IsSelected);
        }
    }
}
