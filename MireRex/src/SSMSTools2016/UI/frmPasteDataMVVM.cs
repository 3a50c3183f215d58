using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Xml;
using System.Reflection;
using System.Windows;
using WF = System.Windows.Forms;
using System.Windows.Controls;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MireRex.SSMSTools2016.SaveFiles.Data;
using MireRex.SSMSTools2016.UI.Support;
using MireRex.SSMSTools2016.DataAccess.Compression;
using MireRex.SSMSTools2016.DataAccess.Security;
using MessageBox = System.Windows.MessageBox;

namespace MireRex.SSMSTools2016.UI
{
    /// <summary>
    /// This is the controller class for the copying data form.
    /// </summary>
    public class frmPasteDataMVVM
    {
        /// <summary>
        /// Indicates if it was disposed
        /// </summary>
        private bool                    _isDisposed                     = false;
        /// <summary>
        /// The database connection string
        /// </summary>
        private string                  _connectionString               = null;
        /// <summary>
        /// The script that will discover the source database collation.
        /// All written tables/procedures/functions have the same collation too.
        /// </summary>
        private string                  _collationDiscoveryScript       = null;
        /// <summary>
        /// Script to create the primary keys
        /// </summary>
        private string                  _primaryKeyCreateScript           = null;
        /// <summary>
        /// Script to create Assemblys
        /// </summary>
        private string                  _assemblyCreateScript           = null;
        /// <summary>
        /// Script to discover the creation order of the tables
        /// </summary>
        private string                  _importOrderScript              = null;
        /// <summary>
        /// This script verifies if a reference table already exists
        /// </summary>
        private string                  _checkForeignKeyTableScript     = null;
        /// <summary>
        /// This script verifies if the columns from the referencie tables exists
        /// </summary>
        private string                  _checkForeignKeyColumnsScript   = null;
        /// <summary>
        /// Creates a foreign key relationship
        /// </summary>
        private string                  _createForeignKeyScript         = null;
        /// <summary>
        /// Scirpt for indexes creation
        /// </summary>
        private string                  _createIndexScript = null;
        /// <summary>
        /// Scirpt for check contstraint creation
        /// </summary>
        private string                  _createCheckConstraintScript = null;
        /// <summary>
        /// Contains a ref to the open file dialog used to select the copy file to be imported
        /// </summary>
        private OpenFileDialog          _openFileDialog                 = null;
        /// <summary>
        /// Where is located the file that we need to import
        /// </summary>
        private string                  _fileLocation                   = null;
        /// <summary>
        /// In case the file is encrypted, this is the password to be used to decrypt it
        /// </summary>
        private string                  _encryptionPassword             = null;
        /// <summary>
        /// Temporary folder
        /// </summary>
        private string                  _temporaryFilesPath             = null;
        /// <summary>
        /// Time information used to create a unique temporary folder for the 
        /// copy operations. This must be unique to avoid conflicts with others from the 
        /// same application.
        /// </summary>
        private DateTime                _currentTime                    = DateTime.MinValue;
        /// <summary>
        /// Schema list from the file beeing loaded
        /// </summary>
        private List<Schema>            _schemaList                     = null;
        /// <summary>
        /// Tables list from the file beeing loaded
        /// </summary>
        private List<CopyTables>        _tablesList                     = null;            // Tables to be imported - All tables in the database
        /// <summary>
        /// Indexes list from the file beeing loaded
        /// </summary>
        private List<CopyIndexes>       _indexesList                    = null;
        /// <summary>
        /// SqL Data types list from the file beeing loaded
        /// </summary>
        private List<DataType>           _typeList                      = null;
        /// <summary>
        /// Assembly list from the file beeing loaded
        /// </summary>
        private List<CopyAssemblies>     _assemblyList                  = null;
        /// <summary>
        /// Assembly Data Types list from the file beeing loaded
        /// </summary>
        private List<CopyDataTypeAssembly>       _dataTypeAssemblyList  = null;
        /// <summary>
        /// Foreign Key list from the file beeing loaded
        /// </summary>
        private List<CopyForeignKeys>            _foreignKeysList       = null;
        /// <summary>
        /// Table Column list from the file beeing loaded
        /// </summary>
        private List<CopyTablesColumns>          _tablesColumnsList     = null;
        /// <summary>
        /// Index Column list from the file beeing loaded
        /// </summary>
        private List<CopyIndexesColumns>         _indexesColumnsList    = null;
        /// <summary>
        /// Foreign Keys Column list from the file beeing loaded
        /// </summary>
        private List<CopyForeignKeysColumns>     _foreignKeysColumnsList = null;
        /// <summary>
        /// Primary Key list from the file beeing loaded
        /// </summary>
        private List<CopyPrimaryKey>             _primaryKeyList = null;
        /// <summary>
        /// Function clalls contained on the SQL dependent objectsList from the file beeing loaded
        /// </summary>
        private List<CopyTableFunctionDependencies>    _tableFunctionDependenciesList    = null;
        /// <summary>
        /// Dependent Function/Procedure SQL code list from the file beeing loaded
        /// </summary>
        private List<CopyFunctionCode> _functionCodeList = null;
        /// <summary>
        /// Check Constraint code list from the file beeing loaded
        /// </summary>
        private List<CopyCheckConstraints> _checkConstraintsList = null;
        /// <summary>
        /// Database collation
        /// </summary>
        private string                  _databaseCollation              = null;

        /// <summary>
        /// Parent dialog
        /// </summary>
        private frmPasteData            _owner                          = null;
        /// <summary>
        /// Loading status for the copyfile
        /// </summary>
        private pgPasteDataLoadingStatus _loadingStatusPage              = null;
        /// <summary>
        /// Tables reference (original start question)
        /// </summary>
        private pgPasteDataTables       _tablesPage                     = null;
        /// <summary>
        /// Indexes names reference
        /// </summary>
        private pgPasteDataIndexes      _indexesPage                    = null;
        /// <summary>
        /// Foreign Keys screen reference
        /// </summary>
        private pgPasteDataForeignKeys      _foreignKeysPage            = null;
        /// <summary>
        /// Check constraints screen reference
        /// </summary>
        private pgPasteDataCheckConstraints _checkConstraintsPage       = null;
        /// <summary>
        /// Importing indicator page
        /// </summary>
        private pgPasteDataImportingStatus  _importingStatusPage        = null;
        /// <summary>
        /// Initial index of the _indexesList that corresponds to the _indexesPage based on the table selected at ooccasion
        /// </summary>
        private int                     _indexInitialIndex              = -1;
        /// <summary>
        /// Final index of the _indexesList that corresponds to the _indexesPage based on the table selected at ooccasion
        /// </summary>
        private int                     _indexFinalIndex                = -1;
        /// <summary>
        /// Initial index of the _foreignKeysList that corresponds to the _foreignKeysPage based on the table selected at ooccasion
        /// </summary>
        private int                     _foreignKeysInitialIndex        = -1;
        /// <summary>
        /// Final index of the _foreignKeysList that corresponds to the _foreignKeysPage based on the table selected at ooccasion
        /// </summary>
        private int                     _foreignKeysFinalIndex          = -1;
        /// <summary>
        /// Initial index of the _checkConstraintsList that corresponds to the _checkConstraintsPage based on the table selected at ooccasion
        /// </summary>
        private int                     _checkConstraintsInitialIndex    = -1;
        /// <summary>
        /// Final index of the _checkConstraintsList that corresponds to the _checkConstraintsPage based on the table selected at ooccasion
        /// </summary>
        private int                     _checkConstraintsFinalIndex      = -1;

        #region Public Constructors
        /// <summary>
        /// This is the default constructor that receives as parameter the owner dialog (the copying window)
        /// </summary>
        /// <param name="Owner">Owner dialog (copy dialog)</param>
        public frmPasteDataMVVM(frmPasteData Owner, string ConnectionString, string CollationDiscoveryScript, string PrimaryKeyCreateScript, string AssemblyCreateScript, string ImportOrderScript, string CreateForeignKeyScript, string CreateIndexScript, string CheckForeignKeyTableScript, string CheckForeignKeyColumnsScript, string CreateCheckConstraintScript)
        {
            try
            {
                // Initializations
                _owner                          = Owner;
                _connectionString               = ConnectionString;
                _collationDiscoveryScript       = CollationDiscoveryScript;
                _primaryKeyCreateScript           = PrimaryKeyCreateScript; 
                _assemblyCreateScript           = AssemblyCreateScript;
                _importOrderScript              = ImportOrderScript;
                _createForeignKeyScript         = CreateForeignKeyScript;
                _createIndexScript              = CreateIndexScript;
                _checkForeignKeyTableScript     = CheckForeignKeyTableScript;
                _checkForeignKeyColumnsScript   = CheckForeignKeyColumnsScript;
                _createCheckConstraintScript    = CreateCheckConstraintScript;

                // Create the open file dialog
                CreateOpenFileDialog();
            }
            catch (Exception ex)
            {
                // Erro to be treated by the parent
                throw ex;
            }
        }
        #endregion Public Constructors

        #region Public Properties
        /// <summary>
        /// In case the file is encrypted, this is the password to be used to decrypt it
        /// </summary>
        public string EncryptionPassword
        {
            set { _encryptionPassword = value; }
            get { return _encryptionPassword; }
        }
        /// <summary>
        /// Where is located the file that we need to import
        /// </summary>
        public string FileLocation
        {
            set { _fileLocation = value; }
            get { return _fileLocation; }
        }
        /// <summary>
        /// Indicates if this copy file is encrypted is encrypted or not
        /// </summary>
        public bool IsFileEncrypted
        {
            get
            {
                bool _isFileEncripted = false;

                if (!String.IsNullOrEmpty(_fileLocation))
	            {
                    if (_fileLocation.EndsWith(".mec"))
                    {
                        _isFileEncripted = true;
                    }
                }

                return _isFileEncripted;
            }
        }
        /// <summary>
        /// Indicates if it was disposed
        /// This value is set to true after the Dispose method is called
        /// </summary>
        public bool IsDisposed
        {
            private set { _isDisposed = value; }
            get { return _isDisposed; }
        }
        /// <summary>
        /// Open file dialog to select the file for importing.
        /// </summary>
        public OpenFileDialog OpenFileDialog
        { set { _openFileDialog = value; } get { return _openFileDialog; }}
        /// <summary>
        /// Schema list from the file beeing loaded
        /// </summary>
        public List<Schema> SchemaList
        {
            set { _schemaList = value; }
            get { return _schemaList; }
        }
        /// <summary>
        /// Indexes list from the file beeing loaded
        /// </summary>
        public List<CopyIndexes> IndexesList
        {
            set { _indexesList = value; }
            get { return _indexesList; }
        }
        /// <summary>
        /// Tables list from the file beeing loaded
        /// </summary>
        public List<CopyTables> TablesList
        {
            set { _tablesList = value; }
            get { return _tablesList; }
        }
        /// <summary>
        /// List of tables to be used based on the flags IsTableUsedToImport. These tables are 
        /// groupped together to have the, insert, update and delete flags as 'or'.
        /// </summary>
        public List<CopyTables> TableUsedToImport
        {
            get { return _tablesList.FindAll(item => item.IsTableUsedToImport); }
            set {
                Int32 _currentIndex = -1;
                foreach (CopyTables _currentTable in _tablesList.FindAll(item => item.IsTableUsedToImport))
                {
                    // Verifica se nós encontramos o valor correspondente na coleção passada como parêmetro
                    _currentIndex = value.FindIndex(item => item.TableSchemaID == _currentTable.TableSchemaID && item.TableID == _currentTable.TableID);
                    if (_currentIndex > -1)
	                {
                        // Recupera o valor que precisa retornar das propriedades
                        _currentTable.IsSchemaExisting      = value[_currentIndex].IsSchemaExisting;
                        _currentTable.IsTableExisting       = value[_currentIndex].IsTableExisting;
                        _currentTable.IsSelected            = value[_currentIndex].IsSelected;
                        _currentTable.TableSchema           = value[_currentIndex].TableSchema;
                        _currentTable.TableName             = value[_currentIndex].TableName;
                        _currentTable.IsIndexesExisting     = value[_currentIndex].IsIndexesExisting;
                        _currentTable.IsForeingKeyExisting  = value[_currentIndex].IsForeingKeyExisting;
                        _currentTable.IncludeIndex          = value[_currentIndex].IncludeIndex;
                        _currentTable.IncludeForeignKeys    = value[_currentIndex].IncludeForeignKeys;
                        _currentTable.IncludeParentTables   = value[_currentIndex].IncludeParentTables;

	                }
                }
            }
        }
        /// <summary>
        /// List of the indexes of a given table
        /// </summary>
        public List<CopyIndexes> CurrentIndexesList
        {
            set 
            {
                if (value != null)
                {
                    for (Int32 iIdn = 0; iIdn < value.Count; iIdn++)
			        {
                        _indexesList.Find(item => item.SchemaID == value[iIdn].SchemaID && item.TableID == value[iIdn].TableID && item.IndexID == value[iIdn].IndexID).IsSelected = value[iIdn].IsSelected;
    		        }
                }
            }
            get 
            {
                List<CopyIndexes> _returnIndexes = null;
                try
                {
                    // The normal scenario is that we will return a subset of the complete list of indexes
                    if (_indexesList != null)
	                {
                        if (_indexInitialIndex > -1 && _indexFinalIndex > -1)
                        {
                            _returnIndexes = _indexesList.GetRange(_indexInitialIndex, (_indexFinalIndex - _indexInitialIndex) + 1);
                        }
                        else
	                    {
                            _returnIndexes = new List<CopyIndexes>();
	                    }
                    }
                    else
	                {
                        _returnIndexes = new List<CopyIndexes>();
	                }
                }
                catch (Exception ex)
                {
                    // Let the exception go trough
                    throw ex;
                }

                return _returnIndexes;
            }
        }
        /// <summary>
        /// List of the check constraints of a given table
        /// </summary>
        public List<CopyCheckConstraints> CurrentCheckConstraintsList
        {
            set 
            {
                if (value != null)
                {
                    for (Int32 iIdn = 0; iIdn < value.Count; iIdn++)
			        {
                        _checkConstraintsList.Find(item => item.CheckConstraintID == value[iIdn].CheckConstraintID).IsSelected = value[iIdn].IsSelected;
    		        }
                }
            }
            get 
            {
                List<CopyCheckConstraints> _returnCheckConstraints = null;
                try
                {
                    // The normal scenario is that we will return a subset of the complete list of check constraints
                    if (_checkConstraintsList != null)
	                {
                        if (_checkConstraintsInitialIndex > -1 && _checkConstraintsFinalIndex > -1)
                        {
                            _returnCheckConstraints = _checkConstraintsList.GetRange(_checkConstraintsInitialIndex, (_checkConstraintsFinalIndex - _checkConstraintsInitialIndex) + 1);
                        }
                        else
	                    {
                            _returnCheckConstraints = new List<CopyCheckConstraints>();
	                    }
                    }
                    else
	                {
                        _returnCheckConstraints = new List<CopyCheckConstraints>();
	                }
                }
                catch (Exception ex)
                {
                    // Let the exception go trough
                    throw ex;
                }

                return _returnCheckConstraints;
            }
        }
        /// <summary>
        /// List of the foreign keys of a given table
        /// </summary>
        public List<CopyForeignKeys> CurrentForeignKeysList
        {
            get
            {
                List<CopyForeignKeys> _returnForeignKeys = null;
                try
                {
                    // The normal scenario is that we will return a subset of the complete list of foreign keys
                    if (_foreignKeysList != null)
                    {
                        if (_foreignKeysInitialIndex > -1 && _foreignKeysFinalIndex > -1)
                        {
                            _returnForeignKeys = _foreignKeysList.GetRange(_foreignKeysInitialIndex, (_foreignKeysFinalIndex - _foreignKeysInitialIndex) + 1);
                        }
                        else
                        {
                            _returnForeignKeys = new List<CopyForeignKeys>();
                        }
                    }
                    else
                    {
                        _returnForeignKeys = new List<CopyForeignKeys>();
                    }
                }
                catch (Exception ex)
                {
                    // Let the exception go trough
                    throw ex;
                }

                return _returnForeignKeys;
            }
            set
            {
                if (value != null)
                {
                    for (Int32 iIdn = 0; iIdn < value.Count; iIdn++)
                    {
                        _foreignKeysList.Find(item => item.ForeignKeyID == value[iIdn].ForeignKeyID).IsSelected = value[iIdn].IsSelected;
                    }
                }
            }
        }
        #endregion Public Properties

        #region Internal/Private Properties
        /// <summary>
        /// Loading Status for the copy file before importing/pasting it in the target 
        /// database.
        /// </summary>
        internal pgPasteDataLoadingStatus LoadingStatusPage
        {
            set { _loadingStatusPage = value; }
            get { return _loadingStatusPage; }
        }
        /// <summary>
        /// (Initial page) Page after the load of the copy file containing all the objects that will be procesed 
        /// and be pasted in the other database
        /// </summary>
        internal pgPasteDataTables TablesPage
        {
            get { return _tablesPage; }
            set {_tablesPage = value; }
        }
        /// <summary>
        /// Page to be displayed when the user want to see the related indexes of the tables it selected to be 
        /// imported.
        /// </summary>
        internal pgPasteDataIndexes IndexesPage
        {
            get { return _indexesPage; }
            set { _indexesPage = value; }
        }
        /// <summary>
        /// Page to be displayed when the user want to see the related foreing keys of the tables it selected to be
        /// imported
        /// </summary>
        internal pgPasteDataForeignKeys ForeignKeysPage
        {
            get { return _foreignKeysPage; }
            set { _foreignKeysPage = value; }
        }
        /// <summary>
        /// Page to be displayed when the user want to see the related check constraints of the tables it selected to be
        /// imported
        /// </summary>
        internal pgPasteDataCheckConstraints CheckConstraintsPage
        {
            get { return _checkConstraintsPage; }
            set { _checkConstraintsPage = value; }
        }
        /// <summary>
        /// Page to be displayed ate the import time
        /// </summary>
        internal pgPasteDataImportingStatus ImportingStatusPage
        {
            set { _importingStatusPage = value; }
            get { return _importingStatusPage; }
        }
        /// <summary>
        /// Indicates if the import button of the owner dialog is enabled.
        /// </summary>
        internal Boolean IsImportButtonEnabled
        {
            set { _owner.IsImportButtonEnabled = value; }
            get { return _owner.IsImportButtonEnabled; }
        }
        /// <summary>
        /// Indicates if the cancel button of the owner dialog is enabled.
        /// </summary>
        internal Boolean IsCancelButtonEnabled
        {
            set { _owner.IsCancelButtonEnabled = value; }
            get { return _owner.IsCancelButtonEnabled; }
        }
        /// <summary>
        /// Owner dialog (Copy dialog)
        /// </summary>
        internal frmPasteData Owner
        {
            set { _owner = value; }
            get { return _owner; }
        }
        /// <summary>
        /// File to be decompressed
        /// </summary>
        private String FileForDecompressing
        {
            get { return !IsFileEncrypted ? FileLocation : _temporaryFilesPath + ".mmc"; }
        }
        /// <summary>
        /// Frame that is binded to the Loadig page and the import page too.
        /// </summary>
        private Frame OwnerFrame
        {
            set { Owner.FormFrame = value; }
            get { return Owner.FormFrame; }
        }
        #endregion Internal/Private Properties

