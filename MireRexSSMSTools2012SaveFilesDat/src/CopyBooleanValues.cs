/*
 * Keeps a list of boolean values addressed by position and stores it as CopyBooleanValues.json in
 * a folder, with Constants.TemporaryPath as the fallback. Add returns the position of a value and
 * Get reads it back. Load and Save move the object to and from the file.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Newtonsoft.Json;

#endregion

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
	[JsonObject("CopyBooleanValues")]
	public class CopyBooleanValues : IDisposable
	{
		#region Private Methods

		internal static readonly string _defaultFileName = "CopyBooleanValues.json";


		private bool _isDisposed = false;
		private List<bool> _values = null;

		#endregion

		#region Constructor

		public CopyBooleanValues()
		{
			this.Values = new List<bool>();
		}

		#endregion

		#region Public Properties

		#region Disposing

		[JsonIgnore]
		public bool IsDisposed
		{
			get { return _isDisposed; }
			private set { _isDisposed = value; }
		}

		#endregion

		[JsonProperty("v")]
		public List<bool> Values
		{
			get { return _values; }
			set { _values = value; }
		}

		#endregion

		#region Public Methods

		#region Values

		/// <summary>
		/// Returns the first matching position, so a list built only through Add holds at most two
		/// entries. Example: on an empty list Add(true) gives 0, Add(false) gives 1, and any later
		/// Add(true) gives 0 again.
		/// </summary>
		public int Add(bool Value)
		{
			int position = -1;

			try
			{
				position = _values.FindIndex(item => item.Equals(Value));
				if (position == -1)
				{
					_values.Add(Value);
					position = _values.Count - 1;
				}
			}
			catch (Exception exc)
			{
				throw exc;
			}

			return position;
		}

		/// <summary>
		/// Position must lie from 0 to Count - 1; otherwise the list indexer throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public bool Get(int Position)
		{
			bool value = false;

			try
			{
				value = _values[Position];
			}
			catch (Exception exc)
			{
				throw exc;
			}

			return value;
		}

		#endregion

		#region Disposon

		/// <summary>
		/// Once IsDisposed is set, repeated calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if (!IsDisposed)
			{
				if (_values != null)
				{
					GC.ReRegisterForFinalize(_values);
				}
				GC.ReRegisterForFinalize(this);
				IsDisposed = true;
			}
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// A null or empty folder falls back to the temporary path. A missing folder gives null,
		/// and a missing file gives a new empty object.
		/// </summary>
		public static CopyBooleanValues Load(string DestinationPath)
		{
			string filePath = null;
			CopyBooleanValues output = null;


			try
			{
				if (String.IsNullOrEmpty(DestinationPath)) DestinationPath = Constants.TemporaryPath;

				if (System.IO.Directory.Exists(DestinationPath))
				{
					filePath = System.IO.Path.Combine(DestinationPath, CopyBooleanValues._defaultFileName);

					if (System.IO.File.Exists(filePath))
					{
						output = Newtonsoft.Json.JsonConvert.DeserializeObject<CopyBooleanValues>(
							System.IO.File.ReadAllText(filePath));
					}
					else
					{
						output = new CopyBooleanValues();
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
		/// Creates the folder when needed and overwrites the file, writing Values under the key v.
		/// </summary>
		public void Save(string DestinationPath)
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
				System.IO.File.WriteAllText(filePath, this.ToJson());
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

		private string ToJson()
		{
			string json = null;

			try
			{
				json = Newtonsoft.Json.JsonConvert.SerializeObject(this);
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
