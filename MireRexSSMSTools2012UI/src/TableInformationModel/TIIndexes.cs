/*
 * Holds one index of a table: the table's schema and name, the index name and type text, and a
 * fragmentation percentage. The strings start as null and the percentage starts at 0.
 */
namespace MireRex.SSMSTools2012.UI.TableInformationModel
{
    class TIIndexes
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

        private string _IndexType = null;
        public string IndexType
        {
            get { return _IndexType; }
            set { _IndexType = value; }
        }

        /// <summary>
        /// Stored as a decimal with no range check, so any value, including negatives or values
        /// over 100, is kept as given.
        /// </summary>
        private decimal _FragmentationPercent = 0;
        public decimal FragmentationPercent
        {
            get { return _FragmentationPercent; }
            set { _FragmentationPercent = value; }
        }
    }
}
