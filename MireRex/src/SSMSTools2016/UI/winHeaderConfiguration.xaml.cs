/*
 * Dialog for editing a DefaultHeader's region name and header text. StartWindow stores the header
 * and package, fills both text boxes and blocks in ShowDialog. The OK handler validates the boxes
 * and gathers every problem into one warning. Only when there is none does it write the values
 * into the header, save it and close; Cancel closes without writing.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using MireRex.SSMSTools2016.SaveFiles;
using Microsoft.VisualStudio.Shell;

namespace MireRex.SSMSTools2016.UI
{
    /// <summary>
    /// Interaction logic for winHeaderConfiguration.xaml
    /// </summary>
    public partial class frmHeaderConfiguration : Window
    {
        #region Variables

        /// <summary>
        /// Set by StartWindow; the OK handler writes the edited values into this field and calls
        /// Save on it.
        /// </summary>
        private DefaultHeader _defaultHeader = null;
        private Package _package;

        #endregion

        #region Constructor

        public frmHeaderConfiguration()
        {
            InitializeComponent();
        }

        #endregion

        #region Interface

        // Interface
        private System.IServiceProvider ServiceProvider
        {
            // The package acts as the service provider that the icon converter receives.
            get { return _package; }
        }

        public void StartWindow(ref DefaultHeader DefaultHeader, Package Package, Icon Icon)
        {
            // initialize variables
            _defaultHeader = DefaultHeader;
            this._package = Package;
            this.Icon = MireRex.SSMSTools2016.UI.Support.IconConverter.ConvertToImageSorce(Icon, ServiceProvider);

            // The boxes are filled before ShowDialog, which blocks until the window closes.
            txtRegionName.Text = DefaultHeader.HeaderRegionName;
            txtHeaderText.Text = DefaultHeader.HeaderText;

            // start the ui window
            this.ShowDialog();
        }

        #endregion

        #region Events

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = null;

            try
            {
                sb = new StringBuilder();

                if (string.IsNullOrEmpty(txtRegionName.Text))
                {
                    sb.Append("Header Region Name must be filled." + "\r\n");
                }
                else
                {
                    if (txtRegionName.Text.Length == 0)
                    {
                        sb.Append("Header Region Name must be filled." + "\r\n");
                    }
                }

                if (string.IsNullOrEmpty(txtHeaderText.Text))
                {
                    sb.Append("Header Text must be filled." + "\r\n");
                }
                else
                {
                    if (txtHeaderText.Text.Length < 4)
                    {
                        sb.Append("Header Text must be filled." + "\r\n");
                    }
                    else
                    {
                        // Start and end are checked separately, so a text that fails both adds two
                        // lines to the warning.
                        if (txtHeaderText.Text.Substring(0, 2) != "/*")
                        {
                            sb.Append("Header Text must start with \"/*\"." + "\r\n");
                        }

                        if (txtHeaderText.Text.Substring(txtHeaderText.Text.Length - 2, 2) != "*/")
                        {
                            sb.Append("Header Text must end with \"*/\"." + "\r\n");
                        }
                    }
                }
                
                // Any collected message means a check failed, so the window stays open and nothing
                // is saved.
                if (sb.ToString().Length > 0)
                {
                    System.Windows.Forms.MessageBox.Show(sb.ToString(), @"Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
                else
                {
                    _defaultHeader.HeaderRegionName = txtRegionName.Text;
                    _defaultHeader.HeaderText = txtHeaderText.Text;

                    _defaultHeader.Save();
                    Close();
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including any thrown by Save, are shown as an error and the window
                // stays open.
                System.Windows.Forms.MessageBox.Show(ex.Message, @"Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                if (sb != null) GC.ReRegisterForFinalize(sb);
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing here leaves the header unchanged.
            Close();
        }

    #endregion

    }
}
