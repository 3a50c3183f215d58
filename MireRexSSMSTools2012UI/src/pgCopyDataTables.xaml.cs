using System;
using System.Windows;
using System.Windows.Controls;
using MireRex.SSMSTools2012.SaveFiles.Data;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for pgCopyDataTables.xaml
    /// </summary>
    public partial class pgCopyDataTables : Page
    {
        #region Constructor

        /// <summary>
        /// The argument must be the window's frmCopyDataMVVM; the compression level shown starts
        /// from the view model's own.
        /// </summary>
        public pgCopyDataTables(object DataContext)
        {
            this.InitializeComponent();
            this.DataContext = DataContext;

            this.txtFileLocation.Text = MVVMData.FinalFileLocation;
            this.sldCompressLevel.Value = MVVMData.CompressLevel;
        }

        #endregion

        #region Properties

        public frmCopyData Owner { get; set; }
        public pgCopyDataIndexes IndexesPage { get; set; }
        public pgCopyDataForeignKeys ForeignKeysPage { get; set; }
        public pgCopyDataCheckConstraints CheckConstraintsPage { get; set; }
        public pgCopyDataStatus StatusPage { get; set; }

        private frmCopyDataMVVM MVVMData
        {
            get { return (frmCopyDataMVVM)this.DataContext; }
        }

        #endregion

        #region Events

        private void OnSpecifiedIndexesClick(object sender, RoutedEventArgs e)
        {
            ShowDetailsPage(sender, IndexesPage, (TableSchema, TableName) => MVVMData.GetReferenciedIndex(TableSchema, TableName));
        }

        private void OnSpecifiedForeignKeysClick(object sender, RoutedEventArgs e)
        {
            ShowDetailsPage(sender, ForeignKeysPage, (TableSchema, TableName) => MVVMData.GetReferenciedForeignKeys(TableSchema, TableName));
        }

        private void OnSpecifiedCheckConstraintsClick(object sender, RoutedEventArgs e)
        {
            ShowDetailsPage(sender, CheckConstraintsPage, (TableSchema, TableName) => MVVMData.GetReferenciedCheckConstraints(TableSchema, TableName));
        }

        /// <summary>
        /// Click, not Checked: rows built again from a ticked item must not select the parents
        /// again. SetParentTables replaces TablesList, so the grid is given the new list.
        /// </summary>
        private void OnIncludeParentTablesClick(object sender, RoutedEventArgs e)
        {
            CopyTables table = (CopyTables)((FrameworkElement)sender).DataContext;

            if (table.IncludeParentTables == true)
            {
                dgTables.CommitEdit();
                dgTables.CommitEdit();
                MVVMData.SetParentTables(table.TableSchema, table.TableName);
                dgTables.ItemsSource = MVVMData.TablesList;
            }
        }

        private void OnSelectAllTables(object sender, RoutedEventArgs e)
        {
            SelectAll(sender, MVVMData.SelectAllTables);
        }

        private void OnSelectAllIndexes(object sender, RoutedEventArgs e)
        {
            SelectAll(sender, MVVMData.SelectAllIndexes);
        }

        private void OnSelectAllForeignKeys(object sender, RoutedEventArgs e)
        {
            SelectAll(sender, MVVMData.SelectAllForeignKeys);
        }

        private void OnSelectAllCheckConstraints(object sender, RoutedEventArgs e)
        {
            SelectAll(sender, MVVMData.SelectAllCheckConstraints);
        }

        private void OnFileLocationClick(object sender, RoutedEventArgs e)
        {
            if (MVVMData.SaveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                MVVMData.FinalFileLocation = MVVMData.SaveFileDialog.FileName;
                // The setter gives the extension that the encryption choice asks for.
                MVVMData.UseEncryption = (bool)chkEncryption.IsChecked;
                txtFileLocation.Text = MVVMData.FinalFileLocation;
            }
        }

        private void OnCompressLevelChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            MVVMData.CompressLevel = e.NewValue;
        }

        private void OnEncryptionClick(object sender, RoutedEventArgs e)
        {
            MVVMData.UseEncryption = (bool)chkEncryption.IsChecked;
            txtFileLocation.Text = MVVMData.FinalFileLocation;
        }

        private void OnEncryptionPasswordChanged(object sender, RoutedEventArgs e)
        {
            MVVMData.EncryptionPassword = psbEncryptionPassword.Password;
        }

        /// <summary>
        /// The status page is shown first: its bars are the ones GenerateCopyFile moves. A failed
        /// generation (a validation message among them) is shown and the tables page comes back.
        /// </summary>
        private void OnGenerateClick(object sender, RoutedEventArgs e)
        {
            try
            {
                dgTables.CommitEdit();
                dgTables.CommitEdit();
                Owner.FormFrame.Content = StatusPage;

                MVVMData.GenerateCopyFile();

                MessageBox.Show(Owner, String.Format("The Copy File was created:\r\n{0}", MVVMData.FinalFileLocation), "Copy Data", MessageBoxButton.OK, MessageBoxImage.Information);
                Owner.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Owner, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Owner.FormFrame.Content = this;
                dgTables.Items.Refresh();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The row's button names the table; the view model marks its rows as the current ones
        /// before the page that shows them is put in the frame.
        /// </summary>
        private void ShowDetailsPage(object sender, Page DetailsPage, Action<String, String> GetReferencied)
        {
            CopyTables table = (CopyTables)((FrameworkElement)sender).DataContext;

            GetReferencied(table.TableSchema, table.TableName);
            Owner.FormFrame.Content = DetailsPage;
        }

        /// <summary>
        /// A header check box: pending cell edits are committed, the view model ticks its rows and
        /// the grid, which has no change notification, is redrawn.
        /// </summary>
        private void SelectAll(object sender, Action<Boolean> SelectAllMethod)
        {
            dgTables.CommitEdit();
            dgTables.CommitEdit();
            SelectAllMethod((bool)((CheckBox)sender).IsChecked);
            dgTables.Items.Refresh();
        }

        #endregion
    }
}
