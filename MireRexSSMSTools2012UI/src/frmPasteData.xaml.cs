/*
 * A WPF dialog that pastes data from a copy file into a database by walking the user through
 * choosing a file, loading it and importing it. The constructor stores the connection details and
 * SQL script texts, builds the view model as the DataContext, and creates six pages that it
 * assigns to the view model. StartWindow supplies the package and shows the dialog modally. The
 * click handlers then enable and disable buttons so the steps run in order: browse, then load
 * (with a password for encrypted files), then import. Closing the window disposes the view model.
 */
namespace MireRex.SSMSTools2012.UI
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows;
	using System.Windows.Controls;
	using Forms = System.Windows.Forms;

	using Microsoft.VisualStudio.Shell;

	using MireRex.SSMSTools2012.DataAccess;
	using MireRex.SSMSTools2012.UI.Support;

	/// <summary>
	/// Interaction logic for frmPasteData.xaml
	/// </summary>
	public partial class frmPasteData : Window
	{
		#region Fields (19)

		/// <summary>
		/// Set only in StartWindow; until then it is null, so ServiceProvider also returns null.
		/// </summary>
		private Package _package = null;

		/// <summary>
		/// Each page is created once in the constructor and assigned to the matching view model
		/// property.
		/// </summary>
		private pgPasteDataLoadingStatus _loadingStatusPage = null;
		private pgPasteDataTables _tablesPage = null;
		private pgPasteDataIndexes _indexesPage = null;
		private pgPasteDataForeignKeys _foreignKeysPage = null;
		private pgPasteDataCheckConstraints _checkConstraintsPage = null;
		private pgPasteDataImportingStatus _importingStatusPage = null;

		/// <summary>
		/// Values passed in by the caller. The scripts are only forwarded to the view model, while
		/// the server and database only feed the title.
		/// </summary>
		private string _connectionString = null;
		private string _server = null;
		private string _database = null;
		private string _collationDiscoveryScript = null;
		private string _primaryKeyCreateScript = null;
		private string _assemblyCreateScript = null;
		private string _importOrderScript = null;
		private string _createForeignKeyScript = null;
		private string _createIndexScript = null;
		private string _checkForeignKeyTableScript = null;
		private string _checkForeignKeyColumnsScript = null;
		private string _createCheckConstraintScript = null;

		#endregion Fields

		#region Constructors (1)

		public frmPasteData(Icon Icon, 
												string ConnectionString, 
												string Server, 
												string Database, 
												string CollationDiscoveryScript, 
												string PrimaryKeyCreateScript, 
												string AssemblyCreateScript, 
												string ImportOrderScript, 
												string CreateForeignKeyScript, 
												string CreateIndexScript, 
												string CheckForeignKeyTableScript, 
												string CheckForeignKeyColumnsScript, 
												string CreateCheckConstraintScript)
		{
			// This must run first so the named controls such as frmMain and btnImport exist before
			// anything uses them.
			InitializeComponent();

			this.Icon = Support.IconConverter.ConvertToImageSorce(Icon, ServiceProvider);

			_connectionString = ConnectionString;
			_server = Server;
			_database = Database;
			_collationDiscoveryScript = CollationDiscoveryScript;
			_primaryKeyCreateScript = PrimaryKeyCreateScript;
			_assemblyCreateScript = AssemblyCreateScript;
			_importOrderScript = ImportOrderScript;
			_createForeignKeyScript = CreateForeignKeyScript;
			_createIndexScript = CreateIndexScript;
			_checkForeignKeyTableScript = CheckForeignKeyTableScript;
			_checkForeignKeyColumnsScript = CheckForeignKeyColumnsScript;
			_createCheckConstraintScript = CreateCheckConstraintScript;

			//
			// Set the form title
			//
			if(!string.IsNullOrEmpty(_database))
			{
				// For server "DEV01" and database "Sales" the title becomes Paste Data on
				// "[DEV01].[Sales]" database. With a null or empty database the title from the
				// XAML stays.
				this.Title = string.Format("Paste Data on \"[{0}].[{1}]\" database", _server, _database);
			} 

			//
			// Create and load the main MVVM object.
			//
			this.DataContext = new frmPasteDataMVVM(this, _connectionString, 
																							_collationDiscoveryScript,
																							_primaryKeyCreateScript,
																							_assemblyCreateScript, 
																							_importOrderScript, 
																							_createForeignKeyScript, 
																							_createIndexScript, 
																							_checkForeignKeyTableScript, 
																							_checkForeignKeyColumnsScript, 
																							_createCheckConstraintScript);


			_loadingStatusPage = new pgPasteDataLoadingStatus();
			MVVMData.LoadingStatusPage = _loadingStatusPage;

			// The pages receive the view model through DataContext, so the DataContext assignment
			// above has to come before them.
			_tablesPage = new pgPasteDataTables(this.DataContext);
			MVVMData.TablesPage = _tablesPage;

			_indexesPage = new pgPasteDataIndexes(this.DataContext);
			MVVMData.IndexesPage = _indexesPage;

			_foreignKeysPage = new pgPasteDataForeignKeys(this.DataContext);
			MVVMData.ForeignKeysPage = _foreignKeysPage;

			_checkConstraintsPage = new pgPasteDataCheckConstraints(this.DataContext);
			MVVMData.CheckConstraintsPage = _checkConstraintsPage;

			_importingStatusPage = new pgPasteDataImportingStatus();
			MVVMData.ImportingStatusPage = _importingStatusPage;
		}

		#endregion Constructors

		#region Properties (5)

		/// <summary>
		/// Exposes the frame named frmMain so other code can change which page it shows.
		/// </summary>
		public Frame FormFrame
		{
			get { return frmMain; }
			set { frmMain = value; }
		}
		
		/// <summary>
		/// Passes straight through to the button, so other code can toggle Import without reaching
		/// into the XAML controls.
		/// </summary>
		internal bool IsImportButtonEnabled
		{
			get { return btnImport.IsEnabled; }
			set { btnImport.IsEnabled = value; }
		}

		internal bool IsCancelButtonEnabled
		{
			get { return btnCancel.IsEnabled; }
			set { btnCancel.IsEnabled = value; }
		}

		//
		// Private
		//
		private frmPasteDataMVVM MVVMData
		{
			// This cast throws InvalidCastException if DataContext is ever set to an object of
			// another type.
			get { return (frmPasteDataMVVM)this.DataContext; }
			set { this.DataContext = value; }
		} 

		private IServiceProvider ServiceProvider
		{
			get { return _package; }
		}

		#endregion Properties

		#region Public Methods (1)

		/// <summary>
		/// The package is stored before the icon is converted again, so this conversion gets a real
		/// service provider. ShowDialog blocks until the window closes.
		/// </summary>
		public void StartWindow(Package Package, Icon Icon)
		{
			_package = Package;
			this.Icon = Support.IconConverter.ConvertToImageSorce(Icon, ServiceProvider);
			this.ShowDialog();
		}

		#endregion Public Methods

		#region Private Methods (7)

		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			try
			{
				this.Close();
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Runs on every close, including the one started by Cancel, so the view model is disposed
		/// whichever way the window ends.
		/// </summary>
		private void OnClosing(object sender, CancelEventArgs e)
		{
			try
			{
				MVVMData.Dispose();
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		private void OnEncriptionPasswordLostFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				// The password is copied only when the box loses focus, not on each keystroke.
				MVVMData.EncryptionPassword = psbEncriptionPassword.Password;
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		private void OnFileLocationClick(object sender, RoutedEventArgs e)
		{
			Forms.DialogResult dlgResult = Forms.DialogResult.Cancel;

			try
			{
				// Clears the page shown in the frame before browsing for a new file.
				frmMain.Content = null;

				dlgResult = MVVMData.OpenFileDialog.ShowDialog();
				// Only OK or Yes accepts a selection. Otherwise the earlier path stays in the text
				// box, and the checks below still use it.
				if (dlgResult == Forms.DialogResult.OK || dlgResult == Forms.DialogResult.Yes)
				{
					txtFileLocation.Text = MVVMData.OpenFileDialog.FileName;
					MVVMData.FileLocation = MVVMData.OpenFileDialog.FileName;
				}

				// Uses the view model's encryption flag, read after FileLocation may have been
				// updated above.
				psbEncriptionPassword.IsEnabled = MVVMData.IsFileEncrypted;

				if (!string.IsNullOrEmpty(txtFileLocation.Text))
				{
					if(txtFileLocation.Text.Trim().Length > 0)
					{
						// Load Copy File is turned on only for paths ending in ".mmc" or ".mec".
						// EndsWith is case-sensitive here, so "DATA.MMC" does not turn it on.
						if (txtFileLocation.Text.EndsWith(".mmc") | txtFileLocation.Text.EndsWith(".mec"))
						{
							btnLoadCopyFile.IsEnabled = true;
						}
					} 
				}
				
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		private void OnImportClick(object sender, RoutedEventArgs e)
		{
			try
			{
				//
				// disable interface buttons during the import
				//
				btnFileLocation.IsEnabled = false;
				btnLoadCopyFile.IsEnabled = false;
				btnImport.IsEnabled = false;
				btnCancel.IsEnabled = false;

				//
				// Import the data and refesh the interface appropriately
				//
				if(!MVVMData.ImportCopyFile())
				{
					// After a failure Import is turned back on so the user can retry. After
					// success it stays off.
					btnImport.IsEnabled = true;
					MessageBox.Show(this, "Data Paste Failed.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
				else
				{
					MessageBox.Show(this, "Data Paste Finished.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
				}

				//
				// Re-enable interface buttons after import.
				//
				btnFileLocation.IsEnabled = true;
				// After a normal finish, File Location and Cancel are always turned back on, while
				// Load Copy File follows the encryption flag.
				btnLoadCopyFile.IsEnabled = MVVMData.IsFileEncrypted;
				btnCancel.IsEnabled = true;
			} 
			catch(Exception ex)
			{
				//
				// Re-enable interface buttons after import.
				//
				btnFileLocation.IsEnabled = true;
				// On an exception every button, including Import, is turned back on before the
				// exception is rethrown.
				btnLoadCopyFile.IsEnabled = MVVMData.IsFileEncrypted;
				btnImport.IsEnabled = true;
				btnCancel.IsEnabled = true;

				throw ex;
			}
		}

		private void OnLoad(object sender, RoutedEventArgs e)
		{
			try
			{
				//
				// Popup a message about this tool.
				//
				MessageBox.Show(this, "This is a tool for Develop Environment ONLY, it should NEVER be used as a backup.\r\nNEVER USE THIS AS A BACKUP TOOL!!!!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		private void OnLoadCopyFileClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// Both controls stay off while loading. After a successful load they remain off
				// and only Import is turned on.
				psbEncriptionPassword.IsEnabled = false;
				btnLoadCopyFile.IsEnabled = false;

				if (MVVMData.LoadCopyFile())
				{
					btnImport.IsEnabled = true;
				} 
				else
				{
					// After a failed load, both controls are turned back on only for an encrypted
					// file, so the user can try another password.
					psbEncriptionPassword.IsEnabled = MVVMData.IsFileEncrypted;
					btnLoadCopyFile.IsEnabled = MVVMData.IsFileEncrypted;
				}

			}
			catch(Exception ex)
			{
				psbEncriptionPassword.IsEnabled = MVVMData.IsFileEncrypted;
				btnLoadCopyFile.IsEnabled = MVVMData.IsFileEncrypted;

				throw ex;
			}
		}

		#endregion Private Methods
	}
}
