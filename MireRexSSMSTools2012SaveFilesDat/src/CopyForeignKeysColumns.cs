/*
 * Holds one row that pairs a foreign-key column with the column it points to, fills lists of such
 * rows through DbController, and keeps them as one JSON file per table. The static constructor
 * scans the public properties once and puts every DbFieldAttribute, tagged with its property name,
 * into the shared SELECT_FIELDS list, which IDbDefault.SelectFields exposes. An instance built
 * with a connection string and a select script runs ToList, which fills the script with
 * quote-escaped names and returns what DbController.ToList yields. The static Load and Save read
 * and write a list under a destination folder, and fall back to Constants.TemporaryPath when the
 * folder argument is null or empty. CheckReferentiedTableScript turns one row into an INSERT for a
 * temporary table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.IO;
using Newtonsoft.Json;
using MireRex.SSMSTools2012.DataAccess;

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
	#region "CopyForeignKeys class"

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
	/// <para>Description: CopyForeignKeysColumns.cs Class File. Definition for Table/View dbo.CopyForeignKeysColumns (defined in Definition.Class.SP.sql)</para>
	/// <para>Created on: 04.11.2012 16:13:16</para>
	/// </summary>
	///-------------------------------------------------------------------------

	#endregion "Description"

	[JsonObject("CopyForeignKeysColumns")]
	public class CopyForeignKeysColumns : IDisposable, IDbDefault
	{
		#region "Variables"

		#region "Static"

		/// <summary>
		/// Shared by all instances and filled once by the static constructor; setting
		/// IDbDefault.SelectFields on any instance replaces it for every instance.
		/// </summary>
		public static List<DbFieldAttribute> SELECT_FIELDS = null;

		/// <summary>
		/// {0} is the table schema and {1} the table name, so schema dbo and table Orders give
		/// dbo.Orders.CopyForeignKeysColumns.json.
		/// </summary>
		private const string _defaultFileName = "{0}.{1}.CopyForeignKeysColumns.json";

		/// <summary>
		/// Runs once before the type is first used. In this class seven properties carry
		/// DbFieldAttribute: TableSchema, TableName, ColumnName, ReferentiedTableSchema,
		/// ReferentiedTableName, ReferentiedColumnName and ForeignKeyName. The ID properties are
		/// marked IgnoreDbField and are skipped. The list follows the order in which reflection
		/// returns the properties.
		/// </summary>
		static CopyForeignKeysColumns()
		{
			List<PropertyInfo> properties = null;
			try
			{
				if (SELECT_FIELDS == null) { SELECT_FIELDS = new List<DbFieldAttribute>(); }
				properties = new List<PropertyInfo>();
				properties.AddRange(typeof(CopyForeignKeysColumns).GetProperties());
				if (properties.Count > 0)
				{
					foreach (PropertyInfo property in properties)
					{
						// get attributes:
						object[] attributes = property.GetCustomAttributes(true);
						if (attributes == null) { continue; }
						foreach (object attribute in attributes)
						{
							// The type must match exactly, so an attribute of a type derived from
							// DbFieldAttribute is not collected.
							if (attribute.GetType() == typeof(DbFieldAttribute))
							{
								SELECT_FIELDS.Add((DbFieldAttribute)attribute);
								// Sets the name on the attribute just added, so each collected
								// column name stays linked to the property it fills.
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
		/// Composite format string whose placeholders {0}, {1} and {2} get the schema, table and
		/// key name in ToList. Only the two-argument constructor sets it.
		/// </summary>
		private string _selectScript = null;

		/// <summary>
		/// Passed to a new DbController on each ToList call. It stays null on instances built by
		/// the parameterless constructor.
		/// </summary>
		private string _connectionString = null;

		/// <summary>schemaid NOT NULL int0</summary> 
		private Int64 _schemaID = -1;
		/// <summary>[TABLE_SCHEMA] sysname NOT NULL0</summary> 
		private string _tableSchema = null;
		/// <summary>tableid NOT NULL int0</summary> 
		private Int64 _tableID = -1;
		/// <summary>[TABLE_NAME] sysname NOT NULL0</summary> 
		private string _tableName = null;
		/// <summary>columnid NOT NULL int0</summary> 
		private Int64 _columnID = -1;
		/// <summary>[COLUMN_NAME] sysname NOT NULL0</summary> 
		private string _columnName = null;
		/// <summary>referentied_schemaid NOT NULL int0</summary> 
		private Int64 _referentiedSchemaID = -1;
		/// <summary>[REFERENTIED_TABLE_SCHEMA] sysname NOT NULL0</summary> 
		private string _referentiedTableSchema = null;
		/// <summary>referentied_tableid NOT NULL int0</summary> 
		private Int64 _referentiedTableID = -1;
		/// <summary>[REFERENTIED_TABLE_NAME] sysname NOT NULL0</summary> 
		private string _referentiedTableName = null;
		/// <summary>referentied_columnid NOT NULL int0</summary> 
		private Int64 _referentiedColumnID = -1;
		/// <summary>[REFERENTIED_COLUMN_NAME] sysname NOT NULL0</summary> 
		private string _referentiedColumnName = null;
		/// <summary>foreign_key_id NOT NULL int0</summary> 
		private Int64 _foreignKeyID = -1;
		/// <summary>[FOREIGN_KEY_NAME] varchar(353) NOT NULL0</summary> 
		private string _foreignKeyName = null;
		/// <summary>constraint_column_id NOT NULL int63</summary> 
		private Int64 _ordinalPosition = -1;

		#endregion "Private"

		#endregion

		#region "Constructor"

		/// <summary>
		/// Newtonsoft.Json uses this constructor when Load deserializes, so loaded rows have no
		/// connection string or select script.
		/// </summary>
		public CopyForeignKeysColumns()
		{
		}

		public CopyForeignKeysColumns(string ConnectionString, string SelectScript)
		{
			this._connectionString = ConnectionString;
			this._selectScript = SelectScript;
		}

		#endregion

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

		#region Schema

		/// <summary>
		/// Saved to JSON as "sid" but not part of SELECT_FIELDS. The value keeps its starting -1
		/// unless a caller or a loaded file sets it.
		/// </summary>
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
		/// A database field that is left out of the JSON, so after Load it is null. The schema is
		/// kept only in the file name. TableName and ColumnName behave the same way.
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

		#region Column

		[JsonProperty("cid")]
		[IgnoreDbField]
		public Int64 ColumnID
		{
			get
			{
				return this._columnID;
			}
			set
			{
				this._columnID = value;
			}
		}

		[JsonIgnore]
		[DbFieldAttribute("COLUMN_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
		public string ColumnName
		{
			get
			{
				return this._columnName;
			}
			set
			{
				this._columnName = value;
			}
		}

		#endregion

		#region Referenced Schema

		[JsonProperty("rsid")]
		[IgnoreDbField]
		public Int64 ReferentiedSchemaID
		{
			get
			{
				return this._referentiedSchemaID;
			}
			set
			{
				this._referentiedSchemaID = value;
			}
		}

		/// <summary>
		/// Unlike the owning table's names, the referenced schema, table and column are both read
		/// from the database and saved to JSON.
		/// </summary>
		[JsonProperty("rts")]
		[DbFieldAttribute("REFERENTIED_TABLE_SCHEMA", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
		public string ReferentiedTableSchema
		{
			get
			{
				return this._referentiedTableSchema;
			}
			set
			{
				this._referentiedTableSchema = value;
			}
		}

		#endregion

		#region Referenced Table

		[JsonProperty("rtid")]
		[IgnoreDbField]
		public Int64 ReferentiedTableID
		{
			get
			{
				return this._referentiedTableID;
			}
			set
			{
				this._referentiedTableID = value;
			}
		}

		[JsonProperty("rtn")]
		[DbFieldAttribute("REFERENTIED_TABLE_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
		public string ReferentiedTableName
		{
			get
			{
				return this._referentiedTableName;
			}
			set
			{
				this._referentiedTableName = value;
			}
		}

		#endregion

		#region Referenced Column

		[JsonProperty("rcid")]
		[IgnoreDbField]
		public Int64 ReferentiedColumnID
		{
			get
			{
				return this._referentiedColumnID;
			}
			set
			{
				this._referentiedColumnID = value;
			}
		}

		[JsonProperty("rcn")]
		[DbFieldAttribute("REFERENTIED_COLUMN_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
		public string ReferentiedColumnName
		{
			get
			{
				return this._referentiedColumnName;
			}
			set
			{
				this._referentiedColumnName = value;
			}
		}

		#endregion

		#region Foreign Key

		[JsonProperty("fkid")]
		[IgnoreDbField]
		public Int64 ForeignKeyID
		{
			get
			{
				return this._foreignKeyID;
			}
			set
			{
				this._foreignKeyID = value;
			}
		}

		[JsonProperty("fkn")]
		[DbFieldAttribute("FOREIGN_KEY_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
		public string ForeignKeyName
		{
			get
			{
				return this._foreignKeyName;
			}
			set
			{
				this._foreignKeyName = value;
			}
		}

		#endregion
		/// <summary>
		/// Builds one INSERT line for #tblColumnToCheck from the referenced schema, table and
		/// column, ending with Environment.NewLine. For example, dbo, O'Hara and Id give
		/// VALUES('dbo', 'O''Hara', 'Id');. A null part is formatted as an empty string between the
		/// quotes.
		/// </summary>
		[JsonIgnore]
		[IgnoreDbField]
		public string CheckReferentiedTableScript
		{
			get
			{
				string script = null;
				try
				{
					script = string.Format(@"INSERT INTO #tblColumnToCheck (TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME) VALUES('{0}', '{1}', '{2}');" + Environment.NewLine, EscapeSqlLiteral(this.ReferentiedTableSchema), EscapeSqlLiteral(this.ReferentiedTableName), EscapeSqlLiteral(this.ReferentiedColumnName));
				}
				catch (Exception exc)
				{
					throw exc;
				}
				return script;
			}
			// The setter discards any assigned value, and the script is always rebuilt from the
			// current properties.
			set
			{
			}
		}
		#endregion
		#endregion
		#region "Methods"
		/// <summary>Dispose</summary> 
		public void Dispose()
		{
			// The body runs only on the first call. Later calls do nothing because IsDisposed is
			// set at the end.
			if (!this.IsDisposed)
			{
				#region Simple Datatypes
				GC.ReRegisterForFinalize(this._schemaID);
				if (this._tableSchema != null) { GC.ReRegisterForFinalize(this._tableSchema); }
				GC.ReRegisterForFinalize(this._tableID);
				if (this._tableName != null) { GC.ReRegisterForFinalize(this._tableName); }
				GC.ReRegisterForFinalize(this._columnID);
				if (this._columnName != null) { GC.ReRegisterForFinalize(this._columnName); }
				GC.ReRegisterForFinalize(this._referentiedSchemaID);
				if (this._referentiedTableSchema != null) { GC.ReRegisterForFinalize(this._referentiedTableSchema); }
				GC.ReRegisterForFinalize(this._referentiedTableID);
				if (this._referentiedTableName != null) { GC.ReRegisterForFinalize(this._referentiedTableName); }
				GC.ReRegisterForFinalize(this._referentiedColumnID);
				if (this._referentiedColumnName != null) { GC.ReRegisterForFinalize(this._referentiedColumnName); }
				GC.ReRegisterForFinalize(this._foreignKeyID);
				if (this._foreignKeyName != null) { GC.ReRegisterForFinalize(this._foreignKeyName); }
				if (this._selectScript != null) { GC.ReRegisterForFinalize(this._selectScript); }
				if (this._connectionString != null) { GC.ReRegisterForFinalize(this._connectionString); }
				#endregion Simple Datatypes

				GC.ReRegisterForFinalize(this);
				this.IsDisposed = true;
			}
		}
		#region Be Static

		/// <summary>
		/// Returns null when the destination folder (after the default is applied) does not exist.
		/// It returns an empty list when the folder exists but the file does not. Otherwise it
		/// returns the rows deserialized from the file.
		/// </summary>
		public static List<CopyForeignKeysColumns> Load(string DestinationPath, string TableSchema, string TableName)
		{
			List<CopyForeignKeysColumns> list = null;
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
						// The same variable now holds the file's text instead of its path.
						filepath = File.ReadAllText(filepath);
						// Only properties not marked JsonIgnore are restored. TableSchema,
						// TableName and ColumnName therefore stay null in the loaded rows.
						list = JsonConvert.DeserializeObject<List<CopyForeignKeysColumns>>(filepath);
					}
					else
					{
						list = new List<CopyForeignKeysColumns>();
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
		/// Creates the destination folder when it is missing and overwrites any existing file of
		/// the same name. A null list fails in ToJson when ToArray is called.
		/// </summary>
		public static void Save(List<CopyForeignKeysColumns> List, string DestinationPath, string TableSchema, string TableName)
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
		/// Each argument is quote-escaped and put into _selectScript. For example, TableName
		/// Order's becomes Order''s. The DbController is disposed in the finally block whether or
		/// not the query succeeds.
		/// </summary>
		public List<CopyForeignKeysColumns> ToList(string TableSchema, string TableName, string ForeignKeyName)
		{
			List<CopyForeignKeysColumns> list = null;
			DbController dbController = null;
			try
			{
				dbController = new DbController(_connectionString);
				list = dbController.ToList<CopyForeignKeysColumns>(string.Format(_selectScript, EscapeSqlLiteral(TableSchema), EscapeSqlLiteral(TableName), EscapeSqlLiteral(ForeignKeyName)));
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
		/// Doubles every single quote so a value can sit inside a SQL string literal. Null stays
		/// null.
		/// </summary>
		private static string EscapeSqlLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Copies the list to an array and hands it to the array overload, so the file holds a JSON
		/// array of rows.
		/// </summary>
		private static string ToJson(List<CopyForeignKeysColumns> List)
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

		private static string ToJson(CopyForeignKeysColumns[] List)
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
		#endregion END: methods
	}
	#endregion
}
