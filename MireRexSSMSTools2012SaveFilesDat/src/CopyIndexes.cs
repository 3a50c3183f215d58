/*
 * Holds one index of a table (name, uniqueness and optional filter), fills lists of them through
 * DbController, and keeps them as one JSON file per table. The static constructor records each
 * property's DbFieldAttribute once in the shared SELECT_FIELDS list. ToList runs the instance's
 * select script with the escaped schema and table names. Load and Save read and write
 * "{schema}.{table}.Indexes.json", and IsCopyFileExisting only checks whether that file exists.
 * IsSelected, IsUniqueText and FilterDefinitionScript are in-memory or derived values that never
 * reach the JSON or the field list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;

using Newtonsoft.Json;

using MireRex.SSMSTools2012.DataAccess;

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
	#region "CopyIndexes class"
	#region "Availibility"

	///-------------------------------------------------------------------------
	/// <summary>
	/// SqlServer Version: SQL Server 2005, SQL Server 2008, SQL Server 2012
	/// </summary>
	///-------------------------------------------------------------------------

	#endregion "Availibility"

	#region "Description"

	///-------------------------------------------------------------------------
	/// <summary>
	/// SqlServer Version: SQL Server 2005, SQL Server 2008, SQL Server 2012<para />
	/// <para>Description: CopyIndexes.cs Class File. Definition for Table/View dbo.CopyIndexes (defined in Definition.Class.SP.sql)</para>
	/// <para>Created on: 17.07.2011 18:57:31</para>
	/// </summary>
	///-------------------------------------------------------------------------

	#endregion "Description"


	[JsonObject("CopyIndexes")]
	public class CopyIndexes : IDisposable, IDbDefault
	{
		#region "Variables"

		#region "Static"

		/// <summary>
		/// Shared by all instances; setting IDbDefault.SelectFields on any instance replaces it for
		/// all of them.
		/// </summary>
		public static List<DbFieldAttribute> SELECT_FIELDS = null;

		/// <summary>
		/// For schema dbo and table Orders this gives dbo.Orders.Indexes.json.
		/// </summary>
		private const string _defaultFileName = "{0}.{1}.Indexes.json";

		/// <summary>
		/// Collects seven fields here: IndexID, TableSchema, TableName, IndexName, IsUnique,
		/// IsFilterExisting and FilterDefinition. Properties marked IgnoreDbField have no
		/// DbFieldAttribute and are skipped.
		/// </summary>
		static CopyIndexes()
		{
			List<PropertyInfo> properties = null;
			try
			{
				if (SELECT_FIELDS == null) { SELECT_FIELDS = new List<DbFieldAttribute>(); }
				properties = new List<PropertyInfo>();
				properties.AddRange(typeof(CopyIndexes).GetProperties());
				if (properties.Count > 0)
				{
					foreach (PropertyInfo property in properties)
					{
						// get attributes:
						object[] attributes = property.GetCustomAttributes(true);
						if (attributes == null) { continue; }
						foreach (object attribute in attributes)
						{
							// Exact type match, so attributes derived from DbFieldAttribute are
							// not collected.
							if (attribute.GetType() == typeof(DbFieldAttribute))
							{
								SELECT_FIELDS.Add((DbFieldAttribute)attribute);
								SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = property.Name;
							}
						}
						GC.ReRegisterForFinalize(properties);
					}
				}
				GC.ReRegisterForFinalize(properties);

			}
			catch (Exception ex)
			{
				throw ex;
			}

		}

		#endregion
		#region "Private"

		/// <summary>IsDisposed is an indicator variable for "Disposable" pattern 
		///  and is used to determine if it is "safe" to reference this object.</summary> 
		/// <returns>Bool value for IsDisposed.</returns>
		private bool _isDisposed = false;

		/// <summary>
		/// Format string with two placeholders, {0} for the schema and {1} for the table, filled in
		/// ToList.
		/// </summary>
		private string _selectScript = null;

		private string _connectionString = null;

		/// <summary>INDEX_ID int0</summary> 
		private Int64 _indexID = -1;
		/// <summary>
		/// Starts true and is not saved, so every new or loaded index begins selected.
		/// </summary>
		private bool _isSelected = true;

		/// <summary>schemaid NOT NULL int0</summary> 
		private Int64 _schemaID = -1;
		/// <summary>[TABLE_SCHEMA] sysname NOT NULL0</summary> 
		private string _tableSchema = null;
		/// <summary>tableid NOT NULL int0</summary> 
		private Int64 _tableID = -1;

		/// <summary>[TABLE_NAME] sysname NOT NULL0</summary> 
		private string _tableName = null;
		/// <summary>[INDEX_NAME] sysname NOT NULL0</summary> 
		private string _indexName = null;
		private bool _isUnique = false;
		private bool _isFilterExisting = false;
		private string _filterDefinition = null;

		#endregion "Private"

		#endregion

		#region "Constructor"

		public CopyIndexes()
		{
		}

		public CopyIndexes(string ConnectionString, string SelectScript)
		{
			this._connectionString = ConnectionString;
			this._selectScript = SelectScript;
		}

		#endregion CONSTRUCTORS

		#region "Properties"

		/// <summary> Returns/Sets a value indicating whether this object is disposed or not. </summary> 
		/// <returns>Returns a bool value</returns>
		[JsonIgnore]
		[IgnoreDbField]
		public bool IsDisposed
		{
			get
			{
				return this._isDisposed;
			}
			private set
			{
				this._isDisposed = value;
			}
		}

		#region Fields

		[JsonIgnore]
		[IgnoreDbField]
		List<DbFieldAttribute> IDbDefault.SelectFields
		{
			get { return SELECT_FIELDS; }
			set { SELECT_FIELDS = value; }
		}

		/// <summary>
		/// Declared as an INT column but held as Int64. It is both read from the database and saved
		/// to JSON as "iid".
		/// </summary>
		[JsonProperty("iid")]
		[DbFieldAttribute("INDEX_ID", DataType = System.Data.SqlDbType.Int, IsNullable = false)]
		public Int64 IndexID
		{
			get
			{
				return this._indexID;
			}
			set
			{
				this._indexID = value;
			}
		}

		/// <summary>
		/// Kept only in memory; Load and Save ignore it.
		/// </summary>
		[JsonIgnore]
		[IgnoreDbField]
		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				_isSelected = value;
			}
		}

		#region Schema

		[JsonProperty("sid")]
		[IgnoreDbField]
		public Int64 SchemaID
		{
			get
			{
				return this._schemaID;
			}
			set
			{
				this._schemaID = value;
			}
		}

		/// <summary>
		/// Left out of the JSON, so it is null after Load. The schema survives only in the file
		/// name, and TableName behaves the same way.
		/// </summary>
		[JsonIgnore]
		[DbFieldAttribute("TABLE_SCHEMA", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
		public string TableSchema
		{
			get
			{
				return this._tableSchema;
			}
			set
			{
				this._tableSchema = value;
			}
		}

		#endregion

		#region Table

		[JsonProperty("tid")]
		[IgnoreDbField]
		public Int64 TableID
		{
			get
			{
				return this._tableID;
			}
			set
			{
				this._tableID = value;
			}
		}

		[JsonIgnore]
		[DbFieldAttribute("TABLE_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
		public string TableName
		{
			get
			{
				return this._tableName;
			}
			set
			{
				this._tableName = value;
			}
		}

		#endregion

		#region Index

		[JsonProperty("in")]
		[DbFieldAttribute("INDEX_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
		public string IndexName
		{
			get
			{
				return this._indexName;
			}
			set
			{
				this._indexName = value;
			}
		}

		/// <summary>
		/// The column is nullable, with false as the declared default for a missing value.
		/// </summary>
		[JsonProperty("iu")]
		[DbFieldAttribute("IS_UNIQUE", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
		public bool IsUnique
		{
			get
			{
				return this._isUnique;
			}
			set
			{
				this._isUnique = value;
			}
		}

		/// <summary>
		/// "YES" when IsUnique is true and "NO" otherwise. The setter discards any assigned value.
		/// </summary>
		[JsonIgnore]
		[IgnoreDbField]
		public string IsUniqueText
		{
			get
			{
				return this._isUnique ? "YES" : "NO";
			}
			set
			{
			}
		}

		[JsonProperty("isfe")]
		[DbFieldAttribute("HAS_FILTER", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
		public bool IsFilterExisting
		{
			get
			{
				return this._isFilterExisting;
			}
			set
			{
				this._isFilterExisting = value;
			}
		}

		/// <summary>
		/// The declared default for a missing database value is an empty string, but the field
		/// itself starts null.
		/// </summary>
		[JsonProperty("fd")]
		[DbFieldAttribute("FILTER_DEFINITION", DataType = System.Data.SqlDbType.VarChar, IsNullable = true, DefaultValue = "")]
		public string FilterDefinition
		{
			get
			{
				return this._filterDefinition;
			}
			set
			{
				this._filterDefinition = value;
			}
		}

		/// <summary>
		/// Doubles each single quote, so a"b'c becomes a"b''c. A null or empty filter gives an
		/// empty string, never null.
		/// </summary>
		[JsonIgnore]
		[IgnoreDbField]
		public string FilterDefinitionScript
		{
			get
			{
				string script = null;
				if (!string.IsNullOrEmpty(this.FilterDefinition)) { script = this.FilterDefinition.Replace("'", "''"); } else { script = ""; }
				return script;
			}
			set
			{
			}
		}

		#endregion
		#endregion
		#endregion
		#region "Methods"
		/// <summary>Dispose</summary> 
		public void Dispose()
		{
			// The body runs only on the first call; IsDisposed set at the end makes later calls do
			// nothing.
			if (!this.IsDisposed)
			{
				#region Simple Datatypes
				GC.ReRegisterForFinalize(this._indexID);
				GC.ReRegisterForFinalize(this._isSelected);
				if (this._tableSchema != null) { GC.ReRegisterForFinalize(this._tableSchema); }
				if (this._tableName != null) { GC.ReRegisterForFinalize(this._tableName); }
				if (this._indexName != null) { GC.ReRegisterForFinalize(this._indexName); }
				if (this._selectScript != null) { GC.ReRegisterForFinalize(this._selectScript); }
				if (this._connectionString != null) { GC.ReRegisterForFinalize(this._connectionString); }
				GC.ReRegisterForFinalize(this._isUnique);
				GC.ReRegisterForFinalize(this._isFilterExisting);
				if (this._filterDefinition != null) { GC.ReRegisterForFinalize(this._filterDefinition); }
				#endregion Simple Datatypes
				GC.ReRegisterForFinalize(this);
				this.IsDisposed = true;
			}
		}
		#region Be Static

		/// <summary>
		/// Returns null when the folder (after the default path is applied) is missing, and an
		/// empty list when only the file is missing. Loaded rows come from the parameterless
		/// constructor, so they have no connection string or select script.
		/// </summary>
		public static List<CopyIndexes> Load(string DestinationPath, string TableSchema, string TableName)
		{
			List<CopyIndexes> list = null;
			string filepath = null;
			try
			{
				#region Default paths
				if (string.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }
				#endregion Default paths
				if (Directory.Exists(DestinationPath))
				{
					filepath = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
					if (File.Exists(filepath))
					{
						filepath = File.ReadAllText(filepath);
						list = JsonConvert.DeserializeObject<List<CopyIndexes>>(filepath);
					}
					else
					{
						list = new List<CopyIndexes>();
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (!string.IsNullOrEmpty(filepath)) { GC.ReRegisterForFinalize(filepath); }
			}
			return list;
		}

		/// <summary>
		/// Creates the folder if needed and overwrites any existing Indexes file for the table.
		/// </summary>
		public static void Save(List<CopyIndexes> List, string DestinationPath, string TableSchema, string TableName)
		{
			string filePath = null;
			try
			{
				#region Default paths
				if (string.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }
				#endregion Default paths
				if (!Directory.Exists(DestinationPath)) { Directory.CreateDirectory(DestinationPath); }
				filePath = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
				File.WriteAllText(filePath, ToJson(List));
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (!string.IsNullOrEmpty(filePath)) { GC.ReRegisterForFinalize(filePath); }
			}
		}
		#endregion "Be Static"

		/// <summary>
		/// Both names are quote-escaped before formatting, so schema O'Brien becomes O''Brien. The
		/// DbController is disposed in the finally block on success and on failure.
		/// </summary>
		public List<CopyIndexes> ToList(string TableSchema, string TableName)
		{
			List<CopyIndexes> list = null;
			DbController dbController = null;
			try
			{
				dbController = new DbController(_connectionString);
				list = dbController.ToList<CopyIndexes>(string.Format(_selectScript, EscapeSqlLiteral(TableSchema), EscapeSqlLiteral(TableName)));
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (dbController != null) { dbController.Dispose(); }
			}
			return list;
		}

		/// <summary>
		/// Doubles single quotes for use inside a SQL string literal; null stays null.
		/// </summary>
		private static string EscapeSqlLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		#region Be Static
		/// <summary>
		/// Unlike Load and Save, this does not fall back to Constants.TemporaryPath. A null or
		/// empty folder fails Directory.Exists and gives false, and any exception also gives false
		/// instead of being thrown.
		/// </summary>
		internal static bool IsCopyFileExisting(string DestinationPath, string TableSchema, string TableName)
		{
			bool res = false;
			string filepath = null;
			try
			{
				if (Directory.Exists(DestinationPath))
				{
					filepath = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
					res = File.Exists(filepath);
				}
			}
			catch (Exception)
			{
				res = false;
			}
			finally
			{
				if (!string.IsNullOrEmpty(filepath)) { GC.ReRegisterForFinalize(filepath); }
			}
			return res;
		}

		/// <summary>
		/// Converts the list to an array for the array overload, which writes a JSON array.
		/// </summary>
		private static string ToJson(List<CopyIndexes> List)
		{
			string json = null;
			try
			{
				json = ToJson(List.ToArray());
			}
			catch (Exception exc)
			{
				throw exc;
			}
			return json;
		}

		private static string ToJson(CopyIndexes[] List)
		{
			string json = null;
			try
			{
				json = JsonConvert.SerializeObject(List);
			}
			catch (Exception exc)
			{
				throw exc;
			}
			return json;
		}
		#endregion "Be Static"
		#endregion END: methods
	}
	#endregion
}
