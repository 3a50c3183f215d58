/*
 * A modal WPF dialog for editing a DefaultHeader's region name and header text. StartWindow keeps
 * the caller's DefaultHeader and package, fills both text boxes and blocks in ShowDialog. OK
 * checks the input and, only when every check passes, copies the text into that same
 * DefaultHeader, calls its Save and closes. Cancel closes without touching it.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.VisualStudio.Shell;
using System.Xml.XPath;
using System.Data.SqlClient;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio;
using MireRex.SSMSTools2012.UI.Support;
using MireRex.SSMSTools2012.DataAccess;
using System.Windows.Interop;
using MireRex.SSMSTools2012.SaveFiles;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for frmHeaderConfiguration.xaml
    /// </summary>
    public partial class frmHeaderConfiguration : Window
    {
        private Microsoft.VisualStudio.Shell.Package _package;
        /// <summary>
        /// Set by StartWindow and written back by btnOk_Click, so edits land on the caller's
        /// object.
        /// </summary>
        private DefaultHeader _defaultHeader = null;

        public frmHeaderConfiguration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gives the icon conversion the package as its service provider.
        /// </summary>
        private IServiceProvider ServiceProvider { get { return _package; } }

        /// <summary>
        /// Fields are stored before ShowDialog so the button handlers can use them while the dialog
        /// runs.
        /// </summary>
        public void StartWindow(ref DefaultHeader DefaultHeader, Microsoft.VisualStudio.Shell.Package Package, System.Drawing.Icon Icon)
        {
            _defaultHeader = DefaultHeader;
            _package = Package;
            this.Icon = IconConverter.ConvertToImageSorce(Icon, ServiceProvider);

            txtRegionName.Text = DefaultHeader.HeaderRegionName;
            txtHeaderText.Text = DefaultHeader.HeaderText;

            this.ShowDialog();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sbErrors = null;

            try
            {
                sbErrors = new StringBuilder();

                if (string.IsNullOrEmpty(txtRegionName.Text))
                {
                    sbErrors.Append("Header Region Name must be filled.\r\n");
                }
                else
                    if (txtRegionName.Text.Length == 0)
                    {
                        sbErrors.Append("Header Region Name must be filled.\r\n");
                    }

                // Messages are collected, so the user sees every failed rule at once.
                if (string.IsNullOrEmpty(txtHeaderText.Text))
                {
                    sbErrors.Append("Header Text must be filled.\r\n");
                }
                else
                    if (txtHeaderText.Text.Length < 4)
                    {
                        sbErrors.Append("Header Text must be filled.\r\n");
                    }
                    else
                    {
                        if (txtHeaderText.Text.Substring(0, 2) != "/*")
                        {
                            sbErrors.Append("Header Text must start with \"/*\".\r\n");
                        }

                        if (txtHeaderText.Text.Substring(txtHeaderText.Text.Length - 2, 2) != "*/")
                        {
                            sbErrors.Append("Header Text must end with \"*/\".\r\n");
                        }
                    }

                // Any message keeps the dialog open and leaves _defaultHeader unchanged.
                if (sbErrors.ToString().Length > 0)
                {
                    System.Windows.Forms.MessageBox.Show(sbErrors.ToString(), "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                else
                {
                    // If Save throws, the catch shows the error and the dialog stays open, but
                    // these two properties already hold the new text.
                    _defaultHeader.HeaderRegionName = txtRegionName.Text;
                    _defaultHeader.HeaderText = txtHeaderText.Text;
                    _defaultHeader.Save();
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally 
            {
                if (sbErrors != null)
                    GC.ReRegisterForFinalize(sbErrors);
            }
        }

        /// <summary>
        /// Closes without copying anything back, so _defaultHeader keeps the values it had.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
