/*
 * Code-behind for a WPF page with a dgTables grid that forwards user actions to the
 * frmPasteDataMVVM view model held in DataContext. Three row buttons clear the import and cancel
 * flags, ask the view model to load the row's check constraints, foreign keys or indexes, and then
 * move to the matching page. Six header check boxes commit grid edits, pass their state to a
 * select-all method, and refresh the grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for pgPasteDataTables.xaml
    /// </summary>
    public partial class pgPasteDataTables : Page
    {
		public pgPasteDataTables()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the page is built before the view
        /// model is attached as its DataContext.
        /// </summary>
        public pgPasteDataTables(object DataContext)
            : this()
        {
            this.DataContext = DataContext;
        }

        /// <summary>
        /// Casts DataContext on every access. A DataContext of another type throws
        /// InvalidCastException. A null DataContext gives null, so the member access that follows
        /// throws NullReferenceException.
        /// </summary>
        private frmPasteDataMVVM MVVMData
        {
            get { return (frmPasteDataMVVM)this.DataContext; }
            set { this.DataContext = value; }
        }

        private void OnSpecifiedCheckConstraintsClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both flags are set to false before the fetch, so they stay false if the fetch
                // throws.
                MVVMData.IsImportButtonEnabled = false;
                MVVMData.IsCancelButtonEnabled = false;
                // The clicked button's DataContext is the row item whose button was clicked,
                // whether or not that row is selected.
                MVVMData.GetReferenciedCheckConstraints(((SaveFiles.Data.CopyTables)((FrameworkElement)sender).DataContext).TableSchemaID, ((SaveFiles.Data.CopyTables)((FrameworkElement)sender).DataContext).TableID);
                // The move happens only after the fetch returns. If the fetch throws, the move is
                // skipped and the exception is rethrown.
                MVVMData.MoveToCheckContraintPage();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnSpecifiedForeignKeysClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MVVMData.IsImportButtonEnabled = false;
                MVVMData.IsCancelButtonEnabled = false;
                // The same order as the check constraint handler: the row's schema and table IDs
                // choose what is loaded, and then the page changes.
                MVVMData.GetReferenciedForeignKeys(((SaveFiles.Data.CopyTables)((FrameworkElement)sender).DataContext).TableSchemaID, ((SaveFiles.Data.CopyTables)((FrameworkElement)sender).DataContext).TableID);
                MVVMData.MoveToForeignKeysPage();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnSpecifiedIndexesClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MVVMData.IsImportButtonEnabled = false;
                MVVMData.IsCancelButtonEnabled = false;
                // The same steps again, this time for the row's indexes.
                MVVMData.GetReferenciedIndex(((SaveFiles.Data.CopyTables)((FrameworkElement)sender).DataContext).TableSchemaID, ((SaveFiles.Data.CopyTables)((FrameworkElement)sender).DataContext).TableID);
                MVVMData.MoveToIndexesPage();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnSelectAllIndexes(object sender, RoutedEventArgs e)
        {
            try
            {
                // Two CommitEdit calls are made: the first commits the current cell edit and the
                // second the row edit. Items.Refresh throws InvalidOperationException while an
                // edit is still open, so both must finish first.
                dgTables.CommitEdit();
                dgTables.CommitEdit();
                // IsChecked is a nullable bool. An indeterminate check box gives null, the cast
                // throws, and the empty catch drops the exception, so nothing changes. Any other
                // error in these select-all handlers is swallowed the same way.
                MVVMData.SelectAllIndexes((bool)((CheckBox)sender).IsChecked);
                // Refresh rebuilds the grid's view from its items, so the values just set by the
                // view model are shown.
                dgTables.Items.Refresh();
            }
            catch (Exception)
            {
            }
        }

        private void OnSelectAllForeignKeys(object sender, RoutedEventArgs e)
        {
            try
            {
                dgTables.CommitEdit();
                dgTables.CommitEdit();
                MVVMData.SelectAllForeignKeys((bool)((CheckBox)sender).IsChecked);
                dgTables.Items.Refresh();
            }
            catch (Exception)
            {
            }
        }

        private void OnSelectAllCheckConstraints(object sender, RoutedEventArgs e)
        {
            try
            {
                dgTables.CommitEdit();
                dgTables.CommitEdit();
                MVVMData.SelectAllCheckConstraints((bool)((CheckBox)sender).IsChecked);
                dgTables.Items.Refresh();
            }
            catch (Exception)
            {
            }
        }

        private void OnSelectAllInserts(object sender, RoutedEventArgs e)
        {
            try
            {
                dgTables.CommitEdit();
                dgTables.CommitEdit();
                MVVMData.SelectAllInserts((bool)((CheckBox)sender).IsChecked);
                dgTables.Items.Refresh();
            }
            catch (Exception)
            {
            }
        }

        private void OnSelectAllUpdates(object sender, RoutedEventArgs e)
        {
            try
            {
                dgTables.CommitEdit();
                dgTables.CommitEdit();
                MVVMData.SelectAllUpdates((bool)((CheckBox)sender).IsChecked);
                dgTables.Items.Refresh();
            }
            catch (Exception)
            {
            }
        }

        private void OnSelectAllDeletes(object sender, RoutedEventArgs e)
        {
            try
            {
                dgTables.CommitEdit();
                dgTables.CommitEdit();
                MVVMData.SelectAllDeletes((bool)((CheckBox)sender).IsChecked);
                dgTables.Items.Refresh();
            }
            catch (Exception)
            {
            }
        }
	}
}
