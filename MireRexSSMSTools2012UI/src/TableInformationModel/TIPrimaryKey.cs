/*
 * Holds one column of a table's primary key, together with the key's schema and name and the
 * table's schema and name. A key over several columns therefore takes one instance per column. The
 * properties are plain fields with no validation; the strings start as null and OrdinalPosition
 * starts at 0.
 */
namespace MireRex.SSMSTools2012.UI.TableInformationModel
{
    class TIPrimaryKey
    {
        private string _PimaryKeySchema = null;
        public string PimaryKeySchema
        {
            get { return _PimaryKeySchema; }
            set { _PimaryKeySchema = value; }
        }

        private string _PimaryKeyName = null;
        public string PimaryKeyName
        {
            get { return _PimaryKeyName; }
            set { _PimaryKeyName = value; }
        }

        private string _TableSchema = null;
        public string TableSchema
        {
            get { return _TableSchema; }
            set { _TableSchema = value; }
        }

        private string _TableName = null;
        public string TableName
        {
            get { return _TableName; }
            set { _TableName = value; }
        }

        private string _ColumnName = null;
        public string ColumnName
        {
            get { return _ColumnName; }
            set { _ColumnName = value; }
        }

        private int _OrdinalPosition = 0;
        public int OrdinalPosition
        {
            get { return _OrdinalPosition; }
            set { _OrdinalPosition = value; }
        }
    }
}
