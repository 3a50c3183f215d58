/*
 * Fetches a SQL Server object's definition text through sp_helptext and stores it, with its
 * dependency and schema IDs, in one JSON file per table. GetFunctionCode opens its own connection
 * from the string given to the constructor. It builds a bracketed two-part name, joins every
 * returned text row, and returns a new instance rather than filling this one. Load and Save share
 * the file name pattern "{schema}.{table}.CopyFunctionCode.json", and an empty path falls back to
 * Constants.TemporaryPath. A list saved for one table is therefore read back by calling Load with
 * the same destination, schema and table.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Newtonsoft.Json;

using System.Data.SqlClient;
using System.Data;

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
    [JsonObject("CopyFunctionCode")]
    public class CopyFunctionCode : IDisposable
    {
        #region private constants

        /// <summary>
        /// sp_helptext returns the object's text as rows of one column; GetFunctionCode reads
        /// column 0 of each row and appends it to the result.
        /// </summary>
        private const String _selectScript = @"EXECUTE sys.sp_helptext @objname;";
        /// <summary>
        /// Both parts go through EscapeIdentifier before formatting, so schema dbo and name a]b
        /// become [dbo].[a]]b].
        /// </summary>
        private const String _objectNameFormat = "[{0}].[{1}]";
        /// <summary>
        /// Filled with table schema, then table name: dbo and Orders give
        /// dbo.Orders.CopyFunctionCode.json.
        /// </summary>
        private const String _defaultFileName = "{0}.{1}.CopyFunctionCode.json";

        #endregion private constants

        #region private fields

        private Boolean _isDisposed = false;

        /// <summary>
        /// Only the one-argument constructor sets this. Instances made by the parameterless
        /// constructor, by Clone or by Load have no connection string for GetFunctionCode.
        /// </summary>
        private String _connectionString = null;

        /// <summary>
        /// Both IDs default to -1, and GetFunctionCode never assigns them, so its result carries -1
        /// in both.
        /// </summary>
        private Int64 _tableFunctionDependencyID = -1;

        private Int64 _functionSchemaID = -1;
        private String _functionSchema = null;
        private String _functionName = null;
        private String _functionCode = null;

        #endregion private fields

        #region constructors

        public CopyFunctionCode()
        {

        }

        public CopyFunctionCode(String ConnectionString)
        {
            _connectionString = ConnectionString;
        }

        #endregion constructors

        #region public properties

        [JsonIgnore]
        public Boolean IsDisposed { get { return _isDisposed; } private set { _isDisposed = value; } }

        [JsonProperty("tfdid")]
        public Int64 TableFunctionDependencyID { get { return _tableFunctionDependencyID; } set { _tableFunctionDependencyID = value; } }

        [JsonProperty("fsid")]
        public Int64 FunctionSchemaID { get { return _functionSchemaID; } set { _functionSchemaID = value; } }

        /// <summary>
        /// FunctionSchema and FunctionName are not written to JSON. Items read back by Load carry
        /// only tfdid, fsid and fc, and their schema and name come back null.
        /// </summary>
        [JsonIgnore]
        public String FunctionSchema { get { return _functionSchema; } set { _functionSchema = value; } }

        [JsonIgnore]
        public String FunctionName { get { return _functionName; } set { _functionName = value; } }

        [JsonProperty("fc")]
        public String FunctionCode { get { return _functionCode; } set { _functionCode = value; } }

        #endregion public properties

        #region public methods

        /// <summary>
        /// Copies the five data properties into a new instance. The connection string is not
        /// copied, so the clone cannot query the server.
        /// </summary>
        public CopyFunctionCode Clone()
        {
            CopyFunctionCode obj = null;

            try
            {
                obj = new CopyFunctionCode();

                obj.FunctionCode = this.FunctionCode;

                obj.FunctionName = this.FunctionName;

                obj.FunctionSchema = this.FunctionSchema;

                obj.FunctionSchemaID = this.FunctionSchemaID;

                obj.TableFunctionDependencyID = this.TableFunctionDependencyID;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return obj;
        }

        /// <summary>
        /// The IsDisposed flag set at the end turns every later call into a no-op.
        /// </summary>
        public void Dispose()
        {
            if (!this.IsDisposed)
            {
                GC.ReRegisterForFinalize(_tableFunctionDependencyID);
                GC.ReRegisterForFinalize(_functionSchemaID);

                if (_functionSchema != null)
                {
                    GC.ReRegisterForFinalize(_functionSchema);
                }

                if (this.FunctionName != null)
                {
                    GC.ReRegisterForFinalize(this.FunctionName);
                }

                if (_functionCode != null)
                {
                    GC.ReRegisterForFinalize(_functionCode);
                }

                if (_connectionString != null)
                {
                    GC.ReRegisterForFinalize(_connectionString);
                }

                GC.ReRegisterForFinalize(this);

                this.IsDisposed = true;
            }
        }

        #endregion public methods

        #region public static methods

        /// <summary>
        /// Returns null when the directory does not exist. Returns an empty list when the directory
        /// exists but the file does not, and otherwise the deserialized list.
        /// </summary>
        public static List<CopyFunctionCode> Load(String DestinationPath, String TableSchema, String TableName)
        {
            List<CopyFunctionCode> list = null;
            String json = null;

            try
            {
                //destination path
                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (Directory.Exists(DestinationPath))
                {
                    // The variable first holds the file path and is then overwritten with the
                    // file's content before deserializing.
                    json = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));

                    if (File.Exists(json))
                    {
                        json = File.ReadAllText(json);

                        list = JsonConvert.DeserializeObject<List<CopyFunctionCode>>(json);
                    }
                    else
                    {
                        list = new List<CopyFunctionCode>();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!String.IsNullOrEmpty(json))
                {
                    GC.ReRegisterForFinalize(json);
                }
            }

            return list;
        }

        /// <summary>
        /// Creates the directory if needed and overwrites any existing file for the same schema and
        /// table. A null List throws when ToJson calls ToArray on it.
        /// </summary>
        public static void Save(List<CopyFunctionCode> List, String DestinationPath, String TableSchema, String TableName)
        {
            String file = null;

            try
            {
                //destination path
                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (!Directory.Exists(DestinationPath))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                file = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));

                File.WriteAllText(file, ToJson(List));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!String.IsNullOrEmpty(file))
                {
                    GC.ReRegisterForFinalize(file);
                }
            }
        }

        #endregion public static methods

        #region public methods

        /// <summary>
        /// Uses this instance's connection string but returns a fresh object holding the given
        /// schema and name. The result is null when the procedure yields no rows.
        /// </summary>
        public CopyFunctionCode GetFunctionCode(String FunctionSchema, String FunctionName)
        {
            CopyFunctionCode funtionCode = null;
            SqlConnection connection = null;
            SqlCommand command = null;
            SqlDataReader dr = null;

            try
            {
                // FunctionCode starts as an empty string so the first row can be appended with +=.
                funtionCode = new CopyFunctionCode
                {
                    FunctionSchema = FunctionSchema,
                    FunctionName = FunctionName,
                    FunctionCode = ""
                };

                connection = new SqlConnection(_connectionString);

                connection.Open();

                command = new SqlCommand(_selectScript, connection);
                // Zero removes the command time limit, so the call waits as long as the server
                // takes.
                command.CommandTimeout = 0;
                // Sent as one NVARCHAR(776) parameter. The bracketed format lets names containing
                // dots or spaces resolve as exactly one schema part and one object part.
                command.Parameters.Add("@objname", SqlDbType.NVarChar, 776).Value = String.Format(_objectNameFormat, EscapeIdentifier(FunctionSchema), EscapeIdentifier(FunctionName));

                dr = command.ExecuteReader();

                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        // Rows are joined with no separator added, so line breaks come only from
                        // the returned text. A NULL row adds nothing.
                        funtionCode.FunctionCode += dr.GetValue(0) == DBNull.Value ? "" : dr.GetValue(0).ToString();
                    }
                }
                else
                {
                    funtionCode = null;
                }

                dr.Close();
                dr.Dispose();
                command.Dispose();
            }
            catch (Exception ex)
            {
                funtionCode = null;

                throw ex;
            }
            finally
            {
                #region close datareader

                // This cleanup runs on both the normal and the exception path. After a normal run
                // the reader is already closed, so only Dispose repeats.
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }

                    dr.Dispose();
                }

                #endregion close datareader
                #region dispose command

                if (command != null) command.Dispose();

                #endregion dispose command
                #region close connection

                if (connection != null)
                {
                    // Close is skipped for a closed or broken connection; Dispose still runs in
                    // every case.
                    if (connection.State != ConnectionState.Closed && connection.State != ConnectionState.Broken)
                    {
                        connection.Close();
                    }

                    connection.Dispose();
                }

                #endregion close connection
            }

            return funtionCode;
        }

        #endregion public methods

        #region private static methods

        /// <summary>
        /// Doubles each closing bracket so the value stays inside one bracketed identifier. Null
        /// stays null, which String.Format renders as empty text, giving [].
        /// </summary>
        private static String EscapeIdentifier(String Value)
        {
            return Value == null ? null : Value.Replace("]", "]]");
        }

        private static String ToJson(List<CopyFunctionCode> List)
        {
            String json = null;

            try
            {
                json = ToJson(List.ToArray());
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return json;
        }

        /// <summary>
        /// Default settings write the public properties not marked JsonIgnore, so each item appears
        /// as {"tfdid":…,"fsid":…,"fc":…}.
        /// </summary>
        private static String ToJson(CopyFunctionCode[] List)
        {
            String json = null;

            try
            {
                json = JsonConvert.SerializeObject(List);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return json;
        }

        #endregion private static methods
    }
}
