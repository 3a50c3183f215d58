/*
 * Represents one database schema row and builds T-SQL that creates the schema when it is missing.
 * A row is read from a database through a stored select script or reloaded from Schema.json. The
 * static constructor gathers DbFieldAttribute mappings into the shared SELECT_FIELDS list used by
 * the data-access layer. ToList relies on the two-argument constructor, and Load and Save
 * round-trip lists through Json.NET with short property names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;

using Newtonsoft.Json;

using MireRex.SSMSTools2016.DataAccess;

namespace MireRex.SSMSTools2016.SaveFiles.Data {
	[JsonObject("Schema")]
	public class Schema : IDbDefault, IDisposable {
		#region Class Constants
		
		//DATAACCESS
		public static List<DbFieldAttribute> SELECT_FIELDS = null;

		//SAVEFILES
		private const string _defaultFileName = "Schema.json";
		#endregion

		#region Class Constructors
		/// <summary>
		/// Runs once before first use and stores each public property's DbFieldAttribute, with the
		/// property name written onto it, in the list shared by all Schema instances. Only exact
		/// DbFieldAttribute types are collected.
		/// </summary>
		static Schema() {
			List<PropertyInfo> _property_list = null;
			try {
				//DATAACCESS
				if(SELECT_FIELDS == null) {
					SELECT_FIELDS = new List<DbFieldAttribute>();
				}

				_property_list = new List<PropertyInfo>();
				_property_list.AddRange(typeof(Schema).GetProperties());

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
		private long _schemaID = 0;
		private string _schemaName = null;
		private string _schemaOwner = null;
		private bool _isMicrosoftSchema = false;

		private string _selectScript = null;
		private string _connectionString = null;
		#endregion

		#region Class Constructors
		public Schema() {
		}

		public Schema(string ConnectionString, string SelectScript) {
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

		[JsonIgnore]
		[IgnoreDbField]
		//DATAACCESS
		List<DbFieldAttribute> IDbDefault.SelectFields { get { return SELECT_FIELDS; } set { SELECT_FIELDS = value; } }

		//SCHEMA
		[JsonProperty("si")]
		[DbFieldAttribute("SCHEMA_ID", DataType = SqlDbType.Int, IsNullable = false)]
		public long SchemaID { get { return this._schemaID; } set { this._schemaID = value; } }

		/// <summary>
		/// Name and owner map as nullable columns with an empty string as their default value.
		/// </summary>
		[JsonProperty("sn")]
		[DbFieldAttribute("SCHEMA_NAME", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
		public string SchemaName { get { return this._schemaName; } set { this._schemaName = value; } }

		[JsonProperty("so")]
		[DbFieldAttribute("SCHEMA_OWNER", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
		public string SchemaOwner { get { return this._schemaOwner; } set { this._schemaOwner = value; } }

		[JsonProperty("ims")]
		[DbFieldAttribute("IS_MICROSOFT_SCHEMA", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
		public bool IsMicrosoftSchema { get { return this._isMicrosoftSchema; } set { this._isMicrosoftSchema = value; } }
		#endregion

		#region Class Custom Attributes
		[JsonIgnore]
		[IgnoreDbField]
		public string CreateScript {
			get {
				string _literal_name = this.SchemaName == null ? null : this.SchemaName.Replace("'", "''");
				string _exec_name = this.SchemaName == null ? null : this.SchemaName.Replace("]", "]]").Replace("'", "''");

				return string.Format("DECLARE @schemaName AS VARCHAR(128);\r\n\r\nSET @schemaName = '{0}'\r\n\r\nIF((SELECT COUNT(*) FROM sys.schemas [S] WHERE [S].name = @schemaName) = 0)\r\n\tBEGIN\r\n\t\tEXEC('CREATE SCHEMA [{1}];');\r\n\tEND"
				, _literal_name, _exec_name);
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
				GC.ReRegisterForFinalize(this.SchemaID);

				if(this.SchemaName != null)
					GC.ReRegisterForFinalize(this.SchemaName);

				if(this.SchemaOwner != null)
					GC.ReRegisterForFinalize(this.SchemaOwner);

				GC.ReRegisterForFinalize(this.IsMicrosoftSchema);

				if(this._selectScript != null)
					GC.ReRegisterForFinalize(this._selectScript);

				if(this._connectionString != null)
					GC.ReRegisterForFinalize(this._connectionString);

				GC.ReRegisterForFinalize(this);

				this.IsDisposed = true;
			}
		}

		/// <summary>
		/// Falls back to Constants.AppDataPath when no path is given. Returns null when the
		/// directory is missing and an empty list when Schema.json is missing; the variable holding
		/// the path is reused for the file contents.
		/// </summary>
		public static List<Schema> Load(string DestinationPath) {
			List<Schema> _list = null;
			string _file_name = null;

			try {
				if(string.IsNullOrEmpty(DestinationPath)) {
					DestinationPath = Constants.AppDataPath;
				}

				if(Directory.Exists(DestinationPath)) {
					_file_name = Path.Combine(DestinationPath, _defaultFileName);

					if(File.Exists(_file_name)) {
						_file_name = File.ReadAllText(_file_name);
						_list = JsonConvert.DeserializeObject<List<Schema>>(_file_name);
					} else {
						_list = new List<Schema>();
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
		/// Creates the directory if needed and overwrites Schema.json; a null list fails at ToArray
		/// inside ToJson.
		/// </summary>
		public static void Save(List<Schema> List, string DestinationPath) {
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
		/// Runs the stored select script through a DbController built from the stored connection
		/// string and disposes the controller in finally, even when the query throws.
		/// </summary>
		public List<Schema> ToList()
		{
			List<Schema> _list = null;
			DbController _data_controler = null;

			try {
				_data_controler = new DbController(this._connectionString);
				_list = _data_controler.ToList<Schema>(this._selectScript);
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
		/// Serializes the list as a JSON array, which is the form Load deserializes back into a
		/// list.
		/// </summary>
		private static string ToJson(List<Schema> List) {
			string _json = null;

			try {
				_json = ToJson(List.ToArray());
			} catch (Exception ex) {
				throw ex;
			}

			return _json;
		}

		private static string ToJson(Schema[] List) {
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
