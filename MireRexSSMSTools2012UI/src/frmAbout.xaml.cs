using System;
using System.Windows;
using MireRex.SSMSTools2012.UI.Support;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for frmAbout.xaml: the product name, its version and the trade mark.
    /// </summary>
    public partial class frmAbout : Window
    {
        private Microsoft.VisualStudio.Shell.Package _package;

        public frmAbout()
        {
            InitializeComponent();
        }

        private IServiceProvider ServiceProvider { get { return _package; } }

        /// <summary>
        /// Shows the dialog modally. The version shown is that of the package's assembly, the
        /// add-in that opened the window.
        /// </summary>
        public void StartWindow(Microsoft.VisualStudio.Shell.Package Package, System.Drawing.Icon Icon)
        {
            _package = Package;
            this.Icon = IconConverter.ConvertToImageSorce(Icon, ServiceProvider);

            lblVersion.Content = "Version " + Package.GetType().Assembly.GetName().Version.ToString();

            this.ShowDialog();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
