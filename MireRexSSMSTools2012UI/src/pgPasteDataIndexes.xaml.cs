using System.Collections;
using System.Collections.Generic;
using MireRex.SSMSTools2012.SaveFiles.Data;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for pgPasteDataIndexes.xaml;
    /// the indexes of one table (see pgPasteDataDetail).
    /// </summary>
    public partial class pgPasteDataIndexes : pgPasteDataDetail
    {
        /// <summary>
        /// The argument must be the frmPasteDataMVVM shared with the window and the tables page.
        /// </summary>
        public pgPasteDataIndexes(object DataContext)
        {
            this.InitializeComponent();
            this.DataContext = DataContext;
        }

        protected override IEnumerable CurrentList
        {
            get { return MVVMData.CurrentIndexesList; }
            set { MVVMData.CurrentIndexesList = (List<CopyIndexes>)value; }
        }

        protected override void SelectAllCurrent(bool IsSelected)
        {
            MVVMData.SelectAllCurrentIndexes(IsSelected);
        }
    }
}
