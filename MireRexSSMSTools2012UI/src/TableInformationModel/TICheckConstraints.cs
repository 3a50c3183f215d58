/*
 * Holds one check constraint as plain settable properties: its schema and name, the schema and
 * name of the table it belongs to, and its check clause text. Every value is a string that starts
 * as null, and no property checks or converts what is stored.
 */
namespace MireRex.SSMSTools2012.UI.TableInformationModel
{
    class TICheckConstraints
    {
        private string _CheckConstraintSchema = null;
        public string CheckConstraintSchema
        {
            get { return _CheckConstraintSchema; }
            set { _CheckConstraintSchema = value; }
        }

        private string _CheckConstraintName = null;
        public string CheckConstraintName
        {
            get { return _CheckConstraintName; }
            set { _CheckConstraintName = value; }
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

        private string _CheckClause = null;
        public string CheckClause
        {
            get { return _CheckClause; }
            set { _CheckClause = value; }
        }
    }
}
