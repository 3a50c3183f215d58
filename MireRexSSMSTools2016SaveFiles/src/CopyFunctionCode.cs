/*
 * Holds the source text of one SQL Server function and moves it between the database and a JSON
 * file on disk. GetFunctionCode uses the connection string given to the constructor to run
 * sp_helptext, and builds a new instance whose code is the returned rows joined in order. Save
 * writes a list of instances to a file named after a table's schema and name, and Load reads that
 * same file back. Only the dependency ID, schema ID and code go into the JSON, so the function
 * schema and name come back null after Load. Clone copies the five data properties but not the
 * connection string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows;
using Newtonsoft.Json;

namespace MireRex.SSMSTools2016.SaveFiles
{
    namespace Data
    {
        [JsonObject("CopyFunctionCode")]
        public class CopyFunctionCode : IDisposable
        {
            #region Constant Members

            /// <summary>
            /// The {0} and {1} placeholders receive the function schema and name with single quotes
            /// doubled, because both end up inside a T-SQL string literal.
            /// </summary>
            private const string _selectScript      = "EXECUTE sys.sp_helptext '[{0}].[{1}]';";
            /// <summary>
            /// Builds one file name per table, so schema dbo and table Orders give
            /// dbo.Orders.CopyFunctionCode.json. Load and Save both use it, so they address the
            /// same file.
            /// </summary>
            private const string _defaultFileName   = "{0}.{1}.CopyFunctionCode.json";

            #endregion

            #region Private Members

            private bool _isDisposed = false;

            private string _connectionString = null;
            /// <summary>
            /// IDs stay at -1 until a caller, Clone or JSON deserialization sets them.
            /// GetFunctionCode leaves both at -1 on the instance it returns.
            /// </summary>
            private long _tableFunctionDependencyID = -1;

            private long _functionSchemaID = -1;
            private string _functionSchema = null;
            private string _functionName = null;
            private string _functionCode = null;

            #endregion

            #region Constructor

            public CopyFunctionCode()
            {
            }

            /// <summary>
            /// Only instances built with this overload can query the database in GetFunctionCode.
            /// The parameterless constructor leaves the connection string null.
            /// </summary>
            public CopyFunctionCode(string ConnectionString)
            {
                _connectionString = ConnectionString;
            }

            #endregion

            #region Public Properties

            [JsonIgnore]
            public bool IsDisposed
            {
                get
                {
                    return _isDisposed;
                }

                private set
                {
                    _isDisposed = value;
                }
            }

            [JsonProperty("tfdid")]
            public long TableFunctionDependencyID
            {
                get { return _tableFunctionDependencyID; }
                set { _tableFunctionDependencyID = value; }
            }

            [JsonProperty("fsid")]
            public long FunctionSchemaID
            {
                get { return _functionSchemaID; }
                set { _functionSchemaID = value; }
            }

            [JsonIgnore]
            public string FunctionSchema
            {
                get { return _functionSchema; }
                set { _functionSchema = value; }
            }

            [JsonIgnore]
            public string FunctionName
            {
                get { return _functionName; }
                set { _functionName = value; }
            }

            [JsonProperty("fc")]
            public string FunctionCode
            {
                get { return _functionCode; }
                set { _functionCode = value; }
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// The clone starts with IsDisposed false and a null connection string, so it cannot
            /// run GetFunctionCode itself.
            /// </summary>
            public CopyFunctionCode Clone()
            {
                CopyFunctionCode zReturn = null;

                try
                {
                    zReturn = new CopyFunctionCode();

                    zReturn.FunctionCode = FunctionCode;
                    zReturn.FunctionName = FunctionName;
                    zReturn.FunctionSchema = FunctionSchema;
                    zReturn.FunctionSchemaID = FunctionSchemaID;
                    zReturn.TableFunctionDependencyID = TableFunctionDependencyID;
                }
                catch (Exception exc)
                {
                    throw exc;
                }

                return zReturn;
            }

            /// <summary>
            /// The IsDisposed check makes a second call do nothing.
            /// </summary>
            public void Dispose()
            {
                if(!IsDisposed)
                {
                    GC.ReRegisterForFinalize(_tableFunctionDependencyID);
                    GC.ReRegisterForFinalize(_functionSchemaID);
                    if (_functionSchema != null) GC.ReRegisterForFinalize(_functionSchema);
                    if (FunctionName != null) GC.ReRegisterForFinalize(FunctionName);
                    if (_functionCode != null) GC.ReRegisterForFinalize(_functionCode);
                    if (_connectionString != null) GC.ReRegisterForFinalize(_connectionString);

                    GC.ReRegisterForFinalize(this);
                    IsDisposed = true;
                }
            }

            /// <summary>
            /// Returns null when the folder does not exist, an empty list when the folder exists
            /// but the table's file does not, and otherwise the deserialized list. An empty or null
            /// path falls back to Constants.TemporaryPath.
            /// </summary>
            public static List<CopyFunctionCode> Load(string DestinationPath, string TableSchema, string TableName)
            {
                List<CopyFunctionCode> zReturn = null;
                string zFilePath = null;

                try
                {
                    if (string.IsNullOrEmpty(DestinationPath)) DestinationPath = Constants.TemporaryPath;
                    if (Directory.Exists(DestinationPath))
                    {
                        zFilePath = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                        if (File.Exists(zFilePath))
                        {
                            // zFilePath is reused to hold the file's text, so from here on it
                            // contains the JSON content rather than a path.
                            zFilePath = File.ReadAllText(zFilePath);

                            // Only tfdid, fsid and fc are read back. FunctionSchema and
                            // FunctionName keep their null field defaults.
                            zReturn = JsonConvert.DeserializeObject<List<CopyFunctionCode>>(zFilePath);
                        }
                        else
                            zReturn = new List<CopyFunctionCode>();
                    }
                }
                catch (Exception exc)
                {
                    throw exc;
                }
                finally
                {
                    if (!string.IsNullOrEmpty(zFilePath)) GC.ReRegisterForFinalize(zFilePath);
                }

                return zReturn;
            }

            /// <summary>
            /// Creates the folder if needed and overwrites any existing file for the same schema
            /// and table. An empty or null path falls back to Constants.TemporaryPath, as in Load.
            /// </summary>
            public static void Save(List<CopyFunctionCode> List, string DestinationPath, string TableSchema, string TableName)
            {
                string zFilePath = null;

                try
                {
                    if (string.IsNullOrEmpty(DestinationPath)) DestinationPath = Constants.TemporaryPath;

                    if (!Directory.Exists(DestinationPath))
                        Directory.CreateDirectory(DestinationPath);

                    zFilePath = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));

                    File.WriteAllText(zFilePath, ToJson(List));
                }
                catch (Exception exc)
                {
                    throw exc;
                }
                finally
                {
                    if (!string.IsNullOrEmpty(zFilePath)) GC.ReRegisterForFinalize(zFilePath);
                }
            }

            /// <summary>
            /// The function is named by the parameters, not by this instance's properties; the
            /// instance supplies only the connection string. Returns null when sp_helptext gives no
            /// rows.
            /// </summary>
            public CopyFunctionCode GetFunctionCode(string FunctionSchema, string FunctionName)
            {
                CopyFunctionCode zReturn = null;
                SqlConnection zConnection = null;
                SqlCommand zCommand = null;
                SqlDataReader zDataReader = null;

                try
                {
                    // FunctionCode starts empty so that the += below appends to text rather than
                    // to null. A DBNull row adds nothing.
                    zReturn = new CopyFunctionCode()
                    {
                        FunctionSchema  = FunctionSchema,
                        FunctionName    = FunctionName,
                        FunctionCode    = ""
                    };

                    zConnection = new SqlConnection(_connectionString);

                    zConnection.Open();

                    // Doubling quotes keeps each name inside its literal; for example, a schema
                    // sales'x is written as sales''x.
                    zCommand = new SqlCommand(string.Format(_selectScript, FunctionSchema?.Replace("'", "''"), FunctionName?.Replace("'", "''")), zConnection);
                    // A timeout of 0 lets the command run with no time limit.
                    zCommand.CommandTimeout = 0;

                    zDataReader = zCommand.ExecuteReader();

                    // sp_helptext returns the definition as a series of text rows in column 0.
                    // Appending them in read order rebuilds the whole definition.
                    if (zDataReader.HasRows)
                    {
                        while (zDataReader.Read()) zReturn.FunctionCode += (zDataReader.GetValue(0) == DBNull.Value ? "" : zDataReader.GetValue(0).ToString());
                    }
                    else
                    {
                        // When there are no rows, the caller gets null instead of an instance with
                        // empty code.
                        zReturn = null;
                    }

                    if (!zDataReader.IsClosed) zDataReader.Close();
                    zDataReader.Dispose();
                    zCommand.Dispose();
                }
                catch (Exception exc)
                {
                    zReturn = null;

                    throw exc;
                }
                finally
                {
                    // This block runs on both the success and the exception paths, so the reader,
                    // command and connection are closed and disposed even when the query throws.
                    if (zDataReader != null)
                    {
                        if (!zDataReader.IsClosed) zDataReader.Close();
                        zDataReader.Dispose();
                    }
                    if (zCommand != null) zCommand.Dispose();
                    if (zConnection != null)
                    {
                        // Close is skipped for a connection that is already Closed or Broken, but
                        // Dispose still runs.
                        if (zConnection.State != ConnectionState.Closed && zConnection.State != ConnectionState.Broken) zConnection.Close();
                        zConnection.Dispose();
                    }
                }

                return zReturn;
            }

            /// <summary>
            /// Save calls this method. It converts the list to an array and hands it to the array
            /// overload, which does the Json.NET work.
            /// </summary>
            private static string ToJson(List<CopyFunctionCode> List)
            {
                string zReturn = null;

                try
                {
                    zReturn = ToJson(List.ToArray());
                }
                catch (Exception exc)
                {
                    throw exc;
                }

                return zReturn;
            }

            private static string ToJson(CopyFunctionCode[] List)
            {
                string zReturn = null;

                try
                {
                    // Produces a JSON array of objects keyed tfdid, fsid and fc.
                    zReturn = JsonConvert.SerializeObject(List);
                }
                catch (Exception exc)
                {
                    throw exc;
                }

                return zReturn;
            }

            #endregion
        }
    }
}
