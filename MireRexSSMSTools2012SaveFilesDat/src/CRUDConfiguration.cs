using Newtonsoft.Json;

namespace MireRex.SSMSTools2012.SaveFiles
{
    /// <summary>
    /// The names given to the generated CRUD objects, one per CRUD type, saved as
    /// CRUDConfiguration.json. Each name is a format text: {0} is the schema and {1} the table.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CRUDConfiguration
    {
        #region Private Variables

        private const string _defaultFileName = "CRUDConfiguration.json";
        private string _createName = "{1}_Create";
        private string _readName = "{1}_Read";
        private string _updateName = "{1}_Update";
        private string _deleteName = "{1}_Delete";

        #endregion

        #region Constructors

        /// <summary>
        /// Loads the saved names, because the program creates its instance without calling Load.
        /// </summary>
        public CRUDConfiguration()
        {
            this.Load();
        }

        #endregion

        #region Properties

        [JsonProperty("CreateName")]
        public string CreateName
        {
            get { return this._createName; }
            set { this._createName = value; }
        }

        [JsonProperty("ReadName")]
        public string ReadName
        {
            get { return this._readName; }
            set { this._readName = value; }
        }

        [JsonProperty("UpdateName")]
        public string UpdateName
        {
            get { return this._updateName; }
            set { this._updateName = value; }
        }

        [JsonProperty("DeleteName")]
        public string DeleteName
        {
            get { return this._deleteName; }
            set { this._deleteName = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the saved names; without a saved file the defaults stay.
        /// </summary>
        public void Load()
        {
            SettingsFile.Populate(CRUDConfiguration._defaultFileName, this);
        }

        public void Save()
        {
            SettingsFile.Write(CRUDConfiguration._defaultFileName, this);
        }

        #endregion
    }
}
