using System.Collections.Generic;
using Newtonsoft.Json;

namespace MireRex.SSMSTools2012.SaveFiles
{
    /// <summary>
    /// The last texts and options of the results-grid search window, saved as
    /// GridSearchHistory.json.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GridSearchHistory
    {
        #region Public Variables

        public const int SEARCH_ON_ENTIRE_GRID = 0;
        public const int SEARCH_ON_ROW = 1;
        public const int SEARCH_ON_COLUMN = 2;
        public const int SEARCH_MODE_NORMAL = 0;
        public const int SEARCH_MODE_REGEX = 1;
        public const int SEARCH_MODE_EXTENDED = 2;

        #endregion

        #region Private Variables

        private const string _defaultFileName = "GridSearchHistory.json";
        private List<string> _searchTexts = new List<string>();
        private int _searchOn = GridSearchHistory.SEARCH_ON_ENTIRE_GRID;
        private int _searchMode = GridSearchHistory.SEARCH_MODE_NORMAL;
        private bool _isMatchCase = false;
        private bool _isWholeWord = false;

        #endregion

        #region Properties

        /// <summary>
        /// The distinct texts searched, the most recent first.
        /// </summary>
        [JsonProperty("SearchTexts")]
        public List<string> SearchTexts
        {
            get { return this._searchTexts; }
            set { this._searchTexts = value; }
        }

        [JsonProperty("SearchOn")]
        public int SearchOn
        {
            get { return this._searchOn; }
            set { this._searchOn = value; }
        }

        [JsonProperty("SearchMode")]
        public int SearchMode
        {
            get { return this._searchMode; }
            set { this._searchMode = value; }
        }

        [JsonProperty("IsMatchCase")]
        public bool IsMatchCase
        {
            get { return this._isMatchCase; }
            set { this._isMatchCase = value; }
        }

        [JsonProperty("IsWholeWord")]
        public bool IsWholeWord
        {
            get { return this._isWholeWord; }
            set { this._isWholeWord = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Puts SearchText first; an equal text (case sensitive) already in the list moves there
        /// instead of being added twice.
        /// </summary>
        public void AddSearchText(string SearchText)
        {
            this._searchTexts.Remove(SearchText);
            this._searchTexts.Insert(0, SearchText);
        }

        /// <summary>
        /// Reads the saved history; without a saved file it is empty, searching the entire grid in
        /// normal mode.
        /// </summary>
        public static GridSearchHistory Load()
        {
            GridSearchHistory _result = new GridSearchHistory();

            SettingsFile.Populate(GridSearchHistory._defaultFileName, _result);

            return _result;
        }

        public void Save()
        {
            SettingsFile.Write(GridSearchHistory._defaultFileName, this);
        }

        #endregion
    }
}
