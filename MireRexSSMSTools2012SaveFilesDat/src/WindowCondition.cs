using System.Windows.Media;
using Newtonsoft.Json;

namespace MireRex.SSMSTools2012.SaveFiles
{
    /// <summary>
    /// One tab-colour rule: the tabs of the scripts connected to Server, Database and User get
    /// its colours. A field the rule does not use is "", never null, because the rules are found
    /// by comparing unused fields with "". Colours are kept as text ("#AARRGGBB"); setting one
    /// builds its brush, frozen so that it can be used from any thread.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WindowCondition
    {
        #region Private Variables

        private static readonly Brush _defaultSQLBrush = WindowCondition.CreateBrush("#FFF0F0F0");
        private static readonly Brush _blackBrush = WindowCondition.CreateBrush("#FF000000");

        private string _server = "";
        private string _database = "";
        private string _user = "";
        private string _backgroundColor = null;
        private string _textColor = null;
        private Brush _backgroundBrush = null;
        private Brush _textBrush = null;

        #endregion

        #region Constructors

        /// <summary>
        /// A new rule colours like a script tab that no rule colours.
        /// </summary>
        public WindowCondition()
        {
            this.BackgroundColor = "#FFF0F0F0";
            this.TextColor = "#FF000000";
        }

        #endregion

        #region Properties

        /// <summary>
        /// The background of a script tab that no rule colours.
        /// </summary>
        public static Brush DefaultSQLBrush
        {
            get { return WindowCondition._defaultSQLBrush; }
        }

        /// <summary>
        /// The text colour of a script tab that no rule colours.
        /// </summary>
        public static Brush BlackBrush
        {
            get { return WindowCondition._blackBrush; }
        }

        [JsonProperty("Server")]
        public string Server
        {
            get { return this._server; }
            set { this._server = value ?? ""; }
        }

        [JsonProperty("Database")]
        public string Database
        {
            get { return this._database; }
            set { this._database = value ?? ""; }
        }

        [JsonProperty("User")]
        public string User
        {
            get { return this._user; }
            set { this._user = value ?? ""; }
        }

        [JsonProperty("BackgroundColor")]
        public string BackgroundColor
        {
            get { return this._backgroundColor; }
            set
            {
                this._backgroundColor = value;
                this._backgroundBrush = WindowCondition.CreateBrush(value);
            }
        }

        [JsonProperty("TextColor")]
        public string TextColor
        {
            get { return this._textColor; }
            set
            {
                this._textColor = value;
                this._textBrush = WindowCondition.CreateBrush(value);
            }
        }

        public Brush BackgroundBrush
        {
            get { return this._backgroundBrush; }
        }

        public Brush TextBrush
        {
            get { return this._textBrush; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a frozen brush from a colour text such as "#FF0000FF" or "Blue".
        /// </summary>
        private static Brush CreateBrush(string ColorText)
        {
            SolidColorBrush _result = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorText));

            _result.Freeze();

            return _result;
        }

        #endregion
    }
}
