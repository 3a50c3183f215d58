using System;
using System.IO;
using System.Windows;
using MireRex.SSMSTools2012.UI.Support;
using MireRex.SSMSTools2012.SaveFiles;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for frmExportImportConfigurations.xaml: all the configurations in one
    /// JSON file, each part written as its class saves itself.
    /// </summary>
    public partial class frmExportImportConfigurations : Window
    {
        private const string _fileFilter = "Configuration Files (*.json)|*.json";

        private Microsoft.VisualStudio.Shell.Package _package;
        private DefaultHeader _defaultHeader = null;
        private WindowConditions _windowConditions = null;
        private CRUDConfiguration _crudConfiguration = null;
        private HighlightConfiguration _highlightConfiguration = null;

        public frmExportImportConfigurations()
        {
            InitializeComponent();
        }

        private IServiceProvider ServiceProvider { get { return _package; } }

        /// <summary>
        /// Shows the dialog modally. Import fills the given instances themselves, so every part of
        /// the program that holds them uses the imported values.
        /// </summary>
        public void StartWindow(Microsoft.VisualStudio.Shell.Package Package, System.Drawing.Icon Icon, ref DefaultHeader DefaultHeader, ref WindowConditions WindowConditions, ref CRUDConfiguration CRUDConfiguration, ref HighlightConfiguration HighlightConfiguration)
        {
            _package = Package;
            _defaultHeader = DefaultHeader;
            _windowConditions = WindowConditions;
            _crudConfiguration = CRUDConfiguration;
            _highlightConfiguration = HighlightConfiguration;
            this.Icon = IconConverter.ConvertToImageSorce(Icon, ServiceProvider);

            this.ShowDialog();
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog _saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            JObject _file = null;

            try
            {
                _saveFileDialog.Filter = _fileFilter;
                _saveFileDialog.Title = "Export Configurations";
                _saveFileDialog.InitialDirectory = Constants.DesktopPath;

                if (_saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _file = new JObject();
                    _file.Add("DefaultHeader", JObject.FromObject(_defaultHeader));
                    _file.Add("WindowConditions", JObject.FromObject(_windowConditions));
                    _file.Add("CRUDConfiguration", JObject.FromObject(_crudConfiguration));
                    _file.Add("HighlightConfiguration", JObject.FromObject(_highlightConfiguration));
                    File.WriteAllText(_saveFileDialog.FileName, _file.ToString(Formatting.Indented));

                    System.Windows.Forms.MessageBox.Show("Configurations exported.", "Export", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                _saveFileDialog.Dispose();
            }
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog _openFileDialog = new System.Windows.Forms.OpenFileDialog();
            JObject _file = null;
            JsonSerializer _serializer = null;

            try
            {
                _openFileDialog.Filter = _fileFilter;
                _openFileDialog.Title = "Import Configurations";
                _openFileDialog.InitialDirectory = Constants.DesktopPath;

                if (_openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _file = JObject.Parse(File.ReadAllText(_openFileDialog.FileName));

                    if (_file["DefaultHeader"] == null || _file["WindowConditions"] == null || _file["CRUDConfiguration"] == null || _file["HighlightConfiguration"] == null)
                    {
                        System.Windows.Forms.MessageBox.Show("The file does not hold the four configurations.", "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        // Replace, as the settings files are read: the imported rule list takes
                        // the place of the current one instead of being appended to it.
                        _serializer = JsonSerializer.Create(new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
                        _serializer.Populate(_file["DefaultHeader"].CreateReader(), _defaultHeader);
                        _serializer.Populate(_file["WindowConditions"].CreateReader(), _windowConditions);
                        _serializer.Populate(_file["CRUDConfiguration"].CreateReader(), _crudConfiguration);
                        _serializer.Populate(_file["HighlightConfiguration"].CreateReader(), _highlightConfiguration);

                        _defaultHeader.Save();
                        _windowConditions.Save();
                        _crudConfiguration.Save();
                        // Raises OnConfigurationUpdated, so the marker buttons take the imported
                        // colours' icons.
                        _highlightConfiguration.Save();

                        System.Windows.Forms.MessageBox.Show("Configurations imported.", "Import", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                _openFileDialog.Dispose();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
