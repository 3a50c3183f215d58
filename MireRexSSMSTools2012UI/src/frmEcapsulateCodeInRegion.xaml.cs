/*
 * Wraps the text selected in the editor in a titled region block. StartWindow keeps the selection
 * object and shows the dialog modally, and Ok rewrites the selection through that same object, so
 * the change lands in the document the selection came from.
 */
using System;
using System.Windows;
using MireRex.SSMSTools2012.UI.Support;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for frmEcapsulateCodeInRegion.xaml
    /// </summary>
    public partial class frmEcapsulateCodeInRegion : Window
    {
        private Microsoft.VisualStudio.Shell.Package _package;
        private EnvDTE.TextSelection _textSelection = null;

        public frmEcapsulateCodeInRegion()
        {
            InitializeComponent();
        }

        private IServiceProvider ServiceProvider { get { return _package; } }

        /// <summary>
        /// Keeps a reference to the caller's selection; nothing is read from it until Ok.
        /// </summary>
        public void StartWindow(ref EnvDTE.TextSelection TextSelection, Microsoft.VisualStudio.Shell.Package Package, System.Drawing.Icon Icon)
        {
            _textSelection = TextSelection;
            _package = Package;
            this.Icon = IconConverter.ConvertToImageSorce(Icon, ServiceProvider);

            this.ShowDialog();
        }

        /// <summary>
        /// Replaces the selection with itself inside a "/*region title*/ ... /*endregion*/" block,
        /// the form the region folding recognises, each marker on a line of its own.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string selectedText = null;

            try
            {
                // Only an empty title is refused; a title made only of spaces passes and is
                // written as given.
                if (string.IsNullOrEmpty(txtRegionTitle.Text))
                {
                    System.Windows.Forms.MessageBox.Show("Region Title must be filled.", "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                else
                {
                    selectedText = _textSelection.Text;
                    // Makes the end marker start a line of its own: a selection "SELECT 1" becomes
                    // "SELECT 1\r\n", while one already ending in "\n" is kept as it is.
                    if (!selectedText.EndsWith("\n"))
                    {
                        selectedText += "\r\n";
                    }

                    // The flag leaves the selection covering the whole inserted block afterwards.
                    _textSelection.Insert("/*region " + txtRegionTitle.Text + "*/\r\n" + selectedText + "/*endregion*/\r\n", (int)EnvDTE.vsInsertFlags.vsInsertFlagsContainNewText);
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
