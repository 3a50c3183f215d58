using System;
using System.Windows;
using System.Windows.Controls;
using MireRex.SSMSTools2012.UI.Data;
using MireRex.SSMSTools2012.UI.Support;
using MireRex.SSMSTools2012.SaveFiles;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for frmCRUDCreation.xaml
    /// </summary>
    public partial class frmCRUDCreation : Window
    {
        public delegate void FileGeneratedEvent(string[] FileList);

        /// <summary>
        /// Raised with the paths of the generated files once the dialog has closed.
        /// </summary>
        public event FileGeneratedEvent FileGenerated;

        private Microsoft.VisualStudio.Shell.Package _package;
        private string[] _fileList = null;

        /// <summary>
        /// Reads the table's columns and the database's schemas and types at once, so a connection
        /// failure or an unknown table surfaces to the caller before the window opens.
        /// </summary>
        public frmCRUDCreation(ref CRUDConfiguration CRUDConfiguration, ref DefaultHeader DefaultHeader, string ConnectionString, string SchemaName, string TableName, string CRUDColumnsScript, string SchemasScript, string TypesScript)
        {
            frmCRUDCreationMVVM mvvmData = null;

            InitializeComponent();
            // The object types are there before the binding selects Read's.
            cboReadObjectType.ItemsSource = Enum.GetValues(typeof(CRUDObjectType));

            mvvmData = new frmCRUDCreationMVVM(CRUDConfiguration, DefaultHeader, ConnectionString, SchemaName, TableName, CRUDColumnsScript, SchemasScript, TypesScript);
            mvvmData.LoadLists();
            this.DataContext = mvvmData;

            this.Title = String.Format("CRUD Creation: [{0}].[{1}]", SchemaName, TableName);
            chkCreate.Content = "Create: " + mvvmData.GetProcedureName(CRUDType.Create);
            chkRead.Content = "Read: " + mvvmData.GetProcedureName(CRUDType.Read);
            chkUpdate.Content = "Update: " + mvvmData.GetProcedureName(CRUDType.Update);
            chkDelete.Content = "Delete: " + mvvmData.GetProcedureName(CRUDType.Delete);
        }

        private frmCRUDCreationMVVM MVVMData
        {
            get { return (frmCRUDCreationMVVM)DataContext; }
        }

        private IServiceProvider ServiceProvider { get { return _package; } }

        public void StartWindow(Microsoft.VisualStudio.Shell.Package Package, System.Drawing.Icon Icon)
        {
            _package = Package;
            this.Icon = IconConverter.ConvertToImageSorce(Icon, ServiceProvider);

            this.ShowDialog();

            if (_fileList != null && FileGenerated != null)
            {
                FileGenerated(_fileList);
            }
        }

        private void btnGenerate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(MVVMData.CreateSelected || MVVMData.ReadSelected || MVVMData.UpdateSelected || MVVMData.DeleteSelected))
                {
                    System.Windows.Forms.MessageBox.Show("Choose at least one of Create, Read, Update and Delete.", "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                else
                {
                    _fileList = MVVMData.GenerateFiles();
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Each list holds clones of its own, so the row stands in one list only.
        /// </summary>
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            CRUDColumns row = (CRUDColumns)((FrameworkElement)sender).DataContext;

            MVVMData.CreateList.Remove(row);
            MVVMData.ReadList.Remove(row);
            MVVMData.UpdateList.Remove(row);
            MVVMData.DeleteList.Remove(row);
        }

        /// <summary>
        /// The rows do not tell of their changes, so Read's Remove buttons are read again.
        /// </summary>
        private void cboReadObjectType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lstRead.Items.Refresh();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
