/*
 * Pastes database tables from a copy file into the SQL Server database named by the connection
 * string, in two phases. LoadCopyFile decrypts a .mec file when needed, unzips it into a per-run
 * temporary folder and loads schemas and tables for the selection pages. ImportCopyFile then loads
 * the remaining metadata, turns stored IDs into names, and creates assemblies, schemas and types.
 * It orders the tables using their foreign key references and, table by table, builds structure,
 * loads rows and merges them. Every stage reads private lists filled by earlier stages, so the
 * owner must assign the pages, then call LoadCopyFile and only then ImportCopyFile.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using MireRex.SSMSTools2012.DataAccess;
using MireRex.SSMSTools2012.DataAccess.Compression;
using MireRex.SSMSTools2012.DataAccess.Security;
using MireRex.SSMSTools2012.SaveFiles.Data;
using MireRex.SSMSTools2012.UI.Support;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Holds the whole state of one paste: the owner form, the SQL templates passed in, the lists
    /// read from the copy file, and the pages shown in the owner's frame. The long steps run on the
    /// calling thread. After each progress change they call DoEvents so the pages can repaint
    /// between steps.
    /// </summary>
    public class frmPasteDataMVVM
    {
        #region Global Variables

        /// <summary>
        /// Set by Dispose once it has walked every list, so a second call finds it true and does
        /// nothing.
        /// </summary>
        private bool _isDisposed = false;
        /// <summary>
        /// Target database. CreateAssemblies, CreateSchemas, CreateDataTypes and the discovery
        /// stages each open and close their own connection from it. ImportData keeps a single
        /// connection open for all per-table work and passes it by ref to the helpers.
        /// </summary>
        private string _connectionString = null;
        /// <summary>
        /// Format template filled with the table schema {0}, the table name {1} and the two script
        /// parts {2} and {3} returned by CopyTablesColumns.GetCollationDiscoveryColumnScript.
        /// GetTableColumnsCollations reads four result sets from it in a fixed order, so the
        /// template must produce them in that order.
        /// </summary>
        private string _collationDiscoveryScript = null;
        /// <summary>
        /// Passed unchanged to CopyPrimaryKey.GetCreatePrimaryKeyScript together with
        /// _primaryKeyList and the table names. CreatePrimaryKey runs whatever statement that
        /// builder returns.
        /// </summary>
        private string _primaryKeyCreateScript = null;
        private string _assemblyCreateScript = null;
        /// <summary>
        /// Template taking the database collation {0}, a batch of INSERT statements into
        /// #tblTableToImport {1}, and a batch into #tblImpotReferences {2}. GetTableImportOrder
        /// expects it to return TABLE_SCHEMA, TABLE_NAME and NR_TableImportOrder columns.
        /// </summary>
        private string _importOrderScript = null;
        /// <summary>
        /// Template taking the database collation {0} and the concatenated
        /// CheckReferentiedTableScript texts of foreign keys {1}. Each row it returns must carry a
        /// schema name in column 0 and a table name in column 1.
        /// </summary>
        private string _checkForeignKeyTableScript = null;
        /// <summary>
        /// Same shape as the table check: collation {0} and the concatenated checks of foreign key
        /// column rows {1}. Rows must have schema and table names in their first two columns.
        /// </summary>
        private string _checkForeignKeyColumnsScript = null;
        /// <summary>
        /// Template with thirteen placeholders, {0} to {12}, filled in CreateForeingKeys. They hold
        /// the owning and referenced table names, the key name, four column lists, the column count
        /// and the three option scripts.
        /// </summary>
        private string _createForeignKeyScript = null;
        /// <summary>
        /// Template with nine placeholders, {0} to {8}, filled in CreateIndexes. They hold the
        /// table, the uniqueness flag, the index name, the column lists and count, and the optional
        /// INCLUDE and WHERE parts.
        /// </summary>
        private string _createIndexScript = null;
        /// <summary>
        /// Template filled with the table schema, table name, constraint name and constraint
        /// definition, in positions {0} to {3}.
        /// </summary>
        private string _createCheckConstraintScript = null;
        /// <summary>
        /// Created in the constructor; exposed so the owner can show it and copy the chosen path
        /// into FileLocation.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog _openFileDialog = null;
        /// <summary>
        /// Path of the chosen copy file. A .mec ending is what IsFileEncrypted treats as encrypted,
        /// and for plain files this path is what gets unzipped.
        /// </summary>
        private string _fileLocation = null;
        /// <summary>
        /// Read only for encrypted files. ValidateLoadCopyFile requires it to be non-empty and at
        /// least six characters long after trimming.
        /// </summary>
        private string _encryptionPassword = null;
        /// <summary>
        /// Folder the copy file is unzipped into, built by CreateTemporaryDirectory. Every Load
        /// call in this class reads from it. For an encrypted file, the decrypted copy is written
        /// next to it under this path plus .mmc.
        /// </summary>
        private string _temporaryFilesPath = null;
        /// <summary>
        /// Captured at the start of LoadCopyFile and formatted into the temporary folder name, so
        /// each load gets its own folder.
        /// </summary>
        private DateTime _currentTime = DateTime.MinValue;
        /// <summary>
        /// Form whose frame hosts the pages. IsImportButtonEnabled and IsCancelButtonEnabled
        /// forward straight to it.
        /// </summary>
        private frmPasteData _owner = null;
        /// <summary>
        /// Filled by LoadSchemasFile. It supplies table schema names in LoadTableFile and all
        /// schema lookups in DesimplifyingSchemaID, and it drives CreateSchemas.
        /// </summary>
        private List<Schema> _schemaList = null;
        /// <summary>
        /// Master table list bound to the tables page. Every per-table choice lives on its items.
        /// GetTableImportOrder replaces the list with a copy sorted by import order, and ImportData
        /// reverses it temporarily for deletes.
        /// </summary>
        private List<CopyTables> _tablesList = null;
        /// <summary>
        /// Grows table by table as the indexes page asks for a table through GetReferenciedIndex.
        /// LoadIndexesFile then trims it down to selected entries of tables that include indexes.
        /// </summary>
        private List<CopyIndexes> _indexesList = null;
        /// <summary>
        /// Loaded by LoadTypeFile. It drives CreateDataTypes, gives columns their type names in
        /// DesimplifyingDataTypeID, and chooses each parameter's SqlDbType in GetDistinctValue by
        /// DataTypeID.
        /// </summary>
        private List<DataType> _typeList = null;
        /// <summary>
        /// Assemblies stored in the copy file, created in the target by CreateAssemblies. Their
        /// names are copied onto _dataTypeAssemblyList by DesimplifyingAssemblyID.
        /// </summary>
        private List<CopyAssemblies> _assemblyList = null;
        /// <summary>
        /// Links between data types and assemblies. After the desimplifying passes fill in their
        /// names, GetCreateAssemblyTypeScript reads them.
        /// </summary>
        private List<CopyDataTypeAssembly> _dataTypeAssemblyList = null;
        /// <summary>
        /// Foreign keys grown per table by GetReferenciedForeignKeys and trimmed by
        /// LoadForeignKeysFile. RemoveForeignKeysToNonExistentTables can shrink the list further
        /// before ImportData creates them.
        /// </summary>
        private List<CopyForeignKeys> _foreignKeysList = null;
        /// <summary>
        /// Columns of every loaded table. They are appended table by table in
        /// LoadTablesColumnsFile, so each table's columns sit in one contiguous run that ImportData
        /// slices with GetRange.
        /// </summary>
        private List<CopyTablesColumns> _tablesColumnsList = null;
        /// <summary>
        /// Index column rows for every loaded table, named by DesimplifyingColumnID and
        /// DesimplifyingIndexID. CreateIndexes and the unique tests read them.
        /// </summary>
        private List<CopyIndexesColumns> _indexesColumnsList = null;
        /// <summary>
        /// Foreign key column rows for every loaded table. RemoveForeignKeysToNonExistentTables can
        /// remove rows whose referenced table or column is dropped.
        /// </summary>
        private List<CopyForeignKeysColumns> _foreignKeysColumnsList = null;
        /// <summary>
        /// Primary key column rows for every loaded table. The desimplifying passes add table and
        /// column names to them.
        /// </summary>
        private List<CopyPrimaryKey> _primaryKeyList = null;
        /// <summary>
        /// Functions each imported table depends on. GetDependentFunctionsPresent sets
        /// IsFunctionExisting on each one, so CreateDependentFunctions only creates the absent
        /// ones.
        /// </summary>
        private List<CopyTableFunctionDependencies> _tableFunctionDependenciesList = null;
        /// <summary>
        /// Code batches joined to dependencies by TableFunctionDependencyID; one dependency can own
        /// several batches.
        /// </summary>
        private List<CopyFunctionCode> _functionCodeList = null;
        /// <summary>
        /// Check constraints grown per table by GetReferenciedCheckConstraints and trimmed by
        /// LoadCheckConstraints.
        /// </summary>
        private List<CopyCheckConstraints> _checkConstraintsList = null;
        /// <summary>
        /// Set by GetTableColumnsCollations. It is later formatted as {0} into the import order
        /// template and both foreign key check templates.
        /// </summary>
        private string _databaseCollation = null;

        /// <summary>
        /// Pages are created outside this class and assigned through the internal properties.
        /// LoadCopyFile, ImportCopyFile and the MoveTo methods use them without null checks, so
        /// they must be set first.
        /// </summary>
        private pgPasteDataLoadingStatus _loadingStatusPage = null;
        private pgPasteDataTables _tablesPage = null;
        private pgPasteDataIndexes _indexesPage = null;
        private pgPasteDataForeignKeys _foreignKeysPage = null;
        private pgPasteDataCheckConstraints _checkConstraintsPage = null;
        private pgPasteDataImportingStatus _importingStatusPage = null;

        /// <summary>
        /// Inclusive start and end positions in _indexesList of the indexes of the table last
        /// passed to GetReferenciedIndex. A value of -1 in either means there are none.
        /// CurrentIndexesList turns the pair into a GetRange call.
        /// </summary>
        private int _indexInitialIndex = -1;
        private int _indexFinalIndex = -1;
        /// <summary>
        /// Same inclusive range scheme for _foreignKeysList, set by GetReferenciedForeignKeys and
        /// read by CurrentForeignKeysList.
        /// </summary>
        private int _foreignKeysInitialIndex = -1;
        private int _foreignKeysFinalIndex = -1;
        /// <summary>
        /// Same inclusive range scheme for _checkConstraintsList, set by
        /// GetReferenciedCheckConstraints and read by CurrentCheckConstraintsList.
        /// </summary>
        private int _checkConstraintsInitialIndex = -1;
        private int _checkConstraintsFinalIndex = -1;

        #endregion

        #region Constructors And Destructors

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="ConnectionString">
        /// Specifies the connection string of the database we will be importing into.
        /// </param>
        public frmPasteDataMVVM(
            frmPasteData Owner,
            string ConnectionString,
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
            try
            {
                // Only references and strings are stored here; nothing is validated or run until
                // LoadCopyFile and ImportCopyFile.
                this._owner = Owner;
                this._connectionString = ConnectionString;
                this._collationDiscoveryScript = CollationDiscoveryScript;
                this._primaryKeyCreateScript = PrimaryKeyCreateScript;
                this._assemblyCreateScript = AssemblyCreateScript;
                this._importOrderScript = ImportOrderScript;
                this._createForeignKeyScript = CreateForeignKeyScript;
                this._createIndexScript = CreateIndexScript;
                this._checkForeignKeyTableScript = CheckForeignKeyTableScript;
                this._checkForeignKeyColumnsScript = CheckForeignKeyColumnsScript;
                this._createCheckConstraintScript = CreateCheckConstraintScript;

                // Built up front so the OpenFileDialog property can be used right after
                // construction.
                this.CreateOpenFileDialog();
            }
            catch (System.Exception Ex) { throw Ex; }
        }

        #endregion

        #region Properties

        #region Public Properties

        /// <summary>
        /// Gets or sets the password used to decrpyt a copy file.
        /// </summary>
        public string EncryptionPassword
        {
            get { return this._encryptionPassword; }
            set { this._encryptionPassword = value; }
        }

        /// <summary>
        /// Gets or sets the location of the file been imported.
        /// </summary>
        public string FileLocation
        {
            get { return this._fileLocation; }
            set { this._fileLocation = value; }
        }

        /// <summary>
        /// Gets or sets a list of indexes that can be displayed based on the tables list.
        /// </summary>
        public List<CopyIndexes> IndexesList
        {
            get { return this._indexesList; }
            set { this._indexesList = value; }
        }

        /// <summary>
        /// Gets whether the object has been disposed of by garbage collection.
        /// </summary>
        public bool IsDisposed
        {
            get { return this._isDisposed; }
            private set { this._isDisposed = value; }
        }

        /// <summary>
        /// Gets whether this transfer is enecrypted.
        /// </summary>
        public bool IsFileEncrypted
        {
            get
            {
                bool tempIsEncrypted = false;
                // A null or empty location counts as not encrypted. The test is a plain EndsWith,
                // which compares case by case: backup.mec is encrypted, while backup.MEC and
                // backup.mmc are not.
                if (!String.IsNullOrEmpty(this._fileLocation))
                {
                    if (this._fileLocation.EndsWith(".mec"))
                    {
                        tempIsEncrypted = true;
                    }
                }
                return tempIsEncrypted;
            }
        }

        /// <summary>
        /// Gets or sets a reference to the copy files open file dialog.
        /// </summary>
        public System.Windows.Forms.OpenFileDialog OpenFileDialog
        {
            get { return this._openFileDialog; }
            set { this._openFileDialog = value; }
        }

        /// <summary>
        /// Gets or sets a list of schemas.
        /// </summary>
        public List<Schema> SchemaList
        {
            get { return this._schemaList; }
            set { this._schemaList = value; }
        }

        /// <summary>
        /// Gets or sets a list of tables.
        /// </summary>
        public List<CopyTables> TablesList
        {
            get { return this._tablesList; }
            set { this._tablesList = value; }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Exposes only the slice of _checkConstraintsList belonging to the table last loaded by
        /// GetReferenciedCheckConstraints. With start 3 and end 5, GetRange(3, 5 - 3 + 1) returns
        /// the items at 3, 4 and 5. GetRange copies the list but not the items, so a flag changed
        /// on a returned item is already changed in the master list.
        /// </summary>
        public List<CopyCheckConstraints> CurrentCheckConstraintsList
        {
            get
            {
                List<CopyCheckConstraints> returnValue = null;
                try
                {
                    if (this._checkConstraintsList != null)
                    {
                        // Both bounds must be set. A missing master list or an unset range
                        // produces an empty list, so callers never get null from this getter.
                        if (_checkConstraintsInitialIndex > -1 && _checkConstraintsFinalIndex > -1)
                        {
                            returnValue = this._checkConstraintsList.GetRange(_checkConstraintsInitialIndex,
                                _checkConstraintsFinalIndex - _checkConstraintsInitialIndex + 1);
                        }
                        else
                        {
                            returnValue = new List<CopyCheckConstraints>();
                        }
                    }
                    else
                    {
                        returnValue = new List<CopyCheckConstraints>();
                    }
                }
                catch (System.Exception Ex) { throw Ex; }

                return returnValue;
            }
            set
            {
                // Copies IsSelected back onto the master item with the same CheckConstraintID.
                // Each incoming ID is expected to exist in _checkConstraintsList, because the Find
                // result is used without a null test.
                if (value != null)
                {
                    for (int i = 0; i < value.Count; i++)
                    {
                        this._checkConstraintsList.Find(item => item.CheckConstraintID == value[i].CheckConstraintID).IsSelected = value[i].IsSelected;
                    }
                }
            }
        }

        /// <summary>
        /// Slice of _indexesList for the table last loaded by GetReferenciedIndex, built with the
        /// same inclusive range rule. Returned items are the master items themselves.
        /// </summary>
        public List<CopyIndexes> CurrentIndexesList
        {
            get
            {
                List<CopyIndexes> returnValue = null;
                try
                {
                    if (this._indexesList != null)
                    {
                        if (_indexInitialIndex > -1 && _indexFinalIndex > -1)
                        {
                            returnValue = this._indexesList.GetRange(_indexInitialIndex, _indexFinalIndex - _indexInitialIndex + 1);
                        }
                        else
                        {
                            returnValue = new List<CopyIndexes>();
                        }
                    }
                    else
                    {
                        returnValue = new List<CopyIndexes>();
                    }
                }
                catch (System.Exception Ex) { throw Ex; }

                return returnValue;
            }
            set
            {
                // Copies IsSelected back by IndexID onto the master entries; each incoming IndexID
                // is expected to be present.
                if (value != null)
                {
                    for (int i = 0; i < value.Count; i++)
                    {
                        this._indexesList.Find(item => item.IndexID == value[i].IndexID).IsSelected = value[i].IsSelected;
                    }
                }
            }
        }

        /// <summary>
        /// Slice of _foreignKeysList for the table last loaded by GetReferenciedForeignKeys, built
        /// with the same inclusive range rule and sharing the master items.
        /// </summary>
        public List<CopyForeignKeys> CurrentForeignKeysList
        {
            get
            {
                List<CopyForeignKeys> returnValue = null;
                try
                {
                    if (this._foreignKeysList != null)
                    {
                        if (_foreignKeysInitialIndex > -1 && _foreignKeysFinalIndex > -1)
                        {
                            returnValue = this._foreignKeysList.GetRange(_foreignKeysInitialIndex, _foreignKeysFinalIndex - _foreignKeysInitialIndex + 1);
                        }
                        else
                        {
                            returnValue = new List<CopyForeignKeys>();
                        }
                    }
                    else
                    {
                        returnValue = new List<CopyForeignKeys>();
                    }
                }
                catch (System.Exception Ex) { throw Ex; }

                return returnValue;
            }
            set
            {
                // Copies IsSelected back by ForeignKeyID onto the master entries; each incoming ID
                // is expected to be present.
                if (value != null)
                {
                    for (int i = 0; i < value.Count; i++)
                    {
                        this._foreignKeysList.Find(item => item.ForeignKeyID == value[i].ForeignKeyID).IsSelected = value[i].IsSelected;
                    }
                }
            }
        }

        /// <summary>
        /// Each page property is a plain reference. The flows in this class put exactly these
        /// instances into OwnerFrame.Content.
        /// </summary>
        internal pgPasteDataLoadingStatus LoadingStatusPage
        {
            get { return this._loadingStatusPage; }
            set { this._loadingStatusPage = value; }
        }

        internal pgPasteDataTables TablesPage
        {
            get { return this._tablesPage; }
            set { this._tablesPage = value; }
        }

        internal pgPasteDataIndexes IndexesPage
        {
            get { return this._indexesPage; }
            set { this._indexesPage = value; }
        }

        internal pgPasteDataForeignKeys ForeignKeysPage
        {
            get { return this._foreignKeysPage; }
            set { this._foreignKeysPage = value; }
        }

        internal pgPasteDataCheckConstraints CheckConstraintsPage
        {
            get { return this._checkConstraintsPage; }
            set { this._checkConstraintsPage = value; }
        }

        internal pgPasteDataImportingStatus ImportingStatusPage
        {
            get { return this._importingStatusPage; }
            set { this._importingStatusPage = value; }
        }

        /// <summary>
        /// Forwards to the owner form; this class keeps no copy of the button state.
        /// </summary>
        internal bool IsImportButtonEnabled
        {
            get { return this._owner.IsImportButtonEnabled; }
            set { this._owner.IsImportButtonEnabled = value; }
        }

        internal bool IsCancelButtonEnabled
        {
            get { return this._owner.IsCancelButtonEnabled; }
            set { this._owner.IsCancelButtonEnabled = value; }
        }

        internal frmPasteData Owner
        {
            get { return this._owner; }
            set { this._owner = value; }
        }

        /// <summary>
        /// Recomputed on every read as a new list of the tables flagged IsTableUsedToImport, in the
        /// current order of _tablesList. The items are shared, so writing to TableUsedToImport[i]
        /// changes the master table. Re-sorting or reversing _tablesList changes the order that
        /// later reads return.
        /// </summary>
        public List<CopyTables> TableUsedToImport
        {
            get
            {
                return this._tablesList.FindAll(item => item.IsTableUsedToImport);
            }
            set
            {
                // Matches incoming items to used tables by schema ID and table ID and copies ten
                // name, existence and selection fields. Used tables with no match keep their
                // values, and incoming items with no used table are ignored.
                int Index = -1;
                foreach (CopyTables Current in this._tablesList.FindAll(item => item.IsTableUsedToImport))
                {
                    Index = value.FindIndex(item => item.TableSchemaID == Current.TableSchemaID && item.TableID == Current.TableID);
                    if (Index > -1)
                    {
                        Current.IsSchemaExisting = value[Index].IsSchemaExisting;
                        Current.IsTableExisting = value[Index].IsTableExisting;
                        Current.IsSelected = value[Index].IsSelected;
                        Current.TableSchema = value[Index].TableSchema;
                        Current.TableName = value[Index].TableName;
                        Current.IsIndexesExisting = value[Index].IsIndexesExisting;
                        Current.IsForeingKeyExisting = value[Index].IsForeingKeyExisting;
                        Current.IncludeIndex = value[Index].IncludeIndex;
                        Current.IncludeForeignKeys = value[Index].IncludeForeignKeys;
                        Current.IncludeParentTables = value[Index].IncludeParentTables;

                    }
                }
            }
        }

        /// <summary>
        /// Plain files are unzipped directly from FileLocation. Encrypted files are first decrypted
        /// to the temporary folder path with .mmc appended, so a folder path ending in Paste_x
        /// gives a file Paste_x.mmc beside the folder rather than inside it. DeleteTemporaryFiles
        /// removes that file.
        /// </summary>
        private string FileForDecompressing
        {
            get
            {
                string _returnValue = null;
                if (!this.IsFileEncrypted)
                {
                    _returnValue = this.FileLocation;
                }
                else
                {
                    // String concatenation on the folder path, not Path.Combine, is what puts the
                    // file next to the folder.
                    _returnValue = this._temporaryFilesPath + ".mmc";
                }

                return _returnValue;
            }
        }
        /// <summary>
        /// Reads and writes the frame of the owner form; assigning Content here is how the pages
        /// are switched.
        /// </summary>
        private Frame OwnerFrame
        {
            get { return this.Owner.FormFrame; }
            set { this.Owner.FormFrame = value; }
        }
        /// <summary>
        /// Each progress pair from here on forwards to the importing status page and calls DoEvents
        /// on every write, so a loop that increments a Value repaints once per step. The importing
        /// status page must be assigned before ImportCopyFile runs.
        /// </summary>
        private double LoadingMissingFilesMaximum
        {
            get { return this._importingStatusPage.LoadingMissingFilesMaximum; }
            set { this._importingStatusPage.LoadingMissingFilesMaximum = value; this.DoEvents(); }
        }
        private double LoadingMissingFilesValue
        {
            get { return this._importingStatusPage.LoadingMissingFilesValue; }
            set { this._importingStatusPage.LoadingMissingFilesValue = value; this.DoEvents(); }
        }
        private double DesimplifyingFilesMaximum
        {
            get { return this._importingStatusPage.DesimplifyingFilesMaximum; }
            set { this._importingStatusPage.DesimplifyingFilesMaximum = value; this.DoEvents(); }
        }
        private double DesimplifyingFilesValue
        {
            get { return this._importingStatusPage.DesimplifyingFilesValue; }
            set { this._importingStatusPage.DesimplifyingFilesValue = value; this.DoEvents(); }
        }
        private double CreatingAssembliesMaximum
        {
            get { return this._importingStatusPage.CreatingAssembliesMaximum; }
            set { this._importingStatusPage.CreatingAssembliesMaximum = value; this.DoEvents(); }
        }
        private double CreatingAssembliesValue
        {
            get { return this._importingStatusPage.CreatingAssembliesValue; }
            set { this._importingStatusPage.CreatingAssembliesValue = value; this.DoEvents(); }
        }
        private double CreatingSchemasMaximum
        {
            get { return this._importingStatusPage.CreatingSchemasMaximum; }
            set { this._importingStatusPage.CreatingSchemasMaximum = value; this.DoEvents(); }
        }
        private double CreatingSchemasValue
        {
            get { return this._importingStatusPage.CreatingSchemasValue; }
            set { this._importingStatusPage.CreatingSchemasValue = value; this.DoEvents(); }
        }
        private double CreatingDataTypesMaximum
        {
            get { return this._importingStatusPage.CreatingDataTypesMaximum; }
            set { this._importingStatusPage.CreatingDataTypesMaximum = value; this.DoEvents(); }
        }
        private double CreatingDataTypesValue
        {
            get { return this._importingStatusPage.CreatingDataTypesValue; }
            set { this._importingStatusPage.CreatingDataTypesValue = value; this.DoEvents(); }
        }
        private double RetrievingCollationsMaximum
        {
            get { return this._importingStatusPage.RetrievingCollationsMaximum; }
            set { this._importingStatusPage.RetrievingCollationsMaximum = value; this.DoEvents(); }
        }
        private double RetrievingCollationsValue
        {
            get { return this._importingStatusPage.RetrievingCollationsValue; }
            set { this._importingStatusPage.RetrievingCollationsValue = value; this.DoEvents(); }
        }
        private double SettingImportOrderMaximum
        {
            get { return this._importingStatusPage.SettingImportOrderMaximum; }
            set { this._importingStatusPage.SettingImportOrderMaximum = value; this.DoEvents(); }
        }
        private double SettingImportOrderValue
        {
            get { return this._importingStatusPage.SettingImportOrderValue; }
            set { this._importingStatusPage.SettingImportOrderValue = value; this.DoEvents(); }
        }
        private double RefiningForeignKeysMaximum
        {
            get { return this._importingStatusPage.RefiningForeignKeysMaximum; }
            set { this._importingStatusPage.RefiningForeignKeysMaximum = value; this.DoEvents(); }
        }
        private double RefiningForeignKeysValue
        {
            get { return this._importingStatusPage.RefiningForeignKeysValue; }
            set { this._importingStatusPage.RefiningForeignKeysValue = value; this.DoEvents(); }
        }
        private double LoadingDataFilesMaximum
        {
            get { return this._importingStatusPage.LoadingDataFilesMaximum; }
            set { this._importingStatusPage.LoadingDataFilesMaximum = value; this.DoEvents(); }
        }
        private double LoadingDataFilesValue
        {
            get { return this._importingStatusPage.LoadingDataFilesValue; }
            set { this._importingStatusPage.LoadingDataFilesValue = value; this.DoEvents(); }
        }
        private double ImportingTablesMaximum
        {
            get { return this._importingStatusPage.ImportingTablesMaximum; }
            set { this._importingStatusPage.ImportingTablesMaximum = value; this.DoEvents(); }
        }
        private double ImportingTablesValue
        {
            get { return this._importingStatusPage.ImportingTablesValue; }
            set { this._importingStatusPage.ImportingTablesValue = value; this.DoEvents(); }
        }
        private double CreatingDependentFunctionsMaximum
        {
            get { return this._importingStatusPage.CreatingDependentFunctionsMaximum; }
            set { this._importingStatusPage.CreatingDependentFunctionsMaximum = value; this.DoEvents(); }
        }
        private double CreatingDependentFunctionsValue
        {
            get { return this._importingStatusPage.CreatingDependentFunctionsValue; }
            set { this._importingStatusPage.CreatingDependentFunctionsValue = value; this.DoEvents(); }
        }
        private double CreatingTemporaryTableMaximum
        {
            get { return this._importingStatusPage.CreatingTemporaryTableMaximum; }
            set { this._importingStatusPage.CreatingTemporaryTableMaximum = value; this.DoEvents(); }
        }
        private double CreatingTemporaryTableValue
        {
            get { return this._importingStatusPage.CreatingTemporaryTableValue; }
            set { this._importingStatusPage.CreatingTemporaryTableValue = value; this.DoEvents(); }
        }
        private double CreatingPrimaryKeyMaximum
        {
            get { return this._importingStatusPage.CreatingPrimaryKeyMaximum; }
            set { this._importingStatusPage.CreatingPrimaryKeyMaximum = value; this.DoEvents(); }
        }
        private double CreatingPrimaryKeyValue
        {
            get { return this._importingStatusPage.CreatingPrimaryKeyValue; }
            set { this._importingStatusPage.CreatingPrimaryKeyValue = value; this.DoEvents(); }
        }
        private double CreatingForeingKeysMaximum
        {
            get { return this._importingStatusPage.CreatingForeingKeysMaximum; }
            set { this._importingStatusPage.CreatingForeingKeysMaximum = value; this.DoEvents(); }
        }
        private double CreatingForeingKeysValue
        {
            get { return this._importingStatusPage.CreatingForeingKeysValue; }
            set { this._importingStatusPage.CreatingForeingKeysValue = value; this.DoEvents(); }
        }
        private double CreatingCheckConstraintsMaximum
        {
            get { return this._importingStatusPage.CreatingCheckConstraintsMaximum; }
            set { this._importingStatusPage.CreatingCheckConstraintsMaximum = value; this.DoEvents(); }
        }
        private double CreatingCheckConstraintsValue
        {
            get { return this._importingStatusPage.CreatingCheckConstraintsValue; }
            set { this._importingStatusPage.CreatingCheckConstraintsValue = value; this.DoEvents(); }
        }
        private double CreatingIndexesMaximum
        {
            get { return this._importingStatusPage.CreatingIndexesMaximum; }
            set { this._importingStatusPage.CreatingIndexesMaximum = value; this.DoEvents(); }
        }
        private double CreatingIndexesValue
        {
            get { return this._importingStatusPage.CreatingIndexesValue; }
            set { this._importingStatusPage.CreatingIndexesValue = value; this.DoEvents(); }
        }
        private double ImportingRawDataMaximum
        {
            get { return this._importingStatusPage.ImportingRawDataMaximum; }
            set { this._importingStatusPage.ImportingRawDataMaximum = value; this.DoEvents(); }
        }
        private double ImportingRawDataValue
        {
            get { return this._importingStatusPage.ImportingRawDataValue; }
            set { this._importingStatusPage.ImportingRawDataValue = value; this.DoEvents(); }
        }
        private double ProcessingRawDataMaximum
        {
            get { return this._importingStatusPage.ProcessingRawDataMaximum; }
            set { this._importingStatusPage.ProcessingRawDataMaximum = value; this.DoEvents(); }
        }
        private double ProcessingRawDataValue
        {
            get { return this._importingStatusPage.ProcessingRawDataValue; }
            set { this._importingStatusPage.ProcessingRawDataValue = value; this.DoEvents(); }
        }
        private double DroppingTemporaryTableMaximum
        {
            get { return this._importingStatusPage.DroppingTemporaryTableMaximum; }
            set { this._importingStatusPage.DroppingTemporaryTableMaximum = value; this.DoEvents(); }
        }
        private double DroppingTemporaryTableValue
        {
            get { return this._importingStatusPage.DroppingTemporaryTableValue; }
            set { this._importingStatusPage.DroppingTemporaryTableValue = value; this.DoEvents(); }
        }
        /// <summary>
        /// Status page text where failures of the import stages are shown. Some stages append to it
        /// with += and others replace it with =.
        /// </summary>
        private string ErrorMessages
        {
            get { return this._importingStatusPage.ErrorMessages; }
            set { this._importingStatusPage.ErrorMessages = value; this.DoEvents(); }
        }
        /// <summary>
        /// Caption naming the table being imported. ImportCopyFile sets it to a neutral text, and
        /// ImportData sets it again for each table.
        /// </summary>
        public string ImportStatusOf
        {
            get { return this._importingStatusPage.ImportStatusOf; }
            set { this._importingStatusPage.ImportStatusOf = value; this.DoEvents(); }
        }

        #endregion

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// Disposes every non-null item in eleven lists: schemas, tables, indexes, types,
        /// assemblies, data type assemblies, foreign keys, and the table column, index column,
        /// foreign key column and primary key lists. The lists and fields stay in place afterwards.
        /// A second call sees IsDisposed and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (!this.IsDisposed)
            {
                if (this._connectionString != null)
                {
                    GC.ReRegisterForFinalize(this._connectionString);
                }

                if (this._collationDiscoveryScript != null)
                {
                    GC.ReRegisterForFinalize(this._collationDiscoveryScript);
                }

                if (this._primaryKeyCreateScript != null)
                {
                    GC.ReRegisterForFinalize(this._primaryKeyCreateScript);
                }

                if (this._assemblyCreateScript != null)
                {
                    GC.ReRegisterForFinalize(this._assemblyCreateScript);
                }

                if (this._importOrderScript != null)
                {
                    GC.ReRegisterForFinalize(this._importOrderScript);
                }

                if (this._createForeignKeyScript != null)
                {
                    GC.ReRegisterForFinalize(this._createForeignKeyScript);
                }

                if (this._createIndexScript != null)
                {
                    GC.ReRegisterForFinalize(this._createIndexScript);
                }

                if (this._createCheckConstraintScript != null)
                {
                    GC.ReRegisterForFinalize(this._createCheckConstraintScript);
                }

                if (this._checkForeignKeyTableScript != null)
                {
                    GC.ReRegisterForFinalize(this._checkForeignKeyTableScript);
                }

                if (this._checkForeignKeyColumnsScript != null)
                {
                    GC.ReRegisterForFinalize(this._checkForeignKeyColumnsScript);
                }

                if (this._fileLocation != null)
                {
                    GC.ReRegisterForFinalize(this._fileLocation);
                }

                if (this._encryptionPassword != null)
                {
                    GC.ReRegisterForFinalize(this._encryptionPassword);
                }

                if (this._temporaryFilesPath != null)
                {
                    GC.ReRegisterForFinalize(this._temporaryFilesPath);
                }

                if (this._databaseCollation != null)
                {
                    GC.ReRegisterForFinalize(this._databaseCollation);
                }

                GC.ReRegisterForFinalize(this._currentTime);

                if (this._schemaList != null)
                {
                    foreach (Schema Current in this._schemaList)
                    {
                        if (Current != null)
                        {
                            Current.Dispose();
                        }
                    }
                }

                if (this._tablesList != null)
                {
                    foreach (CopyTables Current in this._tablesList)
                    {
                        if (Current != null)
                        {
                            Current.Dispose();
                        }
                    }
                }

                if (this._indexesList != null)
                {
                    foreach (CopyIndexes Current in this._indexesList)
                    {
                        if (Current != null)
                        {
                            Current.Dispose();
                        }
                    }
                }

                if (this._typeList != null)
                {
                    foreach (DataType Current in this._typeList)
                    {
                        if (Current != null)
                        {
                            Current.Dispose();
                        }
                    }
                }

                if (this._assemblyList != null)
                {
                    foreach (CopyAssemblies Current in this._assemblyList)
                    {
                        if (Current != null)
                        {
                            Current.Dispose();
                        }
                    }
                }

                if (this._dataTypeAssemblyList != null)
                {
                    foreach (CopyDataTypeAssembly Current in this._dataTypeAssemblyList)
                    {
                        if (Current != null)
                        {
                            Current.Dispose();
                        }
                    }
                }

                if (this._foreignKeysList != null)
                {
                    foreach (CopyForeignKeys Current in this._foreignKeysList)
                    {
                        if (Current != null)
                        {
                            Current.Dispose();
                        }
                    }
                }

                if (this._tablesColumnsList != null)
                {
                    foreach (CopyTablesColumns Current in this._tablesColumnsList)
                    {
                        if (Current != null)
                        {
                            Current.Dispose();
                        }
                    }
                }

                if (this._indexesColumnsList != null)
                {
                    foreach (CopyIndexesColumns Current in this._indexesColumnsList)
                    {
                        if (Current != null)
                        {
                            Current.Dispose();
                        }
                    }
                }

                if (this._foreignKeysColumnsList != null)
                {
                    foreach (CopyForeignKeysColumns Current in this._foreignKeysColumnsList)
                    {
                        if (Current != null)
                        {
                            Current.Dispose();
                        }
                    }
                }

                if (this._primaryKeyList != null)
                {
                    foreach (CopyPrimaryKey Current in this._primaryKeyList)
                    {
                        if (Current != null)
                        {
                            Current.Dispose();
                        }
                    }
                }

                GC.ReRegisterForFinalize(this);
                // Set last, so if an item's Dispose throws partway through, the flag stays false
                // and a later call walks the lists again.
                this.IsDisposed = true;
            }
        }
        /// <summary>
        /// Runs the loading phase: validate, decrypt when needed, unzip, load schemas, load tables.
        /// Each stage runs only after the previous one returned true and marks its row on the
        /// loading page complete or failed. Stages after a failure keep the pending status set by
        /// ResetLoadingStatusPage. The method returns true only when every stage passed; the tables
        /// page then shows the loaded tables.
        /// </summary>
        public bool LoadCopyFile()
        {
            bool returnValue = true;

            try
            {
                this.DoEvents();
                // Taken before CreateTemporaryDirectory because the folder name is formatted from
                // this time.
                this._currentTime = DateTime.Now;
                // The folder must exist before DecryptFile and DecompressFile write into or next
                // to it.
                this.CreateTemporaryDirectory();
                // Resets all four loading rows so a repeated load does not show results from the
                // previous attempt.
                this.ResetLoadingStatusPage();
                // Shows the loading page before any slow work; the following DoEvents lets the
                // frame repaint.
                OwnerFrame.Content = _loadingStatusPage;
                this.DoEvents();
                // Throws for a missing or too short location or an unusable password. The
                // exception is rethrown by this method's catch, so nothing below runs and the
                // caller gets the message instead of false.
                this.ValidateLoadCopyFile();

                // Decrypt
                if (!this.IsFileEncrypted)
                {
                    // .mmc files skip decryption, so the bar is filled and marked as avoided
                    // instead of complete.
                    this._loadingStatusPage.DecriptionProgressValue = this._loadingStatusPage.DecriptionProgressMaximum;
                    this._loadingStatusPage.DecriptionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_AVOIDED;
                }
                else
                {
                    // A false result covers every decryption exception; the decompress, schema and
                    // table stages are then skipped.
                    returnValue = this.DecryptFile();
                    if (returnValue)
                    {
                        this._loadingStatusPage.DecriptionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_COMPLETE;
                    }
                    else
                    {
                        this._loadingStatusPage.DecriptionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_FAIL;
                    }
                }

                // Decompress
                if (returnValue)
                {
                    // Reads FileForDecompressing, which is the original file or the decrypted copy
                    // depending on IsFileEncrypted.
                    returnValue = this.DecompressFile();
                    if (returnValue)
                    {
                        this._loadingStatusPage.DecompressionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_COMPLETE;
                    }
                    else
                    {
                        this._loadingStatusPage.DecompressionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_FAIL;
                    }
                }

                // Schema Load
                if (returnValue)
                {
                    // Schemas must load before tables because LoadTableFile looks up each table's
                    // schema name in _schemaList.
                    returnValue = this.LoadSchemasFile();
                    if (returnValue)
                    {
                        this._loadingStatusPage.SchemasLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_COMPLETE;
                    }
                    else
                    {
                        this._loadingStatusPage.SchemasLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_FAIL;
                    }
                }

                // Table Load
                if (returnValue)
                {
                    // Fills _tablesList, the list every later page and the import phase work from.
                    returnValue = this.LoadTableFile();
                    if (returnValue)
                    {
                        this._loadingStatusPage.TableLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_COMPLETE;
                    }
                    else
                    {
                        this._loadingStatusPage.TableLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_FAIL;
                    }
                }

                // The tables page only appears when all four stages succeeded; on failure the
                // loading page stays visible with its failed row.
                if (returnValue)
                {
                    this.DoEvents();
                    // A fixed two-second pause keeps the finished loading page on screen before
                    // the tables page replaces it.
                    System.Threading.Thread.Sleep(2000);
                    // Binds the grid to the master list itself, so edits in the grid change the
                    // CopyTables items that ImportCopyFile later reads.
                    this._tablesPage.dgTables.ItemsSource = this.TablesList;
                    this._tablesPage.dgTables.Items.Refresh();
                    OwnerFrame.Content = _tablesPage;
                    this.DoEvents();
                }
            }
            catch (System.Exception Ex) { throw Ex; }

            return returnValue;
        }
        /// <summary>
        /// Runs the import phase over the tables chosen on the pages. After three input checks it
        /// resets every progress bar to 0 of 1. It then runs ten stages in a fixed order, each only
        /// if all earlier ones returned true: loading files, resolving IDs, creating assemblies,
        /// schemas and types, reading collations, checking functions, ordering tables, pruning
        /// foreign keys, importing data. On success it shows the tables page, deletes the temporary
        /// files and clears the frame.
        /// </summary>
        public bool ImportCopyFile()
        {
            bool returnValue = true;
            bool IsCustomExceptionThrown = false;
            SqlConnection Connection = null;

            try
            {
                // The three checks set IsCustomExceptionThrown, so the catch rethrows their
                // message to the caller instead of writing it to the status page, which is not
                // shown yet.
                if (this._tablesList == null)
                {
                    returnValue = false;
                    IsCustomExceptionThrown = true;
                    throw new System.Exception("No tables were loaded form the copy file");
                }
                if (this._tablesList.Count == 0)
                {
                    returnValue = false;
                    IsCustomExceptionThrown = true;
                    throw new System.Exception("No tables were loaded form the copy file");
                }
                // At least one table must be flagged IsTableUsedToImport; otherwise
                // TableUsedToImport would return an empty list to every stage.
                if (!this._tablesList.Exists(item => item.IsTableUsedToImport))
                {
                    returnValue = false;
                    IsCustomExceptionThrown = true;
                    throw new System.Exception("No actions were selected in the tables to be imported");
                }

                // Switched only after the checks pass, so a rejected import leaves the current
                // page in place.
                OwnerFrame.Content = this._importingStatusPage;

                // Every bar starts at 0 of 1, so stages that find nothing to do still show a
                // defined state. Each stage sets its real maximum when it starts.
                this.LoadingMissingFilesValue = 0;
                this.LoadingMissingFilesMaximum = 1;

                this.DesimplifyingFilesValue = 0;
                this.DesimplifyingFilesMaximum = 1;

                this.CreatingAssembliesValue = 0;
                this.CreatingAssembliesMaximum = 1;

                this.CreatingSchemasValue = 0;
                this.CreatingSchemasMaximum = 1;

                this.CreatingDataTypesValue = 0;
                this.CreatingDataTypesMaximum = 1;

                this.RetrievingCollationsValue = 0;
                this.RetrievingCollationsMaximum = 1;

                this.SettingImportOrderValue = 0;
                this.SettingImportOrderMaximum = 1;

                this.RefiningForeignKeysValue = 0;
                this.RefiningForeignKeysMaximum = 1;

                this.LoadingDataFilesValue = 0;
                this.LoadingDataFilesMaximum = 1;

                this.ImportingTablesValue = 0;
                this.ImportingTablesMaximum = 1;

                this.CreatingTemporaryTableValue = 0;
                this.CreatingTemporaryTableMaximum = 1;

                this.CreatingPrimaryKeyValue = 0;
                this.CreatingPrimaryKeyMaximum = 1;

                this.CreatingForeingKeysValue = 0;
                this.CreatingForeingKeysMaximum = 1;

                this.CreatingIndexesValue = 0;
                this.CreatingIndexesMaximum = 1;

                this.ImportingRawDataValue = 0;
                this.ImportingRawDataMaximum = 1;

                this.ProcessingRawDataValue = 0;
                this.ProcessingRawDataMaximum = 1;

                this.DroppingTemporaryTableValue = 0;
                this.DroppingTemporaryTableMaximum = 1;

                // Neutral caption until ImportData writes the name of the table being imported.
                this.ImportStatusOf = "Import Status Of ";

                this.DoEvents();

                if (returnValue)
                {
                    // Loads the remaining metadata. The index, foreign key and check constraint
                    // lists are filtered here by the choices made on the pages.
                    returnValue = this.LoadMissingFiles();
                }

                if (returnValue)
                {
                    // Must follow LoadMissingFiles, because the passes walk every list it loads
                    // and fail on one that is still null.
                    returnValue = this.DesimplifyingFiles();
                }

                if (returnValue)
                {
                    // Assemblies come before data types, whose assembly scripts are built from the
                    // type-assembly links.
                    returnValue = this.CreateAssemblies();
                }

                if (returnValue)
                {
                    // Schemas are created before data types and tables that are created inside
                    // them.
                    returnValue = this.CreateSchemas();
                }

                if (returnValue)
                {
                    returnValue = this.CreateDataTypes();
                }

                if (returnValue)
                {
                    // Must run before GetTableImportOrder and
                    // RemoveForeignKeysToNonExistentTables, which format _databaseCollation into
                    // their scripts. It must also run before ImportData, which branches on the
                    // IsTableExisting flags read here.
                    returnValue = this.GetTableColumnsCollations();
                }

                if (returnValue)
                {
                    // Also finishes the collation progress bar, whose maximum counts dependencies
                    // as well as tables.
                    returnValue = this.GetDependentFunctionsPresent();
                }

                if (returnValue)
                {
                    // Sorts _tablesList, so every later pass over TableUsedToImport goes in import
                    // order.
                    returnValue = this.GetTableImportOrder();
                }

                if (returnValue)
                {
                    // Prunes foreign keys before ImportData creates keys and builds the EXISTS
                    // tests from the column rows.
                    returnValue = this.RemoveForeignKeysToNonExistentTables();
                }

                if (returnValue)
                {
                    // Does all per-table work; its exceptions are caught below and written to the
                    // status page.
                    returnValue = this.ImportData();
                }

                if (returnValue)
                {
                    this.OwnerFrame.Content = _tablesPage;
                }

                if (returnValue)
                {
                    // The temporary folder and any decrypted file are removed only after a fully
                    // successful import; after a failure they remain on disk.
                    this.DeleteTemporaryFiles();
                }

                if (returnValue)
                {
                    // Clearing the frame content is the last visible step of a successful import.
                    this.OwnerFrame.Content = null;
                    this.DoEvents();
                }

            }
            catch (System.Exception Ex)
            {
                returnValue = false;
                // Errors from the stages themselves, such as one thrown by ImportData, are
                // appended to the status page and reported as false. Only the three input checks
                // reach the caller as exceptions.
                if (!IsCustomExceptionThrown)
                {
                    this.ErrorMessages += Ex.Message;
                }
                else
                {
                    throw Ex;
                }
            }
            finally
            {
                if (Connection != null)
                {
                    if (Connection.State != ConnectionState.Closed && Connection.State != ConnectionState.Broken)
                    {
                        Connection.Close();
                    }
                    Connection.Dispose();
                }

                GC.ReRegisterForFinalize(IsCustomExceptionThrown);
            }

            return returnValue;
        }
        /// <summary>
        /// Makes sure the check constraints of one table are in _checkConstraintsList and points
        /// the range fields at them for CurrentCheckConstraintsList. The first call for a table
        /// loads its constraints from the temporary folder and appends them, so they form a
        /// contiguous run at the end. Later calls find that run again with FindIndex and
        /// FindLastIndex. A table not in _tablesList, or one with no constraints, sets both bounds
        /// to -1.
        /// </summary>
        internal void GetReferenciedCheckConstraints(long TableSchemaID, long TableID)
        {
            int Index = -1;
            try
            {
                // Created on first use, so the page can browse tables before LoadCheckConstraints
                // has run.
                if (this._checkConstraintsList == null)
                {
                    this._checkConstraintsList = new List<CopyCheckConstraints>();
                }
                // The table is matched on schema ID and table ID; its names are then needed to
                // locate the constraint file in the temporary folder.
                Index = this._tablesList.FindIndex(item => item.TableSchemaID == TableSchemaID && item.TableID == TableID);
                if (Index > -1)
                {
                    if (!this._checkConstraintsList.Exists(item => item.SchemaID == TableSchemaID && item.TableID == TableID))
                    {
                        // The start of the new run is the old count. With 4 items already present
                        // and 2 loaded, the range becomes 4 to 5.
                        this._checkConstraintsInitialIndex = this._checkConstraintsList.Count;
                        this._checkConstraintsList.AddRange(CopyCheckConstraints.Load(this._temporaryFilesPath, this._tablesList[Index].TableSchema, this._tablesList[Index].TableName));
                        // The new items get the table's current names, so later filters by
                        // TableSchema and TableName, as in CreateCheckConstraint, find them.
                        foreach (CopyCheckConstraints Current in this._checkConstraintsList.FindAll(cccItem => cccItem.SchemaID == TableSchemaID && cccItem.TableID == TableID))
                        {
                            Current.TableSchema = this._tablesList[Index].TableSchema;
                            Current.TableName = this._tablesList[Index].TableName;
                        }
                        // An unchanged count means the file held no constraints for this table, so
                        // the range is cleared and CurrentCheckConstraintsList returns an empty
                        // list.
                        if (this._checkConstraintsList.Count == this._checkConstraintsInitialIndex)
                        {
                            this._checkConstraintsInitialIndex = -1;
                            this._checkConstraintsFinalIndex = -1;
                        }
                        else
                        {
                            this._checkConstraintsFinalIndex = this._checkConstraintsList.Count - 1;
                        }
                    }
                    else
                    {
                        // Already loaded for this table: the run is found again by its first and
                        // last matching positions, which assumes its items are still adjacent.
                        this._checkConstraintsInitialIndex = this._checkConstraintsList.FindIndex(item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                        this._checkConstraintsFinalIndex = this._checkConstraintsList.FindLastIndex(item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                    }
                }
                else
                {
                    this._checkConstraintsInitialIndex = -1;
                    this._checkConstraintsFinalIndex = -1;
                }
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                GC.ReRegisterForFinalize(Index);
            }
        }
        /// <summary>
        /// Same load-once-then-locate scheme as GetReferenciedCheckConstraints, applied to foreign
        /// keys. The result drives CurrentForeignKeysList.
        /// </summary>
        internal void GetReferenciedForeignKeys(long TableSchemaID, long TableID)
        {
            int Index = -1;
            try
            {
                if (this._foreignKeysList == null)
                {
                    this._foreignKeysList = new List<CopyForeignKeys>();
                }
                Index = this._tablesList.FindIndex(item => item.TableSchemaID == TableSchemaID && item.TableID == TableID);
                if (Index > -1)
                {
                    // Set before the existence test. In the already-loaded branch it is
                    // overwritten by FindIndex; in the new-load branch it marks where the appended
                    // run starts.
                    this._foreignKeysInitialIndex = this._foreignKeysList.Count;
                    if (!this._foreignKeysList.Exists(item => item.SchemaID == TableSchemaID && item.TableID == TableID))
                    {

                        // Appended at the end, so the new keys for this table occupy positions
                        // from the old count up to Count - 1.
                        this._foreignKeysList.AddRange(CopyForeignKeys.Load(this._temporaryFilesPath, this._tablesList[Index].TableSchema, this._tablesList[Index].TableName));
                        foreach (CopyForeignKeys Current in this._foreignKeysList.FindAll(cfkItem => cfkItem.SchemaID == TableSchemaID && cfkItem.TableID == TableID))
                        {
                            Current.TableSchema = this._tablesList[Index].TableSchema;
                            Current.TableName = this._tablesList[Index].TableName;
                        }
                        // No keys appended means this table owns none, so both bounds become -1.
                        if (this._foreignKeysList.Count == this._foreignKeysInitialIndex)
                        {
                            this._foreignKeysInitialIndex = -1;
                            this._foreignKeysFinalIndex = -1;
                        }
                        else
                        {
                            this._foreignKeysFinalIndex = this._foreignKeysList.Count - 1;
                        }
                    }
                    else
                    {
                        // Locates the earlier run for this table; FindLastIndex gives its
                        // inclusive end.
                        this._foreignKeysInitialIndex = this._foreignKeysList.FindIndex(item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                        this._foreignKeysFinalIndex = this._foreignKeysList.FindLastIndex(item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                    }
                }
                else
                {
                    this._foreignKeysInitialIndex = -1;
                    this._foreignKeysFinalIndex = -1;
                }
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                GC.ReRegisterForFinalize(Index);
            }
        }
        /// <summary>
        /// Same load-once-then-locate scheme for indexes, setting the range read by
        /// CurrentIndexesList.
        /// </summary>
        internal void GetReferenciedIndex(long TableSchemaID, long TableID)
        {
            int Index = -1;
            try
            {
                if (this._indexesList == null)
                {
                    this._indexesList = new List<CopyIndexes>();
                }
                Index = this._tablesList.FindIndex(item => item.TableSchemaID == TableSchemaID && item.TableID == TableID);
                if (Index > -1)
                {
                    if (!this._indexesList.Exists(item => item.SchemaID == TableSchemaID && item.TableID == TableID))
                    {
                        this._indexInitialIndex = this._indexesList.Count;
                        // Loaded by the table's names from the temporary folder and appended, so
                        // the run for this table starts at _indexInitialIndex.
                        this._indexesList.AddRange(CopyIndexes.Load(this._temporaryFilesPath, this._tablesList[Index].TableSchema, this._tablesList[Index].TableName));
                        foreach (CopyIndexes Current in this._indexesList.FindAll(ciItem => ciItem.SchemaID == TableSchemaID && ciItem.TableID == TableID))
                        {
                            Current.TableSchema = this._tablesList[Index].TableSchema;
                            Current.TableName = this._tablesList[Index].TableName;
                        }
                        // Nothing appended leaves the range at -1, and the indexes page then
                        // receives an empty list.
                        if (this._indexesList.Count == this._indexInitialIndex)
                        {
                            this._indexInitialIndex = -1;
                            this._indexFinalIndex = -1;
                        }
                        else
                        {
                            this._indexFinalIndex = this._indexesList.Count - 1;
                        }
                    }
                    else
                    {
                        // Reuses the run loaded earlier for this table instead of loading the file
                        // a second time.
                        this._indexInitialIndex = this._indexesList.FindIndex(item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                        this._indexFinalIndex = this._indexesList.FindLastIndex(item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                    }
                }
                else
                {
                    this._indexInitialIndex = -1;
                    this._indexFinalIndex = -1;
                }
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                GC.ReRegisterForFinalize(Index);
            }
        }
        /// <summary>
        /// Shows the check constraints page. The page reads its rows through
        /// CurrentCheckConstraintsList, so GetReferenciedCheckConstraints should run for the chosen
        /// table first.
        /// </summary>
        internal void MoveToCheckContraintPage()
        {
            try
            {
                OwnerFrame.Content = this._checkConstraintsPage;
                this.DoEvents();
            }
            catch (System.Exception Ex) { throw Ex; }
        }
        /// <summary>
        /// Shows the foreign keys page, which reads its rows through CurrentForeignKeysList.
        /// </summary>
        internal void MoveToForeignKeysPage()
        {
            try
            {
                OwnerFrame.Content = this._foreignKeysPage;
                this.DoEvents();
            }
            catch (System.Exception Ex) { throw Ex; }
        }
        /// <summary>
        /// Shows the indexes page, which reads its rows through CurrentIndexesList.
        /// </summary>
        internal void MoveToIndexesPage()
        {
            try
            {
                OwnerFrame.Content = this._indexesPage;
                this.DoEvents();
            }
            catch (System.Exception Ex) { throw Ex; }
        }
        /// <summary>
        /// Returns to the tables page without changing any selection.
        /// </summary>
        internal void MoveToTablesPage()
        {
            try
            {
                OwnerFrame.Content = this._tablesPage;
                this.DoEvents();
            }
            catch (System.Exception Ex) { throw Ex; }
        }
        /// <summary>
        /// Sets IncludeCheckConstraints only on tables that have check constraints; tables without
        /// any keep their value. Any exception is swallowed, so a failure partway leaves some
        /// tables changed and others not.
        /// </summary>
        internal void SelectAllCheckConstraints(bool IsSelected)
        {
            try
            {
                if (this._tablesList != null)
                {
                    if (this._tablesList.Count > 0)
                    {
                        foreach (CopyTables Current in this._tablesList.FindAll(ctItem => ctItem.IsCheckConstraintsExisting))
                        {
                            Current.IncludeCheckConstraints = IsSelected;
                        }
                    }
                }
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Sets IncludeForeignKeys only on tables flagged IsForeingKeyExisting; exceptions are
        /// swallowed in the same way.
        /// </summary>
        internal void SelectAllForeignKeys(bool IsSelected)
        {
            try
            {
                if (this._tablesList != null)
                {
                    if (this._tablesList.Count > 0)
                    {
                        foreach (CopyTables Current in this._tablesList.FindAll(ctItem => ctItem.IsForeingKeyExisting))
                        {
                            Current.IncludeForeignKeys = IsSelected;
                        }
                    }
                }
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Sets IncludeIndex only on tables flagged IsIndexesExisting; exceptions are swallowed in
        /// the same way.
        /// </summary>
        internal void SelectAllIndexes(bool IsSelected)
        {
            try
            {
                if (this._tablesList != null)
                {
                    if (this._tablesList.Count > 0)
                    {
                        foreach (CopyTables Current in this._tablesList.FindAll(ctItem => ctItem.IsIndexesExisting))
                        {
                            Current.IncludeIndex = IsSelected;
                        }
                    }
                }
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// The insert, update and delete toggles apply to every table, unlike the include toggles,
        /// which only touch tables that have the object.
        /// </summary>
        internal void SelectAllInserts(bool IsSelected)
        {
            try
            {
                if (this._tablesList != null)
                {
                    if (this._tablesList.Count > 0)
                    {
                        foreach (CopyTables Current in this._tablesList)
                        {
                            Current.IsInsertRequired = IsSelected;
                        }
                    }
                }
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Sets IsUpdateRequired on every loaded table; exceptions are swallowed.
        /// </summary>
        internal void SelectAllUpdates(bool IsSelected)
        {
            try
            {
                if (this._tablesList != null)
                {
                    if (this._tablesList.Count > 0)
                    {
                        foreach (CopyTables Current in this._tablesList)
                        {
                            Current.IsUpdateRequired = IsSelected;
                        }
                    }
                }
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Sets IsDeleteRequired on every loaded table; ImportData then runs its reverse delete
        /// pass for these tables.
        /// </summary>
        internal void SelectAllDeletes(bool IsSelected)
        {
            try
            {
                if (this._tablesList != null)
                {
                    if (this._tablesList.Count > 0)
                    {
                        foreach (CopyTables Current in this._tablesList)
                        {
                            Current.IsDeleteRequired = IsSelected;
                        }
                    }
                }
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Each read of CurrentCheckConstraintsList builds a new range copy, but its items are
        /// shared with the master list, so setting IsSelected here changes the master entries
        /// directly.
        /// </summary>
        internal void SelectAllCurrentCheckConstraints(bool IsSelected)
        {
            try
            {
                if (this.CurrentCheckConstraintsList != null)
                {
                    if (this.CurrentCheckConstraintsList.Count > 0)
                    {
                        foreach (CopyCheckConstraints Current in this.CurrentCheckConstraintsList)
                        {
                            Current.IsSelected = IsSelected;
                        }
                    }
                }
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Works on the shared items of the current foreign key range, so the master list is
        /// updated without calling the setter.
        /// </summary>
        internal void SelectAllCurrentForeignKeys(bool IsSelected)
        {
            try
            {
                if (this.CurrentForeignKeysList != null)
                {
                    if (this.CurrentForeignKeysList.Count > 0)
                    {
                        foreach (CopyForeignKeys Current in this.CurrentForeignKeysList)
                        {
                            Current.IsSelected = IsSelected;
                        }
                    }
                }
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Works on the shared items of the current index range, so the master list is updated
        /// without calling the setter.
        /// </summary>
        internal void SelectAllCurrentIndexes(bool IsSelected)
        {
            try
            {
                if (this.CurrentIndexesList != null)
                {
                    if (this.CurrentIndexesList.Count > 0)
                    {
                        foreach (CopyIndexes Current in this.CurrentIndexesList)
                        {
                            Current.IsSelected = IsSelected;
                        }
                    }
                }
            }
            catch (System.Exception) { }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Doubles single quotes so a name can sit inside a '...' literal; for example it's becomes
        /// it''s. Null stays null, and AppendFormat writes a null argument as nothing.
        /// </summary>
        private static string EscapeSqlLiteral(string Value)
        {
            return Value == null ? null : Value.Replace("'", "''");
        }
        /// <summary>
        /// Doubles closing brackets so a name can sit inside [...]; for example a]b becomes a]]b.
        /// Null stays null.
        /// </summary>
        private static string EscapeSqlIdentifier(string Value)
        {
            return Value == null ? null : Value.Replace("]", "]]");
        }
        private void CreateOpenFileDialog()
        {
            try
            {
                // A new dialog per call. The constructor calls this once, so OpenFileDialog is
                // never null after construction.
                this._openFileDialog = new System.Windows.Forms.OpenFileDialog();
                // The first filter entry lists both copy extensions together; the next two offer
                // each one alone.
                this._openFileDialog.Filter = "All MireRex Copy File Types|*.mmc;*.mec|MireRex Copy File (*.mmc)|*.mmc|MireRex Encrypted Copy File (*.mec)|*.mec";
                this._openFileDialog.Title = "Select the Location";
                this._openFileDialog.InitialDirectory = Constants.DesktopPath;
            }
            catch (System.Exception Ex) { throw Ex; }
        }
        /// <summary>
        /// Creates each stored assembly with the parameterized template, binding the name and the
        /// raw bytes. The connection is opened only when there is at least one assembly. The bar's
        /// maximum is the assembly count; with no assemblies it goes straight from 0 of 1 to full.
        /// Exceptions go up to ImportCopyFile, which records them.
        /// </summary>
        private bool CreateAssemblies()
        {
            bool returnValue = false;
            SqlConnection Connection = null;
            SqlCommand Command = null;

            try
            {
                this.CreatingAssembliesMaximum = 1;
                this.CreatingAssembliesValue = 0;
                if (this._assemblyList != null)
                {
                    if (this._assemblyList.Count > 0)
                    {
                        // The bar counts assemblies; for example three assemblies show 0 to 3 of
                        // 3.
                        this.CreatingAssembliesMaximum = this._assemblyList.Count;

                        Connection = new SqlConnection(this._connectionString);
                        Connection.Open();

                        foreach (CopyAssemblies Current in this._assemblyList)
                        {
                            Command = new SqlCommand(this._assemblyCreateScript, Connection);
                            // A CommandTimeout of 0 removes the time limit; every command in this
                            // class is set this way.
                            Command.CommandTimeout = 0;
                            Command.Parameters.AddWithValue("@assemblyName", Current.AssemblyName);
                            Command.Parameters.AddWithValue("@assemblyData", Current.BinaryContent);
                            Command.ExecuteNonQuery();

                            this.CreatingAssembliesValue++;
                        }

                        // Closed here on success; the finally block handles the failure path and
                        // skips a connection that is already closed.
                        Connection.Close();
                        Connection.Dispose();
                    }
                }
                this.CreatingAssembliesValue = this.CreatingAssembliesMaximum;
                returnValue = true;
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (Command != null) { Command.Dispose(); }
                if (Connection != null)
                {
                    if (Connection.State != ConnectionState.Closed && Connection.State != ConnectionState.Broken)
                    {
                        Connection.Close();
                    }
                    Connection.Dispose();
                }
            }

            return returnValue;
        }
        /// <summary>
        /// Creates the selected check constraints of one table on the shared import connection,
        /// matching them by the table names set by the desimplifying passes. Schema, table,
        /// constraint name and definition fill positions {0} to {3} as stored, without escaping.
        /// The bar's maximum is the number of matching constraints, so a table with none ends at 0
        /// of 0.
        /// </summary>
        private bool CreateCheckConstraint(ref SqlConnection Connection, string TableSchema, string TableName)
        {
            bool returnValue = false;
            string Script = null;
            SqlCommand Command = null;

            try
            {
                this.CreatingCheckConstraintsMaximum = 1;
                this.CreatingCheckConstraintsValue = 0;
                if (this._checkConstraintsList != null)
                {
                    // The same filter runs twice, once for the bar's maximum and once for the
                    // loop.
                    this.CreatingCheckConstraintsMaximum = this._checkConstraintsList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected).Count;
                    foreach (CopyCheckConstraints Current in this._checkConstraintsList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected))
                    {
                        Script = string.Format(this._createCheckConstraintScript,
                            Current.TableSchema,
                            Current.TableName,
                            Current.CheckConstraintName,
                            Current.CheckConstraintDefinitionScript);

                        Command = new SqlCommand(Script, Connection);
                        Command.CommandTimeout = 0;
                        Command.ExecuteNonQuery();
                        this.CreatingCheckConstraintsValue++;
                    }
                }
                this.CreatingCheckConstraintsValue = this.CreatingCheckConstraintsMaximum;
                returnValue = true;
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (Script != null){GC.ReRegisterForFinalize(Script);}
                if (Command != null) { Command.Dispose(); }
            }

            return returnValue;
        }
        /// <summary>
        /// Creates each user-defined type in the copy file, one batch per type. Types that are user
        /// defined but not from an assembly run their stored CreateBasedDataTypeScript. Types from
        /// an assembly that are not flagged IsMicrosoftAssemblyType run a script built against
        /// _dataTypeAssemblyList. All other types run nothing but still advance the bar.
        /// ImportCopyFile calls this after CreateAssemblies and CreateSchemas.
        /// </summary>
        private bool CreateDataTypes()
        {
            bool returnValue = false;
            SqlConnection Connection = null;
            SqlCommand Command = null;

            try
            {
                this.CreatingDataTypesMaximum = 1;
                this.CreatingDataTypesValue = 0;
                if (this._typeList != null)
                {
                    if (this._typeList.Count > 0)
                    {
                        // The maximum counts every type in the list, including those that run no
                        // batch.
                        this.CreatingDataTypesMaximum = this._typeList.Count;
                        Connection = new SqlConnection(this._connectionString);
                        Connection.Open();

                        foreach (DataType Current in this._typeList)
                        {
                            if (Current.IsUserDefinedType && !Current.IsAssemblyType)
                            {
                                // Uses the type's own stored creation script.
                                Command = new SqlCommand(Current.CreateBasedDataTypeScript, Connection);
                                Command.CommandTimeout = 0;
                                Command.ExecuteNonQuery();
                            }

                            if (Current.IsAssemblyType && !Current.IsMicrosoftAssemblyType)
                            {
                                // The script is built from the type-assembly links, whose names
                                // DesimplifyingAssemblyID and DesimplifyingDataTypeID filled in.
                                Command = new SqlCommand(
                                    Current.GetCreateAssemblyTypeScript(this._dataTypeAssemblyList),
                                    Connection);
                                Command.CommandTimeout = 0;
                                Command.ExecuteNonQuery();
                            }

                            this.CreatingDataTypesValue++;
                        }

                        Connection.Close();
                        Connection.Dispose();
                    }
                }
                this.CreatingDataTypesValue = this.CreatingDataTypesMaximum;
                returnValue = true;
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (Command != null) { Command.Dispose(); }
                if (Connection != null)
                {
                    if (Connection.State != ConnectionState.Closed && Connection.State != ConnectionState.Broken)
                    {
                        Connection.Close();
                    }
                    Connection.Dispose();
                }
            }

            return returnValue;
        }
        /// <summary>
        /// For each dependency of this table that GetDependentFunctionsPresent found missing in the
        /// target, runs every stored code batch of that dependency. The bar counts dependencies,
        /// not batches. It uses the connection ImportData keeps open, so it neither opens nor
        /// closes one.
        /// </summary>
        private bool CreateDependentFunctions(
            ref SqlConnection Connection,
            long TableSchemaID,
            long TableID)
        {
            bool returnValue = false;
            SqlCommand Command = null;

            try
            {
                // Dependencies already present in the target are excluded, both from the count and
                // from the loop below.
                this.CreatingDependentFunctionsMaximum =
                    this._tableFunctionDependenciesList.FindAll(item => item.TableSchemaID == TableSchemaID &&
                                                                    item.TableID == TableID &&
                                                                    !item.IsFunctionExisting).Count;
                this.CreatingDependentFunctionsValue = 0;

                foreach (CopyTableFunctionDependencies CurrentCopy in
                    this._tableFunctionDependenciesList.FindAll(item => item.TableSchemaID == TableSchemaID &&
                                                                    item.TableID == TableID &&
                                                                    !item.IsFunctionExisting))
                {
                    // A dependency may own several batches, each run as its own command. A
                    // dependency with two batches runs two ExecuteNonQuery calls before the bar
                    // moves by one.
                    foreach (CopyFunctionCode CurrentCode in
                        this._functionCodeList.FindAll(fcItem => fcItem.TableFunctionDependencyID == CurrentCopy.TableFunctionDependencyID))
                    {
                        Command = new SqlCommand(CurrentCode.FunctionCode, Connection);
                        Command.CommandTimeout = 0;
                        Command.ExecuteNonQuery();
                    }
                    this.CreatingDependentFunctionsValue++;
                }

                this.CreatingDependentFunctionsValue = this.CreatingDependentFunctionsMaximum;
                returnValue = true;
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (Command != null) { Command.Dispose(); }
            }

            return returnValue;
        }
        /// <summary>
        /// Creates the selected foreign keys owned by this table. For each key it collects that
        /// key's column pairs and writes them four ways: quoted literal lists of source and
        /// referenced names, bracketed lists of both, plus the pair count. Both lists must be
        /// loaded; otherwise nothing runs and the bar jumps to full.
        /// </summary>
        private bool CreateForeingKeys(
            ref SqlConnection Connection,
            string TableSchema,
            string TableName)
        {
            bool returnValue = false;
            StringBuilder SourceColumns = null;
            StringBuilder DestinationColumns = null;
            StringBuilder DestinationColumnsFormated = null;
            StringBuilder ReferentiedDestinationColumns = null;
            StringBuilder Script = null;
            long ColumnCount = 0;
            SqlCommand Command = null;

            try
            {
                this.CreatingForeingKeysMaximum = 1;
                this.CreatingForeingKeysValue = 0;
                if (this._foreignKeysList != null && this._foreignKeysColumnsList != null)
                {
                    SourceColumns = new StringBuilder();
                    DestinationColumns = new StringBuilder();
                    DestinationColumnsFormated = new StringBuilder();
                    ReferentiedDestinationColumns = new StringBuilder();
                    Script = new StringBuilder();
                    // The maximum is the number of selected keys owned by this table; the loop
                    // below uses the same filter.
                    this.CreatingForeingKeysMaximum = this._foreignKeysList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected).Count;
                    foreach (CopyForeignKeys Current in this._foreignKeysList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected))
                    {
                        // The builders are cleared for each key, so each key's lists hold only its
                        // own columns.
                        ColumnCount = 0;
                        SourceColumns.Clear();
                        DestinationColumns.Clear();
                        DestinationColumnsFormated.Clear();
                        ReferentiedDestinationColumns.Clear();
                        // Column rows are matched by table names and ForeignKeyID in list order,
                        // so the pair order follows the order the rows were loaded in.
                        foreach (CopyForeignKeysColumns cColumn in
                            this._foreignKeysColumnsList.FindAll(cItem => cItem.TableSchema == TableSchema && cItem.TableName == TableName && cItem.ForeignKeyID == Current.ForeignKeyID))
                        {
                            // Worked example: the pairs A to X and B to Y give SourceColumns 'A',
                            // 'B', DestinationColumns 'X', 'Y', ReferentiedDestinationColumns [A],
                            // [B], DestinationColumnsFormated [X], [Y], and ColumnCount 2.
                            if (SourceColumns.ToString().Length > 0) { SourceColumns.Append(", "); }
                            SourceColumns.AppendFormat("'{0}'", EscapeSqlLiteral(cColumn.ColumnName));

                            if (DestinationColumns.ToString().Length > 0) { DestinationColumns.Append(", "); }
                            DestinationColumns.AppendFormat("'{0}'", EscapeSqlLiteral(cColumn.ReferentiedColumnName));

                            if (ReferentiedDestinationColumns.ToString().Length > 0) { ReferentiedDestinationColumns.Append(", "); }
                            ReferentiedDestinationColumns.AppendFormat("[{0}]", EscapeSqlIdentifier(cColumn.ColumnName));

                            if (DestinationColumnsFormated.ToString().Length > 0) { DestinationColumnsFormated.Append(", "); }
                            DestinationColumnsFormated.AppendFormat("[{0}]", EscapeSqlIdentifier(cColumn.ReferentiedColumnName));
                            ColumnCount++;
                        }
                        // A key with no column rows still gets '' in both literal lists, so those
                        // template positions are never blank. The bracketed lists stay empty and
                        // ColumnCount stays 0.
                        if (SourceColumns.ToString().Trim().Length == 0) { SourceColumns.Append("''"); }
                        if (DestinationColumns.ToString().Trim().Length == 0) { DestinationColumns.Append("''"); }
                        Script.Clear();
                        // Placeholders: {0} and {1} are the owning schema and table, {2} and {3}
                        // the referenced schema and table, {4} the key name, {5} to {8} the four
                        // column lists, {9} the count, and {10} to {12} the NOCHECK, delete
                        // cascade and update cascade scripts. Values in {0} to {4} are passed as
                        // stored.
                        Script.AppendFormat(
                            this._createForeignKeyScript,
                            Current.TableSchema,
                            Current.TableName,
                            Current.ReferentiedTableSchema,
                            Current.ReferentiedTableName,
                            Current.ForeignKeyName,
                            SourceColumns.ToString(),
                            DestinationColumns.ToString(),
                            ReferentiedDestinationColumns.ToString(),
                            DestinationColumnsFormated.ToString(),
                            ColumnCount,
                            Current.NoCheckScript,
                            Current.DeleteCascadeScript,
                            Current.UpdateCascadeScript);
                        Command = new SqlCommand(Script.ToString(), Connection);
                        Command.CommandTimeout = 0;
                        Command.ExecuteNonQuery();
                        this.CreatingForeingKeysValue++;
                    }
                }
                this.CreatingForeingKeysValue = this.CreatingForeingKeysMaximum;
                returnValue = true;
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (SourceColumns != null) { GC.ReRegisterForFinalize(SourceColumns); }
                if (DestinationColumns != null) { GC.ReRegisterForFinalize(DestinationColumns); }
                if (ReferentiedDestinationColumns != null) { GC.ReRegisterForFinalize(ReferentiedDestinationColumns); }
                if (DestinationColumnsFormated != null) { GC.ReRegisterForFinalize(DestinationColumnsFormated); }
                if (Script != null) { GC.ReRegisterForFinalize(Script); }
                GC.ReRegisterForFinalize(ColumnCount);
                if (Command != null) { Command.Dispose(); }
            }

            return returnValue;
        }
        /// <summary>
        /// Creates the selected indexes of one table. For each index it splits the columns into key
        /// columns and INCLUDE columns and writes a quoted list of all of them. The INCLUDE and
        /// WHERE parts are added only when present, so the template receives empty strings
        /// otherwise. Both lists must be loaded; otherwise nothing runs.
        /// </summary>
        private bool CreateIndexes(
            ref SqlConnection Connection,
            string TableSchema,
            string TableName)
        {
            bool returnValue = false;
            StringBuilder Columns = null;
            StringBuilder IncludedColumns = null;
            StringBuilder NonIncludedColumns = null;
            StringBuilder Script = null;
            long ColumnCount = 0;
            SqlCommand Command = null;
            string FilterScript = null;

            try
            {
                this.CreatingIndexesMaximum = 1;
                this.CreatingIndexesValue = 0;
                if (this._indexesList != null && this._indexesColumnsList != null)
                {
                    Columns = new StringBuilder();
                    IncludedColumns = new StringBuilder();
                    NonIncludedColumns = new StringBuilder();
                    Script = new StringBuilder();
                    ColumnCount = 0;
                    // The maximum counts the selected indexes of this table; the loop uses the
                    // same filter.
                    this.CreatingIndexesMaximum = this._indexesList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected).Count;
                    foreach (CopyIndexes Current in this._indexesList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected))
                    {
                        ColumnCount = 0;
                        // The filter text is used only when the index reports one. It is reset to
                        // null for every index, so one index's filter never carries over to the
                        // next.
                        if (Current.IsFilterExisting) { FilterScript = Current.FilterDefinitionScript; }
                        else { FilterScript = null; }
                        Columns.Clear();
                        IncludedColumns.Clear();
                        NonIncludedColumns.Clear();
                        foreach (CopyIndexesColumns cColumn in
                            this._indexesColumnsList.FindAll(cItem => cItem.TableSchema == TableSchema && cItem.TableName == TableName && cItem.IndexID == Current.IndexID))
                        {
                            if (Columns.ToString().Length > 0) { Columns.Append(", "); }
                            Columns.AppendFormat("'{0}'", EscapeSqlLiteral(cColumn.ColumnName));
                            // Example: key column A and included column B give Columns 'A', 'B',
                            // NonIncludedColumns [A], IncludedColumns [B] (written as
                            // INCLUDE([B])), and ColumnCount 2, since the count includes both
                            // kinds.
                            if (!cColumn.IsIncludedColumn)
                            {
                                if (NonIncludedColumns.ToString().Length > 0) { NonIncludedColumns.Append(", "); }
                                NonIncludedColumns.AppendFormat("[{0}]", EscapeSqlIdentifier(cColumn.ColumnName));
                            }
                            if (cColumn.IsIncludedColumn)
                            {
                                if (IncludedColumns.ToString().Length > 0) { IncludedColumns.Append(", "); }
                                IncludedColumns.AppendFormat("[{0}]", EscapeSqlIdentifier(cColumn.ColumnName));
                            }
                            ColumnCount++;
                        }
                        // An index without column rows still gets '' in the quoted list, while the
                        // bracketed key list stays empty.
                        if (Columns.ToString().Trim().Length == 0) { Columns.Append("''"); }
                        Script.Clear();
                        // Placeholders: {0} and {1} table, {2} 1 for unique else 0, {3} index
                        // name, {4} quoted columns, {5} bracketed key columns, {6} count, {7} the
                        // INCLUDE part, {8} the WHERE part with its leading space.
                        Script.AppendFormat(
                            this._createIndexScript,
                            Current.TableSchema,
                            Current.TableName,
                            (Current.IsUnique ? 1 : 0),
                            Current.IndexName,
                            Columns.ToString(),
                            NonIncludedColumns.ToString(),
                            ColumnCount,
                            (IncludedColumns.ToString().Trim().Length > 0 ? string.Format(" INCLUDE({0})", IncludedColumns.ToString()) : ""),
                            (!String.IsNullOrEmpty(FilterScript) ? string.Format(" WHERE {0}", FilterScript) : ""));
                        Command = new SqlCommand(Script.ToString(), Connection);
                        Command.CommandTimeout = 0;
                        Command.ExecuteNonQuery();
                        this.CreatingIndexesValue++;
                    }
                }
                this.CreatingIndexesValue = this.CreatingIndexesMaximum;
                returnValue = true;
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (Columns != null) { GC.ReRegisterForFinalize(Columns); }
                if (NonIncludedColumns != null) { GC.ReRegisterForFinalize(NonIncludedColumns); }
                if (Script != null) { GC.ReRegisterForFinalize(Script); }
                GC.ReRegisterForFinalize(ColumnCount);
                if (Command != null) { Command.Dispose(); }
                if (IncludedColumns != null) { GC.ReRegisterForFinalize(IncludedColumns); }
                if (FilterScript != null) { GC.ReRegisterForFinalize(FilterScript); }
            }

            return returnValue;
        }
        /// <summary>
        /// Runs, for every table ImportData reaches, the statement CopyPrimaryKey builds from
        /// _primaryKeyList, the table names and the template. No check for an existing key is made
        /// here.
        /// </summary>
        private bool CreatePrimaryKey(ref SqlConnection Connection, string TableSchema, string TableName)
        {
            bool returnValue = false;
            SqlCommand Command = null;

            try
            {
                this.CreatingPrimaryKeyMaximum = 1;
                this.CreatingPrimaryKeyValue = 0;
                Command = new SqlCommand(
                    CopyPrimaryKey.GetCreatePrimaryKeyScript(
                    this._primaryKeyList,
                    TableSchema,
                    TableName,
                    this._primaryKeyCreateScript),
                    Connection);
                Command.CommandTimeout = 0;
                Command.ExecuteNonQuery();
                this.CreatingPrimaryKeyValue = this.CreatingPrimaryKeyMaximum;
                returnValue = true;
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (Command != null) { Command.Dispose(); }
            }

            return returnValue;
        }
        /// <summary>
        /// Builds the folder name as Paste_ followed by _currentTime in
        /// year-month-day_hour-minute-second-millisecond form under Constants.TemporaryPath, and
        /// creates the folder if it does not exist. An existing folder with the same name is
        /// reused.
        /// </summary>
        private void CreateTemporaryDirectory()
        {
            try
            {
                this._temporaryFilesPath = System.IO.Path.Combine(Constants.TemporaryPath,
                    String.Format("Paste_{0:yyyy-MM-dd_HH-mm-ss-fff}", this._currentTime));

                // Check and Create Temporary Directory.
                if (!System.IO.Directory.Exists(this._temporaryFilesPath))
                {
                    // CreateDirectory also creates any missing parent folders of the temporary
                    // path.
                    System.IO.Directory.CreateDirectory(this._temporaryFilesPath);
                }
            }
            catch (System.Exception Ex) { throw Ex; }
        }
        /// <summary>
        /// Runs every stored schema's CreateScript on its own connection. No existence check is
        /// made here, so an error from any script stops the import through the exception. The bar
        /// counts schemas.
        /// </summary>
        private bool CreateSchemas()
        {
            bool returnValue = false;
            SqlConnection Connection = null;
            SqlCommand Command = null;

            try
            {
                this.CreatingSchemasMaximum = 1;
                this.CreatingSchemasValue = 0;
                if (this._schemaList != null)
                {
                    if (this._schemaList.Count > 0)
                    {
                        // The maximum is the schema count; with an empty list the bar goes
                        // straight to full.
                        this.CreatingSchemasMaximum = this._schemaList.Count;

                        Connection = new SqlConnection(this._connectionString);
                        Connection.Open();

                        foreach (Schema Current in this._schemaList)
                        {
                            Command = new SqlCommand(Current.CreateScript, Connection);
                            Command.CommandTimeout = 0;
                            Command.ExecuteNonQuery();

                            this.CreatingSchemasValue++;
                        }

                        Connection.Close();
                        Connection.Dispose();
                    }
                }
                this.CreatingSchemasValue = this.CreatingSchemasMaximum;
                returnValue = true;
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (Command != null) { Command.Dispose(); }
                if (Connection != null)
                {
                    if (Connection.State != ConnectionState.Closed && Connection.State != ConnectionState.Broken)
                    {
                        Connection.Close();
                    }
                    Connection.Dispose();
                }
            }

            return returnValue;
        }
        /// <summary>
        /// Runs the script ImportData builds with CopyTablesColumns.GetCreateTableScript. Which
        /// table that script creates depends on the IsTableExisting flag passed to the builder.
        /// </summary>
        private bool CreateTemporaryTable(ref SqlConnection Connection, string CreateTableScript)
        {
            bool returnValue = false;
            SqlCommand Command = null;

            try
            {
                this.CreatingTemporaryTableMaximum = 1;
                this.CreatingTemporaryTableValue = 0;
                Command = new SqlCommand(CreateTableScript, Connection);
                Command.CommandTimeout = 0;
                Command.ExecuteNonQuery();
                this.CreatingTemporaryTableValue = this.CreatingTemporaryTableMaximum;
                returnValue = true;
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (Command != null) { Command.Dispose(); }
            }

            return returnValue;
        }
        /// <summary>
        /// Unzips FileForDecompressing into the temporary folder. Any exception makes it return
        /// false, so LoadCopyFile marks decompression failed and skips the later stages. The bar
        /// has only two states, empty and full.
        /// </summary>
        private bool DecompressFile()
        {
            bool returnValue = false;
            ZipCompressor Compressor = null;

            try
            {
                this._loadingStatusPage.DecompressionProgressMaximum = 1;
                this._loadingStatusPage.DecompressionProgressValue = 0;
                this.DoEvents();
                Compressor = new ZipCompressor();
                // The last argument is passed as true to the compressor's Decompress.
                returnValue = Compressor.Decompress(this.FileForDecompressing, this._temporaryFilesPath, true);
                this._loadingStatusPage.DecompressionProgressValue = this._loadingStatusPage.DecompressionProgressMaximum;
                this.DoEvents();
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }
            finally
            {
                if (Compressor != null) { Compressor.Dispose(); }
            }

            return returnValue;
        }
        /// <summary>
        /// Removes the temporary folder with all its contents and, for encrypted inputs, the
        /// decrypted file beside it. Errors are ignored, so cleanup never turns a finished import
        /// into a failure.
        /// </summary>
        private void DeleteTemporaryFiles()
        {
            try
            {
                // Deleting Folder
                if (System.IO.Directory.Exists(this._temporaryFilesPath))
                {
                    // A recursive delete removes every file the loaders read.
                    System.IO.Directory.Delete(this._temporaryFilesPath, true);
                }

                if (this.IsFileEncrypted)
                {
                    // Only encrypted inputs have a separate decrypted file; for plain inputs
                    // FileForDecompressing is the user's own file and is left alone.
                    if (System.IO.File.Exists(this.FileForDecompressing))
                    {
                        System.IO.File.Delete(this.FileForDecompressing);
                    }
                }
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Decrypts FileLocation into FileForDecompressing with the entered password;
        /// OnDecryptionStatus moves the bar by bytes during the work. Any exception, whatever its
        /// cause, becomes false, and LoadCopyFile stops before decompressing.
        /// </summary>
        private bool DecryptFile()
        {
            bool returnValue = false;
            Encrypter Decrypter = null;

            try
            {
                this._loadingStatusPage.DecriptionProgressMaximum = 1;
                this._loadingStatusPage.DecriptionProgressValue = 0;
                this.DoEvents();

                Decrypter = new Encrypter();
                // The handler is attached before DecryptFile so progress is reported from the
                // first block onward.
                Decrypter.DecryptionStatus += new Encrypter.DecryptionStatusEvent(this.OnDecryptionStatus);
                Decrypter.DecryptFile(this.FileLocation, this.FileForDecompressing, this.EncryptionPassword);

                this._loadingStatusPage.DecriptionProgressValue = this._loadingStatusPage.DecriptionProgressMaximum;
                this.DoEvents();
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }
            finally
            {
                if (Decrypter != null) { Decrypter.Dispose(); }
            }

            return returnValue;
        }
        /// <summary>
        /// Turns the numeric IDs in the loaded lists into names in eight passes, stopping at the
        /// first failure. The order matters where a pass copies a name an earlier pass set.
        /// DesimplifyingDataTypeID copies the DataTypeSchema that the schema pass filled in.
        /// DesimplifyingTableID spreads each table's TableSchema to the dependent lists after that
        /// name has been set.
        /// </summary>
        private bool DesimplifyingFiles()
        {
            bool returnValue = false;

            try
            {
                // One step per pass, so the maximum is the eight passes below.
                this.DesimplifyingFilesMaximum = 8;
                this.DesimplifyingFilesValue = 0;
                returnValue = this.DesimplifyingSchemaID();
                // The bar advances after each pass even when that pass failed; a failure in the
                // third pass shows 3 of 8.
                this.DesimplifyingFilesValue++;
                if (returnValue)
                {
                    returnValue = this.DesimplifyingDataTypeID();
                    this.DesimplifyingFilesValue++;
                }
                if (returnValue)
                {
                    returnValue = this.DesimplifyingAssemblyID();
                    this.DesimplifyingFilesValue++;
                }
                if (returnValue)
                {
                    returnValue = this.DesimplifyingTableID();
                    this.DesimplifyingFilesValue++;
                }
                if (returnValue)
                {
                    returnValue = this.DesimplifyingFunctionID();
                    this.DesimplifyingFilesValue++;
                }
                if (returnValue)
                {
                    returnValue = this.DesimplifyingColumnID();
                    this.DesimplifyingFilesValue++;
                }
                if (returnValue)
                {
                    returnValue = this.DesimplifyingIndexID();
                    this.DesimplifyingFilesValue++;
                }
                if (returnValue)
                {
                    returnValue = this.DesimplifyingForeignKeysID();
                    this.DesimplifyingFilesValue++;
                }
                if (returnValue)
                {
                    this.DesimplifyingFilesValue = this.DesimplifyingFilesMaximum;
                }
            }
            catch (System.Exception Ex)
            {
                returnValue = false;
                this.ErrorMessages += Ex.Message;
            }

            return returnValue;
        }
        /// <summary>
        /// Copies each assembly's name onto the type-assembly links sharing its AssemblyID, which
        /// the type creation script reads later. As in the other passes, any exception, such as a
        /// null list, becomes false.
        /// </summary>
        private bool DesimplifyingAssemblyID()
        {
            bool returnValue = false;

            try
            {
                foreach (CopyAssemblies Current in this._assemblyList)
                {
                    foreach (CopyDataTypeAssembly CurrentDataType in
                        this._dataTypeAssemblyList.FindAll(item => item.AssemblyID == Current.AssemblyID))
                    {
                        CurrentDataType.AssemblyName = Current.AssemblyName;
                    }
                }
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// For every column, copies its name onto the matching primary key, index column and
        /// foreign key column rows. It also copies the name onto foreign key column rows that
        /// reference the column. All matches compare schema ID, table ID and column ID together.
        /// </summary>
        private bool DesimplifyingColumnID()
        {
            bool returnValue = false;

            try
            {
                foreach (CopyTablesColumns Current in this._tablesColumnsList)
                {
                    foreach (CopyPrimaryKey currentPK in
                    this._primaryKeyList.FindAll(item => item.SchemaID == Current.SchemaID &&
                                                         item.TableID == Current.TableID &&
                                                         item.ColumnID == Current.ColumnID))
                    {
                        currentPK.ColumnName = Current.ColumnName;
                    }

                    foreach (CopyIndexesColumns CurrentIC in
                        this._indexesColumnsList.FindAll(item => item.SchemaID == Current.SchemaID &&
                                                                 item.TableID == Current.TableID &&
                                                                 item.ColumnID == Current.ColumnID))
                    {
                        CurrentIC.ColumnName = Current.ColumnName;
                    }

                    foreach (CopyForeignKeysColumns CurrentFKC in
                        this._foreignKeysColumnsList.FindAll(item => item.SchemaID == Current.SchemaID &&
                                                                     item.TableID == Current.TableID &&
                                                                     item.ColumnID == Current.ColumnID))
                    {
                        CurrentFKC.ColumnName = Current.ColumnName;
                    }

                    // This loop handles the referenced side, filling ReferentiedColumnName, which
                    // CreateForeingKeys and the EXISTS tests use.
                    foreach (CopyForeignKeysColumns CurrentFKCR in
                        this._foreignKeysColumnsList.FindAll(item => item.ReferentiedSchemaID == Current.SchemaID &&
                                                                     item.ReferentiedTableID == Current.TableID &&
                                                                     item.ReferentiedColumnID == Current.ColumnID))
                    {
                        CurrentFKCR.ReferentiedColumnName = Current.ColumnName;
                    }
                }
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Gives each column the schema, name and copy data type of its type. Columns of
        /// user-defined types not from an assembly get IsColumnDataTypeUserDefined. Columns of
        /// assembly types not flagged IsMicrosoftAssemblyType get
        /// IsColumnDataTypeAssemblyTypeNonMicrosoft. The type-assembly links also receive the type
        /// names.
        /// </summary>
        private bool DesimplifyingDataTypeID()
        {
            bool returnValue = false;

            try
            {
                foreach (DataType Current in this._typeList)
                {
                    foreach (CopyTablesColumns currentTC in
                        this._tablesColumnsList.FindAll(item => item.DataTypeSchemaID == Current.DataTypeSchemaID &&
                                                           item.DataTypeID == Current.DataTypeID))
                    {
                        currentTC.DataTypeSchemaName = Current.DataTypeSchema;
                        currentTC.DataTypeName = Current.DataTypeName;
                        // CopyDataType is the value GetTableColumnsCollations filters on, where
                        // 's' marks the columns that take part in collation lookup.
                        currentTC.CopyDataType = Current.CopyDataType;
                        if (Current.IsUserDefinedType && !Current.IsAssemblyType && !Current.IsMicrosoftAssemblyType)
                        {
                            currentTC.IsColumnDataTypeUserDefined = true;
                        }
                        if (Current.IsUserDefinedType && Current.IsAssemblyType && !Current.IsMicrosoftAssemblyType)
                        {
                            currentTC.IsColumnDataTypeAssemblyTypeNonMicrosoft = true;
                        }
                    }

                    foreach (CopyDataTypeAssembly CurrentDTA in
                        this._dataTypeAssemblyList.FindAll(item => item.DataTypeSchemaID == Current.DataTypeSchemaID &&
                                                        item.DataTypeID == Current.DataTypeID))
                    {
                        CurrentDTA.DataTypeSchemaName = Current.DataTypeSchema;
                        CurrentDTA.DataTypeName = Current.DataTypeName;
                    }
                }
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Copies each foreign key's name onto its column rows, matched by schema ID, table ID and
        /// ForeignKeyID.
        /// </summary>
        private bool DesimplifyingForeignKeysID()
        {
            bool returnValue = false;

            try
            {
                foreach (CopyForeignKeys Current in this._foreignKeysList)
                {
                    foreach (CopyForeignKeysColumns CurrentFKC in
                        this._foreignKeysColumnsList.FindAll(item => item.SchemaID == Current.SchemaID &&
                                                                     item.TableID == Current.TableID &&
                                                                     item.ForeignKeyID == Current.ForeignKeyID))
                    {
                        CurrentFKC.ForeignKeyName = Current.ForeignKeyName;
                    }
                }
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Copies function name and schema onto every code batch of each dependency, matched by
        /// TableFunctionDependencyID.
        /// </summary>
        private bool DesimplifyingFunctionID()
        {
            bool returnValue = false;

            try
            {
                foreach (CopyTableFunctionDependencies Current in this._tableFunctionDependenciesList)
                {
                    foreach (CopyFunctionCode CurrentFC in
                        this._functionCodeList.FindAll(item => item.TableFunctionDependencyID == Current.TableFunctionDependencyID))
                    {
                        CurrentFC.FunctionName = Current.FunctionName;
                        CurrentFC.FunctionSchema = Current.FunctionSchema;
                    }
                }
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Copies each index's name onto its column rows, matched by schema ID, table ID and
        /// IndexID.
        /// </summary>
        private bool DesimplifyingIndexID()
        {
            bool returnValue = false;

            try
            {
                foreach (CopyIndexes Current in this._indexesList)
                {
                    foreach (CopyIndexesColumns CurrentIC in
                        this._indexesColumnsList.FindAll(item => item.SchemaID == Current.SchemaID &&
                                                                 item.TableID == Current.TableID &&
                                                                 item.IndexID == Current.IndexID))
                    {
                        CurrentIC.IndexName = Current.IndexName;
                    }
                }
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Replaces schema IDs with names on tables, column data types, data types and both sides
        /// of function dependencies. For columns whose type is found in _typeList,
        /// DesimplifyingDataTypeID later overwrites the data type schema name set here.
        /// </summary>
        private bool DesimplifyingSchemaID()
        {
            bool returnValue = false;

            try
            {
                foreach (Schema Current in this._schemaList)
                {
                    foreach (CopyTables CurrentCT in
                        this._tablesList.FindAll(item => item.TableSchemaID == Current.SchemaID))
                    {
                        CurrentCT.TableSchema = Current.SchemaName;
                    }

                    // Matches on the column's data type schema, not on the schema of the column's
                    // table.
                    foreach (CopyTablesColumns CurrentCTC in
                        this._tablesColumnsList.FindAll(item => item.DataTypeSchemaID == Current.SchemaID))
                    {
                        CurrentCTC.DataTypeSchemaName = Current.SchemaName;
                    }

                    foreach (DataType CurrentDataType in
                        this._typeList.FindAll(item => item.DataTypeSchemaID == Current.SchemaID))
                    {
                        CurrentDataType.DataTypeSchema = Current.SchemaName;
                    }

                    foreach (CopyTableFunctionDependencies currentDependency in
                        this._tableFunctionDependenciesList.FindAll(item => item.TableSchemaID == Current.SchemaID))
                    {
                        currentDependency.TableSchema = Current.SchemaName;
                    }

                    // The function side of a dependency can be in a different schema from the
                    // table side, so both are resolved separately.
                    foreach (CopyTableFunctionDependencies currentDependency in
                        this._tableFunctionDependenciesList.FindAll(item => item.FunctionSchemaID == Current.SchemaID))
                    {
                        currentDependency.FunctionSchema = Current.SchemaName;
                    }
                }
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Spreads each table's schema and name to every list that refers to the table by IDs. That
        /// includes the referenced side of foreign keys and of foreign key columns. Every list
        /// touched here must be non-null; LoadMissingFiles creates or loads each of them first.
        /// </summary>
        private bool DesimplifyingTableID()
        {
            bool returnValue = false;

            try
            {
                foreach (CopyTables Current in this._tablesList)
                {
                    foreach (CopyIndexes CurrentIndex in
                        this._indexesList.FindAll(item => item.SchemaID == Current.TableSchemaID &&
                                                          item.TableID == Current.TableID))
                    {
                        CurrentIndex.TableSchema = Current.TableSchema;
                        CurrentIndex.TableName = Current.TableName;
                    }
                    foreach (CopyForeignKeys CurrentForeignKey in
                        this._foreignKeysList.FindAll(item => item.SchemaID == Current.TableSchemaID &&
                                                              item.TableID == Current.TableID))
                    {
                        CurrentForeignKey.TableSchema = Current.TableSchema;
                        CurrentForeignKey.TableName = Current.TableName;
                    }
                    // The referenced side is filled separately, so a key pointing at another
                    // loaded table gets that table's names.
                    foreach (CopyForeignKeys CurrentForeignKey in
                        this._foreignKeysList.FindAll(item => item.ReferentiedSchemaID == Current.TableSchemaID &&
                                                              item.ReferentiedTableID == Current.TableID))
                    {
                        CurrentForeignKey.ReferentiedTableSchema = Current.TableSchema;
                        CurrentForeignKey.ReferentiedTableName = Current.TableName;
                    }
                    foreach (CopyCheckConstraints CurrentCheckConstraints in
                        this._checkConstraintsList.FindAll(item => item.SchemaID == Current.TableSchemaID &&
                                                              item.TableID == Current.TableID))
                    {
                        CurrentCheckConstraints.TableSchema = Current.TableSchema;
                        CurrentCheckConstraints.TableName = Current.TableName;
                    }
                    foreach (CopyPrimaryKey currenPK in
                        this._primaryKeyList.FindAll(item => item.SchemaID == Current.TableSchemaID &&
                                                              item.TableID == Current.TableID))
                    {
                        currenPK.TableSchema = Current.TableSchema;
                        currenPK.TableName = Current.TableName;
                    }
                    foreach (CopyTablesColumns currentTC in
                        this._tablesColumnsList.FindAll(item => item.SchemaID == Current.TableSchemaID &&
                                                              item.TableID == Current.TableID))
                    {
                        currentTC.TableSchema = Current.TableSchema;
                        currentTC.TableName = Current.TableName;
                    }
                    foreach (CopyIndexesColumns currentIC in
                        this._indexesColumnsList.FindAll(item => item.SchemaID == Current.TableSchemaID &&
                                                              item.TableID == Current.TableID))
                    {
                        currentIC.TableSchema = Current.TableSchema;
                        currentIC.TableName = Current.TableName;
                    }

                    foreach (CopyForeignKeysColumns currentFKC in
                        this._foreignKeysColumnsList.FindAll(item => item.SchemaID == Current.TableSchemaID &&
                                                              item.TableID == Current.TableID))
                    {
                        currentFKC.TableSchema = Current.TableSchema;
                        currentFKC.TableName = Current.TableName;
                    }

                    foreach (CopyForeignKeysColumns currentFKC in
                        this._foreignKeysColumnsList.FindAll(item => item.ReferentiedSchemaID == Current.TableSchemaID &&
                                                              item.ReferentiedTableID == Current.TableID))
                    {
                        currentFKC.ReferentiedTableSchema = Current.TableSchema;
                        currentFKC.ReferentiedTableName = Current.TableName;
                    }
                }
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Processes pending Windows messages so the pages can repaint while the work runs on this
        /// thread. Any failure is ignored.
        /// </summary>
        private void DoEvents()
        {
            try
            {
                System.Windows.Forms.Application.DoEvents();
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Does nothing for a null or empty script; otherwise runs it on the import connection.
        /// Errors are rethrown.
        /// </summary>
        private bool DropTemporaryTable(ref SqlConnection Connection, string DropTableScript)
        {
            bool returnValue = false;
            SqlCommand Command = null;

            try
            {
                if (!string.IsNullOrEmpty(DropTableScript))
                {
                    Command = new SqlCommand(DropTableScript, Connection);
                    Command.CommandTimeout = 0;
                    Command.ExecuteNonQuery();
                }
                returnValue = true;
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (Command != null) { Command.Dispose(); }
            }

            return returnValue;
        }
        /// <summary>
        /// Asks the target, with one query per dependency, whether each function exists, reading
        /// column 0 of each row as a boolean. NULL counts as false, and a query returning no rows
        /// leaves the flag as it was. Any error is written to the status page and returns false.
        /// </summary>
        private bool GetDependentFunctionsPresent()
        {
            bool returnValue = false;
            SqlConnection Connection = null;
            SqlCommand Command = null;
            SqlDataReader Reader = null;

            try
            {
                Connection = new SqlConnection(this._connectionString);
                Connection.Open();
                for (int i = 0; i < this._tableFunctionDependenciesList.Count; i++)
                {
                    Command = new SqlCommand(_tableFunctionDependenciesList[i].CheckFunctionExistingScript, Connection);
                    Command.CommandTimeout = 0;
                    Reader = Command.ExecuteReader();
                    while (Reader.Read())
                    {
                        // When a query returns several rows, the last row read decides the flag.
                        _tableFunctionDependenciesList[i].IsFunctionExisting = Reader.GetValue(0) != DBNull.Value &&
                            Convert.ToBoolean(Reader.GetValue(0));
                    }
                    Reader.Close();
                    Reader.Dispose();
                    Command.Dispose();
                    // Continues the collation bar. GetTableColumnsCollations set its maximum to
                    // tables plus dependencies but only advanced it per table, so with 3 tables
                    // and 2 dependencies it reaches 3 of 5 there and 5 of 5 here.
                    this.RetrievingCollationsValue++;
                }

                Connection.Close();
                Connection.Dispose();
                this.RetrievingCollationsValue = this.RetrievingCollationsMaximum;
                returnValue = true;
            }
            catch (System.Exception Ex)
            {
                returnValue = false;
                this.ErrorMessages = Ex.Message;
            }
            finally
            {
                if (Reader != null)
                {
                    if (!Reader.IsClosed)
                    {
                        Reader.Close();
                    }
                    Reader.Dispose();
                }

                if (Command != null)
                {
                    Command.Dispose();
                }

                if (Connection != null)
                {
                    if (Connection.State != ConnectionState.Closed && Connection.State != ConnectionState.Broken)
                    {
                        Connection.Close();
                    }
                    Connection.Dispose();
                }
            }

            return returnValue;
        }
        /// <summary>
        /// Adds one typed parameter for a column value and sets its value. The SqlDbType comes from
        /// the type name found by DataTypeID in _typeList. The value arrives as a pair: the first
        /// item is the value or DBNull, the second a char tag. Every DataTypeID used must be
        /// present in _typeList, because the found index is used directly.
        /// </summary>
        private void GetDistinctValue(ref SqlCommand Command, string ParameterName, object[] Value, long DataTypeID)
        {
            int Index = -1;

            try
            {
                Index = this._typeList.FindIndex(item => item.DataTypeID == DataTypeID);

                // Character types map to VarChar or NVarChar, and dates and times to their own
                // types. IMAGE, UNIQUEIDENTIFIER, SQL_VARIANT, HIERARCHYID, GEOMETRY, GEOGRAPHY,
                // the binary types, DATETIMEOFFSET and any unknown name all fall to VarBinary.
                switch (this._typeList[Index].FinalDataTypeName)
                {
                    case "TEXT":
                    case "VARCHAR":
                    case "CHAR":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.VarChar);
                            break;
                        }
                    case "NTEXT":
                    case "NVARCHAR":
                    case "NCHAR":
                    case "SYSNAME":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.NVarChar);
                            break;
                        }
                    case "XML":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.Xml);
                            break;
                        }
                    case "DATE":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.Date);
                            break;
                        }
                    case "TIME":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.Time);
                            break;
                        }
                    case "DATETIME":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.DateTime);
                            break;
                        }
                    case "DATETIME2":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.DateTime2);
                            break;
                        }
                    case "SMALLDATETIME":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.SmallDateTime);
                            break;
                        }
                    case "BIT":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.Bit);
                            break;
                        }
                    case "TINYINT":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.TinyInt);
                            break;
                        }
                    case "SMALLINT":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.SmallInt);
                            break;
                        }
                    case "INT":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.Int);
                            break;
                        }
                    // FLOAT and REAL both use SqlDbType.Float.
                    case "FLOAT":
                    case "REAL":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.Float);
                            break;
                        }
                    case "MONEY":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.Money);
                            break;
                        }
                    case "NUMERIC":
                    case "DECIMAL":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.Decimal);
                            break;
                        }
                    case "SMALLMONEY":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.SmallMoney);
                            break;
                        }
                    case "BIGINT":
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.BigInt);
                            break;
                        }
                    case "IMAGE":
                    case "UNIQUEIDENTIFIER":
                    case "SQL_VARIANT":
                    case "HIERARCHYID":
                    case "VARBINARY":
                    case "GEOMETRY":
                    case "GEOGRAPHY":
                    case "BINARY":
                    case "DATETIMEOFFSET":
                    default:
                        {
                            Command.Parameters.Add(ParameterName, SqlDbType.VarBinary);
                            break;
                        }
                }

                // DBNull skips every conversion and is passed straight through as the parameter
                // value.
                if (Value[0] != DBNull.Value)
                {
                    // The tag chooses the conversion: 'n' converts by the target type, 'd'
                    // reformats only TIME values, and 'b' or any other tag passes the value
                    // unchanged. The parameter just added is always the last one, hence Count - 1.
                    switch ((char)Value[1])
                    {
                        case ('n'):
                            {
                                switch (this._typeList[Index].FinalDataTypeName)
                                {
                                    case "BIGINT":
                                    case "INT":
                                        {
                                            // BIGINT and INT both go through Int64; a stored 42
                                            // becomes a long 42.
                                            Command.Parameters[Command.Parameters.Count - 1].Value =
                                                Convert.ToInt64(Value[0]);
                                            break;
                                        }
                                    case "SMALLINT":
                                        {
                                            // SMALLINT is converted to Int32.
                                            Command.Parameters[Command.Parameters.Count - 1].Value =
                                                Convert.ToInt32(Value[0]);
                                            break;
                                        }
                                    case "FLOAT":
                                    case "SMALLMONEY":
                                    case "REAL":
                                        {
                                            // FLOAT, SMALLMONEY and REAL become double. MONEY,
                                            // DECIMAL, NUMERIC and other numeric names keep the
                                            // stored object as it is.
                                            Command.Parameters[Command.Parameters.Count - 1].Value =
                                                Convert.ToDouble(Value[0]);
                                            break;
                                        }
                                    case "TINYINT":
                                        {
                                            // TINYINT is converted to a byte, so a stored value
                                            // outside 0 to 255 makes Convert throw.
                                            Command.Parameters[Command.Parameters.Count - 1].Value =
                                                Convert.ToByte(Value[0]);
                                            break;
                                        }
                                    case "MONEY":
                                    case "DECIMAL":
                                    case "NUMERIC":
                                    default:
                                        {
                                            Command.Parameters[Command.Parameters.Count - 1].Value =
                                                Value[0];
                                            break;
                                        }
                                }
                                break;
                            }
                        case ('d'):
                            {
                                switch (this._typeList[Index].FinalDataTypeName)
                                {
                                    case "TIME":
                                        {
                                            // TIME is sent as text with milliseconds. A stored
                                            // time of 14:05:09.250 becomes 14:05:09.250, and any
                                            // date part is dropped.
                                            Command.Parameters[Command.Parameters.Count - 1].Value =
                                                string.Format("{0:HH:mm:ss.fff}", Convert.ToDateTime(Value[0]));
                                            break;
                                        }
                                    default:
                                        {
                                            // Every other type with the date tag keeps the stored
                                            // object.
                                            Command.Parameters[Command.Parameters.Count - 1].Value =
                                                Value[0];
                                            break;
                                        }
                                }
                                break;
                            }
                        case ('b'):
                        default:
                            {
                                Command.Parameters[Command.Parameters.Count - 1].Value =
                                    Value[0];
                                break;
                            }
                    }
                }
                else
                {
                    Command.Parameters[Command.Parameters.Count - 1].Value =
                        Value[0];
                }
            }
            catch (System.Exception Ex) { throw Ex; }
        }
        /// <summary>
        /// For each table being imported, runs the collation template once and reads four result
        /// sets in order: table exists, schema exists, database collation, and one row with a
        /// column per string column holding its collation. The existence flags land on the shared
        /// table objects and later decide how ImportData builds and fills each table. NULL values
        /// fall back to SQL_Latin1_General_CP1_CS_AS.
        /// </summary>
        private bool GetTableColumnsCollations()
        {
            bool returnValue = false;
            string[] Script = null;
            SqlConnection Connection = null;
            SqlCommand Command = null;
            SqlDataReader Reader = null;
            int ColIndex = -1;

            try
            {
                Connection = new SqlConnection(this._connectionString);
                Connection.Open();
                // The maximum counts dependencies too, because GetDependentFunctionsPresent keeps
                // advancing this bar after the tables.
                this.RetrievingCollationsMaximum = this.TableUsedToImport.Count + this._tableFunctionDependenciesList.Count;
                this.RetrievingCollationsValue = 0;

                for (int i = 0; i < this.TableUsedToImport.Count; i++)
                {
                    // Only string columns, CopyDataType 's', take part. The helper returns two
                    // script parts that fill {2} and {3}.
                    Script = CopyTablesColumns.GetCollationDiscoveryColumnScript(
                        this._tablesColumnsList.FindAll(item => item.TableSchema == this.TableUsedToImport[i].TableSchema &&
                                                                item.TableName == this.TableUsedToImport[i].TableName &&
                                                                item.CopyDataType == 's'));

                    Command = new SqlCommand(
                        string.Format(this._collationDiscoveryScript,
                            this.TableUsedToImport[i].TableSchema,
                            this.TableUsedToImport[i].TableName,
                            Script[0],
                            Script[1]),
                        Connection);
                    Command.CommandTimeout = 0;
                    Reader = Command.ExecuteReader();
                    while (Reader.Read())
                    {
                        // TableUsedToImport is rebuilt on every access, but the item returned is
                        // the shared table object, so the flag stays on the master table.
                        TableUsedToImport[i].IsTableExisting =
                            Reader.GetValue(0) != DBNull.Value &&
                            Convert.ToBoolean(Reader.GetValue(0));
                    }
                    // Moves to the next result set; the template must produce the four sets in
                    // exactly this order.
                    Reader.NextResult();
                    while (Reader.Read())
                    {
                        TableUsedToImport[i].IsSchemaExisting =
                            Reader.GetValue(0) != DBNull.Value &&
                            Convert.ToBoolean(Reader.GetValue(0));
                    }
                    Reader.NextResult();
                    while (Reader.Read())
                    {
                        // Overwritten for every table; the value read last is the one later
                        // scripts receive.
                        this._databaseCollation = Reader.GetValue(0) == DBNull.Value ?
                            "SQL_Latin1_General_CP1_CS_AS" :
                            Reader.GetValue(0).ToString();
                    }
                    Reader.NextResult();
                    while (Reader.Read())
                    {
                        foreach (CopyTablesColumns item in
                            this._tablesColumnsList.FindAll(item => item.TableSchema == this.TableUsedToImport[i].TableSchema &&
                                                               item.TableName == this.TableUsedToImport[i].TableName &&
                                                               item.CopyDataType == 's'))
                        {
                            try
                            {
                                // Columns are found by name in the result row. A name missing from
                                // the row makes GetOrdinal throw, and that column gets the
                                // fallback collation instead.
                                ColIndex = Reader.GetOrdinal(item.ColumnName);
                                item.ColumnCollation = Reader.GetValue(ColIndex) == DBNull.Value ?
                                   "SQL_Latin1_General_CP1_CS_AS" :
                                   Reader.GetValue(ColIndex).ToString();
                            }
                            catch (System.Exception) { item.ColumnCollation = "SQL_Latin1_General_CP1_CS_AS"; }
                        }
                    }

                    Reader.Close();
                    Reader.Dispose();
                    Command.Dispose();
                    ColIndex = -1;
                    this.RetrievingCollationsValue++;
                }

                Connection.Close();
                Connection.Dispose();
                returnValue = true;
            }
            catch (System.Exception Ex)
            {
                returnValue = false;
                this.ErrorMessages = Ex.Message;
            }
            finally
            {
                if (Reader != null)
                {
                    if (!Reader.IsClosed)
                    {
                        Reader.Close();
                    }
                    Reader.Dispose();
                }
                if (Command != null) { Command.Dispose(); }
                if (Connection != null)
                {
                    if (Connection.State != ConnectionState.Closed && Connection.State != ConnectionState.Broken)
                    {
                        Connection.Close();
                    }
                    Connection.Dispose();
                }
                if (Script != null) { GC.ReRegisterForFinalize(Script); }
                GC.ReRegisterForFinalize(ColIndex);
            }

            return returnValue;
        }
        /// <summary>
        /// Sends the used tables and their foreign key references to the import order template as
        /// INSERT batches for #tblTableToImport and #tblImpotReferences. It then reads back an
        /// order number per table and sorts _tablesList by it. A result with no rows fails the
        /// stage. OrderBy is stable, so tables with equal numbers keep their previous relative
        /// order.
        /// </summary>
        private bool GetTableImportOrder()
        {
            bool returnValue = false;
            StringBuilder Tables = null;
            StringBuilder References = null;
            SqlConnection Connection = null;
            SqlCommand Command = null;
            SqlDataReader Reader = null;
            int TABLE_SCHEMA = 0;
            int TABLE_NAME = 1;
            int NR_TableImportOrder = 2;

            try
            {
                Connection = new SqlConnection(this._connectionString);
                Connection.Open();
                Tables = new StringBuilder();
                References = new StringBuilder();
                // The bar counts used tables; one step is added per returned row.
                this.SettingImportOrderMaximum = this.TableUsedToImport.Count;
                this.SettingImportOrderValue = 0;
                // Each used table adds INSERT INTO #tblTableToImport ... VALUES('dbo', 'Orders',
                // -1); for a table dbo.Orders, with names escaped for the literal.
                foreach (CopyTables Current in this.TableUsedToImport)
                {
                    // Defining Tables
                    Tables.AppendFormat("INSERT INTO #tblTableToImport (TABLE_SCHEMA, TABLE_NAME, NR_TableImportOrder) VALUES('{0}', '{1}', -1);",
                        EscapeSqlLiteral(Current.TableSchema),
                        EscapeSqlLiteral(Current.TableName));

                    // Every foreign key owned by the table is listed, whether or not the
                    // referenced table is being imported.
                    foreach (CopyForeignKeys CurrentFK in
                        this._foreignKeysList.FindAll(item => item.TableSchema == Current.TableSchema &&
                                                             item.TableName == Current.TableName))
                    {
                        References.AppendFormat("INSERT INTO #tblImpotReferences(TABLE_SCHEMA, TABLE_NAME, REFERENTIED_TABLE_SCHEMA, REFERENTIED_TABLE_NAME) VALUES('{0}', '{1}', '{2}', '{3}');",
                            EscapeSqlLiteral(CurrentFK.TableSchema),
                            EscapeSqlLiteral(CurrentFK.TableName),
                            EscapeSqlLiteral(CurrentFK.ReferentiedTableSchema),
                            EscapeSqlLiteral(CurrentFK.ReferentiedTableName));
                    }
                }

                // Getting Correct Table Order

                Command = new SqlCommand(
                    string.Format(this._importOrderScript,
                        this._databaseCollation,
                        Tables.ToString(),
                        References.ToString()),
                    Connection);
                Command.CommandTimeout = 0;
                // The reader runs the template filled with the collation {0}, the table inserts
                // {1} and the reference inserts {2}.
                Reader = Command.ExecuteReader();
                if (Reader.HasRows)
                {
                    // The ordinals are looked up once by column name, so the template may return
                    // the three columns in any position.
                    TABLE_SCHEMA = Reader.GetOrdinal("TABLE_SCHEMA");
                    TABLE_NAME = Reader.GetOrdinal("TABLE_NAME");
                    NR_TableImportOrder = Reader.GetOrdinal("NR_TableImportOrder");
                    while (Reader.Read())
                    {
                        // Each row must match a loaded table through CompareToDBInfo. A NULL order
                        // becomes long.MaxValue, so that table sorts last: orders 1, 0 and NULL
                        // for tables A, B and C sort as B, A, C.
                        this.TablesList.Find(item => item.CompareToDBInfo(Reader.GetValue(TABLE_SCHEMA), Reader.GetValue(TABLE_NAME))).TableImportOrder =
                            Reader.GetValue(NR_TableImportOrder) == DBNull.Value ?
                            long.MaxValue :
                            Convert.ToInt64(Reader.GetValue(NR_TableImportOrder).ToString());
                        this.SettingImportOrderValue++;
                    }
                    returnValue = true;
                }
                else
                {
                    returnValue = false;
                }

                // Replaces the master list with the sorted copy; later passes over
                // TableUsedToImport follow this order.
                this.TablesList = this.TablesList.OrderBy(first => first.TableImportOrder).ToList();
                this.SettingImportOrderValue = this.SettingImportOrderMaximum;
            }
            catch (System.Exception Ex)
            {
                returnValue = false;
                this.ErrorMessages = Ex.Message;
            }
            finally
            {
                if (Reader != null)
                {
                    if (!Reader.IsClosed)
                    {
                        Reader.Close();
                    }
                    Reader.Dispose();
                }

                if (Command != null) { Command.Dispose(); }

                if (Connection != null)
                {
                    if (Connection.State != ConnectionState.Closed && Connection.State != ConnectionState.Broken)
                    {
                        Connection.Close();
                    }
                    Connection.Dispose();
                }

                if (Tables != null) { GC.ReRegisterForFinalize(Tables); }

                if (References != null) { GC.ReRegisterForFinalize(References); }

                GC.ReRegisterForFinalize(TABLE_SCHEMA);
                GC.ReRegisterForFinalize(TABLE_NAME);
                GC.ReRegisterForFinalize(NR_TableImportOrder);
            }

            return returnValue;
        }
        /// <summary>
        /// DBNull and null both become an empty string; anything else becomes its ToString.
        /// </summary>
        private string GetDatabaseStringValue(object Value)
        {
            string returnValue = null;

            try
            {
                if (Value == DBNull.Value)
                {
                    returnValue = "";
                }
                else if (Value == null)
                {
                    returnValue = "";
                }
                else
                {
                    returnValue = Value.ToString();
                }
            }
            catch (System.Exception Ex) { throw Ex; }

            return returnValue;
        }
        /// <summary>
        /// Imports each used table in import order on one shared connection. It creates missing
        /// dependent functions, the table via its create script, the primary key, and the selected
        /// foreign keys, indexes and check constraints. It then loads the rows and merges them into
        /// tables that already existed in the target. A final pass deletes rows and drops the
        /// temporary tables, in reverse order when any table asks for deletes.
        /// </summary>
        private bool ImportData()
        {
            bool returnValue = true;
            SqlConnection Connection = null;
            int ColumnStartIndex = -1;
            int ColumnEndIndex = -1;
            CopyBinaryValues BinaryValues = null;
            CopyBooleanValues BooleanValues = null;
            CopyDateTimeValues DateTimeValues = null;
            CopyNumericValues NumericValues = null;
            CopyStringValues StringValues = null;

            try
            {
                Connection = new SqlConnection(this._connectionString);
                Connection.Open();
                // Five value stores are loaded lazily, once each, and shared by all tables.
                this.LoadingDataFilesMaximum = 5;
                this.LoadingDataFilesValue = 0;
                // Deletes run in a later pass that advances this same bar again; 3 tables with 1
                // delete give a maximum of 4.
                this.ImportingTablesMaximum = this.TableUsedToImport.Count + this.TableUsedToImport.FindAll(tutiItem=>tutiItem.IsDeleteRequired).Count;
                this.ImportingTablesValue = 0;
                foreach (CopyTables Current in this.TableUsedToImport)
                {
                    // Import Status
                    this.ImportStatusOf = string.Format("Import Status Of [{0}].[{1}]:", Current.TableSchema, Current.TableName);

                    // Uses the connection opened above, so the functions exist before the table
                    // script that may call them runs.
                    returnValue = this.CreateDependentFunctions(ref Connection, Current.TableSchemaID, Current.TableID);
                    // A table's columns are found by TableID alone and taken as the run from the
                    // first to the last match. This relies on LoadTablesColumnsFile appending each
                    // table's columns together: matches at 10 and 14 give GetRange(10, 5).
                    ColumnStartIndex = this._tablesColumnsList.FindIndex(item => item.TableID == Current.TableID);
                    ColumnEndIndex = this._tablesColumnsList.FindLastIndex(item => item.TableID == Current.TableID);
                    // The create script depends on IsTableExisting, which
                    // GetTableColumnsCollations set for this table.
                    returnValue = this.CreateTemporaryTable(
                        ref Connection,
                        CopyTablesColumns.GetCreateTableScript(
                        this._tablesColumnsList.GetRange(ColumnStartIndex, ColumnEndIndex - ColumnStartIndex + 1),
                        Current.IsTableExisting,
                        this._typeList));

                    // The primary key is created for every table; the three optional parts follow
                    // only when the table includes them and every earlier step returned true.
                    if (returnValue) { returnValue = this.CreatePrimaryKey(ref Connection, Current.TableSchema, Current.TableName); }
                    if (returnValue && Current.IncludeForeignKeys) { returnValue = this.CreateForeingKeys(ref Connection, Current.TableSchema, Current.TableName); }
                    if (returnValue && Current.IncludeIndex) { returnValue = this.CreateIndexes(ref Connection, Current.TableSchema, Current.TableName); }
                    if (returnValue && Current.IncludeCheckConstraints) { returnValue = this.CreateCheckConstraint(ref Connection, Current.TableSchema, Current.TableName); }
                    if (returnValue)
                    {
                        if ((Current.IsInsertRequired || Current.IsUpdateRequired) || Current.IsDeleteRequired)
                        {
                            // The value stores load on the first table that moves data and are
                            // reused for all later tables; passing them by ref lets InsertRawData
                            // share the same instances.
                            if (BinaryValues == null)
                            {
                                BinaryValues = CopyBinaryValues.Load(this._temporaryFilesPath);
                                this.LoadingDataFilesValue++;
                            }
                            if (BooleanValues == null)
                            {
                                BooleanValues = CopyBooleanValues.Load(this._temporaryFilesPath);
                                this.LoadingDataFilesValue++;
                            }
                            if (DateTimeValues == null)
                            {
                                DateTimeValues = CopyDateTimeValues.Load(this._temporaryFilesPath);
                                this.LoadingDataFilesValue++;
                            }
                            if (NumericValues == null)
                            {
                                NumericValues = CopyNumericValues.Load(this._temporaryFilesPath);
                                this.LoadingDataFilesValue++;
                            }
                            if (StringValues == null)
                            {
                                StringValues = CopyStringValues.Load(this._temporaryFilesPath);
                                this.LoadingDataFilesValue++;
                            }
                        }
                        if ((Current.IsInsertRequired || Current.IsUpdateRequired) || Current.IsDeleteRequired)
                        {
                            // Rows go through the insert script built for IsTableExisting, one
                            // command per stored row.
                            returnValue = this.InsertRawData(ref Connection, ref BinaryValues, ref BooleanValues,
                                ref DateTimeValues, ref NumericValues, ref StringValues, Current.TableSchema,
                                Current.TableName, Current.IsTableExisting,
                                this._tablesColumnsList.GetRange(ColumnStartIndex, ColumnEndIndex - ColumnStartIndex + 1));
                        }
                    }
                    if (returnValue)
                    {
                        // Merging through ProcessRawData only happens for tables that already
                        // existed in the target.
                        if (Current.IsTableExisting)
                        {
                            if (Current.IsInsertRequired || Current.IsUpdateRequired)
                            {
                                returnValue = this.ProcessRawData(ref Connection, Current.TableSchema, Current.TableName,
                                    Current.IsInsertRequired, Current.IsUpdateRequired, Current.IsDeleteRequired,
                                    this._tablesColumnsList.GetRange(ColumnStartIndex, ColumnEndIndex - ColumnStartIndex + 1));
                            }
                        }
                    }
                    // Counts the table as done. The per-table bars that follow go back to 0 of 1
                    // so the next table starts clean.
                    this.ImportingTablesValue++;

                    // Reset Progress Bar
                    this.CreatingTemporaryTableValue = 0;
                    this.CreatingTemporaryTableMaximum = 1;

                    this.CreatingPrimaryKeyValue = 0;
                    this.CreatingPrimaryKeyMaximum = 1;

                    this.CreatingForeingKeysValue = 0;
                    this.CreatingForeingKeysMaximum = 1;

                    this.CreatingIndexesValue = 0;
                    this.CreatingIndexesMaximum = 1;

                    this.CreatingCheckConstraintsValue = 0;
                    this.CreatingCheckConstraintsMaximum = 1;

                    this.ImportingRawDataValue = 0;
                    this.ImportingRawDataMaximum = 1;

                    this.ProcessingRawDataValue = 0;
                    this.ProcessingRawDataMaximum = 1;
                }

                // Dropping Temp Tables
                this.DroppingTemporaryTableValue = 0;
                // One step per used table, in both branches below.
                this.DroppingTemporaryTableMaximum = this.TableUsedToImport.Count;
                // Reversing _tablesList also reverses what TableUsedToImport returns, so deletes
                // run from the last imported table back to the first. The list is reversed again
                // afterwards to restore import order.
                if (this.TableUsedToImport.Exists(tutiItem => tutiItem.IsDeleteRequired == true))
                {
                    this._tablesList.Reverse();
                    foreach (CopyTables Current in this.TableUsedToImport)
                    {
                        // The column run is located again by TableID, with the same contiguity
                        // rule as the first pass.
                        ColumnStartIndex = this._tablesColumnsList.FindIndex(item => item.TableID == Current.TableID);
                        ColumnEndIndex = this._tablesColumnsList.FindLastIndex(item => item.TableID == Current.TableID);
                        // Deletes apply only to tables that existed in the target before the
                        // import.
                        if (Current.IsDeleteRequired && Current.IsTableExisting)
                        {
                            returnValue = this.ProcessRawDataDelete(ref Connection, Current.TableSchema, Current.TableName,
                                this._tablesColumnsList.GetRange(ColumnStartIndex, ColumnEndIndex - ColumnStartIndex + 1));
                            this.ImportingTablesValue++;
                        }
                        // The temporary table is dropped only for existing tables that moved data,
                        // and only while returnValue is still true.
                        if ((Current.IsInsertRequired || Current.IsUpdateRequired || Current.IsDeleteRequired) && Current.IsTableExisting)
                        {
                            if (returnValue)
                            {
                                this.DropTemporaryTable(ref Connection, Current.DropTableScript);
                            }
                        }
                        this.DroppingTemporaryTableValue++;
                    }
                    this._tablesList.Reverse();
                }
                else
                {
                    // Without any deletes, the drops run in import order.
                    foreach (CopyTables Current in this.TableUsedToImport)
                    {
                        if ((Current.IsInsertRequired || Current.IsUpdateRequired || Current.IsDeleteRequired) && Current.IsTableExisting)
                        {
                            if (returnValue)
                            {
                                this.DropTemporaryTable(ref Connection, Current.DropTableScript);
                            }
                        }
                        this.DroppingTemporaryTableValue++;
                    }
                }
            }
            catch (System.Exception Ex)
            {
                returnValue = false;
                throw Ex;
            }
            finally
            {
                // The value stores are released here on both success and failure.
                if (StringValues != null) { StringValues.Dispose(); }
                if (BinaryValues != null) { BinaryValues.Dispose(); }
                if (NumericValues != null) { NumericValues.Dispose(); }
                if (DateTimeValues != null) { DateTimeValues.Dispose(); }
                if (BooleanValues != null) { BooleanValues.Dispose(); }
                if (Connection != null)
                {
                    if (Connection.State != ConnectionState.Closed && Connection.State != ConnectionState.Broken)
                    {
                        Connection.Close();
                    }
                    Connection.Dispose();
                }
                GC.ReRegisterForFinalize(ColumnEndIndex);
                GC.ReRegisterForFinalize(ColumnStartIndex);
            }

            return returnValue;
        }
        /// <summary>
        /// Loads the stored rows of one table and runs one parameterized insert per row, built by
        /// GetInsertTableScript for the table's columns. Computed columns get no parameter. The bar
        /// counts rows.
        /// </summary>
        private bool InsertRawData(
            ref SqlConnection Connection,
            ref CopyBinaryValues BinaryValues,
            ref CopyBooleanValues BooleanValues,
            ref CopyDateTimeValues DateTimeValues,
            ref CopyNumericValues NumericValues,
            ref CopyStringValues StringValues,
            string TableSchema,
            string TableName,
            bool IsTableExisting,
            List<CopyTablesColumns> ColumnsList)
        {
            bool returnValue = false;
            SqlCommand Command = null;
            CopyTableValues TableValues = null;

            try
            {
                TableValues = CopyTableValues.Load(
                    this._temporaryFilesPath,
                    TableSchema,
                    TableName);

                // Hands the five shared value stores to CopyTableValues before any value is read
                // through GetValue.
                CopyTableValues.SetValueListReferences(ref BinaryValues, ref BooleanValues, ref DateTimeValues, ref NumericValues, ref StringValues);
                this.ImportingRawDataMaximum = TableValues.Lines.Count;
                this.ImportingRawDataValue = 0;
                for (int i = 0; i < TableValues.Lines.Count; i++)
                {
                    // A new command per row keeps each row's parameter set separate; the statement
                    // text is rebuilt from ColumnsList for every row.
                    Command = new SqlCommand(CopyTablesColumns.GetInsertTableScript(ColumnsList, IsTableExisting), Connection);
                    Command.CommandTimeout = 0;

                    foreach (CopyTablesColumns Current in ColumnsList)
                    {
                        if (!Current.IsComputed)
                        {
                            // Parameter names use the format @MM_{0} with spaces in the column
                            // name replaced by underscores, so column Order Date fills {0} as
                            // Order_Date. Values are looked up by row index and the column's
                            // OrdinalPosition.
                            this.GetDistinctValue(
                                ref Command,
                                string.Format("@MM_{0} ", Current.ColumnName.Replace(" ", "_")),
                                (object[])TableValues.GetValue(i, Current.OrdinalPosition),
                                Current.DataTypeID);
                        }
                    }

                    Command.ExecuteNonQuery();
                    this.ImportingRawDataValue++;
                }

                this.ImportingRawDataValue = this.ImportingRawDataMaximum;
                returnValue = true;
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (Command != null) { Command.Dispose(); }
                if (TableValues != null) { GC.ReRegisterForFinalize(TableValues); }
            }

            return returnValue;
        }
        /// <summary>
        /// Loads the eleven metadata files not needed by the selection pages, one bar step each,
        /// stopping at the first loader that returns false. Indexes, foreign keys and check
        /// constraints are filtered by the page choices. The column, index column, foreign key
        /// column and primary key lists cover every loaded table, and dependent functions only the
        /// used ones. LoadIndexesFile is the one loader that rethrows, and this catch records its
        /// message.
        /// </summary>
        private bool LoadMissingFiles()
        {
            bool returnValue = false;

            try
            {
                this.LoadingMissingFilesMaximum = 11;
                this.LoadingMissingFilesValue = 0;
                // Types load first; the later type passes and GetDistinctValue depend on
                // _typeList.
                returnValue = this.LoadTypeFile();
                this.LoadingMissingFilesValue++;

                if (returnValue)
                {
                    returnValue = this.LoadAssemblyFile();
                    this.LoadingMissingFilesValue++;
                }

                if (returnValue)
                {
                    returnValue = this.LoadDataTypeAssemblyFile();
                    this.LoadingMissingFilesValue++;
                }

                if (returnValue)
                {
                    returnValue = this.LoadIndexesFile();
                    this.LoadingMissingFilesValue++;
                }

                if (returnValue)
                {
                    returnValue = this.LoadForeignKeysFile();
                    this.LoadingMissingFilesValue++;
                }

                if (returnValue)
                {
                    returnValue = this.LoadTablesColumnsFile();
                    this.LoadingMissingFilesValue++;
                }

                if (returnValue)
                {
                    returnValue = this.LoadIndexesColumnsFile();
                    this.LoadingMissingFilesValue++;
                }

                if (returnValue)
                {
                    returnValue = this.LoadForeignKeysColumnsFile();
                    this.LoadingMissingFilesValue++;
                }

                if (returnValue)
                {
                    returnValue = this.LoadPrimaryKeFile();
                    this.LoadingMissingFilesValue++;
                }

                if (returnValue)
                {
                    // Only used tables contribute dependencies, so functions of unused tables are
                    // never checked or created.
                    returnValue = this.LoadDependentFunctions();
                    this.LoadingMissingFilesValue++;
                }

                if (returnValue)
                {
                    // Last loader. After it returns true the check constraint list is non-null,
                    // which DesimplifyingTableID requires.
                    returnValue = this.LoadCheckConstraints();
                    this.LoadingMissingFilesValue++;
                }

                if (returnValue)
                {
                    this.LoadingMissingFilesValue = this.LoadingMissingFilesMaximum;
                }
            }
            catch (System.Exception Ex)
            {
                returnValue = false;
                this.ErrorMessages += Ex.Message;
            }

            return returnValue;
        }
        /// <summary>
        /// Replaces _assemblyList with the assemblies stored in the temporary folder; any exception
        /// becomes false.
        /// </summary>
        private bool LoadAssemblyFile()
        {
            bool returnValue = false;

            try
            {
                this._assemblyList = CopyAssemblies.Load(this._temporaryFilesPath);
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Loads constraints for every table that includes them, then removes unselected entries,
        /// then removes entries of tables that do not include constraints. Afterwards the list is
        /// never null.
        /// </summary>
        private bool LoadCheckConstraints()
        {
            bool returnValue = false;

            try
            {
                foreach (CopyTables Current in
                    this._tablesList.FindAll(item => item.IncludeCheckConstraints))
                {
                    this.GetReferenciedCheckConstraints(Current.TableSchemaID, Current.TableID);
                }
                if (this._checkConstraintsList != null)
                {
                    // Keeps only entries the pages left selected.
                    this._checkConstraintsList.RemoveAll(item => !item.IsSelected);
                }
                else
                {
                    this._checkConstraintsList = new List<CopyCheckConstraints>();
                }
                if (this._checkConstraintsList != null)
                {
                    // Entries loaded while browsing a table that was later unticked are removed by
                    // this second filter.
                    foreach (CopyTables Current in
                        this._tablesList.FindAll(item => !item.IncludeCheckConstraints))
                    {
                        this._checkConstraintsList.RemoveAll(ccItem =>
                            ccItem.TableSchema == Current.TableSchema && ccItem.TableName == Current.TableName);
                    }
                }
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        private bool LoadDataTypeAssemblyFile()
        {
            bool returnValue = false;

            try
            {
                this._dataTypeAssemblyList = CopyDataTypeAssembly.Load(this._temporaryFilesPath);
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Starts both lists fresh and fills them from the files of each used table.
        /// </summary>
        private bool LoadDependentFunctions()
        {
            bool returnValue = false;

            try
            {
                this._tableFunctionDependenciesList = new List<CopyTableFunctionDependencies>();
                this._functionCodeList = new List<CopyFunctionCode>();
                foreach (CopyTables Current in this.TableUsedToImport)
                {
                    this._tableFunctionDependenciesList.AddRange(
                        CopyTableFunctionDependencies.Load(this._temporaryFilesPath, Current.TableSchema, Current.TableName));
                    this._functionCodeList.AddRange(
                        CopyFunctionCode.Load(this._temporaryFilesPath, Current.TableSchema, Current.TableName));
                }
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Same three steps as LoadCheckConstraints applied to foreign keys: load for including
        /// tables, drop unselected, drop keys of tables that do not include foreign keys.
        /// </summary>
        private bool LoadForeignKeysFile()
        {
            bool returnValue = false;

            try
            {
                foreach (CopyTables Current in
                    this._tablesList.FindAll(item => item.IncludeForeignKeys))
                {
                    this.GetReferenciedForeignKeys(Current.TableSchemaID, Current.TableID);
                }
                if (this._foreignKeysList != null)
                {
                    this._foreignKeysList.RemoveAll(item => !item.IsSelected);
                }
                else
                {
                    this._foreignKeysList = new List<CopyForeignKeys>();
                }
                if (this._foreignKeysList != null)
                {
                    foreach (CopyTables Current in
                        this._tablesList.FindAll(item => !item.IncludeForeignKeys))
                    {
                        this._foreignKeysList.RemoveAll(fkItem =>
                            fkItem.TableSchema == Current.TableSchema && fkItem.TableName == Current.TableName);
                    }
                }
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Loaded for every table in _tablesList, not only the used ones, and appended table by
        /// table.
        /// </summary>
        private bool LoadForeignKeysColumnsFile()
        {
            bool returnValue = false;

            try
            {
                this._foreignKeysColumnsList = new List<CopyForeignKeysColumns>();
                foreach (CopyTables Current in this._tablesList)
                {
                    this._foreignKeysColumnsList.AddRange(
                        CopyForeignKeysColumns.Load(this._temporaryFilesPath, Current.TableSchema, Current.TableName));
                }
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Same three steps for indexes. Unlike the other loaders, an exception here is rethrown to
        /// LoadMissingFiles, which writes it to the status page.
        /// </summary>
        private bool LoadIndexesFile()
        {
            bool returnValue = false;

            try
            {
                foreach (CopyTables Current in
                    this._tablesList.FindAll(item => item.IncludeIndex))
                {
                    this.GetReferenciedIndex(Current.TableSchemaID, Current.TableID);
                }
                if (this._indexesList != null)
                {
                    this._indexesList.RemoveAll(item => !item.IsSelected);
                }
                else
                {
                    this._indexesList = new List<CopyIndexes>();
                }
                if (this._indexesList != null)
                {
                    foreach (CopyTables Current in
                        this._tablesList.FindAll(item => !item.IncludeIndex))
                    {
                        this._indexesList.RemoveAll(iItem =>
                            iItem.TableSchema == Current.TableSchema && iItem.TableName == Current.TableName);
                    }
                }
                returnValue = true;
            }
            catch (System.Exception Ex)
            {
                throw Ex;
            }

            return returnValue;
        }
        /// <summary>
        /// Index column rows for every loaded table, appended in table order.
        /// </summary>
        private bool LoadIndexesColumnsFile()
        {
            bool returnValue = false;

            try
            {
                this._indexesColumnsList = new List<CopyIndexesColumns>();
                foreach (CopyTables Current in this._tablesList)
                {
                    this._indexesColumnsList.AddRange(
                        CopyIndexesColumns.Load(this._temporaryFilesPath, Current.TableSchema, Current.TableName));
                }
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Primary key rows for every loaded table, appended in table order.
        /// </summary>
        private bool LoadPrimaryKeFile()
        {
            bool returnValue = false;

            try
            {
                this._primaryKeyList = new List<CopyPrimaryKey>();
                foreach (CopyTables Current in this._tablesList)
                {
                    this._primaryKeyList.AddRange(
                        CopyPrimaryKey.Load(this._temporaryFilesPath, Current.TableSchema, Current.TableName));
                }
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Reads the schema file from the temporary folder; the bar has only empty and full states,
        /// and any exception becomes false.
        /// </summary>
        private bool LoadSchemasFile()
        {
            bool returnValue = false;

            try
            {
                this._loadingStatusPage.SchemasLoadingProgressMaximum = 1;
                this._loadingStatusPage.SchemasLoadingProgressValue = 0;
                this.DoEvents();
                this._schemaList = Schema.Load(this._temporaryFilesPath);
                this._loadingStatusPage.SchemasLoadingProgressValue = this._loadingStatusPage.SchemasLoadingProgressMaximum;
                this.DoEvents();
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Loads the table list, then gives each table its schema name from _schemaList, or dbo
        /// when the schema ID is unknown. Each table then rechecks its dependent files in the
        /// temporary folder. The bar has one step for the load plus one per table, so 5 tables give
        /// 6 steps.
        /// </summary>
        private bool LoadTableFile()
        {
            bool returnValue = false;
            int Index = -1;

            try
            {
                this._loadingStatusPage.TableLoadingProgressMaximum = 1;
                this._loadingStatusPage.TableLoadingProgressValue = 0;
                this.DoEvents();
                this._tablesList = CopyTables.Load(this._temporaryFilesPath);
                this._loadingStatusPage.TableLoadingProgressMaximum = this._tablesList.Count + 1;
                this._loadingStatusPage.TableLoadingProgressValue = 1;
                this.DoEvents();
                foreach (CopyTables Current in this._tablesList)
                {
                    Index = this._schemaList.FindIndex(item => item.SchemaID == Current.TableSchemaID);
                    if (Index > -1)
                    {
                        Current.TableSchema = this._schemaList[Index].SchemaName;
                    }
                    else
                    {
                        // Tables whose schema ID matches no loaded schema are placed under dbo.
                        Current.TableSchema = "dbo";
                    }
                    // Runs per table after the schema name is set, since later per-table file
                    // loads use that name.
                    Current.ReCheckDependentFiles(this._temporaryFilesPath);
                    this._loadingStatusPage.TableLoadingProgressValue++;
                    this.DoEvents();
                }
                this._loadingStatusPage.TableLoadingProgressValue = this._loadingStatusPage.TableLoadingProgressMaximum;
                this.DoEvents();
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Columns of every loaded table, appended in table order; ImportData relies on this
        /// grouping.
        /// </summary>
        private bool LoadTablesColumnsFile()
        {
            bool returnValue = false;

            try
            {
                this._tablesColumnsList = new List<CopyTablesColumns>();
                foreach (CopyTables Current in this._tablesList)
                {
                    this._tablesColumnsList.AddRange(
                        CopyTablesColumns.Load(this._temporaryFilesPath, Current.TableSchema, Current.TableName));
                }
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Replaces _typeList with the types stored in the temporary folder; any exception becomes
        /// false.
        /// </summary>
        private bool LoadTypeFile()
        {
            bool returnValue = false;

            try
            {
                this._typeList = DataType.Load(this._temporaryFilesPath);
                returnValue = true;
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }
        /// <summary>
        /// Mirrors the decrypter's byte counts on the bar. Exceptions are ignored, so a display
        /// failure never interrupts decryption.
        /// </summary>
        private void OnDecryptionStatus(long CurrentBytesRed, long TotalBytes)
        {
            try
            {
                this._loadingStatusPage.DecriptionProgressMaximum = TotalBytes;
                this._loadingStatusPage.DecriptionProgressValue = CurrentBytesRed;
                this.DoEvents();
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Merges the temporary table rows of an existing table: matching rows are updated first,
        /// then rows missing from the target are inserted. Updating first means the update only
        /// touches rows that were already there. The delete flag is accepted but not used here;
        /// deletes happen in ImportData's reverse pass.
        /// </summary>
        private bool ProcessRawData(
            ref SqlConnection Connection,
            string TableSchema,
            string TableName,
            bool IsInsertRequired,
            bool IsUpdateRequired,
            bool IsDeleteRequired,
            List<CopyTablesColumns> ColumnsList)
        {
            bool returnValue = true;
            SqlCommand Command = null;

            try
            {
                // Two steps, update and insert, each counted whether or not it ran.
                this.ProcessingRawDataMaximum = 2;
                this.ProcessingRawDataValue = 0;

                // Updating Data
                if (IsUpdateRequired & returnValue)
                {
                    returnValue = this.ProcessRawDataUpdate(ref Connection, TableSchema, TableName, ColumnsList);
                }
                this.ProcessingRawDataValue++;

                // Inserting Data
                if (IsInsertRequired & returnValue)
                {
                    returnValue = this.ProcessRawDataInsert(ref Connection, TableSchema, TableName, ColumnsList);
                }
                this.ProcessingRawDataValue++;

                this.ProcessingRawDataValue = this.ProcessingRawDataMaximum;
                returnValue = true;
            }
            catch (System.Exception Ex)
            {
                returnValue = false;
                throw Ex;
            }
            finally
            {
                if (Command != null) { Command.Dispose(); }
            }

            return returnValue;
        }
        /// <summary>
        /// Deletes target rows that have no counterpart in the temporary table [#MM_ followed by
        /// schema and table], so dbo and Orders give [#MM_dboOrders]. Rows are matched on key
        /// columns when the table has any, otherwise on every non-computed column with NULL
        /// matching NULL. Each comparison applies the column's collation text to both sides.
        /// </summary>
        private bool ProcessRawDataDelete(ref SqlConnection Connection, string TableSchema, string TableName,
                List<CopyTablesColumns> ColumnsList)
        {
            bool returnValue = false;
            StringBuilder WhereClause = null;
            StringBuilder Script = null;
            SqlCommand Command = null;

            try
            {
                if (ColumnsList != null)
                {
                    if (ColumnsList.Count > 0)
                    {
                        WhereClause = new StringBuilder();
                        Script = new StringBuilder();
                        // Create Where Clause
                        if (ColumnsList.Exists(item => item.IsKey))
                        {
                            // With key columns Id and Line the clause becomes [tempTB].[Id] c =
                            // [MainTB].[Id] c AND [tempTB].[Line] c = [MainTB].[Line] c, where c
                            // is each column's ColumnCollationScript.
                            foreach (CopyTablesColumns Current in
                                ColumnsList.FindAll(item => item.IsKey))
                            {
                                if (WhereClause.ToString().Trim().Length > 0)
                                {
                                    WhereClause.Append(" \r\n\t\t\tAND ");
                                }
                                else { WhereClause.Append("\t\t\t"); }
                                WhereClause.AppendFormat("[tempTB].[{0}] {1} = [MainTB].[{0}] {1}", EscapeSqlIdentifier(Current.ColumnName), Current.ColumnCollationScript);
                            }
                        }
                        else
                        {
                            // Without a key, plain equality would treat two NULLs as different, so
                            // each comparison also accepts NULL on both sides.
                            foreach (CopyTablesColumns Current in ColumnsList.FindAll(item => !item.IsComputed))
                            {
                                if (WhereClause.Length > 0) { WhereClause.Append(" \r\n\t\t\tAND "); }
                                WhereClause.AppendFormat("([tempTB].[{0}] {1} = [MainTB].[{0}] {1} OR ([tempTB].[{0}] IS NULL AND [MainTB].[{0}] IS NULL))", EscapeSqlIdentifier(Current.ColumnName), Current.ColumnCollationScript);
                            }
                        }

                        // Deleting Data
                        Script.AppendFormat(
                            "DELETE [MainTB] \r\n" +
                            "FROM [{0}].[{1}] [MainTB] \r\n" +
                            "WHERE \r\n" +
                            "	NOT EXISTS(\r\n" +
                            "		SELECT TOP 1 1\r\n" +
                            "		FROM\r\n" +
                            "			[#MM_{0}{1}] [tempTB]\r\n" +
                            "		WHERE\r\n" +
                            "{2}\r\n" +
                            "	);\r\n",
                            EscapeSqlIdentifier(TableSchema),
                            EscapeSqlIdentifier(TableName),
                            WhereClause.ToString());
                        // A list of zero columns skips the whole statement, since this line is
                        // only reached inside the count check.
                        Command = new SqlCommand(Script.ToString(), Connection);
                        Command.CommandTimeout = 0;
                        Command.ExecuteNonQuery();
                    }
                }
                returnValue = true;
            }
            catch (System.Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                if (WhereClause != null) { GC.ReRegisterForFinalize(WhereClause); }
                if (Script != null) { GC.ReRegisterForFinalize(Script); }
                if (Command != null) { Command.Dispose(); }
            }

            return returnValue;
        }
        /// <summary>
        /// Builds one EXISTS test per foreign key, each requiring a row in the referenced table
        /// whose columns equal the temporary row's. Column rows are grouped into consecutive runs
        /// with the same referenced schema, table and ForeignKeyID, so a key's columns must be
        /// adjacent. A change of run writes out the previous group. UseAND prefixes every test with
        /// AND; UseWHERE starts a WHERE before the first test when nothing precedes it.
        /// </summary>
        private string ProcessRawDataForeingData(string TableSchema, string TableName, bool UseAND = true, bool UseWHERE = false)
        {
            StringBuilder Columns = null;
            StringBuilder Script = null;
            string OldSchema = "";
            string OldTable = "";
            long OldForeignKeyID = -1;

            try
            {
                Columns = new StringBuilder();
                Script = new StringBuilder();
                foreach (CopyForeignKeysColumns cfkc in
                    this._foreignKeysColumnsList.FindAll(item => item.TableSchema == TableSchema &&
                                                        item.TableName == TableName))
                {
                    // The first row, seen while the Old values still hold their start values,
                    // joins the current group just like a continuing row.
                    if ((OldSchema == "" && OldTable == "" && OldForeignKeyID == -1) ||
                        (OldSchema == cfkc.ReferentiedTableSchema && OldTable == cfkc.ReferentiedTableName && OldForeignKeyID == cfkc.ForeignKeyID))
                    {
                        if (Columns.ToString().Trim().Length > 0)
                        {
                            Columns.Append(" \t\t\t\tAND ");
                        }
                        else { Columns.Append("\t\t\t\t"); }
                        // For key 7 from CustID to dbo.Customers.ID this adds [ForeingTB].[ID] c =
                        // [tempTB].[CustID] c, with c the collation text of the owning column
                        // CustID. That column must exist in _tablesColumnsList.
                        Columns.AppendFormat("[ForeingTB].[{0}] {2} = [tempTB].[{1}] {2}\r\n",
                            EscapeSqlIdentifier(cfkc.ReferentiedColumnName),
                            EscapeSqlIdentifier(cfkc.ColumnName),
                            this._tablesColumnsList.Find(tclItem => tclItem.TableSchema == cfkc.TableSchema &&
                                                                    tclItem.TableName == cfkc.TableName &&
                                                                    tclItem.ColumnName == cfkc.ColumnName).ColumnCollationScript);
                    }
                    else
                    {
                        // With UseAND false and UseWHERE true, the first test gets WHERE and later
                        // ones AND. With the defaults every test gets AND, because the insert
                        // appends them after its own NOT EXISTS.
                        if (UseAND || Script.Length > 0) { Script.Append(" \r\n\t\tAND "); }
                        if (UseWHERE && Script.Length == 0) { Script.Append(" \r\n\tWHERE \r\n\t\t"); }
                        Script.AppendFormat(
                            "EXISTS(\r\n" +
                            "			SELECT TOP 1 1\r\n" +
                            "			FROM\r\n" +
                            "				[{0}].[{1}] [ForeingTB]\r\n" +
                            "			WHERE\r\n" +
                            "{2}\r\n" +
                            "		)",
                            EscapeSqlIdentifier(OldSchema),
                            EscapeSqlIdentifier(OldTable),
                            Columns.ToString());
                        // The new group starts with the current row's comparison, since that row
                        // begins the next key.
                        Columns.Clear();
                        Columns.Append("\t\t\t\t");
                        Columns.AppendFormat("[ForeingTB].[{0}] {2} = [tempTB].[{1}] {2}\r\n",
                            EscapeSqlIdentifier(cfkc.ReferentiedColumnName),
                            EscapeSqlIdentifier(cfkc.ColumnName),
                            this._tablesColumnsList.Find(tclItem => tclItem.TableSchema == cfkc.TableSchema &&
                                                                    tclItem.TableName == cfkc.TableName &&
                                                                    tclItem.ColumnName == cfkc.ColumnName).ColumnCollationScript);
                    }
                    OldSchema = cfkc.ReferentiedTableSchema;
                    OldTable = cfkc.ReferentiedTableName;
                    OldForeignKeyID = cfkc.ForeignKeyID;
                }

                // Writes out the last group, which the loop never flushes itself; nothing is added
                // when no rows were seen.
                if (OldSchema != "" && OldTable != "" && OldForeignKeyID > -1)
                {
                    if (UseAND || Script.Length > 0) { Script.Append(" \r\n\t\tAND "); }
                    if (UseWHERE && Script.Length == 0) { Script.Append(" \r\n\tWHERE \r\n\t\t"); }
                    Script.AppendFormat(
                        "EXISTS(\r\n" +
                        "			SELECT TOP 1 1\r\n" +
                        "			FROM\r\n" +
                        "				[{0}].[{1}] [ForeingTB]\r\n" +
                        "			WHERE\r\n" +
                        "{2}\r\n" +
                        "		)",
                        EscapeSqlIdentifier(OldSchema),
                        EscapeSqlIdentifier(OldTable),
                        Columns.ToString());
                }
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (Columns != null) { GC.ReRegisterForFinalize(Columns); }
                if (OldSchema != null) { GC.ReRegisterForFinalize(OldSchema); }
                if (OldTable != null) { GC.ReRegisterForFinalize(OldTable); }
                GC.ReRegisterForFinalize(OldForeignKeyID);
            }

            // Empty when the table owns no foreign key column rows, so callers can splice the
            // result in unconditionally.
            return Script.ToString();
        }
        /// <summary>
        /// Inserts temporary table rows that are not already in the target. A row counts as present
        /// when a target row matches on the key columns, or on every non-computed column when there
        /// is no key. Foreign key EXISTS tests and unique-index NOT EXISTS tests are appended, so
        /// rows lacking a parent or clashing with a unique index are skipped.
        /// </summary>
        private bool ProcessRawDataInsert(ref SqlConnection Connection, string TableSchema, string TableName,
            List<CopyTablesColumns> ColumnsList)
        {
            bool returnValue = false;
            bool IsKeyExisting = false;
            bool IsIdentityColumnExisting = false;
            StringBuilder ColumnList = null;
            StringBuilder ColumnListParams = null;
            StringBuilder WhereClause = null;
            StringBuilder Script = null;
            SqlCommand Command = null;

            try
            {
                if (ColumnsList != null)
                {
                    if (ColumnsList.Count > 0)
                    {
                        ColumnList = new StringBuilder();
                        ColumnListParams = new StringBuilder();
                        WhereClause = new StringBuilder();
                        Script = new StringBuilder();
                        // Both flags look at the whole column list, computed columns included.
                        IsKeyExisting = ColumnsList.Exists(item => item.IsKey);
                        IsIdentityColumnExisting = ColumnsList.Exists(item => item.IsIdentity);
                        foreach (CopyTablesColumns Current in ColumnsList)
                        {
                            // Computed columns are left out of the column list, the SELECT list
                            // and the match clause.
                            if (!Current.IsComputed)
                            {
                                if (ColumnList.ToString().Trim().Length > 0)
                                {
                                    ColumnList.Append(", ");
                                }
                                ColumnList.AppendFormat("[{0}]", EscapeSqlIdentifier(Current.ColumnName));

                                if (ColumnListParams.ToString().Trim().Length > 0)
                                {
                                    ColumnListParams.Append(", \r\n\t");
                                }
                                else { ColumnListParams.Append("\t"); }
                                ColumnListParams.AppendFormat("[tempTB].[{0}]", EscapeSqlIdentifier(Current.ColumnName));

                                // With a key, only key columns enter the match clause, compared
                                // with plain equality.
                                if (IsKeyExisting)
                                {
                                    if (Current.IsKey)
                                    {
                                        if (WhereClause.ToString().Trim().Length > 0)
                                        {
                                            WhereClause.Append(" \r\n\t\t\tAND ");
                                        }
                                        else { ColumnListParams.Append("\t\t\t"); }
                                        WhereClause.AppendFormat("[MainTB].[{0}] {1} = [tempTB].[{0}] {1} ", EscapeSqlIdentifier(Current.ColumnName), Current.ColumnCollationScript);
                                    }
                                }
                                else
                                {
                                    // Without a key, every non-computed column enters the match
                                    // clause with NULL matching NULL.
                                    if (WhereClause.ToString().Trim().Length > 0)
                                    {
                                        WhereClause.Append(" \r\n\t\t\tAND ");
                                    }
                                    else { ColumnListParams.Append("\t\t\t"); }
                                    WhereClause.AppendFormat("([MainTB].[{0}] {1} = [tempTB].[{0}] {1} OR ([MainTB].[{0}] IS NULL AND [tempTB].[{0}] IS NULL)) ", EscapeSqlIdentifier(Current.ColumnName), Current.ColumnCollationScript);
                                }
                            }
                        }

                        // With an identity column the statement is wrapped in IDENTITY_INSERT ON
                        // and OFF so stored identity values are kept. In the INSERT template, {0}
                        // and {1} are the escaped names (also forming [#MM_{0}{1}]), {2} target
                        // columns, {3} temporary columns, {4} match clause, {5} foreign key tests
                        // and {6} unique tests.
                        if (IsIdentityColumnExisting)
                        {
                            Script.AppendFormat(" SET IDENTITY_INSERT [{0}].[{1}] {2};\r\n\r\n", EscapeSqlIdentifier(TableSchema), EscapeSqlIdentifier(TableName), "ON");
                        }

                        // Inserting Data
                        Script.AppendFormat(
                            "INSERT INTO [{0}].[{1}] ({2})\r\n" +
                            "SELECT\r\n" +
                            "{3}\r\n" +
                            "FROM\r\n" +
                            "	[#MM_{0}{1}] [tempTB]\r\n" +
                            "WHERE\r\n" +
                            "	NOT EXISTS(\r\n" +
                            "		SELECT TOP 1 1\r\n" +
                            "		FROM\r\n" +
                            "			[{0}].[{1}] [MainTB] \r\n" +
                            "		WHERE\r\n" +
                            "{4}\r\n" +
                            "	){5}{6};\r\n",
                            EscapeSqlIdentifier(TableSchema),
                            EscapeSqlIdentifier(TableName),
                            ColumnList.ToString(),
                            ColumnListParams.ToString(),
                            WhereClause.ToString(),
                            this.ProcessRawDataForeingData(TableSchema, TableName),
                            this.ProcessRawDataInsertUniqueData(TableSchema, TableName));
                        if (IsIdentityColumnExisting)
                        {
                            Script.Append("\r\n");
                            Script.AppendFormat(" SET IDENTITY_INSERT [{0}].[{1}] {2};\r\n\r\n", EscapeSqlIdentifier(TableSchema), EscapeSqlIdentifier(TableName), "OFF");
                        }
                        // ON, INSERT and OFF run as a single batch on the shared connection.
                        Command = new SqlCommand(Script.ToString(), Connection);
                        Command.CommandTimeout = 0;
                        Command.ExecuteNonQuery();
                    }
                }
                returnValue = true;
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (ColumnList != null) { GC.ReRegisterForFinalize(ColumnList); }
                if (ColumnListParams != null) { GC.ReRegisterForFinalize(ColumnListParams); }
                if (WhereClause != null) { GC.ReRegisterForFinalize(WhereClause); }
                if (Script != null) { GC.ReRegisterForFinalize(Script); }
                GC.ReRegisterForFinalize(IsKeyExisting);
                GC.ReRegisterForFinalize(IsIdentityColumnExisting);
                if (Command != null) { Command.Dispose(); }
            }

            return returnValue;
        }
        /// <summary>
        /// For each unique index, adds AND NOT EXISTS for a target row equal to the temporary row
        /// on all of the index's non-computed columns, so an insert that would repeat a unique
        /// value is skipped. A unique index on Email yields [UniqueTB].[Email] c = [tempTB].[Email]
        /// c inside its test. Indexes with no usable columns add nothing.
        /// </summary>
        private string ProcessRawDataInsertUniqueData(string TableSchema, string TableName)
        {
            StringBuilder Columns = null;
            StringBuilder Script = null;

            try
            {
                Columns = new StringBuilder();
                Script = new StringBuilder();
                foreach (CopyIndexes ci in
                    this._indexesList.FindAll(item => item.TableSchema == TableSchema &&
                                                      item.TableName == TableName &&
                                                      item.IsUnique == true))
                {
                    // Index columns are kept only when the table has a non-computed column of the
                    // same name.
                    foreach (CopyIndexesColumns cic in
                        this._indexesColumnsList.FindAll(item => item.TableSchema == ci.TableSchema &&
                                                                item.TableName == ci.TableName &&
                                                                item.IndexID == ci.IndexID &&
                                                                this._tablesColumnsList.Exists(ctcItem => ctcItem.TableSchema == item.TableSchema &&
                                                                ctcItem.TableName == item.TableName &&
                                                                ctcItem.ColumnName == item.ColumnName &&
                                                                !ctcItem.IsComputed)))
                    {
                        if (Columns.ToString().Trim().Length > 0)
                        {
                            Columns.Append(" \t\t\t\tAND ");
                        }
                        else { Columns.Append("\t\t\t\t"); }
                        Columns.AppendFormat("[UniqueTB].[{0}] {1} = [tempTB].[{0}] {1} \r\n",
                            EscapeSqlIdentifier(cic.ColumnName),
                            _tablesColumnsList.Find(tclItem => tclItem.TableSchema == cic.TableSchema &&
                                                               tclItem.TableName == cic.TableName &&
                                                               tclItem.ColumnName == cic.ColumnName).ColumnCollationScript);
                    }
                    // An index whose columns were all filtered out produces no test.
                    if (Columns.ToString().Trim().Length > 0)
                    {
                        Script.AppendFormat(
                            "\r\n" +
                            "		AND NOT EXISTS(\r\n" +
                            "			SELECT TOP 1 1\r\n" +
                            "			FROM\r\n" +
                            "				[{0}].[{1}] [UniqueTB]\r\n" +
                            "			WHERE\r\n" +
                            "{2}\r\n" +
                            "		)",
                            EscapeSqlIdentifier(TableSchema),
                            EscapeSqlIdentifier(TableName),
                            Columns.ToString());
                    }
                    // Cleared per index so each test holds only its own columns.
                    Columns.Clear();
                }
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (Columns != null) { GC.ReRegisterForFinalize(Columns); }
            }

            return Script.ToString();
        }
        /// <summary>
        /// Updates target rows that share key values with a temporary row, setting every non-key,
        /// non-computed column from the temporary table. The ON clause joins on the keys, and
        /// foreign key and unique tests follow as a WHERE filter. With no key columns nothing runs.
        /// </summary>
        private bool ProcessRawDataUpdate(ref SqlConnection Connection, string TableSchema, string TableName,
            List<CopyTablesColumns> ColumnsList)
        {
            bool returnValue = false;
            StringBuilder ColumnList = null;
            StringBuilder WhereClause = null;
            StringBuilder Script = null;
            SqlCommand Command = null;
            string ForeingClause = null;
            string UniqueClause = null;

            try
            {
                if (ColumnsList != null)
                {
                    // Runs only when some column is not a key: 3 columns with 1 key qualify, while
                    // 2 columns that are both keys are skipped.
                    if (ColumnsList.Count > 0)
                    {
                        // Skip when all columns are key columns
                        if (ColumnsList.Count > ColumnsList.FindAll(item => item.IsKey).Count)
                        {
                            ColumnList = new StringBuilder();
                            WhereClause = new StringBuilder();
                            Script = new StringBuilder();
                            if (ColumnsList.Exists(item => item.IsKey))
                            {
                                foreach (CopyTablesColumns Current in
                                    ColumnsList.FindAll(item => item.IsKey))
                                {
                                    if (!Current.IsComputed)
                                    {
                                        if (WhereClause.ToString().Trim().Length > 0)
                                        {
                                            WhereClause.Append(" \r\n\tAND ");
                                        }
                                        else { WhereClause.Append("\t"); }
                                        // Here the collation text is applied to the temporary side
                                        // only.
                                        WhereClause.AppendFormat("[MainTB].[{0}] = [tempTB].[{0}] {1}", EscapeSqlIdentifier(Current.ColumnName), Current.ColumnCollationScript);
                                    }
                                }

                                foreach (CopyTablesColumns Current in
                                    ColumnsList.FindAll(item => !item.IsKey))
                                {
                                    if (!Current.IsComputed)
                                    {
                                        if (ColumnList.ToString().Trim().Length > 0)
                                        {
                                            ColumnList.Append(", \r\n\t");
                                        }
                                        else { ColumnList.Append("\t"); }
                                        ColumnList.AppendFormat("[MainTB].[{0}] = [tempTB].[{0}] {1}", EscapeSqlIdentifier(Current.ColumnName), Current.ColumnCollationScript);
                                    }
                                }

                                // The foreign key tests open the WHERE themselves. The unique
                                // tests then start with AND when foreign key text exists and with
                                // WHERE when it does not, so at most one WHERE appears.
                                ForeingClause = this.ProcessRawDataForeingData(TableSchema, TableName, false, true);
                                UniqueClause = this.ProcessRawDataUpdateUniqueData(TableSchema, TableName,
                                    (!string.IsNullOrEmpty(ForeingClause) ? true : false),
                                    (string.IsNullOrEmpty(ForeingClause) ? true : false),
                                    ColumnsList.FindAll(item => item.IsKey));

                                // Updating Data
                                Script.AppendFormat(
                                    "UPDATE [MainTB] \r\n" +
                                    "SET\r\n" +
                                    "{2}\r\n" +
                                    "FROM \r\n" +
                                    "	[{0}].[{1}] [MainTB] \r\n" +
                                    "INNER JOIN\r\n" +
                                    "	[#MM_{0}{1}] [tempTB]\r\n" +
                                    "ON\r\n" +
                                    "{3}{4}{5};\r\n",
                                    EscapeSqlIdentifier(TableSchema),
                                    EscapeSqlIdentifier(TableName),
                                    ColumnList.ToString(),
                                    WhereClause.ToString(),
                                    ForeingClause,
                                    UniqueClause);

                                // Placeholders used above: {0} and {1} target and temporary names,
                                // {2} SET list, {3} key join, {4} foreign key tests, {5} unique
                                // tests.
                                Command = new SqlCommand(Script.ToString(), Connection);
                                Command.CommandTimeout = 0;
                                Command.ExecuteNonQuery();
                            }
                        }
                    }
                }
                returnValue = true;
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (ColumnList != null) { GC.ReRegisterForFinalize(ColumnList); }
                if (WhereClause != null) { GC.ReRegisterForFinalize(WhereClause); }
                if (Script != null) { GC.ReRegisterForFinalize(Script); }
                if (ForeingClause != null) { GC.ReRegisterForFinalize(ForeingClause); }
                if (Command != null) { Command.Dispose(); }
            }

            return returnValue;
        }
        /// <summary>
        /// For each unique index, adds NOT EXISTS for a target row whose key differs from the
        /// temporary row while its unique-index columns match, meaning another row already holds
        /// those unique values. The key test joins each key column's &lt;&gt; with AND, so for a
        /// two-column key both parts must differ. With no key columns, or only computed ones, it
        /// returns an empty string.
        /// </summary>
        private string ProcessRawDataUpdateUniqueData(
            string TableSchema,
            string TableName,
            bool UseAND = true,
            bool UseWHERE = false,
            List<CopyTablesColumns> KeyColumnsList = null)
        {
            StringBuilder CompareColumns = null;
            StringBuilder UniqueColumns = null;
            StringBuilder Script = null;

            try
            {
                Script = new StringBuilder();
                if (KeyColumnsList != null)
                {
                    if (KeyColumnsList.Count > 0)
                    {
                        CompareColumns = new StringBuilder();
                        UniqueColumns = new StringBuilder();
                        foreach (CopyTablesColumns c in KeyColumnsList)
                        {
                            if (!c.IsComputed)
                            {
                                if (UniqueColumns.ToString().Trim().Length > 0)
                                {
                                    UniqueColumns.Append(" \t\t\t\tAND ");
                                }
                                else { UniqueColumns.Append(" \t\t\t\t"); }
                                // Key columns are compared with <> so the row being updated itself
                                // does not count as a clash.
                                UniqueColumns.AppendFormat("[UniqueTB].[{0}] {1} <> [tempTB].[{0}] {1}\r\n", EscapeSqlIdentifier(c.ColumnName), c.ColumnCollationScript);
                            }
                        }

                        if (UniqueColumns.ToString().Trim().Length > 0)
                        {
                            foreach (CopyIndexes ci in
                                this._indexesList.FindAll(item => item.TableSchema == TableSchema &&
                                                                  item.TableName == TableName &&
                                                                  item.IsUnique == true))
                            {
                                foreach (CopyIndexesColumns cic in
                                    this._indexesColumnsList.FindAll(item => item.TableSchema == ci.TableSchema &&
                                                                            item.TableName == ci.TableName &&
                                                                            item.IndexID == ci.IndexID &&
                                                                            this._tablesColumnsList.Exists(ctcItem => ctcItem.TableSchema == item.TableSchema &&
                                                                            ctcItem.TableName == item.TableName &&
                                                                            ctcItem.ColumnName == item.ColumnName &&
                                                                            !ctcItem.IsComputed)))
                                {
                                    // Every line begins with AND because it follows the key
                                    // difference lines inside the same WHERE.
                                    CompareColumns.AppendFormat("\t\t\t\tAND [UniqueTB].[{0}] {1} = [tempTB].[{0}] {1} \r\n",
                                        EscapeSqlIdentifier(cic.ColumnName),
                                        this._tablesColumnsList.Find(tclItem => tclItem.TableSchema == cic.TableSchema &&
                                                                                tclItem.TableName == cic.TableName &&
                                                                                tclItem.ColumnName == cic.ColumnName).ColumnCollationScript);
                                }
                                if (CompareColumns.ToString().Trim().Length > 0)
                                {
                                    // The same AND and WHERE rule as ProcessRawDataForeingData
                                    // decides how the first test is introduced.
                                    if (UseAND || Script.Length > 0) { Script.Append(" \r\n\t\tAND "); }
                                    if (UseWHERE && Script.Length == 0) { Script.Append(" \r\n\tWHERE \r\n\t\t"); }
                                    Script.AppendFormat(
                                        "\r\n" +
                                        "		NOT EXISTS(\r\n" +
                                        "			SELECT TOP 1 1\r\n" +
                                        "			FROM\r\n" +
                                        "				[{0}].[{1}] [UniqueTB]\r\n" +
                                        "			WHERE\r\n" +
                                        "{2}\r\n" +
                                        "{3}\r\n" +
                                        "		)",
                                        EscapeSqlIdentifier(TableSchema),
                                        EscapeSqlIdentifier(TableName),
                                        UniqueColumns.ToString(),
                                        CompareColumns.ToString());
                                }
                                // Cleared per index so each NOT EXISTS holds only that index's
                                // columns.
                                CompareColumns.Clear();
                            }
                        }
                    }
                }
            }
            catch (System.Exception Ex) { throw Ex; }
            finally
            {
                if (CompareColumns != null) { GC.ReRegisterForFinalize(CompareColumns); }
                if (UniqueColumns != null) { GC.ReRegisterForFinalize(UniqueColumns); }
            }

            return Script.ToString();
        }
        /// <summary>
        /// Prunes foreign keys in two database checks. First, keys pointing at tables outside the
        /// loaded set send their CheckReferentiedTableScript texts through the table check
        /// template. Second, foreign key column rows pointing at columns outside the loaded column
        /// list go through the column check template. For each returned schema and table, the first
        /// key referencing it is removed, along with every foreign key column row referencing it.
        /// </summary>
        private bool RemoveForeignKeysToNonExistentTables()
        {
            bool returnValue = false;
            SqlConnection Connection = null;
            SqlCommand Command = null;
            SqlDataReader Reader = null;
            StringBuilder Script = null;
            string currentSchema = null;
            string currentTable = null;
            bool useColumns = false;
            int Index = -1;

            try
            {
                // Six bar steps; when there are no column rows only the first three advance before
                // the bar is set to full.
                this.RefiningForeignKeysMaximum = 6;
                this.RefiningForeignKeysValue = 0;
                if (this._foreignKeysList != null)
                {
                    if (this._foreignKeysList.Count > 0)
                    {
                        Script = new StringBuilder();
                        // Column rows are consulted only when some exist.
                        if (this._foreignKeysColumnsList != null)
                        {
                            if (this._foreignKeysColumnsList.Count > 0)
                            {
                                useColumns = true;
                            }
                        }

                        // Keys whose referenced table was loaded from the copy file are skipped;
                        // only the others are checked against the database.
                        foreach (CopyForeignKeys Current in
                            this._foreignKeysList.FindAll(item => !this._tablesList.Exists(tItem =>
                                tItem.TableSchema == item.ReferentiedTableSchema &&
                                tItem.TableName == item.ReferentiedTableName)))
                        {
                            Script.Append(Current.CheckReferentiedTableScript);
                        }
                        this.RefiningForeignKeysValue++;

                        Connection = new SqlConnection(this._connectionString);
                        Connection.Open();

                        Command = new SqlCommand(
                            string.Format(_checkForeignKeyTableScript,
                                this._databaseCollation,
                                Script.ToString()),
                            Connection);
                        Command.CommandTimeout = 0;
                        Reader = Command.ExecuteReader();
                        this.RefiningForeignKeysValue++;
                        while (Reader.Read())
                        {
                            currentSchema = this.GetDatabaseStringValue(Reader.GetValue(0));
                            currentTable = this.GetDatabaseStringValue(Reader.GetValue(1));
                            // FindIndex removes one key per returned row, the first one whose
                            // referenced schema and table match.
                            Index = this._foreignKeysList.FindIndex(item =>
                                item.ReferentiedTableSchema == currentSchema &&
                                item.ReferentiedTableName == currentTable);
                            if (Index > -1)
                            {
                                this._foreignKeysList.RemoveAt(Index);
                            }
                            if (useColumns)
                            {
                                // Index starts at 0 only to enter the loop; the loop keeps
                                // removing the first match until FindIndex returns -1.
                                Index = 0;
                                while (Index > -1)
                                {
                                    Index = this._foreignKeysColumnsList.FindIndex(item =>
                                        item.ReferentiedTableSchema == currentSchema &&
                                        item.ReferentiedTableName == currentTable);
                                    if (Index > -1)
                                    {
                                        this._foreignKeysColumnsList.RemoveAt(Index);
                                    }
                                }
                                Index = -1;
                            }
                        }
                        this.RefiningForeignKeysValue++;
                        Reader.Close();
                        Reader.Dispose();

                        if (useColumns)
                        {
                            Script.Clear();
                            // Sends only column rows whose referenced column is not among the
                            // loaded table columns.
                            foreach (CopyForeignKeysColumns Current in
                                this._foreignKeysColumnsList.FindAll(item => !this._tablesColumnsList.Exists(tItem =>
                                    tItem.TableSchema == item.ReferentiedTableSchema &&
                                    tItem.TableName == item.ReferentiedTableName &&
                                    tItem.ColumnName == item.ReferentiedColumnName)))
                            {
                                Script.Append(Current.CheckReferentiedTableScript);
                            }
                            this.RefiningForeignKeysValue++;

                            Command = new SqlCommand(
                                string.Format(_checkForeignKeyColumnsScript,
                                    this._databaseCollation,
                                    Script.ToString()),
                                Connection);
                            Command.CommandTimeout = 0;
                            Reader = Command.ExecuteReader();
                            this.RefiningForeignKeysValue++;
                            while (Reader.Read())
                            {
                                currentSchema = this.GetDatabaseStringValue(Reader.GetValue(0));
                                currentTable = this.GetDatabaseStringValue(Reader.GetValue(1));
                                Index = this._foreignKeysList.FindIndex(item =>
                                    item.ReferentiedTableSchema == currentSchema &&
                                    item.ReferentiedTableName == currentTable);
                                if (Index > -1)
                                {
                                    this._foreignKeysList.RemoveAt(Index);
                                }
                                Index = 0;
                                while (Index > -1)
                                {
                                    Index = this._foreignKeysColumnsList.FindIndex(item =>
                                        item.ReferentiedTableSchema == currentSchema &&
                                        item.ReferentiedTableName == currentTable);
                                    if (Index > -1)
                                    {
                                        this._foreignKeysColumnsList.RemoveAt(Index);
                                    }
                                }
                                Index = -1;
                            }
                            this.RefiningForeignKeysValue++;
                            Reader.Close();
                            Reader.Dispose();
                        }
                    }
                }
                // Set to full on every successful path, including when there were no foreign keys
                // at all.
                this.RefiningForeignKeysValue = this.RefiningForeignKeysMaximum;
                returnValue = true;
            }
            catch (System.Exception Ex)
            {
                returnValue = false;
                this.ErrorMessages = Ex.Message;
            }
            finally
            {
                if (Reader != null)
                {
                    if (!Reader.IsClosed)
                    {
                        Reader.Close();
                    }
                    Reader.Dispose();
                }
                if (Command != null) { Command.Dispose(); }
                if (Connection != null)
                {
                    if (Connection.State != ConnectionState.Closed && Connection.State != ConnectionState.Broken)
                    {
                        Connection.Close();
                    }
                    Connection.Dispose();
                }
                if (Script != null) { GC.ReRegisterForFinalize(Script); }
                GC.ReRegisterForFinalize(Index);
                GC.ReRegisterForFinalize(useColumns);
                if (currentSchema != null) { GC.ReRegisterForFinalize(currentSchema); }
                if (currentTable != null) { GC.ReRegisterForFinalize(currentTable); }
            }

            return returnValue;
        }
        /// <summary>
        /// Puts the four loading rows back to 0 of 100 and pending, so a repeated load starts from
        /// a clean page.
        /// </summary>
        private void ResetLoadingStatusPage()
        {
            try
            {
                this._loadingStatusPage.DecriptionProgressValue = 0;
                this._loadingStatusPage.DecriptionProgressMaximum = 100;
                this._loadingStatusPage.DecriptionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_PENDING;

                this._loadingStatusPage.DecompressionProgressValue = 0;
                this._loadingStatusPage.DecompressionProgressMaximum = 100;
                this._loadingStatusPage.DecompressionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_PENDING;

                this._loadingStatusPage.SchemasLoadingProgressValue = 0;
                this._loadingStatusPage.SchemasLoadingProgressMaximum = 100;
                this._loadingStatusPage.SchemasLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_PENDING;

                this._loadingStatusPage.TableLoadingProgressValue = 0;
                this._loadingStatusPage.TableLoadingProgressMaximum = 100;
                this._loadingStatusPage.TableLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_PENDING;
            }
            catch (System.Exception Ex) { throw Ex; }
        }
        /// <summary>
        /// Rejects an empty location, or one shorter than 8 characters after trimming. For .mec
        /// files it also rejects a missing password or one shorter than 6 characters after
        /// trimming. C:\a.mmc has exactly 8 characters and passes. Failures are thrown as
        /// exceptions carrying a message for the user.
        /// </summary>
        private void ValidateLoadCopyFile()
        {
            try
            {
                if (String.IsNullOrEmpty(this.FileLocation)) { throw new System.Exception("You must select the file location."); }
                if (this.FileLocation.Trim().Length < 8) { throw new System.Exception("Invalid file location."); }
                if (this.IsFileEncrypted)
                {
                    if (String.IsNullOrEmpty(this.EncryptionPassword)) { throw new System.Exception("If you are loading an encrypted the file, it must have a password."); }
                    if (this.EncryptionPassword.Trim().Length < 6) { throw new System.Exception("The encryption password must have at least 6 digits."); }
                }
            }
            catch (System.Exception Ex) { throw Ex; }
        }

        #endregion Private Methods

        #endregion Methods
    }
}