        #region Inportation status properties
        /// <summary>
        /// Loading missing files maximum
        /// </summary>
        private Double LoadingMissingFilesMaximum
        {
            set { _importingStatusPage.LoadingMissingFilesMaximum = value; DoEvents(); }
            get { return _importingStatusPage.LoadingMissingFilesMaximum; }
        }
        /// <summary>
        /// Loading missing files value
        /// </summary>
        private Double LoadingMissingFilesValue
        {
            set { _importingStatusPage.LoadingMissingFilesValue = value; DoEvents(); }
            get { return _importingStatusPage.LoadingMissingFilesValue; }
        }
        /// <summary>
        /// Desimplifying files maximum
        /// </summary>
        private Double DesimplifyingFilesMaximum
        {
            set { _importingStatusPage.DesimplifyingFilesMaximum = value; DoEvents(); }
            get { return _importingStatusPage.DesimplifyingFilesMaximum; }
        }
        /// <summary>
        /// Desimplifying files value
        /// </summary>
        private Double DesimplifyingFilesValue
        {
            set { _importingStatusPage.DesimplifyingFilesValue = value; DoEvents(); }
            get { return _importingStatusPage.DesimplifyingFilesValue; }
        }
        /// <summary>
        /// Creating assemblies value
        /// </summary>
        private Double CreatingAssembliesMaximum
        {
            set { _importingStatusPage.CreatingAssembliesMaximum = value; DoEvents(); }
            get { return _importingStatusPage.CreatingAssembliesMaximum; }
        }
        /// <summary>
        /// Creating assemblies value
        /// </summary>
        private Double CreatingAssembliesValue
        {
            set { _importingStatusPage.CreatingAssembliesValue = value; DoEvents(); }
            get { return _importingStatusPage.CreatingAssembliesValue; }
        }
        /// <summary>
        /// Creating schemas maximum
        /// </summary>
        private Double CreatingSchemasMaximum
        {
            set { _importingStatusPage.CreatingSchemasMaximum = value; DoEvents(); }
            get { return _importingStatusPage.CreatingSchemasMaximum; }
        }
        /// <summary>
        /// Creating schemas value
        /// </summary>
        private Double CreatingSchemasValue
        {
            set { _importingStatusPage.CreatingSchemasValue = value; DoEvents(); }
            get { return _importingStatusPage.CreatingSchemasValue; }
        }
        /// <summary>
        /// Creating data types maximum
        /// </summary>
        private Double CreatingDataTypesMaximum
        {
            set { _importingStatusPage.CreatingDataTypesMaximum = value; DoEvents(); }
            get { return _importingStatusPage.CreatingDataTypesMaximum; }
        }
        /// <summary>
        /// Creating data types value
        /// </summary>
        private Double CreatingDataTypesValue
        {
            set { _importingStatusPage.CreatingDataTypesValue = value; DoEvents(); }
            get { return _importingStatusPage.CreatingDataTypesValue; }
        }
        /// <summary>
        /// Retrieving collations maximum
        /// </summary>
        private Double RetrievingCollationsMaximum
        {
            set { _importingStatusPage.RetrievingCollationsMaximum = value; DoEvents(); }
            get { return _importingStatusPage.RetrievingCollationsMaximum; }
        }
        /// <summary>
        /// Retrieving collations value
        /// </summary>
        private Double RetrievingCollationsValue
        {
            set { _importingStatusPage.RetrievingCollationsValue = value; DoEvents(); }
            get { return _importingStatusPage.RetrievingCollationsValue; }
        }
        /// <summary>
        /// Setting import order maximum
        /// </summary>
        private Double SettingImportOrderMaximum
        {
            set { _importingStatusPage.SettingImportOrderMaximum = value; DoEvents(); }
            get { return _importingStatusPage.SettingImportOrderMaximum; }
        }
        /// <summary>
        /// Setting import order value
        /// </summary>
        private Double SettingImportOrderValue
        {
            set { _importingStatusPage.SettingImportOrderValue = value; DoEvents(); }
            get { return _importingStatusPage.SettingImportOrderValue; }
        }
        /// <summary>
        /// Refinning foreign keys maximum
        /// </summary>
        private Double RefiningForeignKeysMaximum
        {
            set { _importingStatusPage.RefiningForeignKeysMaximum = value; DoEvents(); }
            get { return _importingStatusPage.RefiningForeignKeysMaximum; }
        }
        /// <summary>
        /// Refinning foreign keys value
        /// </summary>
        private Double RefiningForeignKeysValue
        {
            set { _importingStatusPage.RefiningForeignKeysValue = value; DoEvents(); }
            get { return _importingStatusPage.RefiningForeignKeysValue; }
        }
        /// <summary>
        /// Loading data files maximum
        /// </summary>
        private Double LoadingDataFilesMaximum
        {
            set { _importingStatusPage.LoadingDataFilesMaximum = value; DoEvents(); }
            get { return _importingStatusPage.LoadingDataFilesMaximum; }
        }
        /// <summary>
        /// Loading data files value
        /// </summary>
        private Double LoadingDataFilesValue
        {
            set { _importingStatusPage.LoadingDataFilesValue = value; DoEvents(); }
            get { return _importingStatusPage.LoadingDataFilesValue; }
        }
        /// <summary>
        /// Importing tables maximum
        /// </summary>
        private Double ImportingTablesMaximum
        {
            set { _importingStatusPage.ImportingTablesMaximum = value; DoEvents(); }
            get { return _importingStatusPage.ImportingTablesMaximum; }
        }
        /// <summary>
        /// Importing tables value
        /// </summary>
        private Double ImportingTablesValue
        {
            set { _importingStatusPage.ImportingTablesValue = value; DoEvents(); }
            get { return _importingStatusPage.ImportingTablesValue; }
        }
        /// <summary>
        /// Creating dependent functions maximum
        /// </summary>
        private Double CreatingDependentFunctionsMaximum
        {
            set { _importingStatusPage.CreatingDependentFunctionsMaximum = value; DoEvents(); }
            get { return _importingStatusPage.CreatingDependentFunctionsMaximum; }
        }
        /// <summary>
        /// Creating dependent functions value
        /// </summary>
        private Double CreatingDependentFunctionsValue
        {
            set { _importingStatusPage.CreatingDependentFunctionsValue = value; DoEvents(); }
            get { return _importingStatusPage.CreatingDependentFunctionsValue; }
        }
        /// <summary>
        /// Creating temporary table maximum
        /// </summary>
        private Double CreatingTemporaryTableMaximum
        {
            set { _importingStatusPage.CreatingTemporaryTableMaximum = value; DoEvents(); }
            get { return _importingStatusPage.CreatingTemporaryTableMaximum; }
        }
        /// <summary>
        /// Creating temporary table value
        /// </summary>
        private Double CreatingTemporaryTableValue
        {
            set { _importingStatusPage.CreatingTemporaryTableValue = value; DoEvents(); }
            get { return _importingStatusPage.CreatingTemporaryTableValue; }
        }
        /// <summary>
        /// Creatingng primary keyy maximum
        /// </summary>
        private Double CreatingPrimaryKeyMaximum
        {
            set { _importingStatusPage.CreatingPrimaryKeyMaximum = value; DoEvents(); }
            get { return _importingStatusPage.CreatingPrimaryKeyMaximum; }
        }
        /// <summary>
        /// Creatingng primary keyy value
        /// </summary>
        private Double CreatingPrimaryKeyValue
        {
            set { _importingStatusPage.CreatingPrimaryKeyValue = value; DoEvents(); }
            get { return _importingStatusPage.CreatingPrimaryKeyValue; }
        }        
        /// <summary>
        /// GCreatingngg foreign keys maximum
        /// </summary>
        private Double CreatingForeingKeysMaximum
        {
            set { _importingStatusPage.CreatingForeingKeysMaximum = value; DoEvents(); }
            get { return _importingStatusPage.CreatingForeingKeysMaximum; }
        }
        /// <summary>
        /// GCreatingngg foreign keys value
        /// </summary>
        private Double CreatingForeingKeysValue
        {
            set { _importingStatusPage.CreatingForeingKeysValue = value; DoEvents(); }
            get { return _importingStatusPage.CreatingForeingKeysValue; }
        }
        /// <summary>
        /// Creatingng Check Constraints maximum
        /// </summary>
        private Double CreatingCheckConstraintsMaximum
        {
            set { _importingStatusPage.CreatingCheckConstraintsMaximum = value; DoEvents(); }
            get { return _importingStatusPage.CreatingCheckConstraintsMaximum; }
        }
        /// <summary>
        /// Creatingng Check Constraints value
        /// </summary>
        private Double CreatingCheckConstraintsValue
        {
            set { _importingStatusPage.CreatingCheckConstraintsValue = value; DoEvents(); }
            get { return _importingStatusPage.CreatingCheckConstraintsValue; }
        }
        /// <summary>
        /// Creatingng Indexes maximum
        /// </summary>
        private Double CreatingIndexesMaximum
        {
            set { _importingStatusPage.CreatingIndexesMaximum = value; DoEvents(); }
            get { return _importingStatusPage.CreatingIndexesMaximum; }
        }
        /// <summary>
        /// Creatingng Indexes value
        /// </summary>
        private Double CreatingIndexesValue
        {
            set { _importingStatusPage.CreatingIndexesValue = value; DoEvents(); }
            get { return _importingStatusPage.CreatingIndexesValue; }
        }
        /// <summary>
        /// Importing raw data maximum
        /// </summary>
        private Double ImportingRawDataMaximum
        {
            set { _importingStatusPage.ImportingRawDataMaximum = value; DoEvents(); }
            get { return _importingStatusPage.ImportingRawDataMaximum; }
        }
        /// <summary>
        /// Importing raw data value
        /// </summary>
        private Double ImportingRawDataValue
        {
            set { _importingStatusPage.ImportingRawDataValue = value; DoEvents(); }
            get { return _importingStatusPage.ImportingRawDataValue; }
        }
        /// <summary>
        /// Processing raw data maximum
        /// </summary>
        private Double ProcessingRawDataMaximum
        {
            set { _importingStatusPage.ProcessingRawDataMaximum = value; DoEvents(); }
            get { return _importingStatusPage.ProcessingRawDataMaximum; }
        }
        /// <summary>
        /// Processing raw data value
        /// </summary>
        private Double ProcessingRawDataValue
        {
            set { _importingStatusPage.ProcessingRawDataValue = value; DoEvents(); }
            get { return _importingStatusPage.ProcessingRawDataValue; }
        }
        /// <summary>
        /// Dropping temporary table maximum
        /// </summary>
        private Double DroppingTemporaryTableMaximum
        {
            set { _importingStatusPage.DroppingTemporaryTableMaximum = value; DoEvents(); }
            get { return _importingStatusPage.DroppingTemporaryTableMaximum; }
        }
        /// <summary>
        /// Dropping temporary table value
        /// </summary>
        private Double DroppingTemporaryTableValue
        {
            set { _importingStatusPage.DroppingTemporaryTableValue = value; DoEvents(); }
            get { return _importingStatusPage.DroppingTemporaryTableValue; }
        }
        /// <summary>
        /// Error messages if the import fails
        /// </summary>
        private String ErrorMessages
        {
            set { _importingStatusPage.ErrorMessages = value; DoEvents(); }
            get { return _importingStatusPage.ErrorMessages; }
        }
        /// <summary>
        /// Current import status identification
        /// </summary>
        public String ImportStatusOf
        {
            set { _importingStatusPage.ImportStatusOf = value; DoEvents(); }
            get { return _importingStatusPage.ImportStatusOf; }
        }
        #endregion Inportation status properties

