/*
 * Copies four settings objects to and from one JSON file. Export serialises each object under its
 * own key in a single JObject and writes it indented; Import parses the file, fills the held
 * instances from the matching keys, then saves each so its own settings file follows. StartWindow
 * must run first, since it supplies the instances both buttons use, and both buttons run their
 * file dialogs and report success or errors in message boxes.
 */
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
        /// <summary>
        /// Dialog filter in the "description|pattern" form of the WinForms file dialogs, shared by
        /// export and import so both offer only .json files.
        /// </summary>
        private const string _fileFilter = "Configuration Files (*.json)|*.json";

        private Microsoft.VisualStudio.Shell.Package _package;
        /// <summary>
        /// These four fields hold the caller's instances, not copies; Import writes into them.
        /// </summary>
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
            // A WinForms dialog opened from a WPF window; it is disposed in finally whether the
            // user saves, cancels or an error is thrown.
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            JObject file = null;

            try
            {
                saveFileDialog.Filter = _fileFilter;
                saveFileDialog.Title = "Export Configurations";
                saveFileDialog.InitialDirectory = Constants.DesktopPath;

                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The key names written here are the ones Import looks up, so renaming one on
                    // either side stops files already exported from importing.
                    file = new JObject();
                    // JObject.FromObject writes each object's public properties as Json.NET
                    // serialises them by default.
                    file.Add("DefaultHeader", JObject.FromObject(_defaultHeader));
                    file.Add("WindowConditions", JObject.FromObject(_windowConditions));
                    file.Add("CRUDConfiguration", JObject.FromObject(_crudConfiguration));
                    file.Add("HighlightConfiguration", JObject.FromObject(_highlightConfiguration));
                    // WriteAllText replaces any file of that name; the dialog's default overwrite
                    // prompt is the only warning.
                    File.WriteAllText(saveFileDialog.FileName, file.ToString(Formatting.Indented));

                    System.Windows.Forms.MessageBox.Show("Configurations exported.", "Export", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                saveFileDialog.Dispose();
            }
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            JObject file = null;
            JsonSerializer serializer = null;

            try
            {
                openFileDialog.Filter = _fileFilter;
                openFileDialog.Title = "Import Configurations";
                openFileDialog.InitialDirectory = Constants.DesktopPath;

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Text that is not a JSON object, such as an array, makes Parse throw and
                    // lands in the message box below.
                    file = JObject.Parse(File.ReadAllText(openFileDialog.FileName));

                    // Replace, as the settings files are read: the imported rule list takes
                    // the place of the current one instead of being appended to it.
                    serializer = JsonSerializer.Create(new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
                    // A key missing from the file makes file[...] null, so the call throws before
                    // any Save runs. Populate sets only the properties present in the JSON; the
                    // others keep their current values.
                    serializer.Populate(file["DefaultHeader"].CreateReader(), _defaultHeader);
                    serializer.Populate(file["WindowConditions"].CreateReader(), _windowConditions);
                    serializer.Populate(file["CRUDConfiguration"].CreateReader(), _crudConfiguration);
                    serializer.Populate(file["HighlightConfiguration"].CreateReader(), _highlightConfiguration);

                    // Saving comes after every Populate, so each settings file is written only
                    // once all four parts have been read.
                    _defaultHeader.Save();
                    _windowConditions.Save();
                    _crudConfiguration.Save();
                    // Raises OnConfigurationUpdated, so the marker buttons take the imported
                    // colours' icons.
                    _highlightConfiguration.Save();

                    System.Windows.Forms.MessageBox.Show("Configurations imported.", "Import", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                // Parse, Populate and Save errors all end here; the dialog stays open.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                openFileDialog.Dispose();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
