/*
 * Edits the four CRUD procedure names on a CRUDConfiguration instance that the caller shares.
 * StartWindow stores the instance and the package, fills the text boxes from the instance, then
 * blocks in ShowDialog. Ok checks all four names and reports every blank one in a single warning.
 * Only when all four are filled does it write them back to the same instance, save it and close.
 * Cancel closes without touching the instance, and an exception on Ok is shown while the window
 * stays open.
 */
using System;
using System.Text;
using System.Windows;
using MireRex.SSMSTools2012.UI.Support;
using MireRex.SSMSTools2012.SaveFiles;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for frmCRUDConfiguration.xaml: the names given to the generated CRUD
    /// procedures.
    /// </summary>
    public partial class frmCRUDConfiguration : Window
    {
        private Microsoft.VisualStudio.Shell.Package _package;
        /// <summary>
        /// Null until StartWindow runs, and the Ok handler writes through it, so the dialog must be
        /// opened with StartWindow.
        /// </summary>
        private CRUDConfiguration _crudConfiguration = null;

        public frmCRUDConfiguration()
        {
            InitializeComponent();
        }

        private IServiceProvider ServiceProvider { get { return _package; } }

        /// <summary>
        /// Shows the dialog modally. Ok changes the given instance itself, so the CRUD generation,
        /// which holds the same instance, uses the new names.
        /// </summary>
        public void StartWindow(ref CRUDConfiguration CRUDConfiguration, Microsoft.VisualStudio.Shell.Package Package, System.Drawing.Icon Icon)
        {
            _crudConfiguration = CRUDConfiguration;
            // This is set before the icon line because ServiceProvider, used by the icon
            // conversion, reads _package.
            _package = Package;
            this.Icon = IconConverter.ConvertToImageSorce(Icon, ServiceProvider);

            txtCreateName.Text = CRUDConfiguration.CreateName;
            txtReadName.Text = CRUDConfiguration.ReadName;
            txtUpdateName.Text = CRUDConfiguration.UpdateName;
            txtDeleteName.Text = CRUDConfiguration.DeleteName;

            this.ShowDialog();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Every check runs before anything is shown, so blank Create and Delete names give one
            // warning with two lines.
            StringBuilder sbErrors = new StringBuilder();

            try
            {
                if (string.IsNullOrWhiteSpace(txtCreateName.Text))
                {
                    sbErrors.Append("Create name must be filled.\r\n");
                }

                if (string.IsNullOrWhiteSpace(txtReadName.Text))
                {
                    sbErrors.Append("Read name must be filled.\r\n");
                }

                if (string.IsNullOrWhiteSpace(txtUpdateName.Text))
                {
                    sbErrors.Append("Update name must be filled.\r\n");
                }

                if (string.IsNullOrWhiteSpace(txtDeleteName.Text))
                {
                    sbErrors.Append("Delete name must be filled.\r\n");
                }

                // On any blank name the instance is left unchanged and the window stays open for
                // correction.
                if (sbErrors.Length > 0)
                {
                    System.Windows.Forms.MessageBox.Show(sbErrors.ToString(), "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                else
                {
                    // The names are assigned before Save, so if Save throws, the shared instance
                    // already holds the new names.
                    _crudConfiguration.CreateName = txtCreateName.Text;
                    _crudConfiguration.ReadName = txtReadName.Text;
                    _crudConfiguration.UpdateName = txtUpdateName.Text;
                    _crudConfiguration.DeleteName = txtDeleteName.Text;
                    _crudConfiguration.Save();
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
