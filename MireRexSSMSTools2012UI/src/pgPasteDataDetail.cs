using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// What the indexes, foreign keys and check constraints pages of the paste wizard share: each
    /// lists in its DataGrid "dgItems" the items of the table whose "..." was clicked on the tables
    /// page, lets the user tick the ones to create and returns to the tables page.
    /// </summary>
    public abstract class pgPasteDataDetail : Page
    {
        #region Properties

        /// <summary>
        /// The page's Current*List of the MVVM: read each time the page is shown, written back on Ok.
        /// </summary>
        protected abstract IEnumerable CurrentList { get; set; }

        protected frmPasteDataMVVM MVVMData
        {
            get { return (frmPasteDataMVVM)this.DataContext; }
        }

        private DataGrid ItemsGrid
        {
            get { return (DataGrid)this.FindName("dgItems"); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The page's SelectAllCurrent* of the MVVM.
        /// </summary>
        protected abstract void SelectAllCurrent(bool IsSelected);

        /// <summary>
        /// Runs each time the page is shown, after the tables page has chosen the table.
        /// </summary>
        protected void OnLoad(object sender, RoutedEventArgs e)
        {
            try
            {
                ItemsGrid.ItemsSource = CurrentList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        protected void OnSelectAll(object sender, RoutedEventArgs e)
        {
            try
            {
                ItemsGrid.CommitEdit();
                ItemsGrid.CommitEdit();
                SelectAllCurrent((bool)((CheckBox)sender).IsChecked);
                ItemsGrid.Items.Refresh();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Hands the choices back, turns on the buttons the tables page turned off and returns to it.
        /// </summary>
        protected void OnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                ItemsGrid.CommitEdit();
                ItemsGrid.CommitEdit();
                CurrentList = ItemsGrid.ItemsSource;
                MVVMData.IsImportButtonEnabled = true;
                MVVMData.IsCancelButtonEnabled = true;
                MVVMData.MoveToTablesPage();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion Methods
    }
}
