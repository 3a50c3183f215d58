/*
 * Builds one export "copy file" from a SQL Server database. The constructor stores a connection
 * string and SQL script templates, then loads schemas, data types and tables so a view can show
 * them. The view marks tables through the Select* methods and the Current* range properties, which
 * use the ranges GetReferencied* stores in the index fields. GenerateCopyFile then runs a fixed
 * pipeline: validate, strip unselected metadata, query the remaining metadata, cross-link IDs,
 * write metadata and row data into a temporary directory, zip it, optionally encrypt it, copy it
 * to FinalFileLocation and delete the temporaries. Every long step reports through progress bar
 * properties that marshal to the control's dispatcher and then pump the message loop.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections.Generic;

using MireRex.SSMSTools2016.SaveFiles.Data;
using MireRex.WPF.Controls;
using MireRex.SSMSTools2016.UI.Support;
using MireRex.SSMSTools2016.DataAccess.Security;
using MireRex.SSMSTools2016.DataAccess.Compression;

namespace MireRex.SSMSTools2016.UI
{
    /// <summary>
    /// One instance serves one export. _currentTime is fixed in the constructor and every temporary
    /// path is derived from it, so reusing an instance for a second GenerateCopyFile would reuse
    /// the same temporary names.
    /// </summary>
    public class frmCopyDataMVVM
    {
        #region Local Atributes

        // General purpose
        private bool _isDisposed = false;

        // Connection and Paths
        private string _connectionString = null;
        /// <summary>
        /// When not null or empty, the database name decides the suggested output file name and
        /// wins over the schema and table pair.
        /// </summary>
        private string _database = null;
        /// <summary>
        /// Together with _tableName, this decides the suggested file name when no database name is
        /// given. If either is non-empty, LoadTablesList also passes the pair to
        /// CopyTables.GetSelectedTableInserScript.
        /// </summary>
        private string _tableSchema = null;
        private string _tableName = null;

        // The Scripts
        private string _schemaScript = null;
        /// <summary>
        /// Each script field is handed unchanged to the loader class of the same topic. Only the
        /// index and check-constraint scripts are run through string.Format first.
        /// </summary>
        private string _typeScript = null;
        private string _assemblyScript = null;
        private string _dataTypeAssemblyScript = null;
        private string _tablesSelectScript = null;
        /// <summary>
        /// Used as a composite format string. GetReferenciedIndex substitutes the table schema for
        /// {0} and the table name for {1} before running it.
        /// </summary>
        private string _indexesSelectScript = null;
        /// <summary>
        /// Unlike the index and check-constraint scripts, this one is passed to CopyForeignKeys
        /// without formatting. The schema and table are given to ToList instead.
        /// </summary>
        private string _foreignKeysSelectScript = null;
        private string _tablesColumnsSelectScript = null;
        private string _indexesColumnsSelectScript = null;
        private string _foreignKeysColumnsSelectScript = null;
        private string _primaryKeySelectScript = null;
        private string _tableFunctionDependenciesScript = null;
        /// <summary>
        /// Formatted like the index script, with {0} as the schema and {1} as the table, in
        /// GetReferenciedCheckConstraints.
        /// </summary>
        private string _checkConstraintsScript = null;

        // Lists
        private List<DataType> _typeList = null;
        /// <summary>
        /// Loaded whole by GetAssembliesList during generation, not filtered by table selection.
        /// SetAssemblyID later joins it to _dataTypeAssemblyList by assembly name.
        /// </summary>
        private List<CopyAssemblies> _assemblyList = null;
        private List<CopyDataTypeAssembly> _dataTypeAssemblyList = null;
        private List<Schema> _schemaList = null;
        /// <summary>
        /// The central list. Every per-table step iterates it. StripPreLoadedLists trims it to
        /// selected tables, and SetParentTables replaces it with a newly sorted list.
        /// </summary>
        private List<CopyTables> _tablesList = null;
        /// <summary>
        /// Filled one table at a time by GetReferenciedIndex through AddRange, so each table's
        /// entries sit in one contiguous block. The Current* range and the FindIndex/FindLastIndex
        /// pairs in CreateMetaDataFiles depend on that block layout.
        /// </summary>
        private List<CopyIndexes> _indexesList = null;
        /// <summary>
        /// Built the same way as _indexesList, one contiguous block per table, by
        /// GetReferenciedForeignKeys.
        /// </summary>
        private List<CopyForeignKeys> _foreignKeysList = null;
        private List<CopyTablesColumns> _tablesColumnsList = null;
        private List<CopyIndexesColumns> _indexesColumnsList = null;
        private List<CopyForeignKeysColumns> _foreignKeysColumnsList = null;
        private List<CopyPrimaryKey> _primaryKeyList = null;
        /// <summary>
        /// Built by GetTableFunctionDependenciesList in table order. _functionCodeList is kept
        /// position-aligned with it.
        /// </summary>
        private List<CopyTableFunctionDependencies> _tableFunctionDependenciesList = null;
        /// <summary>
        /// Holds one entry per dependency, added in the same order as
        /// _tableFunctionDependenciesList. SetTableFunctionDependenciesID pairs the two lists by
        /// index.
        /// </summary>
        private List<CopyFunctionCode> _functionCodeList = null;
        /// <summary>
        /// Filled one table at a time by GetReferenciedCheckConstraints, with contiguous blocks per
        /// table like the index and foreign key lists.
        /// </summary>
        private List<CopyCheckConstraints> _checkConstraintsList = null;

        // Value Lists
        private CopyBinaryValues _binaryValues = null;
        /// <summary>
        /// These five value accumulators, together with _binaryValues, are created fresh at the
        /// start of CreateDataFiles and passed by ref into every per-table CopyTableValues. Each
        /// one is saved once after all tables, and they are disposed only in Dispose.
        /// </summary>
        private CopyBooleanValues _booleanValues = null;
        private CopyDateTimeValues _dateTimeValues = null;
        private CopyNumericValues _numericValues = null;
        private CopyStringValues _stringValues = null;

        // Parameters
        private int _indexInitialIndex = -1;
        /// <summary>
        /// Together with _indexInitialIndex, this is the inclusive range in _indexesList of the
        /// table last requested through GetReferenciedIndex. The value -1 in both means no rows,
        /// and CurrentIndexesList then returns an empty list.
        /// </summary>
        private int _indexFinalIndex = -1;
        private string _finalFileLocation = null;
        /// <summary>
        /// Kept as a double for binding. CreateZipFile converts it with Convert.ToInt32, which
        /// rounds half to even: 8.5 becomes 8 and 9.5 becomes 10.
        /// </summary>
        private double _compressLevel = 9;
        /// <summary>
        /// Read by OriginFinalFile and DeleteTemporaryFiles to choose between the .mmc and .mec
        /// temporary names. Its setter also rewrites the FinalFileLocation extension.
        /// </summary>
        private bool _useEncryption = false;
        private string _encryptionPassword = null;
        /// <summary>
        /// Only computed in the constructor by CreateTemporaryDirectory. The directory itself is
        /// created later, in CreateMetaDataFiles.
        /// </summary>
        private string _temporaryFilesPath = null;
        /// <summary>
        /// Captured once in the constructor. The temporary directory, the zip file and the
        /// encrypted file all format this same timestamp to the millisecond, so their names match
        /// each other.
        /// </summary>
        private System.DateTime _currentTime = System.DateTime.MinValue;
        private System.Windows.Forms.SaveFileDialog _saveFileDialog = null;
        /// <summary>
        /// Range of the table last handled by GetReferenciedForeignKeys. When a fresh query adds
        /// nothing, the final index ends one below the initial index instead of both becoming -1.
        /// </summary>
        private int _foreignKeysInitialIndex = -1;
        private int _foreignKeysFinalIndex = -1;
        /// <summary>
        /// Same convention as the index range: -1 in both means the last requested table has no
        /// check constraints.
        /// </summary>
        private int _checkConstraintsInitialIndex = -1;
        private int _checkConstraintsFinalIndex = -1;

        // Progress Bars
        private System.Windows.Controls.GroupBox _tableDataof = null;

        /// <summary>
        /// Every progress bar field stays null until the view assigns it through its property. Each
        /// Maximum and Value accessor dereferences its field, so all bars must be assigned before
        /// any step that reports on them runs.
        /// </summary>
        private MireRex.WPF.Controls.PercentageProgressBar _minimizingMetaData = null;
        private MireRex.WPF.Controls.PercentageProgressBar _missingMetaDataTableColumns = null;
        private MireRex.WPF.Controls.PercentageProgressBar _missingMetaDataIndexesColumns = null;
        private MireRex.WPF.Controls.PercentageProgressBar _missingMetaDataForeignKeysColumns = null;
        private MireRex.WPF.Controls.PercentageProgressBar _missingMetaDataPrimaryKeys = null;
        private MireRex.WPF.Controls.PercentageProgressBar _missingMetaDataAssemblies = null;
        private MireRex.WPF.Controls.PercentageProgressBar _missingMetaDataAssembliesData = null;
        private MireRex.WPF.Controls.PercentageProgressBar _missingTableFunctionDependencies = null;

        private MireRex.WPF.Controls.PercentageProgressBar _metaDataRefrencesSchemaID = null;
        private MireRex.WPF.Controls.PercentageProgressBar _metaDataRefrencesDataTypeID = null;
        private MireRex.WPF.Controls.PercentageProgressBar _metaDataRefrencesAssemblyID = null;
        private MireRex.WPF.Controls.PercentageProgressBar _metaDataRefrencesTableID = null;
        private MireRex.WPF.Controls.PercentageProgressBar _metaDataRefrencesColumnID = null;
        private MireRex.WPF.Controls.PercentageProgressBar _metaDataRefrencesIndexID = null;
        private MireRex.WPF.Controls.PercentageProgressBar _metaDataRefrencesForeignKeyID = null;
        private MireRex.WPF.Controls.PercentageProgressBar _metaDataTableFunctionDependenciesID = null;

        private MireRex.WPF.Controls.PercentageProgressBar _creatingMetaDataFilesDataType = null;
        private MireRex.WPF.Controls.PercentageProgressBar _creatingMetaDataFilesAssembly = null;
        private MireRex.WPF.Controls.PercentageProgressBar _creatingMetaDataFilesAssemblyXDataType = null;
        private MireRex.WPF.Controls.PercentageProgressBar _creatingMetaDataFilesSchema = null;
        private MireRex.WPF.Controls.PercentageProgressBar _creatingMetaDataFilesTable = null;
        private MireRex.WPF.Controls.PercentageProgressBar _creatingMetaDataFilesTableColumns = null;
        private MireRex.WPF.Controls.PercentageProgressBar _creatingMetaDataFilesIndex = null;
        private MireRex.WPF.Controls.PercentageProgressBar _creatingMetaDataFilesForeignKey = null;
        private MireRex.WPF.Controls.PercentageProgressBar _creatingMetaDataFilesIndexColumns = null;
        private MireRex.WPF.Controls.PercentageProgressBar _creatingMetaDataFilesForeignKeyColumns = null;
        private MireRex.WPF.Controls.PercentageProgressBar _creatingMetaDataFilesPrimaryKey = null;
        private MireRex.WPF.Controls.PercentageProgressBar _creatingMetaDataFilesCheckConstraint = null;
        private MireRex.WPF.Controls.PercentageProgressBar _creatingTableData = null;
        private MireRex.WPF.Controls.PercentageProgressBar _creatingMetaDataTableFunctionDependencies = null;

        private MireRex.WPF.Controls.PercentageProgressBar _fileCreationFile = null;
        private MireRex.WPF.Controls.PercentageProgressBar _fileCreationEncryption = null;

        #endregion

        #region Constructor

        // Constructor
        public frmCopyDataMVVM(string ConnectionString, string Database, string TableSchema, string TableName,
                               string SchemaScript, string TypeScript, string AssemblyScript, string DataTypeAssemblyScript,
                               string TablesSelectScript, string IndexesSelectScript, string ForeignKeysSelectScript,
                               string TablesColumnsSelectScript, string IndexesColumnsSelectScript, string ForeignKeysColumnsSelectScript,
                               string PrimaryKeySelectScript, string TableFunctionDependenciesScript, string CheckConstraintsScript)
        {

            // The order matters. _currentTime must be set before CreateTemporaryDirectory formats
            // it, and CreateFinalFileNameExample must run before CreateSaveFileDialog copies
            // _finalFileLocation into the dialog's FileName.
            try
            {

                // Set current time
                this._currentTime = System.DateTime.Now;

                // Paths and Scripts
                this._connectionString = ConnectionString;
                this._database = Database;
                this._tableSchema = TableSchema;
                this._tableName = TableName;
                this._schemaScript = SchemaScript;
                this._typeScript = TypeScript;
                this._assemblyScript = AssemblyScript;
                this._dataTypeAssemblyScript = DataTypeAssemblyScript;
                this._tablesSelectScript = TablesSelectScript;
                this._indexesSelectScript = IndexesSelectScript;
                this._foreignKeysSelectScript = ForeignKeysSelectScript;
                this._tablesColumnsSelectScript = TablesColumnsSelectScript;
                this._indexesColumnsSelectScript = IndexesColumnsSelectScript;
                this._foreignKeysColumnsSelectScript = ForeignKeysColumnsSelectScript;
                this._primaryKeySelectScript = PrimaryKeySelectScript;
                this._tableFunctionDependenciesScript = TableFunctionDependenciesScript;
                this._checkConstraintsScript = CheckConstraintsScript;

                // Create the first File Name Example
                this.CreateFinalFileNameExample();

                // Create Temporary Directory
                this.CreateTemporaryDirectory();

                // Create Save File Dialog
                this.CreateSaveFileDialog();

                // Runs the schema, type and table queries against the database, so a bad
                // connection string or script makes the constructor throw.
                this.LoadLists();

            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

        #endregion

        // The Getter and Setter
        public List<CopyIndexes> IndexesList { get { return this._indexesList; } set { this._indexesList = value; } }

        #region Customizable Getter and Setter

        /// <summary>
        /// Exposes only the check constraints of the table last passed to
        /// GetReferenciedCheckConstraints. The setter writes selections back into the full list.
        /// </summary>
        public List<CopyCheckConstraints> CurrentCheckConstraintsList
        {

            get
            {

                List<CopyCheckConstraints> lRet = null;

                try
                {

                    if ((this._checkConstraintsList != null))
                    {

                        if ((this._checkConstraintsInitialIndex > -1 && this._checkConstraintsFinalIndex > -1))
                        {

                            // List.GetRange returns a new list that holds the same item
                            // references. Setting IsSelected on a returned item therefore changes
                            // the master list. Example: initial 3 and final 5 give GetRange(3, 3),
                            // which holds items 3, 4 and 5.
                            lRet = this._checkConstraintsList.GetRange(this._checkConstraintsInitialIndex, this._checkConstraintsFinalIndex - this._checkConstraintsInitialIndex + 1);

                        }
                        else
                        {

                            // No range is loaded, so callers get an empty list rather than null
                            // and can enumerate it without checks.
                            lRet = new List<CopyCheckConstraints>();

                        }

                    }
                    else
                    {

                        // Covers the case where no table has been requested yet.
                        lRet = new List<CopyCheckConstraints>();

                    }

                }
                catch (System.Exception ex)
                {

                    throw ex;

                }

                return lRet;

            }

            set
            {

                if ((value != null))
                {

                    for (int I = 0; I < value.Count; I++)
                    {

                        // Copies only IsSelected, matched by CheckConstraintID. Every item in
                        // value must have a match in the master list, because Find returns null
                        // otherwise and the assignment throws.
                        this._checkConstraintsList.Find(item => item.CheckConstraintID == value[I].CheckConstraintID).IsSelected = value[I].IsSelected;

                    }
                }

            }

        }

        /// <summary>
        /// Same slicing scheme as CurrentCheckConstraintsList, over _indexesList and the
        /// _indexInitialIndex/_indexFinalIndex range set by GetReferenciedIndex.
        /// </summary>
        public List<CopyIndexes> CurrentIndexesList
        {

            get
            {

                List<CopyIndexes> lRet = null;

                try
                {

                    if ((this._indexesList != null))
                    {

                        if ((this._indexInitialIndex > -1 && this._indexFinalIndex > -1))
                        {

                            // Example: with 10 indexes loaded and the current table at 7 through
                            // 9, the result is GetRange(7, 3).
                            lRet = this._indexesList.GetRange(this._indexInitialIndex, this._indexFinalIndex - this._indexInitialIndex + 1);

                        }
                        else
                        {

                            lRet = new List<CopyIndexes>();

                        }

                    }
                    else
                    {

                        lRet = new List<CopyIndexes>();

                    }

                }
                catch (System.Exception ex)
                {

                    throw ex;

                }

                return lRet;

            }

            set
            {

                if ((value != null))
                {

                    for (int I = 0; I < value.Count; I++)
                    {

                        // Matches by IndexID, which the index loader supplies. SetIndexID only
                        // copies it to the index columns, so it must already be unique here.
                        this._indexesList.Find(item => item.IndexID == value[I].IndexID).IsSelected = value[I].IsSelected;

                    }
                }
            }

        }

        /// <summary>
        /// Unlike the other two ranges, the foreign key range can be empty but not -1. Example: if
        /// 5 keys exist and a new table adds none, the range is 5 to 4, both checks pass, and
        /// GetRange(5, 0) returns an empty list.
        /// </summary>
        public List<CopyForeignKeys> CurrentForeignKeysList
        {
            get
            {

                List<CopyForeignKeys> lRet = null;

                try
                {

                    if ((this._foreignKeysList != null))
                    {

                        if ((this._foreignKeysInitialIndex > -1 && this._foreignKeysFinalIndex > -1))
                        {

                            // The count is final minus initial plus 1. The range 2 to 4 therefore
                            // yields 3 items.
                            lRet = this._foreignKeysList.GetRange(this._foreignKeysInitialIndex, this._foreignKeysFinalIndex - this._foreignKeysInitialIndex + 1);

                        }
                        else
                        {

                            lRet = new List<CopyForeignKeys>();

                        }

                    }
                    else
                    {

                        lRet = new List<CopyForeignKeys>();

                    }

                }
                catch (System.Exception ex)
                {

                    throw ex;

                }

                return lRet;


            }

            set
            {

                if ((value != null))
                {

                    for (int I = 0; I < value.Count; I++)
                    {

                        // Writes IsSelected back by ForeignKeyID. Each incoming item must exist in
                        // _foreignKeysList, or Find returns null and the assignment throws.
                        this._foreignKeysList.Find(item => item.ForeignKeyID == value[I].ForeignKeyID).IsSelected = value[I].IsSelected;

                    }
                }

            }

        }

        #endregion

        #region Getter and Setter

        /// <summary>
        /// Replacing this list skips no step: SetSchemaID reads _schemaList directly during
        /// generation.
        /// </summary>
        public List<Schema> SchemaList { get { return this._schemaList; } set { this._schemaList = value; } }

        /// <summary>
        /// SetParentTables assigns a newly sorted list to the field. A caller that kept the
        /// previous reference will not see the new order or later removals.
        /// </summary>
        public List<CopyTables> TablesList { get { return this._tablesList; } set { this._tablesList = value; } }

        public List<DataType> TypeList { get { return this._typeList; } set { this._typeList = value; } }

        /// <summary>
        /// The setter is private so that only Dispose can change it.
        /// </summary>
        public bool IsDisposed { get { return this._isDisposed; } private set { this._isDisposed = value; } }

        /// <summary>
        /// The setter pumps the message loop after storing the value, so a bound view updates
        /// during long work.
        /// </summary>
        public string FinalFileLocation
        {

            get
            {

                return this._finalFileLocation;

            }

            set
            {

                this._finalFileLocation = value;

                this.DoEvents();

            }

        }

        /// <summary>
        /// No range check is made here. The value goes straight to ZipCompressor.Compress after
        /// integer conversion.
        /// </summary>
        public double CompressLevel { get { return this._compressLevel; } set { this._compressLevel = value; } }

        /// <summary>
        /// The setter assumes FinalFileLocation already ends in a four-character extension such as
        /// ".mmc".
        /// </summary>
        public bool UseEncryption
        {

            get
            {

                return this._useEncryption;

            }

            set
            {

                this._useEncryption = value;

                if ((value))
                {

                    // Trims the path, drops its last four characters and appends ".mec". For
                    // example, "C:\out\Db.mmc" becomes "C:\out\Db.mec". Any four characters are
                    // dropped, so "Db.txt" would become "Db.mec". A null path or a trimmed length
                    // under 4 throws.
                    this.FinalFileLocation = this.FinalFileLocation.Trim().Substring(0, this.FinalFileLocation.Trim().Length - 4) + ".mec";

                }
                else
                {

                    // The reverse swap to ".mmc". It is routed through the FinalFileLocation
                    // setter, so DoEvents also runs here.
                    this.FinalFileLocation = this.FinalFileLocation.Trim().Substring(0, this.FinalFileLocation.Trim().Length - 4) + ".mmc";

                }

            }

        }

        /// <summary>
        /// Checked only in ValidateGeneration, which requires at least 6 characters after trimming
        /// when encryption is on. It is handed as is to Encrypter.EncryptFile.
        /// </summary>
        public string EncryptionPassword { get { return this._encryptionPassword; } set { this._encryptionPassword = value; } }

        /// <summary>
        /// Created in the constructor with filter, title, initial directory and file name already
        /// set. Showing it and reading the result is left to the caller.
        /// </summary>
        public System.Windows.Forms.SaveFileDialog SaveFileDialog { get { return this._saveFileDialog; } set { this._saveFileDialog = value; } }

        #endregion

        #region Progress Bar Properties

        #region The GroupBox Header Text

        /// <summary>
        /// The group box whose header names the table being read in CreateDataFiles.
        /// </summary>
        public System.Windows.Controls.GroupBox TableDataOf { get { return this._tableDataof; } set { this._tableDataof = value; } }

        /// <summary>
        /// Unlike the progress bar accessors, this one touches the control directly, without
        /// Dispatcher.Invoke, so it runs on whatever thread calls it.
        /// </summary>
        public string TableDataOfValue
        {

            get
            {

                // Header is an object. If it was never set, ToString is called on null and throws.
                return this._tableDataof.Header.ToString();

            }

            set
            {

                // CreateDataFiles sets this once per table, for example "Table Data of
                // [dbo].[Orders]:".
                this._tableDataof.Header = value;

                this.DoEvents();

            }

        }

        #endregion

        #region The ProgressBars

        #region Canceling Columns

        /// <summary>
        /// Driven by StripPreLoadedLists, which uses a fixed maximum of 4 and advances once per
        /// stripping step.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MinimizingMetaData { get { return this._minimizingMetaData; } set { this._minimizingMetaData = value; } }

        /// <summary>
        /// This is the pattern every progress bar pair below follows. Reads go straight to the
        /// control, while writes run synchronously on the control's UI thread through
        /// Dispatcher.Invoke. DoEvents then pumps pending messages so the bar repaints while the
        /// calling thread is still busy.
        /// </summary>
        public double MinimizingMetaDataMaximum
        {
            get
            {

                return this._minimizingMetaData.Maximum;

            }

            set
            {
                // Invoke blocks until the UI thread has applied the value, so a following read of
                // Maximum sees it.
                this._minimizingMetaData.Dispatcher.Invoke(new Action(() =>
                    {
                        this._minimizingMetaData.Maximum = value;

                    }));

                // Without this pump, a long synchronous export running on the UI thread would show
                // no change until it finished.
                this.DoEvents();

            }

        }

        /// <summary>
        /// Increment expressions such as MinimizingMetaDataValue += 1 read through the getter and
        /// write through this setter, so each one also causes a dispatcher call and a message pump.
        /// </summary>
        public double MinimizingMetaDataValue
        {
            get
            {

                return this._minimizingMetaData.Value;

            }

            set
            {
                this._minimizingMetaData.Dispatcher.Invoke(new Action(() =>
                    {
                        this._minimizingMetaData.Value = value;

                    }));

                this.DoEvents();

            }

        }

        #endregion

        #region Missing Meta Data

        /// <summary>
        /// Driven by GetTableColumnList: the maximum is the table count and the value advances once
        /// per table.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MissingMetaDataTableColumns { get { return this._missingMetaDataTableColumns; } set { this._missingMetaDataTableColumns = value; } }

        /// <summary>
        /// Unlike most sibling getters, this getter pumps messages before reading, so even reads of
        /// this bar let the UI process input.
        /// </summary>
        public double MissingMetaDataTableColumnsMaximum
        {
            get
            {

                // Because of this pump, the += 1 in GetTableColumnList pumps twice: once when
                // reading and once when writing.
                this.DoEvents();

                return this._missingMetaDataTableColumns.Maximum;

            }

            set
            {
                this._missingMetaDataTableColumns.Dispatcher.Invoke(new Action(() =>
                    {
                        this._missingMetaDataTableColumns.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Counts the tables whose columns have been fetched.
        /// </summary>
        public double MissingMetaDataTableColumnsValue
        {

            get
            {

                // Like the Maximum getter, this pumps before reading.
                this.DoEvents();

                return this._missingMetaDataTableColumns.Value;

            }

            set
            {
                this._missingMetaDataTableColumns.Dispatcher.Invoke(new Action(() =>
                    {
                        this._missingMetaDataTableColumns.Value = value;

                    }));

                this.DoEvents();

            }
        }

        /// <summary>
        /// Driven by GetIndexesColumnList. It counts indexes, not tables, because column rows are
        /// fetched once per index.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MissingMetaDataIndexesColumns { get { return this._missingMetaDataIndexesColumns; } set { this._missingMetaDataIndexesColumns = value; } }

        /// <summary>
        /// Set to the final _indexesList count after StripPreLoadedLists has removed unselected
        /// indexes.
        /// </summary>
        public double MissingMetaDataIndexesColumnsMaximum
        {
            get
            {

                return this._missingMetaDataIndexesColumns.Maximum;

            }

            set
            {
                this._missingMetaDataIndexesColumns.Dispatcher.Invoke(new Action(() =>
                    {
                        this._missingMetaDataIndexesColumns.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Advances once per index whose column rows have been appended.
        /// </summary>
        public double MissingMetaDataIndexesColumnsValue
        {

            get
            {

                return this._missingMetaDataIndexesColumns.Value;

            }

            set
            {
                this._missingMetaDataIndexesColumns.Dispatcher.Invoke(new Action(() =>
                    {

                        this._missingMetaDataIndexesColumns.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Driven by GetForeignKeysColumnList, with one step per remaining foreign key.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MissingMetaDataForeignKeysColumns { get { return this._missingMetaDataForeignKeysColumns; } set { this._missingMetaDataForeignKeysColumns = value; } }

        /// <summary>
        /// Equals _foreignKeysList.Count at the time the foreign key column fetch starts.
        /// </summary>
        public double MissingMetaDataForeignKeysColumnsMaximum
        {
            get
            {

                return this._missingMetaDataForeignKeysColumns.Maximum;

            }

            set
            {
                this._missingMetaDataForeignKeysColumns.Dispatcher.Invoke(new Action(() =>
                    {

                        this._missingMetaDataForeignKeysColumns.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double MissingMetaDataForeignKeysColumnsValue
        {

            get
            {

                return this._missingMetaDataForeignKeysColumns.Value;

            }

            set
            {
                this._missingMetaDataForeignKeysColumns.Dispatcher.Invoke(new Action(() =>
                    {

                        this._missingMetaDataForeignKeysColumns.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Driven by GetPrimaryKeyList, with one step per selected table.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MissingMetaDataPrimaryKeys { get { return this._missingMetaDataPrimaryKeys; } set { this._missingMetaDataPrimaryKeys = value; } }

        /// <summary>
        /// Set to the table count, because primary key rows are fetched once per table.
        /// </summary>
        public double MissingMetaDataPrimaryKeysMaximum
        {
            get
            {

                return this._missingMetaDataPrimaryKeys.Maximum;

            }

            set
            {
                this._missingMetaDataPrimaryKeys.Dispatcher.Invoke(new Action(() =>
                    {

                        this._missingMetaDataPrimaryKeys.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double MissingMetaDataPrimaryKeysValue
        {

            get
            {

                return this._missingMetaDataPrimaryKeys.Value;

            }

            set
            {
                this._missingMetaDataPrimaryKeys.Dispatcher.Invoke(new Action(() =>
                    {

                        this._missingMetaDataPrimaryKeys.Value = value;

                    }));

                this.DoEvents();

            }
        }

        /// <summary>
        /// Driven by GetAssembliesList as a single step. The whole assembly list comes from one
        /// query.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MissingMetaDataAssemblies { get { return this._missingMetaDataAssemblies; } set { this._missingMetaDataAssemblies = value; } }

        /// <summary>
        /// Always set to 1, because the assemblies arrive in one call.
        /// </summary>
        public double MissingMetaDataAssembliesMaximum
        {
            get
            {

                return this._missingMetaDataAssemblies.Maximum;

            }

            set
            {
                this._missingMetaDataAssemblies.Dispatcher.Invoke(new Action(() =>
                    {

                        this._missingMetaDataAssemblies.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double MissingMetaDataAssembliesValue
        {

            get
            {

                return this._missingMetaDataAssemblies.Value;

            }

            set
            {
                this._missingMetaDataAssemblies.Dispatcher.Invoke(new Action(() =>
                    {

                        this._missingMetaDataAssemblies.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Driven by GetDataTypeAssemblyList, also as a single step.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MissingMetaDataAssembliesData { get { return this._missingMetaDataAssembliesData; } set { this._missingMetaDataAssembliesData = value; } }

        /// <summary>
        /// Set to 1 for the single query that loads the data type to assembly rows.
        /// </summary>
        public double MissingMetaDataAssembliesDataMaximum
        {
            get
            {

                return this._missingMetaDataAssembliesData.Maximum;

            }

            set
            {
                this._missingMetaDataAssembliesData.Dispatcher.Invoke(new Action(() =>
                    {

                        this._missingMetaDataAssembliesData.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double MissingMetaDataAssembliesDataValue
        {

            get
            {

                return this._missingMetaDataAssembliesData.Value;

            }

            set
            {
                this._missingMetaDataAssembliesData.Dispatcher.Invoke(new Action(() =>
                    {

                        this._missingMetaDataAssembliesData.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Driven by GetTableFunctionDependenciesList. It covers both the per-table dependency
        /// query and the per-dependency function code fetch.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MissingTableFunctionDependencies { get { return this._missingTableFunctionDependencies; } set { this._missingTableFunctionDependencies = value; } }

        /// <summary>
        /// Starts at the table count and is raised by one each time a table adds at least one
        /// dependency.
        /// </summary>
        public double MissingTableFunctionDependenciesMaximum
        {
            get
            {

                return this._missingTableFunctionDependencies.Maximum;

            }

            set
            {
                this._missingTableFunctionDependencies.Dispatcher.Invoke(new Action(() =>
                    {

                        this._missingTableFunctionDependencies.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Advances once per table in the first loop and once per dependency in the second loop of
        /// GetTableFunctionDependenciesList.
        /// </summary>
        public double MissingTableFunctionDependenciesValue
        {

            get
            {

                return this._missingTableFunctionDependencies.Value;

            }

            set
            {
                this._missingTableFunctionDependencies.Dispatcher.Invoke(new Action(() =>
                    {

                        this._missingTableFunctionDependencies.Value = value;

                    }));

                this.DoEvents();

            }

        }

        #endregion

        #region Meta Data Refrences

        /// <summary>
        /// Driven by SetSchemaID, with one step per schema.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MetaDataRefrencesSchemaID { get { return this._metaDataRefrencesSchemaID; } set { this._metaDataRefrencesSchemaID = value; } }

        /// <summary>
        /// Equals the schema count loaded in the constructor.
        /// </summary>
        public double MetaDataRefrencesSchemaIDMaximum
        {
            get
            {

                return this._metaDataRefrencesSchemaID.Maximum;

            }

            set
            {
                this._metaDataRefrencesSchemaID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataRefrencesSchemaID.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double MetaDataRefrencesSchemaIDValue
        {

            get
            {

                return this._metaDataRefrencesSchemaID.Value;

            }

            set
            {
                this._metaDataRefrencesSchemaID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataRefrencesSchemaID.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Driven by SetDataTypeID, with one step per data type.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MetaDataRefrencesDataTypeID { get { return this._metaDataRefrencesDataTypeID; } set { this._metaDataRefrencesDataTypeID = value; } }

        /// <summary>
        /// Equals the _typeList count.
        /// </summary>
        public double MetaDataRefrencesDataTypeIDMaximum
        {
            get
            {

                return this._metaDataRefrencesDataTypeID.Maximum;

            }

            set
            {
                this._metaDataRefrencesDataTypeID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataRefrencesDataTypeID.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double MetaDataRefrencesDataTypeIDValue
        {

            get
            {

                return this._metaDataRefrencesDataTypeID.Value;

            }

            set
            {
                this._metaDataRefrencesDataTypeID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataRefrencesDataTypeID.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Driven by SetAssemblyID, with one step per assembly.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MetaDataRefrencesAssemblyID { get { return this._metaDataRefrencesAssemblyID; } set { this._metaDataRefrencesAssemblyID = value; } }

        /// <summary>
        /// Equals the _assemblyList count.
        /// </summary>
        public double MetaDataRefrencesAssemblyIDMaximum
        {
            get
            {

                return this._metaDataRefrencesAssemblyID.Maximum;

            }

            set
            {
                this._metaDataRefrencesAssemblyID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataRefrencesAssemblyID.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double MetaDataRefrencesAssemblyIDValue
        {

            get
            {

                return this._metaDataRefrencesAssemblyID.Value;

            }

            set
            {
                this._metaDataRefrencesAssemblyID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataRefrencesAssemblyID.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Driven by SetTableID, with one step per selected table.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MetaDataRefrencesTableID { get { return this._metaDataRefrencesTableID; } set { this._metaDataRefrencesTableID = value; } }

        /// <summary>
        /// Equals the count of selected tables after stripping.
        /// </summary>
        public double MetaDataRefrencesTableIDMaximum
        {
            get
            {

                return this._metaDataRefrencesTableID.Maximum;

            }

            set
            {
                this._metaDataRefrencesTableID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataRefrencesTableID.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double MetaDataRefrencesTableIDValue
        {

            get
            {

                return this._metaDataRefrencesTableID.Value;

            }

            set
            {
                this._metaDataRefrencesTableID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataRefrencesTableID.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Driven by SetColumnID, with one step per table column row.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MetaDataRefrencesColumnID { get { return this._metaDataRefrencesColumnID; } set { this._metaDataRefrencesColumnID = value; } }

        /// <summary>
        /// Equals the total number of column rows across all selected tables.
        /// </summary>
        public double MetaDataRefrencesColumnIDMaximum
        {
            get
            {

                return this._metaDataRefrencesColumnID.Maximum;

            }

            set
            {
                this._metaDataRefrencesColumnID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataRefrencesColumnID.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double MetaDataRefrencesColumnIDValue
        {

            get
            {

                return this._metaDataRefrencesColumnID.Value;

            }

            set
            {
                this._metaDataRefrencesColumnID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataRefrencesColumnID.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Driven by SetIndexID, with one step per remaining index.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MetaDataRefrencesIndexID { get { return this._metaDataRefrencesIndexID; } set { this._metaDataRefrencesIndexID = value; } }

        /// <summary>
        /// Equals the _indexesList count after stripping.
        /// </summary>
        public double MetaDataRefrencesIndexIDMaximum
        {
            get
            {

                return this._metaDataRefrencesIndexID.Maximum;

            }

            set
            {
                this._metaDataRefrencesIndexID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataRefrencesIndexID.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double MetaDataRefrencesIndexIDValue
        {

            get
            {

                return this._metaDataRefrencesIndexID.Value;

            }

            set
            {
                this._metaDataRefrencesIndexID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataRefrencesIndexID.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Driven by SetForeignKeysID, with one step per remaining foreign key.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MetaDataRefrencesForeignKeyID { get { return this._metaDataRefrencesForeignKeyID; } set { this._metaDataRefrencesForeignKeyID = value; } }

        /// <summary>
        /// Equals the _foreignKeysList count after stripping.
        /// </summary>
        public double MetaDataRefrencesForeignKeyIDMaximum
        {
            get
            {

                return this._metaDataRefrencesForeignKeyID.Maximum;

            }

            set
            {
                this._metaDataRefrencesForeignKeyID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataRefrencesForeignKeyID.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double MetaDataRefrencesForeignKeyIDValue
        {

            get
            {

                return this._metaDataRefrencesForeignKeyID.Value;

            }

            set
            {
                this._metaDataRefrencesForeignKeyID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataRefrencesForeignKeyID.Value = value;

                    }));

                this.DoEvents();

            }


        }

        /// <summary>
        /// Driven by SetTableFunctionDependenciesID, with one step per dependency.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar MetaDataTableFunctionDependenciesID { get { return this._metaDataTableFunctionDependenciesID; } set { this._metaDataTableFunctionDependenciesID = value; } }

        /// <summary>
        /// Equals the _tableFunctionDependenciesList count.
        /// </summary>
        public double MetaDataTableFunctionDependenciesIDMaximum
        {
            get
            {

                return this._metaDataTableFunctionDependenciesID.Maximum;

            }

            set
            {
                this._metaDataTableFunctionDependenciesID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataTableFunctionDependenciesID.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double MetaDataTableFunctionDependenciesIDValue
        {

            get
            {

                return this._metaDataTableFunctionDependenciesID.Value;

            }

            set
            {
                this._metaDataTableFunctionDependenciesID.Dispatcher.Invoke(new Action(() =>
                    {

                        this._metaDataTableFunctionDependenciesID.Value = value;

                    }));

                this.DoEvents();

            }


        }

        #endregion

        #region Meta Data Files Created

        /// <summary>
        /// Driven by CreateMetaDataFiles, which moves it from 0 to 1 around the single
        /// DataType.Save call.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar CreatingMetaDataFilesDataType { get { return this._creatingMetaDataFilesDataType; } set { this._creatingMetaDataFilesDataType = value; } }

        /// <summary>
        /// Always set to 1, because the type list is written in one call.
        /// </summary>
        public double CreatingMetaDataFilesDataTypeMaximum
        {
            get
            {

                return this._creatingMetaDataFilesDataType.Maximum;

            }

            set
            {
                this._creatingMetaDataFilesDataType.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesDataType.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double CreatingMetaDataFilesDataTypeValue
        {

            get
            {

                return this._creatingMetaDataFilesDataType.Value;

            }

            set
            {
                this._creatingMetaDataFilesDataType.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesDataType.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Driven by CreateMetaDataFiles, from 0 to 1 around CopyAssemblies.Save.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar CreatingMetaDataFilesAssembly { get { return this._creatingMetaDataFilesAssembly; } set { this._creatingMetaDataFilesAssembly = value; } }

        public double CreatingMetaDataFilesAssemblyMaximum
        {
            get
            {

                return this._creatingMetaDataFilesAssembly.Maximum;

            }

            set
            {
                this._creatingMetaDataFilesAssembly.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesAssembly.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double CreatingMetaDataFilesAssemblyValue
        {

            get
            {

                return this._creatingMetaDataFilesAssembly.Value;

            }

            set
            {
                this._creatingMetaDataFilesAssembly.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesAssembly.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Driven by CreateMetaDataFiles, from 0 to 1 around CopyDataTypeAssembly.Save.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar CreatingMetaDataFilesAssemblyXDataType { get { return this._creatingMetaDataFilesAssemblyXDataType; } set { this._creatingMetaDataFilesAssemblyXDataType = value; } }

        public double CreatingMetaDataFilesAssemblyXDataTypeMaximum
        {
            get
            {

                return this._creatingMetaDataFilesAssemblyXDataType.Maximum;

            }

            set
            {
                this._creatingMetaDataFilesAssemblyXDataType.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesAssemblyXDataType.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double CreatingMetaDataFilesAssemblyXDataTypeValue
        {

            get
            {

                return this._creatingMetaDataFilesAssemblyXDataType.Value;

            }

            set
            {
                this._creatingMetaDataFilesAssemblyXDataType.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesAssemblyXDataType.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Driven by CreateMetaDataFiles, from 0 to 1 around Schema.Save.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar CreatingMetaDataFilesSchema { get { return this._creatingMetaDataFilesSchema; } set { this._creatingMetaDataFilesSchema = value; } }

        public double CreatingMetaDataFilesSchemaMaximum
        {
            get
            {

                return this._creatingMetaDataFilesSchema.Maximum;

            }

            set
            {
                this._creatingMetaDataFilesSchema.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesSchema.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double CreatingMetaDataFilesSchemaValue
        {

            get
            {

                return this._creatingMetaDataFilesSchema.Value;

            }

            set
            {
                this._creatingMetaDataFilesSchema.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesSchema.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Driven by CreateMetaDataFiles, from 0 to 1 around CopyTables.Save.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar CreatingMetaDataFilesTable { get { return this._creatingMetaDataFilesTable; } set { this._creatingMetaDataFilesTable = value; } }

        public double CreatingMetaDataFilesTableMaximum
        {
            get
            {

                return this._creatingMetaDataFilesTable.Maximum;

            }

            set
            {
                this._creatingMetaDataFilesTable.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesTable.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double CreatingMetaDataFilesTableValue
        {

            get
            {

                return this._creatingMetaDataFilesTable.Value;

            }

            set
            {
                this._creatingMetaDataFilesTable.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesTable.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// The first of the per-table file bars. Its maximum is the table count, and the other
        /// per-table bars copy that maximum from this one.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar CreatingMetaDataFilesTableColumns { get { return this._creatingMetaDataFilesTableColumns; } set { this._creatingMetaDataFilesTableColumns = value; } }

        /// <summary>
        /// CreateMetaDataFiles reads this back through the getter to size the index, foreign key,
        /// column, primary key, dependency and check constraint bars.
        /// </summary>
        public double CreatingMetaDataFilesTableColumnsMaximum
        {
            get
            {

                return this._creatingMetaDataFilesTableColumns.Maximum;

            }

            set
            {
                this._creatingMetaDataFilesTableColumns.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesTableColumns.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Advances once per table, even when the table has no column rows to save.
        /// </summary>
        public double CreatingMetaDataFilesTableColumnsValue
        {

            get
            {

                return this._creatingMetaDataFilesTableColumns.Value;

            }

            set
            {
                this._creatingMetaDataFilesTableColumns.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesTableColumns.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Per-table bar for index files. It advances whether or not the table has indexes.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar CreatingMetaDataFilesIndex { get { return this._creatingMetaDataFilesIndex; } set { this._creatingMetaDataFilesIndex = value; } }

        public double CreatingMetaDataFilesIndexMaximum
        {
            get
            {

                return this._creatingMetaDataFilesIndex.Maximum;

            }

            set
            {
                this._creatingMetaDataFilesIndex.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesIndex.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double CreatingMetaDataFilesIndexValue
        {

            get
            {

                return this._creatingMetaDataFilesIndex.Value;

            }

            set
            {
                this._creatingMetaDataFilesIndex.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesIndex.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Per-table bar for foreign key files. It advances whether or not the table has foreign
        /// keys.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar CreatingMetaDataFilesForeignKey { get { return this._creatingMetaDataFilesForeignKey; } set { this._creatingMetaDataFilesForeignKey = value; } }

        public double CreatingMetaDataFilesForeignKeyMaximum
        {
            get
            {

                return this._creatingMetaDataFilesForeignKey.Maximum;

            }

            set
            {
                this._creatingMetaDataFilesForeignKey.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesForeignKey.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double CreatingMetaDataFilesForeignKeyValue
        {

            get
            {

                return this._creatingMetaDataFilesForeignKey.Value;

            }

            set
            {
                this._creatingMetaDataFilesForeignKey.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesForeignKey.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Per-table bar for index column files.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar CreatingMetaDataFilesIndexColumns { get { return this._creatingMetaDataFilesIndexColumns; } set { this._creatingMetaDataFilesIndexColumns = value; } }

        public double CreatingMetaDataFilesIndexColumnsMaximum
        {
            get
            {

                return this._creatingMetaDataFilesIndexColumns.Maximum;

            }

            set
            {
                this._creatingMetaDataFilesIndexColumns.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesIndexColumns.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double CreatingMetaDataFilesIndexColumnsValue
        {

            get
            {

                return this._creatingMetaDataFilesIndexColumns.Value;

            }

            set
            {
                this._creatingMetaDataFilesIndexColumns.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesIndexColumns.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Per-table bar for foreign key column files.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar CreatingMetaDataFilesForeignKeyColumns { get { return this._creatingMetaDataFilesForeignKeyColumns; } set { this._creatingMetaDataFilesForeignKeyColumns = value; } }

        public double CreatingMetaDataFilesForeignKeyColumnsMaximum
        {
            get
            {

                return this._creatingMetaDataFilesForeignKeyColumns.Maximum;

            }

            set
            {
                this._creatingMetaDataFilesForeignKeyColumns.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesForeignKeyColumns.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double CreatingMetaDataFilesForeignKeyColumnsValue
        {

            get
            {

                return this._creatingMetaDataFilesForeignKeyColumns.Value;

            }

            set
            {
                this._creatingMetaDataFilesForeignKeyColumns.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesForeignKeyColumns.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Per-table bar for primary key files.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar CreatingMetaDataFilesPrimaryKey { get { return this._creatingMetaDataFilesPrimaryKey; } set { this._creatingMetaDataFilesPrimaryKey = value; } }

        public double CreatingMetaDataFilesPrimaryKeyMaximum
        {
            get
            {

                return this._creatingMetaDataFilesPrimaryKey.Maximum;

            }

            set
            {
                this._creatingMetaDataFilesPrimaryKey.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesPrimaryKey.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double CreatingMetaDataFilesPrimaryKeyValue
        {

            get
            {

                return this._creatingMetaDataFilesPrimaryKey.Value;

            }

            set
            {
                this._creatingMetaDataFilesPrimaryKey.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesPrimaryKey.Value = value;
                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Per-table bar for dependency and function code files.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar CreatingMetaDataTableFunctionDependencies { get { return this._creatingMetaDataTableFunctionDependencies; } set { this._creatingMetaDataTableFunctionDependencies = value; } }

        public double CreatingMetaDataTableFunctionDependenciesMaximum
        {
            get
            {

                return this._creatingMetaDataTableFunctionDependencies.Maximum;

            }

            set
            {
                this._creatingMetaDataTableFunctionDependencies.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataTableFunctionDependencies.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double CreatingMetaDataTableFunctionDependenciesValue
        {

            get
            {

                return this._creatingMetaDataTableFunctionDependencies.Value;

            }

            set
            {
                this._creatingMetaDataTableFunctionDependencies.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataTableFunctionDependencies.Value = value;
                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Per-table bar for check constraint files.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar CreatingMetaDataFilesCheckConstraint { get { return this._creatingMetaDataFilesCheckConstraint; } set { this._creatingMetaDataFilesCheckConstraint = value; } }

        public double CreatingMetaDataFilesCheckConstraintMaximum
        {
            get
            {

                return this._creatingMetaDataFilesCheckConstraint.Maximum;

            }

            set
            {
                this._creatingMetaDataFilesCheckConstraint.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesCheckConstraint.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        public double CreatingMetaDataFilesCheckConstraintValue
        {

            get
            {

                return this._creatingMetaDataFilesCheckConstraint.Value;

            }

            set
            {
                this._creatingMetaDataFilesCheckConstraint.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingMetaDataFilesCheckConstraint.Value = value;
                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Reused for every table in CreateDataFiles. It is reset for each table and then counts
        /// that table's rows.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar CreatingTableData { get { return this._creatingTableData; } set { this._creatingTableData = value; } }

        /// <summary>
        /// Set from the first result set of each table's select, whose first column holds the row
        /// count. For example, a count of 250 gives a maximum of 250.
        /// </summary>
        public double CreatingTableDataMaximum
        {
            get
            {

                return this._creatingTableData.Maximum;

            }

            set
            {
                this._creatingTableData.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingTableData.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Reset to 0 per table, then advanced by one for each data row read.
        /// </summary>
        public double CreatingTableDataValue
        {

            get
            {

                return this._creatingTableData.Value;

            }

            set
            {
                this._creatingTableData.Dispatcher.Invoke(new Action(() =>
                    {

                        this._creatingTableData.Value = value;

                    }));

                this.DoEvents();

            }

        }

        #endregion

        #region File Creation Steps

        /// <summary>
        /// Driven first by CreateZipFile and then by OnCompressionStatus callbacks.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar FileCreationFile { get { return this._fileCreationFile; } set { this._fileCreationFile = value; } }

        /// <summary>
        /// OnCompressionStatus replaces the initial 1 with the file count reported by the
        /// compressor.
        /// </summary>
        public double FileCreationFileMaximum
        {
            get
            {

                return this._fileCreationFile.Maximum;

            }

            set
            {
                this._fileCreationFile.Dispatcher.Invoke(new Action(() =>
                    {

                        this._fileCreationFile.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Holds the current file number during compression. GenerateCopyFile forces it to the
        /// maximum after a successful zip.
        /// </summary>
        public double FileCreationFileValue
        {

            get
            {

                return this._fileCreationFile.Value;

            }

            set
            {
                this._fileCreationFile.Dispatcher.Invoke(new Action(() =>
                    {

                        this._fileCreationFile.Value = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Driven by CreateEncryptedFile and OnEncryptionStatus. It is used only when encryption is
        /// on.
        /// </summary>
        public MireRex.WPF.Controls.PercentageProgressBar FileCreationEncryption { get { return this._fileCreationEncryption; } set { this._fileCreationEncryption = value; } }

        /// <summary>
        /// During encryption this holds the total byte count passed as a long and widened to
        /// double.
        /// </summary>
        public double FileCreationEncryptionMaximum
        {
            get
            {

                return this._fileCreationEncryption.Maximum;

            }

            set
            {
                this._fileCreationEncryption.Dispatcher.Invoke(new Action(() =>
                    {

                        this._fileCreationEncryption.Maximum = value;

                    }));

                this.DoEvents();

            }

        }

        /// <summary>
        /// Holds the bytes processed so far during encryption.
        /// </summary>
        public double FileCreationEncryptionValue
        {

            get
            {

                return this._fileCreationEncryption.Value;

            }

            set
            {
                this._fileCreationEncryption.Dispatcher.Invoke(new Action(() =>
                    {

                        this._fileCreationEncryption.Value = value;

                    }));

                this.DoEvents();

            }

        }

        #endregion

        #endregion

        #region Files

        /// <summary>
        /// The zip is always written with the .mmc extension, next to the temporary directory and
        /// named like it. For example, directory "Copy_&lt;timestamp&gt;" gets the zip
        /// "Copy_&lt;timestamp&gt;.mmc" in the same parent.
        /// </summary>
        private string CompressedZipFile
        {

            get
            {

                // The timestamp format runs from year down to milliseconds, so two instances
                // created within the same millisecond would share these names.
                return Path.Combine(Constants.TemporaryPath, string.Format("Copy_{0:yyyy-MM-dd_HH-mm-ss-fff}.mmc", this._currentTime));

            }

        }

        /// <summary>
        /// The temporary file that GenerateCopyFile copies to FinalFileLocation.
        /// </summary>
        private string OriginFinalFile
        {

            get
            {

                string lRet = null;

                // Without encryption, the result equals CompressedZipFile, so the zip itself
                // becomes the final file.
                if (!(this.UseEncryption))
                {

                    lRet = Path.Combine(Constants.TemporaryPath, string.Format("Copy_{0:yyyy-MM-dd_HH-mm-ss-fff}.mmc", this._currentTime));

                }
                else
                {

                    // With encryption, this is the separate .mec file that Encrypter writes from
                    // the zip.
                    lRet = Path.Combine(Constants.TemporaryPath, string.Format("Copy_{0:yyyy-MM-dd_HH-mm-ss-fff}.mec", this._currentTime));

                }


                return lRet;

            }

        }


        #endregion

        #endregion

        // Dispose Method
        public void Dispose()
        {

            // All disposal work is skipped on a second call because IsDisposed is already true.
            if (!(this.IsDisposed))
            {

                #region Disposal Of Resources Held By Properties

                if ((_connectionString != null))
                {

                    GC.ReRegisterForFinalize(_connectionString);

                }

                if ((_tableSchema != null))
                {

                    GC.ReRegisterForFinalize(_tableSchema);

                }

                if ((_tableName != null))
                {

                    GC.ReRegisterForFinalize(_tableName);

                }

                if ((_schemaScript != null))
                {

                    GC.ReRegisterForFinalize(_schemaScript);

                }

                if ((_typeScript != null))
                {

                    GC.ReRegisterForFinalize(_typeScript);

                }

                if ((_assemblyScript != null))
                {

                    GC.ReRegisterForFinalize(_assemblyScript);

                }

                if ((_dataTypeAssemblyScript != null))
                {

                    GC.ReRegisterForFinalize(_dataTypeAssemblyScript);

                }

                if ((_tablesSelectScript != null))
                {

                    GC.ReRegisterForFinalize(_tablesSelectScript);

                }

                if ((_indexesSelectScript != null))
                {

                    GC.ReRegisterForFinalize(_indexesSelectScript);

                }

                if ((_foreignKeysSelectScript != null))
                {

                    GC.ReRegisterForFinalize(_foreignKeysSelectScript);

                }

                if ((_tablesColumnsSelectScript != null))
                {

                    GC.ReRegisterForFinalize(_tablesColumnsSelectScript);

                }

                if ((_indexesColumnsSelectScript != null))
                {

                    GC.ReRegisterForFinalize(_indexesColumnsSelectScript);

                }

                if ((_foreignKeysColumnsSelectScript != null))
                {

                    GC.ReRegisterForFinalize(_foreignKeysColumnsSelectScript);

                }

                if ((_primaryKeySelectScript != null))
                {

                    GC.ReRegisterForFinalize(_primaryKeySelectScript);

                }

                if ((_tableFunctionDependenciesScript != null))
                {

                    GC.ReRegisterForFinalize(_tableFunctionDependenciesScript);

                }

                // Each list is walked by index and every non-null item is disposed.
                if ((_typeList != null))
                {

                    for (int I = 0; I < _typeList.Count; I++)
                    {

                        if ((_typeList[I] != null))
                        {

                            _typeList[I].Dispose();

                        }
                    }
                }

                if ((_assemblyList != null))
                {

                    for (int I = 0; I < _assemblyList.Count; I++)
                    {

                        if ((_assemblyList[I] != null))
                        {

                            _assemblyList[I].Dispose();

                        }
                    }
                }

                if ((_dataTypeAssemblyList != null))
                {

                    for (int I = 0; I < _dataTypeAssemblyList.Count; I++)
                    {

                        if ((_dataTypeAssemblyList[I] != null))
                        {

                            _dataTypeAssemblyList[I].Dispose();

                        }
                    }
                }

                if ((_schemaList != null))
                {

                    for (int I = 0; I < _schemaList.Count; I++)
                    {

                        if ((_schemaList[I] != null))
                        {

                            _schemaList[I].Dispose();

                        }
                    }
                }

                if ((_tablesList != null))
                {

                    for (int I = 0; I < _tablesList.Count; I++)
                    {

                        if ((_tablesList[I] != null))
                        {

                            _tablesList[I].Dispose();

                        }
                    }
                }

                if ((_indexesList != null))
                {

                    for (int I = 0; I < _indexesList.Count; I++)
                    {

                        if ((_indexesList[I] != null))
                        {

                            _indexesList[I].Dispose();

                        }
                    }
                }

                if ((_foreignKeysList != null))
                {

                    for (int I = 0; I < _foreignKeysList.Count; I++)
                    {

                        if ((_foreignKeysList[I] != null))
                        {

                            _foreignKeysList[I].Dispose();

                        }
                    }
                }

                if ((_tablesColumnsList != null))
                {

                    for (int I = 0; I < _tablesColumnsList.Count; I++)
                    {

                        if ((_tablesColumnsList[I] != null))
                        {

                            _tablesColumnsList[I].Dispose();

                        }
                    }
                }

                if ((_indexesColumnsList != null))
                {

                    for (int I = 0; I < _indexesColumnsList.Count; I++)
                    {

                        if ((_indexesColumnsList[I] != null))
                        {

                            _indexesColumnsList[I].Dispose();

                        }
                    }
                }

                if ((_foreignKeysColumnsList != null))
                {

                    for (int I = 0; I < _foreignKeysColumnsList.Count; I++)
                    {

                        if ((_foreignKeysColumnsList[I] != null))
                        {

                            _foreignKeysColumnsList[I].Dispose();

                        }
                    }
                }

                if ((_primaryKeyList != null))
                {

                    for (int I = 0; I < _primaryKeyList.Count; I++)
                    {

                        if ((_primaryKeyList[I] != null))
                        {

                            _primaryKeyList[I].Dispose();

                        }
                    }
                }

                if ((_tableFunctionDependenciesList != null))
                {

                    for (int I = 0; I < _tableFunctionDependenciesList.Count; I++)
                    {

                        if ((_tableFunctionDependenciesList[I] != null))
                        {

                            _tableFunctionDependenciesList[I].Dispose();

                        }
                    }
                }

                if ((_functionCodeList != null))
                {

                    for (int I = 0; I < _functionCodeList.Count; I++)
                    {

                        if ((_functionCodeList[I] != null))
                        {

                            _functionCodeList[I].Dispose();

                        }
                    }
                }

                // The value accumulators are saved but not disposed in CreateDataFiles, so this is
                // where they are released.
                if ((_binaryValues != null))
                {

                    _binaryValues.Dispose();

                }

                if ((_booleanValues != null))
                {

                    _booleanValues.Dispose();

                }

                if ((_dateTimeValues != null))
                {

                    _dateTimeValues.Dispose();

                }

                if ((_numericValues != null))
                {

                    _numericValues.Dispose();

                }

                if ((_stringValues != null))
                {

                    _stringValues.Dispose();

                }

                GC.ReRegisterForFinalize(_indexInitialIndex);
                GC.ReRegisterForFinalize(_indexFinalIndex);

                if ((_finalFileLocation != null))
                {

                    GC.ReRegisterForFinalize(_finalFileLocation);

                }

                GC.ReRegisterForFinalize(_compressLevel);
                GC.ReRegisterForFinalize(_useEncryption);

                if ((_encryptionPassword != null))
                {

                    GC.ReRegisterForFinalize(_encryptionPassword);

                }

                if ((_temporaryFilesPath != null))
                {

                    GC.ReRegisterForFinalize(_temporaryFilesPath);

                }

                GC.ReRegisterForFinalize(_foreignKeysInitialIndex);
                GC.ReRegisterForFinalize(_foreignKeysFinalIndex);
                GC.ReRegisterForFinalize(_checkConstraintsInitialIndex);
                GC.ReRegisterForFinalize(_checkConstraintsFinalIndex);
                GC.ReRegisterForFinalize(_currentTime);

                #endregion

                #region Disposal of Resources Held By This Object

                GC.ReRegisterForFinalize(this);

                // Set last, so only a Dispose that runs to completion marks the instance as
                // disposed.
                IsDisposed = true;

                #endregion

            }

        }

        // Get Referencied items, considering Check Constraints
        internal void GetReferenciedCheckConstraints(string TableSchema, string TableName)
        {

            // Ensures _checkConstraintsList holds the given table's check constraints and points
            // the check constraint range at them. The database is queried only when no entry for
            // the table exists yet.
            CopyCheckConstraints ccc = null;

            try
            {

                // The list is created lazily here, so CurrentCheckConstraintsList can return empty
                // lists before any table is requested.
                if ((this._checkConstraintsList == null))
                {

                    this._checkConstraintsList = new List<CopyCheckConstraints>();

                }

                // Matching is by schema and table name, because IDs are not assigned until SetIDs
                // runs. A table whose first query returned nothing still fails this check and is
                // queried again on the next call.
                if ((!this._checkConstraintsList.Exists(item => item.TableSchema == TableSchema && item.TableName == TableName)))
                {

                    // The script is formatted with the schema as {0} and the table as {1}.
                    ccc = new CopyCheckConstraints(this._connectionString, string.Format(this._checkConstraintsScript, TableSchema, TableName));

                    // Records the count before appending, because the new rows start there.
                    // Example: 7 existing rows plus 3 new ones give initial 7 and final 9.
                    this._checkConstraintsInitialIndex = this._checkConstraintsList.Count;

                    this._checkConstraintsList.AddRange(ccc.ToList(TableSchema, TableName));

                    // Nothing was appended, so both ends are set to -1 and
                    // CurrentCheckConstraintsList returns an empty list.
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

                    // The table's rows were appended in one block, so the first and last match
                    // bound exactly that table's entries.
                    this._checkConstraintsInitialIndex = this._checkConstraintsList.FindIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);
                    this._checkConstraintsFinalIndex = this._checkConstraintsList.FindLastIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);

                }
            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                if ((ccc != null))
                {

                    // The loader is disposed in finally. The rows already copied into the list
                    // through ToList stay in the list.
                    ccc.Dispose();

                }
            }
        }

        /// <summary>
        /// Like GetReferenciedIndex, but it also returns the inclusive range as a two-item array
        /// {first, last}, which SetParentTables loops over.
        /// </summary>
        internal int[] GetReferenciedForeignKeys(string TableSchema, string TableName)
        {

            CopyForeignKeys cfk = null;
            int[] lRet = null;

            try
            {

                lRet = new int[2];

                if ((this._foreignKeysList == null))
                {

                    this._foreignKeysList = new List<CopyForeignKeys>();

                }

                // Defaults the start to the current count, so newly appended rows begin there.
                lRet[0] = this._foreignKeysList.Count;

                if ((!this._foreignKeysList.Exists(item => item.TableSchema == TableSchema && item.TableName == TableName)))
                {

                    // The foreign key script is run unformatted. ToList receives the schema and
                    // table instead.
                    cfk = new CopyForeignKeys(this._connectionString, this._foreignKeysSelectScript);

                    this._foreignKeysList.AddRange(cfk.ToList(TableSchema, TableName));

                    // If the query returned nothing, this is the start minus 1. Example: a count
                    // of 5 gives {5, 4}, and a loop from 5 to 4 runs zero times.
                    lRet[1] = this._foreignKeysList.Count - 1;

                }
                else
                {

                    // For a table already loaded, these bounds find its existing contiguous block.
                    lRet[0] = this._foreignKeysList.FindIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);
                    lRet[1] = this._foreignKeysList.FindLastIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);

                }

                // The same range is stored for CurrentForeignKeysList, so it tracks the table last
                // passed here.
                this._foreignKeysInitialIndex = lRet[0];
                this._foreignKeysFinalIndex = lRet[1];

            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                if ((cfk != null))
                {

                    cfk.Dispose();

                }
            }

            return lRet;

        }

        // Get Referenciated Items, considering Indexes
        internal void GetReferenciedIndex(string TableSchema, string TableName)
        {

            // Mirrors GetReferenciedCheckConstraints for indexes, and keeps the same -1 convention
            // when the query returns nothing.
            CopyIndexes ci = null;

            try
            {

                if ((this._indexesList == null))
                {

                    this._indexesList = new List<CopyIndexes>();

                }

                // The database is queried only the first time a table is seen, so repeated UI
                // visits reuse the cached rows and their IsSelected flags.
                if ((!this._indexesList.Exists(item => item.TableSchema == TableSchema && item.TableName == TableName)))
                {

                    // Indexes are fetched for one table at a time, with the schema and table
                    // substituted into the template.
                    ci = new CopyIndexes(this._connectionString, string.Format(this._indexesSelectScript, TableSchema, TableName));

                    this._indexInitialIndex = this._indexesList.Count;

                    this._indexesList.AddRange(ci.ToList(TableSchema, TableName));

                    if (this._indexesList.Count == this._indexInitialIndex)
                    {

                        // Nothing was added, so both ends are -1 and the current index view is
                        // empty.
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

                    // The first and last entries of the table's existing block are located by
                    // name.
                    this._indexInitialIndex = this._indexesList.FindIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);
                    this._indexFinalIndex = this._indexesList.FindLastIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);

                }
            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                if ((ci != null))
                {

                    ci.Dispose();

                }
            }
        }

        /// <summary>
        /// Method to create the Copy File.
        /// </summary>
        internal void GenerateCopyFile()
        {

            // The steps must run in this order. Stripping decides which tables, indexes and keys
            // remain. The missing lists are queried only for what remains. SetIDs needs every
            // list. CreateMetaDataFiles creates the temporary directory that CreateDataFiles
            // writes into, and CreateDataFiles relies on the CopyDataType that SetDataTypeID
            // assigns.
            try
            {

                // Validate the generation of the Copy File
                this.ValidateGeneration();

                // These lists will be filled when the Element is selected by the user. Remove the ones that were not selected
                this.StripPreLoadedLists();

                // These are only an organzation to make this process easier.
                this.GetMissingLists();

                // Prepare the ID for Selects
                this.SetIDs();

                // Create the Meta Data Files
                this.CreateMetaDataFiles();

                // Create the Data Files
                this.CreateDataFiles();

                // Create the Zip File
                if ((this.CreateZipFile()))
                {

                    // Fills the file bar after a successful zip, whatever the last compression
                    // callback reported.
                    this.FileCreationFileValue = this.FileCreationFileMaximum;

                    // Encrypt the File
                    if ((this.UseEncryption))
                    {

                        // Reads the .mmc zip and writes the .mec OriginFinalFile, so the zip must
                        // exist before this call.
                        this.CreateEncryptedFile();

                    }

                    // Overwrites any existing file at the destination. Without encryption, the
                    // source is the zip itself.
                    System.IO.File.Copy(this.OriginFinalFile, this.FinalFileLocation, true);

                    // Delete the temporary files
                    this.DeleteTemporaryFiles();

                }
                else
                {

                    // Temporaries are removed before the failure is raised.
                    this.DeleteTemporaryFiles();

                    throw new System.Exception("The Copy File could not be compressed.");

                }

            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {
            }

        }

        // Change all the Tables Selected=True or False
        internal void SelectAllCheckConstraints(bool IsSelected)
        {

            // Exceptions in this and the other Select* helpers are swallowed, so a failed bulk
            // toggle leaves earlier changes in place and reports nothing.
            try
            {

                if ((this._tablesList != null))
                {

                    if ((this._tablesList.Count > 0))
                    {

                        // Only selected tables that report existing check constraints are changed.
                        // Unselected tables keep their flag.
                        foreach (CopyTables ctItem in this._tablesList.FindAll(ctItem => ctItem.IsCheckConstraintsExisting && ctItem.IsSelected))
                        {

                            ctItem.IncludeCheckConstraints = IsSelected;

                        }
                    }
                }

            }
            catch (System.Exception)
            {
            }

        }

        // Change all the Tables Selected=True or False
        internal void SelectAllForeignKeys(bool IsSelected)
        {

            try
            {

                if ((this._tablesList != null))
                {

                    if ((this._tablesList.Count > 0))
                    {

                        // Only selected tables that report existing foreign keys are changed.
                        foreach (CopyTables ctItem in this._tablesList.FindAll(ctItem => ctItem.IsForeingKeyExisting && ctItem.IsSelected))
                        {

                            ctItem.IncludeForeignKeys = IsSelected;

                        }
                    }
                }

            }
            catch (System.Exception)
            {
            }

        }

        // Change all the Tables Selected=True or False
        internal void SelectAllIndexes(bool IsSelected)
        {

            try
            {

                if ((this._tablesList != null))
                {

                    if ((this._tablesList.Count > 0))
                    {

                        // Only selected tables that report existing indexes are changed.
                        foreach (CopyTables ctItem in this._tablesList.FindAll(ctItem => ctItem.IsIndexesExisting && ctItem.IsSelected))
                        {

                            ctItem.IncludeIndex = IsSelected;

                        }
                    }
                }

            }
            catch (System.Exception)
            {
            }

        }

        // Change all the Tables Selected=True or False
        internal void SelectAllTables(bool IsSelected)
        {

            try
            {

                if ((this._tablesList != null))
                {

                    if ((this._tablesList.Count > 0))
                    {

                        // Every table is changed, whatever its sub-object flags are.
                        foreach (CopyTables ctItem in this._tablesList)
                        {

                            ctItem.IsSelected = IsSelected;

                            // Deselecting a table also clears its index, foreign key and check
                            // constraint flags. Selecting a table sets none of them.
                            if ((!IsSelected))
                            {

                                ctItem.IncludeIndex = false;
                                ctItem.IncludeForeignKeys = false;
                                ctItem.IncludeCheckConstraints = false;

                            }
                        }
                    }
                }

            }
            catch (System.Exception)
            {
            }
        }

        // Change all the Check Constraints Selected=True or False
        internal void SelectAllCurrentCheckConstraints(bool IsSelected)
        {

            // Each access to CurrentCheckConstraintsList builds a new slice, but the items are
            // shared references, so setting IsSelected here updates the master list.
            try
            {

                if ((this.CurrentCheckConstraintsList != null))
                {

                    if ((this.CurrentCheckConstraintsList.Count > 0))
                    {

                        foreach (CopyCheckConstraints cfkItem in this.CurrentCheckConstraintsList)
                        {

                            cfkItem.IsSelected = IsSelected;

                        }
                    }
                }

            }
            catch (System.Exception)
            {
            }
        }

        // Change all the Foreign Keys Selected=True or False
        internal void SelectAllCurrentForeignKeys(bool IsSelected)
        {

            // Works on the foreign keys of the table last loaded by GetReferenciedForeignKeys
            // only.
            try
            {

                if ((this.CurrentForeignKeysList != null))
                {

                    if ((this.CurrentForeignKeysList.Count > 0))
                    {

                        foreach (CopyForeignKeys cfkItem in this.CurrentForeignKeysList)
                        {

                            cfkItem.IsSelected = IsSelected;

                        }
                    }
                }

            }
            catch (System.Exception)
            {
            }
        }

        // Change all the Indexes Selected=True or False
        internal void SelectAllCurrentIndexes(bool IsSelected)
        {

            // Works on the indexes of the table last loaded by GetReferenciedIndex only.
            try
            {

                if ((this.CurrentIndexesList != null))
                {

                    if ((this.CurrentIndexesList.Count > 0))
                    {

                        foreach (CopyIndexes ciItem in this.CurrentIndexesList)
                        {

                            ciItem.IsSelected = IsSelected;

                        }
                    }
                }

            }
            catch (System.Exception)
            {
            }
        }

        // Include all Parents of the Tables
        internal void SetParentTables(string TableSchema, string TableName)
        {

            // Makes sure every table that the given table's foreign keys point to is also
            // selected, marks the given table to include its foreign keys, and re-sorts so
            // selected tables come first.
            int[] position = null;

            try
            {

                // Loads the table's foreign keys if needed and returns their inclusive range.
                position = this.GetReferenciedForeignKeys(TableSchema, TableName);

                // The range is inclusive. For {5, 7}, keys 5, 6 and 7 are visited, while {5, 4}
                // visits none.
                for (int I = position[0]; I <= position[1]; I++)
                {

                    // Each referenced table must be present in _tablesList, because Find returns
                    // null otherwise and setting IsSelected throws.
                    this._tablesList.Find(item => item.TableSchema == this._foreignKeysList[I].ReferentiedTableSchema && item.TableName == this._foreignKeysList[I].ReferentiedTableName).IsSelected = true;

                }

                // The table itself must also be in _tablesList for the same reason.
                this._tablesList.Find(item => item.TableSchema == TableSchema && item.TableName == TableName).IncludeForeignKeys = true;


                // Selected tables sort first, then by schema, then by name. The result is a new
                // list assigned to the field.
                this._tablesList = this._tablesList.OrderBy(first => first.IsSelected ? 0 : 1).ThenBy(second => second.TableSchema).ThenBy(third => third.TableName).ToList();

            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                if ((position != null))
                {

                    GC.ReRegisterForFinalize(position);

                }

            }

        }

        // Creating Data Files
        private void CreateDataFiles()
        {

            // These working variables are reset at the top of each table iteration.
            int indexTmp = -1;
            int finalIndexTmp = -1;
            int j = 0;
            int[] columnIndex = null;

            CopyTableValues ctv = null;
            SqlConnection connSqlServer = null;
            SqlCommand cmdSqlServer = null;
            SqlDataReader drSqlServer = null;

            try
            {

                // The five accumulators are created once for the whole export and shared by
                // reference with every table's CopyTableValues.
                this._binaryValues = new CopyBinaryValues();
                this._booleanValues = new CopyBooleanValues();
                this._dateTimeValues = new CopyDateTimeValues();
                this._numericValues = new CopyNumericValues();
                this._stringValues = new CopyStringValues();

                foreach (CopyTables ct in _tablesList)
                {

                    indexTmp = -1;
                    finalIndexTmp = -1;
                    j = 0;
                    columnIndex = null;

                    // Set the start up
                    this.TableDataOfValue = "Table Data of [" + ct.TableSchema + "].[" + ct.TableName + "]:";

                    // The accumulators are passed by ref, so values for every table collect in the
                    // same five objects.
                    ctv = new CopyTableValues(ct.TableSchema, ct.TableName, ref this._binaryValues, ref this._booleanValues, ref this._dateTimeValues, ref this._numericValues, ref this._stringValues);

                    // The table's column rows are found by the IDs SetTableID assigned, so this
                    // step depends on SetIDs having run.
                    indexTmp = this._tablesColumnsList.FindIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    finalIndexTmp = this._tablesColumnsList.FindLastIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    // Set the connection
                    connSqlServer = new SqlConnection(this._connectionString);

                    // A new connection is opened for each table and closed before that table's
                    // values are saved.
                    connSqlServer.Open();

                    // Prepare the Select
                    cmdSqlServer = new SqlCommand(ct.GetSelectScript(CopyTablesColumns.GetColumnList(this._tablesColumnsList.GetRange(indexTmp, finalIndexTmp - indexTmp + 1))), connSqlServer);

                    // A timeout of 0 lets the command run without any time limit, which large
                    // tables may need.
                    cmdSqlServer.CommandTimeout = 0;

                    drSqlServer = cmdSqlServer.ExecuteReader();

                    // Set the CountRows
                    if ((drSqlServer.HasRows))
                    {

                        while (drSqlServer.Read())
                        {

                            // Sets the bar's maximum from the count row. A count of 1200 gives a
                            // maximum of 1200 and resets the value to 0.
                            this.CreatingTableDataMaximum = System.Convert.ToDouble(drSqlServer.GetValue(0).ToString());
                            this.CreatingTableDataValue = 0;

                        }

                        // Moves on to the second result set, which holds the data rows.
                        drSqlServer.NextResult();

                        if ((drSqlServer.HasRows))
                        {

                            // One slot per metadata column of the table, including computed
                            // columns.
                            columnIndex = new int[finalIndexTmp - indexTmp + 1];

                            // Get the ordinal postion of every column in the result set
                            foreach (CopyTablesColumns ctc in this._tablesColumnsList.GetRange(indexTmp, finalIndexTmp - indexTmp + 1))
                            {
                                // A name missing from the result set makes GetOrdinal throw. The
                                // exception is swallowed and j is not advanced for that name.
                                try
                                {

                                    columnIndex[j] = drSqlServer.GetOrdinal(ctc.ColumnName);
                                    j += 1;

                                }
                                catch (System.Exception)
                                {
                                }

                            }

                            while (drSqlServer.Read())
                            {

                                // Starts a new row in the table's value store before its columns
                                // are set.
                                ctv.AddNewRow();

                                // j restarts at 0 so it walks columnIndex in step with the
                                // metadata columns.
                                j = 0;

                                foreach (CopyTablesColumns ctc in this._tablesColumnsList.GetRange(indexTmp, finalIndexTmp - indexTmp + 1))
                                {

                                    // Computed columns are read from no field, but j still
                                    // advances past them below.
                                    if (!(ctc.IsComputed))
                                    {

                                        // The value is stored by the column's ordinal position and
                                        // its CopyDataType, which SetDataTypeID assigned.
                                        ctv.SetValue(ctc.OrdinalPosition, ctc.CopyDataType, drSqlServer.GetValue(columnIndex[j]));

                                    }

                                    j += 1;

                                }

                                // Advances the table's bar by one for each data row.
                                this.CreatingTableDataValue += 1;

                            }
                        }
                    }

                    // Reader, command and connection are released here for each table, so the
                    // finally block only handles the objects of a table that failed partway.
                    drSqlServer.Close();
                    drSqlServer.Dispose();

                    cmdSqlServer.Dispose();

                    connSqlServer.Close();
                    connSqlServer.Dispose();

                    // Writes this table's own file into the temporary directory, which
                    // CreateMetaDataFiles created earlier.
                    ctv.Save(this._temporaryFilesPath);

                }

                // Fills the bar after the last table, including when the last table had no rows.
                this.CreatingTableDataValue = this.CreatingTableDataMaximum;

                // The shared accumulators are saved once, after all tables have been read.
                this._binaryValues.Save(this._temporaryFilesPath);
                this._booleanValues.Save(this._temporaryFilesPath);
                this._dateTimeValues.Save(this._temporaryFilesPath);
                this._numericValues.Save(this._temporaryFilesPath);
                this._stringValues.Save(this._temporaryFilesPath);

            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                // ctv here is the last table's value store. An earlier table's store is replaced
                // in the loop without being disposed there.
                if ((ctv != null))
                {

                    ctv.Dispose();

                }

                if ((drSqlServer != null))
                {

                    // The reader is closed only if it is still open, so a reader already closed
                    // inside the loop is not closed again.
                    if ((!drSqlServer.IsClosed))
                    {

                        drSqlServer.Close();

                    }

                    drSqlServer.Dispose();

                }

                if ((cmdSqlServer != null))
                {

                    cmdSqlServer.Dispose();

                }

                if ((connSqlServer != null))
                {

                    // Close is skipped when the connection is already Closed or Broken, and
                    // Dispose follows either way.
                    if ((connSqlServer.State != ConnectionState.Closed) && (connSqlServer.State != ConnectionState.Broken))
                    {

                        connSqlServer.Close();

                    }

                    connSqlServer.Dispose();

                }

                GC.ReRegisterForFinalize(indexTmp);
                GC.ReRegisterForFinalize(finalIndexTmp);
                GC.ReRegisterForFinalize(j);

                if ((columnIndex != null))
                {

                    GC.ReRegisterForFinalize(columnIndex);

                }

            }

        }

        // Creating Meta Data Files
        private void CreateMetaDataFiles()
        {

            // Writes every metadata file into the temporary directory. It saves the whole-list
            // files first, then the per-table files for columns, indexes, foreign keys, index
            // columns, foreign key columns, primary keys, dependencies, function code and check
            // constraints.
            int indexTmp = -1;
            int finalIndexTmp = -1;

            List<CopyFunctionCode> fcTmp = null;

            try
            {

                // The directory path was computed in the constructor but is created only here,
                // before the first save.
                if ((!Directory.Exists(this._temporaryFilesPath)))
                {

                    Directory.CreateDirectory(this._temporaryFilesPath);

                }

                #region Meta Datas - Only 1 piece of code, save not needed

                // Whole-list saves have no finer progress, so each bar goes from 0 to 1 around its
                // single call.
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

                #endregion

                #region Meta Data by Table

                // Every per-table bar gets the table count as its maximum and advances once per
                // table.
                this.CreatingMetaDataFilesTableColumnsMaximum = this._tablesList.Count;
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

                // IDs from SetIDs are used to find each table's rows in every list.
                foreach (CopyTables ct in this._tablesList)
                {

                    indexTmp = -1;
                    finalIndexTmp = -1;

                    // Columns
                    indexTmp = this._tablesColumnsList.FindIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    finalIndexTmp = this._tablesColumnsList.FindLastIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    // Each list keeps a table's rows in one contiguous block, so the first and
                    // last matches bound them. When the table has no rows, the save is skipped but
                    // the bar still advances.
                    if ((indexTmp > -1 && finalIndexTmp > -1))
                    {

                        // Example: if the table's columns occupy positions 12 to 17, GetRange(12,
                        // 6) is saved under the table's schema and name.
                        CopyTablesColumns.Save(this._tablesColumnsList.GetRange(indexTmp, finalIndexTmp - indexTmp + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);

                    }

                    this.CreatingMetaDataFilesTableColumnsValue += 1;

                    // Indexes
                    indexTmp = this._indexesList.FindIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    // Index rows were appended per table by GetReferenciedIndex, and RemoveAll
                    // keeps their order, so the range is contiguous.
                    finalIndexTmp = this._indexesList.FindLastIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if ((indexTmp > -1 && finalIndexTmp > -1))
                    {

                        CopyIndexes.Save(this._indexesList.GetRange(indexTmp, finalIndexTmp - indexTmp + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);

                    }

                    this.CreatingMetaDataFilesIndexValue += 1;

                    // Foreign Keys
                    indexTmp = this._foreignKeysList.FindIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    // Foreign key rows are matched by the SchemaID and TableID that SetTableID
                    // copied from the table.
                    finalIndexTmp = this._foreignKeysList.FindLastIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if ((indexTmp > -1 && finalIndexTmp > -1))
                    {

                        CopyForeignKeys.Save(this._foreignKeysList.GetRange(indexTmp, finalIndexTmp - indexTmp + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);

                    }

                    this.CreatingMetaDataFilesForeignKeyValue += 1;

                    // Indexes Columns
                    indexTmp = this._indexesColumnsList.FindIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    // Index column rows were appended per index in _indexesList order, so a
                    // table's rows stay together.
                    finalIndexTmp = this._indexesColumnsList.FindLastIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if ((indexTmp > -1 && finalIndexTmp > -1))
                    {

                        CopyIndexesColumns.Save(this._indexesColumnsList.GetRange(indexTmp, finalIndexTmp - indexTmp + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);

                    }

                    this.CreatingMetaDataFilesIndexColumnsValue += 1;

                    // Foreign Keys Columns
                    indexTmp = this._foreignKeysColumnsList.FindIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    // Foreign key column rows are matched on the owning table, not the referenced
                    // one.
                    finalIndexTmp = this._foreignKeysColumnsList.FindLastIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if ((indexTmp > -1 && finalIndexTmp > -1))
                    {

                        CopyForeignKeysColumns.Save(this._foreignKeysColumnsList.GetRange(indexTmp, finalIndexTmp - indexTmp + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);

                    }

                    this.CreatingMetaDataFilesForeignKeyColumnsValue += 1;

                    // Primary Key
                    indexTmp = this._primaryKeyList.FindIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    // Primary key rows were fetched per table in GetPrimaryKeyList, so each
                    // table's rows form one block.
                    finalIndexTmp = this._primaryKeyList.FindLastIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if ((indexTmp > -1 && finalIndexTmp > -1))
                    {

                        CopyPrimaryKey.Save(this._primaryKeyList.GetRange(indexTmp, finalIndexTmp - indexTmp + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);

                    }

                    this.CreatingMetaDataFilesPrimaryKeyValue += 1;

                    // Table Function Dependency and Function Code
                    indexTmp = this._tableFunctionDependenciesList.FindIndex(item => item.TableSchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    // Dependencies use TableSchemaID rather than SchemaID for the table side.
                    finalIndexTmp = this._tableFunctionDependenciesList.FindLastIndex(item => item.TableSchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if ((indexTmp > -1 && finalIndexTmp > -1))
                    {

                        CopyTableFunctionDependencies.Save(this._tableFunctionDependenciesList.GetRange(indexTmp, finalIndexTmp - indexTmp + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);

                        // Function Code
                        if ((fcTmp == null))
                        {

                            // fcTmp is reused across tables. It is created once and cleared for
                            // each table that has dependencies.
                            fcTmp = new List<CopyFunctionCode>();

                        }
                        else
                        {

                            fcTmp.Clear();

                        }

                        foreach (CopyTableFunctionDependencies ctfd in this._tableFunctionDependenciesList.FindAll(item => item.TableSchemaID == ct.TableSchemaID && item.TableID == ct.TableID))
                        {

                            // Each dependency's function code is found by the
                            // TableFunctionDependencyID that SetTableFunctionDependenciesID
                            // copied. A dependency with no matching code would add null.
                            fcTmp.Add(this._functionCodeList.Find(fcItem => fcItem.TableFunctionDependencyID == ctfd.TableFunctionDependencyID));

                        }

                        if ((indexTmp > -1 && finalIndexTmp > -1))
                        {

                            CopyFunctionCode.Save(fcTmp, this._temporaryFilesPath, ct.TableSchema, ct.TableName);

                        }
                    }

                    this.CreatingMetaDataTableFunctionDependenciesValue += 1;

                    // Check Constraints
                    indexTmp = this._checkConstraintsList.FindIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);
                    finalIndexTmp = this._checkConstraintsList.FindLastIndex(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if ((indexTmp > -1 && finalIndexTmp > -1))
                    {

                        CopyCheckConstraints.Save(this._checkConstraintsList.GetRange(indexTmp, finalIndexTmp - indexTmp + 1), this._temporaryFilesPath, ct.TableSchema, ct.TableName);

                    }

                    this.CreatingMetaDataFilesCheckConstraintValue += 1;

                }


                #endregion

            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                GC.ReRegisterForFinalize(indexTmp);
                GC.ReRegisterForFinalize(finalIndexTmp);

                if ((fcTmp != null))
                {

                    GC.ReRegisterForFinalize(fcTmp);

                }

            }

        }

        // Creating Save File Dialog
        private void CreateSaveFileDialog()
        {

            try
            {

                // The dialog is only configured here. The view decides when to show it.
                this._saveFileDialog = new System.Windows.Forms.SaveFileDialog();

                // Two filter entries, plain .mmc and encrypted .mec. The extension chosen in the
                // dialog does not change UseEncryption.
                this._saveFileDialog.Filter = "MireRex Copy File (*.mmc)|*.mmc|MireRex Encrypted Copy File (*.mec)|*.mec";
                this._saveFileDialog.Title = "Select the Location";
                this._saveFileDialog.InitialDirectory = Constants.DesktopPath;
                // Starts the dialog at the suggested name from CreateFinalFileNameExample, which
                // must run first.
                this._saveFileDialog.FileName = this._finalFileLocation;

            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

        // Creating the Final File Name Example 
        private void CreateFinalFileNameExample()
        {

            try
            {

                // The name is chosen by priority. With database "Sales" it is Desktop\Sales.mmc.
                // Otherwise, schema "dbo" with table "Orders" gives Desktop\dbo_Orders.mmc.
                // Otherwise it is Desktop\Copy_File.mmc.
                if ((!string.IsNullOrEmpty(this._database)))
                {

                    this._finalFileLocation = System.IO.Path.Combine(Constants.DesktopPath, string.Format("{0}.mmc", this._database));

                }
                else
                {

                    // Both schema and table must be non-empty here. A single value falls through
                    // to the generic name.
                    if ((!string.IsNullOrEmpty(this._tableSchema)) && (!string.IsNullOrEmpty(this._tableName)))
                    {

                        this._finalFileLocation = System.IO.Path.Combine(Constants.DesktopPath, string.Format("{0}_{1}.mmc", this._tableSchema, this._tableName));

                    }
                    else
                    {

                        this._finalFileLocation = System.IO.Path.Combine(Constants.DesktopPath, "Copy_File.mmc");

                    }

                }

            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

        // Creating Temporary Library
        private void CreateTemporaryDirectory()
        {

            try
            {

                // Only the path is built here. It sits under Constants.TemporaryPath and is named
                // from _currentTime.
                this._temporaryFilesPath = System.IO.Path.Combine(Constants.TemporaryPath, string.Format("Copy_{0:yyyy-MM-dd_HH-mm-ss-fff}", this._currentTime));

            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

        // Generate the Zip File
        private bool CreateZipFile()
        {

            bool lRet = false;
            ZipCompressor zipFile = null;

            try
            {

                // The bar starts at 1 as a placeholder. Compression callbacks replace the maximum
                // with the real file count.
                this.FileCreationFileMaximum = 1;
                this.FileCreationFileValue = 0;

                zipFile = new ZipCompressor();

                // Progress is reported through OnCompressionStatus while Compress runs on this
                // thread.
                zipFile.CompressionStatus += new ZipCompressor.CompressionStatusEvent(OnCompressionStatus);

                // Compresses the whole temporary directory into CompressedZipFile. The result of
                // Compress is what GenerateCopyFile checks to decide success.
                lRet = zipFile.Compress(this._temporaryFilesPath, this.CompressedZipFile, System.Convert.ToInt32(this.CompressLevel), true, true);

                // Both are reset to 1 so the bar shows complete whatever count the callbacks last
                // reported.
                this.FileCreationFileValue = 1;
                this.FileCreationFileMaximum = 1;

            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                if ((zipFile != null))
                {

                    // The compressor is disposed even when Compress throws, so its event
                    // subscription goes with it.
                    zipFile.Dispose();

                }

            }

            return lRet;

        }

        // Encrypt File
        private void CreateEncryptedFile()
        {

            Encrypter enc = null;

            try
            {

                this.FileCreationEncryptionMaximum = 1;
                this.FileCreationEncryptionValue = 0;

                // The encrypter reports byte progress through OnEncryptionStatus during the call
                // below.
                enc = new Encrypter();

                enc.EncryptionStatus += new Encrypter.EncryptionStatusEvent(OnEncryptionStatus);

                // Reads the .mmc zip and writes the .mec temporary file with the given password.
                // The zip is left for DeleteTemporaryFiles.
                enc.EncryptFile(this.CompressedZipFile, this.OriginFinalFile, this.EncryptionPassword);

                // Forces the bar to full, the same way as after compression.
                this.FileCreationEncryptionValue = 1;
                this.FileCreationEncryptionMaximum = 1;

            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                if ((enc != null))
                {

                    enc.Dispose();

                }

            }

        }

        // Delete the Temporary Files
        private void DeleteTemporaryFiles()
        {

            // Any failure while deleting is swallowed, so cleanup never hides the result or
            // exception of the main steps.
            try
            {

                if ((Directory.Exists(this._temporaryFilesPath)))
                {

                    // The recursive delete removes the metadata and data files together with the
                    // directory.
                    Directory.Delete(this._temporaryFilesPath, true);

                }

                // Without encryption, this zip is also OriginFinalFile and is deleted only after
                // GenerateCopyFile has copied it.
                if ((System.IO.File.Exists(this.CompressedZipFile)))
                {

                    System.IO.File.Delete(this.CompressedZipFile);

                }

                // The .mec file exists only in encryption mode. Without encryption,
                // OriginFinalFile is the zip just deleted.
                if ((this.UseEncryption))
                {

                    if ((System.IO.File.Exists(this.OriginFinalFile)))
                    {

                        System.IO.File.Delete(this.OriginFinalFile);

                    }
                }
            }
            catch (System.Exception)
            {
            }
        }


        // DoEvents
        private void DoEvents()
        {

            try
            {

                // Processes pending Windows Forms messages so the window stays responsive while
                // long steps run on the UI thread. Errors from it are ignored.
                System.Windows.Forms.Application.DoEvents();

            }
            catch (System.Exception)
            {
            }

        }

        // Fill missing lists
        private void GetMissingLists()
        {

            try
            {

                // Each call rebuilds its list from scratch for the tables, indexes and foreign
                // keys left after StripPreLoadedLists.
                this.GetTableColumnList();
                this.GetTableFunctionDependenciesList();
                this.GetIndexesColumnList();
                this.GetForeignKeysColumnList();
                this.GetPrimaryKeyList();
                this.GetAssembliesList();
                this.GetDataTypeAssemblyList();

            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

        // Get Assemblies List
        private void GetAssembliesList()
        {

            CopyAssemblies ca = null;

            try
            {

                // The assembly list is loaded in full with one query, so the bar has one step.
                this.MissingMetaDataAssembliesMaximum = 1;
                this.MissingMetaDataAssembliesValue = 0;

                ca = new CopyAssemblies(this._connectionString, this._assemblyScript);

                // Replaces any earlier list with a new one. No selection filter applies to
                // assemblies.
                this._assemblyList = ca.ToList();

                this.MissingMetaDataAssembliesValue = 1;

            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                if ((ca != null))
                {

                    ca.Dispose();

                }

            }

        }

        // Get Data Type Assembly List
        private void GetDataTypeAssemblyList()
        {

            CopyDataTypeAssembly cdta = null;

            try
            {

                // A single query with a single progress step.
                this.MissingMetaDataAssembliesDataMaximum = 1;
                this.MissingMetaDataAssembliesDataValue = 0;

                cdta = new CopyDataTypeAssembly(this._connectionString, this._dataTypeAssemblyScript);

                this._dataTypeAssemblyList = cdta.ToList();

                this.MissingMetaDataAssembliesDataValue = 1;

            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                if ((cdta != null))
                {
                    cdta.Dispose();

                }

            }

        }

        // Get Foreign Key Columns List
        private void GetForeignKeysColumnList()
        {

            CopyForeignKeysColumns fkc = null;

            try
            {

                // Column rows are fetched once per remaining foreign key, so the bar counts keys.
                this.MissingMetaDataForeignKeysColumnsMaximum = this._foreignKeysList.Count;
                this.MissingMetaDataForeignKeysColumnsValue = 0;

                fkc = new CopyForeignKeysColumns(this._connectionString, this._foreignKeysColumnsSelectScript);

                // The list is rebuilt each time, so a second generation starts from the current
                // foreign key list rather than appending to old rows.
                this._foreignKeysColumnsList = new List<CopyForeignKeysColumns>();

                foreach (CopyForeignKeys cfk in this._foreignKeysList)
                {

                    // Appends rows key by key, so each key's columns, and therefore each table's
                    // columns, stay contiguous.
                    this._foreignKeysColumnsList.AddRange(fkc.ToList(cfk.TableSchema, cfk.TableName, cfk.ForeignKeyName));

                    this.MissingMetaDataForeignKeysColumnsValue += 1;

                }
            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                if ((fkc != null))
                {

                    fkc.Dispose();

                }
            }
        }

        // Get Indexes Column List
        private void GetIndexesColumnList()
        {
            CopyIndexesColumns ic = null;

            try
            {

                // Column rows are fetched once per remaining index.
                this.MissingMetaDataIndexesColumnsMaximum = this._indexesList.Count;
                this.MissingMetaDataIndexesColumnsValue = 0;

                ic = new CopyIndexesColumns(this._connectionString, this._indexesColumnsSelectScript);

                this._indexesColumnsList = new List<CopyIndexesColumns>();

                foreach (CopyIndexes ci in this._indexesList)
                {

                    // Rows are appended in _indexesList order, which keeps each table's index
                    // columns together for CreateMetaDataFiles.
                    this._indexesColumnsList.AddRange(ic.ToList(ci.TableSchema, ci.TableName, ci.IndexName));

                    this.MissingMetaDataIndexesColumnsValue += 1;

                }
            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                if ((ic != null))
                {

                    ic.Dispose();

                }

            }

        }

        // Get Primary Key List
        private void GetPrimaryKeyList()
        {

            CopyPrimaryKey pk = null;

            try
            {

                // Primary key rows are fetched once per selected table.
                this.MissingMetaDataPrimaryKeysMaximum = this._tablesList.Count;
                this.MissingMetaDataPrimaryKeysValue = 0;

                pk = new CopyPrimaryKey(this._connectionString, this._primaryKeySelectScript);

                this._primaryKeyList = new List<CopyPrimaryKey>();

                foreach (CopyTables ct in this._tablesList)
                {

                    this._primaryKeyList.AddRange(pk.ToList(ct.TableSchema, ct.TableName));

                    this.MissingMetaDataPrimaryKeysValue += 1;

                }
            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                if ((pk != null))
                {

                    pk.Dispose();

                }

            }

        }

        // Get Table Column List
        private void GetTableColumnList()
        {

            CopyTablesColumns tc = null;

            try
            {

                // Column rows are fetched once per selected table.
                this.MissingMetaDataTableColumnsMaximum = this._tablesList.Count;
                this.MissingMetaDataTableColumnsValue = 0;

                tc = new CopyTablesColumns(this._connectionString, this._tablesColumnsSelectScript);

                this._tablesColumnsList = new List<CopyTablesColumns>();

                foreach (CopyTables ct in this._tablesList)
                {

                    // Appending per table keeps each table's columns in one block, which both file
                    // writers rely on.
                    this._tablesColumnsList.AddRange(tc.ToList(ct.TableSchema, ct.TableName));

                    this.MissingMetaDataTableColumnsValue += 1;

                }
            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                if ((tc != null))
                {

                    tc.Dispose();

                }

            }

        }

        // Get Dependencies and Function List
        private void GetTableFunctionDependenciesList()
        {

            CopyTableFunctionDependencies ctfd = null;
            CopyFunctionCode fc = null;

            // Holds the dependency count seen so far, to detect whether the current table added
            // any.
            int intTmpMax = 0;

            try
            {

                this.MissingTableFunctionDependenciesMaximum = this._tablesList.Count;
                this.MissingTableFunctionDependenciesValue = 0;

                ctfd = new CopyTableFunctionDependencies(this._connectionString, this._tableFunctionDependenciesScript);

                // Built from scratch in table order. SetTableFunctionDependenciesID and
                // CreateMetaDataFiles rely on that order.
                this._tableFunctionDependenciesList = new List<CopyTableFunctionDependencies>();

                foreach (CopyTables ct in this._tablesList)
                {

                    this._tableFunctionDependenciesList.AddRange(ctfd.ToList(ct.TableSchema, ct.TableName));

                    // The count changed, so this table added at least one dependency, and the
                    // bar's maximum grows by one.
                    if (!(intTmpMax == this._tableFunctionDependenciesList.Count))
                    {

                        intTmpMax = this._tableFunctionDependenciesList.Count;
                        this.MissingTableFunctionDependenciesMaximum += 1;

                    }

                    this.MissingTableFunctionDependenciesValue += 1;

                }

                // Rebuilt alongside the dependency list so the two stay position-aligned.
                this._functionCodeList = new List<CopyFunctionCode>();

                fc = new CopyFunctionCode(this._connectionString);

                foreach (CopyTableFunctionDependencies ct in this._tableFunctionDependenciesList)
                {

                    // Exactly one code entry is added per dependency, in the same order.
                    // SetTableFunctionDependenciesID relies on this to pair them by index.
                    this._functionCodeList.Add(fc.GetFunctionCode(ct.FunctionSchema, ct.FunctionName));

                    this.MissingTableFunctionDependenciesValue += 1;

                }

            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                if ((ctfd != null))
                {

                    ctfd.Dispose();

                }

                if ((fc != null))
                {

                    fc.Dispose();

                }
            }
        }

        // Load Selects
        private void LoadLists()
        {

            try
            {

                // The three lists the view needs before any selection: schemas, data types and
                // tables.
                this.LoadSchemaList();
                this.LoadTypeList();
                this.LoadTablesList();

            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

        // Load Schema List
        private void LoadSchemaList()
        {

            Schema sTmp = null;

            try
            {

                sTmp = new Schema(this._connectionString, this._schemaScript);

                this.SchemaList = sTmp.ToList();

            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                if ((sTmp != null))
                {

                    sTmp.Dispose();

                }

            }

        }

        // ListAllTables
        private void LoadTablesList()
        {

            CopyTables ct = null;
            string script = null;

            try
            {

                // The table loader gets the tables script. The optional selected-table script goes
                // to ToList.
                ct = new CopyTables(this._connectionString, this._tablesSelectScript);

                // Either a schema or a table name is enough to request the selected-table script.
                // With neither, an empty script is passed.
                if ((!string.IsNullOrEmpty(this._tableSchema)) || (!string.IsNullOrEmpty(this._tableName)))
                {

                    script = CopyTables.GetSelectedTableInserScript(this._tableSchema, this._tableName);

                }
                else
                {

                    script = "";

                }

                // The result replaces _tablesList. Selection flags on the loaded tables come from
                // the loader.
                this._tablesList = ct.ToList(script);

            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {

                if ((ct != null))
                {

                    ct.Dispose();

                }

                if ((script != null))
                {

                    GC.ReRegisterForFinalize(script);

                }

            }

        }

        // Load Type List
        private void LoadTypeList()
        {

            DataType dt = null;

            try
            {

                dt = new DataType(this._connectionString, this._typeScript);

                // Replaces the type list loaded earlier, if any.
                this._typeList = dt.ToList();

            }
            catch (System.Exception ex)
            {

                throw ex;

            }
            finally
            {

                if ((dt != null))
                {

                    dt.Dispose();

                }

            }

        }

        private void OnCompressionStatus(int CurrentFile, int FileQuantity)
        {

            try
            {

                // Maximum is set before Value on every callback, so the bar's range is current
                // when the value arrives.
                this.FileCreationFileMaximum = FileQuantity;
                this.FileCreationFileValue = CurrentFile;

            }
            catch (System.Exception)
            {
            }

        }

        private void OnEncryptionStatus(long CurrentBytesRed, long TotalBytes)
        {

            try
            {

                // Both longs are widened to double. The bar shows bytes read against total bytes.
                this.FileCreationEncryptionMaximum = TotalBytes;
                this.FileCreationEncryptionValue = CurrentBytesRed;

            }
            catch (System.Exception)
            {
            }

        }

        // Set the objects key IDs
        private void SetIDs()
        {

            try
            {

                // Schema IDs come first, because SetDataTypeID and SetTableID copy the schema IDs
                // set here. Table IDs must be set before SetColumnID, SetIndexID and
                // SetForeignKeysID, which match on the SchemaID and TableID that SetTableID
                // writes.
                this.SetSchemaID();
                this.SetDataTypeID();
                this.SetAssemblyID();

                this.SetTableID();
                this.SetColumnID();
                this.SetTableFunctionDependenciesID();
                this.SetIndexID();
                this.SetForeignKeysID();

            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

        // Set the objects key IDs
        private void SetAssemblyID()
        {

            try
            {

                // One step per assembly.
                this.MetaDataRefrencesAssemblyIDMaximum = this._assemblyList.Count;
                this.MetaDataRefrencesAssemblyIDValue = 0;

                foreach (CopyAssemblies ca in this._assemblyList)
                {

                    // Links data type to assembly rows by assembly name and copies the assembly's
                    // ID into each match.
                    foreach (CopyDataTypeAssembly cdtaItem in this._dataTypeAssemblyList.FindAll(item => item.AssemblyName == ca.AssemblyName))
                    {

                        cdtaItem.AssemblyID = ca.AssemblyID;

                    }

                    this.MetaDataRefrencesAssemblyIDValue += 1;

                }
            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

        // Set the objects key IDs
        private void SetColumnID()
        {

            try
            {

                // One step per column row.
                this.MetaDataRefrencesColumnIDMaximum = this._tablesColumnsList.Count;
                this.MetaDataRefrencesColumnIDValue = 0;

                foreach (CopyTablesColumns ctc in this._tablesColumnsList)
                {

                    // Primary key rows get the column ID of the column with the same schema ID,
                    // table ID and name.
                    foreach (CopyPrimaryKey cpkItem in this._primaryKeyList.FindAll(item => item.SchemaID == ctc.SchemaID && item.TableID == ctc.TableID && item.ColumnName == ctc.ColumnName))
                    {

                        cpkItem.ColumnID = ctc.ColumnID;

                    }

                    // Index column rows get their column ID the same way.
                    foreach (CopyIndexesColumns ciItem in this._indexesColumnsList.FindAll(item => item.SchemaID == ctc.SchemaID && item.TableID == ctc.TableID && item.ColumnName == ctc.ColumnName))
                    {

                        ciItem.ColumnID = ctc.ColumnID;

                    }

                    // The owning side of each foreign key column gets its column ID.
                    foreach (CopyForeignKeysColumns cfkcItem in this._foreignKeysColumnsList.FindAll(item => item.SchemaID == ctc.SchemaID && item.TableID == ctc.TableID && item.ColumnName == ctc.ColumnName))
                    {

                        cfkcItem.ColumnID = ctc.ColumnID;

                    }

                    // The referenced side is matched on the referenced IDs and column name, and
                    // gets ReferentiedColumnID.
                    foreach (CopyForeignKeysColumns cfkcItem in this._foreignKeysColumnsList.FindAll(item => item.ReferentiedSchemaID == ctc.SchemaID && item.ReferentiedTableID == ctc.TableID && item.ReferentiedColumnName == ctc.ColumnName))
                    {

                        cfkcItem.ReferentiedColumnID = ctc.ColumnID;

                    }

                    this.MetaDataRefrencesColumnIDValue += 1;

                }
            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

        // Set the objects key IDs
        private void SetDataTypeID()
        {

            try
            {

                // One step per data type.
                this.MetaDataRefrencesDataTypeIDMaximum = this._typeList.Count;
                this.MetaDataRefrencesDataTypeIDValue = 0;

                foreach (DataType dt in this._typeList)
                {

                    // Matching is by type name and type schema name. The schema ID set here came
                    // from SetSchemaID.
                    foreach (CopyTablesColumns ctcItem in this._tablesColumnsList.FindAll(item => item.DataTypeName == dt.DataTypeName && item.DataTypeSchemaName == dt.DataTypeSchema))
                    {

                        ctcItem.DataTypeSchemaID = dt.DataTypeSchemaID;
                        ctcItem.DataTypeID = dt.DataTypeID;
                        // CopyDataType decides how CreateDataFiles stores each column's values.
                        ctcItem.CopyDataType = dt.CopyDataType;

                    }

                    // Data type to assembly rows get the same schema and type IDs.
                    foreach (CopyDataTypeAssembly cdtaItem in this._dataTypeAssemblyList.FindAll(item => item.DataTypeName == dt.DataTypeName && item.DataTypeSchemaName == dt.DataTypeSchema))
                    {

                        cdtaItem.DataTypeSchemaID = dt.DataTypeSchemaID;
                        cdtaItem.DataTypeID = dt.DataTypeID;

                    }

                    this.MetaDataRefrencesDataTypeIDValue += 1;

                }
            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

        // Set the objects key IDs
        private void SetForeignKeysID()
        {

            try
            {

                // One step per foreign key.
                this.MetaDataRefrencesForeignKeyIDMaximum = this._foreignKeysList.Count;
                this.MetaDataRefrencesForeignKeyIDValue = 0;

                foreach (CopyForeignKeys cfk in this._foreignKeysList)
                {

                    // A column row belongs to a key when owning table, referenced table and key
                    // name all match, using the IDs SetTableID assigned.
                    foreach (CopyForeignKeysColumns cfkc in this._foreignKeysColumnsList.FindAll(item => item.SchemaID == cfk.SchemaID && item.TableID == cfk.TableID && item.ReferentiedSchemaID == cfk.ReferentiedSchemaID && item.ReferentiedTableID == cfk.ReferentiedTableID && item.ForeignKeyName == cfk.ForeignKeyName))
                    {

                        cfkc.ForeignKeyID = cfk.ForeignKeyID;

                    }

                    this.MetaDataRefrencesForeignKeyIDValue += 1;

                }
            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

        // Set the objects key IDs
        private void SetIndexID()
        {

            try
            {

                // One step per index.
                this.MetaDataRefrencesIndexIDMaximum = this._indexesList.Count;
                this.MetaDataRefrencesIndexIDValue = 0;

                foreach (CopyIndexes i in this._indexesList)
                {

                    // Index column rows are matched by table IDs and index name, and get that
                    // index's ID.
                    foreach (CopyIndexesColumns ic in this._indexesColumnsList.FindAll(item => item.SchemaID == i.SchemaID && item.TableID == i.TableID && item.IndexName == i.IndexName))
                    {

                        ic.IndexID = i.IndexID;

                    }

                    this.MetaDataRefrencesIndexIDValue += 1;

                }
            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

        // Set the objects key IDs
        private void SetSchemaID()
        {

            try
            {

                // One step per schema.
                this.MetaDataRefrencesSchemaIDMaximum = this._schemaList.Count;
                this.MetaDataRefrencesSchemaIDValue = 0;

                foreach (Schema s in this._schemaList)
                {

                    // Tables get their schema ID by schema name.
                    foreach (CopyTables ctItem in this._tablesList.FindAll(item => item.TableSchema == s.SchemaName))
                    {

                        ctItem.TableSchemaID = s.SchemaID;

                    }

                    // Data types get the ID of the schema that owns them.
                    foreach (DataType dtItem in this._typeList.FindAll(item => item.DataTypeSchema == s.SchemaName))
                    {

                        dtItem.DataTypeSchemaID = s.SchemaID;

                    }

                    // Dependencies get the table side schema ID.
                    foreach (CopyTableFunctionDependencies ctfdItem in this._tableFunctionDependenciesList.FindAll(item => item.TableSchema == s.SchemaName))
                    {

                        ctfdItem.TableSchemaID = s.SchemaID;

                    }

                    // Dependencies also get the function side schema ID.
                    foreach (CopyTableFunctionDependencies ctfdItem in this._tableFunctionDependenciesList.FindAll(item => item.FunctionSchema == s.SchemaName))
                    {

                        ctfdItem.FunctionSchemaID = s.SchemaID;

                    }

                    // Function code rows get the schema ID of the function.
                    foreach (CopyFunctionCode fcItem in this._functionCodeList.FindAll(item => item.FunctionSchema == s.SchemaName))
                    {

                        fcItem.FunctionSchemaID = s.SchemaID;

                    }

                    this.MetaDataRefrencesSchemaIDValue += 1;

                }

            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

        // Set the objects key IDs
        private void SetTableID()
        {

            try
            {

                // One step per selected table.
                this.MetaDataRefrencesTableIDMaximum = this._tablesList.Count;
                this.MetaDataRefrencesTableIDValue = 0;

                foreach (CopyTables ct in this._tablesList)
                {

                    // Indexes take the table's schema ID and table ID, matched by schema and table
                    // name.
                    foreach (CopyIndexes ciItem in this._indexesList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {

                        ciItem.SchemaID = ct.TableSchemaID;
                        ciItem.TableID = ct.TableID;

                    }

                    // Foreign keys take the owning table's IDs.
                    foreach (CopyForeignKeys cfkItem in this._foreignKeysList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {

                        cfkItem.SchemaID = ct.TableSchemaID;
                        cfkItem.TableID = ct.TableID;

                    }

                    // Foreign keys also take the referenced table's IDs when the referenced table
                    // is among the selected tables.
                    foreach (CopyForeignKeys cfkItem in this._foreignKeysList.FindAll(item => item.ReferentiedTableSchema == ct.TableSchema && item.ReferentiedTableName == ct.TableName))
                    {

                        cfkItem.ReferentiedSchemaID = ct.TableSchemaID;
                        cfkItem.ReferentiedTableID = ct.TableID;

                    }

                    foreach (CopyCheckConstraints cfkItem in this._checkConstraintsList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {

                        cfkItem.SchemaID = ct.TableSchemaID;
                        cfkItem.TableID = ct.TableID;

                    }

                    // Primary key rows take the table's IDs.
                    foreach (CopyPrimaryKey pkItem in this._primaryKeyList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {

                        pkItem.SchemaID = ct.TableSchemaID;
                        pkItem.TableID = ct.TableID;

                    }

                    // Column rows take the table's IDs, which CreateMetaDataFiles and
                    // CreateDataFiles then use to find them.
                    foreach (CopyTablesColumns ctcItem in this._tablesColumnsList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {

                        ctcItem.SchemaID = ct.TableSchemaID;
                        ctcItem.TableID = ct.TableID;

                    }

                    // Index column rows take the table's IDs.
                    foreach (CopyIndexesColumns icItem in this._indexesColumnsList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {

                        icItem.SchemaID = ct.TableSchemaID;
                        icItem.TableID = ct.TableID;

                    }

                    // Foreign key column rows take the owning table's IDs.
                    foreach (CopyForeignKeysColumns cfkcItem in this._foreignKeysColumnsList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {

                        cfkcItem.SchemaID = ct.TableSchemaID;
                        cfkcItem.TableID = ct.TableID;

                    }

                    // Foreign key column rows also take the referenced table's IDs.
                    foreach (CopyForeignKeysColumns cfkcItem in this._foreignKeysColumnsList.FindAll(item => item.ReferentiedTableSchema == ct.TableSchema && item.ReferentiedTableName == ct.TableName))
                    {

                        cfkcItem.ReferentiedSchemaID = ct.TableSchemaID;
                        cfkcItem.ReferentiedTableID = ct.TableID;

                    }

                    // Dependencies take the table's IDs.
                    foreach (CopyTableFunctionDependencies ctfdItem in this._tableFunctionDependenciesList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {

                        ctfdItem.TableSchemaID = ct.TableSchemaID;
                        ctfdItem.TableID = ct.TableID;

                    }

                    foreach (CopyCheckConstraints ccItem in this._checkConstraintsList.FindAll(item => item.TableSchema == ct.TableSchema && item.TableName == ct.TableName))
                    {

                        ccItem.SchemaID = ct.TableSchemaID;
                        ccItem.TableID = ct.TableID;

                    }

                    this.MetaDataRefrencesTableIDValue += 1;

                }
            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

        // Set the objects key IDs
        private void SetTableFunctionDependenciesID()
        {

            try
            {

                // One step per dependency.
                this.MetaDataTableFunctionDependenciesIDMaximum = this._tableFunctionDependenciesList.Count;
                this.MetaDataTableFunctionDependenciesIDValue = 0;

                foreach (CopyTableFunctionDependencies ctfd in this._tableFunctionDependenciesList)
                {

                    // Function code was fetched once per dependency in the same order, so the item
                    // at the same position belongs to this dependency.
                    this._functionCodeList[this._tableFunctionDependenciesList.IndexOf(ctfd)].TableFunctionDependencyID = ctfd.TableFunctionDependencyID;

                    // Advances once per dependency after its function code row has been tagged.
                    this.MetaDataTableFunctionDependenciesIDValue += 1;

                }
            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

        // Removing Lists
        private void StripPreLoadedLists()
        {

            // Nothing is stripped when _tablesList is null.
            try
            {

                if ((this._tablesList != null))
                {

                    // There are four stages, each advancing the bar by one.
                    this.MinimizingMetaDataMaximum = 4;
                    this.MinimizingMetaDataValue = 0;

                    // Unselected tables are removed first, so every later step here only sees
                    // selected tables.
                    this._tablesList.RemoveAll(item => !(item.IsSelected));

                    this.MinimizingMetaDataValue += 1;

                    // Remove Indexes
                    foreach (CopyTables ct in this._tablesList.FindAll(item => item.IncludeIndex))
                    {

                        // Loads the indexes of every table marked to include them. Tables already
                        // visited in the UI reuse their cached rows and selections.
                        this.GetReferenciedIndex(ct.TableSchema, ct.TableName);

                    }

                    if ((this._indexesList != null))
                    {

                        // Drops indexes the user deselected.
                        this._indexesList.RemoveAll(item => !(item.IsSelected));

                    }
                    else
                    {

                        // Guarantees a non-null list, because later steps enumerate it without
                        // checks.
                        this._indexesList = new List<CopyIndexes>();

                    }

                    if ((this._indexesList != null))
                    {

                        // Also drops every index of a table that is not marked to include indexes,
                        // even if its rows were selected.
                        foreach (CopyTables ctItem in this._tablesList.FindAll(item => !(item.IncludeIndex)))
                        {

                            this._indexesList.RemoveAll(iItem => iItem.TableSchema == ctItem.TableSchema && iItem.TableName == ctItem.TableName);

                        }
                    }

                    this.MinimizingMetaDataValue += 1;

                    // Remove Foreign Keys
                    foreach (CopyTables ct in this._tablesList.FindAll(item => item.IncludeForeignKeys))
                    {

                        // Loads foreign keys for each table marked to include them. The returned
                        // range is not needed here.
                        this.GetReferenciedForeignKeys(ct.TableSchema, ct.TableName);

                    }

                    if ((this._foreignKeysList != null))
                    {

                        // Drops foreign keys the user deselected.
                        this._foreignKeysList.RemoveAll(item => !(item.IsSelected));

                    }
                    else
                    {

                        // Guarantees a non-null list for the later steps.
                        this._foreignKeysList = new List<CopyForeignKeys>();

                    }


                    if ((this._foreignKeysList != null))
                    {

                        // Drops every foreign key of a table not marked to include foreign keys.
                        foreach (CopyTables ctItem in this._tablesList.FindAll(item => !(item.IncludeForeignKeys)))
                        {

                            this._foreignKeysList.RemoveAll(fkItem => fkItem.TableSchema == ctItem.TableSchema && fkItem.TableName == ctItem.TableName);

                        }

                    }

                    this.MinimizingMetaDataValue += 1;

                    // Remove Check Constraints
                    foreach (CopyTables ct in this._tablesList.FindAll(item => item.IncludeCheckConstraints))
                    {

                        // Loads check constraints for each table marked to include them.
                        this.GetReferenciedCheckConstraints(ct.TableSchema, ct.TableName);

                    }

                    if ((this._checkConstraintsList != null))
                    {

                        // Drops check constraints the user deselected.
                        this._checkConstraintsList.RemoveAll(item => !(item.IsSelected));

                    }
                    else
                    {

                        // Guarantees a non-null list for SetTableID and CreateMetaDataFiles.
                        this._checkConstraintsList = new List<CopyCheckConstraints>();

                    }

                    if ((this._checkConstraintsList != null))
                    {

                        // Drops every check constraint of a table not marked to include them.
                        foreach (CopyTables ctItem in this._tablesList.FindAll(item => !(item.IncludeCheckConstraints)))
                        {

                            this._checkConstraintsList.RemoveAll(ccItem => ccItem.TableSchema == ctItem.TableSchema && ccItem.TableName == ctItem.TableName);

                        }
                    }

                    this.MinimizingMetaDataValue += 1;

                }
            }
            catch (System.Exception ex)
            {

                throw ex;

            }
        }

        // Validate inputs for generating
        private void ValidateGeneration()
        {

            try
            {

                // Runs before any database work, so a missing location fails fast.
                if ((string.IsNullOrEmpty(this.FinalFileLocation)))
                {

                    throw new System.Exception("You must select a file location to save the Copy File.");

                }
                else
                {

                    // The trimmed path must have at least 8 characters. "C:\a.mmc" has 8 and
                    // passes, while "a.mmc" has 5 and fails.
                    if ((this.FinalFileLocation.Trim().Length < 8))
                    {

                        throw new System.Exception("Invalid file location to save the Copy File.");

                    }
                }
                // The password is checked only when encryption is on.
                if ((this.UseEncryption))
                {

                    if ((string.IsNullOrEmpty(this.EncryptionPassword)))
                    {

                        throw new System.Exception("If you are going to encrypt the file, it must have a password.");

                    }
                    else
                    {

                        // Any characters count, not only digits. "  abc  " trims to 3 characters
                        // and fails, while "abc123" passes.
                        if ((this.EncryptionPassword.Trim().Length < 6))
                        {

                            throw new System.Exception("The encryption password must have at least 6 digits.");

                        }

                    }
                }
            }
            catch (System.Exception ex)
            {

                throw ex;

            }

        }

    }
}
