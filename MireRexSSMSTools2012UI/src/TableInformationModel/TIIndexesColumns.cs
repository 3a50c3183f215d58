/*
 * Holds one column's membership in one index, identified by table schema, table name and index
 * name. An index over several columns therefore takes one instance per column. Whether the column
 * is included, and its sort order, are kept as unchecked strings.
 */
namespace MireRex.SSMSTools2012.UI.TableInformationModel
{
    class TIIndexesColumns
    {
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

        private string _IndexName = null;
        public string IndexName
        {
            get { return _IndexName; }
            set { _IndexName = value; }
        }

        private string _ColumnName = null;
        public string ColumnName
        {
            get { return _ColumnName; }
            set { _ColumnName = value; }
        }

        private string _IncludedColumn = null;
        public string IncludedColumn
        {
            get { return _IncludedColumn; }
            set { _IncludedColumn = value; }
        }

        private string _ColumnOrder = null;
        public string ColumnOrder
        {
            get { return _ColumnOrder; }
            set { _ColumnOrder = value; }
        }

        /// <summary>
        /// OrdinalPosition is a plain int that starts at 0. Nothing here keeps positions unique or
        /// contiguous across instances of the same index.
        /// </summary>
        private int _OrdinalPosition = 0;
        public int OrdinalPosition
        {
            get { return _OrdinalPosition; }
            set { _OrdinalPosition = value; }
        }
    }
}
