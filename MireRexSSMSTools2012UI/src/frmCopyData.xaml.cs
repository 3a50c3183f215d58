/*
 * Hosts a modal copy-data wizard. The constructor stores the connection details and SQL scripts,
 * wraps them in a shared view model set as DataContext, and builds pages that all receive that
 * same DataContext. The indexes, foreign keys, check constraints and status pages are attached to
 * the tables page, which is the first page shown. Callers construct the window and then call
 * StartWindow, which supplies the package and blocks until the window closes. Closing disposes the
 * view model.
 */
namespace MireRex.SSMSTools2012.UI
{
	#region Using
		using System;
		using System.Windows;
		using System.Windows.Controls;
		using System.Windows.Media;
		using System.Windows.Media.Animation;
		using Microsoft.VisualStudio.Shell;
		using MireRex.SSMSTools2012.DataAccess;
	#endregion

		/// <summary>
		/// Interaction logic for frmCopyData.xaml
		/// </summary>
		public partial class frmCopyData : Window
		{
			#region Private Variables
				private Package _package = null;
				private pgCopyDataTables _tablesPage = null;
				private pgCopyDataIndexes _indexesPage = null;
				private pgCopyDataForeignKeys _foreignKeysPage = null;
				private pgCopyDataCheckConstraints _checkConstraintsPage = null;
				private pgCopyDataStatus _statusPage = null;
				private String _connectionString = null;
				private String _database = null;
				private String _tableSchema = null;
				private String _tableName = null;
				private String _schemaScript = null;
				private String _typeScript = null;
			    private String _assemblyScript = null;
				private String _dataTypeAssemblyScript = null;
				private String _tablesSelectScript = null;
				private String _indexesSelectScript = null;
				private String _foreignKeysSelectScript = null;
				private String _tablesColumnsSelectScript = null;
				private String _indexesColumnsSelectScript = null;
				private String _foreignKeysColumnsSelectScript = null;
				private String _primaryKeySelectScript = null;
				private String _tableFunctionDependenciesScript = null;
				private String _checkConstraintsScript = null;
			#endregion

