using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
    /// <summary>
    /// The copied rows of one table, saved as one JSON file per table. Each row holds, per column,
    /// its ordinal position, its copy type and the position of its value in the value store of that
    /// type ('b' boolean, 'n' numeric, 'd' date and time, 's' string, anything else binary); a NULL
    /// has position -1. The five value stores are shared by every table.
    /// </summary>
    [JsonObject("CopyTableValues")]
    public class CopyTableValues : IDisposable
    {
        #region Constructors
        private const string _defaultFileName = "{0}.{1}.Values.json";
        public CopyTableValues()
        {
            this.Lines = new List<List<CopyTableValue>>();
        }
        /// <summary>
        /// The stores given here receive the values of SetValue and serve GetValue.
        /// </summary>
        public CopyTableValues(string TableSchema, string TableName, ref CopyBinaryValues BinaryValues, ref CopyBooleanValues BooleanValues, ref CopyDateTimeValues DateTimeValues, ref CopyNumericValues NumericValues, ref CopyStringValues StringValues)
            : this()
        {
            this._tableSchema = TableSchema;
            this._tableName = TableName;
            CopyTableValues.SetValueListReferences(ref BinaryValues, ref BooleanValues, ref DateTimeValues, ref NumericValues, ref StringValues);
        }
        #endregion
        #region Members
        private static CopyBinaryValues _binaryValues = null;
        private static CopyBooleanValues _booleanValues = null;
        private static CopyDateTimeValues _dateTimeValues = null;
        private static CopyNumericValues _numericValues = null;
        private static CopyStringValues _stringValues = null;
        private bool _isDisposed = false;
        private string _tableSchema = null;
        private string _tableName = null;
        #endregion
        #region Properties
        [JsonIgnore]
        public bool IsDisposed
        {
            get { return this._isDisposed; }
            private set { this._isDisposed = value; }
        }
        [JsonProperty("l")]
        public List<List<CopyTableValue>> Lines { get; set; }
        #endregion
        #region Methods
        /// <summary>
        /// Sets the value stores that SetValue and GetValue use, for every table.
        /// </summary>
        public static void SetValueListReferences(ref CopyBinaryValues BinaryValues, ref CopyBooleanValues BooleanValues, ref CopyDateTimeValues DateTimeValues, ref CopyNumericValues NumericValues, ref CopyStringValues StringValues)
        {
            _binaryValues = BinaryValues;
            _booleanValues = BooleanValues;
            _dateTimeValues = DateTimeValues;
            _numericValues = NumericValues;
            _stringValues = StringValues;
        }
        /// <summary>
        /// Opens a new row; SetValue fills the last one.
        /// </summary>
        public void AddNewRow()
        {
            this.Lines.Add(new List<CopyTableValue>());
        }
        /// <summary>
        /// Stores the value of one column of the last row in the value store of its copy type.
        /// </summary>
        public void SetValue(long OrdinalPosition, char CopyDataType, object Value)
        {
            int _position = -1;

            if (Value != null && Value != DBNull.Value)
            {
                switch (CopyDataType)
                {
                    case 'b':
                        _position = _booleanValues.Add(Convert.ToBoolean(Value));
                        break;
                    case 'n':
                        // FLOAT and REAL keep every digit of the double's round-trip text.
                        _position = _numericValues.Add(Value is double || Value is float
                            ? decimal.Parse(Convert.ToDouble(Value).ToString("R", CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture)
                            : Convert.ToDecimal(Value));
                        break;
                    case 'd':
                        _position = _dateTimeValues.Add(Convert.ToDateTime(Value));
                        break;
                    case 's':
                        _position = _stringValues.Add(Convert.ToString(Value));
                        break;
                    default:
                        _position = _binaryValues.Add((byte[])Value);
                        break;
                }
            }

            this.Lines[this.Lines.Count - 1].Add(new CopyTableValue() { OrdinalPosition = OrdinalPosition, CopyDataType = CopyDataType, Position = _position });
        }
        /// <summary>
        /// Returns { value or DBNull.Value, copy type } of a column of a row; a column the row does
        /// not hold gives { DBNull.Value, 'y' }.
        /// </summary>
        public object[] GetValue(int Line, long OrdinalPosition)
        {
            object _value = DBNull.Value;
            CopyTableValue _item = this.Lines[Line].Find(item => item.OrdinalPosition == OrdinalPosition);

            if (_item == null)
            {
                return new object[] { DBNull.Value, 'y' };
            }

            if (_item.Position != -1)
            {
                switch (_item.CopyDataType)
                {
                    case 'b':
                        _value = _booleanValues.Get(_item.Position);
                        break;
                    case 'n':
                        _value = _numericValues.Get(_item.Position);
                        break;
                    case 'd':
                        _value = _dateTimeValues.Get(_item.Position);
                        break;
                    case 's':
                        _value = _stringValues.Get(_item.Position);
                        break;
                    default:
                        _value = _binaryValues.Get(_item.Position);
                        break;
                }
            }

            return new object[] { _value, _item.CopyDataType };
        }
        public void Dispose()
        {
            this.IsDisposed = true;
        }

        /// <summary>
        /// Returns null when the folder does not exist and an empty instance when the file does not
        /// exist.
        /// </summary>
        public static CopyTableValues Load(string DestinationPath, string TableSchema, string TableName)
        {
            string _fileName = null;
            CopyTableValues _result = null;

            if (String.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }
            if (Directory.Exists(DestinationPath))
            {
                _fileName = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));
                _result = File.Exists(_fileName) ? JsonConvert.DeserializeObject<CopyTableValues>(File.ReadAllText(_fileName)) : new CopyTableValues();
            }

            return _result;
        }

        /// <summary>
        /// Creates the folder if needed and overwrites the table's file. The value stores are saved
        /// by their owner.
        /// </summary>
        public void Save(string DestinationPath)
        {
            if (String.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }
            if (!(Directory.Exists(DestinationPath)))
            {
                Directory.CreateDirectory(DestinationPath);
            }

            File.WriteAllText(Path.Combine(DestinationPath, String.Format(_defaultFileName, this._tableSchema, this._tableName)), JsonConvert.SerializeObject(this));
        }
        #endregion
    }

    /// <summary>
    /// One column of a copied row.
    /// </summary>
    public class CopyTableValue
    {
        [JsonProperty("o")]
        public long OrdinalPosition { get; set; }
        [JsonProperty("t")]
        public char CopyDataType { get; set; }
        [JsonProperty("i")]
        public int Position { get; set; }
    }
}
