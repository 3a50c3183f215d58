/*
 * Builds a copy file from a SQL Server database. The constructor loads schemas, data types and
 * tables so a caller can mark tables, indexes, foreign keys and check constraints as selected;
 * GenerateCopyFile then runs the export. The export trims the loaded lists to that selection,
 * fetches the remaining metadata, links rows across lists by copying schema, table, column, index
 * and foreign key IDs, writes metadata and table data files into a timestamped temporary
 * directory, zips it, optionally encrypts the zip, and copies the result to FinalFileLocation.
 * Every step reads and rewrites the same instance fields, so the order inside GenerateCopyFile is
 * required. Progress goes to WPF progress bars assigned through properties; each Maximum and Value
 * setter marshals through the bar's dispatcher and then pumps Windows Forms messages so the
 * display keeps updating during the long synchronous work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MireRex.SSMSTools2012.SaveFiles.Data;
using MireRex.SSMSTools2012.UI.Support;
using MireRex.SSMSTools2012.DataAccess.Security;
using MireRex.SSMSTools2012.DataAccess.Compression;
using System.IO;
using System.Data.SqlClient;
using System.Windows.Threading;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Holds one export session. The constructor fixes the timestamp, the default output path and
    /// the temporary directory name, and loads the lists the selection screens show. Later calls
    /// change those same lists in place: StripPreLoadedLists removes entries and SetParentTables
    /// replaces the table list. A second generation on the same instance therefore starts from
    /// whatever the first one kept.
    /// </summary>
    public class frmCopyDataMVVM
    {
        #region LOCAL VARIABLES

        /// <summary>
        /// Set once by Dispose, so a repeated call skips all of its work.
        /// </summary>
        private Boolean _isDisposed                                                       = false;

        #region CONSTRUCTOR VARIABLES

        /// <summary>
        /// Every metadata loader and every per-table data read opens its own connection with this
        /// string.
        /// </summary>
        private String _connectionString                                                  = null;
        /// <summary>
        /// Only used to name the default output file; when empty, the schema and table name are
        /// tried next.
        /// </summary>
        private String _database                                                          = null;
        /// <summary>
        /// When either _tableSchema or _tableName is non-empty, LoadTablesList passes a script
        /// built from both to the table query instead of an empty string; both also feed the
        /// default file name.
        /// </summary>
        private String _tableSchema                                                       = null;
        private String _tableName                                                         = null;

        /// <summary>
        /// Query text handed to the loader objects. Most scripts are passed unchanged; the index
        /// and check constraint scripts are first run through String.Format with {0} as the schema
        /// and {1} as the table name.
        /// </summary>
        private String _schemaScript                                                      = null;
        private String _typeScript                                                        = null;

        /// <summary>
        /// Assembly and data type assembly scripts are used once each, during GetMissingLists, with
        /// no table filter applied here.
        /// </summary>
        private String _assemblyScript                                                    = null;
        private String _dataTypeAssemblyScript                                            = null;

        /// <summary>
        /// Loaded once by LoadTablesList in the constructor.
        /// </summary>
        private String _tablesSelectScript                                                = null;
        /// <summary>
        /// Format string: GetReferenciedIndex fills {0} with the table schema and {1} with the
        /// table name before each query.
        /// </summary>
        private String _indexesSelectScript                                               = null;
        /// <summary>
        /// Unlike the index script, this one is handed to CopyForeignKeys unformatted; the schema
        /// and table reach the loader only through ToList.
        /// </summary>
        private String _foreignKeysSelectScript                                           = null;

        /// <summary>
        /// Column, index column, foreign key column and primary key scripts run once per table,
        /// index or foreign key during GetMissingLists.
        /// </summary>
        private String _tablesColumnsSelectScript                                         = null;
        private String _indexesColumnsSelectScript                                        = null;
        private String _foreignKeysColumnsSelectScript                                    = null;
        private String _primaryKeySelectScript                                            = null;

        /// <summary>
        /// Used for one query per kept table in GetTableFunctionDependenciesList.
        /// </summary>
        private String _tableFunctionDependenciesScript                                   = null;

        /// <summary>
        /// Format string filled with schema ({0}) and table name ({1}) by
        /// GetReferenciedCheckConstraints.
        /// </summary>
        private String _checkConstraintsScript                                            = null;

        #endregion

        /// <summary>
        /// Loaded at construction; SetSchemaID fills each type's DataTypeSchemaID and SetDataTypeID
        /// then copies the IDs and CopyDataType onto matching columns.
        /// </summary>
        private List<DataType>                  _typeList                                 = null;
        /// <summary>
        /// Replaced during generation by GetAssembliesList; SetAssemblyID links data type assembly
        /// rows to it by AssemblyName.
        /// </summary>
        private List<CopyAssemblies>            _assemblyList                             = null;
        /// <summary>
        /// Replaced by GetDataTypeAssemblyList; receives AssemblyID from SetAssemblyID and
        /// DataTypeSchemaID/DataTypeID from SetDataTypeID.
        /// </summary>
        private List<CopyDataTypeAssembly>      _dataTypeAssemblyList                     = null;

        /// <summary>
        /// Loaded at construction; SetSchemaID spreads each SchemaID to tables, types, dependencies
        /// and function code by schema name.
        /// </summary>
        private List<Schema>                    _schemaList                               = null;
        /// <summary>
        /// Tables offered for selection. StripPreLoadedLists removes the unselected ones, and
        /// SetParentTables swaps in a re-sorted copy.
        /// </summary>
        private List<CopyTables>                _tablesList                               = null;
        /// <summary>
        /// Indexes are fetched lazily, one table at a time, and appended as a block, which keeps
        /// each table's rows adjacent for the first/last range lookups used later.
        /// </summary>
        private List<CopyIndexes>               _indexesList                              = null;
        /// <summary>
        /// Foreign keys follow the same lazy, appended-per-table pattern as indexes.
        /// </summary>
        private List<CopyForeignKeys>           _foreignKeysList                          = null;

        /// <summary>
        /// These lists are rebuilt from empty by GetMissingLists, one query per kept table, index
        /// or foreign key, and then linked by ID in SetIDs.
        /// </summary>
        private List<CopyTablesColumns>         _tablesColumnsList                        = null;
        /// <summary>
        /// Index columns are appended per index and indexes are grouped per table, so each table's
        /// index column rows also stay adjacent.
        /// </summary>
        private List<CopyIndexesColumns>        _indexesColumnsList                       = null;
        private List<CopyForeignKeysColumns>    _foreignKeysColumnsList                   = null;
        private List<CopyPrimaryKey>            _primaryKeyList                           = null;

        /// <summary>
        /// Dependencies are appended per table during GetTableFunctionDependenciesList.
        /// </summary>
        private List<CopyTableFunctionDependencies> _tableFunctionDependenciesList      = null;
        /// <summary>
        /// Filled with one code row per dependency in the same order, so entry n here belongs to
        /// entry n of _tableFunctionDependenciesList.
        /// </summary>
        private List<CopyFunctionCode>              _functionCodeList                   = null;

        /// <summary>
        /// Check constraints are loaded lazily per table by GetReferenciedCheckConstraints and
        /// appended as a block.
        /// </summary>
        private List<CopyCheckConstraints>      _checkConstraintsList                   = null;

        /// <summary>
        /// Value stores created fresh by CreateDataFiles and passed by ref into every table's
        /// CopyTableValues, so they collect values from all tables and are saved once at the end.
        /// </summary>
        private CopyBinaryValues                _binaryValues                             = null;
        private CopyBooleanValues               _booleanValues                            = null;
        private CopyDateTimeValues              _dateTimeValues                           = null;
        private CopyNumericValues               _numericValues                            = null;
        private CopyStringValues                _stringValues                             = null;

        /// <summary>
        /// Inclusive window into _indexesList for the table last passed to GetReferenciedIndex;
        /// both ends are -1 when that table returned no indexes, and CurrentIndexesList then gives
        /// an empty list.
        /// </summary>
        private Int32                           _indexInitialIndex                        = -1;
        private Int32                           _indexFinalIndex                        = -1;

        /// <summary>
        /// Output path. It starts as a desktop .mmc name and has its last four characters replaced
        /// whenever UseEncryption is set.
        /// </summary>
        private String                          _finalFileLocation                        = null;
        /// <summary>
        /// Passed to the compressor through Convert.ToInt32, which rounds to the nearest integer
        /// with halves going to even: 9 stays 9, 8.5 becomes 8, 8.6 becomes 9.
        /// </summary>
        private Double                          _compressLevel                            = 9;
        /// <summary>
        /// Decides the output extension, whether CreateEncryptedFile runs and which temporary file
        /// OriginFinalFile names.
        /// </summary>
        private Boolean                         _useEncryption                            = false;
        private String                          _encryptionPassword                       = null;
        /// <summary>
        /// Constants.TemporaryPath plus a Copy_ folder name carrying the session timestamp;
        /// metadata and data files are written here and the folder is then zipped.
        /// </summary>
        private String                          _temporaryFilesPath                       = null;
        /// <summary>
        /// Set once in the constructor so the temporary directory, the zip and the encrypted file
        /// all share one timestamp, however often the names are recomputed.
        /// </summary>
        private DateTime                        _currentTime                              = DateTime.MinValue;
        /// <summary>
        /// Created in the constructor; the view shows it and feeds the chosen path back through
        /// FinalFileLocation.
        /// </summary>
        private SaveFileDialog                  _saveFileDialog                           = null;

        /// <summary>
        /// Foreign key window. Unlike the index window, an empty fetch leaves the final index one
        /// below the initial one (for example 5 and 4), which GetRange treats as zero items.
        /// </summary>
        private Int32                           _foreignKeysInitialIndex                  = -1;
        private Int32                           _foreignKeysFinalIndex                    = -1;

        /// <summary>
        /// Check constraint window, following the same -1 convention as the index window.
        /// </summary>
        private Int32                           _checkConstraintsInitialIndex                      = -1;
        private Int32                           _checkConstraintsFinalIndex                        = -1;

        #region USER CONTROLS

        /// <summary>
        /// The header of this group box names the table whose rows CreateDataFiles is currently
        /// reading.
        /// </summary>
        private System.Windows.Controls.GroupBox _tableDataOf = null;

        /// <summary>
        /// Progress bars are assigned from the view through the properties below. Each must be set
        /// before generation touches its Maximum or Value, because those members dereference the
        /// bar directly.
        /// </summary>
        private WPF.Controls.PercentageProgressBar _minimizingMetaData = null;
        
        /// <summary>
        /// Bars for the metadata fetched during GetMissingLists.
        /// </summary>
        private WPF.Controls.PercentageProgressBar _missingMetaDataTableColumns = null;
        private WPF.Controls.PercentageProgressBar _missingMetaDataIndexesColumns = null;
        private WPF.Controls.PercentageProgressBar _missingMetaDataForeignKeysColumns = null;

        /// <summary>
        /// Primary keys, assemblies, data type assemblies and function dependencies each get their
        /// own bar during GetMissingLists.
        /// </summary>
        private WPF.Controls.PercentageProgressBar _missingMetaDataPrimaryKeys = null;
        private WPF.Controls.PercentageProgressBar _missingMetaDataAssemblies = null;
        private WPF.Controls.PercentageProgressBar _missingMetaDataAssembliesData = null;
        private WPF.Controls.PercentageProgressBar _missingTableFunctionDependencies = null;

        /// <summary>
        /// Bars for the ID linking done by SetIDs, one per Set method.
        /// </summary>
        private WPF.Controls.PercentageProgressBar _metaDataRefrencesSchemaID = null;
        private WPF.Controls.PercentageProgressBar _metaDataRefrencesDataTypeID = null;
        private WPF.Controls.PercentageProgressBar _metaDataRefrencesAssemblyID = null;
        private WPF.Controls.PercentageProgressBar _metaDataRefrencesTableID = null;
        private WPF.Controls.PercentageProgressBar _metaDataRefrencesColumnID = null;
        private WPF.Controls.PercentageProgressBar _metaDataRefrencesIndexID = null;
        private WPF.Controls.PercentageProgressBar _metaDataRefrencesForeignKeyID = null;
        private WPF.Controls.PercentageProgressBar _metaDataTableFunctionDependenciesID = null;
        
        /// <summary>
        /// Bars for CreateMetaDataFiles: five whole-list saves that step 0 to 1, then per-table
        /// saves counted by tables.
        /// </summary>
        private WPF.Controls.PercentageProgressBar _creatingMetaDataFilesDataType = null;
        private WPF.Controls.PercentageProgressBar _creatingMetaDataFilesAssembly = null;
        private WPF.Controls.PercentageProgressBar _creatingMetaDataFilesAssemblyXDataType = null;
        private WPF.Controls.PercentageProgressBar _creatingMetaDataFilesSchema = null;
        private WPF.Controls.PercentageProgressBar _creatingMetaDataFilesTable = null;
        private WPF.Controls.PercentageProgressBar _creatingMetaDataFilesTableColumns = null;
        private WPF.Controls.PercentageProgressBar _creatingMetaDataFilesIndex = null;
        private WPF.Controls.PercentageProgressBar _creatingMetaDataFilesForeignKey = null;
        private WPF.Controls.PercentageProgressBar _creatingMetaDataFilesIndexColumns = null;
        private WPF.Controls.PercentageProgressBar _creatingMetaDataFilesForeignKeyColumns = null;
        private WPF.Controls.PercentageProgressBar _creatingMetaDataFilesPrimaryKey = null;
        private WPF.Controls.PercentageProgressBar _creatingMetaDataFilesCheckConstraint = null;

        /// <summary>
        /// Row progress for the table currently being read by CreateDataFiles.
        /// </summary>
        private WPF.Controls.PercentageProgressBar _creatingTableData = null;
        private WPF.Controls.PercentageProgressBar _creatingMetaDataTableFunctionDependencies = null;

        /// <summary>
        /// Compression and encryption progress for the last stage of GenerateCopyFile.
        /// </summary>
        private WPF.Controls.PercentageProgressBar _fileCreationFile = null;
        private WPF.Controls.PercentageProgressBar _fileCreationEncryption = null;

        #endregion

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Construction queries the database: LoadLists runs the schema, type and table scripts, so
        /// a bad connection string or script fails here and the exception reaches the caller.
        /// </summary>
        public frmCopyDataMVVM(String ConnectionString, 
                                String Database,
                                String TableSchema,
                                String TableName, 
                                String SchemaScript,
                                String TypeScript,
                                String AssemblyScript,
                                String DataTypeAssemblyScript,
                                String TablesSelectScript,
                                String IndexesSelectScript,
                                String ForeignKeysSelectScript,
                                String TablesColumnsSelectScript,
                                String IndexesColumnsSelectScript,
                                String ForeignKeysColumnsSelectScript,
                                String PrimaryKeySelectScript,
                                String TableFunctionDependenciesScript,
                                String CheckConstraintsScript)
        {
            try
            {
                // Taken before anything else, because CreateTemporaryDirectory, CompressedZipFile
                // and OriginFinalFile all format this value into their names.
                this._currentTime                           = DateTime.Now;

                this._connectionString                      = ConnectionString;
                this._database                              = Database;
                this._tableSchema                           = TableSchema;
                this._tableName                             = TableName;

                this._schemaScript                          = SchemaScript;
                this._typeScript                            = TypeScript;

                this._assemblyScript                        = AssemblyScript;
                this._dataTypeAssemblyScript                = DataTypeAssemblyScript;

                this._tablesSelectScript                    = TablesSelectScript;
                this._indexesSelectScript                   = IndexesSelectScript;
                this._foreignKeysSelectScript               = ForeignKeysSelectScript;

                this._tablesColumnsSelectScript             = TablesColumnsSelectScript;
                this._indexesColumnsSelectScript            = IndexesColumnsSelectScript;
                this._foreignKeysColumnsSelectScript        = ForeignKeysColumnsSelectScript;
                this._primaryKeySelectScript                = PrimaryKeySelectScript;

                this._tableFunctionDependenciesScript       = TableFunctionDependenciesScript;

                this._checkConstraintsScript                = CheckConstraintsScript;

                // CreateFinalFileNameExample must run before CreateSaveFileDialog, which copies
                // _finalFileLocation into the dialog's FileName.
                this.CreateFinalFileNameExample();
                this.CreateTemporaryDirectory();
                this.CreateSaveFileDialog();

                // Loaded last, after all scripts are stored, because the loaders read the script
                // fields.
                this.LoadLists();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region PROPERTIES

        #region GENERAL

        public List<CopyIndexes> IndexesList
        {
            get { return this._indexesList; }
            set { this._indexesList = value; }
        }

        /// <summary>
        /// Check constraints of the table last loaded by GetReferenciedCheckConstraints. Each read
        /// builds a new list, but GetRange copies references, so changing an item's IsSelected
        /// changes the master entry too. Example: a window of 3..5 returns GetRange(3, 3), the
        /// three entries at positions 3, 4 and 5.
        /// </summary>
        public List<CopyCheckConstraints> CurrentCheckConstraintsList
        {
            get
            {
                List<CopyCheckConstraints> returnCheckConstraintsList = null;

                try
                {
                    if (this._checkConstraintsList != null)
                    {
                        // A window of -1 on either end, or no master list at all, yields an empty
                        // list rather than null.
                        if (this._checkConstraintsInitialIndex > -1 && this._checkConstraintsFinalIndex > -1)
                            returnCheckConstraintsList = this._checkConstraintsList.GetRange(_checkConstraintsInitialIndex, _checkConstraintsFinalIndex - _checkConstraintsInitialIndex + 1);
                        else
                            returnCheckConstraintsList = new List<CopyCheckConstraints>();
                    }
                    else
                        returnCheckConstraintsList = new List<CopyCheckConstraints>();
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                return returnCheckConstraintsList;
            }
            // Copies IsSelected from the given items back onto the master entries with the same
            // CheckConstraintID; a null value is ignored. Every ID passed in must exist in the
            // master list, because Find's result is used directly.
            set
            {
                if (value != null)
                {
                    for (int index = 0; index < value.Count; index++)
                    {
                        _checkConstraintsList.Find(item => item.CheckConstraintID == value[index].CheckConstraintID).IsSelected = value[index].IsSelected;
                    }
                }
            }
        }

        /// <summary>
        /// Indexes of the table last passed to GetReferenciedIndex, built with the same window
        /// rules as CurrentCheckConstraintsList; the items are shared with _indexesList.
        /// </summary>
        public List<CopyIndexes> CurrentIndexesList
        {
            get
            {
                List<CopyIndexes> returnIndexesList = null;

                try
                {
                    if (this._indexesList != null)
                    {
                        if (this._indexInitialIndex > -1 && this._indexFinalIndex > -1)
                            returnIndexesList = this._indexesList.GetRange(_indexInitialIndex, _indexFinalIndex - _indexInitialIndex + 1);
                        else
                            returnIndexesList = new List<CopyIndexes>();
                    }
                    else
                        returnIndexesList = new List<CopyIndexes>();
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                return returnIndexesList;
            }
            // Matches by IndexID and copies only IsSelected; every given IndexID must already be
            // in _indexesList.
            set
            {
                if (value != null)
                {
                    for (int index = 0; index < value.Count; index++)
                    {
                        _indexesList.Find(item => item.IndexID == value[index].IndexID).IsSelected = value[index].IsSelected;
                    }
                }
            }
        }

        /// <summary>
        /// Foreign keys of the table last passed to GetReferenciedForeignKeys. The window can be
        /// empty without being -1: with initial 5 and final 4, GetRange(5, 0) returns no items.
        /// </summary>
        public List<CopyForeignKeys> CurrentForeignKeysList
        {
            get
            {
                List<CopyForeignKeys> returnForeignKeysList = null;

                try
                {
                    if (this._foreignKeysList != null)
                    {
                        // The -1 check only matters when the master list was empty before the
                        // fetch, because then the final index is 0 - 1.
                        if (this._foreignKeysInitialIndex > -1 && this._foreignKeysFinalIndex > -1)
                            returnForeignKeysList = this._foreignKeysList.GetRange(_foreignKeysInitialIndex, _foreignKeysFinalIndex - _foreignKeysInitialIndex + 1);
                        else
                            returnForeignKeysList = new List<CopyForeignKeys>();
                    }
                    else
                        returnForeignKeysList = new List<CopyForeignKeys>();
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                return returnForeignKeysList;
            }
            // Matches by ForeignKeyID; each given ID must be present in _foreignKeysList.
            set
            {
                if (value != null)
                {
                    for (int index = 0; index < value.Count; index++)
                    {
                        _foreignKeysList.Find(item => item.ForeignKeyID == value[index].ForeignKeyID).IsSelected = value[index].IsSelected;
                    }
                }
            }
        }

        public List<Schema> SchemaList
        {
            get { return this._schemaList; }
            set { this._schemaList = value; }
        }

        public List<CopyTables> TablesList
        {
            get { return this._tablesList; }
            set { this._tablesList = value; }
        }

        public List<DataType> TypeList
        {
            get { return this._typeList; }
            set { this._typeList = value; }
        }

        /// <summary>
        /// The setter is private so only Dispose can mark the object disposed.
        /// </summary>
        public Boolean IsDisposed
        {
            get
            {
                return this._isDisposed;
            }
            private set
            {
                this._isDisposed                    = value;
            }
        }

        /// <summary>
        /// Setting the location pumps pending Windows Forms messages; UseEncryption writes through
        /// this setter to swap the extension.
        /// </summary>
        public String FinalFileLocation
        {
            get { return this._finalFileLocation; }
            set
            {
                this._finalFileLocation = value;
                this.DoEvents();
            }
        }
        public Double CompressLevel
        {
            get { return this._compressLevel; }
            set { this._compressLevel = value; }
        }
        /// <summary>
        /// Rewrites the extension of FinalFileLocation. The trimmed location loses its last four
        /// characters, which assumes a four-character extension such as .mmc, and gains .mec for
        /// true or .mmc for false. Example: " Sales.mmc " set to true becomes "Sales.mec". The
        /// location must be non-null and at least four characters long after trimming, or Substring
        /// throws.
        /// </summary>
        public Boolean UseEncryption
        {
            get { return this._useEncryption; }
            set
            {
                this._useEncryption = value;

                // Setting the same value twice is harmless, since the four characters removed are
                // the extension added the first time.
                if (value)
                    this.FinalFileLocation = this.FinalFileLocation.Trim().Substring(0, this.FinalFileLocation.Trim().Length - 4) + ".mec";
                else
                    this.FinalFileLocation = this.FinalFileLocation.Trim().Substring(0, this.FinalFileLocation.Trim().Length - 4) + ".mmc";
            }
        }
        public String EncryptionPassword
        {
            get { return this._encryptionPassword; }
            set { this._encryptionPassword = value; }
        }

        public SaveFileDialog SaveFileDialog
        {
            get { return this._saveFileDialog; }
            set { this._saveFileDialog = value; }
        }

        public System.Windows.Controls.GroupBox TableDataOf
        {
            get { return this._tableDataOf; }
            set { this._tableDataOf = value; }
        }
        /// <summary>
        /// Sets the group box header directly, without the dispatcher the progress bars use, and
        /// then pumps messages. CreateDataFiles writes "Table Data of [schema].[table]:" here
        /// before each table.
        /// </summary>
        public String TableDataOfValue
        {
            get { return this._tableDataOf.Header.ToString(); }
            set
            {
                this._tableDataOf.Header = value;
                this.DoEvents();
            }
        }

        /// <summary>
        /// Rebuilt on every read but stable, because it depends only on _currentTime. It is a .mmc
        /// file next to the temporary directory rather than inside it, so the compressor does not
        /// pick up its own output.
        /// </summary>
        private String CompressedZipFile
        {
            get { return Path.Combine(Constants.TemporaryPath, String.Format("Copy_{0:yyyy-MM-dd_HH-mm-ss-fff}.mmc", this._currentTime)); }
        }
        /// <summary>
        /// The file copied to FinalFileLocation. Without encryption this is the same path as
        /// CompressedZipFile, so the zip itself is copied; with encryption it is the .mec that
        /// CreateEncryptedFile writes beside it. UseEncryption is read on each call, so the result
        /// follows the current setting.
        /// </summary>
        private String OriginFinalFile
        {
            get
            {
                String returnValue = null;

                if (this.UseEncryption == false)
                    returnValue = Path.Combine(Constants.TemporaryPath, String.Format("Copy_{0:yyyy-MM-dd_HH-mm-ss-fff}.mmc", this._currentTime));
                else
                    returnValue = Path.Combine(Constants.TemporaryPath, String.Format("Copy_{0:yyyy-MM-dd_HH-mm-ss-fff}.mec", this._currentTime));

                return returnValue;
            }
        }

        #endregion

        #region CONTROLS

        /// <summary>
        /// Bar for StripPreLoadedLists: the Maximum is 4, with one step after each of the table,
        /// index, foreign key and check constraint passes.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MinimizingMetaData
        {
            get { return this._minimizingMetaData; }
            set { this._minimizingMetaData = value; }
        }
        /// <summary>
        /// Maximum setters run the assignment synchronously on the bar's own Dispatcher, so a
        /// caller on another thread can use them, and then pump Windows Forms messages so the
        /// change is painted while the export keeps the thread busy.
        /// </summary>
        public Double MinimizingMetaDataMaximum
        {
            // Getters read the bar without the dispatcher, so they can only be used on the thread
            // that owns the bar.
            get { return this._minimizingMetaData.Maximum; }
            set { 
                this._minimizingMetaData.Dispatcher.Invoke((Action)(() =>
                {
                   this._minimizingMetaData.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        /// <summary>
        /// Value setters follow the same pattern. An increment such as MinimizingMetaDataValue++
        /// reads through the getter, adds one and writes back through this setter, so each step
        /// costs one dispatcher call and one message pump.
        /// </summary>
        public Double MinimizingMetaDataValue
        {
            get { return this._minimizingMetaData.Value; }
            set {
                this._minimizingMetaData.Dispatcher.Invoke((Action)(() =>
                {
                    this._minimizingMetaData.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Bar for GetTableColumnList: the Maximum is the number of kept tables, with one step per
        /// table queried.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MissingMetaDataTableColumns
        {
            get { return this._missingMetaDataTableColumns; }
            set { this._missingMetaDataTableColumns = value; }
        }
        public Double MissingMetaDataTableColumnsMaximum
        {
            // Unlike the other bar getters, both getters of this bar also pump messages before
            // reading.
            get { this.DoEvents(); return this._missingMetaDataTableColumns.Maximum; }
            set { 
                this._missingMetaDataTableColumns.Dispatcher.Invoke((Action)(() =>
                {
                    this._missingMetaDataTableColumns.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double MissingMetaDataTableColumnsValue
        {
            get { this.DoEvents(); return this._missingMetaDataTableColumns.Value; }
            set
            {
                this._missingMetaDataTableColumns.Dispatcher.Invoke((Action)(() =>
                {
                    this._missingMetaDataTableColumns.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Bar for GetIndexesColumnList: the Maximum is the number of indexes left after trimming,
        /// with one step per index.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MissingMetaDataIndexesColumns
        {
            get { return this._missingMetaDataIndexesColumns; }
            set { this._missingMetaDataIndexesColumns = value; }
        }
        public Double MissingMetaDataIndexesColumnsMaximum
        {
            get { return this._missingMetaDataIndexesColumns.Maximum; }
            set
            {
                this._missingMetaDataIndexesColumns.Dispatcher.Invoke((Action)(() =>
                {
                    this._missingMetaDataIndexesColumns.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double MissingMetaDataIndexesColumnsValue
        {
            get { return this._missingMetaDataIndexesColumns.Value; }
            set
            {
                this._missingMetaDataIndexesColumns.Dispatcher.Invoke((Action)(() =>
                {
                    this._missingMetaDataIndexesColumns.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Bar for GetForeignKeysColumnList: the Maximum is the trimmed foreign key count, with one
        /// step per foreign key.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MissingMetaDataForeignKeysColumns
        {
            get { return this._missingMetaDataForeignKeysColumns; }
            set { this._missingMetaDataForeignKeysColumns = value; }
        }
        public Double MissingMetaDataForeignKeysColumnsMaximum
        {
            get { return this._missingMetaDataForeignKeysColumns.Maximum; }
            set
            {
                this._missingMetaDataForeignKeysColumns.Dispatcher.Invoke((Action)(() =>
                {
                    this._missingMetaDataForeignKeysColumns.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double MissingMetaDataForeignKeysColumnsValue
        {
            get { return this._missingMetaDataForeignKeysColumns.Value; }
            set
            {
                this._missingMetaDataForeignKeysColumns.Dispatcher.Invoke((Action)(() =>
                {
                    this._missingMetaDataForeignKeysColumns.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Bar for GetPrimaryKeyList: one primary key query per kept table, so the Maximum is the
        /// table count.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MissingMetaDataPrimaryKeys
        {
            get { return this._missingMetaDataPrimaryKeys; }
            set { this._missingMetaDataPrimaryKeys = value; }
        }
        public Double MissingMetaDataPrimaryKeysMaximum
        {
            get { return this._missingMetaDataPrimaryKeys.Maximum; }
            set
            {
                this._missingMetaDataPrimaryKeys.Dispatcher.Invoke((Action)(() =>
                    {
                        this._missingMetaDataPrimaryKeys.Maximum = value;
                    }));
                this.DoEvents();
            }
        }
        public Double MissingMetaDataPrimaryKeysValue
        {
            get { return this._missingMetaDataPrimaryKeys.Value; }
            set
            {
                this._missingMetaDataPrimaryKeys.Dispatcher.Invoke((Action)(() =>
                {
                    this._missingMetaDataPrimaryKeys.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Bar for GetAssembliesList, which runs a single query, so it only moves from 0 to 1.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MissingMetaDataAssemblies
        {
            get { return this._missingMetaDataAssemblies; }
            set { this._missingMetaDataAssemblies = value; }
        }
        public Double MissingMetaDataAssembliesMaximum
        {
            get { return this._missingMetaDataAssemblies.Maximum; }
            set
            {
                this._missingMetaDataAssemblies.Dispatcher.Invoke((Action)(() =>
                {
                    this._missingMetaDataAssemblies.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double MissingMetaDataAssembliesValue
        {
            get { return this._missingMetaDataAssemblies.Value; }
            set
            {
                this._missingMetaDataAssemblies.Dispatcher.Invoke((Action)(() =>
                {
                    this._missingMetaDataAssemblies.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Bar for GetDataTypeAssemblyList, which also runs a single query and moves from 0 to 1.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MissingMetaDataAssembliesData
        {
            get { return this._missingMetaDataAssembliesData; }
            set { this._missingMetaDataAssembliesData = value; }
        }
        public Double MissingMetaDataAssembliesDataMaximum
        {
            get { return this._missingMetaDataAssembliesData.Maximum; }
            set
            {
                this._missingMetaDataAssembliesData.Dispatcher.Invoke((Action)(() =>
                {
                    this._missingMetaDataAssembliesData.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double MissingMetaDataAssembliesDataValue
        {
            get { return this._missingMetaDataAssembliesData.Value; }
            set
            {
                this._missingMetaDataAssembliesData.Dispatcher.Invoke((Action)(() =>
                {
                    this._missingMetaDataAssembliesData.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Bar for GetTableFunctionDependenciesList. Its Maximum starts at the table count and
        /// grows by one for each table whose query added rows; its Value advances once per table
        /// and again once per dependency whose code is fetched.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MissingTableFunctionDependencies
        {
            get { return this._missingTableFunctionDependencies; }
            set { this._missingTableFunctionDependencies = value; }
        }
        public Double MissingTableFunctionDependenciesMaximum
        {
            get { return this._missingTableFunctionDependencies.Maximum; }
            set
            {
                this._missingTableFunctionDependencies.Dispatcher.Invoke((Action)(() =>
                {
                    this._missingTableFunctionDependencies.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double MissingTableFunctionDependenciesValue
        {
            get { return this._missingTableFunctionDependencies.Value; }
            set
            {
                this._missingTableFunctionDependencies.Dispatcher.Invoke((Action)(() =>
                {
                    this._missingTableFunctionDependencies.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Bar for SetSchemaID, with one step per schema.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MetaDataRefrencesSchemaID
        {
            get { return this._metaDataRefrencesSchemaID; }
            set { this._metaDataRefrencesSchemaID = value; }
        }
        public Double MetaDataRefrencesSchemaIDMaximum
        {
            get { return this._metaDataRefrencesSchemaID.Maximum; }
            set
            {
                this._metaDataRefrencesSchemaID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataRefrencesSchemaID.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double MetaDataRefrencesSchemaIDValue
        {
            get { return this._metaDataRefrencesSchemaID.Value; }
            set
            {
                this._metaDataRefrencesSchemaID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataRefrencesSchemaID.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Bar for SetDataTypeID, with one step per data type.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MetaDataRefrencesDataTypeID
        {
            get { return this._metaDataRefrencesDataTypeID; }
            set { this._metaDataRefrencesDataTypeID = value; }
        }
        public Double MetaDataRefrencesDataTypeIDMaximum
        {
            get { return this._metaDataRefrencesDataTypeID.Maximum; }
            set
            {
                this._metaDataRefrencesDataTypeID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataRefrencesDataTypeID.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double MetaDataRefrencesDataTypeIDValue
        {
            get { return this._metaDataRefrencesDataTypeID.Value; }
            set
            {
                this._metaDataRefrencesDataTypeID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataRefrencesDataTypeID.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Bar for SetAssemblyID, with one step per assembly.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MetaDataRefrencesAssemblyID
        {
            get { return this._metaDataRefrencesAssemblyID; }
            set { this._metaDataRefrencesAssemblyID = value; }
        }
        public Double MetaDataRefrencesAssemblyIDMaximum
        {
            get { return this._metaDataRefrencesAssemblyID.Maximum; }
            set
            {
                this._metaDataRefrencesAssemblyID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataRefrencesAssemblyID.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double MetaDataRefrencesAssemblyIDValue
        {
            get { return this._metaDataRefrencesAssemblyID.Value; }
            set
            {
                this._metaDataRefrencesAssemblyID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataRefrencesAssemblyID.Value = value;
                }));
                this.DoEvents();
            }
        }
        /// <summary>
        /// Bar for SetTableID, with one step per kept table.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MetaDataRefrencesTableID
        {
            get { return this._metaDataRefrencesTableID; }
            set { this._metaDataRefrencesTableID = value; }
        }
        public Double MetaDataRefrencesTableIDMaximum
        {
            get { return this._metaDataRefrencesTableID.Maximum; }
            set
            {
                this._metaDataRefrencesTableID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataRefrencesTableID.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double MetaDataRefrencesTableIDValue
        {
            get { return this._metaDataRefrencesTableID.Value; }
            set
            {
                this._metaDataRefrencesTableID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataRefrencesTableID.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Bar for SetColumnID, with one step per column row across all tables.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MetaDataRefrencesColumnID
        {
            get { return this._metaDataRefrencesColumnID; }
            set { this._metaDataRefrencesColumnID = value; }
        }
        public Double MetaDataRefrencesColumnIDMaximum
        {
            get { return this._metaDataRefrencesColumnID.Maximum; }
            set
            {
                this._metaDataRefrencesColumnID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataRefrencesColumnID.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double MetaDataRefrencesColumnIDValue
        {
            get { return this._metaDataRefrencesColumnID.Value; }
            set
            {
                this._metaDataRefrencesColumnID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataRefrencesColumnID.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Bar for SetIndexID, with one step per kept index.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MetaDataRefrencesIndexID
        {
            get { return this._metaDataRefrencesIndexID; }
            set { this._metaDataRefrencesIndexID = value; }
        }
        public Double MetaDataRefrencesIndexIDMaximum
        {
            get { return this._metaDataRefrencesIndexID.Maximum; }
            set
            {
                this._metaDataRefrencesIndexID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataRefrencesIndexID.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double MetaDataRefrencesIndexIDValue
        {
            get { return this._metaDataRefrencesIndexID.Value; }
            set
            {
                this._metaDataRefrencesIndexID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataRefrencesIndexID.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Bar for SetForeignKeysID, with one step per kept foreign key.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MetaDataRefrencesForeignKeyID
        {
            get { return this._metaDataRefrencesForeignKeyID; }
            set { this._metaDataRefrencesForeignKeyID = value; }
        }
        public Double MetaDataRefrencesForeignKeyIDMaximum
        {
            get { return this._metaDataRefrencesForeignKeyID.Maximum; }
            set
            {
                this._metaDataRefrencesForeignKeyID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataRefrencesForeignKeyID.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double MetaDataRefrencesForeignKeyIDValue
        {
            get { return this._metaDataRefrencesForeignKeyID.Value; }
            set
            {
                this._metaDataRefrencesForeignKeyID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataRefrencesForeignKeyID.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Bar for SetTableFunctionDependenciesID, with one step per dependency.
        /// </summary>
        public WPF.Controls.PercentageProgressBar MetaDataTableFunctionDependenciesID
        {
            get { return this._metaDataTableFunctionDependenciesID; }
            set { this._metaDataTableFunctionDependenciesID = value; }
        }
        public Double MetaDataTableFunctionDependenciesIDMaximum
        {
            get { return this._metaDataTableFunctionDependenciesID.Maximum; }
            set
            {
                this._metaDataTableFunctionDependenciesID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataTableFunctionDependenciesID.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double MetaDataTableFunctionDependenciesIDValue
        {
            get { return this._metaDataTableFunctionDependenciesID.Value; }
            set
            {
                this._metaDataTableFunctionDependenciesID.Dispatcher.Invoke((Action)(() =>
                {
                    this._metaDataTableFunctionDependenciesID.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Moves from 0 to 1 around the single DataType.Save call in CreateMetaDataFiles.
        /// </summary>
        public WPF.Controls.PercentageProgressBar CreatingMetaDataFilesDataType
        {
            get { return this._creatingMetaDataFilesDataType; }
            set { this._creatingMetaDataFilesDataType = value; }
        }
        public Double CreatingMetaDataFilesDataTypeMaximum
        {
            get { return this._creatingMetaDataFilesDataType.Maximum; }
            set
            {
                this._creatingMetaDataFilesDataType.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesDataType.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double CreatingMetaDataFilesDataTypeValue
        {
            get { return this._creatingMetaDataFilesDataType.Value; }
            set
            {
                this._creatingMetaDataFilesDataType.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesDataType.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Moves from 0 to 1 around saving the assembly list fetched by GetAssembliesList.
        /// </summary>
        public WPF.Controls.PercentageProgressBar CreatingMetaDataFilesAssembly
        {
            get { return this._creatingMetaDataFilesAssembly; }
            set { this._creatingMetaDataFilesAssembly = value; }
        }
        public Double CreatingMetaDataFilesAssemblyMaximum
        {
            get { return this._creatingMetaDataFilesAssembly.Maximum; }
            set
            {
                this._creatingMetaDataFilesAssembly.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesAssembly.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double CreatingMetaDataFilesAssemblyValue
        {
            get { return this._creatingMetaDataFilesAssembly.Value; }
            set
            {
                this._creatingMetaDataFilesAssembly.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesAssembly.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Reports the save of the data type assembly links, after SetDataTypeID and SetAssemblyID
        /// have filled their IDs.
        /// </summary>
        public WPF.Controls.PercentageProgressBar CreatingMetaDataFilesAssemblyXDataType
        {
            get { return this._creatingMetaDataFilesAssemblyXDataType; }
            set { this._creatingMetaDataFilesAssemblyXDataType = value; }
        }
        public Double CreatingMetaDataFilesAssemblyXDataTypeMaximum
        {
            get { return this._creatingMetaDataFilesAssemblyXDataType.Maximum; }
            set
            {
                this._creatingMetaDataFilesAssemblyXDataType.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesAssemblyXDataType.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double CreatingMetaDataFilesAssemblyXDataTypeValue
        {
            get { return this._creatingMetaDataFilesAssemblyXDataType.Value; }
            set
            {
                this._creatingMetaDataFilesAssemblyXDataType.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesAssemblyXDataType.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Reports the save of the schema list loaded at construction.
        /// </summary>
        public WPF.Controls.PercentageProgressBar CreatingMetaDataFilesSchema
        {
            get { return this._creatingMetaDataFilesSchema; }
            set { this._creatingMetaDataFilesSchema = value; }
        }
        public Double CreatingMetaDataFilesSchemaMaximum
        {
            get { return this._creatingMetaDataFilesSchema.Maximum; }
            set
            {
                this._creatingMetaDataFilesSchema.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesSchema.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double CreatingMetaDataFilesSchemaValue
        {
            get { return this._creatingMetaDataFilesSchema.Value; }
            set
            {
                this._creatingMetaDataFilesSchema.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesSchema.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Reports the save of the trimmed and ID-linked table list, written as one call.
        /// </summary>
        public WPF.Controls.PercentageProgressBar CreatingMetaDataFilesTable
        {
            get { return this._creatingMetaDataFilesTable; }
            set { this._creatingMetaDataFilesTable = value; }
        }
        public Double CreatingMetaDataFilesTableMaximum
        {
            get { return this._creatingMetaDataFilesTable.Maximum; }
            set
            {
                this._creatingMetaDataFilesTable.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesTable.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double CreatingMetaDataFilesTableValue
        {
            get { return this._creatingMetaDataFilesTable.Value; }
            set 
            {
                this._creatingMetaDataFilesTable.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesTable.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Per-table bar. Its Maximum is the kept table count, and CreateMetaDataFiles steps it
        /// once per table even when a table has no column rows. The index, foreign key, column,
        /// primary key, function dependency and check constraint bars below share that Maximum.
        /// </summary>
        public WPF.Controls.PercentageProgressBar CreatingMetaDataFilesTableColumns
        {
            get { return this._creatingMetaDataFilesTableColumns; }
            set { this._creatingMetaDataFilesTableColumns = value; }
        }
        public Double CreatingMetaDataFilesTableColumnsMaximum
        {
            get { return this._creatingMetaDataFilesTableColumns.Maximum; }
            set
            {
                this._creatingMetaDataFilesTableColumns.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesTableColumns.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double CreatingMetaDataFilesTableColumnsValue
        {
            get { return this._creatingMetaDataFilesTableColumns.Value; }
            set
            {
                this._creatingMetaDataFilesTableColumns.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesTableColumns.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Steps once per table, whether or not that table still has indexes after trimming.
        /// </summary>
        public WPF.Controls.PercentageProgressBar CreatingMetaDataFilesIndex
        {
            get { return this._creatingMetaDataFilesIndex; }
            set { this._creatingMetaDataFilesIndex = value; }
        }
        public Double CreatingMetaDataFilesIndexMaximum
        {
            get { return this._creatingMetaDataFilesIndex.Maximum; }
            set
            {
                this._creatingMetaDataFilesIndex.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesIndex.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double CreatingMetaDataFilesIndexValue
        {
            get { return this._creatingMetaDataFilesIndex.Value; }
            set 
            {
                this._creatingMetaDataFilesIndex.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesIndex.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Steps once per table; only tables with foreign key rows left after trimming have a range
        /// saved.
        /// </summary>
        public WPF.Controls.PercentageProgressBar CreatingMetaDataFilesForeignKey
        {
            get { return this._creatingMetaDataFilesForeignKey; }
            set { this._creatingMetaDataFilesForeignKey = value; }
        }
        public Double CreatingMetaDataFilesForeignKeyMaximum
        {
            get { return this._creatingMetaDataFilesForeignKey.Maximum; }
            set
            {
                this._creatingMetaDataFilesForeignKey.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesForeignKey.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double CreatingMetaDataFilesForeignKeyValue
        {
            get { return this._creatingMetaDataFilesForeignKey.Value; }
            set 
            {
                this._creatingMetaDataFilesForeignKey.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesForeignKey.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Steps once per table; index column rows are saved only for tables that kept at least one
        /// index.
        /// </summary>
        public WPF.Controls.PercentageProgressBar CreatingMetaDataFilesIndexColumns
        {
            get { return this._creatingMetaDataFilesIndexColumns; }
            set { this._creatingMetaDataFilesIndexColumns = value; }
        }
        public Double CreatingMetaDataFilesIndexColumnsMaximum
        {
            get { return this._creatingMetaDataFilesIndexColumns.Maximum; }
            set
            {
                this._creatingMetaDataFilesIndexColumns.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesIndexColumns.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double CreatingMetaDataFilesIndexColumnsValue
        {
            get { return this._creatingMetaDataFilesIndexColumns.Value; }
            set {
                this._creatingMetaDataFilesIndexColumns.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesIndexColumns.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Steps once per table; foreign key column rows are selected by the owning table's
        /// SchemaID and TableID.
        /// </summary>
        public WPF.Controls.PercentageProgressBar CreatingMetaDataFilesForeignKeyColumns
        {
            get { return this._creatingMetaDataFilesForeignKeyColumns; }
            set { this._creatingMetaDataFilesForeignKeyColumns = value; }
        }
        public Double CreatingMetaDataFilesForeignKeyColumnsMaximum
        {
            get { return this._creatingMetaDataFilesForeignKeyColumns.Maximum; }
            set
            {
                this._creatingMetaDataFilesForeignKeyColumns.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesForeignKeyColumns.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double CreatingMetaDataFilesForeignKeyColumnsValue
        {
            get { return this._creatingMetaDataFilesForeignKeyColumns.Value; }
            set 
            {
                this._creatingMetaDataFilesForeignKeyColumns.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesForeignKeyColumns.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Its Maximum and Value are each reset twice in CreateMetaDataFiles before the per-table
        /// loop begins; it steps once per table.
        /// </summary>
        public WPF.Controls.PercentageProgressBar CreatingMetaDataFilesPrimaryKey
        {
            get { return this._creatingMetaDataFilesPrimaryKey; }
            set { this._creatingMetaDataFilesPrimaryKey = value; }
        }
        public Double CreatingMetaDataFilesPrimaryKeyMaximum
        {
            get { return this._creatingMetaDataFilesPrimaryKey.Maximum; }
            set
            {
                this._creatingMetaDataFilesPrimaryKey.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesPrimaryKey.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double CreatingMetaDataFilesPrimaryKeyValue
        {
            get { return this._creatingMetaDataFilesPrimaryKey.Value; }
            set
            {
                this._creatingMetaDataFilesPrimaryKey.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesPrimaryKey.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Covers both the dependency rows and the matching function code rows saved for each
        /// table.
        /// </summary>
        public WPF.Controls.PercentageProgressBar CreatingMetaDataTableFunctionDependencies
        {
            get { return this._creatingMetaDataTableFunctionDependencies; }
            set { this._creatingMetaDataTableFunctionDependencies = value; }
        }
        public Double CreatingMetaDataTableFunctionDependenciesMaximum
        {
            get { return this._creatingMetaDataTableFunctionDependencies.Maximum; }
            set
            {
                this._creatingMetaDataTableFunctionDependencies.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataTableFunctionDependencies.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double CreatingMetaDataTableFunctionDependenciesValue
        {
            get { return this._creatingMetaDataTableFunctionDependencies.Value; }
            set
            {
                this._creatingMetaDataTableFunctionDependencies.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataTableFunctionDependencies.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Steps once per table after that table's check constraints, if any remain, are saved.
        /// </summary>
        public WPF.Controls.PercentageProgressBar CreatingMetaDataFilesCheckConstraint
        {
            get { return this._creatingMetaDataFilesCheckConstraint; }
            set { this._creatingMetaDataFilesCheckConstraint = value; }
        }
        public Double CreatingMetaDataFilesCheckConstraintMaximum
        {
            get { return this._creatingMetaDataFilesCheckConstraint.Maximum; }
            set
            {
                this._creatingMetaDataFilesCheckConstraint.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesCheckConstraint.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double CreatingMetaDataFilesCheckConstraintValue
        {
            get { return this._creatingMetaDataFilesCheckConstraint.Value; }
            set
            {
                this._creatingMetaDataFilesCheckConstraint.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingMetaDataFilesCheckConstraint.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// The Maximum is reset for each table to the row count that table's query returns first,
        /// and the Value counts rows read; after the last table the Value is set to the Maximum.
        /// </summary>
        public WPF.Controls.PercentageProgressBar CreatingTableData
        {
            get { return this._creatingTableData; }
            set { this._creatingTableData = value; }
        }
        public Double CreatingTableDataMaximum
        {
            get { return this._creatingTableData.Maximum; }
            set
            {
                this._creatingTableData.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingTableData.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double CreatingTableDataValue
        {
            get { return this._creatingTableData.Value; }
            set {
                this._creatingTableData.Dispatcher.Invoke((Action)(() =>
                {
                    this._creatingTableData.Value = value;
                }));
                this.DoEvents();
            }
        }

        /// <summary>
        /// Set to 0 of 1 around compression; OnCompressionStatus replaces this with the current
        /// file number and file count while the compressor runs.
        /// </summary>
        public WPF.Controls.PercentageProgressBar FileCreationFile
        {
            get { return this._fileCreationFile; }
            set { this._fileCreationFile = value; }
        }
        public Double FileCreationFileMaximum
        {
            get { return this._fileCreationFile.Maximum; }
            set
            {
                this._fileCreationFile.Dispatcher.Invoke((Action)(() =>
                {
                    this._fileCreationFile.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double FileCreationFileValue
        {
            get { return this._fileCreationFile.Value; }
            set {
                this._fileCreationFile.Dispatcher.Invoke((Action)(() =>
                {
                    this._fileCreationFile.Value = value;
                }));
                this.DoEvents();
            }
        }
        /// <summary>
        /// Byte progress from the encrypter; its Int64 counts are widened to Double by the setters.
        /// </summary>
        public WPF.Controls.PercentageProgressBar FileCreationEncryption
        {
            get { return this._fileCreationEncryption; }
            set { this._fileCreationEncryption = value; }
        }
        public Double FileCreationEncryptionMaximum
        {
            get { return this._fileCreationEncryption.Maximum; }
            set
            {
                this._fileCreationEncryption.Dispatcher.Invoke((Action)(() =>
                {
                    this._fileCreationEncryption.Maximum = value;
                }));
                this.DoEvents();
            }
        }
        public Double FileCreationEncryptionValue
        {
            get { return this._fileCreationEncryption.Value; }
            set
            {
                this._fileCreationEncryption.Dispatcher.Invoke((Action)(() =>
                {
                    this._fileCreationEncryption.Value = value;
                }));
                this.DoEvents();
            }
        }

        #endregion

        #endregion

        #region METHODS

        #region GENERAL

        /// <summary>
        /// Releases the loaded metadata. Every non-null element of the type, assembly, data type
        /// assembly, schema, table, index, foreign key, table column, index column, foreign key
        /// column, primary key, dependency and function code lists is disposed, followed by the
        /// five value stores. The class does not implement IDisposable, so this runs only when
        /// called by name.
        /// </summary>
        public void Dispose()
        {
            if(this.IsDisposed == false)
            {
                if (this._connectionString != null) System.GC.ReRegisterForFinalize(this._connectionString);
                if (this._tableSchema != null) System.GC.ReRegisterForFinalize(this._tableSchema);
                if (this._tableName != null) System.GC.ReRegisterForFinalize(this._tableName);

                if (this._schemaScript != null) System.GC.ReRegisterForFinalize(this._schemaScript);
                if (this._typeScript != null) System.GC.ReRegisterForFinalize(this._typeScript);
                
                if (this._assemblyScript != null) System.GC.ReRegisterForFinalize(this._assemblyScript);
                if (this._dataTypeAssemblyScript != null) System.GC.ReRegisterForFinalize(this._dataTypeAssemblyScript);

                if (this._tablesSelectScript != null) System.GC.ReRegisterForFinalize(this._tablesSelectScript);
                if (this._indexesSelectScript != null) System.GC.ReRegisterForFinalize(this._indexesSelectScript);
                if (this._foreignKeysSelectScript != null) System.GC.ReRegisterForFinalize(this._foreignKeysSelectScript);

                if (this._tablesColumnsSelectScript != null) System.GC.ReRegisterForFinalize(this._tablesColumnsSelectScript);
                if (this._indexesColumnsSelectScript != null) System.GC.ReRegisterForFinalize(this._indexesColumnsSelectScript);
                if (this._foreignKeysColumnsSelectScript != null) System.GC.ReRegisterForFinalize(this._foreignKeysColumnsSelectScript);
                if (this._primaryKeySelectScript != null) System.GC.ReRegisterForFinalize(this._primaryKeySelectScript);

                if (this._tableFunctionDependenciesScript != null) System.GC.ReRegisterForFinalize(this._tableFunctionDependenciesScript);

                // Each loop checks both its list and each element for null, so Dispose also works
                // before generation has filled the lists.
                if (this._typeList != null)
                {
                    for (int index = 0; index < this._typeList.Count; index++)
                    {
                        if(this._typeList[index] != null)
                        {
                            this._typeList[index].Dispose();
                        }
                    }
                }
                if(this._assemblyList != null)
                {
                    for (int index = 0; index < this._assemblyList.Count; index++)
                    {
                        if(this._assemblyList[index] != null)
                        {
                            this._assemblyList[index].Dispose();
                        }
                    }
                }
                if (this._dataTypeAssemblyList != null)
                {
                    for (int index = 0; index < this._dataTypeAssemblyList.Count; index++)
                    {
                        if (this._dataTypeAssemblyList[index] != null)
                        {
                            this._dataTypeAssemblyList[index].Dispose();
                        }
                    }
                }

                if (this._schemaList != null)
                {
                    for (int index = 0; index < this._schemaList.Count; index++)
                    {
                        if(this._schemaList[index] != null)
                        {
                            this._schemaList[index].Dispose();
                        }
                    }
                }
                if (this._tablesList != null)
                {
                    for (int index = 0; index < this._tablesList.Count; index++)
                    {
                        if(this._tablesList[index] != null)
                        {
                            this._tablesList[index].Dispose();
                        }
                    }
                }
                if (this._indexesList != null)
                {
                    for (int index = 0; index < this._indexesList.Count; index++)
                    {
                        if(this._indexesList[index] != null)
                        {
                            this._indexesList[index].Dispose();
                        }
                    }
                }
                if (this._foreignKeysList != null)
                {
                    for (int index = 0; index < this._foreignKeysList.Count; index++)
                    {
                        if (this._foreignKeysList[index] != null)
                        {
                            this._foreignKeysList[index].Dispose();
                        }
                    }
                }

                if (this._tablesColumnsList != null)
                {
                    for (int index = 0; index < this._tablesColumnsList.Count; index++)
                    {
                        if (this._tablesColumnsList[index] != null)
                        {
                            this._tablesColumnsList[index].Dispose();
                        }
                    }
                }
                if (this._indexesColumnsList != null)
                {
                    for (int index = 0; index < this._indexesColumnsList.Count; index++)
                    {
                        if (this._indexesColumnsList[index] != null)
                        {
                            this._indexesColumnsList[index].Dispose();
                        }
                    }
                }
                if (this._foreignKeysColumnsList != null)
                {
                    for (int index = 0; index < this._foreignKeysColumnsList.Count; index++)
                    {
                        if (this._foreignKeysColumnsList[index] != null)
                        {
                            this._foreignKeysColumnsList[index].Dispose();
                        }
                    }
                }
                if (this._primaryKeyList != null)
                {
                    for (int index = 0; index < this._primaryKeyList.Count; index++)
                    {
                        if (this._primaryKeyList[index] != null)
                        {
                            this._primaryKeyList[index].Dispose();
                        }
                    }
                }

                if (this._tableFunctionDependenciesList != null)
                {
                    for (int index = 0; index < this._tableFunctionDependenciesList.Count; index++)
                    {
                        if (this._tableFunctionDependenciesList[index] != null)
                        {
                            this._tableFunctionDependenciesList[index].Dispose();
                        }
                    }
                }
                if (this._functionCodeList != null)
                {
                    for (int index = 0; index < this._functionCodeList.Count; index++)
                    {
                        if (this._functionCodeList[index] != null)
                        {
                            this._functionCodeList[index].Dispose();
                        }
                    }
                }

                // The value stores are only non-null after CreateDataFiles has run.
                if (this._binaryValues != null) this._binaryValues.Dispose();
                if (this._booleanValues != null) this._booleanValues.Dispose();
                if (this._dateTimeValues != null) this._dateTimeValues.Dispose();
                if (this._numericValues != null) this._numericValues.Dispose();
                if (this._stringValues != null) this._stringValues.Dispose();

                System.GC.ReRegisterForFinalize(this._indexInitialIndex);
                System.GC.ReRegisterForFinalize(this._indexFinalIndex);

                if (this._finalFileLocation != null) System.GC.ReRegisterForFinalize(this._finalFileLocation);
                System.GC.ReRegisterForFinalize(this._compressLevel);
                System.GC.ReRegisterForFinalize(this._useEncryption);
                if (this._encryptionPassword != null) System.GC.ReRegisterForFinalize(this._encryptionPassword);
                if (this._temporaryFilesPath != null) System.GC.ReRegisterForFinalize(this._temporaryFilesPath);

                System.GC.ReRegisterForFinalize(this._foreignKeysInitialIndex);
                System.GC.ReRegisterForFinalize(this._foreignKeysFinalIndex);

                System.GC.ReRegisterForFinalize(this._checkConstraintsInitialIndex);
                System.GC.ReRegisterForFinalize(this._checkConstraintsFinalIndex);

                System.GC.ReRegisterForFinalize(this._currentTime);
                System.GC.ReRegisterForFinalize(this);

                // Set last, so an exception from an element's Dispose leaves IsDisposed false, and
                // a later call starts again from the first list.
                this.IsDisposed = true;
            } 
        }
        /// <summary>
        /// Loads a table's check constraints at most once and points the check constraint window at
        /// them. Example: with 7 cached entries, a query returning 2 sets the window to 7..8; a
        /// query returning none sets both ends to -1; a table already cached gets a window from its
        /// first match to its last.
        /// </summary>
        internal void GetReferenciedCheckConstraints(String TableSchema, String TableName)
        {
            CopyCheckConstraints cfk = null;

            try
            {
                if (this._checkConstraintsList == null)
                    this._checkConstraintsList = new List<CopyCheckConstraints>();

                // Caching is detected by schema and table name. A table whose query returned
                // nothing leaves no entry, so it is queried again on its next call.
                if (this._checkConstraintsList.Exists(item => item.TableSchema == TableSchema && item.TableName == TableName) == false)
                {
                    cfk = new CopyCheckConstraints(this._connectionString, String.Format(this._checkConstraintsScript, TableSchema, TableName));
                    // The current count is the position where this table's new rows will start.
                    _checkConstraintsInitialIndex = _checkConstraintsList.Count;

                    this._checkConstraintsList.AddRange(cfk.ToList(TableSchema, TableName));

                    if (_checkConstraintsList.Count == _checkConstraintsInitialIndex)
                    {
                        _checkConstraintsInitialIndex = -1;
                        _checkConstraintsFinalIndex = -1;
                    }
                    else
                    {
                        _checkConstraintsFinalIndex = _checkConstraintsList.Count - 1;
                    }
                }
                else
                {
                    _checkConstraintsInitialIndex = _checkConstraintsList.FindIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);
                    _checkConstraintsFinalIndex = _checkConstraintsList.FindLastIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The loader is disposed whether or not the query succeeded.
                if (cfk != null) cfk.Dispose();
            }
        }
        /// <summary>
        /// Uses the same caching as the index and check constraint loaders but also returns the
        /// window as {first, last}, which SetParentTables walks. The stored foreign key window is
        /// updated to the same pair.
        /// </summary>
        internal Int32[] GetReferenciedForeignKeys(String TableSchema, String TableName)
        {
            CopyForeignKeys cfk = null;
            Int32[] referenciedIndex = null;

            try
            {
                referenciedIndex = new Int32[2];

                if (this._foreignKeysList == null)
                    this._foreignKeysList = new List<CopyForeignKeys>();

                // Initial is recorded before the query. If nothing is appended, the window becomes
                // Count..Count-1 (for example 5..4), which the caller's loop and GetRange both
                // treat as empty.
                referenciedIndex[0] = this._foreignKeysList.Count;

                // When the table is already cached, the first and last matching positions replace
                // the count recorded above.
                if (this._foreignKeysList.Exists(item => item.TableSchema == TableSchema && item.TableName == TableName) == false)
                {
                    cfk = new CopyForeignKeys(this._connectionString, this._foreignKeysSelectScript);
                    this._foreignKeysList.AddRange(cfk.ToList(TableSchema, TableName));
                    referenciedIndex[1] = this._foreignKeysList.Count - 1;
                }
                else
                {
                    // Rows of one table sit together because they were appended in a single
                    // AddRange, so first-to-last covers exactly that table.
                    referenciedIndex[0] = this._foreignKeysList.FindIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);
                    referenciedIndex[1] = this._foreignKeysList.FindLastIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);
                }

                _foreignKeysInitialIndex = referenciedIndex[0];
                _foreignKeysFinalIndex = referenciedIndex[1];
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (cfk != null) cfk.Dispose();
            }

            return referenciedIndex;
        }
        /// <summary>
        /// Loads a table's indexes once and sets the window that CurrentIndexesList reads.
        /// StripPreLoadedLists also calls this method, so after generation starts the window points
        /// at the last table processed there.
        /// </summary>
        internal void GetReferenciedIndex(String TableSchema, String TableName)
        {
            CopyIndexes cfk = null;

            try
            {
                if (this._indexesList == null)
                    this._indexesList = new List<CopyIndexes>();

                if (this._indexesList.Exists(item => item.TableSchema == TableSchema && item.TableName == TableName) == false)
                {
                    cfk = new CopyIndexes(this._connectionString, String.Format(this._indexesSelectScript, TableSchema, TableName));
                    _indexInitialIndex = _indexesList.Count;

                    this._indexesList.AddRange(cfk.ToList(TableSchema, TableName));

                    // Nothing was appended, so both ends become -1 and CurrentIndexesList returns
                    // an empty list.
                    if (_indexesList.Count == _indexInitialIndex)
                    {
                        _indexInitialIndex = -1;
                        _indexFinalIndex = -1;
                    }
                    else
                    {
                        _indexFinalIndex = _indexesList.Count - 1;
                    }
                }
                else
                {
                    // Cached table: the window spans its adjacent block of rows.
                    _indexInitialIndex = _indexesList.FindIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);
                    _indexFinalIndex = _indexesList.FindLastIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (cfk != null) cfk.Dispose();
            }
        }
        /// <summary>
        /// Runs the export from start to end. Trimming must come first, because the missing-list
        /// queries run per kept table, index and foreign key. SetIDs needs every list to exist, and
        /// the metadata and data files depend on the IDs, with the data read also using the
        /// CopyDataType that SetDataTypeID copies onto columns. Any exception reaches the caller
        /// and leaves the temporary files on disk.
        /// </summary>
        internal void GenerateCopyFile()
        {
            try
            {
                // Validation throws before any database or file work, so a bad path or password
                // leaves nothing behind.
                this.ValidateGeneration();
                this.StripPreLoadedLists();
                this.GetMissingLists();
                this.SetIDs();

                this.CreateMetaDataFiles();
                this.CreateDataFiles();

                // When CreateZipFile returns false, nothing is copied or deleted and the method
                // returns normally.
                if (this.CreateZipFile())
                {
                    this.FileCreationFileValue = this.FileCreationFileMaximum;

                    if (this.UseEncryption == true)
                        this.CreateEncryptedFile();

                    // Overwrites any existing destination file; the source is either the zip or
                    // the encrypted file, depending on UseEncryption.
                    File.Copy(this.OriginFinalFile, this.FinalFileLocation, true);
                    // Cleanup runs only after the copy has succeeded; DeleteTemporaryFiles
                    // swallows its own errors.
                    this.DeleteTemporaryFiles();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Sets IncludeCheckConstraints on selected tables that report existing check constraints;
        /// unselected tables are left alone. Errors are swallowed, so a select-all toggle in the UI
        /// does not throw.
        /// </summary>
        internal void SelectAllCheckConstraints(Boolean IsSelected)
        {
            try
            {
                if (this._tablesList != null)
                {
                    if (this._tablesList.Count > 0)
                    {
                        List<CopyTables> currentTableList = this._tablesList.FindAll(ctItem => ctItem.IsCheckConstraintsExisting == true && ctItem.IsSelected == true);

                        foreach (CopyTables item in currentTableList)
                        {
                            item.IncludeCheckConstraints = IsSelected;
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Same pattern for IncludeForeignKeys, limited to selected tables whose
        /// IsForeingKeyExisting flag is true.
        /// </summary>
        internal void SelectAllForeignKeys(Boolean IsSelected)
        {
            try
            {
                if (this._tablesList != null)
                {
                    if(this._tablesList.Count > 0)
                    {
                        List<CopyTables> currentTableList = this._tablesList.FindAll(ctItem => ctItem.IsForeingKeyExisting == true && ctItem.IsSelected == true);

                        foreach (CopyTables item in currentTableList)
                        {
                            item.IncludeForeignKeys = IsSelected;
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Same pattern for IncludeIndex, limited to selected tables that report indexes.
        /// </summary>
        internal void SelectAllIndexes(Boolean IsSelected)
        {
            try
            {
                if (this._tablesList != null)
                {
                    if (this._tablesList.Count > 0)
                    {
                        List<CopyTables> currentTableList = this._tablesList.FindAll(ctItem => ctItem.IsIndexesExisting == true && ctItem.IsSelected == true);

                        foreach (CopyTables item in currentTableList)
                        {
                            item.IncludeIndex = IsSelected;
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Selecting only sets IsSelected. Deselecting also clears the three Include flags, so a
        /// later select-all does not bring back indexes, foreign keys or check constraints.
        /// </summary>
        internal void SelectAllTables(Boolean IsSelected)
        {
            try
            {
                if (this._tablesList != null)
                {
                    if (this._tablesList.Count > 0)
                    {
                        foreach (CopyTables item in this._tablesList)
                        {
                            item.IsSelected = IsSelected;
                            // With the flags cleared, StripPreLoadedLists drops this table's
                            // cached indexes, foreign keys and check constraints as well.
                            if (IsSelected == false)
                            {
                                item.IncludeIndex = false;
                                item.IncludeForeignKeys = false;
                                item.IncludeCheckConstraints = false;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Each read of CurrentCheckConstraintsList builds a new range list over the same items, so
        /// setting IsSelected here changes the master entries for the current table.
        /// </summary>
        internal void SelectAllCurrentCheckConstraints(Boolean IsSelected)
        {
            try
            {
                if (this.CurrentCheckConstraintsList != null)
                {
                    if (this.CurrentCheckConstraintsList.Count > 0)
                    {
                        foreach (CopyCheckConstraints item in this.CurrentCheckConstraintsList)
                        {
                            item.IsSelected = IsSelected;
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Acts only on the foreign keys inside the window left by the last
        /// GetReferenciedForeignKeys call.
        /// </summary>
        internal void SelectAllCurrentForeignKeys(Boolean IsSelected)
        {
            try
            {
                if (this.CurrentForeignKeysList != null)
                {
                    if (this.CurrentForeignKeysList.Count > 0)
                    {
                        foreach (CopyForeignKeys item in this.CurrentForeignKeysList)
                        {
                            item.IsSelected = IsSelected;
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Acts only on the index window left by the last GetReferenciedIndex call; an empty window
        /// changes nothing.
        /// </summary>
        internal void SelectAllCurrentIndexes(Boolean IsSelected)
        {
            try
            {
                if (this.CurrentIndexesList != null)
                {
                    if (this.CurrentIndexesList.Count > 0)
                    {
                        foreach (CopyIndexes item in this.CurrentIndexesList)
                        {
                            item.IsSelected = IsSelected;
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Makes a table's foreign keys exportable. It loads them, marks every referenced table as
        /// selected and sets IncludeForeignKeys on the table itself. The table list is then
        /// replaced by a new list sorted selected-first, then by schema and table name, so anything
        /// holding the old TablesList reference must read the property again.
        /// </summary>
        internal void SetParentTables(String TableSchema, String TableName)
        {
            Int32[] referenciedIndex = null;

            try
            {
                referenciedIndex = this.GetReferenciedForeignKeys(TableSchema, TableName);

                // Inclusive loop over the returned window; when the last index is below the first,
                // the body does not run.
                for (int fkIndex = referenciedIndex[0]; fkIndex <= referenciedIndex[1]; fkIndex++)
                {
                    // Referenced tables are matched by name and must be present in _tablesList,
                    // because Find's result is used directly.
                    this._tablesList.Find(item => item.TableSchema == this._foreignKeysList[fkIndex].ReferentiedTableSchema && item.TableName == this._foreignKeysList[fkIndex].ReferentiedTableName).IsSelected = true; 
                }

                // The table passed in must also be in _tablesList for the same reason.
                this._tablesList.Find(item => item.TableSchema == TableSchema && item.TableName == TableName).IncludeForeignKeys = true;

                // Selected tables sort first (key 0 before 1), so newly selected parents move up
                // beside the tables that need them.
                this._tablesList = this._tablesList.OrderBy(first => first.IsSelected == true ? 0 : 1).ThenBy(second => second.TableSchema).ThenBy(third => third.TableName).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (referenciedIndex != null) System.GC.ReRegisterForFinalize(referenciedIndex);
            }
        }
        #endregion

        #region CREATE

        /// <summary>
        /// Reads each kept table's rows and stores them through CopyTableValues, which writes
        /// per-table output while typed values collect in the five shared stores saved at the end.
        /// It needs SetTableID and SetDataTypeID to have run, because columns are found by the
        /// table's SchemaID and TableID and every value is stored with its column's CopyDataType.
        /// </summary>
        private void CreateDataFiles()
        {
            Int32 initialIndex = -1;
            Int32 finalIndex = -1;

            Int32 index = 0;

            Int32[] ordinalPosition = null;

            CopyTableValues tableValues = null;
                        
            SqlConnection myConnection = null;
            SqlCommand myCommand = null;
            SqlDataReader myReader = null;
            
            try
            {
                // Fresh stores per run; they are passed by ref so every table adds to the same
                // five objects.
                this._binaryValues = new CopyBinaryValues();
                this._booleanValues = new CopyBooleanValues();
                this._dateTimeValues = new CopyDateTimeValues();
                this._numericValues = new CopyNumericValues();
                this._stringValues = new CopyStringValues();

                foreach (CopyTables item in this._tablesList)
                {
                    initialIndex = -1;
                    finalIndex = -1;
                    index = 0;
                    ordinalPosition = null;

                    // The header shows the table before its connection opens, so a slow query
                    // still shows which table is being read.
                    this.TableDataOfValue = String.Format("Table Data of [{0}].[{1}]:", item.TableSchema, item.TableName);

                    // Each table gets its own CopyTableValues that writes into the shared stores.
                    tableValues = new CopyTableValues(item.TableSchema, item.TableName, ref this._binaryValues, ref this._booleanValues, ref this._dateTimeValues, ref this._numericValues, ref this._stringValues);
                    
                    // The table's columns are the adjacent block between the first and last match.
                    // The same block is passed to GetColumnList and walked by both loops below,
                    // which keeps ordinalPosition aligned with it.
                    initialIndex = _tablesColumnsList.FindIndex(myItem => myItem.SchemaID == item.TableSchemaID && myItem.TableID == item.TableID);
                    finalIndex = _tablesColumnsList.FindLastIndex(myItem => myItem.SchemaID == item.TableSchemaID && myItem.TableID == item.TableID);

                    // One connection per table, closed again before that table's values are saved.
                    myConnection = new SqlConnection(this._connectionString);
                    myConnection.Open();
                    myCommand = new SqlCommand(item.GetSelectScript(CopyTablesColumns.GetColumnList(_tablesColumnsList.GetRange(initialIndex, finalIndex - initialIndex + 1))), myConnection);
                    // A timeout of 0 removes the command time limit, so large tables are not cut
                    // off.
                    myCommand.CommandTimeout = 0;
                    myReader = myCommand.ExecuteReader();

                    // The command returns two result sets: first one whose first column gives this
                    // table's row count for the bar, then the rows themselves. When the first set
                    // has no rows, the data is not read at all.
                    if (myReader.HasRows == true)
                    {
                        while (myReader.Read())
                        {
                            // The value is converted through its string form, and the bar restarts
                            // at 0 for each table.
                            this.CreatingTableDataMaximum = Convert.ToDouble(myReader.GetValue(0).ToString());
                            this.CreatingTableDataValue = 0;
                        }
                        // Advances to the second result set, which holds the table rows.
                        myReader.NextResult();
                        if (myReader.HasRows == true)
                        {
                            // One slot per column of the block. Example: if the block lists A, B,
                            // C and D and the reader returns A, C and D, the array becomes {0, -1,
                            // 1, 2}.
                            ordinalPosition = new Int32[finalIndex - initialIndex + 1];

                            foreach (CopyTablesColumns citem in _tablesColumnsList.GetRange(initialIndex, finalIndex - initialIndex + 1))
                            {
                                try
                                {
                                    // index advances for every column. When a column is not
                                    // found, its slot keeps -1 and the read loop skips it.
                                    ordinalPosition[index] = -1;
                                    ordinalPosition[index] = myReader.GetOrdinal(citem.ColumnName);
                                }
                                catch (Exception) { } //COLUMN ONLY EXISTS IN ONE TABLE, IN THE OTHER IS MISSING, JUST IGNORE
                                index++;
                            }

                            //INFORMATION
                            while (myReader.Read())
                            {
                                #region SET THE VALUES

                                // AddNewRow must come before the SetValue calls for that row.
                                tableValues.AddNewRow();

                                index = 0;
                                foreach (CopyTablesColumns citem in _tablesColumnsList.GetRange(initialIndex, finalIndex - initialIndex + 1))
                                {
                                    // Computed columns and columns missing from the result are
                                    // skipped. Values are placed by the column's OrdinalPosition,
                                    // not by the reader position.
                                    if(citem.IsComputed == false && ordinalPosition[index] > -1)
                                        tableValues.SetValue(citem.OrdinalPosition, citem.CopyDataType, myReader.GetValue(ordinalPosition[index]));

                                    index++;
                                }

                                #endregion

                                this.CreatingTableDataValue++;
                            }
                        }
                    }

                    // The reader, command and connection are released here as well as in finally,
                    // because the next iteration reuses these variables.
                    if (myReader != null)
                    {
                        myReader.Close();
                        myReader.Dispose();
                    }
                    if (myCommand != null) myCommand.Dispose();
                    if (myConnection != null)
                    {
                        myConnection.Close();
                        myConnection.Dispose();
                    }

                    // Saved after the connection is closed, so no connection stays open during
                    // file writing.
                    tableValues.Save(this._temporaryFilesPath);
                }

                this.CreatingTableDataValue = this.CreatingTableDataMaximum;     //BUGFIXING - ENSURE LAST VALUE

                // The shared stores hold data from every table and are written once, after the
                // loop.
                this._binaryValues.Save(this._temporaryFilesPath);
                this._booleanValues.Save(this._temporaryFilesPath);
                this._dateTimeValues.Save(this._temporaryFilesPath);
                this._numericValues.Save(this._temporaryFilesPath);
                this._stringValues.Save(this._temporaryFilesPath);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if(tableValues != null) tableValues.Dispose();                

                if (myReader != null)
                {
                    if(myReader.IsClosed == false)
                        myReader.Close();
                    
                    myReader.Dispose();
                }

                if (myCommand != null) myCommand.Dispose();

                if (myConnection != null)
                {
                    // Close is called only on an open connection; a broken one is just disposed.
                    if(myConnection.State != ConnectionState.Closed && myConnection.State != ConnectionState.Broken)
                        myConnection.Close();
                    
                    myConnection.Dispose();
                }

                System.GC.ReRegisterForFinalize(initialIndex);
                System.GC.ReRegisterForFinalize(finalIndex);
                System.GC.ReRegisterForFinalize(index);

                if (ordinalPosition != null) System.GC.ReRegisterForFinalize(ordinalPosition);
            }
        }
        /// <summary>
        /// Writes metadata into the temporary directory: whole-list files for types, assemblies,
        /// type-assembly links, schemas and tables, then per-table files for columns, indexes,
        /// foreign keys, index columns, foreign key columns, primary keys, function dependencies
        /// with their code, and check constraints. Per-table rows are found by SchemaID and
        /// TableID, so SetIDs must have run.
        /// </summary>
        private void CreateMetaDataFiles()
        {
            Int32 recordIndex = -1;
            Int32 recordLastIndex = -1;

            List<CopyFunctionCode> currentFunctionCodeList = null;

            try
            {
                // Creates the directory that CreateZipFile later compresses.
                if (Directory.Exists(this._temporaryFilesPath) == false)
                    Directory.CreateDirectory(this._temporaryFilesPath);

                // Each whole-list save is shown as a single 0-to-1 step.
                this.CreatingMetaDataFilesDataTypeMaximum = 1;
                this.CreatingMetaDataFilesDataTypeValue = 0;
                DataType.Save(this._typeList, this._temporaryFilesPath);
                this.CreatingMetaDataFilesDataTypeValue = 1;

                this.CreatingMetaDataFilesAssemblyMaximum = 1;
                this.CreatingMetaDataFilesAssemblyValue = 0;
                CopyAssemblies.Save(this._assemblyList, this._temporaryFilesPath);
                this.CreatingMetaDataFilesAssemblyValue = 1;

                this.CreatingMetaDataFilesAssemblyXDataTypeMaximum = 1;
                this.CreatingMetaDataFilesAssemblyXDataTypeValue = 0;
                CopyDataTypeAssembly.Save(this._dataTypeAssemblyList, this._temporaryFilesPath);
                this.CreatingMetaDataFilesAssemblyXDataTypeValue = 1;

                this.CreatingMetaDataFilesSchemaMaximum = 1;
                this.CreatingMetaDataFilesSchemaValue = 0;
                Schema.Save(this._schemaList, this._temporaryFilesPath);
                this.CreatingMetaDataFilesSchemaValue = 1;

                this.CreatingMetaDataFilesTableMaximum = 1;
                this.CreatingMetaDataFilesTableValue = 0;
                CopyTables.Save(this._tablesList, this._temporaryFilesPath);
                this.CreatingMetaDataFilesTableValue = 1;

                // Every per-table bar below takes the table count as its Maximum.
                this.CreatingMetaDataFilesTableColumnsMaximum = _tablesList.Count;
                this.CreatingMetaDataFilesTableColumnsValue = 0;

                this.CreatingMetaDataFilesIndexMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                this.CreatingMetaDataFilesIndexValue = 0;

                this.CreatingMetaDataFilesForeignKeyMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                this.CreatingMetaDataFilesForeignKeyValue = 0;

                this.CreatingMetaDataFilesIndexColumnsMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                this.CreatingMetaDataFilesIndexColumnsValue = 0;

                this.CreatingMetaDataFilesForeignKeyColumnsMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                this.CreatingMetaDataFilesForeignKeyColumnsValue = 0;

                this.CreatingMetaDataFilesPrimaryKeyMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                this.CreatingMetaDataFilesPrimaryKeyValue = 0;

                this.CreatingMetaDataFilesPrimaryKeyMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                this.CreatingMetaDataFilesPrimaryKeyValue = 0;

                this.CreatingMetaDataTableFunctionDependenciesMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                this.CreatingMetaDataTableFunctionDependenciesValue = 0;

                this.CreatingMetaDataFilesCheckConstraintMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                this.CreatingMetaDataFilesCheckConstraintValue = 0;

                foreach (CopyTables ct in this._tablesList)
                {
                    recordIndex = -1;
                    recordLastIndex = -1;

                    // The first and last match bound the table's block. GetRange with last - first
                    // + 1 items relies on the table's rows being adjacent, which holds because
                    // each list was appended one table, index or foreign key at a time. Example:
                    // first 4 and last 6 saves 3 rows.
                    recordIndex = _tablesColumnsList.FindIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    recordLastIndex = _tablesColumnsList.FindLastIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if (recordIndex > -1 && recordLastIndex > -1)
                        CopyTablesColumns.Save(this._tablesColumnsList.GetRange(recordIndex, recordLastIndex - recordIndex + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);
                    // Steps even when no range was saved, so the bar reaches the table count.
                    this.CreatingMetaDataFilesTableColumnsValue++;

                    recordIndex = _indexesList.FindIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    recordLastIndex = _indexesList.FindLastIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if (recordIndex > -1 && recordLastIndex > -1)
                        CopyIndexes.Save(this._indexesList.GetRange(recordIndex, recordLastIndex - recordIndex + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);
                    this.CreatingMetaDataFilesIndexValue++;

                    recordIndex = _foreignKeysList.FindIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    recordLastIndex = _foreignKeysList.FindLastIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if (recordIndex > -1 && recordLastIndex > -1)
                        CopyForeignKeys.Save(this._foreignKeysList.GetRange(recordIndex, recordLastIndex - recordIndex + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);
                    this.CreatingMetaDataFilesForeignKeyValue++;

                    recordIndex = _indexesColumnsList.FindIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    recordLastIndex = _indexesColumnsList.FindLastIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if (recordIndex > -1 && recordLastIndex > -1)
                        CopyIndexesColumns.Save(this._indexesColumnsList.GetRange(recordIndex, recordLastIndex - recordIndex + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);
                    this.CreatingMetaDataFilesIndexColumnsValue++;

                    recordIndex = _foreignKeysColumnsList.FindIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    recordLastIndex = _foreignKeysColumnsList.FindLastIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if (recordIndex > -1 && recordLastIndex > -1)
                        CopyForeignKeysColumns.Save(this._foreignKeysColumnsList.GetRange(recordIndex, recordLastIndex - recordIndex + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);
                    this.CreatingMetaDataFilesForeignKeyColumnsValue++;

                    recordIndex = _primaryKeyList.FindIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    recordLastIndex = _primaryKeyList.FindLastIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if (recordIndex > -1 && recordLastIndex > -1)
                        CopyPrimaryKey.Save(this._primaryKeyList.GetRange(recordIndex, recordLastIndex - recordIndex + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);
                    this.CreatingMetaDataFilesPrimaryKeyValue++;

                    // Dependencies are matched on TableSchemaID and TableID, the fields
                    // SetSchemaID and SetTableID fill on them.
                    recordIndex = _tableFunctionDependenciesList.FindIndex(item => item.TableSchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    recordLastIndex = _tableFunctionDependenciesList.FindLastIndex(item => item.TableSchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if (recordIndex > -1 && recordLastIndex > -1)
                    {
                        CopyTableFunctionDependencies.Save(this._tableFunctionDependenciesList.GetRange(recordIndex, recordLastIndex - recordIndex + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);

                        // One list object is reused across tables; Clear drops the previous
                        // table's code rows before this table's are collected.
                        if (currentFunctionCodeList == null)
                            currentFunctionCodeList = new List<CopyFunctionCode>();
                        else
                            currentFunctionCodeList.Clear();

                        // Walks this table's dependencies in list order, so the saved code rows
                        // follow the dependency order.
                        foreach (CopyTableFunctionDependencies ctfd in this._tableFunctionDependenciesList.FindAll(item => item.TableSchemaID == ct.TableSchemaID && item.TableID == ct.TableID))
                        {
                            // Function code is found by TableFunctionDependencyID. Each dependency
                            // has its own code row, so shared functions keep every ID.
                            currentFunctionCodeList.Add(this._functionCodeList.Find(fcItem => fcItem.TableFunctionDependencyID == ctfd.TableFunctionDependencyID));
                        }

                        if (recordIndex > -1 && recordLastIndex > -1)
                            CopyFunctionCode.Save(currentFunctionCodeList, this._temporaryFilesPath, ct.TableSchema, ct.TableName);
                    }
                    this.CreatingMetaDataTableFunctionDependenciesValue++;

                    // Check constraints use SchemaID and TableID, which SetTableID copies onto
                    // them by name.
                    recordIndex = _checkConstraintsList.FindIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    recordLastIndex = _checkConstraintsList.FindLastIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if (recordIndex > -1 && recordLastIndex > -1)
                        CopyCheckConstraints.Save(this._checkConstraintsList.GetRange(recordIndex, recordLastIndex - recordIndex + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);
                    this.CreatingMetaDataFilesCheckConstraintValue++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                System.GC.ReRegisterForFinalize(recordIndex);
                System.GC.ReRegisterForFinalize(recordLastIndex);
                if (currentFunctionCodeList != null) System.GC.ReRegisterForFinalize(currentFunctionCodeList);
            }
        }
        /// <summary>
        /// Prepares the save dialog without showing it: two filters for the unencrypted .mmc and
        /// encrypted .mec formats, the desktop as the starting folder and the default location as
        /// the file name.
        /// </summary>
        private void CreateSaveFileDialog()
        {
            try
            {
                this._saveFileDialog = new SaveFileDialog();
                this._saveFileDialog.Filter = "Fabrikam Copy File (*.mmc)|*.mmc|Fabrikam Encrypted Copy File (*.mec)|*.mec";
                this._saveFileDialog.Title = "Select the Location";
                this._saveFileDialog.InitialDirectory = Constants.DesktopPath;
                // A full path is stored here; the view reads the dialog through the SaveFileDialog
                // property.
                this._saveFileDialog.FileName = this._finalFileLocation;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Builds the default output path on the desktop, always ending in .mmc. Database name
        /// first (Sales gives Sales.mmc), otherwise schema and table (dbo and Orders give
        /// dbo_Orders.mmc), otherwise Copy_File.mmc.
        /// </summary>
        private void CreateFinalFileNameExample()
        {
            try
            {
                if (String.IsNullOrEmpty(this._database) == false)
                    this._finalFileLocation = Path.Combine(Constants.DesktopPath, String.Format("{0}.mmc", this._database));
                else
                {
                    // Both the schema and the table name are needed; with only one of them, the
                    // fixed name is used.
                    if (String.IsNullOrEmpty(this._tableSchema) == false && String.IsNullOrEmpty(this._tableName) == false)
                        this._finalFileLocation = Path.Combine(Constants.DesktopPath, String.Format("{0}_{1}.mmc", this._tableSchema, this._tableName));
                    else
                        this._finalFileLocation = Path.Combine(Constants.DesktopPath , "Copy_File.mmc");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Only computes the path; the directory itself is created by CreateMetaDataFiles.
        /// </summary>
        private void CreateTemporaryDirectory()
        {
            try
            {
                this._temporaryFilesPath = Path.Combine(Constants.TemporaryPath, String.Format("Copy_{0:yyyy-MM-dd_HH-mm-ss-fff}", this._currentTime));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Compresses the temporary directory into CompressedZipFile and returns the compressor's
        /// result. During the run the status event switches the file bar to file counts, and
        /// afterwards the bar is set back to 1 of 1.
        /// </summary>
        private Boolean CreateZipFile()
        {
            Boolean returnValue = false;
            ZipCompressor zipCompressor = null;

            try
            {
                this.FileCreationFileMaximum = 1;
                this.FileCreationFileValue = 0;

                zipCompressor = new ZipCompressor();
                zipCompressor.CompressionStatus += new ZipCompressor.CompressionStatusEvent(this.OnCompressionStatus);
                // The handler is attached before Compress, so every status event raised during
                // compression reaches OnCompressionStatus.
                returnValue = zipCompressor.Compress(this._temporaryFilesPath, this.CompressedZipFile, Convert.ToInt32(this.CompressLevel), true, true);

                // The Value is set before the Maximum, so a larger file count left by the events
                // is replaced only after the bar is full.
                this.FileCreationFileValue = 1;
                this.FileCreationFileMaximum = 1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (zipCompressor != null) zipCompressor.Dispose();
            }

            return returnValue;
        }
        /// <summary>
        /// Encrypts the zip into OriginFinalFile, which is the .mec path because its only caller
        /// runs it when UseEncryption is true. The zip is kept and later removed by
        /// DeleteTemporaryFiles.
        /// </summary>
        private void CreateEncryptedFile()
        {
            Encrypter encrypter = null;

            try
            {
                this.FileCreationEncryptionMaximum = 1;
                this.FileCreationEncryptionValue = 0;

                encrypter = new Encrypter();
                encrypter.EncryptionStatus += new Encrypter.EncryptionStatusEvent(this.OnEncryptionStatus);
                // The password is passed as entered; ValidateGeneration trims it only to measure
                // its length.
                encrypter.EncryptFile(this.CompressedZipFile, this.OriginFinalFile, this.EncryptionPassword);
                
                this.FileCreationEncryptionValue = 1;
                this.FileCreationEncryptionMaximum = 1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (encrypter != null) encrypter.Dispose();
            }
        }
        #endregion

        #region DELETE
        /// <summary>
        /// Removes the temporary directory with its contents, the zip and, when encrypting, the
        /// temporary .mec. Unencrypted runs skip the third step because OriginFinalFile is then the
        /// zip path, already deleted. Errors are swallowed because the copy to FinalFileLocation
        /// has already happened.
        /// </summary>
        private void DeleteTemporaryFiles()
        {
            try
            {
                if (Directory.Exists(this._temporaryFilesPath) == true)
                    Directory.Delete(this._temporaryFilesPath, true);

                if (File.Exists(this.CompressedZipFile) == true)
                    File.Delete(this.CompressedZipFile);

                // UseEncryption is read again here, so it must not change between the copy and
                // this call.
                if (this.UseEncryption == true)
                {
                    if (File.Exists(this.OriginFinalFile) == true)
                        File.Delete(this.OriginFinalFile);
                }
            }
            catch(Exception) { }
        }
        #endregion

        /// <summary>
        /// FORCES ALL WINDOWS MESSAGES TO BE PROCESSED.
        /// </summary>
        private void DoEvents()
        {
            // Exceptions from the message pump are discarded, so a progress update cannot stop the
            // export.
            try
            {
                Application.DoEvents();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs after trimming, so the queries cover only kept tables, indexes and foreign keys.
        /// Every list it fills is rebuilt from empty, so a second call replaces the lists instead
        /// of appending to them.
        /// </summary>
        private void GetMissingLists()
        {
            try
            {
                this.GetTableColumnList();
                this.GetTableFunctionDependenciesList();
                this.GetIndexesColumnList();
                this.GetForeignKeysColumnList();
                this.GetPrimaryKeyList();
                this.GetAssembliesList();
                this.GetDataTypeAssemblyList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// One assembly query, run with no table filter, replaces _assemblyList.
        /// </summary>
        private void GetAssembliesList()
        {
            CopyAssemblies acItem = null;

            try
            {
                this.MissingMetaDataAssembliesMaximum = 1;
                this.MissingMetaDataAssembliesValue = 0;

                acItem = new CopyAssemblies(this._connectionString, this._assemblyScript);
                this._assemblyList = acItem.ToList();

                this.MissingMetaDataAssembliesValue = 1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (acItem != null) acItem.Dispose();
            }
        }
        /// <summary>
        /// One query for the data type assembly links; the IDs are filled in later by SetDataTypeID
        /// and SetAssemblyID.
        /// </summary>
        private void GetDataTypeAssemblyList()
        {
            CopyDataTypeAssembly cdtaItem = null;

            try
            {
                this.MissingMetaDataAssembliesDataMaximum = 1;
                this.MissingMetaDataAssembliesDataValue = 0;

                cdtaItem = new CopyDataTypeAssembly(this._connectionString, this._dataTypeAssemblyScript);
                this._dataTypeAssemblyList = cdtaItem.ToList();

                this.MissingMetaDataAssembliesDataValue = 1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (cdtaItem != null) cdtaItem.Dispose();
            }
        }
        /// <summary>
        /// One query per kept foreign key, identified by schema, table and foreign key name,
        /// reusing one loader object for all of them.
        /// </summary>
        private void GetForeignKeysColumnList()
        {
            CopyForeignKeysColumns fkcItem = null;

            try
            {
                this.MissingMetaDataForeignKeysColumnsMaximum = _foreignKeysList.Count;
                this.MissingMetaDataForeignKeysColumnsValue = 0;

                fkcItem = new CopyForeignKeysColumns(this._connectionString, this._foreignKeysColumnsSelectScript);
                this._foreignKeysColumnsList = new List<CopyForeignKeysColumns>();

                foreach (CopyForeignKeys fk in this._foreignKeysList)
                {
                    this._foreignKeysColumnsList.AddRange(fkcItem.ToList(fk.TableSchema, fk.TableName, fk.ForeignKeyName));
                    this.MissingMetaDataForeignKeysColumnsValue++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (fkcItem != null) fkcItem.Dispose();
            }
        }
        /// <summary>
        /// One query per kept index, identified by schema, table and index name; an empty index
        /// list leaves an empty column list.
        /// </summary>
        private void GetIndexesColumnList()
        {
            CopyIndexesColumns icItem = null;

            try
            {
                this.MissingMetaDataIndexesColumnsMaximum = _indexesList.Count;
                this.MissingMetaDataIndexesColumnsValue = 0;

                icItem = new CopyIndexesColumns(this._connectionString, this._indexesColumnsSelectScript);
                this._indexesColumnsList = new List<CopyIndexesColumns>();

                foreach (CopyIndexes ti in this._indexesList)
                {
                    this._indexesColumnsList.AddRange(icItem.ToList(ti.TableSchema, ti.TableName, ti.IndexName));
                    this.MissingMetaDataIndexesColumnsValue++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (icItem != null) icItem.Dispose();
            }
        }

        /// <summary>
        /// One primary key query per kept table; a table without a primary key simply adds no rows.
        /// </summary>
        private void GetPrimaryKeyList()
        {
            CopyPrimaryKey cpkItem = null;

            try
            {
                this.MissingMetaDataPrimaryKeysMaximum = _tablesList.Count;
                this.MissingMetaDataPrimaryKeysValue = 0;

                cpkItem = new CopyPrimaryKey(this._connectionString, this._primaryKeySelectScript);
                this._primaryKeyList = new List<CopyPrimaryKey>();

                foreach (CopyTables ti in this._tablesList)
                {
                    this._primaryKeyList.AddRange(cpkItem.ToList(ti.TableSchema, ti.TableName));
                    this.MissingMetaDataPrimaryKeysValue++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (cpkItem != null) cpkItem.Dispose();
            }
        }

        /// <summary>
        /// One column query per kept table; rows are appended per table, which CreateDataFiles and
        /// CreateMetaDataFiles depend on for their range lookups.
        /// </summary>
        private void GetTableColumnList()
        {
            CopyTablesColumns ctcItem = null;

            try
            {
                this.MissingMetaDataTableColumnsMaximum = _tablesList.Count;
                this.MissingMetaDataTableColumnsValue = 0;
                
                ctcItem = new CopyTablesColumns(this._connectionString, this._tablesColumnsSelectScript);
                this._tablesColumnsList = new List<CopyTablesColumns>();

                foreach (CopyTables ti in this._tablesList)
                {
                    this._tablesColumnsList.AddRange(ctcItem.ToList(ti.TableSchema, ti.TableName));
                    this.MissingMetaDataTableColumnsValue++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (ctcItem != null) ctcItem.Dispose();
            }
        }
        /// <summary>
        /// Works in two passes: one dependency query per table, then one GetFunctionCode call per
        /// dependency added in the same order. Position is the only link between the two lists
        /// until SetTableFunctionDependenciesID copies the IDs across.
        /// </summary>
        private void GetTableFunctionDependenciesList()
        {
            CopyTableFunctionDependencies ctfdItem = null;
            CopyFunctionCode fcItem = null;
            Int32 currentDependencyListCount = 0;
            
            try
            {
                this.MissingTableFunctionDependenciesMaximum = _tablesList.Count;
                this.MissingTableFunctionDependenciesValue = 0;

                ctfdItem = new CopyTableFunctionDependencies(this._connectionString, this._tableFunctionDependenciesScript);
                this._tableFunctionDependenciesList = new List<CopyTableFunctionDependencies>();

                foreach (CopyTables table in this._tablesList)
                {
                    this._tableFunctionDependenciesList.AddRange(ctfdItem.ToList(table.TableSchema, table.TableName));

                    // Compares against the count after the previous table, so a change means this
                    // table added rows. Example: if the count reads 2, 2, 3 after tables one to
                    // three, the Maximum grows at tables one and three.
                    if (currentDependencyListCount != this._tableFunctionDependenciesList.Count)
                    {
                        currentDependencyListCount = this._tableFunctionDependenciesList.Count;
                        this.MissingTableFunctionDependenciesMaximum++;
                    }

                    this.MissingTableFunctionDependenciesValue++;
                }

                // Rebuilt from empty, so its length equals the number of dependencies gathered
                // above.
                this._functionCodeList = new List<CopyFunctionCode>();
                fcItem = new CopyFunctionCode(this._connectionString);

                // Code is requested by the function's schema and name.
                foreach (CopyTableFunctionDependencies cfItem in this._tableFunctionDependenciesList)
                {
                    this._functionCodeList.Add(fcItem.GetFunctionCode(cfItem.FunctionSchema, cfItem.FunctionName));
                    this.MissingTableFunctionDependenciesValue++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (ctfdItem != null) ctfdItem.Dispose();
                if (fcItem != null) fcItem.Dispose();
            }
        }

        /// <summary>
        /// LOADS ALL LISTS NEEDED
        /// </summary>
        private void LoadLists()
        {
            // Schemas and types are loaded before tables, in the same order as the calls below.
            try
            {
                this.LoadSchemaList();
                this.LoadTypeList();
                this.LoadTablesList();
            }
            catch (Exception ex)
            {
                throw ex;
            }        
        }
        private void LoadSchemaList()
        {
            Schema s = null;

            try
            {
                s = new Schema(this._connectionString, this._schemaScript);
                this.SchemaList = s.ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (s != null) s.Dispose();
            }
        }
        /// <summary>
        /// Loads the tables offered for selection, optionally passing a script built from the
        /// constructor's schema and table name.
        /// </summary>
        private void LoadTablesList()
        {
            CopyTables t = null;
            String tableSelect = null;

            try
            {
                t = new CopyTables(this._connectionString, this._tablesSelectScript);

                // Either name alone is enough to build the script; an empty string, not null, is
                // passed when neither is set.
                if (String.IsNullOrEmpty(this._tableSchema) == false || String.IsNullOrEmpty(this._tableName) == false)
                    tableSelect = CopyTables.GetSelectedTableInserScript(this._tableSchema, this._tableName);
                else
                    tableSelect = "";

                this._tablesList = t.ToList(tableSelect);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (t != null) t.Dispose();
                if (tableSelect != null) System.GC.ReRegisterForFinalize(tableSelect);
            }
        }
        /// <summary>
        /// Loads every data type the type script returns; SetDataTypeID later maps them onto
        /// columns.
        /// </summary>
        private void LoadTypeList()
        {
            DataType dt = null;

            try
            {
                dt = new DataType(this._connectionString, this._typeScript);
                this._typeList = dt.ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if(dt != null) dt.Dispose();
            }
        }

        /// <summary>
        /// Called by the compressor with the current file number and the file count, which replace
        /// the 0-to-1 range CreateZipFile set. Errors are ignored so a progress failure cannot stop
        /// compression.
        /// </summary>
        private void OnCompressionStatus(Int32 CurrentFile, Int32 FileQuantity)
        {
            try
            {
                this.FileCreationFileMaximum = FileQuantity;
                this.FileCreationFileValue = CurrentFile;
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Called by the encrypter with bytes processed and total bytes; a failed update is
        /// ignored.
        /// </summary>
        private void OnEncryptionStatus(Int64 CurrentBytesRed, Int64 TotalBytes)
        {
            try
            {
                this.FileCreationEncryptionMaximum = TotalBytes;
                this.FileCreationEncryptionValue = CurrentBytesRed;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// The order is a dependency chain. SetSchemaID gives tables their TableSchemaID and types
        /// their DataTypeSchemaID; SetDataTypeID and SetTableID copy those on; SetColumnID,
        /// SetIndexID and SetForeignKeysID then match on the SchemaID and TableID values SetTableID
        /// wrote.
        /// </summary>
        private void SetIDs()
        {
            try
            {
                this.SetSchemaID();
                this.SetDataTypeID();
                this.SetAssemblyID();
                this.SetTableID();
                this.SetColumnID();
                this.SetTableFunctionDependenciesID();
                this.SetIndexID();
                this.SetForeignKeysID();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Links each type-assembly row to its assembly by name; rows with no matching assembly
        /// keep whatever AssemblyID they already had.
        /// </summary>
        private void SetAssemblyID()
        {
            try
            {
                this.MetaDataRefrencesAssemblyIDMaximum = _assemblyList.Count;
                this.MetaDataRefrencesAssemblyIDValue = 0;
                
                foreach(CopyAssemblies ca in this._assemblyList)
                {
                    foreach(CopyDataTypeAssembly cdta in this._dataTypeAssemblyList.FindAll(item => item.AssemblyName == ca.AssemblyName))
                    {
                        cdta.AssemblyID = ca.AssemblyID;
                    }

                    this.MetaDataRefrencesAssemblyIDValue++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// For each column, stamps its ColumnID onto primary key rows, index column rows and
        /// foreign key column rows with the same table and column name. FindAll scans whole lists,
        /// so the cost grows with the number of columns times the sizes of those lists.
        /// </summary>
        private void SetColumnID()
        {
            try
            {
                this.MetaDataRefrencesColumnIDMaximum = _tablesColumnsList.Count;
                this.MetaDataRefrencesColumnIDValue = 0;
                
                foreach (CopyTablesColumns ctc in this._tablesColumnsList)
                {
                    //COLUMNS BELONG TO PRIMARY_KEYS, INDEX_COLUMNS, FOREIGN_KEY_COLUMNS
                    foreach (CopyPrimaryKey cpk in this._primaryKeyList.FindAll(item => item.SchemaID == ctc.SchemaID && item.TableID == ctc.TableID && item.ColumnName == ctc.ColumnName))
                    {
                        cpk.ColumnID = ctc.ColumnID;
                    }
                    foreach (CopyIndexesColumns ci in this._indexesColumnsList.FindAll(item => item.SchemaID == ctc.SchemaID && item.TableID == ctc.TableID && item.ColumnName == ctc.ColumnName))
                    {
                        ci.ColumnID = ctc.ColumnID;
                    }
                    foreach (CopyForeignKeysColumns cfk in this._foreignKeysColumnsList.FindAll(item => item.SchemaID == ctc.SchemaID && item.TableID == ctc.TableID && item.ColumnName == ctc.ColumnName))
                    {
                        cfk.ColumnID = ctc.ColumnID;
                    }
                    // The referenced side is linked too: foreign key column rows pointing at this
                    // column get it as ReferentiedColumnID.
                    foreach (CopyForeignKeysColumns cfk in this._foreignKeysColumnsList.FindAll(item => item.ReferentiedSchemaID == ctc.SchemaID && item.ReferentiedTableID == ctc.TableID && item.ReferentiedColumnName == ctc.ColumnName))
                    {
                        cfk.ReferentiedColumnID = ctc.ColumnID;
                    }

                    this.MetaDataRefrencesColumnIDValue++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Matches on type name and schema name. The CopyDataType copied here decides how
        /// CreateDataFiles stores each column's values, and DataTypeSchemaID comes from
        /// SetSchemaID, which must run first.
        /// </summary>
        private void SetDataTypeID()
        {
            try
            {
                this.MetaDataRefrencesDataTypeIDMaximum = _typeList.Count;
                this.MetaDataRefrencesDataTypeIDValue = 0;
                
                foreach (DataType t in this._typeList)
                {
                    foreach (CopyTablesColumns ctc in this._tablesColumnsList.FindAll(item => item.DataTypeName == t.DataTypeName && item.DataTypeSchemaName == t.DataTypeSchema))
                    {
                        ctc.DataTypeSchemaID = t.DataTypeSchemaID;
                        ctc.DataTypeID = t.DataTypeID;
                        ctc.CopyDataType = t.CopyDataType;
                    }
                    foreach (CopyDataTypeAssembly cdta in this._dataTypeAssemblyList.FindAll(item => item.DataTypeName == t.DataTypeName && item.DataTypeSchemaName == t.DataTypeSchema))
                    {
                        cdta.DataTypeSchemaID = t.DataTypeSchemaID;
                        cdta.DataTypeID = t.DataTypeID;
                    }

                    this.MetaDataRefrencesDataTypeIDValue++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Column rows are matched on both ends' schema and table IDs plus the key name, so this
        /// depends on SetTableID having filled both pairs on both lists.
        /// </summary>
        private void SetForeignKeysID()
        {
            try
            {
                this.MetaDataRefrencesForeignKeyIDMaximum = _foreignKeysList.Count;
                this.MetaDataRefrencesForeignKeyIDValue = 0;
                
                foreach (CopyForeignKeys cfk in this._foreignKeysList)
                {
                    foreach (CopyForeignKeysColumns cfkc in this._foreignKeysColumnsList.FindAll(item => item.SchemaID == cfk.SchemaID && item.TableID == cfk.TableID && item.ReferentiedSchemaID == cfk.ReferentiedSchemaID && item.ReferentiedTableID == cfk.ReferentiedTableID && item.ForeignKeyName == cfk.ForeignKeyName))
                    {
                        cfkc.ForeignKeyID = cfk.ForeignKeyID;
                    }

                    this.MetaDataRefrencesForeignKeyIDValue++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Index column rows are matched on SchemaID, TableID and IndexName, all set by SetTableID,
        /// and receive the index's IndexID.
        /// </summary>
        private void SetIndexID()
        {
            try
            {
                this.MetaDataRefrencesIndexIDMaximum = _indexesList.Count;
                this.MetaDataRefrencesIndexIDValue = 0;
                
                foreach (CopyIndexes ci in this._indexesList)
                {
                    foreach (CopyIndexesColumns cic in this._indexesColumnsList.FindAll(item => item.SchemaID == ci.SchemaID && item.TableID == ci.TableID && item.IndexName == ci.IndexName))
                    {
                        cic.IndexID = ci.IndexID;
                    }

                    this.MetaDataRefrencesIndexIDValue++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Matching is by schema name. Tables, types, both sides of each dependency and function
        /// code rows each receive the SchemaID of their schema.
        /// </summary>
        private void SetSchemaID()
        {
            try
            {
                this.MetaDataRefrencesSchemaIDMaximum = _schemaList.Count;
                this.MetaDataRefrencesSchemaIDValue = 0;
                
                foreach (Schema s in this._schemaList)
                {
                    foreach (CopyTables ct in this._tablesList.FindAll(item => item.TableSchema == s.SchemaName))
                    {
                        ct.TableSchemaID = s.SchemaID;
                    }
                    foreach (DataType dt in this._typeList.FindAll(item => item.DataTypeSchema == s.SchemaName))
                    {
                        dt.DataTypeSchemaID = s.SchemaID;
                    }
                    // A dependency receives the table's schema ID here and the function's schema
                    // ID in the next loop.
                    foreach (CopyTableFunctionDependencies ctfd in this._tableFunctionDependenciesList.FindAll(item => item.TableSchema == s.SchemaName))
                    {
                        ctfd.TableSchemaID = s.SchemaID;
                    }
                    foreach (CopyTableFunctionDependencies ctfd in this._tableFunctionDependenciesList.FindAll(item => item.FunctionSchema == s.SchemaName))
                    {
                        ctfd.FunctionSchemaID = s.SchemaID;
                    }

                    foreach (CopyFunctionCode fc in this._functionCodeList.FindAll(item => item.FunctionSchema == s.SchemaName))
                    {
                        fc.FunctionSchemaID = s.SchemaID;
                    }
                    this.MetaDataRefrencesSchemaIDValue++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Name-based join from each kept table to every child list, copying the table's
        /// TableSchemaID and TableID. Foreign keys and foreign key columns are also stamped on
        /// their referenced side when the referenced table is in the list.
        /// </summary>
        private void SetTableID()
        {
            try
            {
                this.MetaDataRefrencesTableIDMaximum = _tablesList.Count;
                this.MetaDataRefrencesTableIDValue = 0;
                
                foreach (CopyTables ct in this._tablesList)
                {
                    foreach (CopyIndexes ci in this._indexesList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {
                        ci.SchemaID = ct.TableSchemaID;
                        ci.TableID = ct.TableID;
                    }
                    foreach (CopyForeignKeys cfk in this._foreignKeysList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {
                        cfk.SchemaID = ct.TableSchemaID;
                        cfk.TableID = ct.TableID;
                    }
                    // Referenced pairs are set only when the parent table was kept;
                    // SetParentTables is the way to make sure it is.
                    foreach (CopyForeignKeys cfk in this._foreignKeysList.FindAll(item => item.ReferentiedTableSchema == ct.TableSchema && item.ReferentiedTableName == ct.TableName))
                    {
                        cfk.ReferentiedSchemaID = ct.TableSchemaID;
                        cfk.ReferentiedTableID = ct.TableID;
                    }
                    foreach (CopyCheckConstraints ccc in this._checkConstraintsList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {
                        ccc.SchemaID = ct.TableSchemaID;
                        ccc.TableID = ct.TableID;
                    }
                    foreach (CopyPrimaryKey cpk in this._primaryKeyList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {
                        cpk.SchemaID = ct.TableSchemaID;
                        cpk.TableID = ct.TableID;
                    }
                    foreach (CopyTablesColumns ctc in this._tablesColumnsList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {
                        ctc.SchemaID = ct.TableSchemaID;
                        ctc.TableID = ct.TableID;
                    }
                    foreach (CopyIndexesColumns cic in this._indexesColumnsList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {
                        cic.SchemaID = ct.TableSchemaID;
                        cic.TableID = ct.TableID;
                    }
                    foreach (CopyForeignKeysColumns cfkc in this._foreignKeysColumnsList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {
                        cfkc.SchemaID = ct.TableSchemaID;
                        cfkc.TableID = ct.TableID;
                    }
                    foreach (CopyForeignKeysColumns cfkc in this._foreignKeysColumnsList.FindAll(item => item.ReferentiedTableSchema == ct.TableSchema && item.ReferentiedTableName == ct.TableName))
                    {
                        cfkc.ReferentiedSchemaID = ct.TableSchemaID;
                        cfkc.ReferentiedTableID = ct.TableID;
                    }
                    foreach (CopyTableFunctionDependencies ctfd in this._tableFunctionDependenciesList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {
                        ctfd.TableSchemaID = ct.TableSchemaID;
                        ctfd.TableID = ct.TableID;
                    }
                    foreach (CopyCheckConstraints ccc in this._checkConstraintsList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {
                        ccc.SchemaID = ct.TableSchemaID;
                        ccc.TableID = ct.TableID;
                    }

                    this.MetaDataRefrencesTableIDValue++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Relies on _functionCodeList having one entry per dependency in the same order, which
        /// holds because GetTableFunctionDependenciesList adds exactly one code row for each
        /// dependency.
        /// </summary>
        private void SetTableFunctionDependenciesID()
        {
            try
            {
                this.MetaDataTableFunctionDependenciesIDMaximum = _tableFunctionDependenciesList.Count;
                this.MetaDataTableFunctionDependenciesIDValue = 0;
                Int32 codePosition = 0;
                
                foreach (CopyTableFunctionDependencies ctfd in this._tableFunctionDependenciesList)
                {
                    // The code row at the same position was fetched for this dependency in
                    // GetTableFunctionDependenciesList, so it receives this dependency's ID.
                    this._functionCodeList[codePosition].TableFunctionDependencyID = ctfd.TableFunctionDependencyID;
                    codePosition++;

                    this.MetaDataTableFunctionDependenciesIDValue++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Trims the preloaded lists to what will be exported, in four passes that match the bar's
        /// Maximum of 4. Unselected tables are dropped first. Then for indexes, foreign keys and
        /// check constraints, items of tables with the Include flag are loaded if not yet cached,
        /// unselected items are dropped, and all items of kept tables without the flag are dropped.
        /// Nothing happens when the table list is null.
        /// </summary>
        private void StripPreLoadedLists()
        {
            try
            {
                if (this._tablesList != null)
                {
                    this.MinimizingMetaDataMaximum = 4;
                    this.MinimizingMetaDataValue = 0;

                    // Tables are removed first, so the later passes only load items for kept
                    // tables.
                    this._tablesList.RemoveAll(item => item.IsSelected == false);
                    this.MinimizingMetaDataValue++;


                    foreach (CopyTables ct in this._tablesList.FindAll(item => item.IncludeIndex == true))
                    {
                        // Loads lazily: tables whose indexes were already shown keep their cached
                        // entries and the user's selection.
                        this.GetReferenciedIndex(ct.TableSchema, ct.TableName);
                    }
                    if (this._indexesList != null)
                        this._indexesList.RemoveAll(item => item.IsSelected == false);
                    else
                        this._indexesList = new List<CopyIndexes>();

                    if (this._indexesList != null)
                    {
                        // Indexes of kept tables with IncludeIndex off are removed even if they
                        // were selected individually.
                        foreach (CopyTables ct in this._tablesList.FindAll(item => item.IncludeIndex == false))
                        {
                            this._indexesList.RemoveAll(iItem => iItem.TableSchema == ct.TableSchema && iItem.TableName == ct.TableName);
                        }
                    }
                    this.MinimizingMetaDataValue++;


                    // GetReferenciedForeignKeys also moves the foreign key window, which
                    // CurrentForeignKeysList reads afterwards.
                    foreach (CopyTables ct in this._tablesList.FindAll(item => item.IncludeForeignKeys == true))
                    {
                        this.GetReferenciedForeignKeys(ct.TableSchema, ct.TableName);
                    }
                    if (this._foreignKeysList != null)
                        this._foreignKeysList.RemoveAll(item => item.IsSelected == false);
                    else
                        this._foreignKeysList = new List<CopyForeignKeys>();
                    
                    if (this._foreignKeysList != null)
                    {
                        foreach (CopyTables ct in this._tablesList.FindAll(item => item.IncludeForeignKeys == false))
                        {
                            this._foreignKeysList.RemoveAll(fkItem => fkItem.TableSchema == ct.TableSchema && fkItem.TableName == ct.TableName);
                        }
                    }
                    this.MinimizingMetaDataValue++;


                    foreach (CopyTables ct in this._tablesList.FindAll(item => item.IncludeCheckConstraints == true))
                    {
                        this.GetReferenciedCheckConstraints(ct.TableSchema, ct.TableName);
                    }
                    if (this._checkConstraintsList != null)
                        this._checkConstraintsList.RemoveAll(item => item.IsSelected == false);
                    else
                        this._checkConstraintsList = new List<CopyCheckConstraints>();

                    if (this._checkConstraintsList != null)
                    {
                        foreach (CopyTables ct in this._tablesList.FindAll(item => item.IncludeCheckConstraints == false))
                        {
                            this._checkConstraintsList.RemoveAll(ccItem => ccItem.TableSchema == ct.TableSchema && ccItem.TableName == ct.TableName);
                        }
                    }
                    this.MinimizingMetaDataValue++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Checks the inputs before any work: the location must have at least 8 characters after
        /// trimming (C:\a.mmc has exactly 8 and passes), and with encryption the password must have
        /// at least 6 characters after trimming.
        /// </summary>
        private void ValidateGeneration()
        {
            try
            {
                if (String.IsNullOrEmpty(this.FinalFileLocation) == true)
                    throw new Exception("You must select a file location to save the Copy File.");

                // Measured on the trimmed text, so surrounding spaces do not count toward the 8
                // characters.
                if (this.FinalFileLocation.Trim().Length < 8)
                    throw new Exception("Invalid file location to save the Copy File.");

                if (this.UseEncryption == true)
                {
                    // A missing password and a short one produce different messages; "abc12" has 5
                    // characters and fails the second check.
                    if (String.IsNullOrEmpty(this.EncryptionPassword) == true)
                        throw new Exception("If you are going to encrypt the file, it must have a password.");
                    else if (this.EncryptionPassword.Trim().Length < 6)
                        throw new Exception("The encryption password must have at least 6 digits.");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
