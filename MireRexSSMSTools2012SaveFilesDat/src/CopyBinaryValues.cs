/*
 * Keeps a list of byte arrays that other code refers to by position, and stores it as
 * CopyBinaryValues.json in a folder, falling back to Constants.TemporaryPath. Add returns the
 * position of a value and Get reads it back. Load and Save move the whole object to and from the
 * file.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using MireRex.SSMSTools2012.DataAccess;

#endregion

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
	[JsonObject("CopyBinaryValues")]
	public class CopyBinaryValues : IDisposable
	{
		#region Private Methods

		internal static readonly string _defaultFileName = "CopyBinaryValues.json";


		private bool _isDisposed = false;
		private List<byte[]> _values = null;

		#endregion

		#region Constructor

		/// <summary>
		/// Starts with an empty list, so Add and Get work before any Load.
		/// </summary>
		public CopyBinaryValues()
		{
			this.Values = new List<byte[]>();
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
		public List<byte[]> Values
		{
			get { return _values; }
			set { _values = value; }
		}

		#endregion

		#region Public Methods

		#region Values

		/// <summary>
		/// Equals on a byte array compares references, not contents, so two different arrays
		/// holding the same bytes get two positions, while passing the same array again returns its
		/// first position. Example: on an empty list Add(a) gives 0, Add(b) gives 1, and Add(a)
		/// again gives 0.
		/// </summary>
		public int Add(byte[] Value)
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
		public byte[] Get(int Position)
		{
			byte[] value = null;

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
		/// Returns null when the folder does not exist, and a new empty object when the file is
		/// missing.
		/// </summary>
		public static CopyBinaryValues Load(string DestinationPath)
		{
			string filePath = null;
			CopyBinaryValues output = null;


			try
			{
				if (String.IsNullOrEmpty(DestinationPath)) DestinationPath = Constants.TemporaryPath;

				if (System.IO.Directory.Exists(DestinationPath))
				{
					filePath = System.IO.Path.Combine(DestinationPath, CopyBinaryValues._defaultFileName);

					if (System.IO.File.Exists(filePath))
					{
						output = Newtonsoft.Json.JsonConvert.DeserializeObject<CopyBinaryValues>(
								System.IO.File.ReadAllText(filePath));
					}
					else
					{
						output = new CopyBinaryValues();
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
		/// Creates the folder when needed and overwrites the file with the object's JSON, where
		/// Values sits under the key v.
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