        #region Public Methods
        /// <summary>
        /// Call this method explicitly to release the resources used by this object
        /// </summary>
        public void Dispose()
        {
            // Release all managed resource
            if (!IsDisposed)
            {
                if (_connectionString != null)                  { GC.ReRegisterForFinalize(_connectionString); }
                if (_collationDiscoveryScript != null)          { GC.ReRegisterForFinalize(_collationDiscoveryScript); }
                if (_primaryKeyCreateScript != null)              { GC.ReRegisterForFinalize(_primaryKeyCreateScript); }
                if (_assemblyCreateScript != null)              { GC.ReRegisterForFinalize(_assemblyCreateScript); }
                if (_importOrderScript != null)                 { GC.ReRegisterForFinalize(_importOrderScript); }
                if (_createForeignKeyScript != null)            { GC.ReRegisterForFinalize(_createForeignKeyScript); }
                if (_createIndexScript != null)                 { GC.ReRegisterForFinalize(_createIndexScript); }
                if (_createCheckConstraintScript != null)       { GC.ReRegisterForFinalize(_createCheckConstraintScript); }
                if (_checkForeignKeyTableScript != null)        { GC.ReRegisterForFinalize(_checkForeignKeyTableScript); }
                if (_checkForeignKeyColumnsScript != null)      { GC.ReRegisterForFinalize(_checkForeignKeyColumnsScript); }
                if (_fileLocation != null)                      { GC.ReRegisterForFinalize(_fileLocation); }
                if (_encryptionPassword != null)                { GC.ReRegisterForFinalize(_encryptionPassword); }
                if (_temporaryFilesPath != null)                { GC.ReRegisterForFinalize(_temporaryFilesPath); }
                if (_databaseCollation != null)                 { GC.ReRegisterForFinalize(_databaseCollation); }
                GC.ReRegisterForFinalize(_currentTime);

                if (_schemaList != null)
                {
                    foreach (Schema _current in _schemaList) {if (_current != null) { _current.Dispose(); }}
                }
                if (_tablesList != null)
                {
                    foreach (CopyTables _current in _tablesList) {if (_current != null) { _current.Dispose(); }}
                }
                if (_indexesList != null)
                {
                    foreach (CopyIndexes _current in _indexesList) {if (_current != null) { _current.Dispose(); }}
                }
                if (_typeList != null)
                {
                    foreach (DataType _current in _typeList) {if (_current != null) { _current.Dispose(); }}
                }
                if (_assemblyList != null)
                {
                    foreach (CopyAssemblies _current in _assemblyList) {if (_current != null) { _current.Dispose(); }}
                }
                if (_dataTypeAssemblyList  != null)
                {
                    foreach (CopyDataTypeAssembly _current in _dataTypeAssemblyList ) {if (_current != null) { _current.Dispose(); }}
                }
                if (_foreignKeysList != null)
                {
                    foreach (CopyForeignKeys _current in _foreignKeysList) {if (_current != null) { _current.Dispose(); }}
                }
                if (_tablesColumnsList != null)
                {
                    foreach (CopyTablesColumns _current in _tablesColumnsList) {if (_current != null) { _current.Dispose(); }}
                }
                if (_indexesColumnsList != null)
                {
                    foreach (CopyIndexesColumns _current in _indexesColumnsList) {if (_current != null) { _current.Dispose(); }}
                }
                if (_foreignKeysColumnsList != null)
                {
                    foreach (CopyForeignKeysColumns _current in _foreignKeysColumnsList) {if (_current != null) { _current.Dispose(); }}
                }
                if (_primaryKeyList != null)
                {
                    foreach (CopyPrimaryKey _current in _primaryKeyList) {if (_current != null) { _current.Dispose(); }}
                }

                // Register the object for finalization
                GC.ReRegisterForFinalize(this);

                // Set to true that the operation was completed
                IsDisposed = true;
            }
        }
        /// <summary>
        /// Loads the copy file
        /// </summary>
        public Boolean LoadCopyFile()
        {
            Boolean _blnReturn = true;

            try
            {
                // Ensures that the windows will be shown updated
                DoEvents();
                // Time is important to create unique temporary files
                _currentTime = DateTime.Now;
                // Creates the temporary directory to decompress the file
                CreateTemporaryDirectory();
                // Reset the Loading status bars of the file you are pasting
                ResetLoadingStatusPage();
                // Load the screen that will ilustrate the load progress bars
                OwnerFrame.Content = _loadingStatusPage;
                // Ensures that the windows will be shown updated
                DoEvents();
                // Validate the file path and the encryption password (if needs one).
                ValidateLoadCopyFile();

                // Decrypt the file (if needed)
                if (!IsFileEncrypted)
                {
                    // The decription progress is avoided setting its value to the maximum
                    _loadingStatusPage.DecriptionProgressValue = _loadingStatusPage.DecriptionProgressMaximum;
                    // As the decription will not happen, the status will be aborted
                    _loadingStatusPage.DecriptionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_AVOIDED;
                }
                else
                { 
                    // As we need to decrypt, lets do it. The decrypter event is hooked to ensure that the 
                    // progress bar will be updated to what is happening.
                    _blnReturn = DecryptFile();
                    if (_blnReturn)
	                {
                        _loadingStatusPage.DecriptionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_COMPLETE;
	                }
                    else
	                {
                        _loadingStatusPage.DecriptionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_FAIL;
	                }
                }

                // Decompress the file
                if (_blnReturn)
                { 
                    // Decompress the file in the temporary folder
                    _blnReturn = DecompressFile();
                    if (_blnReturn)
                    {
                        _loadingStatusPage.DecompressionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_COMPLETE;
                    }
                    else
                    {
                        _loadingStatusPage.DecompressionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_FAIL;
                    }
                }

                // The schema must be read before the tables, because there will 
                // be a relationship between the schema name and the tables replaced 
                // by its id on the file. For this reason the recovery of the name of 
                // the schema must be done after the loading of the schemas.
                if (_blnReturn)
                {
                    _blnReturn = LoadSchemasFile();
                    if (_blnReturn)
                    {
                        _loadingStatusPage.SchemasLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_COMPLETE;
                    }
                    else
                    {
                        _loadingStatusPage.SchemasLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_FAIL;
                    }
                }

                // Read the file information
                if (_blnReturn)
                {
                    _blnReturn = LoadTableFile();                    
                    if (_blnReturn)
                    {
                        _loadingStatusPage.TableLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_COMPLETE;
                    }
                    else
                    {
                        _loadingStatusPage.TableLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_FAIL;
                    }
                }

                // Goes to the next screen to the person select the tables it wants to import
                if (_blnReturn)
                {
                    // Ensures that the windows will be shown updated
                    DoEvents();
                    // What better than someone hang with dialogs for a couple seconds to think about his actions and commit ;-) ?
                    Thread.Sleep(2000);

                    // Fill the grid with the content of the _tablesList
                    _tablesPage.dgTables.ItemsSource = TablesList;
                    _tablesPage.dgTables.Items.Refresh();

                    // Hides the laoding status page and show the tables available to be imported
                    OwnerFrame.Content = _tablesPage;
                    // Ensures that the windows will be shown updated
                    DoEvents();
                }
            }
            catch (Exception ex)
            {
                // Let it pass trhough
                throw ex;
            }

            // Return the value to the calling method
            return _blnReturn;
        }
        /// <summary>
        /// Imports the schema
        /// </summary>
        public Boolean ImportCopyFile()
        {
            Boolean _blnReturn = true;
            Boolean _fromAValidationFailure = false;
            SqlConnection _connection = null;

            try
            {
                // Validate what we need to copy
                if (_tablesList == null)
                {
                    _blnReturn = false;
                    _fromAValidationFailure = true;
                    throw new Exception("No tables were loaded form the copy file");
                }
                if (_tablesList.Count == 0)
                {
                    _blnReturn = false;
                    _fromAValidationFailure = true;
                    throw new Exception("No tables were loaded form the copy file");
                }
                if (!_tablesList.Exists(item => item.IsTableUsedToImport))
                {
                    _blnReturn = false;
                    _fromAValidationFailure = true;
                    throw new Exception("No actions were selected in the tables to be imported");
                }

                // Load the import information page
                OwnerFrame.Content = _importingStatusPage;
                // Reset the progress bars state
                LoadingMissingFilesValue =0;
                LoadingMissingFilesMaximum = 1;
                DesimplifyingFilesValue = 0;
                DesimplifyingFilesMaximum = 1;
                CreatingAssembliesValue = 0;
                CreatingAssembliesMaximum = 1;
                CreatingSchemasValue = 0;
                CreatingSchemasMaximum = 1;
                CreatingDataTypesValue = 0;
                CreatingDataTypesMaximum = 1;
                RetrievingCollationsValue = 0;
                RetrievingCollationsMaximum = 1;
                SettingImportOrderValue = 0;
                SettingImportOrderMaximum = 1;
                RefiningForeignKeysValue = 0;
                RefiningForeignKeysMaximum = 1;
                LoadingDataFilesValue = 0;
                LoadingDataFilesMaximum = 1;
                ImportingTablesValue = 0;
                ImportingTablesMaximum = 1;
                CreatingTemporaryTableValue = 0;
                CreatingTemporaryTableMaximum = 1;
                CreatingPrimaryKeyValue = 0;
                CreatingPrimaryKeyMaximum = 1;
                CreatingForeingKeysValue = 0;
                CreatingForeingKeysMaximum = 1;
                CreatingIndexesValue = 0;
                CreatingIndexesMaximum = 1;
                ImportingRawDataValue = 0;
                ImportingRawDataMaximum = 1;
                ProcessingRawDataValue = 0;
                ProcessingRawDataMaximum = 1;
                DroppingTemporaryTableValue = 0;
                DroppingTemporaryTableMaximum = 1;
                ImportStatusOf = "Import Status Of ";
                DoEvents();

                // To make it easier to read, the recovery of the main files is in another method
                if (_blnReturn)
                {
                    _blnReturn = LoadMissingFiles();
                }

                // At this point the process is the following
                // All files are loaded in memory, all schema, 
                // table, index, column, foreign key... are all replaced by its correct identification 
                // number as it was extracted from the original database. To facilitate this process 
                // we are going to create them before eventually updating it with something from the 
                // new files. This way, we will need a temporary table to processas and, in case 
                // it already exists in the database fo the user opts in dropping it. In case 
                // the table does not exists, we need to create the table based on the information 
                // we brought from the previous file, and then modify it if need to reflect the data 
                // type type_name(precission, scale) or the typename(size[max]), that must be unique 
                // in case the table when the table was loaded from the original database. After this 
                // this process we are going to create primary, foreign keys and indexes. After this, 
                // we will proced with the update/insert, that may be different from each other on cases 
                // when the table already have foreign or primary keys or no identity column or both.
                // Some errors found in the tables might be a impossibility to create a index will be 
                // a mistake with the Included columns that can not exist in the key. As the primary 
                // key is sensitive about whechter the column allows null or not, the table may not 
                // allow it, so never will be an option to have a primary key. After all this proccess 
                // if all validations the data will be migrated.
                // REF : https://blogs.msdn.microsoft.com/sqlisv/2009/01/13/temp-tables-how-could-the-object-be-different-but-the-table-name-be-the-same/
                // (Error: Msg 2714, Level 16, State 6 - There is already an object named '#MM_dbo_TEST223' in the database.)


                // Replace the references between the loaded files
                if (_blnReturn)
                {
                    _blnReturn = DesimplifyingFiles();
                }

                // Step 01: Create Assembly (Optional)
                if (_blnReturn)
                {
                    _blnReturn = CreateAssemblies();
                }

                // Step 02: Create Schemas
                if (_blnReturn)
                {
                    _blnReturn = CreateSchemas();
                }

                // Step 03: Create Data types
                if (_blnReturn)
                {
                    _blnReturn = CreateDataTypes();
                }

                // Step 04: COllations! - Tricky one! I Know!
                if (_blnReturn)
                {
                    _blnReturn = GetTableColumnsCollations();
                }

                // Step 05: Functions
                if (_blnReturn)
                {
                    _blnReturn = GetDependentFunctionsPresent();
                }

                // Step 06: Table Import Order
                if (_blnReturn)
                {
                    _blnReturn = GetTableImportOrder();
                }

                // Step 07: Foreign Keys on Non Existent Tables - It is going to refine the foreign keys to be imported
                if (_blnReturn)
                {
                    _blnReturn = RemoveForeignKeysToNonExistentTables();
                }

                // Step 08: Data processing
                if (_blnReturn)
                {
                    _blnReturn = ImportData();
                }

                // Revert to the table options screen
                if (_blnReturn)
                {
                    // Hides the laoding status page and show the tables available to be imported
                    // This enables the person to copy the same file at different occasions.
                    OwnerFrame.Content = _tablesPage;
                }

                // Delete all temporaryfiles before finish
                if (_blnReturn)
                {
                    DeleteTemporaryFiles();
                }

                // The indexes, foreign keys and check constraints are created together with each table 
                // during the data processing step.

                if (_blnReturn)
                {
                    // Ensure that the progress bar will be displayed correctly
                    OwnerFrame.Content = null;
                    DoEvents();
                }
            }
            catch (Exception ex)
            {
                // Reister the error returned
                _blnReturn = false;
                if (!_fromAValidationFailure)
                {
                    // Add the error message generated on this executino
                    ErrorMessages += ex.Message;
                }
                else
                {
                    // Validation process failure
                    throw ex;
                }
            }
            finally
            { 
                // verifica se há conexão
                if (_connection != null)
                {
                    if (_connection.State != ConnectionState.Closed && _connection.State != ConnectionState.Broken)
                    {
                        _connection.Close();
                    }
                    _connection.Dispose();
                }

                // Release variables
                GC.ReRegisterForFinalize(_fromAValidationFailure);
            }

            return _blnReturn;
        }
        /// <summary>
        /// Get the referencie Check contraints of the tables that are selected for import
        /// </summary>
        internal void GetReferenciedCheckConstraints(Int64 TableSchemaID, Int64 TableID)
        {
            Int32 _tableIndex = -1;

            try
            {
                // Instantiates the Check Constraints list
                if (_checkConstraintsList == null)
                {
                    _checkConstraintsList = new List<CopyCheckConstraints>();
                }

                // Verifica se a tabela existe
                _tableIndex = _tablesList.FindIndex(item => item.TableSchemaID == TableSchemaID && item.TableID == TableID);
                if (_tableIndex > -1)
                {
                    if (!_checkConstraintsList.Exists(item => item.SchemaID == TableSchemaID && item.TableID == TableID))
                    { 
                        // Set the beginning of the constraints of this particular table
                        _checkConstraintsInitialIndex = _checkConstraintsList.Count;
                        // Add the Check Constraints
                        _checkConstraintsList.AddRange(CopyCheckConstraints.Load(_temporaryFilesPath, _tablesList[_tableIndex].TableSchema, _tablesList[_tableIndex].TableName));
                        // Fix the tablename and schema on the Check Constraints associated with this table
                        foreach (CopyCheckConstraints _ccItem in _checkConstraintsList.FindAll(cccItem => cccItem.SchemaID == TableSchemaID && cccItem.TableID == TableID))
                        { 
                            _ccItem.TableSchema = _tablesList[_tableIndex].TableSchema;
                            _ccItem.TableName   = _tablesList[_tableIndex].TableName;
                        }
                        // Evaluate if there was unsuccessful find operation of the summary. In other families, in case 
                        // there was no index/check/foreign key recovered from the database, the initial index value increased at the very 
                        // beginning of the routine must be fixed, otherwise the parameters will be available with reference to the next 
                        // table/schema, while no entries were included. I will illustrated with the example.
                        // Table1: 2 Check Constraints
                        // Table2: -1 Check Constraints
                        // Table3: 1 Check Constraints
                        // If I do not reset the initial index for the circumstances above, the screen will show 1 check constraint for 
                        // the table1 with initial index 0 and final index 1; for the table2 will show 1 check constraint with intial index 
                        // 1 and final index 1 (it considers that there was 1 check constraint not shown in the previous table) and for 
                        // the table3 will show nothing.
                        if (_checkConstraintsList.Count == _checkConstraintsInitialIndex)
                        {
                            _checkConstraintsInitialIndex = -1;
                            _checkConstraintsFinalIndex = -1;
                        }
                        else
                        {
                            // Since there was a change in the _checkConstraintsList will set the final index
                            _checkConstraintsFinalIndex = _checkConstraintsList.Count - 1;
                        }
                    }
                    else
                    {
                        // As there was Check Constraints for this particularl tabel will just get the index information from there and continue.
                        _checkConstraintsInitialIndex = _checkConstraintsList.FindIndex(item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                        _checkConstraintsFinalIndex = _checkConstraintsList.FindLastIndex(item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                    }
                }
                else
                {
                    // As we did not had a menu find, the values of the constraints must be -1 to identify that 
                    // there were no constraints available to this table based on how the routined is made. When 
                    // the person recover the CurrentCheckConstraintsList property, it will verify the valus of 
                    // this property and will instantiante a new empty array, otherwise it will return he subset 
                    // of the check contraints used by the table.
                    _checkConstraintsInitialIndex = -1;
                    _checkConstraintsFinalIndex = -1;
                }
            }
            catch (Exception ex)
            {
                // Procedimento realizado, liberando a exception para cima
                throw ex;
            }
            finally
            {
                // Release resources
                GC.ReRegisterForFinalize(_tableIndex);
            }
        }
        /// <summary>
        /// Get the referencie foreign keys of the tables that are selected for import
        /// </summary>
        internal void GetReferenciedForeignKeys(Int64 TableSchemaID, Int64 TableID)
        {
            Int32 _tableIndex = -1;

            try
            {
                // Instantiates the forein keys list
                if (_foreignKeysList == null)
                {
                    _foreignKeysList = new List<CopyForeignKeys>();
                }

                // Verifica se a tabela existe
                _tableIndex = _tablesList.FindIndex(item => item.TableSchemaID == TableSchemaID && item.TableID == TableID);
                if (_tableIndex > -1)
                {
                    // Set the beginning of the foreign keys of this particular table
                    _foreignKeysInitialIndex = _foreignKeysList.Count;
                    if (!_foreignKeysList.Exists(item => item.SchemaID == TableSchemaID && item.TableID == TableID))
                    {
                        // Add the foreign keys
                        _foreignKeysList.AddRange(CopyForeignKeys.Load(_temporaryFilesPath, _tablesList[_tableIndex].TableSchema, _tablesList[_tableIndex].TableName));
                        // Fix the tablename and schema on the foreingn keys associated with this table
                        foreach (CopyForeignKeys _fkItem in _foreignKeysList.FindAll(cfkItem => cfkItem.SchemaID == TableSchemaID && cfkItem.TableID == TableID))
                        {
                            _fkItem.TableSchema = _tablesList[_tableIndex].TableSchema;
                            _fkItem.TableName = _tablesList[_tableIndex].TableName;
                        }
                        // Evaluate if there was unsuccessful find operation of the summary. In other families, in case 
                        // there was no index/check/foreign key recovered from the database, the initial index value increased at the very 
                        // beginning of the routine must be fixed, otherwise the parameters will be available with reference to the next 
                        // table/schema, while no entries were included. I will illustrated with the example.
                        // Table1: 2 Foreign Keys
                        // Table2: -1 Foreign Keys
                        // Table3: 1 Foreign Keys
                        // If I do not reset the initial index for the circumstances above, the screen will show 1 index for 
                        // the table1 with initial index 0 and final index 1; for the table2 will show 1 index with intial index 
                        // 1 and final index 1 (it considers that there was 1 index not shown in the previous table) and for 
                        // the table3 will show nothing.
                        if (_foreignKeysList.Count == _foreignKeysInitialIndex)
                        {
                            _foreignKeysInitialIndex = -1;
                            _foreignKeysFinalIndex = -1;
                        }
                        else
                        {
                            // Since there was a change in the _foreignKeysList will set the final index
                            _foreignKeysFinalIndex = _foreignKeysList.Count - 1;
                        }
                    }
                    else
                    {
                        // As there was indexes for this particularl tabel will just get the index information from there and continue.
                        _foreignKeysInitialIndex = _foreignKeysList.FindIndex(item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                        _foreignKeysFinalIndex = _foreignKeysList.FindLastIndex(item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                    }

               }
                else
                {
                    // As we did not had a menu find, the values of the indexes must be -1 to identify that 
                    // there were no indexes available to this table based on how the routined is made. When 
                    // the person recover the CurrentForeignKeysList property, it will verify the valus of 
                    // this property and will instantiante a new empty array, otherwise it will return he subset 
                    // of the indexes used by the table.
                    _foreignKeysInitialIndex = -1;
                    _foreignKeysFinalIndex = -1;
                }
            }
            catch (Exception ex)
            {
                // Procedimento realizado, liberando a exception para cima
                throw ex;
            }
            finally
            {
                // Release resources
                GC.ReRegisterForFinalize(_tableIndex);
            }
        }
        /// <summary>
        /// Get the referencie indexes of the tables that are selected for import
        /// </summary>
        internal void GetReferenciedIndex(Int64 TableSchemaID, Int64 TableID)
        {
            Int32 _tableIndex = -1;

            try
            {
                // Instantiates the index list
                if (_indexesList == null)
                {
                    _indexesList = new List<CopyIndexes>();
                }

                // Verifica se a tabela existe
                _tableIndex = _tablesList.FindIndex(item => item.TableSchemaID == TableSchemaID && item.TableID == TableID);
                if (_tableIndex > -1)
                {
                    if (!_indexesList.Exists(item => item.SchemaID == TableSchemaID && item.TableID == TableID))
                    {
                        // Set the beginning of the indexes of this particular table
                        _indexInitialIndex = _indexesList.Count;
                        // Add the indexes
                        _indexesList.AddRange(CopyIndexes.Load(_temporaryFilesPath, _tablesList[_tableIndex].TableSchema, _tablesList[_tableIndex].TableName));
                        // Fix the tablename and schema on the indexes associated with this table
                        foreach (CopyIndexes _ciItem in _indexesList.FindAll(ciItem => ciItem.SchemaID == TableSchemaID && ciItem.TableID == TableID))
                        { 
                            _ciItem.TableSchema = _tablesList[_tableIndex].TableSchema;
                            _ciItem.TableName = _tablesList[_tableIndex].TableName;
                        }
                        // Evaluate if there was unsuccessful find operation of the summary. In other families, in case 
                        // there was no index/check/foreign key recovered from the database, the initial index value increased at the very 
                        // beginning of the routine must be fixed, otherwise the parameters will be available with reference to the next 
                        // table/schema, while no entries were included. I will illustrated with the example.
                        // Table1: 2 Indexes
                        // Table2: -1 Indexes
                        // Table3: 1 Indexes
                        // If I do not reset the initial index for the circumstances above, the screen will show 1 index for 
                        // the table1 with initial index 0 and final index 1; for the table2 will show 1 index with intial index 
                        // 1 and final index 1 (it considers that there was 1 index not shown in the previous table) and for 
                        // the table3 will show nothing.
                        if (_indexesList.Count == _indexInitialIndex)
                        {
                            _indexInitialIndex = -1;
                            _indexFinalIndex = -1;
                        }
                        else
                        {
                            // Since there was a change in the _indexesList will set the final index
                            _indexFinalIndex = _indexesList.Count - 1;
                        }
                    }
                    else 
                    {
                        // As there was indexes for this particularl tabel will just get the index information from there and continue.
                        _indexInitialIndex = _indexesList.FindIndex(item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                        _indexFinalIndex = _indexesList.FindLastIndex(item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                    }
                }
                else
                {
                    // As we did not had a menu find, the values of the indexes must be -1 to identify that 
                    // there were no indexes available to this table based on how the routined is made. When 
                    // the person recover the CurrentIndexesList property, it will verify the valus of 
                    // this property and will instantiante a new empty array, otherwise it will return he subset 
                    // of the indexes used by the table.
                    _indexInitialIndex = -1;
                    _indexFinalIndex = -1;
                }
            }
            catch (Exception ex)
            {
                // Procedimento realizado, liberando a exception para cima
                throw ex;
            }
            finally
            {
                // Release resources
                GC.ReRegisterForFinalize(_tableIndex);
            }
        }
        /// <summary>
        /// Moves to the CheckConstraintsPage
        /// </summary>
        internal void MoveToCheckContraintPage()
        {
            try
            {
                // Ensures that the windows will be shown updated
                OwnerFrame.Content = _checkConstraintsPage;
                // Ensures that the windows will be shown updated
                DoEvents();
            }
            catch (Exception ex)
            {
                // Let it pass trhough
                throw ex;
            }
        }
        /// <summary>
        /// Moves to the Foreign keys page
        /// </summary>
        internal void MoveToForeignKeysPage()
        {
            try
            {
                // Ensures that the windows will be shown updated
                OwnerFrame.Content = _foreignKeysPage;
                // Ensures that the windows will be shown updated
                DoEvents();
            }
            catch (Exception ex)
            {
                // Let it pass trhough
                throw ex;
            }
        }
        /// <summary>
        /// Moves to the Index page
        /// </summary>
        internal void MoveToIndexesPage()
        {
            try
            {
                // Ensures that the windows will be shown updated
                OwnerFrame.Content = _indexesPage;
                // Ensures that the windows will be shown updated
                DoEvents();
            }
            catch (Exception ex)
            {
                // Let it pass trhough
                throw ex;
            }
        }
        /// <summary>
        /// Moves to the table selection page.
        /// </summary>
        internal void MoveToTablesPage()
        {
            try
            {
                // Ensures that the windows will be shown updated
                OwnerFrame.Content = _tablesPage;
                // Ensures that the windows will be shown updated
                DoEvents();
            }
            catch (Exception ex)
            {
                // Let it pass trhough
                throw ex;
            }
        }
        /// <summary>
        /// Invert the selection of the check constraints, setting every to true or false.
        /// </summary>
        internal void SelectAllCheckConstraints(Boolean IsSelected)
        {
            try
            {
                // Make sure there is something to invert
                if (_tablesList != null)
                {
                    if (_tablesList.Count > 0)
                    {
                        // Goes trough the check constraints and momentarilly change it.
                        foreach (CopyTables _fkItem in _tablesList.FindAll(ctItem => ctItem.IsCheckConstraintsExisting))
                        { _fkItem.IncludeCheckConstraints = IsSelected; }
                    }
                }
            }
            catch (Exception )
            { }
        }
        /// <summary>
        /// Invert the selection of the foreign keys, setting every to true or false.
        /// </summary>
        internal void SelectAllForeignKeys(Boolean IsSelected)
        {
            try
            {
                // Make sure there is something to invert
                if (_tablesList != null)
                {
                    if (_tablesList.Count > 0)
                    {
                        // Goes trough the foreign keys and momentarilly change it.
                        foreach (CopyTables _fkItem in _tablesList.FindAll(ctItem => ctItem.IsForeingKeyExisting))
                        { _fkItem.IncludeForeignKeys = IsSelected; }
                    }
                }
            }
            catch (Exception )
            { }
        }
        /// <summary>
        /// Invert the selection of the indexes, setting every to true or false.
        /// </summary>
        internal void SelectAllIndexes(Boolean IsSelected)
        {
            try
            {
                // Make sure there is something to invert
                if (_tablesList != null)
                {
                    if (_tablesList.Count > 0)
                    {
                        // Goes trough the indexes and momentarilly change it.
                        foreach (CopyTables _fkItem in _tablesList.FindAll(ctItem => ctItem.IsIndexesExisting))
                        { _fkItem.IncludeIndex = IsSelected; }
                    }
                }
            }
            catch (Exception )
            { }
        }
        /// <summary>
        /// Invert ther table selection for insert operation
        /// </summary>
        internal void SelectAllInserts(Boolean IsSelected)
        {
            try
            {
                // Make sure there is something to invert
                if (_tablesList != null)
                {
                    if (_tablesList.Count > 0)
                    {
                        // Goes trough all tables and momentarilly reverse
                        foreach (CopyTables _item in _tablesList)
                        { _item.IsInsertRequired = IsSelected; }
                    }
                }
            }
            catch (Exception )
            { }
        }
        /// <summary>
        /// Invert ther table selection for update operation
        /// </summary>
        internal void SelectAllUpdates(Boolean IsSelected)
        {
            try
            {
                // Make sure there is something to invert
                if (_tablesList != null)
                {
                    if (_tablesList.Count > 0)
                    {
                        // Goes trough all tables and momentarilly reverse
                        foreach (CopyTables _item in _tablesList)
                        { _item.IsUpdateRequired = IsSelected; }
                    }
                }
            }
            catch (Exception )
            { }
        }
        /// <summary>
        /// Invert ther table selection for delete operation
        /// </summary>
        internal void SelectAllDeletes(Boolean IsSelected)
        {
            try
            {
                // Make sure there is something to invert
                if (_tablesList != null)
                {
                    if (_tablesList.Count > 0)
                    {
                        // Goes trough all tables and momentarilly reverse
                        foreach (CopyTables _item in _tablesList)
                        { _item.IsDeleteRequired = IsSelected; }
                    }
                }
            }
            catch (Exception )
            { }
        }
        /// <summary>
        /// Invert the selection of the check constraints, setting every to true or false.
        /// </summary>
        internal void SelectAllCurrentCheckConstraints(Boolean IsSelected)
        {
            try
            {
                // Make sure there is something to invert
                if (CurrentCheckConstraintsList != null)
                {
                    if (CurrentCheckConstraintsList.Count > 0)
                    {
                        // Goes trough the check constraints and momentarilly change it.
                        foreach (CopyCheckConstraints _fkItem in CurrentCheckConstraintsList)
                        { _fkItem.IsSelected = IsSelected; }
                    }
                }
            }
            catch (Exception )
            { }
        }
        /// <summary>
        /// Invert the selection of the foreign keys, setting every to true or false.
        /// </summary>
        internal void SelectAllCurrentForeignKeys(Boolean IsSelected)
        {
            try
            {
                // Make sure there is something to invert
                if (CurrentForeignKeysList != null)
                {
                    if (CurrentForeignKeysList.Count > 0)
                    {
                        // Goes trough the foreign keys and momentarilly change it.
                        foreach (CopyForeignKeys _fkItem in CurrentForeignKeysList)
                        { _fkItem.IsSelected = IsSelected; }
                    }
                }
            }
            catch (Exception )
            { }
        }
        /// <summary>
        /// Invert the selection of the indexes, setting every to true or false.
        /// </summary>
        internal void SelectAllCurrentIndexes(Boolean IsSelected)
        {
            try
            {
                // Make sure there is something to invert
                if (CurrentIndexesList != null)
                {
                    if (CurrentIndexesList.Count > 0)
                    {
                        // Goes trough the indexes and momentarilly change it.
                        foreach (CopyIndexes _iItem in CurrentIndexesList)
                        { _iItem.IsSelected = IsSelected; }
                    }
                }
            }
            catch (Exception )
            { }
        }
        #endregion Public Methods

        #region Stage Responsible Methods
        /// <summary>
        /// Creates the open file dialog to select the file for import.
        /// </summary>
        private void CreateOpenFileDialog()
        {
            try
            {
                // Cria o objeto do caixa de dialogo que será usada em todo o formulario
                _openFileDialog = new OpenFileDialog();
                _openFileDialog.Filter = "All MireRex Copy File Types|*.mmc;*.mec|MireRex Copy File (*.mmc)|*.mmc|MireRex Encrypted Copy File (*.mec)|*.mec";
                _openFileDialog.Title = "Select the Location";
                _openFileDialog.InitialDirectory = Constants.DesktopPath;
            }
            catch (Exception ex)
            {
                // Nivel mais alto da stack abortara o processamento
                throw ex;
            }
        }
        /// <summary>
        /// Create the assemby code
        /// </summary>
        private Boolean CreateAssemblies()
        {
            Boolean _returnValue = false;

            SqlConnection _connection = null;
            SqlCommand _command = null;
            
            try
            {
                // Allows for it to crash
                CreatingAssembliesMaximum = 1;
                CreatingAssembliesValue = 0;

                // There are assemblies?
                if (_assemblyList != null)
                {
                    // Is there any count?
                    if (_assemblyList.Count > 0)
                    {
                        // Configure the progress bar
                        CreatingAssembliesMaximum = _assemblyList.Count;

                        // Open teh connection
                        _connection = new SqlConnection(_connectionString);
                        _connection.Open();

                        // Create each assembly available
                        foreach (CopyAssemblies _currentAssembly in _assemblyList)
                        {
                            // Creates the assembly based on the information retrieved in the assembly file
                            _command = new SqlCommand(_assemblyCreateScript, _connection);
                            _command.CommandTimeout = 0;
                            _command.Parameters.AddWithValue("@assemblyName", _currentAssembly.AssemblyName);
                            _command.Parameters.AddWithValue("@assemblyData", _currentAssembly.BinaryContent);
                            _command.ExecuteNonQuery();
                            // Update progress
                            CreatingAssembliesValue++;
                        }

                        // Closes the connection with the target database
                        _connection.Close();
                        _connection.Dispose();
                    }
                }
                // Update progress
                CreatingAssembliesValue = CreatingAssembliesMaximum;
                // Status
                _returnValue = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closes and dispose the resources used on the method
                if (_command != null)
                {
                    _command.Dispose();
                }
                if (_connection != null)
                {
                    if (_connection.State != ConnectionState.Closed && _connection.State != ConnectionState.Broken)
                    {
                        _connection.Close();
                    }
                    _connection.Dispose();
                }
            }

            // Return tot he calling method
            return _returnValue;
        }
        /// <summary>
        /// Create the checkconstraint code based on the table schema and the table name. This script must not be run as temporary, as it will 
        /// check constraints the imported table.
        /// </summary>
        private Boolean CreateCheckConstraint(ref SqlConnection Connection, String TableSchema, String TableName)
        {
            // Status
            Boolean _blnReturn = false;
            // Current check constraint
            String _strCurrentIndexCode = null;
            // Create check constraint command
            SqlCommand _command = null;

            try
            {
                // Allows for it to crash
                CreatingCheckConstraintsMaximum = 1;
                CreatingCheckConstraintsValue = 0;

                // Creates the check constraints of the table
                if (_checkConstraintsList != null)
                {
                    // Instantiate
                    CreatingCheckConstraintsMaximum = _checkConstraintsList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected).Count; ;

                    // Generate the check constraints based on the information retrieved from the file
                    foreach (CopyCheckConstraints _ccItem in _checkConstraintsList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected))
                    {
                        // Create the current check constraint
                        _strCurrentIndexCode = string.Format(_createCheckConstraintScript, _ccItem.TableSchema, _ccItem.TableName, _ccItem.CheckConstraintName,
                            _ccItem.CheckConstraintDefinitionScript);

                        // Executes interpreted script
                        _command = new SqlCommand(_strCurrentIndexCode, Connection);
                        _command.CommandTimeout = 0;
                        _command.ExecuteNonQuery();

                        CreatingCheckConstraintsValue++;
                    }
                }

                // Update the progress
                CreatingCheckConstraintsValue = CreatingCheckConstraintsMaximum;

                // Status
                _blnReturn = true;
            }
            catch (Exception ex)
            {
                // All tries are going to be liberated to be managed above
                throw (ex);
            }
            finally
            {
                // Release resources
                if (_strCurrentIndexCode != null) { GC.ReRegisterForFinalize(_strCurrentIndexCode); }
                if (_command != null) { _command.Dispose();}
            }

            return _blnReturn;
        }
        /// <summary>
        /// Create the SQL data types needed
        /// </summary>
        private Boolean CreateDataTypes()
        {
            Boolean _returnValue = false;

            SqlConnection _connection = null;
            SqlCommand _command = null;

            try
            {
                // Allows for it to crash
                CreatingDataTypesMaximum = 1;
                CreatingDataTypesValue = 0;

                // There are Datatypes?
                if (_typeList != null)
                {
                    // Is there any count?
                    if (_typeList.Count > 0)
                    {
                        // Configure the progress bar
                        CreatingDataTypesMaximum = _typeList.Count;

                        // Open teh connection
                        _connection = new SqlConnection(_connectionString);
                        _connection.Open();

                        // Create each data type available
                        foreach (DataType _currentType in _typeList)
                        {
                            if (_currentType.IsUserDefinedType && !_currentType.IsAssemblyType)
                            {
                                // Creates the USER TYPES the sql type (NOT A .NET DEFINED TYPE)
                                _command = new SqlCommand(_currentType.CreateBasedDataTypeScript, _connection);
                                _command.CommandTimeout = 0;
                                _command.ExecuteNonQuery();
                            }
                            if (_currentType.IsAssemblyType && !_currentType.IsMicrosoftAssemblyType)
                            {
                                // Creates the .NET DEFINED TYPES the sql type (NOT A MICROSOFT ASSEMBLY TYPE)
                                _command = new SqlCommand(_currentType.GetCreateAssemblyTypeScript(_dataTypeAssemblyList), _connection);
                                _command.CommandTimeout = 0;
                                _command.ExecuteNonQuery();
                            }
                            // Update progress
                            CreatingDataTypesValue++;
                        }

                        // Closes the connection with the target database
                        _connection.Close();
                        _connection.Dispose();
                    }
                }
                // Update progress
                CreatingDataTypesValue = CreatingDataTypesMaximum;
                // Status
                _returnValue = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closes and dispose the resources used on the method
                if (_command != null)
                {
                    _command.Dispose();
                }
                if (_connection != null)
                {
                    if (_connection.State != ConnectionState.Closed && _connection.State != ConnectionState.Broken)
                    {
                        _connection.Close();
                    }
                    _connection.Dispose();
                }
            }

            // Return tot he calling method
            return _returnValue;
        }
        /// <summary>
        /// Uses the dependentObject list to create the code of the functions that do not exist in the target database
        /// </summary>
        private Boolean CreateDependentFunctions(ref SqlConnection Connection, Int64 TableSchemaID, Int64 TableID)
        {
            // Status
            Boolean _blnReturn = false;
            // Create function command
            SqlCommand _command = null;

            try
            {
                // Allows for it to crash
                CreatingDependentFunctionsMaximum = _tableFunctionDependenciesList.FindAll(item => item.TableSchemaID == TableSchemaID && item.TableID == TableID && !item.IsFunctionExisting).Count;
                CreatingDependentFunctionsValue = 0;

                // Create the functions
                foreach (CopyTableFunctionDependencies _ctfd in _tableFunctionDependenciesList.FindAll(item => item.TableSchemaID == TableSchemaID && item.TableID == TableID && !item.IsFunctionExisting))
                {

                    foreach (CopyFunctionCode _currentfunction in _functionCodeList.FindAll(fcItem => fcItem.TableFunctionDependencyID == _ctfd.TableFunctionDependencyID))
                    {
                        // Creates the function, by executing the scrip based on the SQL command requirements
                        _command = new SqlCommand(_currentfunction.FunctionCode, Connection);
                        _command.CommandTimeout = 0;
                        _command.ExecuteNonQuery();
                    }
                    // Update the progress
                    CreatingDependentFunctionsValue++;
                }

                // Update the progress
                CreatingDependentFunctionsValue = CreatingDependentFunctionsMaximum;

                // Status
                _blnReturn = true;
            }
            catch (Exception ex)
            {
                // All tries are going to be liberated to be managed above
                throw (ex);
            }
            finally
            {
                // Release resources.
                if (_command != null) {_command.Dispose();}
            }

            return _blnReturn;
        }
        /// <summary>
        /// Create the foreign keys based on the columns
        /// </summary>
        private Boolean CreateForeingKeys(ref SqlConnection Connection, String TableSchema, String TableName)
        {
            // Status
            Boolean _blnReturn = false;
            // Fist column separation condition
            StringBuilder _colCondFirst = null;
            // Second column separation condition
            StringBuilder _colCondSecond = null;
            // First column separation condition
            StringBuilder _refColCondFirst = null;
            // Second column separation condition
            StringBuilder _refColCondSecond = null;
            // current foreign Key code
            StringBuilder _strFKCode = null;
            // Columns loop index count
            Int64 _lngIndexColCount = 0;
            // Create foreign key command
            SqlCommand _command = null;

            // Creates the foreighn key code code
            try
            {
                // Allows for it to crash
                CreatingForeingKeysMaximum = 1;
                CreatingForeingKeysValue = 0;

                // Creates the foreign keys of the table
                if (_foreignKeysList != null && _foreignKeysColumnsList != null)
                {
                    // Creates the string builders
                    _colCondFirst = new StringBuilder();
                    _colCondSecond = new StringBuilder();
                    _refColCondFirst = new StringBuilder();
                    _refColCondSecond = new StringBuilder();
                    _strFKCode = new StringBuilder();

                    // Instantiate the progress bar
                    CreatingForeingKeysMaximum = _foreignKeysList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected).Count;
                    
                    foreach (CopyForeignKeys _cFK in _foreignKeysList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected))
                    {
                        // Reset the column indexes count
                        _lngIndexColCount = 0; ;

                        // Reset the column definition
                        _colCondFirst.Clear();
                        _colCondSecond.Clear();
                        _refColCondFirst.Clear();
                        _refColCondSecond.Clear();

                        // creat the current forein key columns
                        foreach (CopyForeignKeysColumns _cFKC in _foreignKeysColumnsList.FindAll(cFKCItem => cFKCItem.TableSchema == _cFK.TableSchema && cFKCItem.TableName == _cFK.TableName && cFKCItem.ForeignKeyID == _cFK.ForeignKeyID))
                        {
                            if (_colCondFirst.ToString().Length > 0)
                            { _colCondFirst.Append(", "); }
                            _colCondFirst.Append(QuoteLiteral(_cFKC.ColumnName));

                            if (_colCondSecond.ToString().Length > 0)
                            { _colCondSecond.Append(", "); }
                            _colCondSecond.Append(QuoteLiteral(_cFKC.ReferentiedColumnName));

                            if (_refColCondFirst.ToString().Length > 0)
                            { _refColCondFirst.Append(", "); }
                            _refColCondFirst.Append(QuoteIdentifier(_cFKC.ColumnName));

                            if (_refColCondSecond.ToString().Length > 0)
                            { _refColCondSecond.Append(", "); }
                            _refColCondSecond.Append(QuoteIdentifier(_cFKC.ReferentiedColumnName));

                            // Update the column indexes 
                            _lngIndexColCount++;
                        }
                        // In case there are not columns in the foreign keys
                        if (_colCondFirst.ToString().Trim().Length == 0)
                        { _colCondFirst.Append("''"); }
                        if (_colCondSecond.ToString().Trim().Length == 0)
                        { _colCondSecond.Append("''"); }

                        // Create the scripted code for the foreign key
                        _strFKCode.Clear();
                        _strFKCode.AppendFormat(_createForeignKeyScript, _cFK.TableSchema, _cFK.TableName, _cFK.ReferentiedTableSchema, _cFK.ReferentiedTableName, _cFK.ForeignKeyName,
                            _colCondFirst.ToString(), _colCondSecond.ToString(), _refColCondFirst.ToString(), _refColCondSecond.ToString(), _lngIndexColCount, _cFK.NoCheckScript, _cFK.DeleteCascadeScript, _cFK.UpdateCascadeScript);

                        // Creates the sql command to execute the script
                        _command = new SqlCommand(_strFKCode.ToString(), Connection);
                        _command.CommandTimeout = 0;
                        _command.ExecuteNonQuery();

                        // Update progress
                        CreatingForeingKeysValue++;
                    }
                }

                // Update the progress
                CreatingForeingKeysValue = CreatingForeingKeysMaximum;

                // Status
                _blnReturn = true;
            }
            catch (Exception ex)
            {
                // All tries are going to be liberated to be managed above
                throw (ex);
            }
            finally
            {
                // Release resources
                if (_colCondFirst != null) { GC.ReRegisterForFinalize(_colCondFirst); }
                if (_colCondSecond != null) { GC.ReRegisterForFinalize(_colCondSecond); }
                if (_refColCondFirst != null) { GC.ReRegisterForFinalize(_refColCondFirst); }
                if (_refColCondSecond != null) { GC.ReRegisterForFinalize(_refColCondSecond); }
                if (_strFKCode != null) { GC.ReRegisterForFinalize(_strFKCode); }
                GC.ReRegisterForFinalize(_lngIndexColCount);
                if (_command != null) { _command.Dispose();}
            }

            return _blnReturn;
        }
        /// <summary>
        /// Create the indexes based on the columns
        /// </summary>
        private Boolean CreateIndexes(ref SqlConnection Connection, String TableSchema, String TableName)
        {
            // Status
            Boolean _blnReturn = false;
            // Columns list
            StringBuilder _columnsList = null;
            // Included columns list
            StringBuilder _includeColumnsF = null;
            // Key columns list
            StringBuilder _columnsListF = null;
            // String with current index code
            StringBuilder _strCurrentIndexCode = null;
            // Holds the filter definition in the case that this index have one
            String _strfilter = null;
            // Indicator of index column index count
            Int64 _lngIndexColCount = 0;
            // The create index command
            SqlCommand _command = null;

            // Create the creation code of the indexes
            try
            {
                // Allows for it to crash
                CreatingIndexesMaximum = 1;
                CreatingIndexesValue = 0;


                // Creates the indexes of the table
                if (_indexesList != null && _indexesColumnsList != null)
                {
                    // Creates the string builders
                    _columnsList = new StringBuilder();
                    _includeColumnsF = new StringBuilder();
                    _columnsListF = new StringBuilder();
                    _strCurrentIndexCode = new StringBuilder();
                    _lngIndexColCount = 0;

                    // Instantiate the progress bar
                    CreatingIndexesMaximum = _indexesList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected).Count;

                    // Create the indexes based on the file information
                    foreach (CopyIndexes _ci in _indexesList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected))
                    {
                        // Reset the index indexes count
                        _lngIndexColCount = 0;
                        // Selects the filter definitions if there is one
                        if (_ci.IsFilterExisting)
                        { _strfilter = _ci.FilterDefinitionScript; }
                        else
                        { _strfilter = null; }

                        // Reset the index columns
                        _columnsList.Clear();
                        _includeColumnsF.Clear();
                        _columnsListF.Clear();

                        // creat the current index columns
                        foreach (CopyIndexesColumns _cic in _indexesColumnsList.FindAll(cicItem => cicItem.TableSchema == _ci.TableSchema && cicItem.TableName == _ci.TableName && cicItem.IndexID == _ci.IndexID))
                        {

                            if (_columnsList.ToString().Length > 0)
                            { _columnsList.Append(", "); }
                            _columnsList.Append(QuoteLiteral(_cic.ColumnName));

                            if (!_cic.IsIncludedColumn)
                            {
                                if (_columnsListF.ToString().Length > 0)
                                { _columnsListF.Append(", "); }
                                _columnsListF.Append(QuoteIdentifier(_cic.ColumnName));
                            }
                            if(_cic.IsIncludedColumn)
                            {
                                if (_includeColumnsF.ToString().Length > 0)
                                { _includeColumnsF.Append(", "); }
                                _includeColumnsF.Append(QuoteIdentifier(_cic.ColumnName));
                            }

                            // Update the column indexes 
                            _lngIndexColCount++;
                        }

                        // In case there are not columns in the index
                        if (_columnsList.ToString().Trim().Length == 0)
                        { _columnsList.Append("''"); }

                        // Create the scripted code for the index
                        _strCurrentIndexCode.Clear();
                        _strCurrentIndexCode.AppendFormat(_createIndexScript, _ci.TableSchema, _ci.TableName, _ci.IsUnique ? 1 : 0, _ci.IndexName, _columnsList.ToString(), _columnsListF.ToString(), _lngIndexColCount, 
                            (_includeColumnsF.ToString().Trim().Length > 0)? String.Format(" INCLUDE({0})",_includeColumnsF.ToString()): "", 
                            (!String.IsNullOrEmpty(_strfilter)? String.Format(" WHERE {0}", _strfilter) : ""));

                        // Creates the sql command to execute the script
                        _command = new SqlCommand(_strCurrentIndexCode.ToString(), Connection);
                        _command.CommandTimeout = 0;
                        _command.ExecuteNonQuery();

                        CreatingIndexesValue++;
                    }
                }

                // Update the progress
                CreatingIndexesValue = CreatingIndexesMaximum;

                // Status
                _blnReturn = true;
            }
            catch (Exception ex)
            {
                // All tries are going to be liberated to be managed above
                throw (ex);
            }
            finally
            {
                // Release resources
                if (_columnsList != null) { GC.ReRegisterForFinalize(_columnsList); }
                if (_columnsListF != null) { GC.ReRegisterForFinalize(_columnsListF); }
                if (_strCurrentIndexCode != null) { GC.ReRegisterForFinalize(_strCurrentIndexCode); }
                GC.ReRegisterForFinalize(_lngIndexColCount);
                if (_command != null) { _command.Dispose();}
                if (_includeColumnsF != null) { GC.ReRegisterForFinalize(_includeColumnsF); }
                if (_strfilter != null) { GC.ReRegisterForFinalize(_strfilter); }
            }

            return _blnReturn;
        }
        /// <summary>
        /// Crete the primary key code based on the table schema and the table name. 
        /// </summary>
        private Boolean CreatePrimaryKey(ref SqlConnection Connection, String TableSchema, String TableName)
        {
            // Status
            Boolean _blnReturn = false;
            // Create primary key command
            SqlCommand _command = null;

            try
            {
                // Allows for it to crash
                CreatingPrimaryKeyMaximum = 1;
                CreatingPrimaryKeyValue = 0;

                // Creates the scirpt for the primary key
                _command = new SqlCommand(CopyPrimaryKey.GetCreatePrimaryKeyScript(_primaryKeyList, TableSchema, TableName, _primaryKeyCreateScript), Connection);
                _command.CommandTimeout = 0;
                _command.ExecuteNonQuery();

                // Update progress
                CreatingPrimaryKeyValue = CreatingPrimaryKeyMaximum;

                // Status
                _blnReturn = true;
            }
            catch( Exception ex)
            { 
                // All tries are going to be liberated to be managed above
                throw(ex);
            }
            finally
            {
                if (_command != null) {_command.Dispose();}
            }

            return _blnReturn;
        }
        /// <summary>
        /// Create the file temporary folder to create before used as decompression folder.
        /// </summary>
        private void CreateTemporaryDirectory()
        {
            try
            {
                // Every copy operation will have a unique temporary file for organization purpose, mainly to decrypt 
                // all the files at once because I know that sometimes the person may access the folder when the processing operation is running.
                _temporaryFilesPath = Path.Combine(Constants.TemporaryPath, string.Format("Paste_{0:yyyy-MM-dd_HH-mm-ss-fff}", _currentTime));
                // verify if the folder has already ben erased and then recreates it.
                if (!Directory.Exists(_temporaryFilesPath)) { Directory.CreateDirectory(_temporaryFilesPath); }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Create the schema metadata based on the collection of schema read from the file.
        /// </summary>
        private Boolean CreateSchemas()
        {
            Boolean _returnValue = false;

            SqlConnection _connection = null;
            SqlCommand _command = null;

            try
            {
                // Allows for it to crash
                CreatingSchemasMaximum = 1;
                CreatingSchemasValue = 0;

                // There are schemas?
                if (_schemaList != null)
                {
                    // Is there any count?
                    if (_schemaList.Count > 0)
                    {
                        // Configure the progress bar
                        CreatingSchemasMaximum = _schemaList.Count;

                        // Open teh connection
                        _connection = new SqlConnection(_connectionString);
                        _connection.Open();

                        // Create each schema available
                        foreach (Schema _currentSchema in _schemaList)
                        {
                            // Creates the schema based on the information retrieved in the schema file
                            _command = new SqlCommand(_currentSchema.CreateScript, _connection);
                            _command.CommandTimeout = 0;
                            _command.ExecuteNonQuery();
                            // Update progress
                            CreatingSchemasValue++;
                        }

                        // Closes the connection with the target database
                        _connection.Close();
                        _connection.Dispose();
                    }
                }
                // Update progress
                CreatingSchemasValue = CreatingSchemasMaximum;
                // Status
                _returnValue = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closes and dispose the resources used on the method
                if (_command != null)
                {
                    _command.Dispose();
                }
                if (_connection != null)
                {
                    if (_connection.State != ConnectionState.Closed && _connection.State != ConnectionState.Broken)
                    {
                        _connection.Close();
                    }
                    _connection.Dispose();
                }
            }

            // Return tot he calling method
            return _returnValue;
        }
        /// <summary>
        /// Create the temporary table to hold the imported data
        /// </summary>
        private Boolean CreateTemporaryTable(ref SqlConnection Connection, String CreateTableScript)
        {
            Boolean _returnValue = false;
            
            SqlCommand _command = null;

            try
            {
                // Allows for it to crash
                CreatingTemporaryTableMaximum = 1;
                CreatingTemporaryTableValue = 0;

                _command = new SqlCommand(CreateTableScript, Connection);
                _command.CommandTimeout = 0;
                _command.ExecuteNonQuery();

                // Update progress
                CreatingTemporaryTableValue = CreatingTemporaryTableMaximum;
                // Status
                _returnValue = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (_command != null)
                {
                    _command.Dispose();
                }
            }

            // Return tot he calling method
            return _returnValue;
        }
        /// <summary>
        /// Method to call the decompression classes
        /// </summary>
        private Boolean DecompressFile()
        {
            Boolean _returnValue = false;

            ZipCompressor _compressor = null;

            try
            {
                // Initialized the progress bar indicator base it on the default behavior
                _loadingStatusPage.DecompressionProgressMaximum = 1;
                _loadingStatusPage.DecompressionProgressValue = 0;
                DoEvents();

                _compressor = new ZipCompressor();
                _returnValue = _compressor.Decompress(FileForDecompressing, _temporaryFilesPath, true);

                _loadingStatusPage.DecompressionProgressValue = _loadingStatusPage.DecompressionProgressMaximum;
                DoEvents();

                // If ther is no exception let's believe that this worked as expected
                _returnValue = true;
            }
            catch (Exception)
            {
                // I really do not care with the error!
                _returnValue = false;
            }
            finally
            {
                if (_compressor != null) { _compressor.Dispose();}
            }

            // Finally returns the value informed from the method
            return _returnValue;
        }
        /// <summary>
        /// Delete the temporary files created by the import
        /// </summary>
        private void DeleteTemporaryFiles()
        {
            try
            {
                if (Directory.Exists(_temporaryFilesPath)) { Directory.Delete(_temporaryFilesPath, true); }
                if (IsFileEncrypted)
                {
                    if (File.Exists(FileForDecompressing))
                    { File.Delete(FileForDecompressing); }
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Method to decrypt the copy file, if necessary
        /// </summary>
        private Boolean DecryptFile()
        {
            Boolean _returnValue = false;

            Encrypter _encrypter = null;

            try
            {
                // Initialized the progress bar indicator base it on the default behavior
                _loadingStatusPage.DecriptionProgressMaximum = 1;
                _loadingStatusPage.DecriptionProgressValue = 0;
                DoEvents();

                _encrypter = new Encrypter();
                _encrypter.DecryptionStatus += new Encrypter.DecryptionStatusEvent(OnDecryptionStatus);
                _encrypter.DecryptFile(FileLocation, FileForDecompressing, EncryptionPassword);

                _loadingStatusPage.DecriptionProgressValue = _loadingStatusPage.DecriptionProgressMaximum;
                DoEvents();

                // If ther is no exception let's believe that this worked as expected
                _returnValue = true;
            }
            catch (Exception)
            {
                // I really do not care with the error!
                _returnValue = false;
            }
            finally
            {
                if (_encrypter != null) { _encrypter.Dispose();}
            }

            // Finally returns the value informed from the method
            return _returnValue;
        }
        /// <summary>
        /// This ,menthod will desimplified the current file by changing the columns that references the other file items ID's with the actual schema, table, and column information.
        /// </summary>
        private Boolean DesimplifyingFiles()
        {
            // Status to be returned inicialized with false
            Boolean _blnReturn = false;

            try
            {
                // Total count
                DesimplifyingFilesMaximum = 8;
                DesimplifyingFilesValue = 0;

                // Schema reference
                _blnReturn = DesimplifyingSchemaID();
                // Update progress bar
                DesimplifyingFilesValue += 1;
                if (_blnReturn)
                {
                    _blnReturn = DesimplifyingDataTypeID();
                    // Update progress bar
                    DesimplifyingFilesValue += 1;
                }
                if (_blnReturn)
                {
                    _blnReturn = DesimplifyingAssemblyID();
                    // Update progress bar
                    DesimplifyingFilesValue += 1;
                }
                if (_blnReturn)
                {
                    _blnReturn = DesimplifyingTableID();
                    // Update progress bar
                    DesimplifyingFilesValue += 1;
                }
                if (_blnReturn)
                {
                    _blnReturn = DesimplifyingFunctionID();
                    // Update progress bar
                    DesimplifyingFilesValue += 1;
                }
                if (_blnReturn)
                {
                    _blnReturn = DesimplifyingColumnID();
                    // Update progress bar
                    DesimplifyingFilesValue += 1;
                }
                if (_blnReturn)
                {
                    _blnReturn = DesimplifyingIndexID();
                    // Update progress bar
                    DesimplifyingFilesValue += 1;
                }
                if (_blnReturn)
                {
                    _blnReturn = DesimplifyingForeignKeysID();
                    // Update progress bar
                    DesimplifyingFilesValue += 1;
                }

                // END
                if (_blnReturn)
                {
                    // Sometimes, some progress is marginaly not correct
                    DesimplifyingFilesValue = DesimplifyingFilesMaximum;
                    _blnReturn = true;
                }
            }
            catch (Exception ex)
            {
                _blnReturn = false;
                ErrorMessages += ex.Message;
            }

            return _blnReturn;
        }
        /// <summary>
        /// This method replaces all references to assemblies with its name based on the reference in which the assembly is use
        /// </summary>
        private Boolean DesimplifyingAssemblyID()
        {
            Boolean _blnReturn = false;
            try
            {
                // Goes trough all assemblies
                foreach (CopyAssemblies _caAssemblyFile in _assemblyList)
                {
                    // GOes trough the data types... this method is too generic... ya!
                    foreach (CopyDataTypeAssembly _current in _dataTypeAssemblyList.FindAll(item => item.AssemblyID == _caAssemblyFile.AssemblyID))
                    {
                        _current.AssemblyName = _caAssemblyFile.AssemblyName;
                    }
                }
                _blnReturn = true;
            }
            catch (Exception)
            {
                _blnReturn = false;
            }

            return _blnReturn;
        }
        /// <summary>
        /// This method replaces all references to columns with its schema and name based on the reference in which the tablle is use
        /// </summary>
        private Boolean DesimplifyingColumnID()
        {
            Boolean _blnReturn = false;
            try
            {
                // Goes trough all columns
                foreach (CopyTablesColumns _tcColFile in _tablesColumnsList)
                {
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyPrimaryKey _current in _primaryKeyList.FindAll(item => item.SchemaID == _tcColFile.SchemaID && item.TableID == _tcColFile.TableID && item.ColumnID == _tcColFile.ColumnID))
	                {
                        _current.ColumnName = _tcColFile.ColumnName;
	                }

                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyIndexesColumns _current in _indexesColumnsList.FindAll(item => item.SchemaID == _tcColFile.SchemaID && item.TableID == _tcColFile.TableID && item.ColumnID == _tcColFile.ColumnID))
	                {
                        _current.ColumnName = _tcColFile.ColumnName;
	                }
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyForeignKeysColumns _current in _foreignKeysColumnsList.FindAll(item => item.SchemaID == _tcColFile.SchemaID && item.TableID == _tcColFile.TableID && item.ColumnID == _tcColFile.ColumnID))
	                {
                        _current.ColumnName = _tcColFile.ColumnName;
	                }
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyForeignKeysColumns _current in _foreignKeysColumnsList.FindAll(item => item.ReferentiedSchemaID == _tcColFile.SchemaID && item.ReferentiedTableID == _tcColFile.TableID && item.ReferentiedColumnID == _tcColFile.ColumnID))
	                {
                        _current.ReferentiedColumnName = _tcColFile.ColumnName;
	                }
                }
                _blnReturn = true;
            }
            catch (Exception)
            {
                _blnReturn = false;
            }

            return _blnReturn;
        }
        /// <summary>
        /// This method replaces all references to data type withe the data type object with its custom version and the assembly object that originated it.
        /// Until it was written: DataType, CustomDataType, Assembly (CLR)
        /// After it was written: DataType, destination assembly name, custom DataTypeSchema, DataTypeName (if it is a .NET object)
        /// </summary>
        private Boolean DesimplifyingDataTypeID()
        {
            Boolean _blnReturn = false;
            try
            {
                // Goes trough all datatypes
                foreach (DataType _datatypeFile in _typeList)
                {
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyTablesColumns _current in _tablesColumnsList.FindAll(item => item.DataTypeSchemaID == _datatypeFile.DataTypeSchemaID && item.DataTypeID == _datatypeFile.DataTypeID))
	                {
                        _current.DataTypeSchemaName = _datatypeFile.DataTypeSchema;
                        _current.DataTypeName = _datatypeFile.DataTypeName;
                        _current.CopyDataType = _datatypeFile.CopyDataType;
                        if (_datatypeFile.IsUserDefinedType && !_datatypeFile.IsAssemblyType && !_datatypeFile.IsMicrosoftAssemblyType)
                        { _current.IsColumnDataTypeUserDefined = true; }
                        if (_datatypeFile.IsUserDefinedType && _datatypeFile.IsAssemblyType && !_datatypeFile.IsMicrosoftAssemblyType)
                        { _current.IsColumnDataTypeAssemblyTypeNonMicrosoft = true; }
	                }
                    // Goes trough the assemblies
                    foreach (CopyDataTypeAssembly _current in _dataTypeAssemblyList.FindAll(item => item.DataTypeSchemaID == _datatypeFile.DataTypeSchemaID && item.DataTypeID == _datatypeFile.DataTypeID))
	                {
                        _current.DataTypeSchemaName = _datatypeFile.DataTypeSchema;
                        _current.DataTypeName = _datatypeFile.DataTypeName;
	                }
                }
                _blnReturn = true;
            }
            catch (Exception)
            {
                _blnReturn = false;
            }

            return _blnReturn;
        }
        /// <summary>
        /// This method replaces all references to foreign keys with its name based on the reference in which the tablle is use
        /// </summary>
        private Boolean DesimplifyingForeignKeysID()
        {
            Boolean _blnReturn = false;
            try
            {
                // Goes trough all foreign keys
                foreach (CopyForeignKeys _fkFile in _foreignKeysList)
                {
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyForeignKeysColumns _current in _foreignKeysColumnsList.FindAll(item => item.SchemaID == _fkFile.SchemaID && item.TableID == _fkFile.TableID && item.ForeignKeyID == _fkFile.ForeignKeyID))
                    {
                        _current.ForeignKeyName = _fkFile.ForeignKeyName;
                    }
                }
                _blnReturn = true;
            }
            catch (Exception)
            {
                _blnReturn = false;
            }

