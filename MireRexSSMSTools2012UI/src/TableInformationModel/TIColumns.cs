/*
 * Holds the description of one table column as settable properties with no checks. The nullable,
 * identity and computed flags are kept as strings rather than booleans, so callers compare text.
 * The default value is also kept as text, and all strings start as null.
 */
namespace MireRex.SSMSTools2012.UI.TableInformationModel
{
    class TIColumns
    {
        private string _ColumnName = null;
        public string ColumnName
        {
            get { return _ColumnName; }
            set { _ColumnName = value; }
        }

        private string _DataType = null;
        public string DataType
        {
            get { return _DataType; }
            set { _DataType = value; }
        }

        private string _IsNullable = null;
        public string IsNullable
        {
            get { return _IsNullable; }
            set { _IsNullable = value; }
        }

        private string _IsIdentity = null;
        public string IsIdentity
        {
            get { return _IsIdentity; }
            set { _IsIdentity = value; }
        }

        private string _IsComputed = null;
        public string IsComputed
        {
            get { return _IsComputed; }
            set { _IsComputed = value; }
        }

        private string _DefaultValue = null;
        public string DefaultValue
        {
            get { return _DefaultValue; }
            set { _DefaultValue = value; }
        }

        /// <summary>
        /// OrdinalPosition starts at 0 until it is set, so a value of 0 may simply mean it was
        /// never assigned.
        /// </summary>
        private int _OrdinalPosition = 0;
        public int OrdinalPosition
        {
            get { return _OrdinalPosition; }
            set { _OrdinalPosition = value; }
        }
    }
}
