using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// What the index, foreign-key and check-constraint pages share: each names its grid dgItems
    /// and gives its own Current… list of the view model and the select-all over it.
    /// </summary>
    public abstract class pgCopyDataDetails : Page
    {
        #region Private Variables

        private pgCopyDataTables _tablesPage = null;

        #endregion

        #region Constructor

        protected pgCopyDataDetails(object DataContext, pgCopyDataTables TablesPage)
        {
            this.DataContext = DataContext;
            this._tablesPage = TablesPage;
            this.Loaded += this.OnLoad;
        }

        #endregion

        #region Properties

        public frmCopyData Owner { get; set; }

        protected frmCopyDataMVVM MVVMData
        {
            get { return (frmCopyDataMVVM)this.DataContext; }
        }

        /// <summary>
        /// The rows of the table chosen on the tables page; the setter hands their ticks back.
        /// </summary>
        protected abstract IList CurrentList { get; set; }

        private DataGrid ItemsGrid
        {
            get { return (DataGrid)this.FindName("dgItems"); }
        }

        #endregion

        #region Methods

        protected abstract void SelectAllCurrent(Boolean IsSelected);

        #endregion

        #region Events

        /// <summary>
        /// Runs each time the page is put in the frame, after the tables page has chosen the table.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            ItemsGrid.ItemsSource = CurrentList;
        }

        protected void OnSelectAll(object sender, RoutedEventArgs e)
        {
            ItemsGrid.CommitEdit();
            ItemsGrid.CommitEdit();
            SelectAllCurrent((bool)((CheckBox)sender).IsChecked);
            ItemsGrid.Items.Refresh();
        }

        protected void OnOkClick(object sender, RoutedEventArgs e)
        {
            ItemsGrid.CommitEdit();
            ItemsGrid.CommitEdit();
            CurrentList = (IList)ItemsGrid.ItemsSource;
            Owner.FormFrame.Content = _tablesPage;
        }

        #endregion
    }
}