            return _blnReturn;
        }
        /// <summary>
        /// This method replaces all references to functions/procedures with its schema and name based on the reference in which the tablle is use
        /// </summary>
        private Boolean DesimplifyingFunctionID()
        {
            Boolean _blnReturn = false;
            try
            {
                // Goes trough all DATA OBJECTS
                foreach (CopyTableFunctionDependencies _dependentObject in _tableFunctionDependenciesList)
                {
                    // GOes trough the DATA OBJECT REFERENCIES... this method is too generic... ya!
                    foreach (CopyFunctionCode _current in _functionCodeList.FindAll(item => item.TableFunctionDependencyID == _dependentObject.TableFunctionDependencyID))
	                {
                        _current.FunctionName = _dependentObject.FunctionName;
                        _current.FunctionSchema = _dependentObject.FunctionSchema;
	                }
                }
                _blnReturn = true;
            }
            catch (Exception)
            {
                _blnReturn = false;
            }

            return _blnReturn;
        }
        /// <summary>
        /// This method replaces all references to index with its schema and name based on the reference in which the tablle is use
        /// </summary>
        private Boolean DesimplifyingIndexID()
        {
            Boolean _blnReturn = false;
            try
            {
                // Goes trough all index
                foreach (CopyIndexes _cIndex in _indexesList)
                {
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyIndexesColumns _current in _indexesColumnsList.FindAll(item => item.SchemaID == _cIndex.SchemaID && item.TableID == _cIndex.TableID && item.IndexID == _cIndex.IndexID))
	                {
                        _current.IndexName = _cIndex.IndexName;
	                }
                }
                _blnReturn = true;
            }
            catch (Exception)
            {
                _blnReturn = false;
            }

