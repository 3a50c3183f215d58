/*
 * Shows a color picker window whose controls are all built in code and which is hidden, not
 * destroyed, when closed, so one instance can be shown again and again. The square's base hue
 * comes from a hue ruler: moving the slider renders the ruler to a bitmap and reads one pixel from
 * it. Clicking or dragging on the square moves a small ellipse, renders the square's canvas, and
 * reads the pixel beside the ellipse into the R, G, B and hex boxes and the preview swatch. Typing
 * in the R, G and B boxes updates the hex box, and typing in the hex box updates R, G and B. OK
 * raises OnColorSelectionChange with the swatch's color. The many internal properties pass styling
 * straight through to the child labels, boxes and buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace MireRex.WPF.Controls
{
    /// <summary>
    /// The constructor creates every child control once and stores it in the fields below. Every
    /// property and handler reads these fields without a null check, so none of them can run before
    /// CreateObjects has finished.
    /// </summary>
    internal class ColorSelectorWindow : Window
    {

        #region Events

        /// <summary>
        /// Raised only by the OK handler, with the preview swatch's color, after the window has
        /// already been hidden. Cancel and the title-bar close button hide the window without
        /// raising it.
        /// </summary>
        internal event ColorSelectedEventHandler OnColorSelectionChange;

        #endregion

        #region Private Variables

        /// <summary>
        /// Backs IsDisposed. It starts false, and only Dispose sets it to true.
        /// </summary>
        private bool _isDisposed = false;
        private Grid _mainGrid = null;
        /// <summary>
        /// A 256 by 256 canvas that holds the three stacked squares and the selector ellipse. It
        /// receives the mouse events, and it is also the element rendered to a bitmap whenever the
        /// square's color is sampled.
        /// </summary>
        private Canvas _squereCanvasGeneral = null;
        /// <summary>
        /// Bottom layer (z-index 0). It is filled with the solid hue read from the ruler, and the
        /// two layers above fade that hue toward white and toward black.
        /// </summary>
        private Rectangle _squereOne = null;
        /// <summary>
        /// Middle layer (z-index 1). It is white at the left edge and fades to transparent toward
        /// the right.
        /// </summary>
        private Rectangle _squereTwo = null;
        /// <summary>
        /// Top layer (z-index 2). It is black at the bottom edge and fades to transparent toward
        /// the top.
        /// </summary>
        private Rectangle _squereThree = null;
        /// <summary>
        /// The 11 by 11 marker (z-index 3). Its Margin places it inside the canvas, and the
        /// Margin's left and top values also fix the point that gets sampled.
        /// </summary>
        private Ellipse _ellipseSelector = null;
        /// <summary>
        /// A vertical hue strip, 20 wide and 256 high. CropRulerColor reads it at x = 5 to get the
        /// base hue.
        /// </summary>
        private Rectangle _ruler = null;
        /// <summary>
        /// A vertical slider running from 0 to 255, next to the ruler. CropRulerColor turns its
        /// value into a row of the ruler.
        /// </summary>
        private Slider _colorPoint = null;
        private Label _selectedColorLabel = null;
        /// <summary>
        /// The preview swatch. Its SolidColorBrush holds the current color, and the OK handler
        /// returns that color.
        /// </summary>
        private Rectangle _selectedColorRectangle = null;
        private Label _selectedColorLabelR = null;
        /// <summary>
        /// The R, G and B boxes take at most three digits each. OnMaximum_TextChanged keeps their
        /// values at 255 or below.
        /// </summary>
        private TextBox _selectedColorTextR = null;
        private Label _selectedColorLabelG = null;
        private TextBox _selectedColorTextG = null;
        private Label _selectedColorLabelB = null;
        private TextBox _selectedColorTextB = null;
        private Label _selectedHTMLColorLabel = null;
        /// <summary>
        /// Holds six hex digits with no leading '#'. It is kept in step with the R, G and B boxes
        /// in both directions.
        /// </summary>
        private TextBox _selectedHTMLColorText = null;
        /// <summary>
        /// The keys the R, G and B boxes accept: both rows of digit keys, plus Back, Delete, Tab,
        /// Home, End, Left and Right.
        /// </summary>
        private List<Key> _numericKeys = null;
        /// <summary>
        /// The same keys as the numeric list, plus the letter keys A to F.
        /// </summary>
        private List<Key> _hexaKeys = null;
        /// <summary>
        /// The top-row digit keys. They are refused when Shift is the only modifier held, because
        /// on usual layouts Shift makes those keys type a symbol instead of a digit.
        /// </summary>
        private List<Key> _invalidModifiersKeys = null;
        private Button _okButton = null;
        private Button _cancelButton = null;
        /// <summary>
        /// Shows the logo taken from the resource bitmap. It is placed above the buttons, in the
        /// text-field column.
        /// </summary>
        private Image _imgLogo = null;

        #endregion

        #region Constructors

        /// <summary>
        /// First the controls are built, then the ruler is painted (this needs _ruler from
        /// CreateObjects), then the handlers are attached. Since handlers come last, setting the
        /// slider to 255 and filling in the box texts while building runs no handler.
        /// </summary>
        internal ColorSelectorWindow()
        {
            CreateObjects();
            CreateColorRuler();
            MapEvents();
            // Puts the selector at the right end of the top row; 244 is the largest X that
            // UpdateEllipseSelectorLocation allows. The point sampled for this position is (239,
            // 0), after the clamp. That point lies past the white fade and above the black fade,
            // so it shows the pure hue, which matches the red the swatch and boxes start with.
            _ellipseSelector.Margin = new Thickness(244, 0, 0, 0);
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Tells whether Dispose has run. The setter is private, so only Dispose can change the
        /// value.
        /// </summary>
        internal bool IsDisposed
        {
            get
            {

                return this._isDisposed;
            }
            private set
            {
                this._isDisposed = value;
            }
        }
        /// <summary>
        /// Passes through to the window's own Background, which shows behind the whole grid.
        /// </summary>
        internal Brush PanelBackgroundBrush
        {
            get
            {
                return this.Background;
            }
            set
            {
                this.Background = value;
            }
        }
        /// <summary>
        /// The caption of the "Selected Color:" label. The getter casts Content to string, so it
        /// expects the label to hold string content, which is all the setter ever stores.
        /// </summary>
        internal string SelectedColorText
        {
            get
            {
                return (string)_selectedColorLabel.Content;
            }
            set
            {
                _selectedColorLabel.Content = value;
            }
        }
        /// <summary>
        /// The caption of the "HTML Color:" label. Its getter uses the same string cast as
        /// SelectedColorText.
        /// </summary>
        internal string SelectedHTMLColorText
        {
            get
            {
                return (string)_selectedHTMLColorLabel.Content;
            }
            set
            {
                _selectedHTMLColorLabel.Content = value;
            }
        }
        /// <summary>
        /// This property and the brush properties after it pass straight through to the border or
        /// background of one of the R, G, B or hex boxes. They do no validation and no copying.
        /// </summary>
        internal Brush TextBoxRBorderBrush
        {
            get
            {
                return (this._selectedColorTextR.BorderBrush);
            }
            set
            {
                this._selectedColorTextR.BorderBrush = value;
            }
        }
        internal Brush TextBoxRBackgroundBrush
        {
            get
            {
                return (this._selectedColorTextR.Background);
            }
            set
            {
                this._selectedColorTextR.Background = value;
            }
        }
        internal Brush TextBoxGBorderBrush
        {
            get
            {
                return (this._selectedColorTextG.BorderBrush);
            }
            set
            {
                this._selectedColorTextG.BorderBrush = value;
            }
        }
        internal Brush TextBoxGBackgroundBrush
        {
            get
            {
                return (this._selectedColorTextG.Background);
            }
            set
            {
                this._selectedColorTextG.Background = value;
            }
        }
        internal Brush TextBoxBBorderBrush
        {
            get
            {
                return (this._selectedColorTextB.BorderBrush);
            }
            set
            {
                this._selectedColorTextB.BorderBrush = value;
            }
        }
        internal Brush TextBoxBBackgroundBrush
        {
            get
            {
                return (this._selectedColorTextB.Background);
            }
            set
            {
                this._selectedColorTextB.Background = value;
            }
        }
        internal Brush TextBoxHTMLColorBorderBrush
        {
            get
            {
                return (this._selectedHTMLColorText.BorderBrush);
            }
            set
            {
                this._selectedHTMLColorText.BorderBrush = value;
            }
        }
        internal Brush TextBoxHTMLColorBackgroundBrush
        {
            get
            {
                return (this._selectedHTMLColorText.Background);
            }
            set
            {
                this._selectedHTMLColorText.Background = value;
            }
        }
        /// <summary>
        /// Returns the button content as text, or null when Content is null. The setter stores the
        /// given string as the content.
        /// </summary>
        internal string OkButtonText
        {
            get
            {
                string flRET = null;

                if (this._okButton.Content != null)
                {
                    flRET = this._okButton.Content.ToString();
                }

                return flRET;
            }
            set
            {
                this._okButton.Content = value;
            }
        }
        /// <summary>
        /// Maps the Cancel button's content to text in the same null-aware way as OkButtonText.
        /// </summary>
        internal string CancelButtonText
        {
            get
            {
                string flRET = null;

                if (this._cancelButton.Content != null)
                {
                    flRET = this._cancelButton.Content.ToString();
                }

                return flRET;
            }
            set
            {
                this._cancelButton.Content = value;
            }
        }
        /// <summary>
        /// The brush properties for the two buttons pass straight through to the button's
        /// Background or BorderBrush.
        /// </summary>
        internal Brush OkButtonBackgroundBrush
        {
            get
            {
                return (this._okButton.Background);
            }
            set
            {
                this._okButton.Background = value;
            }
        }
        internal Brush CancelButtonBackgroundBrush
        {
            get
            {
                return (this._cancelButton.Background);
            }
            set
            {
                this._cancelButton.Background = value;
            }
        }
        internal Brush OkButtonBorderBrush
        {
            get
            {
                return (this._okButton.BorderBrush);
            }
            set
            {
                this._okButton.BorderBrush = value;
            }
        }
        internal Brush CancelButtonBorderBrush
        {
            get
            {
                return (this._cancelButton.BorderBrush);
            }
            set
            {
                this._cancelButton.BorderBrush = value;
            }
        }
        /// <summary>
        /// Each font family property passes through to one label, box or button. CreateObjects
        /// starts all of them at Verdana.
        /// </summary>
        internal FontFamily SelectedColorFontFamily
        {
            get
            {
                return (this._selectedColorLabel.FontFamily);
            }
            set
            {
                this._selectedColorLabel.FontFamily = value;
            }
        }
        internal FontFamily SelectedHTMLColorFontFamily
        {
            get
            {
                return (this._selectedHTMLColorLabel.FontFamily);
            }
            set
            {
                this._selectedHTMLColorLabel.FontFamily = value;
            }
        }
        internal FontFamily TextBoxRFontFamily
        {
            get
            {
                return (this._selectedColorTextR.FontFamily);
            }
            set
            {
                this._selectedColorTextR.FontFamily = value;
            }
        }
        internal FontFamily TextBoxRLabelFontFamily
        {
            get
            {
                return (this._selectedColorLabelR.FontFamily);
            }
            set
            {
                this._selectedColorLabelR.FontFamily = value;
            }
        }
        internal FontFamily TextBoxGFontFamily
        {
            get
            {
                return (this._selectedColorTextG.FontFamily);
            }
            set
            {
                this._selectedColorTextG.FontFamily = value;
            }
        }
        internal FontFamily TextBoxGLabelFontFamily
        {
            get
            {
                return (this._selectedColorLabelG.FontFamily);
            }
            set
            {
                this._selectedColorLabelG.FontFamily = value;
            }
        }
        internal FontFamily TextBoxBFontFamily
        {
            get
            {
                return (this._selectedColorTextB.FontFamily);
            }
            set
            {
                this._selectedColorTextB.FontFamily = value;
            }
        }
        internal FontFamily TextBoxBLabelFontFamily
        {
            get
            {
                return (this._selectedColorLabelB.FontFamily);
            }
            set
            {
                this._selectedColorLabelB.FontFamily = value;
            }
        }
        internal FontFamily TextBoxHTMLFontFamily
        {
            get
            {
                return (this._selectedHTMLColorText.FontFamily);
            }
            set
            {
                this._selectedHTMLColorText.FontFamily = value;
            }
        }
        internal FontFamily OkButtonFontFamily
        {
            get
            {
                return (this._okButton.FontFamily);
            }
            set
            {
                this._okButton.FontFamily = value;
            }
        }
        internal FontFamily CancelButtonFontFamily
        {
            get
            {
                return (this._cancelButton.FontFamily);
            }
            set
            {
                this._cancelButton.FontFamily = value;
            }
        }
        /// <summary>
        /// The font size properties follow the same pass-through pattern. CreateObjects starts
        /// every one of them at 10.
        /// </summary>
        internal double SelectedColorFontSize
        {
            get
            {
                return (this._selectedColorLabel.FontSize);
            }
            set
            {
                this._selectedColorLabel.FontSize = value;
            }
        }
        internal double SelectedHTMLColorFontSize
        {
            get
            {
                return (this._selectedHTMLColorLabel.FontSize);
            }
            set
            {
                this._selectedHTMLColorLabel.FontSize = value;
            }
        }
        internal double TextBoxRFontSize
        {
            get
            {
                return (this._selectedColorTextR.FontSize);
            }
            set
            {
                this._selectedColorTextR.FontSize = value;
            }
        }
        internal double TextBoxRLabelFontSize
        {
            get
            {
                return (this._selectedColorLabelR.FontSize);
            }
            set
            {
                this._selectedColorLabelR.FontSize = value;
            }
        }
        internal double TextBoxGFontSize
        {
            get
            {
                return (this._selectedColorTextG.FontSize);
            }
            set
            {
                this._selectedColorTextG.FontSize = value;
            }
        }
        internal double TextBoxGLabelFontSize
        {
            get
            {
                return (this._selectedColorLabelG.FontSize);
            }
            set
            {
                this._selectedColorLabelG.FontSize = value;
            }
        }
        internal double TextBoxBFontSize
        {
            get
            {
                return (this._selectedColorTextB.FontSize);
            }
            set
            {
                this._selectedColorTextB.FontSize = value;
            }
        }
        internal double TextBoxBLabelFontSize
        {
            get
            {
                return (this._selectedColorLabelB.FontSize);
            }
            set
            {
                this._selectedColorLabelB.FontSize = value;
            }
        }
        internal double TextBoxHTMLFontSize
        {
            get
            {
                return (this._selectedHTMLColorText.FontSize);
            }
            set
            {
                this._selectedHTMLColorText.FontSize = value;
            }
        }
        internal double OkButtonFontSize
        {
            get
            {
                return (this._okButton.FontSize);
            }
            set
            {
                this._okButton.FontSize = value;
            }
        }
        internal double CancelButtonFontSize
        {
            get
            {
                return (this._cancelButton.FontSize);
            }
            set
            {
                this._cancelButton.FontSize = value;
            }
        }
        /// <summary>
        /// Horizontal content alignment for each label, box and button. CreateObjects starts the
        /// labels at Left, except the HTML color label, which starts at Center, along with all
        /// boxes and buttons.
        /// </summary>
        internal HorizontalAlignment SelectedColorContentHorizontalAlignment
        {
            get
            {
                return (this._selectedColorLabel.HorizontalContentAlignment);
            }
            set
            {
                this._selectedColorLabel.HorizontalContentAlignment = value;
            }
        }
        internal HorizontalAlignment SelectedHTMLColorContentHorizontalAlignment
        {
            get
            {
                return (this._selectedHTMLColorLabel.HorizontalContentAlignment);
            }
            set
            {
                this._selectedHTMLColorLabel.HorizontalContentAlignment = value;
            }
        }
        internal HorizontalAlignment TextBoxRContentHorizontalAlignment
        {
            get
            {
                return (this._selectedColorTextR.HorizontalContentAlignment);
            }
            set
            {
                this._selectedColorTextR.HorizontalContentAlignment = value;
            }
        }
        internal HorizontalAlignment TextBoxRLabelContentHorizontalAlignment
        {
            get
            {
                return (this._selectedColorLabelR.HorizontalContentAlignment);
            }
            set
            {
                this._selectedColorLabelR.HorizontalContentAlignment = value;
            }
        }
        internal HorizontalAlignment TextBoxGContentHorizontalAlignment
        {
            get
            {
                return (this._selectedColorTextG.HorizontalContentAlignment);
            }
            set
            {
                this._selectedColorTextG.HorizontalContentAlignment = value;
            }
        }
        internal HorizontalAlignment TextBoxGLabelContentHorizontalAlignment
        {
            get
            {
                return (this._selectedColorLabelG.HorizontalContentAlignment);
            }
            set
            {
                this._selectedColorLabelG.HorizontalContentAlignment = value;
            }
        }
        internal HorizontalAlignment TextBoxBContentHorizontalAlignment
        {
            get
            {
                return (this._selectedColorTextB.HorizontalContentAlignment);
            }
            set
            {
                this._selectedColorTextB.HorizontalContentAlignment = value;
            }
        }
        internal HorizontalAlignment TextBoxBLabelContentHorizontalAlignment
        {
            get
            {
                return (this._selectedColorLabelB.HorizontalContentAlignment);
            }
            set
            {
                this._selectedColorLabelB.HorizontalContentAlignment = value;
            }
        }
        internal HorizontalAlignment TextBoxHTMLContentHorizontalAlignment
        {
            get
            {
                return (this._selectedHTMLColorText.HorizontalContentAlignment);
            }
            set
            {
                this._selectedHTMLColorText.HorizontalContentAlignment = value;
            }
        }
        internal HorizontalAlignment OkButtonContentHorizontalAlignment
        {
            get
            {
                return (this._okButton.HorizontalContentAlignment);
            }
            set
            {
                this._okButton.HorizontalContentAlignment = value;
            }
        }
        internal HorizontalAlignment CancelButtonContentHorizontalAlignment
        {
            get
            {
                return (this._cancelButton.HorizontalContentAlignment);
            }
            set
            {
                this._cancelButton.HorizontalContentAlignment = value;
            }
        }
        /// <summary>
        /// Vertical content alignment, passed through in the same way. CreateObjects starts every
        /// one of these at Center.
        /// </summary>
        internal VerticalAlignment SelectedColorContentVerticalAlignment
        {
            get
            {
                return (this._selectedColorLabel.VerticalContentAlignment);
            }
            set
            {
                this._selectedColorLabel.VerticalContentAlignment = value;
            }
        }
        internal VerticalAlignment SelectedHTMLColorContentVerticalAlignment
        {
            get
            {
                return (this._selectedHTMLColorLabel.VerticalContentAlignment);
            }
            set
            {
                this._selectedHTMLColorLabel.VerticalContentAlignment = value;
            }
        }
        internal VerticalAlignment TextBoxRContentVerticalAlignment
        {
            get
            {
                return (this._selectedColorTextR.VerticalContentAlignment);
            }
            set
            {
                this._selectedColorTextR.VerticalContentAlignment = value;
            }
        }
        internal VerticalAlignment TextBoxRLabelContentVerticalAlignment
        {
            get
            {
                return (this._selectedColorLabelR.VerticalContentAlignment);
            }
            set
            {
                this._selectedColorLabelR.VerticalContentAlignment = value;
            }
        }
        internal VerticalAlignment TextBoxGContentVerticalAlignment
        {
            get
            {
                return (this._selectedColorTextG.VerticalContentAlignment);
            }
            set
            {
                this._selectedColorTextG.VerticalContentAlignment = value;
            }
        }
        internal VerticalAlignment TextBoxGLabelContentVerticalAlignment
        {
            get
            {
                return (this._selectedColorLabelG.VerticalContentAlignment);
            }
            set
            {
                this._selectedColorLabelG.VerticalContentAlignment = value;
            }
        }
        internal VerticalAlignment TextBoxBContentVerticalAlignment
        {
            get
            {
                return (this._selectedColorTextB.VerticalContentAlignment);
            }
            set
            {
                this._selectedColorTextB.VerticalContentAlignment = value;
            }
        }
        internal VerticalAlignment TextBoxBLabelContentVerticalAlignment
        {
            get
            {
                return (this._selectedColorLabelB.VerticalContentAlignment);
            }
            set
            {
                this._selectedColorLabelB.VerticalContentAlignment = value;
            }
        }
        internal VerticalAlignment TextBoxHTMLContentVerticalAlignment
        {
            get
            {
                return (this._selectedHTMLColorText.VerticalContentAlignment);
            }
            set
            {
                this._selectedHTMLColorText.VerticalContentAlignment = value;
            }
        }
        internal VerticalAlignment OkButtonContentVerticalAlignment
        {
            get
            {
                return (this._okButton.VerticalContentAlignment);
            }
            set
            {
                this._okButton.VerticalContentAlignment = value;
            }
        }
        internal VerticalAlignment CancelButtonContentVerticalAlignment
        {
            get
            {
                return (this._cancelButton.VerticalContentAlignment);
            }
            set
            {
                this._cancelButton.VerticalContentAlignment = value;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The first call re-registers the window with the garbage collector for finalization and
        /// sets the flag; later calls do nothing. It does not hide or close the window, and it does
        /// not detach any handler.
        /// </summary>
        internal void Dispose()
        {
            if (!this.IsDisposed)
            {
                GC.ReRegisterForFinalize(this);
                this.IsDisposed = true;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Paints the three stacked squares: a solid red base, then the white fade and the black
        /// fade. Red is the right starting base because the slider starts at 255, which maps to a
        /// row near the red top of the ruler.
        /// </summary>
        private void ColorizeSquere()
        {
            this._squereOne.Fill = new SolidColorBrush(Color.FromRgb(255, 0, 0));
            // The white fade runs along x: it starts at (0,0) and ends at (1,0), so it is opaque
            // at the left edge.
            this.CreateColorSquere(Color.FromRgb(255, 255, 255), this._squereTwo, new Point(0, 0), new Point(1, 0));
            // The black fade runs upward: it starts at (0,1), the bottom edge, and ends at (0,0),
            // the top edge.
            this.CreateColorSquere(Color.FromRgb(0, 0, 0), this._squereThree, new Point(0, 1), new Point(0, 0));
        }
        /// <summary>
        /// Fills the ruler with a top-to-bottom gradient through red, magenta, blue, cyan, green,
        /// yellow and back to red. The first six stops are multiples of 0.1428. The last step, from
        /// yellow at 0.714 to red at 0.9996, is about twice as long as each earlier step. On the
        /// 256-high ruler, for example, magenta lands near row 37 and blue near row 73.
        /// </summary>
        private void CreateColorRuler()
        {
            GradientStopCollection GSC = new GradientStopCollection();
            GSC.Add(new GradientStop(Color.FromRgb(255, 0, 0), 0.0));
            GSC.Add(new GradientStop(Color.FromRgb(255, 0, 255), 0.1428));
            GSC.Add(new GradientStop(Color.FromRgb(0, 0, 255), 0.2856));
            GSC.Add(new GradientStop(Color.FromRgb(0, 255, 255), 0.4284));
            GSC.Add(new GradientStop(Color.FromRgb(0, 255, 0), 0.5712));
            GSC.Add(new GradientStop(Color.FromRgb(255, 255, 0), 0.714));
            GSC.Add(new GradientStop(Color.FromRgb(255, 0, 0), 0.9996));

            LinearGradientBrush Brush = new LinearGradientBrush();
            Brush.GradientStops = GSC;
            Brush.StartPoint = new Point(0, 0);
            Brush.EndPoint = new Point(0, 1);

            this._ruler.Fill = Brush;
        }
        /// <summary>
        /// Fills the rectangle with a gradient that holds Color solid from 0 to 0.05 of the way
        /// from Start to End. It then fades to fully transparent black at 0.75 and stays
        /// transparent to the end. On a 256-unit side, that is solid for the first 12.8 units and
        /// clear beyond 192.
        /// </summary>
        private void CreateColorSquere(Color Color, Rectangle Rectangle, Point Start, Point End)
        {
            LinearGradientBrush LGBrush = null;
            GradientStopCollection GSC = null;

            try
            {
                LGBrush = new LinearGradientBrush();
                GSC = new GradientStopCollection();
                GSC.Add(new GradientStop(Color, 0.0));
                GSC.Add(new GradientStop(Color, 0.05));
                GSC.Add(new GradientStop(Color.FromArgb(0, 0, 0, 0), 0.75));

                LGBrush.GradientStops = GSC;
                LGBrush.StartPoint = Start;
                LGBrush.EndPoint = End;

                Rectangle.Fill = LGBrush;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Builds the whole visual tree in code and sets the starting values. It then fills the key
        /// lists and leaves the window hidden. Nothing in here is wired to any handler yet.
        /// </summary>
        private void CreateObjects()
        {
            this.Title = "Select a Color";
            // The window sizes itself to the grid and cannot be resized, so all the fixed margins
            // below stay lined up.
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStyle = WindowStyle.SingleBorderWindow;
            this.SizeToContent = SizeToContent.WidthAndHeight;

            #region Main Grid

            // Create a new grid
            this._mainGrid = new Grid();
            this._mainGrid.Name = "CSW_MainGrid";
            this._mainGrid.Margin = new Thickness(5, 5, 5, 5);
            this._mainGrid.HorizontalAlignment = HorizontalAlignment.Left;
            this._mainGrid.VerticalAlignment = VerticalAlignment.Top;
            // One row 280 high and four columns: 258 for the square, 20 for the ruler, 33 for the
            // slider and 189 for the text fields, logo and buttons. With the margin of 5 on every
            // side, the content comes to 510 by 290.
            this._mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(280) });
            this._mainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(258) });
            this._mainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(20) });
            this._mainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(33) });
            this._mainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(189) });

            #region Colors Square Background

            // All three squares have the same size and zero margin, so they cover each other
            // exactly. Their z-indexes 0, 1 and 2 set the order in which they are drawn.
            this._squereOne = new Rectangle();
            this._squereOne.Height = 256;
            this._squereOne.Width = 256;
            this._squereOne.Margin = new Thickness(0, 0, 0, 0);
            this._squereOne.HorizontalAlignment = HorizontalAlignment.Left;
            this._squereOne.VerticalAlignment = VerticalAlignment.Top;
            Panel.SetZIndex(this._squereOne, 0);

            this._squereTwo = new Rectangle();
            this._squereTwo.Height = 256;
            this._squereTwo.Width = 256;
            this._squereTwo.Margin = new Thickness(0, 0, 0, 0);
            this._squereTwo.HorizontalAlignment = HorizontalAlignment.Left;
            this._squereTwo.VerticalAlignment = VerticalAlignment.Top;
            Panel.SetZIndex(this._squereTwo, 1);

            this._squereThree = new Rectangle();
            this._squereThree.Height = 256;
            this._squereThree.Width = 256;
            this._squereThree.Margin = new Thickness(0, 0, 0, 0);
            this._squereThree.HorizontalAlignment = HorizontalAlignment.Left;
            this._squereThree.VerticalAlignment = VerticalAlignment.Top;
            Panel.SetZIndex(this._squereThree, 2);

            this._ellipseSelector = new Ellipse();
            this._ellipseSelector.Height = 11;
            this._ellipseSelector.Width = 11;
            this._ellipseSelector.Margin = new Thickness(0, 0, 0, 0);
            this._ellipseSelector.HorizontalAlignment = HorizontalAlignment.Left;
            this._ellipseSelector.VerticalAlignment = VerticalAlignment.Top;
            Panel.SetZIndex(this._ellipseSelector, 3);

            // The canvas's top margin of 6 matches the ruler's, so the square and the ruler rows
            // start at the same height. The 256-wide canvas fits inside the 258-wide column.
            this._squereCanvasGeneral = new Canvas();
            this._squereCanvasGeneral.Height = 256;
            this._squereCanvasGeneral.Width = 256;
            this._squereCanvasGeneral.Margin = new Thickness(0, 6, 2, 0);
            this._squereCanvasGeneral.HorizontalAlignment = HorizontalAlignment.Left;
            this._squereCanvasGeneral.VerticalAlignment = VerticalAlignment.Top;
            this._squereCanvasGeneral.Children.Add(this._squereOne);
            this._squereCanvasGeneral.Children.Add(this._squereTwo);
            this._squereCanvasGeneral.Children.Add(this._squereThree);
            this._squereCanvasGeneral.Children.Add(this._ellipseSelector);
            Grid.SetColumn(this._squereCanvasGeneral, 0);
            Grid.SetRow(this._squereCanvasGeneral, 0);
            this._mainGrid.Children.Add(this._squereCanvasGeneral);

            #endregion

            #region Color Ruler

            this._ruler = new Rectangle();
            this._ruler.Name = "Ruler";
            this._ruler.Height = 256;
            this._ruler.Width = 20;
            // The top margin of 6 lines the ruler's rows up with the canvas.
            this._ruler.Margin = new Thickness(0, 6, 0, 0);
            this._ruler.HorizontalAlignment = HorizontalAlignment.Left;
            this._ruler.VerticalAlignment = VerticalAlignment.Top;
            Grid.SetColumn(this._ruler, 1);
            Grid.SetRow(this._ruler, 0);
            this._mainGrid.Children.Add(this._ruler);

            #endregion

            #region Color Ruler Point

            // With height 261 and a top margin of 5, the slider reaches a little past the 256-high
            // ruler at both ends. The starting value of 255 is set before MapEvents runs, so no
            // ValueChanged handler fires for it.
            this._colorPoint = new Slider();
            this._colorPoint.Name = "ColorPoint";
            this._colorPoint.Height = 261;
            this._colorPoint.Width = 25;
            this._colorPoint.Margin = new Thickness(0, 5, 0, 0);
            this._colorPoint.Minimum = 0;
            this._colorPoint.Maximum = 255;
            this._colorPoint.Value = 255;
            this._colorPoint.Orientation = Orientation.Vertical;
            this._colorPoint.HorizontalAlignment = HorizontalAlignment.Left;
            this._colorPoint.VerticalAlignment = VerticalAlignment.Top;
            Grid.SetColumn(this._colorPoint, 2);
            Grid.SetRow(this._colorPoint, 0);
            this._mainGrid.Children.Add(this._colorPoint);

            #endregion

            #region Current Color Settings

            // Every element in column 3 shares the single row and is placed only by its left and
            // top margins. Labels sit at left 2 and boxes at left 22, in rows at top 26, 52 and
            // 78.
            this._selectedColorLabel = new Label();
            this._selectedColorLabel.Name = "SelectedColorLabel";
            this._selectedColorLabel.Content = "Selected Color:";
            this._selectedColorLabel.Height = 21;
            this._selectedColorLabel.Width = 90;
            this._selectedColorLabel.Margin = new Thickness(2, 6, 0, 0);
            this._selectedColorLabel.HorizontalAlignment = HorizontalAlignment.Left;
            this._selectedColorLabel.VerticalAlignment = VerticalAlignment.Top;
            this._selectedColorLabel.FontFamily = new FontFamily("Verdana");
            this._selectedColorLabel.FontSize = 10;
            this._selectedColorLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
            this._selectedColorLabel.VerticalContentAlignment = VerticalAlignment.Center;
            Grid.SetColumn(this._selectedColorLabel, 3);
            Grid.SetRow(this._selectedColorLabel, 0);
            this._mainGrid.Children.Add(this._selectedColorLabel);

            this._selectedColorRectangle = new Rectangle();
            this._selectedColorRectangle.Name = "SelectedColorRectangle";
            this._selectedColorRectangle.Height = 20;
            this._selectedColorRectangle.Width = 80;
            this._selectedColorRectangle.Margin = new Thickness(95, 6, 0, 0);
            this._selectedColorRectangle.HorizontalAlignment = HorizontalAlignment.Left;
            this._selectedColorRectangle.VerticalAlignment = VerticalAlignment.Top;
            // The starting preview is red, the same as the 255, 0, 0 in the boxes and FF0000 in
            // the hex box.
            this._selectedColorRectangle.Fill = new SolidColorBrush(Color.FromRgb(255, 0, 0));
            Grid.SetColumn(this._selectedColorRectangle, 3);
            Grid.SetRow(this._selectedColorRectangle, 0);
            this._mainGrid.Children.Add(this._selectedColorRectangle);

            this._selectedColorLabelR = new Label();
            this._selectedColorLabelR.Name = "SelectedColorLabelR";
            this._selectedColorLabelR.Content = "R:";
            this._selectedColorLabelR.Height = 21;
            this._selectedColorLabelR.Width = 20;
            this._selectedColorLabelR.Margin = new Thickness(2, 26, 0, 0);
            this._selectedColorLabelR.HorizontalAlignment = HorizontalAlignment.Left;
            this._selectedColorLabelR.VerticalAlignment = VerticalAlignment.Top;
            this._selectedColorLabelR.FontFamily = new FontFamily("Verdana");
            this._selectedColorLabelR.FontSize = 10;
            this._selectedColorLabelR.HorizontalContentAlignment = HorizontalAlignment.Left;
            this._selectedColorLabelR.VerticalContentAlignment = VerticalAlignment.Center;
            Grid.SetColumn(this._selectedColorLabelR, 3);
            Grid.SetRow(this._selectedColorLabelR, 0);
            this._mainGrid.Children.Add(this._selectedColorLabelR);

            this._selectedColorTextR = new TextBox();
            this._selectedColorTextR.Name = "SelectedColorTextR";
            this._selectedColorTextR.Text = "255";
            this._selectedColorTextR.Height = 21;
            this._selectedColorTextR.Width = 30;
            this._selectedColorTextR.Margin = new Thickness(22, 26, 0, 0);
            // Three characters are enough for 255. OnMaximum_TextChanged refuses any value above
            // 255.
            this._selectedColorTextR.MaxLength = 3;
            this._selectedColorTextR.HorizontalAlignment = HorizontalAlignment.Left;
            this._selectedColorTextR.VerticalAlignment = VerticalAlignment.Top;
            this._selectedColorTextR.FontFamily = new FontFamily("Verdana");
            this._selectedColorTextR.FontSize = 10;
            this._selectedColorTextR.HorizontalContentAlignment = HorizontalAlignment.Center;
            this._selectedColorTextR.VerticalContentAlignment = VerticalAlignment.Center;
            Grid.SetColumn(this._selectedColorTextR, 3);
            Grid.SetRow(this._selectedColorTextR, 0);
            this._mainGrid.Children.Add(this._selectedColorTextR);

            this._selectedColorLabelG = new Label();
            this._selectedColorLabelG.Name = "SelectedColorLabelG";
            this._selectedColorLabelG.Content = "G:";
            this._selectedColorLabelG.Height = 21;
            this._selectedColorLabelG.Width = 20;
            this._selectedColorLabelG.Margin = new Thickness(2, 52, 0, 0);
            this._selectedColorLabelG.HorizontalAlignment = HorizontalAlignment.Left;
            this._selectedColorLabelG.VerticalAlignment = VerticalAlignment.Top;
            this._selectedColorLabelG.FontFamily = new FontFamily("Verdana");
            this._selectedColorLabelG.FontSize = 10;
            this._selectedColorLabelG.HorizontalContentAlignment = HorizontalAlignment.Left;
            this._selectedColorLabelG.VerticalContentAlignment = VerticalAlignment.Center;
            Grid.SetColumn(this._selectedColorLabelG, 3);
            Grid.SetRow(this._selectedColorLabelG, 0);
            this._mainGrid.Children.Add(this._selectedColorLabelG);

            this._selectedColorTextG = new TextBox();
            this._selectedColorTextG.Name = "SelectedColorTextB";
            this._selectedColorTextG.Text = "0";
            this._selectedColorTextG.Height = 21;
            this._selectedColorTextG.Width = 30;
            this._selectedColorTextG.Margin = new Thickness(22, 52, 0, 0);
            this._selectedColorTextG.MaxLength = 3;
            this._selectedColorTextG.HorizontalAlignment = HorizontalAlignment.Left;
            this._selectedColorTextG.VerticalAlignment = VerticalAlignment.Top;
            this._selectedColorTextG.FontFamily = new FontFamily("Verdana");
            this._selectedColorTextG.FontSize = 10;
            this._selectedColorTextG.HorizontalContentAlignment = HorizontalAlignment.Center;
            this._selectedColorTextG.VerticalContentAlignment = VerticalAlignment.Center;
            Grid.SetColumn(this._selectedColorTextG, 3);
            Grid.SetRow(this._selectedColorTextG, 0);
            this._mainGrid.Children.Add(this._selectedColorTextG);

            this._selectedColorLabelB = new Label();
            this._selectedColorLabelB.Name = "SelectedColorLabelB";
            this._selectedColorLabelB.Content = "B:";
            this._selectedColorLabelB.Height = 21;
            this._selectedColorLabelB.Width = 20;
            this._selectedColorLabelB.Margin = new Thickness(2, 78, 0, 0);
            this._selectedColorLabelB.HorizontalAlignment = HorizontalAlignment.Left;
            this._selectedColorLabelB.VerticalAlignment = VerticalAlignment.Top;
            this._selectedColorLabelB.FontFamily = new FontFamily("Verdana");
            this._selectedColorLabelB.FontSize = 10;
            this._selectedColorLabelB.HorizontalContentAlignment = HorizontalAlignment.Left;
            this._selectedColorLabelB.VerticalContentAlignment = VerticalAlignment.Center;
            Grid.SetColumn(this._selectedColorLabelB, 3);
            Grid.SetRow(this._selectedColorLabelB, 0);
            this._mainGrid.Children.Add(this._selectedColorLabelB);

            this._selectedColorTextB = new TextBox();
            this._selectedColorTextB.Name = "SelectedColorTextB";
            this._selectedColorTextB.Text = "0";
            this._selectedColorTextB.Height = 21;
            this._selectedColorTextB.Width = 30;
            this._selectedColorTextB.Margin = new Thickness(22, 78, 0, 0);
            this._selectedColorTextB.MaxLength = 3;
            this._selectedColorTextB.HorizontalAlignment = HorizontalAlignment.Left;
            this._selectedColorTextB.VerticalAlignment = VerticalAlignment.Top;
            this._selectedColorTextB.FontFamily = new FontFamily("Verdana");
            this._selectedColorTextB.FontSize = 10;
            this._selectedColorTextB.HorizontalContentAlignment = HorizontalAlignment.Center;
            this._selectedColorTextB.VerticalContentAlignment = VerticalAlignment.Center;
            Grid.SetColumn(this._selectedColorTextB, 3);
            Grid.SetRow(this._selectedColorTextB, 0);
            this._mainGrid.Children.Add(this._selectedColorTextB);

            this._selectedHTMLColorLabel = new Label();
            this._selectedHTMLColorLabel.Name = "SelectedHTMLColorLabel";
            this._selectedHTMLColorLabel.Content = "HTML Color:";
            this._selectedHTMLColorLabel.Height = 21;
            this._selectedHTMLColorLabel.Width = 115;
            this._selectedHTMLColorLabel.Margin = new Thickness(60, 26, 0, 0);
            this._selectedHTMLColorLabel.HorizontalAlignment = HorizontalAlignment.Left;
            this._selectedHTMLColorLabel.VerticalAlignment = VerticalAlignment.Top;
            this._selectedHTMLColorLabel.FontFamily = new FontFamily("Verdana");
            this._selectedHTMLColorLabel.FontSize = 10;
            this._selectedHTMLColorLabel.HorizontalContentAlignment = HorizontalAlignment.Center;
            this._selectedHTMLColorLabel.VerticalContentAlignment = VerticalAlignment.Center;
            Grid.SetColumn(this._selectedHTMLColorLabel, 3);
            Grid.SetRow(this._selectedHTMLColorLabel, 0);
            this._mainGrid.Children.Add(this._selectedHTMLColorLabel);

            this._selectedHTMLColorText = new TextBox();
            this._selectedHTMLColorText.Name = "SelectedHTMLColorText";
            this._selectedHTMLColorText.Text = "FF0000";
            this._selectedHTMLColorText.Height = 21;
            this._selectedHTMLColorText.Width = 50;
            this._selectedHTMLColorText.Margin = new Thickness(95, 49, 0, 0);
            // Exactly six characters is the length OnSelectedHTMLColorText_KeyUp waits for before
            // it converts the text.
            this._selectedHTMLColorText.MaxLength = 6;
            this._selectedHTMLColorText.HorizontalAlignment = HorizontalAlignment.Left;
            this._selectedHTMLColorText.VerticalAlignment = VerticalAlignment.Top;
            this._selectedHTMLColorText.FontFamily = new FontFamily("Verdana");
            this._selectedHTMLColorText.FontSize = 10;
            this._selectedHTMLColorText.HorizontalContentAlignment = HorizontalAlignment.Center;
            this._selectedHTMLColorText.VerticalContentAlignment = VerticalAlignment.Center;
            Grid.SetColumn(this._selectedHTMLColorText, 3);
            Grid.SetRow(this._selectedHTMLColorText, 0);
            this._mainGrid.Children.Add(this._selectedHTMLColorText);

            this._imgLogo = new Image();
            // The logo is loaded through FillImageSource. If that load fails, the image simply
            // stays without a source.
            this.FillImageSource(ref this._imgLogo, Properties.Resources.WindowLogo);
            this._imgLogo.Width = 114;
            this._imgLogo.Height = 70;
            // The logo is aligned to the bottom of the row and lifted 120 units, which puts it
            // above the buttons.
            this._imgLogo.Margin = new Thickness(50, 0, 0, 120);
            this._imgLogo.HorizontalAlignment = HorizontalAlignment.Left;
            this._imgLogo.VerticalAlignment = VerticalAlignment.Bottom;
            Grid.SetColumn(this._imgLogo, 3);
            Grid.SetRow(this._imgLogo, 0);
            Grid.SetColumnSpan(this._imgLogo, 3);
            this._mainGrid.Children.Add(this._imgLogo);

            #endregion

            #region OK and Cancel buttons

            this._okButton = new Button();
            this._okButton.Name = "_okButton";
            this._okButton.Content = "Ok";
            this._okButton.Width = 80;
            this._okButton.Height = 20;
            // Both buttons are aligned to the bottom, 18 units up. OK sits at the left and Cancel
            // at the right, 18 units in from the edge.
            this._okButton.Margin = new Thickness(0, 0, 0, 18);
            this._okButton.HorizontalAlignment = HorizontalAlignment.Left;
            this._okButton.VerticalAlignment = VerticalAlignment.Bottom;
            this._okButton.FontFamily = new FontFamily("Verdana");
            this._okButton.FontSize = 10;
            this._okButton.HorizontalContentAlignment = HorizontalAlignment.Center;
            this._okButton.VerticalContentAlignment = VerticalAlignment.Center;
            Grid.SetColumn(this._okButton, 3);
            Grid.SetRow(this._okButton, 0);
            Grid.SetColumnSpan(this._okButton, 3);
            this._mainGrid.Children.Add(this._okButton);

            this._cancelButton = new Button();
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Content = "Cancel";
            this._cancelButton.Width = 80;
            this._cancelButton.Height = 20;
            this._cancelButton.Margin = new Thickness(0, 0, 18, 18);
            this._cancelButton.HorizontalAlignment = HorizontalAlignment.Right;
            this._cancelButton.VerticalAlignment = VerticalAlignment.Bottom;
            this._cancelButton.FontFamily = new FontFamily("Verdana");
            this._cancelButton.FontSize = 10;
            this._cancelButton.HorizontalContentAlignment = HorizontalAlignment.Center;
            this._cancelButton.VerticalContentAlignment = VerticalAlignment.Center;
            Grid.SetColumn(this._cancelButton, 3);
            Grid.SetRow(this._cancelButton, 0);
            Grid.SetColumnSpan(this._cancelButton, 3);
            this._mainGrid.Children.Add(this._cancelButton);

            #endregion           

            #endregion

            // Makes the grid the window's content. The squares are colored after this, but still
            // before the window can be shown.
            this.AddChild(this._mainGrid);
            this.ColorizeSquere();

            // These lists are checked on every key press by the PreviewKeyDown filters. Any key
            // missing from the relevant list is refused, including Ctrl+V in the R, G and B boxes,
            // since V is not in that list.
            this._numericKeys = new List<Key>();
            this._numericKeys.AddRange(new Key[] {
                 Key.NumPad0
                ,Key.NumPad1
                ,Key.NumPad2
                ,Key.NumPad3
                ,Key.NumPad4
                ,Key.NumPad5
                ,Key.NumPad6
                ,Key.NumPad7
                ,Key.NumPad8
                ,Key.NumPad9
                ,Key.Back
                ,Key.Delete
                ,Key.Tab
                ,Key.Home
                ,Key.End
                ,Key.Left
                ,Key.Right
                ,Key.D0
                ,Key.D1
                ,Key.D2
                ,Key.D3
                ,Key.D4
                ,Key.D5
                ,Key.D6
                ,Key.D7
                ,Key.D8
                ,Key.D9
            });

            this._hexaKeys = new List<Key>();
            this._hexaKeys.AddRange(new Key[] {
                 Key.NumPad0
                ,Key.NumPad1
                ,Key.NumPad2
                ,Key.NumPad3
                ,Key.NumPad4
                ,Key.NumPad5
                ,Key.NumPad6
                ,Key.NumPad7
                ,Key.NumPad8
                ,Key.NumPad9
                ,Key.A
                ,Key.B
                ,Key.C
                ,Key.D
                ,Key.E
                ,Key.F
                ,Key.Back
                ,Key.Delete
                ,Key.Tab
                ,Key.Home
                ,Key.End
                ,Key.Left
                ,Key.Right
                ,Key.D0
                ,Key.D1
                ,Key.D2
                ,Key.D3
                ,Key.D4
                ,Key.D5
                ,Key.D6
                ,Key.D7
                ,Key.D8
                ,Key.D9
            });

            this._invalidModifiersKeys = new List<Key>();
            this._invalidModifiersKeys.AddRange(new Key[] {
                Key.D0
                ,Key.D1
                ,Key.D2
                ,Key.D3
                ,Key.D4
                ,Key.D5
                ,Key.D6
                ,Key.D7
                ,Key.D8
                ,Key.D9
            });


            // The window starts hidden. The caller shows it, and closing it only hides it again.
            this.Visibility = System.Windows.Visibility.Hidden;
        }
        /// <summary>
        /// Turns the slider value into a ruler row and sets the ruler pixel in that row as the base
        /// hue. The top of the slider is 255, so the row is 255 minus the value: slider 255 gives
        /// row 0, which becomes row 1; slider 128 gives row 127; slider 0 gives row 255.
        /// </summary>
        private void CropRulerColor(Int16 Value)
        {
            Value = Convert.ToInt16(255 - Value);

            // Row 0 is never sampled. The lowest row used is 1.
            if (Value == 0)
            {
                Value = 1;
            }

            // Reads column 5 of the 20-wide ruler. The ruler is re-rendered on every call.
            Nullable<Color> Color = this.GetColor(5, Value, this._ruler);

            if (Color.HasValue)
            {
                this._squereOne.Fill = new SolidColorBrush(Color.Value);
            }
        }

        /// <summary>
        /// Takes the render size from ActualWidth and ActualHeight when the element is a Rectangle
        /// or a Canvas. For any other element type the size stays 0 by 0. The element must already
        /// have been laid out for the actual sizes to mean anything.
        /// </summary>
        private BitmapImage GetBitmapImage(UIElement Element)
        {
            Rectangle Rectangle = null;
            Canvas Canvas = null;
            BitmapImage BitmapImage = null;

            try
            {
                Rectangle = Element as Rectangle;
                Canvas = Element as Canvas;
                Size Size = new Size();

                if (Rectangle != null)
                {
                    Size.Width = Rectangle.ActualWidth;
                    Size.Height = Rectangle.ActualHeight;
                }

                if (Canvas != null)
                {
                    Size.Width = Canvas.ActualWidth;
                    Size.Height = Canvas.ActualHeight;
                }

                BitmapImage = GetBitmapImage(Element, Size);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return BitmapImage;
        }
        /// <summary>
        /// Renders the element to a bitmap at the given size, encodes it as PNG in memory, and
        /// decodes that into a BitmapImage. Every color sample goes through this whole path, once
        /// per mouse move or slider step.
        /// </summary>
        private BitmapImage GetBitmapImage(UIElement Element, Size Size)
        {
            MemoryStream MemoryStream = null;
            PngBitmapEncoder Encoder = null;
            RenderTargetBitmap Target = null;
            DrawingVisual Visual = null;
            DrawingContext DContext = null;
            VisualBrush Brush = null;
            BitmapImage BitmapImage = null;
           
            try
            {
                // Measure and Arrange at the given size run a layout pass before the descendant
                // bounds are read and before the element is painted through the brush.
                Element.Measure(Size);
                Element.Arrange(new Rect(Size));

                Rect Bounds = VisualTreeHelper.GetDescendantBounds(Element);
                Element.Measure(Size);
                Element.Arrange(new Rect(Size));
                // At 96 DPI one pixel equals one device-independent unit. That lets the
                // coordinates used in GetColor index pixels directly.
                Target = new RenderTargetBitmap(
                     Convert.ToInt32(Size.Width)
                    ,Convert.ToInt32(Size.Height)
                    ,96
                    ,96
                    ,PixelFormats.Pbgra32);                
                Visual = new DrawingVisual();
                DContext = Visual.RenderOpen();
                Brush = new VisualBrush(Element);
                // A VisualBrush of the element fills a rectangle of the descendant-bounds size,
                // starting at the origin of the target bitmap.
                DContext.DrawRectangle(Brush, null, new Rect(new Point(), Bounds.Size));
                DContext.Close();
                Target.Render(Visual);
                Encoder = new PngBitmapEncoder();
                Encoder.Frames.Add(BitmapFrame.Create(Target));
                MemoryStream = new MemoryStream();
                Encoder.Save(MemoryStream);
                // The stream is rewound so the BitmapImage decodes from the start of the PNG data.
                MemoryStream.Position = 0;
                BitmapImage = new BitmapImage();
                BitmapImage.BeginInit();
                BitmapImage.StreamSource = MemoryStream;
                BitmapImage.EndInit();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return BitmapImage;
        }
        /// <summary>
        /// Turns the coordinates into Int16 by formatting them to one decimal place with en-US, so
        /// the decimal separator is always '.'. It then keeps only the text before the '.'. The
        /// value is rounded to one decimal first and then cut toward zero. For example, 3.96
        /// becomes "4.0" and then 4, and -2.3 becomes "-2". A value outside the Int16 range makes
        /// Convert throw.
        /// </summary>
        private Nullable<Color> GetColor(double x, double y, UIElement Element)
        {
            string Text = null;
            CultureInfo Culture = null;
            Int16 XX = 0;
            Int16 YY = 0;

            try
            {
                Culture = new CultureInfo("en-US");

                Text = string.Format(Culture, "{0:0.0}", x);

                if (Text.Contains("."))
                {
                    Text = Text.Substring(0, Text.IndexOf("."));
                }

                XX = Convert.ToInt16(Text);

                Text = string.Format(Culture, "{0:0.0}", y);

                if (Text.Contains("."))
                {
                    Text = Text.Substring(0, Text.IndexOf("."));
                }

                YY = Convert.ToInt16(Text);

                return this.GetColor(XX, YY, Element);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Renders the element and reads a single pixel at (x, y). Only negative coordinates are
        /// clamped here. The callers keep x and y below the element's size: at most 239 and 242 for
        /// the canvas, and 5 and 255 for the ruler.
        /// </summary>
        private Nullable<Color> GetColor(Int16 x, Int16 y, UIElement Element)
        {
            Nullable<Color> Color = null;
            BitmapImage BitmapImage = null;

            try
            {
                BitmapImage = this.GetBitmapImage(Element);

                if (x < 0)
                {
                    x = 0;
                }

                if (y < 0)
                {
                    y = 0;
                }

                // Crops a 1 by 1 region and copies its four bytes, with a stride of 4.
                CroppedBitmap Image = new CroppedBitmap(BitmapImage, new System.Windows.Int32Rect(x, y, 1, 1));

                byte[] Data = new byte[4];
                Image.CopyPixels(Data, 4, 0);
                // Takes bytes 2, 1 and 0 as red, green and blue, reading the 32-bit pixel in blue,
                // green, red, alpha order. Alpha is dropped, so the result is always opaque.
                Color = System.Windows.Media.Color.FromRgb(Data[2], Data[1], Data[0]);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Color;
        }
        /// <summary>
        /// Connects the slider, the canvas mouse events, the key filters, the box sync handlers,
        /// and the close and button handlers. The constructor calls this last.
        /// </summary>
        private void MapEvents()
        {
            this._colorPoint.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.OnRulerValueChange);
            this._squereCanvasGeneral.MouseMove += new MouseEventHandler(this.OnSquereCanvasGeneral_MouseMove);
            this._squereCanvasGeneral.MouseDown += new MouseButtonEventHandler(this.OnSquereCanvasGeneral_MouseDown);
            // For each key, PreviewKeyDown runs before PreviewTextInput. So the key filter can
            // refuse a key before OnMaximum_TextChanged has to parse the resulting text.
            this._selectedColorTextR.PreviewKeyDown += new KeyEventHandler(this.OnJustNumbers_PreviewKeyDown);
            this._selectedColorTextG.PreviewKeyDown += new KeyEventHandler(this.OnJustNumbers_PreviewKeyDown);
            this._selectedColorTextB.PreviewKeyDown += new KeyEventHandler(this.OnJustNumbers_PreviewKeyDown);
            this._selectedHTMLColorText.PreviewKeyDown += new KeyEventHandler(this.OnJustHexa_PreviewKeyDown);
            // KeyUp only fires for keyboard input. So when a handler sets Text in code, this
            // handler does not run, and the boxes cannot update each other in a loop.
            this._selectedHTMLColorText.KeyUp += new KeyEventHandler(this.OnSelectedHTMLColorText_KeyUp);
            this._selectedColorTextR.KeyUp += new KeyEventHandler(this.OnRGB_KeyUp);
            this._selectedColorTextG.KeyUp += new KeyEventHandler(this.OnRGB_KeyUp);
            this._selectedColorTextB.KeyUp += new KeyEventHandler(this.OnRGB_KeyUp);
            this._selectedColorTextR.PreviewTextInput += new TextCompositionEventHandler(this.OnMaximum_TextChanged);
            this._selectedColorTextG.PreviewTextInput += new TextCompositionEventHandler(this.OnMaximum_TextChanged);
            this._selectedColorTextB.PreviewTextInput += new TextCompositionEventHandler(this.OnMaximum_TextChanged);
            this.Closing += new CancelEventHandler(this.OnFormClosing);
            this._cancelButton.Click += new RoutedEventHandler(this.OnCancelButtonClick);
            this._okButton.Click += new RoutedEventHandler(this.OnOkButtonClick);

        }
        /// <summary>
        /// Samples the rendered canvas just beside the selector. It writes the color into R, G and
        /// B as decimal, into the hex box, and into the swatch. It has to run after the selector's
        /// Margin and the base hue are both current.
        /// </summary>
        private void UpdateColorbaseOnSquereCanvasGeneral()
        {
            Nullable<Color> Color = null;

            try
            {
                // The sample point is 5 units left of and 2 units above the ellipse's top-left
                // corner, which is outside the 11 by 11 ellipse, so the marker's own stroke is not
                // read. UpdateEllipseSelectorLocation sets the Margin to the mouse position
                // shifted by (-5, +2), so the sample lands 10 units left of the pointer, at the
                // same height.
                Color = this.GetColor(
                    this._ellipseSelector.Margin.Left - 5
                    , this._ellipseSelector.Margin.Top - 2
                    , this._squereCanvasGeneral);

                if (Color.HasValue)
                {
                    this._selectedColorTextR.Text = Color.Value.R.ToString();
                    this._selectedColorTextG.Text = Color.Value.G.ToString();
                    this._selectedColorTextB.Text = Color.Value.B.ToString();
                    // X2 gives two uppercase hex digits per channel. For example, R 10, G 200, B
                    // 255 gives "0AC8FF".
                    this._selectedHTMLColorText.Text =
                        Color.Value.R.ToString("X2") +
                        Color.Value.G.ToString("X2") +
                        Color.Value.B.ToString("X2");
                    this._selectedColorRectangle.Fill = new SolidColorBrush(Color.Value);
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Moves the selector to follow the mouse inside the canvas. The mouse position is shifted,
        /// cut to whole units, and clamped, and the ellipse's stroke is switched so it stays
        /// visible against the darker lower area.
        /// </summary>
        private void UpdateEllipseSelectorLocation()
        {
            Point Point = new Point();
            string Text = null;
            CultureInfo Culture = null;
            int X = 0;
            int Y = 0;

            try
            {
                Point = Mouse.GetPosition(this._squereCanvasGeneral);
                Culture = new CultureInfo("en-US");
                // Shifts the pointer by (-5, +2) before the Margin is set.
                // UpdateColorbaseOnSquereCanvasGeneral takes that shift off again, so the sampled
                // point is 10 units left of the pointer at the pointer's height.
                Point.Y += 2;
                Point.X -= 5;

                // Cuts the value to a whole number in the same way as GetColor. For example, a
                // pointer at (100.7, 50.2) gives X 95 and Y 52, and the sample is taken at (90,
                // 50).
                Text = string.Format(Culture, "{0:0.0}", Point.X);

                if (Text.Contains("."))
                {
                    Text = Text.Substring(0, Text.IndexOf("."));
                }

                X = Convert.ToInt32(Text);

                Text = string.Format(Culture, "{0:0.0}", Point.Y);

                if (Text.Contains("."))
                {
                    Text = Text.Substring(0, Text.IndexOf("."));
                }

                Y = Convert.ToInt32(Text);

                // Keeps X between -5 and 244 and Y between -2 and 244. With those limits, the
                // sample point always falls within 0 to 239 and 0 to 242, inside the 256-unit
                // canvas.
                if (X < -5)
                {
                    X = -5;
                }

                if (Y < -2)
                {
                    Y = -2;
                }

                if (X > 244)
                {
                    X = 244;
                }

                if (Y > 244)
                {
                    Y = 244;
                }

                // Below Y 200 the black fade is heavy, so the stroke switches to white there and
                // stays black above.
                if (Y > 200)
                {
                    this._ellipseSelector.Stroke = Brushes.White;
                }
                else
                {
                    this._ellipseSelector.Stroke = Brushes.Black;
                }

                this._ellipseSelector.Margin = new Thickness(X, Y, 0, 0);            
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        //EventsCall

        private void OnOkButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The color falls back to Transparent only when Fill is null. Otherwise the cast
            // assumes a SolidColorBrush, which is the only kind of brush this class puts on the
            // swatch.
            Color Color = Colors.Transparent;

            if (this._selectedColorRectangle.Fill != null)
            {
                Color = ((SolidColorBrush)this._selectedColorRectangle.Fill).Color;
            }

            // Close is cancelled by OnFormClosing, so the window is already hidden, but still
            // alive, by the time subscribers get the color.
            this.Close();

            if (this.OnColorSelectionChange != null)
            {
                this.OnColorSelectionChange(this, Color);
            }
        }
        private void OnCancelButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Hides the window through OnFormClosing without raising OnColorSelectionChange. The
            // current selection stays in place for the next time the window is shown.
            this.Close();
        }
        private void OnFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every close request is cancelled, including the title-bar button and the Close calls
            // in this class. The window is only hidden, so its state lasts across showings.
            e.Cancel = true;
            this.Visibility = System.Windows.Visibility.Hidden;
        }
        /// <summary>
        /// Cuts the slider's double value to a whole number with the same one-decimal, en-US rule
        /// used in GetColor. For example, 127.96 becomes "128.0" and then 128. That number sets the
        /// base hue, and then the selected color is re-sampled.
        /// </summary>
        private void OnRulerValueChange(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            string Text = null;
            CultureInfo Culture = null;

            try
            {
                Culture = new CultureInfo("en-US");

                Text = string.Format(Culture, "{0:0.0}", e.NewValue);

                if (Text.Contains("."))
                {
                    Text = Text.Substring(0, Text.IndexOf("."));
                }

                // The order matters here: the new hue has to be on the bottom square before the
                // canvas is rendered and sampled. Otherwise the boxes would show the color from
                // the old hue.
                this.CropRulerColor(Convert.ToInt16(Text));
                this.UpdateColorbaseOnSquereCanvasGeneral();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Only drags with the left button pressed move the selector. Plain mouse movement changes
        /// nothing.
        /// </summary>
        private void OnSquereCanvasGeneral_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.UpdateEllipseSelectorLocation();
                this.UpdateColorbaseOnSquereCanvasGeneral();
            }
        }
        /// <summary>
        /// Any mouse button moves the selector and picks the color under it.
        /// </summary>
        private void OnSquereCanvasGeneral_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.UpdateEllipseSelectorLocation();
            this.UpdateColorbaseOnSquereCanvasGeneral();
        }
        /// <summary>
        /// Marks a key as handled (refused) unless it is in the numeric list. A top-row digit
        /// pressed with Shift as the only modifier is also refused. Number-pad digits with Shift
        /// are still accepted.
        /// </summary>
        private void OnJustNumbers_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (this._numericKeys.Exists(item => item == e.Key))
            {
                // The check is for Shift exactly. Combinations such as Ctrl+Shift plus a digit do
                // not match it, so they are accepted here.
                if ((e.KeyboardDevice.Modifiers == ModifierKeys.Shift) &&
                    (this._invalidModifiersKeys.Exists(item => item == e.Key)))
                {
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            }
            else
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Works the same way as OnJustNumbers_PreviewKeyDown, but checks the hex list, so A to F
        /// are accepted as well. Shift with a letter is accepted, so upper-case letters can be
        /// typed.
        /// </summary>
        private void OnJustHexa_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (this._hexaKeys.Exists(item => item == e.Key))
            {
                if ((e.KeyboardDevice.Modifiers == ModifierKeys.Shift) &&
                    (this._invalidModifiersKeys.Exists(item => item == e.Key)))
                {
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            }
            else
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Rejects a character if the text with it inserted at the caret, replacing any selection,
        /// would exceed 255.
        /// For example, "25" plus "6" gives 256 and is refused, while "25" plus "5" is allowed.
        /// </summary>
        private void OnMaximum_TextChanged(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Convert.ToInt64 throws on text that is not a number, so this handler depends on the
            // PreviewKeyDown filter having let only digits through. Example: text "199" with "99"
            // selected (start 1, length 2) and "5" typed gives "15", which is accepted; "9" typed
            // at the end of "99" gives "999", which is refused.
            if (Convert.ToInt64(((TextBox)sender).Text.Remove(((TextBox)sender).SelectionStart, ((TextBox)sender).SelectionLength).Insert(((TextBox)sender).SelectionStart, e.Text)) > 255)
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }
        /// <summary>
        /// Rebuilds the color from the three boxes whenever at least one of them holds text. It
        /// then updates the hex box and the swatch. The slider and the ellipse are not moved, so
        /// the square keeps its current hue. If all three boxes are empty, nothing changes.
        /// </summary>
        private void OnRGB_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ((this._selectedColorTextR.Text.Trim().Length > 0) ||
                    (this._selectedColorTextG.Text.Trim().Length > 0) ||
                    (this._selectedColorTextB.Text.Trim().Length > 0))
            {
                byte bR = 0;
                byte bG = 0;
                byte bB = 0;

                try
                {
                    // An empty box counts as 0. If parsing fails, the exception is swallowed and
                    // the channel stays at 0.
                    bR = this._selectedColorTextR.Text.Trim().Length > 0
                        ? Convert.ToByte(this._selectedColorTextR.Text)
                        : Convert.ToByte("0");
                }
                catch (Exception)
                {
                }

                try
                {
                    bG = this._selectedColorTextG.Text.Trim().Length > 0
                        ? Convert.ToByte(this._selectedColorTextG.Text)
                        : Convert.ToByte("0");
                }
                catch (Exception)
                {
                }

                try
                {
                    bB = this._selectedColorTextB.Text.Trim().Length > 0
                        ? Convert.ToByte(this._selectedColorTextB.Text)
                        : Convert.ToByte("0");
                }
                catch (Exception)
                {
                }

                // Example: R "255", G empty and B "16" give the hex text "FF0010".
                Color Color = Color.FromRgb(bR, bG, bB);

                this._selectedHTMLColorText.Text = Color.R.ToString("X2") + Color.G.ToString("X2") + Color.B.ToString("X2");
                this._selectedColorRectangle.Fill = new SolidColorBrush(Color);
            }
        }
        /// <summary>
        /// Converts the hex box only when its trimmed text has exactly six characters. Shorter text
        /// leaves the other boxes and the swatch as they were.
        /// </summary>
        private void OnSelectedHTMLColorText_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (this._selectedHTMLColorText.Text.Trim().Length == 6)
            {
                try
                {
                    // Adding '#' makes a #RRGGBB string, which ColorConverter turns into an opaque
                    // color. For example, "00FF80" gives R 0, G 255, B 128. Text that does not
                    // parse throws FormatException, which is swallowed, so nothing changes.
                    Color Color = (Color)ColorConverter.ConvertFromString("#" + this._selectedHTMLColorText.Text.Trim());

                    this._selectedColorTextR.Text = Color.R.ToString();
                    this._selectedColorTextG.Text = Color.G.ToString();
                    this._selectedColorTextB.Text = Color.B.ToString();
                    this._selectedColorRectangle.Fill = new SolidColorBrush(Color);
                }
                catch (FormatException)
                {
                }
            }
        }

        /// <summary>
        /// Converts a System.Drawing bitmap into a WPF image source by saving it as PNG into memory
        /// and decoding that. Any exception is swallowed, and the Image keeps its previous Source.
        /// </summary>
        private void FillImageSource(ref Image Image, System.Drawing.Bitmap Source)
        {
            MemoryStream MS = null;
            BitmapImage BI = null;

            try
            {                
                MS = new MemoryStream();
                Source.Save(MS, System.Drawing.Imaging.ImageFormat.Png);
                MS.Position = 0;
                BI = new BitmapImage();
                BI.BeginInit();
                BI.StreamSource = MS;
                // OnLoad decodes the whole image during EndInit, so the image does not keep
                // reading from the stream after that.
                BI.CacheOption = BitmapCacheOption.OnLoad;                
                BI.EndInit();
                Image.Source = BI;
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
