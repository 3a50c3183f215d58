/*
 * Gives the shared details page the view model's check-constraint list and select-all for the
 * table chosen on the tables page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MireRex.SSMSTools2012.SaveFiles.Data;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for pgCopyDataCheckConstraints.xaml
    /// </summary>
    public partial class pgCopyDataCheckConstraints : pgCopyDataDetails
    {
        public pgCopyDataCheckConstraints(object DataContext, pgCopyDataTables TablesPage)
            : base(DataContext, TablesPage)
        {
            this.InitializeComponent();
        }

        protected override IList CurrentList
        {
            get { return MVVMData.CurrentCheckConstraintsList; }
            // The cast holds because OnLoad bound the grid to the list this getter returned.
            set { MVVMData.CurrentCheckConstraintsList = (List<CopyCheckConstraints>)value; }
        }

        /// <summary>
        /// Ticks or clears every check constraint of the current table.
        /// </summary>
        protected override void SelectAllCurrent(Boolean IsSelected)
        {
            MVVMData.SelectAllCurrentCheckConstraints(IsSelected);
        }
    }
}
