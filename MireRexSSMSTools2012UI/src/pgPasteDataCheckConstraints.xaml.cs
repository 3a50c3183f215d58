using System.Collections;
using System.Collections.Generic;
using MireRex.SSMSTools2012.SaveFiles.Data;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for pgPasteDataCheckConstraints.xaml;
    /// the check constraints of one table (see pgPasteDataDetail).
    /// </summary>
    public partial class pgPasteDataCheckConstraints : pgPasteDataDetail
    {
        /// <summary>
        /// The argument must be the frmPasteDataMVVM shared with the window and the tables page.
        /// </summary>
        public pgPasteDataCheckConstraints(object DataContext)
        {
            this.InitializeComponent();
            this.DataContext = DataContext;
        }

        protected override IEnumerable CurrentList
        {
            get { return MVVMData.CurrentCheckConstraintsList; }
            set { MVVMData.CurrentCheckConstraintsList = (List<CopyCheckConstraints>)value; }
        }

        protected override void SelectAllCurrent(bool IsSelected)
        {
            MVVMData.SelectAllCurrentCheckConstraints(IsSelected);
        }
    }
}
