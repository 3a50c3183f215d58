/*
 * Maps assembly rows (ID, name and binary content) between a database query, memory and a JSON
 * file. The static constructor gathers the DbField attributes of the public properties into the
 * shared SELECT_FIELDS list, which IDbDefault hands to the data layer. ToList runs the select
 * script through DbController to build a list. The static Save and Load write that list to
 * CopyAssemblies.json in a chosen folder and read it back, using Constants.TemporaryPath when no
 * folder is given.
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
	[JsonObject("CopyAssemblies")]
	public class CopyAssemblies : IDisposable, IDbDefault
	{
		#region Private Properties

		/// <summary>
		/// Runs once for the type before its first use. Only attributes whose type is exactly
		/// DbFieldAttribute are kept, so subclasses are skipped. Each kept attribute is tagged with
		/// the name of the property that carries it.
		/// </summary>
		static CopyAssemblies()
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
				propertyList.AddRange(typeof(CopyAssemblies).GetProperties());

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

		private const string _defaultFileName = "CopyAssemblies.json";

		private bool _isDisposed = false;

		private long _assemblyID = -1;
		private string _assemblyName = null;
		private byte[] _binaryContent = null;

		#endregion

		public CopyAssemblies() { }

		/// <summary>
		/// Only ToList needs both values; the parameterless constructor leaves them null and is the
		/// one JSON deserialization uses.
		/// </summary>
		public CopyAssemblies(string ConnectionString, string SelectScript)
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
			get { return CopyAssemblies.SELECT_FIELDS; }
			set { CopyAssemblies.SELECT_FIELDS = value; }
		}

		public static List<DbFieldAttribute> SELECT_FIELDS;

		/// <summary>
		/// The JSON keys are short codes, and Json.NET writes the byte array as a base64 string.
		/// </summary>
		[JsonProperty("aid"), DbField("ASSEMBLY_ID", DataType = System.Data.SqlDbType.Int, IsNullable = false)]
		public long AssemblyID
		{
			get { return _assemblyID; }
			set { _assemblyID = value; }
		}

		[JsonProperty("an"), DbField("ASSEMBLY_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
		public string AssemblyName
		{
			get { return _assemblyName; }
			set { _assemblyName = value; }
		}

		[JsonProperty("bc"), DbField("BINARY_CONTENT", DataType = System.Data.SqlDbType.VarBinary, IsNullable = false)]
		public byte[] BinaryContent
		{
			get { return _binaryContent; }
			set { _binaryContent = value; }
		}


		#endregion

		#region Public Methods

		/// <summary>
		/// IsDisposed is set last, so a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (!IsDisposed)
			{
				GC.ReRegisterForFinalize(_assemblyID);
				if (_assemblyName != null)
					GC.ReRegisterForFinalize(_assemblyName);
				if (_binaryContent != null)
					GC.ReRegisterForFinalize(_binaryContent);
				GC.ReRegisterForFinalize(this);
				IsDisposed = true;
			}
		}

		#region Static Methods

		/// <summary>
		/// A null or empty folder falls back to Constants.TemporaryPath. A missing folder gives
		/// null, while a missing file gives an empty list.
		/// </summary>
		public static List<CopyAssemblies> Load(string DestinationPath)
		{
			List<CopyAssemblies> output = null;
			string filePath = null;

			try
			{
				if (String.IsNullOrEmpty(DestinationPath)) DestinationPath = Constants.TemporaryPath;

				if (System.IO.Directory.Exists(DestinationPath))
				{
					filePath = System.IO.Path.Combine(DestinationPath, _defaultFileName);

					if (System.IO.File.Exists(filePath))
					{
						// filePath is reused to hold the file text, which the next line parses as
						// a JSON array.
						filePath = System.IO.File.ReadAllText(filePath);
						output = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CopyAssemblies>>(filePath);
					}
					else
					{
						output = new List<CopyAssemblies>();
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
		/// Creates the folder when it is missing and overwrites any existing CopyAssemblies.json
		/// with the list as a JSON array.
		/// </summary>
		public static void Save(List<CopyAssemblies> List, string DestinationPath)
		{
			string filePath = null;

			try
			{
				if (String.IsNullOrEmpty(DestinationPath)) DestinationPath = Constants.TemporaryPath;

				if (!System.IO.Directory.Exists(DestinationPath))
				{
					System.IO.Directory.CreateDirectory(DestinationPath);
				}

				filePath = System.IO.Path.Combine(DestinationPath, _defaultFileName);
				System.IO.File.WriteAllText(filePath, ToJson(List));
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
		/// Opens a DbController on the stored connection string and runs the stored select script
		/// through it. The controller is disposed in finally, whether or not the query throws.
		/// </summary>
		public List<CopyAssemblies> ToList()
		{
			List<CopyAssemblies> list = null;
			DbController dbConn = null;

			try
			{
				dbConn = new DbController(_connectionString);
				list = dbConn.ToList<CopyAssemblies>(_selectScript);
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
		/// A null list throws at ToArray before anything is serialized.
		/// </summary>
		private static string ToJson(List<CopyAssemblies> List)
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

		private static string ToJson(CopyAssemblies[] List)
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
