using System;
using System.Drawing;
using Newtonsoft.Json;

namespace MireRex.SSMSTools2012.SaveFiles
{
    /// <summary>
    /// The colours of the selection highlight and of the ten style markers, saved as
    /// HighlightConfiguration.json (each colour as text). Setting a colour replaces its brush and
    /// its icon with new instances, never changing the old ones: the brushes are frozen, so they
    /// can be used from any thread, and a changed reference tells a change.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class HighlightConfiguration
    {
        #region Delegates and Events

        public delegate void ConfigurationUpdated(DateTime UpdatedAt);

        /// <summary>
        /// Raised after each save.
        /// </summary>
        public event ConfigurationUpdated OnConfigurationUpdated;

        #endregion

        #region Private Variables

        private const string _defaultFileName = "HighlightConfiguration.json";
        /// <summary>
        /// The default colours (ARGB), half transparent so the text under an editor marker stays
        /// readable: the selection highlight, then style markers one to ten.
        /// </summary>
        private static readonly int[] _defaultColors = { unchecked((int)0x8087CEFA), unchecked((int)0x80FFFF00), unchecked((int)0x8000FF00),
                                                         unchecked((int)0x8000FFFF), unchecked((int)0x80FF00FF), unchecked((int)0x80FFA500),
                                                         unchecked((int)0x80FF0000), unchecked((int)0x800000FF), unchecked((int)0x80008000),
                                                         unchecked((int)0x80800080), unchecked((int)0x80A52A2A) };
        // Index 0 is the selection highlight, 1 to 10 the style markers.
        private readonly Color[] _colors = new Color[11];
        private readonly System.Windows.Media.Brush[] _brushes = new System.Windows.Media.Brush[11];
        private readonly Image[] _icons = new Image[11];
        private readonly Image _removeAllMarkersIcon = new Bitmap(16, 16);

        #endregion

        #region Constructors

        public HighlightConfiguration()
        {
            for (int i = 0; i < HighlightConfiguration._defaultColors.Length; i++)
            {
                this.SetColor(i, Color.FromArgb(HighlightConfiguration._defaultColors[i]));
            }
        }

        #endregion

        #region Properties

        [JsonProperty("SelectionHighlightColor")]
        public Color SelectionHighlightColor { get { return this._colors[0]; } set { this.SetColor(0, value); } }

        [JsonProperty("StyleMarkerOneColor")]
        public Color StyleMarkerOneColor { get { return this._colors[1]; } set { this.SetColor(1, value); } }

        [JsonProperty("StyleMarkerTwoColor")]
        public Color StyleMarkerTwoColor { get { return this._colors[2]; } set { this.SetColor(2, value); } }

        [JsonProperty("StyleMarkerThreeColor")]
        public Color StyleMarkerThreeColor { get { return this._colors[3]; } set { this.SetColor(3, value); } }

        [JsonProperty("StyleMarkerFourColor")]
        public Color StyleMarkerFourColor { get { return this._colors[4]; } set { this.SetColor(4, value); } }

        [JsonProperty("StyleMarkerFiveColor")]
        public Color StyleMarkerFiveColor { get { return this._colors[5]; } set { this.SetColor(5, value); } }

        [JsonProperty("StyleMarkerSixColor")]
        public Color StyleMarkerSixColor { get { return this._colors[6]; } set { this.SetColor(6, value); } }

        [JsonProperty("StyleMarkerSevenColor")]
        public Color StyleMarkerSevenColor { get { return this._colors[7]; } set { this.SetColor(7, value); } }

        [JsonProperty("StyleMarkerEightColor")]
        public Color StyleMarkerEightColor { get { return this._colors[8]; } set { this.SetColor(8, value); } }

        [JsonProperty("StyleMarkerNineColor")]
        public Color StyleMarkerNineColor { get { return this._colors[9]; } set { this.SetColor(9, value); } }

        [JsonProperty("StyleMarkerTenColor")]
        public Color StyleMarkerTenColor { get { return this._colors[10]; } set { this.SetColor(10, value); } }

        public System.Windows.Media.Brush SelectionHighlightBrush { get { return this._brushes[0]; } }
        public System.Windows.Media.Brush StyleMarkerOneBrush { get { return this._brushes[1]; } }
        public System.Windows.Media.Brush StyleMarkerTwoBrush { get { return this._brushes[2]; } }
        public System.Windows.Media.Brush StyleMarkerThreeBrush { get { return this._brushes[3]; } }
        public System.Windows.Media.Brush StyleMarkerFourBrush { get { return this._brushes[4]; } }
        public System.Windows.Media.Brush StyleMarkerFiveBrush { get { return this._brushes[5]; } }
        public System.Windows.Media.Brush StyleMarkerSixBrush { get { return this._brushes[6]; } }
        public System.Windows.Media.Brush StyleMarkerSevenBrush { get { return this._brushes[7]; } }
        public System.Windows.Media.Brush StyleMarkerEightBrush { get { return this._brushes[8]; } }
        public System.Windows.Media.Brush StyleMarkerNineBrush { get { return this._brushes[9]; } }
        public System.Windows.Media.Brush StyleMarkerTenBrush { get { return this._brushes[10]; } }

        public Image StyleMarkerOneIcon { get { return this._icons[1]; } }
        public Image StyleMarkerTwoIcon { get { return this._icons[2]; } }
        public Image StyleMarkerThreeIcon { get { return this._icons[3]; } }
        public Image StyleMarkerFourIcon { get { return this._icons[4]; } }
        public Image StyleMarkerFiveIcon { get { return this._icons[5]; } }
        public Image StyleMarkerSixIcon { get { return this._icons[6]; } }
        public Image StyleMarkerSevenIcon { get { return this._icons[7]; } }
        public Image StyleMarkerEightIcon { get { return this._icons[8]; } }
        public Image StyleMarkerNineIcon { get { return this._icons[9]; } }
        public Image StyleMarkerTenIcon { get { return this._icons[10]; } }

        /// <summary>
        /// A blank placeholder picture.
        /// </summary>
        public Image RemoveAllMarkersIcon { get { return this._removeAllMarkersIcon; } }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the saved configuration; without a saved file the defaults stay.
        /// </summary>
        public static HighlightConfiguration Load()
        {
            HighlightConfiguration _result = new HighlightConfiguration();

            _result.ReLoad(false);

            return _result;
        }

        /// <summary>
        /// Reads the saved colours into this instance. RaiseUpdated false raises no
        /// OnConfigurationUpdated, so a handler of that event can reload without calling itself.
        /// </summary>
        public void ReLoad(bool RaiseUpdated)
        {
            SettingsFile.Populate(HighlightConfiguration._defaultFileName, this);

            if (RaiseUpdated && this.OnConfigurationUpdated != null)
            {
                this.OnConfigurationUpdated(DateTime.Now);
            }
        }

        /// <summary>
        /// Writes the colours and raises OnConfigurationUpdated.
        /// </summary>
        public void Save()
        {
            SettingsFile.Write(HighlightConfiguration._defaultFileName, this);

            if (this.OnConfigurationUpdated != null)
            {
                this.OnConfigurationUpdated(DateTime.Now);
            }
        }

        /// <summary>
        /// Keeps the colour as plain ARGB (a named colour would not equal the same ARGB colour) and
        /// builds its frozen brush and its 16x16 icon, the colour over white in a grey frame.
        /// </summary>
        private void SetColor(int Index, Color Value)
        {
            System.Windows.Media.SolidColorBrush _brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(Value.A, Value.R, Value.G, Value.B));
            Bitmap _icon = new Bitmap(16, 16);

            _brush.Freeze();

            using (Graphics _graphics = Graphics.FromImage(_icon))
            using (SolidBrush _fill = new SolidBrush(Value))
            {
                _graphics.Clear(Color.White);
                _graphics.FillRectangle(_fill, 0, 0, 16, 16);
                _graphics.DrawRectangle(Pens.Gray, 0, 0, 15, 15);
            }

            this._colors[Index] = Color.FromArgb(Value.ToArgb());
            this._brushes[Index] = _brush;
            this._icons[Index] = _icon;
        }

        #endregion
    }
}
