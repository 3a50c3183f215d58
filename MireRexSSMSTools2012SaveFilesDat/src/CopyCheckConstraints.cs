/*
 * Maps the check constraints of one table between a database query, memory and a JSON file named
 * after that table's schema and name. The static constructor collects the DbField attributes of
 * the public properties into the shared SELECT_FIELDS list, which IDbDefault hands to the data
 * layer. ToList fills instances from the select script formatted with the schema and table. Save
 * and Load write and read the list in a folder, defaulting to Constants.TemporaryPath, and
 * IsCopyFileExisting checks whether such a file is present.
 */
#region Using Directives

using MireRex.SSMSTools2012.DataAccess;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Reflection;

#endregion

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
	[JsonObject("CopyCheckConstraints")]
	public class CopyCheckConstraints : IDisposable, IDbDefault
	{
		#region Private Properties

		/// <summary>
		/// Only attributes whose type is exactly DbFieldAttribute are kept, each tagged with its
		/// property name. Properties without DbField, such as SchemaID, TableID and IsSelected, are
		/// left out.
		/// </summary>
		static CopyCheckConstraints()
		{
			// Creates the select fields attributes

			SELECT_FIELDS = null;

			List<PropertyInfo> propertyList = null;


			try
			{
				if (SELECT_FIELDS == null)
				{
					SELECT_FIELDS = new List<DbFieldAttribute>();
				}

				propertyList = new List<PropertyInfo>();
				propertyList.AddRange(typeof(CopyCheckConstraints).GetProperties());

				if (propertyList.Count > 0)
				{
					foreach (PropertyInfo property in propertyList)
					{
						object[] customAttributes = property.GetCustomAttributes(true);

						if (customAttributes != null)
						{
							foreach (object customAttr in customAttributes)
							{
								if (customAttr.GetType() == typeof(DbFieldAttribute))
								{
									SELECT_FIELDS.Add((DbFieldAttribute)customAttr);
									SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = property.Name;
								}
							}
						}

						GC.ReRegisterForFinalize(propertyList);
					}
				}

				GC.ReRegisterForFinalize(propertyList);
			}
			catch (Exception exc)
			{
				throw exc;
			}

		}

		private string _selectScript = null;
		private string _connectionString = null;

		/// <summary>
		/// In this format string {0} is the schema and {1} the table, so schema dbo and table
		/// Orders give dbo.Orders.CopyCheckConstraints.json.
		/// </summary>
		private const string _defaultFileName = "{0}.{1}.CopyCheckConstraints.json";

		private bool _isDisposed = false;

		private long _checkConstraintID = -1;
		private long _schemaID = -1;
		private string _tableSchema = null;
		private long _tableID = -1;
		private string _tableName = null;
		private string _checkConstraintName = null;
		private string _checkConstraintDefinition = null;
		private bool _isSelected = true;

		#endregion

		public CopyCheckConstraints() { }

		/// <summary>
		/// ToList needs both values; the parameterless constructor leaves them null.
		/// </summary>
		public CopyCheckConstraints(string ConnectionString, string SelectScript)
		{
			_connectionString = ConnectionString;
			_selectScript = SelectScript;
		}

		#region Public Properties

		// Disposing properties...

		[JsonIgnore, IgnoreDbField]
		public bool IsDisposed
		{
			get { return _isDisposed; }
			private set { _isDisposed = value; }
		}


		/// <summary>
		/// Gets the table select fields attribute collection.
		/// </summary>

		[JsonIgnore, IgnoreDbField]
		List<DbFieldAttribute> IDbDefault.SelectFields
		{
			// Every instance shares this list, so setting it through any one object replaces it
			// for the whole type.
			get { return CopyCheckConstraints.SELECT_FIELDS; }
			set { CopyCheckConstraints.SELECT_FIELDS = value; }
		}

		public static List<DbFieldAttribute> SELECT_FIELDS;

		[JsonProperty("ccid"), DbField("CHECK_CONSTRAINT_ID", DataType = System.Data.SqlDbType.Int, IsNullable = false)]
		public long CheckConstraintID
		{
			get { return _checkConstraintID; }
			set { _checkConstraintID = value; }
		}

		/// <summary>
		/// Saved to JSON but not read from the database, so it keeps -1 unless something else sets
		/// it.
		/// </summary>
		[JsonProperty("sid"), IgnoreDbField]
		public long SchemaID
		{
			get { return _schemaID; }
			set { _schemaID = value; }
		}

		/// <summary>
		/// Read from the database but not saved to JSON; the file name carries the schema and table
		/// instead.
		/// </summary>
		[JsonIgnore, DbField("TABLE_SCHEMA", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
		public string TableSchema
		{
			get { return _tableSchema; }
			set { _tableSchema = value; }
		}

		[JsonProperty("tid"), IgnoreDbField]
		public long TableID
		{
			get { return _tableID; }
			set { _tableID = value; }
		}

		[JsonIgnore, DbField("TABLE_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
		public string TableName
		{
			get { return _tableName; }
			set { _tableName = value; }
		}

		[JsonProperty("ccn"), DbField("CHECK_CONSTRAINT_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
		public string CheckConstraintName
		{
			get { return _checkConstraintName; }
			set { _checkConstraintName = value; }
		}

		[JsonProperty("ccd"), DbField("CHECK_CONSTRAINT_DEFINITION", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
		public string CheckConstraintDefinition
		{
			get { return _checkConstraintDefinition; }
			set { _checkConstraintDefinition = value; }
		}

		/// <summary>
		/// Neither saved nor queried, so every new or loaded instance starts as true.
		/// </summary>
		[JsonIgnore, IgnoreDbField]
		public bool IsSelected
		{
			get { return _isSelected; }
			set { _isSelected = value; }
		}

		/// <summary>
		/// Doubles single quotes so the definition can sit inside a single-quoted SQL literal; a
		/// double quote stays as it is. The setter discards any value.
		/// </summary>
		[JsonIgnore, IgnoreDbField]
		public string CheckConstraintDefinitionScript
		{
			// Example: a definition of ([Code]<>'X') becomes ([Code]<>''X''). A null or empty
			// definition yields an empty string, never null.
			get
			{
				string checkConstraintDefinitionScript = null;

				if (!String.IsNullOrEmpty(this.CheckConstraintDefinition))
					checkConstraintDefinitionScript = this.CheckConstraintDefinition.Replace("'", "''");
				else
					checkConstraintDefinitionScript = "";

				return checkConstraintDefinitionScript;
			}
			set { }
		}


		#endregion

		#region Public Methods

		/// <summary>
		/// Runs once; IsDisposed is set last, so later calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if (!this.IsDisposed)
			{
				GC.ReRegisterForFinalize(_checkConstraintID);
				GC.ReRegisterForFinalize(_schemaID);
				if (_tableSchema != null)
					GC.ReRegisterForFinalize(_tableSchema);
				GC.ReRegisterForFinalize(_tableID);
				if (_tableName != null)
					GC.ReRegisterForFinalize(_tableName);
				if (_checkConstraintName != null)
					GC.ReRegisterForFinalize(_checkConstraintName);
				if (_selectScript != null)
					GC.ReRegisterForFinalize(_selectScript);
				if (_connectionString != null)
					GC.ReRegisterForFinalize(_connectionString);
				if (_checkConstraintDefinition != null)
					GC.ReRegisterForFinalize(_checkConstraintDefinition);
				GC.ReRegisterForFinalize(_isSelected);
				GC.ReRegisterForFinalize(this);
				this.IsDisposed = true;
			}
		}

		#region Static Methods

		/// <summary>
		/// The schema and table choose the file. A missing folder gives null, and a missing file
		/// gives an empty list.
		/// </summary>
		public static List<CopyCheckConstraints> Load(string DestinationPath, string TableSchema, string TableName)
		{
			List<CopyCheckConstraints> output = null;
			string filePath = null;

			try
			{
				if (String.IsNullOrEmpty(DestinationPath)) DestinationPath = Constants.TemporaryPath;

				if (System.IO.Directory.Exists(DestinationPath))
				{
					filePath = System.IO.Path.Combine(DestinationPath, String.Format(CopyCheckConstraints._defaultFileName, TableSchema, TableName));

					if (System.IO.File.Exists(filePath))
					{
						// filePath now holds the file text, not the path.
						filePath = System.IO.File.ReadAllText(filePath);
						output = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CopyCheckConstraints>>(filePath);
					}
					else
					{
						output = new List<CopyCheckConstraints>();
					}
				}
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (!String.IsNullOrEmpty(filePath))
					GC.ReRegisterForFinalize(filePath);
			}

			return output;
		}

		/// <summary>
		/// Creates the folder if needed and overwrites the file for that schema and table. The
		/// items' TableSchema and TableName are not written, so the file name is the only record of
		/// them.
		/// </summary>
		public static void Save(List<CopyCheckConstraints> List, string DestinationPath, string TableSchema, string TableName)
		{
			string filePath = null;

			try
			{
				if (String.IsNullOrEmpty(DestinationPath)) DestinationPath = Constants.TemporaryPath;

				if (!System.IO.Directory.Exists(DestinationPath))
				{
					System.IO.Directory.CreateDirectory(DestinationPath);
				}

				filePath = System.IO.Path.Combine(DestinationPath, String.Format(CopyCheckConstraints._defaultFileName, TableSchema, TableName));
				System.IO.File.WriteAllText(filePath, CopyCheckConstraints.ToJson(List));
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (!String.IsNullOrEmpty(filePath))
					GC.ReRegisterForFinalize(filePath);
			}
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// The select script is a format string taking schema as {0} and table as {1}, single
		/// quotes doubled.
		/// </summary>
		public List<CopyCheckConstraints> ToList(string TableSchema, string TableName)
		{
			List<CopyCheckConstraints> list = null;
			DbController dbConn = null;

			try
			{
				dbConn = new DbController(_connectionString);
				// Single quotes in the schema and table are doubled before formatting, so o'brien
				// becomes o''brien. A null name passes through as null, which String.Format writes
				// as an empty string. The controller is disposed in finally even when the query
				// throws.
				list = dbConn.ToList<CopyCheckConstraints>(String.Format(_selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''")));
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (dbConn != null) dbConn.Dispose();
			}

			return list;
		}

		/// <summary>
		/// Unlike Load and Save, there is no fallback to the temporary path. A null, empty or
		/// missing folder gives false, and any exception also gives false instead of propagating.
		/// </summary>
		internal static bool IsCopyFileExisting(string DestinationPath, string TableSchema, string TableName)
		{
			bool isExisting = false;
			string filePath = null;

			try
			{
				if (System.IO.Directory.Exists(DestinationPath))
				{
					filePath = System.IO.Path.Combine(DestinationPath, String.Format(CopyCheckConstraints._defaultFileName, TableSchema, TableName));

					isExisting = System.IO.File.Exists(filePath);
				}
			}
			catch (Exception)
			{
				isExisting = false;
			}
			finally
			{
				if (!String.IsNullOrEmpty(filePath))
					GC.ReRegisterForFinalize(filePath);
			}

			return isExisting;
		}

		/// <summary>
		/// A null list throws at ToArray before any JSON is built.
		/// </summary>
		private static string ToJson(List<CopyCheckConstraints> List)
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

		private static string ToJson(CopyCheckConstraints[] List)
		{
			string json = null;

			try
			{
				json = Newtonsoft.Json.JsonConvert.SerializeObject(List);
			}
			catch (Exception exc)
			{
				throw exc;
			}

			return json;
		}

		#endregion

		#endregion

	}
}
