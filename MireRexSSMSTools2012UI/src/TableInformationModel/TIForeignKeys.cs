/*
 * Holds one foreign key column pairing: the key's schema and name, the owning table and column,
 * the referenced key, table and column, and the match option with the update and delete rule text.
 * Each instance carries a single column and a single referenced column. A key over several columns
 * therefore needs several instances, which OrdinalPosition can put in order. Every property is a
 * plain field with no checks, and the strings start as null.
 */
namespace MireRex.SSMSTools2012.UI.TableInformationModel
{
    class TIForeignKeys
    {
        private string _ForeignKeySchema = null;
        public string ForeignKeySchema
        {
            get { return _ForeignKeySchema; }
            set { _ForeignKeySchema = value; }
        }

        private string _ForeignKeyName = null;
        public string ForeignKeyName
        {
            get { return _ForeignKeyName; }
            set { _ForeignKeyName = value; }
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

        private string _ReferentiedKeySchema = null;
        public string ReferentiedKeySchema
        {
            get { return _ReferentiedKeySchema; }
            set { _ReferentiedKeySchema = value; }
        }

        private string _ReferentiedKeyName = null;
        public string ReferentiedKeyName
        {
            get { return _ReferentiedKeyName; }
            set { _ReferentiedKeyName = value; }
        }

        private string _ReferentiedTableSchema = null;
        public string ReferentiedTableSchema
        {
            get { return _ReferentiedTableSchema; }
            set { _ReferentiedTableSchema = value; }
        }

        private string _ReferentiedTableName = null;
        public string ReferentiedTableName
        {
            get { return _ReferentiedTableName; }
            set { _ReferentiedTableName = value; }
        }

        private string _ReferentiedColumnName = null;
        public string ReferentiedColumnName
        {
            get { return _ReferentiedColumnName; }
            set { _ReferentiedColumnName = value; }
        }

        /// <summary>
        /// The match option and the two rules are kept as raw strings. Nothing here maps them to
        /// enums or validates them.
        /// </summary>
        private string _MatchOption = null;
        public string MatchOption
        {
            get { return _MatchOption; }
            set { _MatchOption = value;}
        }

        private string _UpdateRule = null;
        public string UpdateRule
        {
            get { return _UpdateRule; }
            set { _UpdateRule = value; }
        }

        private string _DeleteRule = null;
        public string DeleteRule
        {
            get { return _DeleteRule; }
            set { _DeleteRule = value; }
        }

        /// <summary>
        /// OrdinalPosition defaults to 0, so by position alone an instance that was never set looks
        /// the same as one set to 0.
        /// </summary>
        private int _OrdinalPosition = 0;
        public int OrdinalPosition
        {
            get { return _OrdinalPosition; }
            set { _OrdinalPosition = value; }
        }
    }
}
