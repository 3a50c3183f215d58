/*
 * Holds one database schema row and builds a script that creates the schema only when sys.schemas
 * lacks it. Rows come from a database query through DbController, or from a JSON list kept in
 * Schema.json. The static constructor collects DbField attributes into the shared SELECT_FIELDS
 * list. ToList needs an instance from the two-argument constructor. Load and Save default to
 * Constants.AppDataPath when no folder is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


using MireRex.SSMSTools2012.DataAccess;
using Newtonsoft.Json;

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
	/// <summary>
	/// The short JsonProperty names are the keys in Schema.json, so changing one stops older files
	/// from filling that property.
	/// </summary>
	[JsonObject("Schema")]  
	public class Schema : IDisposable, IDbDefault
	{
		public static List<DbFieldAttribute> SELECT_FIELDS = null;
		private const string _defaultFileName = "Schema.json";

		private bool _isDisposed = false;
		private long _schemaID = 0;
		private string _schemaName = null;
		private string _schemaOwner = null;
		private bool _isMicrosoftSchema = false;
		private string _selectScript = null;
		private string _connectionString = null;

		public Schema()
		{ }

		public Schema(string ConnectionString, string SelectScript)
		{
			_connectionString = ConnectionString;
			_selectScript = SelectScript;
		}

		/// <summary>
		/// Pairs each DbField attribute found on a public property with that property's name; only
		/// attributes of exactly DbFieldAttribute type are collected.
		/// </summary>
		static Schema()
		{
			List<System.Reflection.PropertyInfo> props = null;
			try
			{
				if (SELECT_FIELDS == null)
				{
					SELECT_FIELDS = new List<DbFieldAttribute>();
				}

				props = new List<System.Reflection.PropertyInfo>();
				props.AddRange(typeof(Schema).GetProperties());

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
									if (customAttribute.GetType() == typeof(DbFieldAttribute))
									{
										SELECT_FIELDS.Add((DbFieldAttribute)customAttribute);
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

		[JsonProperty("si")]
		[DbField("SCHEMA_ID", DataType = System.Data.SqlDbType.Int, IsNullable = false)]
		public long SchemaID
		{
			get { return _schemaID; }
			set { _schemaID = value; } 
		}

		[JsonProperty("sn")]
		[DbField("SCHEMA_NAME", DataType = System.Data.SqlDbType.NVarChar, IsNullable = true, DefaultValue="")]
		public string SchemaName
		{
			get { return _schemaName; }
			set { _schemaName = value; } 
		}

		[JsonProperty("so")]
		[DbField("SCHEMA_OWNER", DataType = System.Data.SqlDbType.NVarChar, IsNullable = true, DefaultValue="")]
		public string SchemaOwner
		{
			get { return _schemaOwner; }
			set { _schemaOwner = value; } 
		}

		[JsonProperty("ims")]
		[DbField("IS_MICROSOFT_SCHEMA", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue=false)]
		public bool IsMicrosoftSchema
		{
			get { return _isMicrosoftSchema; }
			set { _isMicrosoftSchema = value; } 
		}

		[JsonIgnore]
		[IgnoreDbField]
		public string CreateScript
		{
			get 
			{ 
				return String.Format("DECLARE @schemaName AS VARCHAR(128);\r\n\r\nSET @schemaName = '{0}'\r\n\r\nIF((SELECT COUNT(*) FROM sys.schemas [S] WHERE [S].name = @schemaName) = 0)\r\n\tBEGIN\r\n\t\tEXEC('CREATE SCHEMA [{1}];');\r\n\tEND", EscapeLiteral(SchemaName), EscapeLiteral(EscapeIdentifier(SchemaName))); 
			}
			set {}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Runs its body once; setting IsDisposed at the end turns any later call into a no-op.
		/// </summary>
		public void Dispose()
		{
			if (!IsDisposed)
			{
				System.GC.ReRegisterForFinalize(_schemaID);

				if (_schemaName != null)
				{
					System.GC.ReRegisterForFinalize(_schemaName);
				}

				if (_schemaOwner != null)
				{
					System.GC.ReRegisterForFinalize(_schemaOwner);
				}

				System.GC.ReRegisterForFinalize(_isMicrosoftSchema);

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
		/// Uses Constants.AppDataPath when the path is null or empty. It returns null when that
		/// folder is missing and an empty list when only Schema.json is missing. Otherwise the file
		/// contents are deserialized into the list.
		/// </summary>
		public static List<Schema> Load(string DestinationPath)
		{
			List<Schema> result = null;
			String jsonString = null;

			try
			{
				if (String.IsNullOrEmpty(DestinationPath))
				{
					DestinationPath = Constants.AppDataPath;
				}

				if (System.IO.Directory.Exists(DestinationPath))
				{
					jsonString = Path.Combine(DestinationPath, _defaultFileName);

					if (System.IO.File.Exists(jsonString))
					{
						// The same variable is reused: it held the file path and now holds the
						// JSON text.
						jsonString = System.IO.File.ReadAllText(jsonString);
						result = JsonConvert.DeserializeObject<List<Schema>>(jsonString);
					}
					else
					{
						result = new List<Schema>();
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
		/// Creates the folder if needed and replaces Schema.json with the full list as a JSON
		/// array.
		/// </summary>
		public static void Save(List<Schema> List, string DestinationPath)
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
		/// Needs the connection string and select script from the two-argument constructor. The
		/// DbController is disposed in finally even when the query throws.
		/// </summary>
		public List<Schema> ToList()
		{
			List<Schema> result = null;
			DbController dbController = null;

			try
			{
				dbController = new DbController(_connectionString);
				result = dbController.ToList<Schema>(_selectScript);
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
		/// Doubles single quotes for a T-SQL string literal; null stays null.
		/// </summary>
		private static string EscapeLiteral(string Value)
		{
			return Value == null ? null : Value.Replace("'", "''");
		}

		/// <summary>
		/// Doubles closing brackets for a bracketed T-SQL identifier; null stays null.
		/// </summary>
		private static string EscapeIdentifier(string Value)
		{
			return Value == null ? null : Value.Replace("]", "]]");
		}

		private static String ToJson(List<Schema> List)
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

		private static String ToJson(Schema[] List)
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
