using System.Collections;
using System.Collections.Generic;
using MireRex.SSMSTools2012.SaveFiles.Data;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for pgPasteDataForeignKeys.xaml;
    /// the foreign keys of one table (see pgPasteDataDetail).
    /// </summary>
    public partial class pgPasteDataForeignKeys : pgPasteDataDetail
    {
        /// <summary>
        /// The argument must be the frmPasteDataMVVM shared with the window and the tables page.
        /// </summary>
        public pgPasteDataForeignKeys(object DataContext)
        {
            this.InitializeComponent();
            this.DataContext = DataContext;
        }

        protected override IEnumerable CurrentList
        {
            get { return MVVMData.CurrentForeignKeysList; }
            set { MVVMData.CurrentForeignKeysList = (List<CopyForeignKeys>)value; }
        }

        protected override void SelectAllCurrent(bool IsSelected)
        {
            MVVMData.SelectAllCurrentForeignKeys(IsSelected);
        }
    }
}
