using Newtonsoft.Json;

namespace MireRex.SSMSTools2012.SaveFiles
{
    /// <summary>
    /// The header that the program inserts at the caret, saved as DefaultHeader.json.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class DefaultHeader
    {
        #region Private Variables

        private const string _defaultFileName = "DefaultHeader.json";
        private string _headerRegionName = "Header";
        private string _headerText = "/*\r\n    Author:\r\n    Created:\r\n    Description:\r\n*/";

        #endregion

        #region Properties

        [JsonProperty("HeaderRegionName")]
        public string HeaderRegionName
        {
            get { return this._headerRegionName; }
            set { this._headerRegionName = value; }
        }

        /// <summary>
        /// The comment of the header, starting with "/*" and ending with "*/".
        /// </summary>
        [JsonProperty("HeaderText")]
        public string HeaderText
        {
            get { return this._headerText; }
            set { this._headerText = value; }
        }

        /// <summary>
        /// The header text inside a "/*region name*/ ... /*endregion*/" block, the form that the
        /// region folding recognises.
        /// </summary>
        public string CompleteHeader
        {
            get { return "/*region " + this._headerRegionName + "*/\r\n" + this._headerText + "\r\n/*endregion*/\r\n"; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the saved header; without a saved file the defaults stay.
        /// </summary>
        public void Load()
        {
            SettingsFile.Populate(DefaultHeader._defaultFileName, this);
        }

        public void Save()
        {
            SettingsFile.Write(DefaultHeader._defaultFileName, this);
        }

        #endregion
    }
}