			#region Constructor
				public frmCopyData(System.Drawing.Icon Icon, String ConnectionString, String Database, String TableSchema, String TableName, String SchemaScript, String TypeScript, String AssemblyScript, String DataTypeAssemblyScript, String TablesSelectScript, String IndexesSelectScript, String ForeignKeysSelectScript, String TablesColumnsSelectScript, String IndexesColumnsSelectScript, String ForeignKeysColumnsSelectScript, String PrimaryKeySelectScript, String TableFunctionDependenciesScript, String CheckConstraintsScript)
				{
					InitializeComponent();

					// _package is still null here, so ServiceProvider passes null to the icon
					// conversion. StartWindow converts the icon again once the package is known.
					this.Icon = MireRex.SSMSTools2012.UI.Support.IconConverter.ConvertToImageSorce(Icon, ServiceProvider);

					_connectionString = ConnectionString;
					_database = Database;
					_tableSchema = TableSchema;
					_tableName = TableName;
					_schemaScript = SchemaScript;
					_typeScript = TypeScript;
			        _assemblyScript = AssemblyScript;
					_dataTypeAssemblyScript = DataTypeAssemblyScript;
					_tablesSelectScript = TablesSelectScript;
					_indexesSelectScript = IndexesSelectScript;
					_foreignKeysSelectScript = ForeignKeysSelectScript;
					_tablesColumnsSelectScript = TablesColumnsSelectScript;
					_indexesColumnsSelectScript = IndexesColumnsSelectScript;
					_foreignKeysColumnsSelectScript = ForeignKeysColumnsSelectScript;
					_primaryKeySelectScript = PrimaryKeySelectScript;
					_tableFunctionDependenciesScript = TableFunctionDependenciesScript;
					_checkConstraintsScript = CheckConstraintsScript;

					// Every page below gets this same object, so they all read and write one
					// shared state. MVVMData relies on DataContext staying this type.
					this.DataContext = new frmCopyDataMVVM(_connectionString, _database, _tableSchema, _tableName, _schemaScript, _typeScript, _assemblyScript, _dataTypeAssemblyScript, _tablesSelectScript, _indexesSelectScript, _foreignKeysSelectScript, _tablesColumnsSelectScript, _indexesColumnsSelectScript, _foreignKeysColumnsSelectScript, _primaryKeySelectScript, _tableFunctionDependenciesScript, _checkConstraintsScript);

					_tablesPage = new pgCopyDataTables(this.DataContext);
					_tablesPage.Owner = this;

					// The dependent pages receive the tables page, and the tables page gets a
					// reference back to each of them. Pages are created in this order because the
					// tables page must exist before the others are built.
					_indexesPage = new pgCopyDataIndexes(this.DataContext, _tablesPage);
					_indexesPage.Owner = this;
					_tablesPage.IndexesPage = _indexesPage;

					_foreignKeysPage = new pgCopyDataForeignKeys(this.DataContext, _tablesPage);
					_foreignKeysPage.Owner = this;
					_tablesPage.ForeignKeysPage = _foreignKeysPage;

					_checkConstraintsPage = new pgCopyDataCheckConstraints(this.DataContext, _tablesPage);
					_checkConstraintsPage.Owner = this;
					_tablesPage.CheckConstraintsPage = _checkConstraintsPage;

					// Unlike the other pages, the status page gets no Owner. Only the tables page
					// holds a reference to it.
					_statusPage = new pgCopyDataStatus(this.DataContext);
					_tablesPage.StatusPage = _statusPage;
					
					// Setup Title 
					if (!String.IsNullOrEmpty(_tableSchema) && !String.IsNullOrEmpty(_tableName))
					{
						this.Title = String.Format("Copy Data: [{0}].[{1}]",_tableSchema, _tableName);
					}
					else
					{
						if (!String.IsNullOrEmpty(_database))
						{
							this.Title = String.Format("Copy Data: [{0}]", _database);
						}
						else
						{
						    this.Title = "Copy Data";
						}
					}
				}

				public System.Windows.Controls.Frame FormFrame
				{
					// Exposes the XAML frame so pages can change what it shows. The setter
					// replaces the frame field itself, not just its content.
					get { return frmMain; }
					set { frmMain = value; }
				}
			
				public pgCopyDataTables TablesPage
                {
                    get { return _tablesPage; }
                    set { _tablesPage = value; }
                }
			#endregion

			#region Properties
				private frmCopyDataMVVM MVVMData
				{
					get { return (frmCopyDataMVVM)DataContext; }
					set { DataContext = value; }
				}

				/// <summary>
				/// Package is handed out as an IServiceProvider. It is null until StartWindow
				/// assigns it.
				/// </summary>
				private IServiceProvider ServiceProvider
				{
					get { return _package; }
				}
			#endregion

			#region Public Methods
				/// <summary>
				/// The package must be set before the icon is converted, so that ServiceProvider is
				/// available. ShowDialog does not return until the window closes.
				/// </summary>
				public void StartWindow(Microsoft.VisualStudio.Shell.Package Package, System.Drawing.Icon Icon)
				{
					_package = Package;
					this.Icon = MireRex.SSMSTools2012.UI.Support.IconConverter.ConvertToImageSorce(Icon, ServiceProvider);

					this.ShowDialog();
				}
			#endregion

			#region Events
				private void OnLoad(object sender, RoutedEventArgs e)
				{
					try
					{
						// The wizard always opens on the tables page. The warning is then shown
						// modally over this window.
						frmMain.Content = _tablesPage;
						MessageBox.Show(this, "This is a tool for Develop Environment ONLY, it should NEVER be used as a backup.\r\nNEVER USE THIS AS A BACKUP TOOL!!!!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);

					}
					catch (Exception Ex)
					{
						throw Ex;
					}
				}

				private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
				{
					try
					{
						// The shared view model is disposed when the window closes, so the pages
						// must not use it after this point.
						MVVMData.Dispose();
					}
					catch (Exception Ex)
					{
						throw Ex;
					}
				}
			#endregion
		}
}
