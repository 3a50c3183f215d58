/*
 * Represents one SQL Server data type row and turns it into T-SQL that recreates user-defined
 * alias and CLR types. A row is either read from a database by running a stored select script or
 * reloaded from DataType.json. A static constructor collects the DbFieldAttribute column mappings
 * once into the shared SELECT_FIELDS list, which the data-access layer reaches through IDbDefault.
 * ToList relies on the two-argument constructor to supply the connection string and script, while
 * Save and Load round-trip whole lists through Json.NET using the short property names. The script
 * properties choose between the base type and the type's own name and escape names before
 * embedding them in SQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

using MireRex.SSMSTools2016.DataAccess;

namespace MireRex.SSMSTools2016.SaveFiles.Data {
	[JsonObject("DataType")]
	public class DataType : IDbDefault, IDisposable {
		#region Class Constants
		
		//DATAACCESS
		public static List<DbFieldAttribute> SELECT_FIELDS = null;

		//SAVEFILES
		private const string _defaultFileName = "DataType.json";
		#endregion

		#region Class Constructors
		/// <summary>
		/// Runs once before the type is first used. It scans every public property and stores each
		/// DbFieldAttribute it carries, writing the property name onto the attribute so columns can
		/// be matched back to properties. The check compares exact types, so attributes derived
		/// from DbFieldAttribute are not collected.
		/// </summary>
		static DataType() {
			List<PropertyInfo> _property_list = null;
			try {
				//DATAACCESS
				if(SELECT_FIELDS == null) {
					SELECT_FIELDS = new List<DbFieldAttribute>();
				}

				_property_list = new List<PropertyInfo>();
				_property_list.AddRange(typeof(DataType).GetProperties());

				if(_property_list.Count > 0) {
					foreach(PropertyInfo _property in _property_list) {
						var _attributes = _property.GetCustomAttributes(true);

						if(_attributes != null) {
							foreach(var _attribute in _attributes) {
								if(_attribute.GetType() == typeof(DbFieldAttribute)) {
									//DATAACCESS
									SELECT_FIELDS.Add((DbFieldAttribute)_attribute);
									SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = _property.Name;
								}
							}
						}

						GC.ReRegisterForFinalize(_property_list);
					}
				}

				GC.ReRegisterForFinalize(_property_list);
			} catch(Exception ex) {
				throw ex;
			}
		}
		#endregion

		#region Class Local Attributes
		private bool _isDisposed = false;
		private long _dataTypeID = 0;
		private string _dataTypeName = null;
		private long _dataTypeSchemaID = 0;
		private string _dataTypeSchema = null;
		private string _parameterReplacementType = null;
		private bool _isUserDefinedType = false;
		private bool _isAssemblyType = false;
		private bool _isMicrosoftAssemblyType = false;
		private bool _isUsableAsParameter = false;
		private string _basedDataType = null;
		private string _baseCharacterMaxLenght = null;
		private string _baseNumericPrecision = null;
		private string _baseNumericScale = null;

		private string _selectScript = null;
		private string _connectionString = null;
		#endregion

		#region Class Constructors
		public DataType() {

		}

		/// <summary>
		/// Use this constructor for an instance that will call ToList; the parameterless one leaves
		/// the connection string and select script null.
		/// </summary>
		public DataType(
			string ConnectionString,
			string SelectScript
		) {
			this._connectionString = ConnectionString;
			this._selectScript = SelectScript;
		}
		#endregion

		#region Class Public Attributes
		[JsonIgnore]
		[IgnoreDbField]
		public bool IsDisposed {
			get { return this._isDisposed; }

			private set { this._isDisposed = value; }
		}

		/// <summary>
		/// Explicit interface member, so the public-only GetProperties scan in the static
		/// constructor does not see it; both accessors work on the static list shared by all
		/// instances.
		/// </summary>
		[JsonIgnore]
		[IgnoreDbField]
		//DATAACCESS
		List<DbFieldAttribute> IDbDefault.SelectFields { get { return SELECT_FIELDS; } set { SELECT_FIELDS = value; } }

		//DATATYPE
		[JsonProperty("dti")]
		[DbFieldAttribute("DATA_TYPE_ID", DataType = SqlDbType.Int, IsNullable = false)]
		public long DataTypeID { get { return this._dataTypeID; } set { this._dataTypeID = value; } }

		/// <summary>
		/// Not filled from the database, but still written to and read from JSON;
		/// GetCreateAssemblyTypeScript matches on it together with DataTypeID, so it needs the same
		/// value as the matching assembly list entry.
		/// </summary>
		[JsonProperty("dtsid")]
		[IgnoreDbField]
		public long DataTypeSchemaID { get { return this._dataTypeSchemaID; } set { this._dataTypeSchemaID = value; } }

		[JsonProperty("dtn")]
		[DbFieldAttribute("DATA_TYPE_NAME", DataType = SqlDbType.NVarChar, IsNullable = false)]
		public string DataTypeName { get { return this._dataTypeName; } set { this._dataTypeName = value; } }

		[JsonProperty("dts")]
		[DbFieldAttribute("DATA_TYPE_SCHEMA", DataType = SqlDbType.NVarChar, IsNullable = false)]
		public string DataTypeSchema { get { return this._dataTypeSchema; } set { this._dataTypeSchema = value; } }

		[JsonProperty("prt")]
		[DbFieldAttribute("PARAMETER_REPLACEMENT_TYPE", DataType = SqlDbType.NVarChar, IsNullable = false)]
		public string ParameterReplacementType { get { return this._parameterReplacementType; } set { this._parameterReplacementType = value; } }

		[JsonProperty("iudt")]
		[DbFieldAttribute("IS_USER_DEFINED_TYPE", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
		public bool IsUserDefinedType { get { return this._isUserDefinedType; } set { this._isUserDefinedType = value; } }

		[JsonProperty("iat")]
		[DbFieldAttribute("IS_ASSEMBLY_TYPE", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
		public bool IsAssemblyType { get { return this._isAssemblyType; } set { this._isAssemblyType = value; } }

		[JsonProperty("imat")]
		[DbFieldAttribute("IS_MICROSOFT_ASSEMBLY_TYPE", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
		public bool IsMicrosoftAssemblyType { get { return this._isMicrosoftAssemblyType; } set { this._isMicrosoftAssemblyType = value; } }

		[JsonProperty("iuap")]
		[DbFieldAttribute("IS_USABLE_AS_PARAMETER", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
		public bool IsUsableAsParameter { get { return this._isUsableAsParameter; } set { this._isUsableAsParameter = value; } }

		[JsonProperty("bdt")]
		[DbFieldAttribute("BASED_DATA_TYPE", DataType = SqlDbType.NVarChar, IsNullable = false)]
		public string BasedDataType { get { return this._basedDataType; } set { this._basedDataType = value; } }

		[JsonProperty("bcml")]
		[DbFieldAttribute("BASE_CHARACTER_MAX_LENGHT", DataType = SqlDbType.NVarChar, IsNullable = false)]
		public string BaseCharacterMaxLenght { get { return this._baseCharacterMaxLenght; } set { this._baseCharacterMaxLenght = value; } }

		[JsonProperty("bnp")]
		[DbFieldAttribute("BASE_NUMERIC_PRECISION", DataType = SqlDbType.NVarChar, IsNullable = false)]
		public string BaseNumericPrecision { get { return this._baseNumericPrecision; } set { this._baseNumericPrecision = value; } }

		[JsonProperty("bns")]
		[DbFieldAttribute("BASE_NUMERIC_SCALE", DataType = SqlDbType.NVarChar, IsNullable = false)]
		public string BaseNumericScale { get { return this._baseNumericScale; } set { this._baseNumericScale = value; } }
		#endregion

		#region Class Custom Attributes
		/// <summary>
		/// One-letter category of the type: assembly types always give 'y', others are classified
		/// by GetCharType from BasedDataType when it is set, otherwise from DataTypeName. Example:
		/// an alias type based on "nvarchar" gives 's', and a built-in "int" row with no base gives
		/// 'n'. The setter discards any value.
		/// </summary>
		[JsonIgnore]
		[IgnoreDbField]
		public char CopyDataType {
			get {
				char _ret_val = ' ';

				if(!this.IsAssemblyType) {
					if(!string.IsNullOrEmpty(this.BasedDataType)) {
						_ret_val = this.GetCharType(this.BasedDataType);
					} else {
						_ret_val = this.GetCharType(this.DataTypeName);
					}
				} else {
					_ret_val = 'y';
				}

				return _ret_val;
			}

			set { }
		}

		/// <summary>
		/// For non-assembly types this is the base type when one is set (an alias "Phone" based on
		/// "nvarchar" yields "nvarchar"), otherwise DataTypeName; assembly types always yield
		/// DataTypeName.
		/// </summary>
		[JsonIgnore]
		[IgnoreDbField]
		public string FinalDataTypeName {
			get {
				string _ret_val = null;

				if(!this.IsAssemblyType) {
					if(!string.IsNullOrEmpty(this.BasedDataType)) {
						_ret_val = this.BasedDataType;
					} else {
						_ret_val = this.DataTypeName;
					}
				} else {
					_ret_val = this.DataTypeName;
				}

				return _ret_val;
			}

			set { }
		}

		/// <summary>
		/// Returns an empty string for assembly types and for rows without a base type, so only
		/// alias types produce a script. The CREATE is wrapped in an existence check on sys.types,
		/// so a second run creates nothing. Example: schema "dbo", name "Phone", base "nvarchar",
		/// max length "20" gives CREATE TYPE [dbo].[Phone] FROM nvarchar(20);.
		/// </summary>
		[JsonIgnore]
		[IgnoreDbField]
		public string CreateBasedDataTypeScript {
			get {
				StringBuilder _script = new StringBuilder();

				if(!this.IsAssemblyType) {
					if(!string.IsNullOrEmpty(this.BasedDataType)) {
						_script.AppendFormat("IF((SELECT COUNT(*) FROM sys.types [T] WHERE [T].name = '{0}' AND SCHEMA_NAME([T].[schema_id]) = '{1}') = 0)\r\n\tBEGIN\r\n",
							EscapeLiteral(this.DataTypeName),
							EscapeLiteral(this.DataTypeSchema));

						_script.AppendFormat("\t\tCREATE TYPE [{0}].[{1}] FROM ",
							EscapeIdentifier(this.DataTypeSchema),
							EscapeIdentifier(this.DataTypeName));

						_script.Append(this.BasedDataType);

						// A maximum length takes precedence; GetNumericPrecisionAndScale is asked
						// for a suffix only when the length is empty and BaseNumericPrecision has
						// text.
						if(!string.IsNullOrEmpty(this.BaseCharacterMaxLenght)) {
							_script.AppendFormat("({0})", this.BaseCharacterMaxLenght);
						} else {
							if(!string.IsNullOrEmpty(this.BaseNumericPrecision)) {
								_script.Append(this.GetNumericPrecisionAndScale());
							}
						}

						_script.Append(";\r\n\tEND\r\n");
					}
				}

				return _script.ToString();
			}

			set { }
		}
		#endregion

		#region Class Public Methods
		/// <summary>
		/// Only the first call does any work; IsDisposed then makes further calls return at once.
		/// </summary>
		public void Dispose() {
			if(!this.IsDisposed) {
				if(this._dataTypeName != null)
					GC.ReRegisterForFinalize(this._dataTypeName);

				if(this._parameterReplacementType != null)
					GC.ReRegisterForFinalize(this._parameterReplacementType);

				GC.ReRegisterForFinalize(this._isUserDefinedType);

				GC.ReRegisterForFinalize(this._isAssemblyType);

				GC.ReRegisterForFinalize(this._isMicrosoftAssemblyType);

				GC.ReRegisterForFinalize(this._isUsableAsParameter);

				if(this._basedDataType != null)
					GC.ReRegisterForFinalize(this._basedDataType);

				if(this._baseCharacterMaxLenght != null)
					GC.ReRegisterForFinalize(this._baseCharacterMaxLenght);

				if(this._baseNumericPrecision != null)
					GC.ReRegisterForFinalize(this._baseNumericPrecision);

				if(this._baseNumericScale != null)
					GC.ReRegisterForFinalize(this._baseNumericScale);

				if(this._selectScript != null)
					GC.ReRegisterForFinalize(this._selectScript);

				if(this._connectionString != null)
					GC.ReRegisterForFinalize(this._connectionString);

				GC.ReRegisterForFinalize(this);

				this.IsDisposed = true;
			}
		}

		/// <summary>
		/// Builds a script only for assembly types not flagged as Microsoft assembly types, and
		/// only when the list holds an entry with the same DataTypeID and DataTypeSchemaID.
		/// FindIndex takes the first such entry, whose assembly and class names go into EXTERNAL
		/// NAME, e.g. [MyAsm].[MyNs.MyType]. Every other case, including a null or empty list,
		/// returns an empty string.
		/// </summary>
		public string GetCreateAssemblyTypeScript(List<CopyDataTypeAssembly> DataTypeAssemblyList) {
			StringBuilder _script = null;
			int _index = -1;

			try {
				_script = new StringBuilder();

				if(this.IsAssemblyType && !this.IsMicrosoftAssemblyType) {
					if(DataTypeAssemblyList != null) {
						if(DataTypeAssemblyList.Count > 0) {
							_index = DataTypeAssemblyList.FindIndex(item => item.DataTypeID == this.DataTypeID && item.DataTypeSchemaID == this.DataTypeSchemaID);

							if(_index > -1) {
								_script.AppendFormat("IF((SELECT COUNT(*) FROM sys.types [T] WHERE [T].name = '{0}' AND SCHEMA_NAME([T].[schema_id]) = '{1}') = 0)\r\n\tBEGIN\r\n",
									EscapeLiteral(this.DataTypeName),
									EscapeLiteral(this.DataTypeSchema));

								_script.AppendFormat("\t\tCREATE TYPE [{0}].[{1}] \r\n",
									EscapeIdentifier(this.DataTypeSchema),
									EscapeIdentifier(this.DataTypeName));

								_script.AppendFormat("\t\tEXTERNAL NAME [{0}].[{1}]; \r\n",
									EscapeIdentifier(DataTypeAssemblyList[_index].AssemblyName),
									EscapeIdentifier(DataTypeAssemblyList[_index].AssemblyClass));

								_script.Append("\tEND\r\n");
							}
						}
					}
				}
			} catch(Exception ex) {
				throw ex;
			}

			return _script.ToString();
		}

		/// <summary>
		/// Falls back to Constants.AppDataPath when no path is given. Returns null when the
		/// directory does not exist and an empty list when the directory exists but DataType.json
		/// does not; otherwise the file's JSON is deserialized using the short property names.
		/// </summary>
		public static List<DataType> Load(string DestinationPath) {
			List<DataType> _list = null;
			string _file_name = null;

			try {
				if(string.IsNullOrEmpty(DestinationPath)) {
					DestinationPath = Constants.AppDataPath;
				}

				if(Directory.Exists(DestinationPath)) {
					_file_name = Path.Combine(DestinationPath, _defaultFileName);

					if(File.Exists(_file_name)) {
						// The variable is reused here: from this point it holds the file contents
						// rather than the path.
						_file_name = File.ReadAllText(_file_name);
						_list = JsonConvert.DeserializeObject<List<DataType>>(_file_name);
					} else {
						_list = new List<DataType>();
					}
				}
			} catch(Exception ex) {
				throw ex;
			} finally {
				if(!string.IsNullOrEmpty(_file_name))
					GC.ReRegisterForFinalize(_file_name);
			}

			return _list;
		}

		/// <summary>
		/// Creates the destination directory if needed and overwrites any existing DataType.json
		/// with the serialized list. A null list fails inside ToJson when ToArray is called.
		/// </summary>
		public static void Save(List<DataType> List, string DestinationPath) {
			string _file_path = null;

			try {
				if(string.IsNullOrEmpty(DestinationPath)) {
					DestinationPath = Constants.AppDataPath;
				}

				if(!Directory.Exists(DestinationPath)) {
					Directory.CreateDirectory(DestinationPath);
				}

				_file_path = Path.Combine(DestinationPath, _defaultFileName);

				File.WriteAllText(_file_path, ToJson(List));
			} catch(Exception ex) {
				throw ex;
			} finally {
				if(!string.IsNullOrEmpty(_file_path))
					GC.ReRegisterForFinalize(_file_path);
			}
		}

		/// <summary>
		/// Opens a DbController on the stored connection string, runs the stored select script and
		/// returns the controller's ToList&lt;DataType&gt; result. The finally block disposes the
		/// controller whether or not the query succeeds.
		/// </summary>
		public List<DataType> ToList()
		{
			List<DataType> _list = null;
			DbController _data_controler = null;

			try {
				_data_controler = new DbController(this._connectionString);
				_list = _data_controler.ToList<DataType>(this._selectScript);
			} catch(Exception ex) {
				throw ex;
			} finally {
				if(_data_controler != null)
					_data_controler.Dispose();
			}

			return _list;
		}
		#endregion

		#region Class Private Methods
		/// <summary>
		/// Matching ignores case, so "int" and "INT" give the same code. The codes are 'n' numeric,
		/// 's' string, 'd' date/time, 'b' bit and 'y' for everything else.
		/// </summary>
		private char GetCharType(string DataTypeName) {
			char _ret_val = 'y';

			try {
				// A null name cannot be upper-cased, so the switch gets null, falls to the default
				// case and gives 'y'.
				switch (DataTypeName == null ? null : DataTypeName.ToUpperInvariant()) {
					//Numeric values
					case "BIGINT":
					case "DECIMAL":
					case "FLOAT":
					case "INT":
					case "MONEY":
					case "NUMERIC":
					case "REAL":
					case "SMALLINT":
					case "SMALLMONEY":
					case "TINYINT":
						_ret_val = 'n';
						break;

					//String values
					case "CHAR":
					case "NCHAR":
					case "NTEXT":
					case "NVARCHAR":
					case "SYSNAME":
					case "TEXT":
					case "VARCHAR":
					case "XML":
						_ret_val = 's';
						break;

					//Datetime values
					case "DATE":
					case "DATETIME":
					case "DATETIME2":
					case "SMALLDATETIME":
					case "TIME":
						_ret_val = 'd';
						break;

					//Blob values
					case "BINARY":
					// DATETIMEOFFSET is grouped here with the binary types, so it yields 'y'
					// rather than 'd'.
					case "DATETIMEOFFSET":
					case "GEOGRAPHY":
					case "GEOMETRY":
					case "HIERARCHYID":
					case "IMAGE":
					case "SQL_VARIANT":
					case "TIMESTAMP":
					case "UNIQUEIDENTIFIER":
					case "VARBINARY":
						_ret_val = 'y';
						break;

					//Boolean values
					case "BIT":
						_ret_val = 'b';
						break;

					//Blob values
					default:
						_ret_val = 'y';
						break;
				}
			} catch (Exception ex) {
				throw ex;
			}

			return _ret_val;
		}

		/// <summary>
		/// Builds the size suffix for CREATE TYPE from BasedDataType and is only called when that
		/// value is non-empty. FLOAT and REAL always get "(53)" whatever precision is stored.
		/// NUMERIC and DECIMAL use the stored values, so precision "10" and scale "2" give
		/// "(10,2)". Every other type gets an empty string, and any exception also yields ""
		/// instead of propagating.
		/// </summary>
		private string GetNumericPrecisionAndScale() {
			string _ret_val = null;

			try {
				switch (this.BasedDataType.ToUpper()) {
					//Not used precision, so a column fake value is added
					case "FLOAT":
					case "REAL":
						_ret_val = "(53)";
						break;

					//Used precision, so the column values are used
					case "NUMERIC":
					case "DECIMAL":
						_ret_val = string.Format("({0},{1})", this.BaseNumericPrecision, this.BaseNumericScale);
						break;
					
					//Columns without any precision
					case "BIGINT":
					case "INT":
					case "MONEY":
					case "SMALLINT":
					case "SMALLMONEY":
					case "TINYINT":
					case "BIT":
					default:
						_ret_val = "";
						break;
				}
			} catch (Exception) {
				if(_ret_val == null)
					_ret_val = "";
			}

			return _ret_val;
		}

		/// <summary>
		/// Doubles single quotes so the value can sit inside a T-SQL string literal, e.g. O'Brien
		/// becomes O''Brien; null is passed through and formats as empty text.
		/// </summary>
		private static string EscapeLiteral(string Value) {
			if(Value == null)
				return null;

			return Value.Replace("'", "''");
		}

		/// <summary>
		/// Doubles closing brackets so the value can sit inside [ ] quoting, e.g. a]b ends up as
		/// [a]]b].
		/// </summary>
		private static string EscapeIdentifier(string Value) {
			if(Value == null)
				return null;

			return Value.Replace("]", "]]");
		}

		/// <summary>
		/// Converts the list to an array and serializes that; the resulting JSON array is what Load
		/// reads back as a list.
		/// </summary>
		private static string ToJson(List<DataType> List) {
			string _json = null;

			try {
				_json = ToJson(List.ToArray());
			} catch (Exception ex) {
				throw ex;
			}

			return _json;
		}

		private static string ToJson(DataType[] List) {
			string _json = null;

			try {
				_json = JsonConvert.SerializeObject(List);
			} catch(Exception ex) {
				throw ex;
			}

			return _json;
		}
		#endregion
	}
}