            return _blnReturn;
        }
        /// <summary>
        /// This method replaces all references to schemas with its name based on the reference in which the tablle is use
        /// Until it was written: Table/Foreign Key/primary Keys/Column/DataType/Procedure = On Definition (With SchemaID), Original Schema/ Schema table
        /// After it was written: Table/Foreign Key/primary Keys/Column/DataType/Procedure = On Definition (With SchemaID), Original Schema/ Schema table + Schema name
        /// </summary>
        private Boolean DesimplifyingSchemaID()
        {
            Boolean _blnReturn = false;
            try
            {
                // Goes trough all schemas
                foreach (Schema _current in _schemaList)
                {
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyTables _tFile in _tablesList.FindAll(item => item.TableSchemaID == _current.SchemaID))
	                {
                        _tFile.TableSchema = _current.SchemaName;
	                }
                    // GOes trough the standalone tables columns... this method is too generic... ya!
                    foreach (CopyTablesColumns _tcFile in _tablesColumnsList.FindAll(item => item.DataTypeSchemaID == _current.SchemaID))
	                {
                        _tcFile.DataTypeSchemaName = _current.SchemaName;
	                }
                    // GOes trough the data types... this method is too generic... ya!
                    foreach (DataType _dtFile in _typeList.FindAll(item => item.DataTypeSchemaID == _current.SchemaID))
	                {
                        _dtFile.DataTypeSchema = _current.SchemaName;
	                }
                    // GOes trough the function dependencies... this method is too generic... ya!
                    foreach (CopyTableFunctionDependencies _doFile in _tableFunctionDependenciesList.FindAll(item => item.TableSchemaID == _current.SchemaID))
	                {
                        _doFile.TableSchema = _current.SchemaName;
	                }
                    // GOes trough the function dependencies... this method is too generic... ya!
                    foreach (CopyTableFunctionDependencies _doFile in _tableFunctionDependenciesList.FindAll(item => item.FunctionSchemaID == _current.SchemaID))
	                {
                        _doFile.FunctionSchema = _current.SchemaName;
	                }
                }
                _blnReturn = true;
            }
            catch (Exception)
            {
                _blnReturn = false;
            }

            return _blnReturn;
        }
        /// <summary>
        /// This method replaces all references to tables with its schema and name based on the reference in which the tablle is use
        /// </summary>
        private Boolean DesimplifyingTableID()
        {
            Boolean _blnReturn = false;
            try
            {
                // Goes trough tables
                foreach (CopyTables _cCurrentTable in _tablesList)
                {
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyIndexes _current in _indexesList.FindAll(item => item.SchemaID == _cCurrentTable.TableSchemaID && item.TableID == _cCurrentTable.TableID))
	                {
                        _current.TableSchema = _cCurrentTable.TableSchema;
                        _current.TableName = _cCurrentTable.TableName;
	                }
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyForeignKeys _current in _foreignKeysList.FindAll(item => item.SchemaID == _cCurrentTable.TableSchemaID && item.TableID == _cCurrentTable.TableID))
	                {
                        _current.TableSchema = _cCurrentTable.TableSchema;
                        _current.TableName = _cCurrentTable.TableName;
	                }
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyForeignKeys _current in _foreignKeysList.FindAll(item => item.ReferentiedSchemaID == _cCurrentTable.TableSchemaID && item.ReferentiedTableID == _cCurrentTable.TableID))
	                {
                        _current.ReferentiedTableSchema = _cCurrentTable.TableSchema;
                        _current.ReferentiedTableName = _cCurrentTable.TableName;
	                }
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyCheckConstraints _current in _checkConstraintsList.FindAll(item => item.SchemaID == _cCurrentTable.TableSchemaID && item.TableID == _cCurrentTable.TableID))
	                {
                        _current.TableSchema = _cCurrentTable.TableSchema;
                        _current.TableName = _cCurrentTable.TableName;
	                }
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyPrimaryKey _current in _primaryKeyList.FindAll(item => item.SchemaID == _cCurrentTable.TableSchemaID && item.TableID == _cCurrentTable.TableID))
	                {
                        _current.TableSchema = _cCurrentTable.TableSchema;
                        _current.TableName = _cCurrentTable.TableName;
	                }
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyTablesColumns _current in _tablesColumnsList.FindAll(item => item.SchemaID == _cCurrentTable.TableSchemaID && item.TableID == _cCurrentTable.TableID))
	                {
                        _current.TableSchema = _cCurrentTable.TableSchema;
                        _current.TableName = _cCurrentTable.TableName;
	                }
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyIndexesColumns _current in _indexesColumnsList.FindAll(item => item.SchemaID == _cCurrentTable.TableSchemaID && item.TableID == _cCurrentTable.TableID))
	                {
                        _current.TableSchema = _cCurrentTable.TableSchema;
                        _current.TableName = _cCurrentTable.TableName;
	                }
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyForeignKeysColumns _current in _foreignKeysColumnsList.FindAll(item => item.SchemaID == _cCurrentTable.TableSchemaID && item.TableID == _cCurrentTable.TableID))
	                {
                        _current.TableSchema = _cCurrentTable.TableSchema;
                        _current.TableName = _cCurrentTable.TableName;
	                }
                    // GOes trough the tables... this method is too generic... ya!
                    foreach (CopyForeignKeysColumns _current in _foreignKeysColumnsList.FindAll(item => item.ReferentiedSchemaID == _cCurrentTable.TableSchemaID && item.ReferentiedTableID == _cCurrentTable.TableID))
	                {
                        _current.ReferentiedTableSchema = _cCurrentTable.TableSchema;
                        _current.ReferentiedTableName = _cCurrentTable.TableName;
	                }
                }
                _blnReturn = true;
            }
            catch (Exception)
            {
                _blnReturn = false;
            }

            return _blnReturn;
        }
        /// <summary>
        /// Method to execute the Winforms DOEvents(...) method called to
        /// redraw the windows in the compiler waitting period)
        /// </summary>
        private void DoEvents()
        {
            try
            {
                WF.Application.DoEvents();
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Drop the temporary table created to insert the data into the database
        /// </summary>
        private Boolean DropTemporaryTable(ref SqlConnection Connection, String DropTableScript)
        {
            Boolean _returnValue = false;

            SqlCommand _command = null;

            try
            {
                // If there is nothing to do, really...
                if (!string.IsNullOrEmpty(DropTableScript))
                {
                    _command = new SqlCommand(DropTableScript, Connection);
                    _command.CommandTimeout = 0;
                    _command.ExecuteNonQuery();
                }

                // Status
                _returnValue = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (_command != null)
                {
                    _command.Dispose();
                }
            }

            // Return tot he calling method
            return _returnValue;
        }
        /// <summary>
        /// Based on the selected tables to import, gets the functions the tables is reference to
        /// </summary>
        private Boolean GetDependentFunctionsPresent()
        {
            // Inicialization of the status as false
            Boolean _returnValue = false;
            // Hold the defintion of the connection with the target database
            SqlConnection _connection = null;
            // Hold the instatiated command to talk to the database
            SqlCommand _command = null;
            // Hoals the datareader received as the result of the execute reader method
            SqlDataReader _reader = null;

            try
            {
                _connection = new SqlConnection(_connectionString);
                _connection.Open();

                // Goes trough all the dependent functions to check if they exist
                for (Int32 iIdn = 0; iIdn < _tableFunctionDependenciesList.Count; iIdn++)
                {
                    // Discover if the function exists.
                    _command = new SqlCommand(_tableFunctionDependenciesList[iIdn].CheckFunctionExistingScript, _connection);
                    _command.CommandTimeout = 0;
                    _reader = _command.ExecuteReader();
                    
                    // The function/procedure info that good: !?: Existing / Name Valid / Permission to access id.object property...
                    while (_reader.Read())
                        { _tableFunctionDependenciesList[iIdn].IsFunctionExisting = (_reader.GetValue(0) != DBNull.Value ? Convert.ToBoolean(_reader.GetValue(0)) : false); }
                    _reader.Close();
                    _reader.Dispose();
                    _command.Dispose();
                    // Update the progress earn advertised progress
                    RetrievingCollationsValue += 1;
                }
                _connection.Close();
                _connection.Dispose();

                // Update the progress earn advertised progress
                RetrievingCollationsValue = RetrievingCollationsMaximum;
                // Since everything went fine the import process return value must be tto change the valud to TRUE
                _returnValue = true;
            }
            catch (Exception ex)
            {
                _returnValue = false;
                ErrorMessages = ex.Message;
            }
            finally
            {
                // Emsures that the reader is closed!
                if (_reader != null)
                {
                    if (!_reader.IsClosed)
                    { _reader.Close(); }
                    _reader.Dispose();
                }
                // Liberates command
                if (_command != null) { _command.Dispose(); }
                // Ensures that the connection is closed
                if (_connection != null)
                {
                    if (_connection.State != ConnectionState.Closed && _connection.State != ConnectionState.Broken)
                    {
                        _connection.Close();
                    }
                    // Release the connection
                    _connection.Dispose();
                }
            }

            // returns the result of the operations
            return _returnValue;
        }
        /// <summary>
        /// This method creates a collection of object parameter to be used in the creation step (if necessary) and 
        /// the execution of the insert step (if required).
        /// </summary>
        private void GetDistinctValue(ref SqlCommand Command, String ParameterName, Object[] Value, Int64 DataTypeID)
        {
            Int32 _dataTypeIndex = -1;

            try
            {
                // Retrieve the index that contains the current data type
                _dataTypeIndex = _typeList.FindIndex(item => item.DataTypeID == DataTypeID);

                // Select the data type for SQL Server
                switch (_typeList[_dataTypeIndex].FinalDataTypeName)
                {
                    case "TEXT":   
                    case "VARCHAR":
                    case "CHAR": 
                        Command.Parameters.Add(ParameterName, SqlDbType.VarChar);
                        break;
                    case "NTEXT": 
                    case "NVARCHAR":
                    case "NCHAR":
                    case "SYSNAME":
                        Command.Parameters.Add(ParameterName, SqlDbType.NVarChar);
                        break;
                    case "XML":
                        Command.Parameters.Add(ParameterName, SqlDbType.Xml);
                        break;
                    case "DATE":
                        Command.Parameters.Add(ParameterName, SqlDbType.Date);
                        break;
                    case "TIME":
                        Command.Parameters.Add(ParameterName, SqlDbType.Time);
                        break;
                    case "DATETIME":
                        Command.Parameters.Add(ParameterName, SqlDbType.DateTime);
                        break;
                    case "DATETIME2":
                        Command.Parameters.Add(ParameterName, SqlDbType.DateTime2);
                        break;
                    case "DATETIMEOFFSET":
                        Command.Parameters.Add(ParameterName, SqlDbType.DateTimeOffset);
                        break;
                    case "SMALLDATETIME":
                        Command.Parameters.Add(ParameterName, SqlDbType.SmallDateTime);
                        break;
                    case "BIT":
                        Command.Parameters.Add(ParameterName, SqlDbType.Bit);
                        break;
                    case "TINYINT":
                        Command.Parameters.Add(ParameterName, SqlDbType.TinyInt);
                        break;
                    case "SMALLINT":
                        Command.Parameters.Add(ParameterName, SqlDbType.SmallInt);
                        break;
                    case "INT":
                        Command.Parameters.Add(ParameterName, SqlDbType.Int);
                        break;
                    case "FLOAT":
                    case "REAL":
                        Command.Parameters.Add(ParameterName, SqlDbType.Float);
                        break;
                    case "MONEY":
                        Command.Parameters.Add(ParameterName, SqlDbType.Money);
                        break;
                    case "NUMERIC":
                    case "DECIMAL":
                        Command.Parameters.Add(ParameterName, SqlDbType.Decimal);
                        break;
                    case "SMALLMONEY":
                        Command.Parameters.Add(ParameterName, SqlDbType.SmallMoney);
                        break;
                    case "BIGINT":
                        Command.Parameters.Add(ParameterName, SqlDbType.BigInt);
                        break;
                    case "IMAGE":
                    case "UNIQUEIDENTIFIER":
                    case "SQL_VARIANT":
                    case "HIERARCHYID":
                    case "VARBINARY":
                    case "GEOMETRY":
                    case "GEOGRAPHY":
                    case "BINARY":
                    default:
                        Command.Parameters.Add(ParameterName, SqlDbType.VarBinary);
                        break;
                }

                // We will always extract the data in the native value when possible
                if (Value[0] != DBNull.Value)
                {
                    // Value to be added to the command
                    if ((char)Value[1] == 'n')
                    {
                        // Always convert the number value to the base type to fit on the SqlDbType object
                        switch (_typeList[_dataTypeIndex].FinalDataTypeName)
                        {
                            case "BIGINT":
                            case "INT":
                                Command.Parameters[Command.Parameters.Count - 1].Value = Convert.ToInt64(Value[0]);
                                break;
                            case "SMALLINT":
                                Command.Parameters[Command.Parameters.Count - 1].Value = Convert.ToInt32(Value[0]);
                                break;
                            case "FLOAT":
                            case "SMALLMONEY":
                            case "REAL":
                                Command.Parameters[Command.Parameters.Count - 1].Value = Convert.ToDouble(Value[0]);
                                break;
                            case "TINYINT":
                                Command.Parameters[Command.Parameters.Count - 1].Value = Convert.ToByte(Value[0]);
                                break;
                            default:
                                Command.Parameters[Command.Parameters.Count - 1].Value = Value[0];
                                break;
                        }
                    }
                    else if ((char)Value[1] == 'd')
                    {
                        // Always convert the date value to the base type to fit on the SqlDbType object
                        switch (_typeList[_dataTypeIndex].FinalDataTypeName)
                        {
                            case "TIME":
                                Command.Parameters[Command.Parameters.Count - 1].Value = String.Format("{0:HH:mm:ss.fff}", Convert.ToDateTime(Value[0]));
                                break;
                            default:
                                Command.Parameters[Command.Parameters.Count - 1].Value = Value[0];
                                break;
                        }
                    }
                    else
                    { Command.Parameters[Command.Parameters.Count - 1].Value = Value[0]; }
                }
                else
                { Command.Parameters[Command.Parameters.Count - 1].Value = Value[0]; }
            }
            catch (Exception ex)
            {
                // Dane-se pelo altin casting!
                throw ex;
            }
        }
        /// <summary>
        /// Based on the selected tables to import, gets the columns that will succemd to create to valida the data before the import.
        /// </summary>
        private Boolean GetTableColumnsCollations()
        {
            // Inicialization of the status as false
            Boolean _returnValue = false;
            // Hold the defintion of the connection with the target database
            SqlConnection _connection = null;
            // This is an array of columns used to validate the collation needs
            String[] _columnsNamesCollationsCount = null;
            // Hold the instatiated command to talk to the database
            SqlCommand _command = null;
            // Hoals the datareader received as the result of the execute reader method
            SqlDataReader _reader = null;
            // Returns the ordinal position of the column that holds especific information on the data reader
            Int32 _columnOrdinal = -1;

            try
            {
                // Open the connection with the target database
                _connection = new SqlConnection(_connectionString);
                _connection.Open();

                // Instantiate the progress bar
                RetrievingCollationsMaximum = TableUsedToImport.Count + _tableFunctionDependenciesList.Count;
                RetrievingCollationsValue = 0;

                // Goes trough all the existing tables to the collation discovery instruction
                for (Int32 iIdn = 0; iIdn < TableUsedToImport.Count; iIdn++)
                {
                    // Discover if there is collation to inform.
                    // Every table will have its own version of the collation string and COUNT() operation to avoid refreshing or treat this outside the method.
                    // The _columnsNamesCollationsCount variable will be updated for the next table columns.
                    _columnsNamesCollationsCount = CopyTablesColumns.GetCollationDiscoveryColumnScript(_tablesColumnsList.FindAll(item => item.TableSchema == TableUsedToImport[iIdn].TableSchema
                        && item.TableName == TableUsedToImport[iIdn].TableName && item.CopyDataType == 's'));
                    _command = new SqlCommand(String.Format(_collationDiscoveryScript, TableUsedToImport[iIdn].TableSchema, TableUsedToImport[iIdn].TableName, 
                        _columnsNamesCollationsCount[0], _columnsNamesCollationsCount[1]), _connection);
                    _command.CommandTimeout = 0;
                    _reader = _command.ExecuteReader();
                    while (_reader.Read())
                    { TableUsedToImport[iIdn].IsTableExisting = _reader.GetValue(0) != DBNull.Value ? Convert.ToBoolean(_reader.GetValue(0)) : false; }
                    _reader.NextResult();
                    while (_reader.Read())
                    { TableUsedToImport[iIdn].IsSchemaExisting = _reader.GetValue(0) != DBNull.Value ? Convert.ToBoolean(_reader.GetValue(0)) : false; }
                    _reader.NextResult();
                    while (_reader.Read())
                    { _databaseCollation = _reader.GetValue(0) == DBNull.Value ? "SQL_Latin1_General_CP1_CS_AS" : _reader.GetValue(0).ToString(); }
                    _reader.NextResult();
                    while (_reader.Read())
                    { 
                        foreach (CopyTablesColumns _ctItem in _tablesColumnsList.FindAll(item => item.TableSchema == TableUsedToImport[iIdn].TableSchema && item.TableName == TableUsedToImport[iIdn].TableName && item.CopyDataType == 's'))
                        {
                            try
                            {
                                // Here, the column is searched by its name on the reader
                                _columnOrdinal = _reader.GetOrdinal(_ctItem.ColumnName);
                                _ctItem.ColumnCollation = _reader.GetValue(_columnOrdinal) == DBNull.Value ? "SQL_Latin1_General_CP1_CS_AS" : _reader.GetValue(_columnOrdinal).ToString();
                            }
                            catch (Exception)
                            {
                                _ctItem.ColumnCollation = "SQL_Latin1_General_CP1_CS_AS";
                            }
                        }
                    }
                    _reader.Close();
                    _reader.Dispose();
                    _command.Dispose();

                    // I SHOULD find a better way to do this, but ther ÌS NO WAY to return something based on this group by clause. Huge context!
                    _columnOrdinal = -1;
                    // Update the progress earn advertised progress
                    RetrievingCollationsValue += 1;
                }

                _connection.Close();
                _connection.Dispose();

                // After retrieving the information, it must verify for the functions
                _returnValue = true;
            }
            catch (Exception ex)
            {
                _returnValue = false;
                ErrorMessages = ex.Message;
            }
            finally
            {
                // Emsures that the reader is closed!
                if (_reader != null)
                {
                    if (!_reader.IsClosed)
                    { _reader.Close(); }
                    _reader.Dispose();
                }
                // Liberates command
                if (_command != null) { _command.Dispose(); }
                // Ensures that the connection is closed
                if (_connection != null)
                {
                    if (_connection.State != ConnectionState.Closed && _connection.State != ConnectionState.Broken)
                    {
                        _connection.Close();
                    }
                    // Release the connection
                    _connection.Dispose();
                }
                // Releases variable
                if (_columnsNamesCollationsCount != null) { GC.ReRegisterForFinalize(_columnsNamesCollationsCount); }
                GC.ReRegisterForFinalize(_columnOrdinal);
            }

            // returns the result of the operations
            return _returnValue;
        }
        /// <summary>
        /// Gets the import order for the selected tables to import
        /// </summary>
        private Boolean GetTableImportOrder()
        {
            // Inicialization of the status as false
            Boolean _returnValue = false;
            // Hold the table statements
            StringBuilder _tablesToImport = null;
            // Hold the references statements
            StringBuilder _tablesWithForeignKeys = null;
            // Hold the defintion of the connection with the target database
            SqlConnection _connection = null;
            // Hold the instatiated command to talk to the database
            SqlCommand _command = null;
            // Hoals the datareader received as the result of the execute reader method
            SqlDataReader _reader = null;

            // Returns the ordinal position of the column that holds especific information on the data reader
            Int32 _schemaTableColumnOrdinal = 0;
            Int32 _nameTableColumnOrdinal = 1;
            Int32 _orderTableColumnOrdinal = 2;

            try
            {
                // Open the connection with the target database
                _connection = new SqlConnection(_connectionString);
                _connection.Open();

                // Instantiate the string script that will be used to generated import order
                _tablesToImport = new StringBuilder();
                _tablesWithForeignKeys = new StringBuilder();

                // Instantiate the progress bar
                SettingImportOrderMaximum = TableUsedToImport.Count;
                SettingImportOrderValue = 0;

                // First copy the name of all tables to the struvture table
                foreach (CopyTables _ctItem in TableUsedToImport)
                {
                    _tablesToImport.AppendFormat("INSERT INTO #tblTableToImport (TABLE_SCHEMA, TABLE_NAME, NR_TableImportOrder) VALUES({0}, {1}, -1);",
                        QuoteLiteral(_ctItem.TableSchema), QuoteLiteral(_ctItem.TableName));

                    // At the same time, the references must also bes pasted to the structure table
                    foreach (CopyForeignKeys _fkItem in _foreignKeysList.FindAll(item => item.TableSchema == _ctItem.TableSchema && item.TableName == _ctItem.TableName))
                    {
                        _tablesWithForeignKeys.AppendFormat("INSERT INTO #tblImpotReferences(TABLE_SCHEMA, TABLE_NAME, REFERENTIED_TABLE_SCHEMA, REFERENTIED_TABLE_NAME) VALUES({0}, {1}, {2}, {3});",
                            QuoteLiteral(_fkItem.TableSchema), QuoteLiteral(_fkItem.TableName), QuoteLiteral(_fkItem.ReferentiedTableSchema), QuoteLiteral(_fkItem.ReferentiedTableName));
                    }
                }

                _command = new SqlCommand(String.Format(_importOrderScript, _databaseCollation, _tablesToImport.ToString(), _tablesWithForeignKeys.ToString()), _connection);
                _command.CommandTimeout = 0;
                _reader = _command.ExecuteReader();

                if (_reader.HasRows)
                {
                    _schemaTableColumnOrdinal = _reader.GetOrdinal("TABLE_SCHEMA");
                    _nameTableColumnOrdinal = _reader.GetOrdinal("TABLE_NAME");
                    _orderTableColumnOrdinal = _reader.GetOrdinal("NR_TableImportOrder");

                    while (_reader.Read())
                    {
                        TablesList.Find(item => item.CompareToDBInfo(_reader.GetValue(_schemaTableColumnOrdinal), _reader.GetValue(_nameTableColumnOrdinal))).TableImportOrder = _reader.GetValue(_orderTableColumnOrdinal) == DBNull.Value ? Int64.MaxValue : Convert.ToInt64(_reader.GetValue(_orderTableColumnOrdinal).ToString());
                        SettingImportOrderValue++;
                    }
                    // update the status of the operation
                    _returnValue = true;
                }
                else
                {
                    // update the status of the operation
                    _returnValue = false;
                }

                // Order the rsults based on the import order
                TablesList = TablesList.OrderBy(first => first.TableImportOrder).ToList();

                // Update the progress
                SettingImportOrderValue = SettingImportOrderMaximum;
            }
            catch (Exception ex)
            {
                _returnValue = false;
                ErrorMessages = ex.Message;
            }
            finally
            {
                // try to close the reader
                if (_reader != null)
                {
                    if (!_reader.IsClosed)
                    { _reader.Close(); }
                    _reader.Dispose();
                }
                // Dispose of the script running command object
                if (_command != null)
                { _command.Dispose(); }
                // Ensures that the connection is closed
                if (_connection != null)
                {
                    if (_connection.State != ConnectionState.Closed && _connection.State != ConnectionState.Broken)
                    {
                        _connection.Close();
                    }
                    _connection.Dispose();
                }

                // Releases allocated variables
                if (_tablesToImport != null) { GC.ReRegisterForFinalize(_tablesToImport); }
                if (_tablesWithForeignKeys != null) { GC.ReRegisterForFinalize(_tablesWithForeignKeys); }
                GC.ReRegisterForFinalize(_schemaTableColumnOrdinal);
                GC.ReRegisterForFinalize(_nameTableColumnOrdinal);
                GC.ReRegisterForFinalize(_orderTableColumnOrdinal);
            }

            // returns the import order
            return _returnValue;
        }
        /// <summary>
        /// Returns the string value of a database value, or an empty string when it is null  
        /// </summary>
        private String GetDatabaseStringValue(Object Value)
        {
            String _strReturn = null;

            try
            {
                if (Value == DBNull.Value)
                { _strReturn = ""; }
                else
                {
                    if (Value == null)
                    { _strReturn = ""; }
                    else
                    { _strReturn = Value.ToString(); }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return _strReturn;
        }
        /// <summary>
        /// Encloses a name in brackets, doubling any closing bracket, to be used as a SQL identifier
        /// </summary>
        private String QuoteIdentifier(String Value)
        {
            return "[" + (Value ?? "").Replace("]", "]]") + "]";
        }
        /// <summary>
        /// Encloses a text in single quotes, doubling any single quote, to be used as a SQL string literal
        /// </summary>
        private String QuoteLiteral(String Value)
        {
            return "'" + (Value ?? "").Replace("'", "''") + "'";
        }
        /// <summary>
        /// Create the index based on the SchemaID and the TabelID. 
        /// This procedure is parameterized on the original database to 
        /// distribute the correct ID of the source options. In case this 
        /// object sometime is needed to be included or deleted you shoud be 
        /// aware that:
        /// - Schema contains [ID][0], [SchemaName][1]
        /// - Data Type contains [ID][0], [DataBaseTypeName][1], [DataTypeScript][2], [DataTEypeTableColumnSpecScript][3], [DataTypeBaseType][4], [DataTypeBaseTypeSpecScript][5]
        /// - Assembly contains [ID][0], [AssemblyName][1], [AssemblyImage][2]. It must replace all data types assocviated with a assembly reference and have the full 
        /// spec file script for creation of the 
        /// - Table contains [ID][0], [SchemaName][1], [TableName][2]. It acts as a drop scipt tool too.
        /// - Columns contains [TableID][0], [ColumnID][1], [ColumnName][2], [DataType][3], [IsNullable][4], [TableTypeBased][5], [TableTypeCustomSize][6], [TableTypeCustomScale][7], 
        /// [IsIdentity][8], [IdentityStep][9], [IdentityStart][10], [IsComputed][11], [ComputedDefinition/[12], [IsPersisted][13], [ComputedPersistedScript][14], [SchemaName][15], 
        /// [TableName][16], [KeyColumnName][17], [KeyColumnName][18], [KeyColumnName][19], [ReferentiedSchemaName][20], [ReferentiedTableName], [ReferentiedColumnName]
        /// - Index contains [IndexID][0], [IndexName][1], [IsUnique][2], [IndexType][3], [ColumnName][4], [IsIncludedColumn][5], [SchemaName][6], [TableName][7]
        /// - Dependent Data Object Reference [TableFunctionDependencyID]([0]), [FunctionName][1], [FunctionSchema][2], [IsFunctionExisting?][3], [FunctionType][4]
        /// </summary>
        private Boolean ImportData()
        {
            // Variable to carry the multiple usage status information
            Boolean _blnReturn = true;
            // holds the database where specified tables will be dumped
            SqlConnection _targetConnection = null;
            // Column ordinal position recovered at this point of the code
            Int32 _tablesColumnStartIndex = -1;
            Int32 _tablesColumnEndIndex = -1;
            // The raw data decompreesed! (and after this still protected... but this is another algorithm!
            CopyBinaryValues _workingBinaryDataFile = null;
            CopyBooleanValues _workingBooleanDataFile = null;
            CopyDateTimeValues _workingDateTimeDataFile = null;
            CopyNumericValues _workingNumericDataFile = null;
            CopyStringValues _workingStringDataFile = null;

            try
            {
                // Open teh connection to create the schema and the data type
                _targetConnection = new SqlConnection(_connectionString);
                _targetConnection.Open();

                // Instantiate the progress bar
                LoadingDataFilesMaximum = 5;
                LoadingDataFilesValue = 0;
                ImportingTablesMaximum = TableUsedToImport.Count + TableUsedToImport.FindAll(item => item.IsDeleteRequired).Count;
                ImportingTablesValue = 0;

                // The assemblies must be the first tables to be ported to the new version
                foreach (CopyTables _ctItem in TableUsedToImport)
                {
                    // Update the progress value
                    ImportStatusOf = string.Format("Import Status Of [{0}].[{1}]:", _ctItem.TableSchema, _ctItem.TableName);
                    _blnReturn = CreateDependentFunctions(ref _targetConnection, _ctItem.TableSchemaID, _ctItem.TableID);

                    // Filter the columns of interest...
                    _tablesColumnStartIndex = _tablesColumnsList.FindIndex(item => item.TableID == _ctItem.TableID);
                    _tablesColumnEndIndex = _tablesColumnsList.FindLastIndex(item => item.TableID == _ctItem.TableID);

                    // In case it does not exists, create the temporary table
                    _blnReturn = CreateTemporaryTable(ref _targetConnection, CopyTablesColumns.GetCreateTableScript(_tablesColumnsList.GetRange(_tablesColumnStartIndex, _tablesColumnEndIndex - _tablesColumnStartIndex + 1), 
                        _ctItem.IsTableExisting, _typeList));
                    // Update progress
                    if (_blnReturn)
                    { _blnReturn = CreatePrimaryKey(ref _targetConnection, _ctItem.TableSchema, _ctItem.TableName); }
                    // Update progress
                    if (_blnReturn)
                    { 
                        if (_ctItem.IncludeForeignKeys)
                        { _blnReturn = CreateForeingKeys(ref _targetConnection, _ctItem.TableSchema, _ctItem.TableName); }
                    }
                    // Update progress
                    if (_blnReturn)
                    { 
                        if (_ctItem.IncludeIndex)
                        { _blnReturn = CreateIndexes(ref _targetConnection, _ctItem.TableSchema, _ctItem.TableName); }
                    }
                    // Update progress
                    if (_blnReturn)
                    { 
                        if (_ctItem.IncludeCheckConstraints)
                        { _blnReturn = CreateCheckConstraint(ref _targetConnection, _ctItem.TableSchema, _ctItem.TableName); }
                    }
                    // Updte progress
                    if (_blnReturn)
                    {
                        // Load the binary file of teh tables values
                        if (_ctItem.IsInsertRequired || _ctItem.IsUpdateRequired || _ctItem.IsDeleteRequired)
                        {
                            if (_workingBinaryDataFile == null)
                            {
                                _workingBinaryDataFile = CopyBinaryValues.Load(_temporaryFilesPath);
                                LoadingDataFilesValue++;
                            }
                            if (_workingBooleanDataFile == null)
                            {
                                _workingBooleanDataFile = CopyBooleanValues.Load(_temporaryFilesPath);
                                LoadingDataFilesValue++;
                            }
                            if (_workingDateTimeDataFile == null)
                            {
                                _workingDateTimeDataFile = CopyDateTimeValues.Load(_temporaryFilesPath);
                                LoadingDataFilesValue++;
                            }
                            if (_workingNumericDataFile == null)
                            {
                                _workingNumericDataFile = CopyNumericValues.Load(_temporaryFilesPath);
                                LoadingDataFilesValue++;
                            }
                            if (_workingStringDataFile == null)
                            {
                                _workingStringDataFile = CopyStringValues.Load(_temporaryFilesPath);
                                LoadingDataFilesValue++;
                            }
                        }
                        if (_ctItem.IsInsertRequired || _ctItem.IsUpdateRequired || _ctItem.IsDeleteRequired)
                        {
                            _blnReturn = InsertRawData(ref _targetConnection, ref _workingBinaryDataFile, ref _workingBooleanDataFile,
                                ref _workingDateTimeDataFile, ref _workingNumericDataFile, ref _workingStringDataFile,
                                _ctItem.TableSchema, _ctItem.TableName, _ctItem.IsTableExisting, _tablesColumnsList.GetRange(_tablesColumnStartIndex, _tablesColumnEndIndex - _tablesColumnStartIndex + 1));
                        }
                    }
                    
                    // Process the raw data in the temporary table
                    if (_blnReturn)
                    {
                        if (_ctItem.IsTableExisting)
                        {
                            if (_ctItem.IsInsertRequired || _ctItem.IsUpdateRequired)
                            {
                                _blnReturn = ProcessRawData(ref _targetConnection, _ctItem.TableSchema, _ctItem.TableName,
                                    _ctItem.IsInsertRequired, _ctItem.IsUpdateRequired, _ctItem.IsDeleteRequired, _tablesColumnsList.GetRange(_tablesColumnStartIndex, _tablesColumnEndIndex - _tablesColumnStartIndex + 1));
                            }
                        }
                    }
                    // Update the progress value
                    ImportingTablesValue += 1;
                    // I known, I know... it is not the best way to do it, a bit bulky! Old fashioned!
                    CreatingTemporaryTableValue = 0;
                    CreatingTemporaryTableMaximum = 1;
                    CreatingPrimaryKeyValue = 0;
                    CreatingPrimaryKeyMaximum = 1;
                    CreatingForeingKeysValue = 0;
                    CreatingForeingKeysMaximum = 1;
                    CreatingIndexesValue = 0;
                    CreatingIndexesMaximum = 1;
                    CreatingCheckConstraintsValue = 0;
                    CreatingCheckConstraintsMaximum = 1;
                    ImportingRawDataValue = 0;
                    ImportingRawDataMaximum = 1;
                    ProcessingRawDataValue = 0;
                    ProcessingRawDataMaximum = 1;
                }

                DroppingTemporaryTableValue = 0;
                DroppingTemporaryTableMaximum = TableUsedToImport.Count;
                // Process the delete case!
                if (TableUsedToImport.Exists(item => item.IsDeleteRequired))
                {
                    // First, revert the table importation list!
                    _tablesList.Reverse();
                    // To process the delete I need to recreate the parents first...
                    foreach (CopyTables _ctItem in TableUsedToImport)
                    {
                        // Filter the columns of interest...
                        _tablesColumnStartIndex = _tablesColumnsList.FindIndex(item => item.TableID == _ctItem.TableID);
                        _tablesColumnEndIndex = _tablesColumnsList.FindLastIndex(item => item.TableID == _ctItem.TableID);
                        // In case there isd a delete operation to do
                        if (_ctItem.IsDeleteRequired && _ctItem.IsTableExisting)
                        {
                            _blnReturn = ProcessRawDataDelete(ref _targetConnection, _ctItem.TableSchema, _ctItem.TableName, _tablesColumnsList.GetRange(_tablesColumnStartIndex, _tablesColumnEndIndex - _tablesColumnStartIndex + 1));
                            // Update the progress value
                            ImportingTablesValue += 1;
                        }
                        // Drop the temporary table if the table was existing at the destination
                        if ((_ctItem.IsInsertRequired || _ctItem.IsUpdateRequired || _ctItem.IsDeleteRequired) && _ctItem.IsTableExisting)
                        {
                            if (_blnReturn)
                            { DropTemporaryTable(ref _targetConnection, _ctItem.DropTableScript); }
                        }
                        // Update the progress value
                        DroppingTemporaryTableValue += 1;
                    }
                    // Restore back in case we need it.
                    _tablesList.Reverse();
                }
                else
                {
                    foreach (CopyTables _ctItem in TableUsedToImport)
                    {
                        // Drop the temporary table if the table was existing at the destination
                        if ((_ctItem.IsInsertRequired || _ctItem.IsUpdateRequired || _ctItem.IsDeleteRequired) && _ctItem.IsTableExisting)
                        {
                            if (_blnReturn)
                            { DropTemporaryTable(ref _targetConnection, _ctItem.DropTableScript); }
                        }
                        // Update the progress value
                        DroppingTemporaryTableValue += 1;
                    }
                }
            }
            catch (Exception ex)
            {
                _blnReturn = false;
                // reinvover a exxcpetion para cima
                throw ex;
            }
            finally
            {
                // Releases allocated variables
                if (_workingStringDataFile != null) { _workingStringDataFile.Dispose(); }
                if (_workingBinaryDataFile != null) { _workingBinaryDataFile.Dispose(); }
                if (_workingNumericDataFile != null) { _workingNumericDataFile.Dispose(); }
                if (_workingDateTimeDataFile != null) { _workingDateTimeDataFile.Dispose(); }
                if (_workingBooleanDataFile != null) { _workingBooleanDataFile.Dispose(); }
                // Close the connection with the target
                if (_targetConnection != null)
                {
                    // verifica se há conexão
                    if (_targetConnection.State != ConnectionState.Closed && _targetConnection.State != ConnectionState.Broken)
                    {_targetConnection.Close();}
                    _targetConnection.Dispose();
                }
                // Release variables
                GC.ReRegisterForFinalize(_tablesColumnStartIndex);
                GC.ReRegisterForFinalize(_tablesColumnEndIndex);
            }

            return _blnReturn;
        }
        /// <summary>
        /// Create the insert script and make the database connection closed when finished
        /// the command execution.
        /// </summary>
        private Boolean InsertRawData(ref SqlConnection Connection, ref CopyBinaryValues BinaryValues, ref
            CopyBooleanValues BooleanValues, ref CopyDateTimeValues DateTimeValues, ref CopyNumericValues NumericValues,
            ref CopyStringValues StringValues, String TableSchema, String TableName, Boolean IsTableExisting, 
            List<CopyTablesColumns> ColumnsList)
        {
            Boolean _blnReturn = false;
            SqlCommand _command = null;
            CopyTableValues _tableValues = null;

            try
            {
                // Load tha data from the complement files to inject the original values in the complement data holder class
                _tableValues = CopyTableValues.Load(_temporaryFilesPath, TableSchema, TableName);
                // Setup the value files for their references
                CopyTableValues.SetValueListReferences(ref BinaryValues, ref BooleanValues, ref DateTimeValues, ref NumericValues, ref StringValues);

                // Configure the progress bar
                ImportingRawDataMaximum = _tableValues.Lines.Count;
                ImportingRawDataValue = 0;

                // Create dynamically the script to inject the data and the data to be replaced on the parameters
                for (Int32 iIdn = 0; iIdn < _tableValues.Lines.Count; iIdn++)
                {
                    _command = new SqlCommand(CopyTablesColumns.GetInsertTableScript(ColumnsList, IsTableExisting), Connection);
                    _command.CommandTimeout = 0;
                    foreach (CopyTablesColumns _current in ColumnsList)
                    {
                        if (_current.IsComputed == false)
                        { GetDistinctValue(ref _command, String.Format("@MM_{0} ", _current.ColumnName.Replace(" ", "_")), _tableValues.GetValue(iIdn, _current.OrdinalPosition), _current.DataTypeID); }
                    }
                    _command.ExecuteNonQuery();

                    // Update the parameter
                    ImportingRawDataValue += 1;
                }

                // Set the progress bar to the final count
                ImportingRawDataValue = ImportingRawDataMaximum;

                // Update status
                _blnReturn = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clear the loop variables
                if (_command != null) { _command.Dispose(); }
                if (_tableValues != null) { GC.ReRegisterForFinalize(_tableValues); }
            }

            return _blnReturn;
        }
        /// <summary>
        /// The intent of this method is to load all the missing files from the compressed copy file.
        /// </summary>
        private Boolean LoadMissingFiles()
        {
            // Status to be returned inicialized with false
            Boolean _blnReturn = false;

            try
            {
                // Configure progress values
                LoadingMissingFilesMaximum = 11;
                LoadingMissingFilesValue = 0;

                // Read the Type File
                _blnReturn = LoadTypeFile();
                // Update progress bar
                LoadingMissingFilesValue += 1;
                if (_blnReturn)
                {
                    // Read the Assembly File
                    _blnReturn = LoadAssemblyFile();
                    // Update progress bar
                    LoadingMissingFilesValue += 1;
                }
                if (_blnReturn)
                {
                    // Read the Assembly types File
                    _blnReturn = LoadDataTypeAssemblyFile();
                    // Update progress bar
                    LoadingMissingFilesValue += 1;
                }
                // Reads the index file
                if (_blnReturn)
                {
                    _blnReturn = LoadIndexesFile();
                    // Update progress bar
                    LoadingMissingFilesValue += 1;
                }
                if (_blnReturn)
                {
                    // Reads the foreign keys file
                    _blnReturn = LoadForeignKeysFile();
                    // Update progress bar
                    LoadingMissingFilesValue += 1;
                }
                if (_blnReturn)
                {
                    // Reads the tbale column file
                    _blnReturn = LoadTablesColumnsFile();
                    // Update progress bar
                    LoadingMissingFilesValue += 1;
                }
                if (_blnReturn)
                {
                    // Reads the index column file
                    _blnReturn = LoadIndexesColumnsFile();
                    // Update progress bar
                    LoadingMissingFilesValue += 1;
                }
                if (_blnReturn)
                {
                    // Reads the foreign key column file
                    _blnReturn = LoadForeignKeysColumnsFile();
                    // Update progress bar
                    LoadingMissingFilesValue += 1;
                }
                if (_blnReturn)
                {
                    // Reads for the primary key data file
                    _blnReturn = LoadPrimaryKeFile();
                    // Update progress bar
                    LoadingMissingFilesValue += 1;
                }
                if (_blnReturn)
                {
                    // Reads for the functions
                    _blnReturn = LoadDependentFunctions();
                    // Update progress bar
                    LoadingMissingFilesValue += 1;
                }
                if (_blnReturn)
                {
                    // Reads for the check constraints
                    _blnReturn = LoadCheckConstraints();
                    // Update progress bar
                    LoadingMissingFilesValue += 1;
                }
                
                // END
                if (_blnReturn)
                {
                    // Sometimes, some progress is marginaly not correct
                    LoadingMissingFilesValue = LoadingMissingFilesMaximum;
                }

            }
            catch (Exception ex)
            {
                _blnReturn = false;
                ErrorMessages += ex.Message;
            }

            return _blnReturn;
        }
        /// <summary>
        /// Load the assemblies
        /// </summary>
        private Boolean LoadAssemblyFile()
        {
            Boolean _blnReturn = false;
            try
            {
                _assemblyList = CopyAssemblies.Load(_temporaryFilesPath);
                _blnReturn = true;
            }
            catch (Exception)
            {
                // No risk of anything!
                _blnReturn = false;
            }

            return _blnReturn;
        }
        /// <summary>
        /// Loads the confirm Check Constraint constraint, filtered by the tables elected for import.
        /// </summary>
        private Boolean LoadCheckConstraints()
        {
            Boolean _blnReturn = false;

            try
            {
                // Get the Check Constraints from the Master file for the tables that are going to be imported.
                if (_checkConstraintsList != null)
                {
                    foreach (CopyTables _current in _tablesList.FindAll(item => item.IncludeCheckConstraints))
                    {
                        GetReferenciedCheckConstraints(_current.TableSchemaID, _current.TableID);
                    }
                }
                // In the initial MMS copy file version, it copies all there was in the Master table, but sometimes the user had to unmark the checkbox for a given table and return again, which made no sense in this case,
                // this is why I let the program remove the unselected items rather then let it be
                if (_checkConstraintsList != null)
                { _checkConstraintsList.RemoveAll(item => !item.IsSelected); }
                else
                { _checkConstraintsList = new List<CopyCheckConstraints>(); }

                // Remove tables that the person do not want to import check constraints
                if (_checkConstraintsList != null)
                {
                    foreach (CopyTables _current in _tablesList.FindAll(item => !item.IncludeCheckConstraints))
                    {
                        _checkConstraintsList.RemoveAll(ccItem => ccItem.TableSchema == _current.TableSchema && ccItem.TableName == _current.TableName);
                    }
                }

                _blnReturn = true;
            }
            catch (Exception)
            {
                // WHen reader the columns information, it is like an index! exact like. No downside of corrupting the statement! It canno happpen
                _blnReturn = false;
            }

            // Return the value from the method
            return _blnReturn;
        }
        /// <summary>
        /// Load the DataTypeAssembly data
        /// </summary>
        private Boolean LoadDataTypeAssemblyFile()
        {
            Boolean _blnReturn = false;
            try
            {
                _dataTypeAssemblyList = CopyDataTypeAssembly.Load(_temporaryFilesPath);
                _blnReturn = true;
            }
            catch (Exception)
            {
                // No risk of anything!
                _blnReturn = false;
            }

            return _blnReturn;
        }
        /// <summary>
        /// Based on the tables selected, load the collection of dependent items (functions and procedures)
        /// </summary>
        private Boolean LoadDependentFunctions()
        {
            Boolean _blnReturn = false;
            try
            {
                // Initiate to avoid null issues
                _tableFunctionDependenciesList = new List<CopyTableFunctionDependencies>();
                _functionCodeList = new List<CopyFunctionCode>(); ;

                // Goes trough each table available to read the functions reference and the columns
                foreach (CopyTables _current in TableUsedToImport)
                {
                    _tableFunctionDependenciesList.AddRange(CopyTableFunctionDependencies.Load(_temporaryFilesPath, _current.TableSchema, _current.TableName));
                    _functionCodeList.AddRange(CopyFunctionCode.Load(_temporaryFilesPath, _current.TableSchema, _current.TableName));
                }

                _blnReturn = true;
            }
            catch (Exception)
            {
                // WHen reader the columns information, it is like an index! exact like. No downside of corrupting the statement! It canno happpen
                _blnReturn = false;
            }

            // Return the value from the method
            return _blnReturn;
        }
        /// <summary>
        /// Loads the confirm foreign key constraint, filtered by the tables elected for import.
        /// </summary>
        private Boolean LoadForeignKeysFile()
        {
            Boolean _blnReturn = false;

            try
            {
                // Instantiates the foreign keys when missing, because it is the main object that will be interpolating the columns list
                if (_foreignKeysList == null)
                { _foreignKeysList = new List<CopyForeignKeys>(); }
                // Get the foreign keys from the Master file for the tables that are going to be imported.
                if (_foreignKeysList != null)
                {
                    foreach (CopyTables _current in _tablesList.FindAll(item => item.IncludeForeignKeys))
                    {
                        GetReferenciedForeignKeys(_current.TableSchemaID, _current.TableID);
                    }
                }
                // In the initial MMS copy file version, it copies all there was in the Master RIV table, but sometimes the user had to unmark the checkbox for a given table and return again, which made no sense in this case,
                // this is why I let the program remove the unselected items rather then let it be
                // It is not only for speed, it avoids errors at early creation of the table!
                if (_foreignKeysList != null)
                { _foreignKeysList.RemoveAll(item => !item.IsSelected); }
                else
                { _foreignKeysList = new List<CopyForeignKeys>(); }

                // Remove tables that the person do not want to import foreign keys
                if (_foreignKeysList != null)
                {
                    foreach (CopyTables _current in _tablesList.FindAll(item => !item.IncludeForeignKeys))
                    {
                        _foreignKeysList.RemoveAll(fkItem => fkItem.TableSchema == _current.TableSchema && fkItem.TableName == _current.TableName);
                    }
                }

                _blnReturn = true;
            }
            catch (Exception)
            {
                // WHen reader the columns information, it is like an index! exact like. No downside of corrupting the statement! It canno happpen
                _blnReturn = false;
            }

            // Return the value from the method
            return _blnReturn;
        }
        /// <summary>
        /// Loads the foreign keys columns that were not loaded as part of the tables.
        /// </summary>
        private Boolean LoadForeignKeysColumnsFile()
        {
            Boolean _blnReturn = false;

            try
            {

                // Initiate to avoid null issues
                _foreignKeysColumnsList = new List<CopyForeignKeysColumns>();

                // Goes trough each table available to read the foreign key columns
                foreach (CopyTables _current in _tablesList)
                {
                    _foreignKeysColumnsList.AddRange(CopyForeignKeysColumns.Load(_temporaryFilesPath, _current.TableSchema, _current.TableName));
                }

                _blnReturn = true;
            }
            catch (Exception)
            {
                // WHen reader the columns information, it is like an index! exact like. No downside of corrupting the statement! It canno happpen
                _blnReturn = false;
            }

            // Return the value from the method
            return _blnReturn;
        }
        /// <summary>
        /// Loads the confirm index, filtered by the tables elected for import.
        /// </summary>
        private Boolean LoadIndexesFile()
        {
            Boolean _blnReturn = false;

            try
            {
                // Get the Indexes from the Master file for the tables that are going to be imported.
                if (_indexesList != null)
                {
                    foreach (CopyTables _current in _tablesList.FindAll(item => item.IncludeIndex))
                    {
                        GetReferenciedIndex(_current.TableSchemaID, _current.TableID);
                    }
                }
                // In the initial MMS copy file version, it copies all there was in the Master table, but sometimes the user had to unmark the checkbox for a given table and return again, which made no sense in this case,
                // this is why I let the program remove the unselected items rather then let it be
                if (_indexesList != null)
                { _indexesList.RemoveAll(item => !item.IsSelected); }
                else
                { _indexesList = new List<CopyIndexes>(); }

                // Remove tables that the person do not want to import index.
                if (_indexesList != null)
                {
                    foreach (CopyTables _current in _tablesList.FindAll(item => !item.IncludeIndex))
                    {
                        _indexesList.RemoveAll(iItem => iItem.TableSchema == _current.TableSchema && iItem.TableName == _current.TableName);
                    }
                }

                _blnReturn = true;
            }
            catch (Exception ex)
            {
                // Let it pass trhough
                throw ex;
            }

            // Return the value from the method
            return _blnReturn;
        }
        /// <summary>
        /// Loads the indexes columns that were not loaded as part of the tables.
        /// </summary>
        private Boolean LoadIndexesColumnsFile()
        {
            Boolean _blnReturn = false;

            try
            {

                // Initiate to avoid null issues
                _indexesColumnsList = new List<CopyIndexesColumns>();

                // Goes trough each table available to read the indexe columns
                foreach (CopyTables _current in _tablesList)
                {
                    _indexesColumnsList.AddRange(CopyIndexesColumns.Load(_temporaryFilesPath, _current.TableSchema, _current.TableName));
                }

                _blnReturn = true;
            }
            catch (Exception)
            {
                // WHen reader the columns information, it is like an index! exact like. No downside of corrupting the statement! It canno happpen
                _blnReturn = false;
            }

            // Return the value from the method
            return _blnReturn;
        }
        /// <summary>
        /// Loads the primary key columns that were not loaded as part of the tables.
        /// </summary>
        private Boolean LoadPrimaryKeFile()
        {
            Boolean _blnReturn = false;

            try
            {

                // Initiate to avoid null issues
                _primaryKeyList = new List<CopyPrimaryKey>();

                // Goes trough each table available to read the primary key columns
                foreach (CopyTables _current in _tablesList)
                {
                    _primaryKeyList.AddRange(CopyPrimaryKey.Load(_temporaryFilesPath, _current.TableSchema, _current.TableName));
                }

                _blnReturn = true;
            }
            catch (Exception)
            {
                // WHen reader the columns information, it is like an index! exact like. No downside of corrupting the statement! It canno happpen
                _blnReturn = false;
            }

            // Return the value from the method
            return _blnReturn;
        }
        /// <summary>
        /// Load the schema file used to create the schema in the database to be imported. 
        /// </summary>
        private Boolean LoadSchemasFile()
        {
            Boolean _blnReturn = false;

            try
            {
                // Configure the progress bar
                _loadingStatusPage.SchemasLoadingProgressMaximum = 1;
                _loadingStatusPage.SchemasLoadingProgressValue = 0;
                DoEvents();

                // Load teh schema of the copy file, to be updated later...
                _schemaList = Schema.Load(_temporaryFilesPath);

                // Update the progress bar
                _loadingStatusPage.SchemasLoadingProgressValue = _loadingStatusPage.SchemasLoadingProgressMaximum;
                DoEvents();

                _blnReturn = true;
            }
            catch (Exception)
            {
                // WHen reader the column dyType it is like an index! exact like. No downside of corrupting the statement! It canno happpen
                _blnReturn = false;
            }

            // Return the value from the method
            return _blnReturn;
        }
        /// <summary>
        /// Load the table file, used to discover how we should do to create the table if dos not exists in the database.
        /// Each table will replace its Schema with the name of the schema in the schema list.
        /// </summary>
        private Boolean LoadTableFile()
        {

            Boolean _blnReturn = false;

            // Index result from the schema search engine
            Int32 _intSchemaIndex = -1;

            try
            {
                // Configure the progress bar
                _loadingStatusPage.TableLoadingProgressMaximum = 1;
                _loadingStatusPage.TableLoadingProgressValue = 0;
                DoEvents();

                // Load the index tables for the person to select what he wants to select in the database to be imported
                _tablesList = CopyTables.Load(_temporaryFilesPath);

                // Update the progress bar
                _loadingStatusPage.TableLoadingProgressMaximum = _tablesList.Count + 1;
                _loadingStatusPage.TableLoadingProgressValue = 1;
                DoEvents();

                foreach (CopyTables _current in _tablesList)
                {
                    // Load the schema of a given Tables (find for the table and pick up the first value included in the _schemaList)
                    _intSchemaIndex = _schemaList.FindIndex(item => item.SchemaID == _current.TableSchemaID);
                    if (_intSchemaIndex > -1)
                    { _current.TableSchema = _schemaList[_intSchemaIndex].SchemaName; }
                    else
                    { _current.TableSchema = "dbo"; }

                    // Final Object creation to the import operation
                    _current.ReCheckDependentFiles(_temporaryFilesPath);

                    // Update the progress bar
                    _loadingStatusPage.TableLoadingProgressValue += 1;
                    DoEvents();
                }

                // Update the progress bar
                _loadingStatusPage.TableLoadingProgressValue = _loadingStatusPage.TableLoadingProgressMaximum;
                DoEvents();

                _blnReturn = true;
            }
            catch (Exception)
            {
                // WHen reader the column dyType it is like an index! exact like. No downside of corrupting the statement! It canno happpen
                _blnReturn = false;
            }

            // Return the value from the method
            return _blnReturn;
        }
        /// <summary>
        /// Load the columns information
        /// </summary>
        private Boolean LoadTablesColumnsFile()
        {
            Boolean _blnReturn = false;

            try
            {
                
                // Initiate to avoid null issues
                _tablesColumnsList = new List<CopyTablesColumns>();

                // Goes trough each table available to read the table columns
                foreach (CopyTables _current in _tablesList)
                {
                    _tablesColumnsList.AddRange(CopyTablesColumns.Load(_temporaryFilesPath, _current.TableSchema, _current.TableName));
                }

                _blnReturn = true;
            }
            catch (Exception)
            {
                // WHen reader the columns information, it is like an index! exact like. No downside of corrupting the statement! It canno happpen
                _blnReturn = false;
            }

            // Return the value from the method
            return _blnReturn;
        }
        /// <summary>
        /// Load the data type file, to be deserialized if needed.
        /// </summary>
        private Boolean LoadTypeFile()
        {
            Boolean _blnReturn = false;
            try
            {
                _typeList = DataType.Load(_temporaryFilesPath);
                _blnReturn = true;
            }
            catch (Exception)
            {
                // No risk of anything!
                _blnReturn = false;
            }

            return _blnReturn;
        }
        /// <summary>
        /// This method is going to be binded to the decryptionevent of the Dncrypter
        /// </summary>
        private void OnDecryptionStatus(Int64 CurrentBytesRed, Int64 TotalBytes)
        {
            try
            {
                _loadingStatusPage.DecriptionProgressMaximum = TotalBytes;
                _loadingStatusPage.DecriptionProgressValue = CurrentBytesRed;
                DoEvents();
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Process the update and insert of the raw data from the temporary table.
        /// </summary>
        private Boolean ProcessRawData(ref SqlConnection Connection, String TableSchema, String TableName, Boolean IsInsertRequired, Boolean IsUpdateRequired, 
            Boolean IsDeleteRequired, List<CopyTablesColumns> ColumnsList)
        {
            Boolean _blnReturn = true;
            SqlCommand _command = null;

            try
            {
                // Configure the progress bar
                ProcessingRawDataMaximum = 2;
                ProcessingRawDataValue = 0;

                // Update
                if (IsUpdateRequired && _blnReturn)
			    { _blnReturn = ProcessRawDataUpdate(ref Connection, TableSchema, TableName, ColumnsList); }

                // Update the progress
                ProcessingRawDataValue += 1;

                // Insert
                if (IsInsertRequired && _blnReturn)
			    { _blnReturn = ProcessRawDataInsert(ref Connection, TableSchema, TableName, ColumnsList); }

                // Update the progress
                ProcessingRawDataValue += 1;

                // Set the progress bar to the final count
                ProcessingRawDataValue = ProcessingRawDataMaximum;

                // Update status on return
                _blnReturn = true;
            }
            catch (Exception ex)
            {
                _blnReturn = false;
                // Liberates Error to the screen 
                throw ex;
            }
            finally
            {
                // Clear the loop variables 
                if (_command != null) { _command.Dispose(); }
            }

            return _blnReturn;
        }
        /// <summary>
        /// Process the remaining deletes
        /// </summary>
        private Boolean ProcessRawDataDelete(ref SqlConnection Connection, String TableSchema, String TableName, List<CopyTablesColumns> ColumnsList)
        {
            Boolean _blnReturn = false;
            StringBuilder _strMatchCondition = null;
            StringBuilder _strDeleteCommand = null;
            SqlCommand _command = null;

            try
            {
                // Verify teh status of the list
                if (ColumnsList != null)
                {
                    // is anything enabled
                    if (ColumnsList.Count > 0)
                    {
                        _strMatchCondition = new StringBuilder();
                        _strDeleteCommand = new StringBuilder();

                        // The key condition must be different in case we do not have a primary keyto find the record
                        // because a given value in a record or in a set it considered NULL when it is a match.
                        if (ColumnsList.Exists(item => item.IsKey))
                        {
                            // Create the match condition based on the key columns.
                            foreach (CopyTablesColumns _ctc in ColumnsList.FindAll(item => item.IsKey))
                            {
                                if (_strMatchCondition.ToString().Trim().Length > 0)
                                { _strMatchCondition.Append(" " + Environment.NewLine + "\t\t\tAND "); }
                                else
                                { _strMatchCondition.Append("\t\t\t"); }
                                _strMatchCondition.AppendFormat("[tempTB].{0} {1} = [MainTB].{0} {1}", QuoteIdentifier(_ctc.ColumnName), _ctc.ColumnCollationScript);
                            }
                        }
                        else
                        {
                            // Create the match condition based on all columns.
                            foreach (CopyTablesColumns _ctc in ColumnsList)
                            {
                                if (_strMatchCondition.ToString().Trim().Length > 0)
                                { _strMatchCondition.Append(" " + Environment.NewLine + "\t\t\tAND "); }
                                else
                                { _strMatchCondition.Append("\t\t\t"); }
                                _strMatchCondition.AppendFormat("[tempTB].{0} {1} = [MainTB].{0} {1}", QuoteIdentifier(_ctc.ColumnName), _ctc.ColumnCollationScript);
                            }
                        }

                        _strDeleteCommand.AppendFormat("DELETE [MainTB] " + Environment.NewLine
                            + "FROM {0}.{1} [MainTB] " + Environment.NewLine
                            + "WHERE " + Environment.NewLine
                            + "\tNOT EXISTS(" + Environment.NewLine
                            + "\t\tSELECT TOP 1 1" + Environment.NewLine
                            + "\t\tFROM" + Environment.NewLine
                            + "\t\t\t{3} [tempTB]" + Environment.NewLine
                            + "\t\tWHERE" + Environment.NewLine
                            + "{2}" + Environment.NewLine
                            + "\t);" + Environment.NewLine, QuoteIdentifier(TableSchema), QuoteIdentifier(TableName), _strMatchCondition.ToString(),
                            QuoteIdentifier("#MM_" + TableSchema + TableName));

                        _command = new SqlCommand(_strDeleteCommand.ToString(), Connection);
                        _command.CommandTimeout = 0;
                        _command.ExecuteNonQuery();
                    }
                }

                // Update status on return
                _blnReturn = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clear the past variables
                if (_strMatchCondition != null) { GC.ReRegisterForFinalize(_strMatchCondition); }
                if (_strDeleteCommand != null) { GC.ReRegisterForFinalize(_strDeleteCommand);}
                // Clears resources
                if (_command != null) { _command.Dispose(); }
            }

            return _blnReturn;
        }
        /// <summary>
        /// Create the inner join script for the foreign key needed to avoid update mismtch caused by difference keys that related to the same thig. 
        /// The returning script looks like this "AND EXISTS(" + Environment.NewLine + "\t\t\tSELECT TOP 1 1  " + Environment.NewLine + "\t\t\tFROM" + Environment.NewLine + 
        /// "\t\t\t\t[dbo].[Adicionais] [AdicionalTB]" + Environment.NewLine + "\t\t\tWHERE" + Environment.NewLine + "\t\t\t\t[AdicionalTB].[PrecoAdicional] = " + 
        /// "[tempTB].[PrecoAdicional] COLLATE SQL_Latin1_General_CP1_CI_AS" + Environment.NewLine + "\t\t)" 
        /// </summary>
        private String ProcessRawDataForeingData(String TableSchema, String TableName, Boolean UseAND = true, Boolean UseWHERE = false)
        {
            StringBuilder _strMatchCondition = null;
            StringBuilder _strReturnString = null;
            String _lastSchema = "";
            String _lastTable = "";
            Int64 _lastKeyID = -1;

            try
            {
                _strMatchCondition = new StringBuilder();
                _strReturnString = new StringBuilder();

                foreach (CopyForeignKeysColumns _cfkc in _foreignKeysColumnsList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName))
                { 
                    // Check if it is the fist condition, keys as well
                    if (_lastSchema == "" && _lastTable == "" && _lastKeyID == -1 || _lastSchema == _cfkc.ReferentiedTableSchema && _lastTable == _cfkc.ReferentiedTableName && _lastKeyID == _cfkc.ForeignKeyID)
                    {

                        if (_strMatchCondition.ToString().Trim().Length > 0)
                        { _strMatchCondition.Append(" \t\t\t\tAND "); }
                        else
                        { _strMatchCondition.Append("\t\t\t\t"); }
                        _strMatchCondition.AppendFormat("[ForeingTB].{0} {2} = [tempTB].{1} {2}" + Environment.NewLine, QuoteIdentifier(_cfkc.ReferentiedColumnName), 
                            QuoteIdentifier(_cfkc.ColumnName), _tablesColumnsList.Find(tclItem => tclItem.TableSchema == _cfkc.TableSchema && tclItem.TableName == _cfkc.TableName && tclItem.ColumnName == _cfkc.ColumnName).ColumnCollationScript);
                    }
                    else
                    { 
                        if (UseAND || _strReturnString.Length > 0)
                        {
                            _strReturnString.Append(" " + Environment.NewLine + "\t\tAND ");
                        }
                        if (UseWHERE && _strReturnString.Length == 0)
                        {
                            _strReturnString.Append(" " + Environment.NewLine + "\tWHERE " + Environment.NewLine + "\t\t"); 
                        }
                        _strReturnString.AppendFormat("EXISTS(" + Environment.NewLine +
                                        "\t\t\tSELECT TOP 1 1" + Environment.NewLine +
                                        "\t\t\tFROM" + Environment.NewLine +
                                        "\t\t\t\t{0}.{1} [ForeingTB]" + Environment.NewLine +
                                        "\t\t\tWHERE" + Environment.NewLine +
                                        "{2}" + Environment.NewLine +
                                        "\t\t)", QuoteIdentifier(_lastSchema), QuoteIdentifier(_lastTable), _strMatchCondition.ToString());
                        _strMatchCondition.Clear();

                        // Clear the string to the first start
                        _strMatchCondition.Append("\t\t\t\t");
                        _strMatchCondition.AppendFormat("[ForeingTB].{0} {2} = [tempTB].{1} {2}" + Environment.NewLine, QuoteIdentifier(_cfkc.ReferentiedColumnName), 
                            QuoteIdentifier(_cfkc.ColumnName), _tablesColumnsList.Find(tclItem => tclItem.TableSchema == _cfkc.TableSchema && tclItem.TableName == _cfkc.TableName && tclItem.ColumnName == _cfkc.ColumnName).ColumnCollationScript);
                    }

                    _lastSchema = _cfkc.ReferentiedTableSchema;
                    _lastTable = _cfkc.ReferentiedTableName;
                    _lastKeyID = _cfkc.ForeignKeyID;
                }

                if (_lastSchema != "" && _lastTable != "" && _lastKeyID > -1)
                {
                    if (UseAND || _strReturnString.Length > 0)
                    {
                        _strReturnString.Append(" " + Environment.NewLine + "\t\tAND ");
                    }
                    if (UseWHERE && _strReturnString.Length == 0)
                    {
                        _strReturnString.Append(" " + Environment.NewLine + "\tWHERE " + Environment.NewLine + "\t\t");
                    }
                    _strReturnString.AppendFormat("EXISTS(" + Environment.NewLine +
                        "\t\t\tSELECT TOP 1 1" + Environment.NewLine +
                        "\t\t\tFROM" + Environment.NewLine +
                        "\t\t\t\t{0}.{1} [ForeingTB]" + Environment.NewLine +
                        "\t\t\tWHERE" + Environment.NewLine +
                        "{2}" + Environment.NewLine +
                        "\t\t)", QuoteIdentifier(_lastSchema), QuoteIdentifier(_lastTable), _strMatchCondition.ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clear all variables utilized in the method
                if (_strMatchCondition != null) { GC.ReRegisterForFinalize(_strMatchCondition); }
                if (_lastSchema != null) { GC.ReRegisterForFinalize(_lastSchema); }
                if (_lastTable != null) { GC.ReRegisterForFinalize(_lastTable); }
                GC.ReRegisterForFinalize(_lastKeyID);
            }

            return _strReturnString.ToString();
        }
        /// <summary>
        /// Process the insert options script from the temporary raw table to the target system
        /// </summary>
        private Boolean ProcessRawDataInsert(ref SqlConnection Connection, String TableSchema, String TableName, List<CopyTablesColumns> ColumnsList)
        {
            Boolean _blnReturn = false;
            Boolean _blnHaskey = false;
            Boolean _blnHasIdentity = false;
            StringBuilder _strMainColumns = null;
            StringBuilder _strTempColumns = null;
            StringBuilder _strMatchCondition = null;
            StringBuilder _strReturnString = null;
            SqlCommand _command = null;

            try
            {
                // Verify teh status of the list
                if (ColumnsList != null)
                {
                    // is anything enabled
                    if (ColumnsList.Count > 0)
                    {
                        _strMainColumns = new StringBuilder();
                        _strTempColumns = new StringBuilder();
                        _strMatchCondition = new StringBuilder();
                        _strReturnString = new StringBuilder();

                        // Verify if the key exists for the table to be updated
                        _blnHaskey = ColumnsList.Exists(item => item.IsKey);
                        // Verify if the table has an identity column
                        _blnHasIdentity = ColumnsList.Exists(item => item.IsIdentity);

                        // Create the columns lists and the match condition.
                        foreach (CopyTablesColumns _ctc in ColumnsList)
                        {
                            // Itens that are computed are not included
                            if (!_ctc.IsComputed)
                            {
                                // The main columns
                                if (_strMainColumns.ToString().Trim().Length > 0)
                                { _strMainColumns.Append(", "); }
                                _strMainColumns.Append(QuoteIdentifier(_ctc.ColumnName));

                                // The temporary import table
                                if (_strTempColumns.ToString().Trim().Length > 0)
                                { _strTempColumns.Append(", " + Environment.NewLine + "\t"); }
                                else
                                 { _strTempColumns.Append("\t"); }
                                _strTempColumns.AppendFormat("[tempTB].{0}", QuoteIdentifier(_ctc.ColumnName));

                                // The match condition
                                // There are 2 ways:
                                // 1) Pasting based on the key and another unique identifier
                                // 2) Pasting based on ALL the column information

                                // First case
                                if (_blnHaskey)
                                {
                                    // The key condition must be different in case we do not have a primary keyto find the record
                                    // because a given value in a record or in a set it considered NULL when it is a match.
                                    if (_ctc.IsKey)
                                    {
                                        if (_strMatchCondition.ToString().Trim().Length > 0)
                                        { _strMatchCondition.Append(" " + Environment.NewLine + "\t\t\tAND "); }
                                        else
                                        { _strTempColumns.Append("\t\t\t"); }
                                        _strMatchCondition.AppendFormat("[MainTB].{0} {1} = [tempTB].{0} {1} ", QuoteIdentifier(_ctc.ColumnName), _ctc.ColumnCollationScript);
                                    }
                                }
                                else
                                {
                                    // Create the match for all the columns
                                    if (_strMatchCondition.ToString().Trim().Length > 0)
                                    { _strMatchCondition.Append(" " + Environment.NewLine + "\t\t\tAND "); }
                                    else
                                    { _strTempColumns.Append("\t\t\t"); }
                                    _strMatchCondition.AppendFormat("[MainTB].{0} {1} = [tempTB].{0} {1} ", QuoteIdentifier(_ctc.ColumnName), _ctc.ColumnCollationScript);
                                }
                            }
                        }

                        // The procedure will have the way to clean the identity column. YES I know, overcharged! May change in the future! But 
                        // it is certain that is a person defined method, so he assumes the risk too.
                        if (_blnHasIdentity)
                        {
                            _strReturnString.AppendFormat(" SET IDENTITY_INSERT {0}.{1} {2};" + Environment.NewLine + Environment.NewLine, 
                                QuoteIdentifier(TableSchema), QuoteIdentifier(TableName), "ON");
                        }

                        // Primary table refence
                        _strReturnString.AppendFormat("INSERT INTO {0}.{1} ({2})" + Environment.NewLine +
                        "SELECT" + Environment.NewLine +
                        "{3}" + Environment.NewLine +
                        "FROM" + Environment.NewLine +
                        "\t{7} [tempTB]" + Environment.NewLine +
                        "WHERE" + Environment.NewLine +
                        "\tNOT EXISTS(" + Environment.NewLine +
                        "\t\tSELECT TOP 1 1" + Environment.NewLine +
                        "\t\tFROM" + Environment.NewLine +
                        "\t\t\t{0}.{1} [MainTB] " + Environment.NewLine +
                        "\t\tWHERE" + Environment.NewLine +
                        "{4}" + Environment.NewLine +
                        "\t){5}{6};" + Environment.NewLine, QuoteIdentifier(TableSchema), QuoteIdentifier(TableName), _strMainColumns.ToString(),
                            _strTempColumns.ToString(), _strMatchCondition.ToString(), 
                            ProcessRawDataForeingData(TableSchema, TableName), 
                            ProcessRawDataInsertUniqueData(TableSchema, TableName),
                            QuoteIdentifier("#MM_" + TableSchema + TableName));

                        // The procedure will have the way to clean the identity column. YES I know, overcharged! May change in the future! But 
                        // it is certain that is a person defined method, so it assumes the risk too.
                        if (_blnHasIdentity)
                        {
                            _strReturnString.Append(Environment.NewLine);
                            _strReturnString.AppendFormat(" SET IDENTITY_INSERT {0}.{1} {2};" + Environment.NewLine + Environment.NewLine,
                                QuoteIdentifier(TableSchema), QuoteIdentifier(TableName), "OFF");
                        }

                        _command = new SqlCommand(_strReturnString.ToString(), Connection);
                        _command.CommandTimeout = 0;
                        _command.ExecuteNonQuery();
                    }
                }

                // Update status on return
                _blnReturn = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clear the past variables
                if (_strMainColumns != null) { GC.ReRegisterForFinalize(_strMainColumns); }
                if (_strTempColumns != null) { GC.ReRegisterForFinalize(_strTempColumns); }
                if (_strMatchCondition != null) { GC.ReRegisterForFinalize(_strMatchCondition); }
                if (_strReturnString != null) { GC.ReRegisterForFinalize(_strReturnString); }
                GC.ReRegisterForFinalize(_blnHaskey);
                GC.ReRegisterForFinalize(_blnHasIdentity);

                // Clears resources
                if (_command != null) { _command.Dispose(); }
            }

            return _blnReturn;
        }
        /// <summary>
        /// Create the insert restriction for the insert operation. For example, in the Product table, there is a unique index with the family, descprition, weight and price. The ProductINTag and ProductID is the identification of the tables, ProductINTag is from the target table, ProductId is from the source.
        /// AND NOT EXISTS(
        ///   SELECT TOP 1 1 
        ///  FROM
        ///    [dbo].[Produtos] [UniqueTB]
        ///  WHERE
        ///     [UniqueTB].[ProdutoIdFamilia] = [tempTB].[ProdutoIdFamilia] 
        /// 	AND [UniqueTB].[ProdutoDesc] = [tempTB].[ProdutoDesc] 
        /// 	AND [UniqueTB].[ProdutoPeso] = [tempTB].[ProdutoPeso] 
        /// 	AND [UniqueTB].[ProdutoPreco] = [tempTB].[ProdutoPreco] 
        /// )
        /// </summary>
        private String ProcessRawDataInsertUniqueData(String TableSchema, String TableName)
        {
            StringBuilder _strMatchCondition = null;
            StringBuilder _strReturnString = null;

            try
            {
                _strMatchCondition = new StringBuilder();
                _strReturnString = new StringBuilder();

                // First the isnert procedural code, independdent from the update procedure
                foreach (CopyIndexes _ci in _indexesList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsUnique))
	            {
                    // Aucomatically restrict the insertion based on the u nique index available in teh destination table
                    foreach (CopyIndexesColumns _cic in _indexesColumnsList.FindAll(item => item.TableSchema == _ci.TableSchema && item.TableName == _ci.TableName 
                        && item.IndexID == _ci.IndexID && _tablesColumnsList.Exists(ctcItem => ctcItem.TableSchema == item.TableSchema && ctcItem.TableName == item.TableName 
                            && ctcItem.ColumnName == item.ColumnName && !ctcItem.IsComputed)))
	                {
                        if (_strMatchCondition.ToString().Trim().Length > 0)
                        { _strMatchCondition.Append(" \t\t\t\tAND "); }
                        else
                        { _strMatchCondition.Append("\t\t\t\t"); }
                        _strMatchCondition.AppendFormat("[UniqueTB].{0} {1} = [tempTB].{0} {1} " + Environment.NewLine, QuoteIdentifier(_cic.ColumnName), 
                            _tablesColumnsList.Find(tclItem => tclItem.TableSchema == _cic.TableSchema && tclItem.TableName == _cic.TableName && tclItem.ColumnName == _cic.ColumnName).ColumnCollationScript);
	                }

                    // Check to ensure that we have the cross-reference system eable to filter out
                    if (_strMatchCondition.ToString().Trim().Length > 0)
                    {
                        // Escape the data
                        _strReturnString.AppendFormat(Environment.NewLine + 
                            "\t\tAND NOT EXISTS(" + Environment.NewLine +
                        "\t\t\tSELECT TOP 1 1" + Environment.NewLine +
                        "\t\t\tFROM" + Environment.NewLine +
                        "\t\t\t\t{0}.{1} [UniqueTB]" + Environment.NewLine +
                        "\t\t\tWHERE" + Environment.NewLine +
                        "{2}" + Environment.NewLine +
                        "\t\t)", QuoteIdentifier(TableSchema), QuoteIdentifier(TableName), _strMatchCondition.ToString());
                    }
                    _strMatchCondition.Clear();


                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clear the past variables
                if(_strMatchCondition  != null) {GC.ReRegisterForFinalize(_strMatchCondition);}
            }

            return _strReturnString.ToString(); ;
        }
        /// <summary>
        /// Process the update script form the temporary raw table to the target system
        /// </summary>
        private Boolean ProcessRawDataUpdate(ref SqlConnection Connection, String TableSchema, String TableName, List<CopyTablesColumns> ColumnsList)
        {
            Boolean _blnReturn = false;
            StringBuilder _strMainColumns = null;
            StringBuilder _strMatchCondition = null;
            StringBuilder _strUpdateCommand = null;
            SqlCommand _command = null;
            String _strForeignKeyMatchCondition = null;
            String _strUniqueKeyMatchCondition = null;

            try
            {
                // Verify teh status of the list
                if (ColumnsList != null)
                {
                    // is anything enabled
                    if (ColumnsList.Count > 0)
                    {
                        // In case there are values than only the primary key
                        if (ColumnsList.Count > ColumnsList.FindAll(item => item.IsKey).Count)
                        {
                            _strMainColumns = new StringBuilder();
                            _strMatchCondition = new StringBuilder();
                            _strUpdateCommand = new StringBuilder();

                            // The key condition must be different in case we do not have a primary keyto find the record
                            // because a given value in a record or in a set it considered NULL when it is a match.
                            if (ColumnsList.Exists(item => item.IsKey))
                            {
                                // Create the join condition based on the key columns.
                                foreach (CopyTablesColumns _ctc in ColumnsList.FindAll(item => item.IsKey))
                                {
                                    if (!_ctc.IsComputed)
                                    {
                                        if (_strMatchCondition.ToString().Trim().Length > 0)
                                        { _strMatchCondition.Append(" " + Environment.NewLine + "\tAND "); }
                                        else
                                        { _strMatchCondition.Append("\t"); }
                                        _strMatchCondition.AppendFormat("[MainTB].{0} = [tempTB].{0} {1}", QuoteIdentifier(_ctc.ColumnName), _ctc.ColumnCollationScript);
                                    }
                                }
                                // Create the set list based on the non key columns.
                                foreach (CopyTablesColumns _ctc in ColumnsList.FindAll(item => !item.IsKey))
                                {
                                    if (!_ctc.IsComputed)
                                    {
                                        if (_strMainColumns.ToString().Trim().Length > 0)
                                        { _strMainColumns.Append(", " + Environment.NewLine + "\t"); }
                                        else
                                        { _strMainColumns.Append("\t"); }
                                        _strMainColumns.AppendFormat("[MainTB].{0} = [tempTB].{0} {1}", QuoteIdentifier(_ctc.ColumnName), _ctc.ColumnCollationScript);
                                    }
                                }

                                // Calls the method to return the foreign key matchin script
                                _strForeignKeyMatchCondition = ProcessRawDataForeingData(TableSchema, TableName, false, true);
                                _strUniqueKeyMatchCondition = ProcessRawDataUpdateUniqueData(TableSchema, TableName, String.IsNullOrEmpty(_strForeignKeyMatchCondition) ? false : true, String.IsNullOrEmpty(_strForeignKeyMatchCondition) ? true : false, ColumnsList.FindAll(item => item.IsKey)); ;

                                _strUpdateCommand.AppendFormat("UPDATE [MainTB] " + Environment.NewLine +
                                    "SET" + Environment.NewLine +
                                    "{2}" + Environment.NewLine +
                                    "FROM " + Environment.NewLine +
                                    "\t{0}.{1} [MainTB] " + Environment.NewLine +
                                    "INNER JOIN" + Environment.NewLine +
                                    "\t{6} [tempTB]" + Environment.NewLine +
                                    "ON" + Environment.NewLine +
                                    "{3}{4}{5};" + Environment.NewLine, QuoteIdentifier(TableSchema), QuoteIdentifier(TableName), 
                                    _strMainColumns.ToString(), _strMatchCondition.ToString(), _strForeignKeyMatchCondition, _strUniqueKeyMatchCondition,
                                    QuoteIdentifier("#MM_" + TableSchema + TableName));

                                _command = new SqlCommand(_strUpdateCommand.ToString(), Connection);
                                _command.CommandTimeout = 0;
                                _command.ExecuteNonQuery();
                            }
                        }
                    }
                }

                // Update status on return
                _blnReturn = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clear the past variables
                if (_strMainColumns != null) { GC.ReRegisterForFinalize(_strMainColumns); }
                if (_strMatchCondition != null) { GC.ReRegisterForFinalize(_strMatchCondition);}
                if (_strUpdateCommand != null) { GC.ReRegisterForFinalize(_strUpdateCommand);}
                if (_strForeignKeyMatchCondition != null) { GC.ReRegisterForFinalize(_strForeignKeyMatchCondition);}
                // Clears resources
                if (_command != null) { _command.Dispose(); }
            }

            return _blnReturn;
        }
        /// <summary>
        /// Create a not exists in 
        /// AND NOT EXISTS(
        /// SELECT TOP 1 1
        /// FROM 
        ///     [dbo].[Produtos] [UniqueTB] 
        /// WHERE 
        ///     [UniqueTB].[ProdutoIdFamilia] = [tempTB].[ProdutoIdFamilia] 
        /// 	AND [UniqueTB].[ProdutoDesc] = [tempTB].[ProdutoDesc] 
        /// 	AND [UniqueTB].[ProdutoPeso] = [tempTB].[ProdutoPeso] 
        /// 	AND [UniqueTB].[ProdutoPreco] = [tempTB].[ProdutoPreco] 
        /// )
        /// </summary>
        private String ProcessRawDataUpdateUniqueData(String TableSchema, String TableName, Boolean UseAND = true, Boolean UseWHERE = false, List<CopyTablesColumns> KeyColumnsList = null)
        {
            StringBuilder _strExceptionKeyMatchCondition = null;
            StringBuilder _strMatchCondition = null;
            StringBuilder _strReturnString = null;

            try
            {
                _strReturnString = new StringBuilder();

                if (KeyColumnsList != null)
                {
                    if (KeyColumnsList.Count > 0)
                    {
                        _strExceptionKeyMatchCondition = new StringBuilder();
                        _strMatchCondition = new StringBuilder();

                        // First, lets discover if has a key to avoid self destruction. In the uah...  early version I 
                        // considered that everyone that execute this routing will have them, but this may not be trure. 
                        // And this does not make any modification on how it works!, it just is a safety net to all. (\o/ ???)
                        foreach (CopyTablesColumns _ctc in KeyColumnsList)
                        { 
                            if (!_ctc.IsComputed)
                            {
                                if (_strExceptionKeyMatchCondition.ToString().Trim().Length > 0)
                                { _strExceptionKeyMatchCondition.Append(" \t\t\t\tAND "); }
                                else
                                { _strExceptionKeyMatchCondition.Append(" \t\t\t\t"); }
                                _strExceptionKeyMatchCondition.AppendFormat("[UniqueTB].{0} {1} <> [tempTB].{0} {1}" + Environment.NewLine, QuoteIdentifier(_ctc.ColumnName), _ctc.ColumnCollationScript);
                            }
                        }
                        // Add the unique indexes
                        if (_strExceptionKeyMatchCondition.ToString().Trim().Length > 0)
                        {

                            // First the isnert procedural code, independdent from the update procedure
                            foreach (CopyIndexes _ci in _indexesList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsUnique))
                            {
                                // Aucomatically restrict the insertion based on the u nique index available in teh destination table
                                foreach (CopyIndexesColumns _cic in _indexesColumnsList.FindAll(item => item.TableSchema == _ci.TableSchema && item.TableName == _ci.TableName 
                                    && item.IndexID == _ci.IndexID && _tablesColumnsList.Exists(ctcItem => ctcItem.TableSchema == item.TableSchema && ctcItem.TableName == item.TableName 
                                        && ctcItem.ColumnName == item.ColumnName && !ctcItem.IsComputed)))
                                {
                                    _strMatchCondition.AppendFormat("\t\t\t\tAND [UniqueTB].{0} {1} = [tempTB].{0} {1} " + Environment.NewLine, 
                                        QuoteIdentifier(_cic.ColumnName), _tablesColumnsList.Find(tclItem => tclItem.TableSchema == _cic.TableSchema && tclItem.TableName == _cic.TableName 
                                            && tclItem.ColumnName == _cic.ColumnName).ColumnCollationScript);
                                }

                                // Check to ensure that we have the cross-reference system eable to filter out
                                if (_strMatchCondition.ToString().Trim().Length > 0)
                                {
                                    // Escape the data
                                    if (UseAND || _strReturnString.Length > 0)
                                    {
                                        _strReturnString.Append(" " + Environment.NewLine + "\t\tAND ");
                                    }
                                    if (UseWHERE && _strReturnString.Length == 0)
                                    {
                                        _strReturnString.Append(" " + Environment.NewLine + "\tWHERE " + Environment.NewLine + "\t\t");
                                    }
                                    _strReturnString.AppendFormat(Environment.NewLine +
                                    "\t\tNOT EXISTS(" + Environment.NewLine +
                                    "\t\t\tSELECT TOP 1 1" + Environment.NewLine +
                                    "\t\t\tFROM" + Environment.NewLine +
                                    "\t\t\t\t{0}.{1} [UniqueTB]" + Environment.NewLine +
                                    "\t\t\tWHERE" + Environment.NewLine +
                                    "{2}" + Environment.NewLine +
                                    "{3}" + Environment.NewLine +
                                    "\t\t)", QuoteIdentifier(_ci.TableSchema), QuoteIdentifier(_ci.TableName), _strExceptionKeyMatchCondition.ToString(), _strMatchCondition.ToString());
                                }
                                _strMatchCondition.Clear();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clear all variables utilized in the method
                if (_strExceptionKeyMatchCondition != null) { GC.ReRegisterForFinalize(_strExceptionKeyMatchCondition); }
                if (_strMatchCondition != null) { GC.ReRegisterForFinalize(_strMatchCondition); }
            }

            return _strReturnString.ToString();
        }
        /// <summary>
        /// Refines the schema information based on the files to be imported. Removes the references to the 
        /// tables that refers to tables that do not exists on the destination database that will not be imported.
        /// Make also a column clean up when going for the data type check in the other component.
        /// </summary>
        private Boolean RemoveForeignKeysToNonExistentTables()
        {
            Boolean _blnReturn = false;
            // holds the database where specified tables will be dumped
            SqlConnection _connection = null;
            StringBuilder _fkCheckExistingTable = null;
            String currentSchema = null;
            String currentTable = null;
            Boolean _checkColumnsExisting = false;
            // Index of the item to be removed from the lists
            Int32 _currentColumn = -1;
            // Command to talk to the database
            SqlCommand _command = null;
            // Table fetch loop mechanism
            SqlDataReader _reader = null;

            try
            {
                // Fixed number of steps for the progress bar
                RefiningForeignKeysMaximum = 6;
                RefiningForeignKeysValue = 0;
                // Deals with the check of foreign keys only necessary in case there is anything to do
                if (_foreignKeysList != null)
                {
                    if (_foreignKeysList.Count > 0)
                    { 
                        _fkCheckExistingTable = new StringBuilder();

                        // Verifies if the columns check routine is necessary.
                        if (_foreignKeysColumnsList != null)
                        {
                            if (_foreignKeysColumnsList.Count > 0)
                            { _checkColumnsExisting = true; }
                        }

                        // Creates the Select statement with the script reference for the verification on the target database
                        foreach (CopyForeignKeys _cfk in _foreignKeysList.FindAll(item => !_tablesList.Exists(tItem => tItem.TableSchema == item.ReferentiedTableSchema && tItem.TableName == item.ReferentiedTableName)))
                        { _fkCheckExistingTable.Append(_cfk.CheckReferentiedTableScript); }
                        // Update the current progress
                        RefiningForeignKeysValue += 1;

                        // Open the connection with the target database
                        _connection = new SqlConnection(_connectionString);
                        _connection.Open();
                        _command = new SqlCommand(String.Format(_checkForeignKeyTableScript, _databaseCollation, _fkCheckExistingTable.ToString()), _connection);
                        _command.CommandTimeout = 0;
                        _reader = _command.ExecuteReader();

                        // Update the current progress
                        RefiningForeignKeysValue += 1;

                        // Remove entries of RIV for those whi do not have a table on the target database
                        while (_reader.Read())
                        {
                            currentSchema = GetDatabaseStringValue(_reader.GetValue(0));
                            currentTable = GetDatabaseStringValue(_reader.GetValue(1));

                            // Remove the row in which it refers to
                            _currentColumn = _foreignKeysList.FindIndex(item => item.ReferentiedTableSchema == currentSchema && item.ReferentiedTableName == currentTable);
                            if (_currentColumn > -1)
                            { _foreignKeysList.RemoveAt(_currentColumn); }
                            // In case we must check for the columns
                            if (_checkColumnsExisting)
                            { 
                                // Clean all columns that refers to the issued schena and table thar are not valid in the target system
                                _currentColumn = 0;
                                while (_currentColumn > -1)
                                {
                                    _currentColumn = _foreignKeysColumnsList.FindIndex(item => item.ReferentiedTableSchema == currentSchema && item.ReferentiedTableName == currentTable);
                                    if (_currentColumn > -1)
                                    { _foreignKeysColumnsList.RemoveAt(_currentColumn); }
                                }
                                _currentColumn = -1;
                            }
                        }
                        // Update the current progress
                        RefiningForeignKeysValue += 1;
                        _reader.Close();
                        _reader.Dispose();

                        // In case we must check for the columns
                        if (_checkColumnsExisting)
                        {
                            _fkCheckExistingTable.Clear();
                            // Creates the Select statement with the script reference for the verification on the target database
                            foreach (CopyForeignKeysColumns _cfkc in _foreignKeysColumnsList.FindAll(item => !_tablesColumnsList.Exists(tItem => tItem.TableSchema == item.ReferentiedTableSchema && tItem.TableName == item.ReferentiedTableName && tItem.ColumnName == item.ReferentiedColumnName)))
                            { _fkCheckExistingTable.Append(_cfkc.CheckReferentiedTableScript); }
                            // Update the current progress
                            RefiningForeignKeysValue += 1;
                            _command = new SqlCommand(String.Format(_checkForeignKeyColumnsScript, _databaseCollation, _fkCheckExistingTable.ToString()), _connection);
                            _command.CommandTimeout = 0;
                            _reader = _command.ExecuteReader();

                            // Update the current progress
                            RefiningForeignKeysValue += 1;

                            // Remove entries of RIV for those whi do not have a table on the target database
                            while (_reader.Read())
                            {
                                currentSchema = GetDatabaseStringValue(_reader.GetValue(0));
                                currentTable = GetDatabaseStringValue(_reader.GetValue(1));

                                // Remove the row in which it refers to
                                _currentColumn = _foreignKeysList.FindIndex(item => item.ReferentiedTableSchema == currentSchema && item.ReferentiedTableName == currentTable);
                                if (_currentColumn > -1)
                                { _foreignKeysList.RemoveAt(_currentColumn); }
                                // Clean all columns that refers to the issued schena and table thar are not valid in the target system
                                _currentColumn = 0;
                                while (_currentColumn > -1)
                                {
                                    _currentColumn = _foreignKeysColumnsList.FindIndex(item => item.ReferentiedTableSchema == currentSchema && item.ReferentiedTableName == currentTable);
                                    if (_currentColumn > -1)
                                    { _foreignKeysColumnsList.RemoveAt(_currentColumn); }
                                }
                                _currentColumn = -1;
                            }
                            // Update the current progress
                            RefiningForeignKeysValue += 1;
                            _reader.Close();
                            _reader.Dispose();
                        }
                    }
                }

                // Sometimes, some progress is marginaly not correct
                RefiningForeignKeysValue = RefiningForeignKeysMaximum;
                _blnReturn = true;
            }
            catch (Exception ex)
            {
                _blnReturn = false;
                ErrorMessages = ex.Message;
            }
            finally
            {
                // Closes and dispose the reader
                if (_reader != null)
                {
                    if (!_reader.IsClosed)
                    { _reader.Close(); }
                    _reader.Dispose();
                }
                // Closes and dispose the command
                if (_command != null)
                { _command.Dispose(); }
                // Closes the connection and clear it from memory
                if (_connection != null)
                {
                    if (_connection.State != ConnectionState.Closed && _connection.State != ConnectionState.Broken)
                    { _connection.Close(); }
                    // verifica se há conexão
                    _connection.Dispose();
                }
                // Clears stating variables
                if (_fkCheckExistingTable != null) { GC.ReRegisterForFinalize(_fkCheckExistingTable); }
                GC.ReRegisterForFinalize(_currentColumn);
                GC.ReRegisterForFinalize(_checkColumnsExisting);
                if (currentSchema != null) { GC.ReRegisterForFinalize(currentSchema); }
                if (currentTable != null) { GC.ReRegisterForFinalize(currentTable); }
            }

            return _blnReturn;
        }
        /// <summary>
        /// Reset the status bars of the loading status page to the default value.
        /// </summary>
        private void ResetLoadingStatusPage()
        {
            try
            {
                // Reset all properties to the default value
                _loadingStatusPage.DecriptionProgressValue = 0;
                _loadingStatusPage.DecriptionProgressMaximum = 100;
                _loadingStatusPage.DecriptionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_PENDING;
                _loadingStatusPage.DecompressionProgressValue = 0;
                _loadingStatusPage.DecompressionProgressMaximum = 100;
                _loadingStatusPage.DecompressionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_PENDING;
                _loadingStatusPage.SchemasLoadingProgressValue = 0;
                _loadingStatusPage.SchemasLoadingProgressMaximum = 100;
                _loadingStatusPage.SchemasLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_PENDING;
                _loadingStatusPage.TableLoadingProgressValue = 0;
                _loadingStatusPage.TableLoadingProgressMaximum = 100;
                _loadingStatusPage.TableLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_PENDING;
            }
            catch (Exception ex)
            {
                // Let it pass trhough
                throw ex;
            }
        } 
        /// <summary>
        /// Validade the copy file for decompression. It ensures that all of the fields available to the procedure are correct before the start of the process.
        /// </summary>
        private void ValidateLoadCopyFile()
        {
            try
            {
                // First run: isNullOrEmpty, and limit
                if (String.IsNullOrEmpty(FileLocation))
                { throw new Exception("You must select the file location."); }
                if(FileLocation.Trim().Length < 8)
                {throw new Exception("Invalid file location."); }

                // In case it is encrypted
                if (IsFileEncrypted)
                {
                    if (String.IsNullOrEmpty(EncryptionPassword))
                    { throw new Exception("If you are loading an encrypted the file, it must have a password."); }
                    if (EncryptionPassword.Trim().Length < 6)
                    { throw new Exception("The encryption password must have at least 6 digits."); }
                }

            }
            catch (Exception ex)
            {
                // Let it pass trhough
                throw ex;
            }
        }
        #endregion Stage Responsible Methods
    }
}
