/*
 * Holds the description of one trigger on a table: the table schema and name, the trigger name and
 * type, status flags, the events it fires on, and its create and modify dates. Every value, flags
 * and dates included, is a string with no checks, so nothing here parses or compares dates. All
 * values start as null.
 */
namespace MireRex.SSMSTools2012.UI.TableInformationModel
{
    class TITriggers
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

        private string _TriggerName = null;
        public string TriggerName
        {
            get { return _TriggerName; }
            set { _TriggerName = value; }
        }

        private string _TriggerType = null;
        public string TriggerType
        {
            get { return _TriggerType; }
            set { _TriggerType = value; }
        }

        /// <summary>
        /// Enabled, IsNotForReplication and IsInteadOf are text, not booleans, so callers must
        /// compare their string contents.
        /// </summary>
        private string _Enabled = null;
        public string Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }

        private string _IsNotForReplication = null;
        public string IsNotForReplication
        {
            get { return _IsNotForReplication; }
            set { _IsNotForReplication = value; }
        }

        private string _IsInteadOf = null;
        public string IsInteadOf
        {
            get { return _IsInteadOf; }
            set { _IsInteadOf = value; }
        }

        /// <summary>
        /// TriggerEvents holds all the events in one string rather than a list, so any splitting is
        /// left to callers.
        /// </summary>
        private string _TriggerEvents = null;
        public string TriggerEvents
        {
            get { return _TriggerEvents; }
            set { _TriggerEvents = value; }
        }

        private string _TriggerCreateDate = null;
        public string TriggerCreateDate
        {
            get { return _TriggerCreateDate; }
            set { _TriggerCreateDate = value; }
        }

        private string _TriggerModifyDate = null;
        public string TriggerModifyDate
        {
            get { return _TriggerModifyDate; }
            set { _TriggerModifyDate = value; }
        }

    }
}
