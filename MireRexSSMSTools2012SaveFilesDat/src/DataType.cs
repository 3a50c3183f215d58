/*
 * Holds one SQL Server data type description and builds T-SQL that recreates it. Instances come
 * from a database query through DbController, or from a JSON list kept in DataType.json. A static
 * constructor gathers the DbField attributes of the properties into SELECT_FIELDS, and every
 * instance shares that list through IDbDefault. ToList needs an instance built with a connection
 * string and a select script. Load and Save handle the whole JSON list in a folder that defaults
 * to Constants.AppDataPath. Both script builders wrap a CREATE TYPE statement in a sys.types
 * existence check, so running one twice does not fail on an existing type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;


using MireRex.SSMSTools2012.DataAccess;
using Newtonsoft.Json;

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
	/// <summary>
	/// The short JsonProperty names below are the keys written to DataType.json, so renaming one
	/// stops older files from filling that property.
	/// </summary>
	[JsonObject("DataType")]  
	public class DataType : IDisposable, IDbDefault
	{
		/// <summary>
		/// Shared by all instances and filled once by the static constructor; assigning through
		/// IDbDefault.SelectFields replaces it for every instance at once.
		/// </summary>
		public static List<DbFieldAttribute> SELECT_FIELDS = null;
		private const string _defaultFileName = "DataType.json";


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

		public DataType()
		{ }

		/// <summary>
		/// Only instances built here have the connection string and select script that ToList
		/// passes on; the parameterless constructor leaves both null.
		/// </summary>
		public DataType(string ConnectionString, string SelectScript)
		{
			_connectionString = ConnectionString;
			_selectScript = SelectScript;
		}


		/// <summary>
		/// Walks every public property and collects its DbFieldAttribute, stamping each one with
		/// the property name, so SELECT_FIELDS pairs column names with properties. Properties
		/// marked IgnoreDbField, such as DataTypeSchemaID and the script getters, carry no DbField
		/// and are left out.
		/// </summary>
		static DataType()
		{
			List<System.Reflection.PropertyInfo> props = null;
			try
			{
				// SELECT_FIELDS is null at this point unless another static initializer has
				// already set it, so a new list is created here.
				if (SELECT_FIELDS == null)
				{
					SELECT_FIELDS = new List<DbFieldAttribute>();
				}

				props = new List<System.Reflection.PropertyInfo>();
				props.AddRange(typeof(DataType).GetProperties());

				if (props.Count > 0)
				{
					foreach (var prop in props)
					{
						var customAttributes = prop.GetCustomAttributes(true);
						{
							if (customAttributes != null)
							{
								foreach (var customAttribute in customAttributes)
								{
									// The exact type comparison matches DbFieldAttribute itself
									// only; an attribute derived from it would not be collected.
									if (customAttribute.GetType() == typeof(DbFieldAttribute))
									{
										SELECT_FIELDS.Add((DbFieldAttribute)customAttribute);
										// The attribute was added just above, so the last list
										// entry is the one that receives this property's name.
										SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = prop.Name;
									}
								}
							}
						}

						GC.ReRegisterForFinalize(props);
					}
				}

				GC.ReRegisterForFinalize(props);
			}
			catch (Exception exc)
			{
				throw exc;
			}
		}



		#region Properties
		[JsonIgnore]
		[IgnoreDbField]
		public bool IsDisposed
		{
			get { return _isDisposed; }
			private set { _isDisposed = value; }
		}


		[JsonIgnore]
		[IgnoreDbField]
		List<DbFieldAttribute> IDbDefault.SelectFields
		{
			get { return SELECT_FIELDS; }
			set { SELECT_FIELDS = value; }
		}

		[JsonProperty("dti")]
		[DbField("DATA_TYPE_ID", DataType = System.Data.SqlDbType.Int, IsNullable = false)]
		public long DataTypeID
		{
			get { return _dataTypeID; }
			set { _dataTypeID = value; } 
		}

		/// <summary>
		/// This ID is written to JSON but has no DbField attribute, so it is not part of
		/// SELECT_FIELDS; GetCreateAssemblyTypeScript matches on it together with DataTypeID.
		/// </summary>
		[JsonProperty("dtsid")]
		[IgnoreDbField]
		public long DataTypeSchemaID
		{
			get { return _dataTypeSchemaID; }
			set { _dataTypeSchemaID = value; } 
		}

		[JsonProperty("dtn")]
		[DbField("DATA_TYPE_NAME", DataType = System.Data.SqlDbType.NVarChar, IsNullable = false)]
		public string DataTypeName
		{
			get { return _dataTypeName; }
			set { _dataTypeName = value; } 
		}
		
		[JsonProperty("dts")]
		[DbField("DATA_TYPE_SCHEMA", DataType = System.Data.SqlDbType.NVarChar, IsNullable = false)]
		public string DataTypeSchema
		{
			get { return _dataTypeSchema; }
			set { _dataTypeSchema = value; } 
		}

		[JsonProperty("prt")]
		[DbField("PARAMETER_REPLACEMENT_TYPE", DataType = System.Data.SqlDbType.NVarChar, IsNullable = false)]
		public string ParameterReplacementType
		{
			get { return _parameterReplacementType; }
			set { _parameterReplacementType = value; } 
		}

		[JsonProperty("iudt")]
		[DbField("IS_USER_DEFINED_TYPE", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue=false)]
		public bool IsUserDefinedType
		{
			get { return _isUserDefinedType; }
			set { _isUserDefinedType = value; } 
		}

		[JsonProperty("iat")]
		[DbField("IS_ASSEMBLY_TYPE", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue=false)]
		public bool IsAssemblyType
		{
			get { return _isAssemblyType; }
			set { _isAssemblyType = value; } 
		}

		[JsonProperty("imat")]
		[DbField("IS_MICROSOFT_ASSEMBLY_TYPE", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue=false)]
		public bool IsMicrosoftAssemblyType
		{
			get { return _isMicrosoftAssemblyType; }
			set { _isMicrosoftAssemblyType = value; } 
		}

		[JsonProperty("iuap")]
		[DbField("IS_USABLE_AS_PARAMETER", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue=false)]
		public bool IsUsableAsParameter
		{
			get { return _isUsableAsParameter; }
			set { _isUsableAsParameter = value; } 
		}

		[JsonProperty("bdt")]
		[DbField("BASED_DATA_TYPE", DataType = System.Data.SqlDbType.NVarChar , IsNullable = false)]
		public string BasedDataType
		{
			get { return _basedDataType; }
			set { _basedDataType = value; } 
		}

		[JsonProperty("bcml")]
		[DbField("BASE_CHARACTER_MAX_LENGHT", DataType = System.Data.SqlDbType.NVarChar , IsNullable = false)]
		public string BaseCharacterMaxLenght
		{
			get { return _baseCharacterMaxLenght; }
			set { _baseCharacterMaxLenght = value; } 
		}

		[JsonProperty("bnp")]
		[DbField("BASE_NUMERIC_PRECISION", DataType = System.Data.SqlDbType.NVarChar , IsNullable = false)]
		public string BaseNumericPrecision
		{
			get { return _baseNumericPrecision; }
			set { _baseNumericPrecision = value; } 
		}

		[JsonProperty("bns")]
		[DbField("BASE_NUMERIC_SCALE", DataType = System.Data.SqlDbType.NVarChar , IsNullable = false)]
		public string BaseNumericScale
		{
			get { return _baseNumericScale; }
			set { _baseNumericScale = value; } 
		}

		/// <summary>
		/// Returns a one-letter category for the type: 'n' numeric, 's' string, 'd' date or time,
		/// 'b' bit, and 'y' for everything else. An alias type is classified by its base type; for
		/// example, BasedDataType "NVARCHAR" gives 's'. Assembly types are always 'y'. The setter
		/// ignores the value, so the category is recomputed on every read.
		/// </summary>
		[JsonIgnore]
		[IgnoreDbField]
		public char CopyDataType
		{
			get 
			{ 
				char dataType = ' ';

				if(!IsAssemblyType)
				{
					if(!String.IsNullOrEmpty(BasedDataType))
					{
						dataType = GetCharType(BasedDataType);
					}
					else
					{
						dataType = GetCharType(DataTypeName);
					}
				}
				else
				{
					dataType = 'y';
				}

				return dataType;
			}
			set {} 
		}

		/// <summary>
		/// For a type with a base it gives the base name; otherwise, and for every assembly type,
		/// it gives the type's own name. For example, an alias "Phone" based on "nvarchar" yields
		/// "nvarchar".
		/// </summary>
		[JsonIgnore]
		[IgnoreDbField]
		public string FinalDataTypeName
		{
			get
			{
				string finalDataTypeName = null;

				if (!IsAssemblyType)
				{
					if (!String.IsNullOrEmpty(BasedDataType))
					{
						finalDataTypeName = BasedDataType;
					}
					else
					{
						finalDataTypeName = DataTypeName;
					}
				}
				else
				{
					finalDataTypeName = DataTypeName;
				}
				return finalDataTypeName; 
			}
			set { }
		}

		/// <summary>
		/// Builds a guarded CREATE TYPE ... FROM script, but only for a non-assembly type with a
		/// BasedDataType; every other type yields an empty string. Example: schema "dbo", name
		/// "Phone", base "nvarchar" and max length "20" produce CREATE TYPE [dbo].[Phone] FROM
		/// nvarchar(20); inside the IF ... BEGIN ... END block.
		/// </summary>
		[JsonIgnore]
		[IgnoreDbField]
		public string CreateBasedDataTypeScript
		{
			get 
			{ 
				System.Text.StringBuilder result = new System.Text.StringBuilder();

				if (!IsAssemblyType)
				{
					if (!String.IsNullOrEmpty(BasedDataType))
					{
						// The name and schema are compared as string literals here, so single
						// quotes are doubled. In the CREATE TYPE line that follows they are
						// bracketed identifiers, so closing brackets are doubled instead.
						result.AppendFormat("IF((SELECT COUNT(*) FROM sys.types [T] WHERE [T].name = '{0}' AND SCHEMA_NAME([T].[schema_id]) = '{1}') = 0)\r\n\tBEGIN\r\n", EscapeLiteral(DataTypeName), EscapeLiteral(DataTypeSchema));
						result.AppendFormat("\t\tCREATE TYPE [{0}].[{1}] FROM ", EscapeIdentifier(DataTypeSchema), EscapeIdentifier(DataTypeName));
						result.Append(BasedDataType);

						// A character length takes priority: a numeric precision is looked at only
						// when no length is stored.
						if (! String.IsNullOrEmpty(BaseCharacterMaxLenght))
						{
							result.AppendFormat("({0})", BaseCharacterMaxLenght);
						}
						else
						{
							if (!String.IsNullOrEmpty(BaseNumericPrecision))
							{
								result.Append(GetNumericPrecisionAndScale());
							}
						}

						result.Append(";\r\n\tEND\r\n");
					}
				}

				return result.ToString(); 
			}
			set { }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Runs its body once; IsDisposed is set at the end, so any later call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (!IsDisposed)
			{
				if (_dataTypeName != null)
				{
					System.GC.ReRegisterForFinalize(_dataTypeName);
				}

				if (_parameterReplacementType != null)
				{
					System.GC.ReRegisterForFinalize(_parameterReplacementType);
				}

				System.GC.ReRegisterForFinalize(_isUserDefinedType);
				System.GC.ReRegisterForFinalize(_isAssemblyType);
				System.GC.ReRegisterForFinalize(_isMicrosoftAssemblyType);
				System.GC.ReRegisterForFinalize(_isUsableAsParameter);

				if (_basedDataType != null)
				{
					System.GC.ReRegisterForFinalize(_basedDataType);
				}

				if (_baseCharacterMaxLenght != null)
				{
					System.GC.ReRegisterForFinalize(_baseCharacterMaxLenght);
				}

				if (_baseNumericPrecision != null)
				{
					System.GC.ReRegisterForFinalize(_baseNumericPrecision);
				}

				if (_baseNumericScale != null)
				{
					System.GC.ReRegisterForFinalize(_baseNumericScale);
				}

				if (_selectScript != null)
				{
					System.GC.ReRegisterForFinalize(_selectScript);
				}

				if (_connectionString != null)
				{
					System.GC.ReRegisterForFinalize(_connectionString);
				}

				System.GC.ReRegisterForFinalize(this);

				IsDisposed = true;
			}
		}

		/// <summary>
		/// Only a non-Microsoft assembly type gets a script. It looks for the first
		/// CopyDataTypeAssembly entry whose DataTypeID and DataTypeSchemaID both match this type,
		/// and emits CREATE TYPE ... EXTERNAL NAME [assembly].[class] from that entry. A null list,
		/// an empty list or no match gives an empty string.
		/// </summary>
		public string GetCreateAssemblyTypeScript(List<CopyDataTypeAssembly> DataTypeAssemblyList)
		{
			System.Text.StringBuilder result = null;
			int indexOf = -1;

			try
			{
				result = new System.Text.StringBuilder();

				if (this.IsAssemblyType && !this.IsMicrosoftAssemblyType)
				{
					if (DataTypeAssemblyList != null)
					{
						if (DataTypeAssemblyList.Count > 0)
						{
							indexOf = DataTypeAssemblyList.FindIndex(item => item.DataTypeID == this.DataTypeID && item.DataTypeSchemaID == this.DataTypeSchemaID);
							if (indexOf > -1)
							{
								result.AppendFormat("IF((SELECT COUNT(*) FROM sys.types [T] WHERE [T].name = '{0}' AND SCHEMA_NAME([T].[schema_id]) = '{1}') = 0)\r\n\tBEGIN\r\n", EscapeLiteral(DataTypeName), EscapeLiteral(DataTypeSchema));
								result.AppendFormat("\t\tCREATE TYPE [{0}].[{1}] \r\n", EscapeIdentifier(DataTypeSchema), EscapeIdentifier(DataTypeName));
								result.AppendFormat("\t\tEXTERNAL NAME [{0}].[{1}]; \r\n", EscapeIdentifier(DataTypeAssemblyList[indexOf].AssemblyName), EscapeIdentifier(DataTypeAssemblyList[indexOf].AssemblyClass));
								result.Append("\tEND\r\n");
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				throw exc;
			}

			return result.ToString();
		}

		/// <summary>
		/// Reads DataType.json from the folder, or from Constants.AppDataPath when the path is null
		/// or empty. It returns null if the folder does not exist and an empty list if the folder
		/// exists but the file does not. Deserialization errors are rethrown.
		/// </summary>
		public static List<DataType> Load(string DestinationPath)
		{
			List<DataType> result = null;
			String jsonString = null;

			try
			{
				if (String.IsNullOrEmpty(DestinationPath))
				{
					DestinationPath = Constants.AppDataPath;
				}

				if (System.IO.Directory.Exists(DestinationPath))
				{
					// jsonString first holds the file path and is then overwritten with the file
					// contents.
					jsonString = Path.Combine(DestinationPath, _defaultFileName);

					if (System.IO.File.Exists(jsonString))
					{
						jsonString = System.IO.File.ReadAllText(jsonString);
						result = JsonConvert.DeserializeObject<List<DataType>>(jsonString);
					}
					else
					{
						result = new List<DataType>();
					}
				}
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (!String.IsNullOrEmpty(jsonString))
				{
					System.GC.ReRegisterForFinalize(jsonString);
				}
			}

			return result;
		}

		/// <summary>
		/// Creates the folder when it is missing, then overwrites DataType.json with the whole list
		/// serialized as a JSON array.
		/// </summary>
		public static void Save(List<DataType> List, string DestinationPath)
		{
			string jsonString = null;

			try
			{
				if (String.IsNullOrEmpty(DestinationPath))
				{
					DestinationPath = Constants.AppDataPath;
				}

				if (!System.IO.Directory.Exists(DestinationPath))
				{
					System.IO.Directory.CreateDirectory(DestinationPath);
				}

				jsonString = Path.Combine(DestinationPath, _defaultFileName);
				System.IO.File.WriteAllText(jsonString, ToJson(List));
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (!String.IsNullOrEmpty(jsonString))
				{
					System.GC.ReRegisterForFinalize(jsonString);
				}
			}
		}

		/// <summary>
		/// Runs _selectScript through a DbController opened with _connectionString and maps the
		/// rows to DataType objects. The controller is disposed in finally, whether the query
		/// succeeds or throws.
		/// </summary>
		public List<DataType> ToList()
		{
			List<DataType> result = null;
			DbController dbController = null;

			try
			{
				dbController = new DbController(_connectionString);
				result = dbController.ToList<DataType>(_selectScript);
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (dbController != null)
				{
					dbController.Dispose();
				}
			}

			return result;
		}

		/// <summary>
		/// Matches exact uppercase names only, because the switch is case-sensitive; for example,
		/// "int" falls to the default and gives 'y', not 'n'.
		/// </summary>
		private char GetCharType(string DataTypeName)
		{
			char result = 'y';

			try
			{
				switch (DataTypeName)
				{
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
						result = 'n';
						break;

					case "CHAR":
					case "NCHAR":
					case "NTEXT":
					case "NVARCHAR":
					case "SYSNAME":
					case "TEXT":
					case "VARCHAR":
					case "XML":
						result = 's';
						break;

					case "DATE":
					case "DATETIME":
					case "DATETIME2":
					case "SMALLDATETIME":
					case "TIME":
						result = 'd';
						break;

					case "BINARY":
					case "DATETIMEOFFSET":
					case "GEOGRAPHY":
					case "GEOMETRY":
					case "HIERARCHYID":
					case "IMAGE":
					case "SQL_VARIANT":
					case "TIMESTAMP":
					case "UNIQUEIDENTIFIER":
					case "VARBINARY":
						result = 'y';
						break;

					case "BIT":
						result = 'b';
						break;

					default:
						result = 'y';
						break;
				}
			}
			catch (Exception exc)
			{
				throw exc;
			}

			return result;
		}

		/// <summary>
		/// Called only when BasedDataType is non-empty. The name is upper-cased first, so matching
		/// here ignores case. For example, "decimal" with precision "18" and scale "2" gives
		/// "(18,2)". Types with no size suffix get an empty string.
		/// </summary>
		private string GetNumericPrecisionAndScale()
		{
			string result = null;

			try
			{
				switch (BasedDataType.ToUpper())
				{
					case "FLOAT":
						// FLOAT always gets (53): SQL Server keeps a float of 24 or less as REAL.
						result = "(53)";
						break;

					case "REAL":
						// REAL takes no size suffix.
						result = "";
						break;

					case "NUMERIC":
					case "DECIMAL":
						result = String.Format("({0},{1})", BaseNumericPrecision, BaseNumericScale);
						break;

					case "BIGINT":
					case "INT":
					case "MONEY":
					case "SMALLINT":
					case "SMALLMONEY":
					case "TINYINT":
					case "BIT":
					default:
						result = "";
						break;
				}
			}
			catch (Exception)
			{
				if (result == null)
				{
					result = "";
				}
			}

			return result;
		}

		/// <summary>
		/// Doubles single quotes for use inside a T-SQL string literal, so O'Brien becomes
		/// O''Brien; null passes through unchanged.
		/// </summary>
		private static string EscapeLiteral(string Value)
		{
			return Value == null ? null : Value.Replace("'", "''");
		}

		/// <summary>
		/// Doubles closing brackets for use inside a [bracketed] T-SQL identifier, so a]b becomes
		/// a]]b; null passes through unchanged.
		/// </summary>
		private static string EscapeIdentifier(string Value)
		{
			return Value == null ? null : Value.Replace("]", "]]");
		}

		/// <summary>
		/// Converts the list to an array and serializes it through the array overload.
		/// </summary>
		private static String ToJson(List<DataType> List)
		{
			String result = null;

			try
			{
				result = ToJson(List.ToArray());
			}
			catch (Exception exc)
			{
				throw exc;
			}

			return result;
		}

		private static String ToJson(DataType[] List)
		{
			String result = null;

			try
			{
				result = JsonConvert.SerializeObject(List);
			}
			catch (Exception exc)
			{
				throw exc;
			}

			return result;
		}

		#endregion
	}
}
