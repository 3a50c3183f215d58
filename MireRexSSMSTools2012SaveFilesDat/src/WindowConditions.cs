using System.Collections.Generic;
using Newtonsoft.Json;

namespace MireRex.SSMSTools2012.SaveFiles
{
    /// <summary>
    /// The tab-colour rules, saved as WindowConditions.json.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WindowConditions
    {
        #region Private Variables

        private const string _defaultFileName = "WindowConditions.json";
        private List<WindowCondition> _conditions = new List<WindowCondition>();

        #endregion

        #region Properties

        [JsonProperty("Conditions")]
        public List<WindowCondition> Conditions
        {
            get { return this._conditions; }
            set { this._conditions = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Replaces the rules with the saved ones; without a saved file there are none.
        /// </summary>
        public void Load()
        {
            SettingsFile.Populate(WindowConditions._defaultFileName, this);
        }

        public void Save()
        {
            SettingsFile.Write(WindowConditions._defaultFileName, this);
        }

        #endregion
    }
}
