/*
 * Provides a WPF user control that shows a swatch of the chosen color and opens a separate
 * ColorSelectorWindow when clicked, passing that window's choice back as SelectedColor and through
 * the OnColorSelectionChange event. The constructor creates the window once and subscribes to its
 * event, and the long run of ColorPickerWindow* properties hands every get and set straight to
 * that window, so styling set on the control lands on the window. Transparent stands for "no
 * color": UpdateSelectedColor switches between an empty canvas and a filled rectangle with a clean
 * button. Mouse and focus handlers recolor the border and cursor, and a flag set while the pointer
 * is over the clean button keeps a click there from also opening the window.
 */
using System.Windows.Controls;
using MireRex.WPF.Controls.Properties;
using System.Windows.Media.Imaging;
using System.ComponentModel;


namespace MireRex.WPF.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Input;

    /// <summary>
    /// Spherical Color Picker.
    /// </summary>
    public partial class SphericalColorPicker : UserControl, IColorPicker, IDisposable
    {
        #region << Variables >>
        /// <summary>
        /// Set only by Dispose and read through IsDisposed, so a second Dispose call skips the
        /// whole body.
        /// </summary>
        bool _isDisposed = false;

        /// <summary>
        /// When false, OnFocus and OutFocus leave MainObjet's stroke alone but still switch the
        /// cursor.
        /// </summary>
        bool _focusColorActive = true;
        /// <summary>
        /// Stroke color applied by OutFocus when the mouse leaves or focus is lost, provided
        /// _focusColorActive is true.
        /// </summary>
        Color _outBorderColor = Colors.Black;
        /// <summary>
        /// Stroke color applied by OnFocus on mouse enter or got-focus, provided _focusColorActive
        /// is true.
        /// </summary>
        Color _overBorderColor = Color.FromRgb(255, 255, 175);
        /// <summary>
        /// Transparent is the "nothing selected" marker that UpdateSelectedColor tests for; the
        /// constructor does not call UpdateSelectedColor, so the canvases start with whatever
        /// visibility the XAML gives them.
        /// </summary>
        Color _selectedColor = Colors.Transparent;

        /// <summary>
        /// Created once in the constructor and kept for the control's lifetime; every
        /// ColorPickerWindow* property reads and writes through this reference, and OnMouseDown
        /// shows it.
        /// </summary>
        ColorSelectorWindow _colorSelectorWindow = null;

        /// <summary>
        /// True while the pointer is over the clean button or its X mark and the clean canvas is
        /// visible; OnMouseDown checks it so that a click meant to clear the color does not also
        /// open the selector window.
        /// </summary>
        bool _mouseOverCleanButton = false;
        #endregion

        #region << Public Events >>
        /// <summary>
        /// Raised only from OnWindowColorSelectionChange, with this control as sender, after
        /// SelectedColor has been updated; setting SelectedColor in code or clearing it with the
        /// clean button does not raise it.
        /// </summary>
        public event ColorSelectedEventHandler OnColorSelectionChange;
        #endregion

        #region << Public Properties >>
        /// <summary>
        /// Description and Category come from System.ComponentModel and group the property in a
        /// designer's property grid; they have no effect at run time.
        /// </summary>
        [Description("Indicates if the Color Picker border will change the appearance when focused.")]
        [Category("Appearance")]
        public bool FocusColorActive
        {
            get { return _focusColorActive; }
            set { _focusColorActive = value; }
        }

        [Description("Indicates whether the Color Picker Window has a task bar button.")]
        [Category("Color Picker Window - Behavior")]
        public bool ColorPickerWindowShowInTaskbar
        {
            // Pure pass-through: the control stores nothing for this or any other
            // ColorPickerWindow* property, so a read returns whatever the window currently holds,
            // including changes the window makes to itself.
            get { return _colorSelectorWindow.ShowInTaskbar; }
            set { _colorSelectorWindow.ShowInTaskbar = value; }
        }

        [Description("Indicates whether the Color Picker Window appears in the topmost z-order.")]
        [Category("Color Picker Window - Behavior")]
        public bool ColorPickerWindowTopmost
        {
            // Forwards to Window.Topmost on the selector window, so it applies the next time the
            // window is shown as well as while it is open.
            get { return _colorSelectorWindow.Topmost; }
            set { _colorSelectorWindow.Topmost = value; }
        }

        [Description("Color of the Border when it is on Focus.")]
        [Category("Appearance")]
        public System.Windows.Media.Color OverBorderColor
        {
            get { return _overBorderColor; }
            set { _overBorderColor = value; }
        }

        [Description("Color of the Border when it is not on Focus.")]
        [Category("Appearance")]
        public System.Windows.Media.Color OutBorderColor
        {
            get { return _outBorderColor; }
            set { _outBorderColor = value; }
        }

        [Description("Selected Color.")]
        [Category("Color Picker Window - Selection")]
        public System.Windows.Media.Color SelectedColor
        {
            get { return _selectedColor; }
            set 
            { 
                // The field is stored before UpdateSelectedColor runs because that method reads
                // _selectedColor rather than taking the value as an argument.
                _selectedColor = value;
                // Refreshes the swatch and clean button on every set, even when the value is
                // unchanged; no event is raised here.
                UpdateSelectedColor();
            }
        }

        [Description("Color Picker Window Background Brush.")]
        [Category("Color Picker Window - Texts")]
        public System.Windows.Media.Brush ColorPickerWindowBackgroundBrush
        {
            // Brush for the selector window's panel background; a null or changed brush is handled
            // entirely by the window.
            get { return _colorSelectorWindow.PanelBackgroundBrush; }
            set { _colorSelectorWindow.PanelBackgroundBrush = value; }
        }

        [Description("Color Picker Window Selected Color Label Text.")]
        [Category("Color Picker Window - Texts")]
        public string ColorPickerWindowSelectedColorText
        {
            // Label texts on the selector window; the control neither validates nor keeps a copy
            // of these strings.
            get { return _colorSelectorWindow.SelectedColorText; }
            set { _colorSelectorWindow.SelectedColorText = value; }
        }

        [Description("Color Picker Window Selected HTML Color Label Text.")]
        [Category("Color Picker Window - Texts")]
        public string ColorPickerWindowSelectedHTMLColorText
        {
            get { return _colorSelectorWindow.SelectedHTMLColorText; }
            set { _colorSelectorWindow.SelectedHTMLColorText = value; }
        }

        [Description("Color Picker Window Title.")]
        [Category("Color Picker Window - Texts")]
        public string ColorPickerWindowTitle
        {
            // Maps to the selector window's own Title, which is the caption shown in its title bar
            // and on a taskbar button when ColorPickerWindowShowInTaskbar is true.
            get { return _colorSelectorWindow.Title; }
            set { _colorSelectorWindow.Title = value; }
        }

        [Description("Color Picker Window TextBox R Border Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxRBorderBrush
        {
            // The R, G and B text boxes each have their own border and background brush pair, so
            // styling one channel leaves the other two unchanged.
            get { return _colorSelectorWindow.TextBoxRBorderBrush; }
            set { _colorSelectorWindow.TextBoxRBorderBrush = value; }
        }

        [Description("Color Picker Window TextBox G Border Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxGBorderBrush
        {
            get { return _colorSelectorWindow.TextBoxGBorderBrush; }
            set { _colorSelectorWindow.TextBoxGBorderBrush = value; }
        }

        [Description("Color Picker Window TextBox B Border Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxBBorderBrush
        {
            get { return _colorSelectorWindow.TextBoxBBorderBrush; }
            set { _colorSelectorWindow.TextBoxBBorderBrush = value; }
        }

        [Description("Color Picker Window TextBox R Background Brush.")]
        [Category("Color Picker Window - Background Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxRBackgroundBrush
        {
            get { return _colorSelectorWindow.TextBoxRBackgroundBrush; }
            set { _colorSelectorWindow.TextBoxRBackgroundBrush = value; }
        }

        [Description("Color Picker Window TextBox G Background Brush.")]
        [Category("Color Picker Window - Background Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxGBackgroundBrush
        {
            get { return _colorSelectorWindow.TextBoxGBackgroundBrush; }
            set { _colorSelectorWindow.TextBoxGBackgroundBrush = value; }
        }

        [Description("Color Picker Window TextBox B Background Brush.")]
        [Category("Color Picker Window - Background Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxBBackgroundBrush
        {
            get { return _colorSelectorWindow.TextBoxBBackgroundBrush; }
            set { _colorSelectorWindow.TextBoxBBackgroundBrush = value; }
        }

        [Description("Color Picker Window TextBox HTML Color Border Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxHTMLColorBorderBrush
        {
            // The HTML color text box is styled separately from the three channel boxes, with its
            // own border, background, font and alignment properties.
            get { return _colorSelectorWindow.TextBoxHTMLColorBorderBrush; }
            set { _colorSelectorWindow.TextBoxHTMLColorBorderBrush = value; }
        }

        [Description("Color Picker Window TextBox HTML Color Background Brush.")]
        [Category("Color Picker Window - Background Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxHTMLColorBackgroundBrush
        {
            get { return _colorSelectorWindow.TextBoxHTMLColorBackgroundBrush; }
            set { _colorSelectorWindow.TextBoxHTMLColorBackgroundBrush = value; }
        }

        [Description("Color Picker Window Ok Button Text.")]
        [Category("Color Picker Window - Texts")]
        public string ColorPickerWindowOkButtonText
        {
            // Button captions on the selector window; the Ok and Cancel buttons each have their
            // own text, brushes, font and alignments.
            get { return _colorSelectorWindow.OkButtonText; }
            set { _colorSelectorWindow.OkButtonText = value; }
        }

        [Description("Color Picker Window Cancel Button Text.")]
        [Category("Color Picker Window - Texts")]
        public string ColorPickerWindowCancelButtonText
        {
            get { return _colorSelectorWindow.CancelButtonText; }
            set { _colorSelectorWindow.CancelButtonText = value; }
        }

        [Description("Color Picker Window Ok Button Background Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowOkButtonBackgroundBrush
        {
            get { return _colorSelectorWindow.OkButtonBackgroundBrush; }
            set { _colorSelectorWindow.OkButtonBackgroundBrush = value; }
        }

        [Description("Color Picker Window Cancel Button Background Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowCancelButtonBackgroundBrush
        {
            get { return _colorSelectorWindow.CancelButtonBackgroundBrush; }
            set { _colorSelectorWindow.CancelButtonBackgroundBrush = value; }
        }

        [Description("Color Picker Window Ok Button Border Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowOkButtonBorderBrush
        {
            get { return _colorSelectorWindow.OkButtonBorderBrush; }
            set { _colorSelectorWindow.OkButtonBorderBrush = value; }
        }

        [Description("Color Picker Window Cancel Button Border Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowCancelButtonBorderBrush
        {
            get { return _colorSelectorWindow.CancelButtonBorderBrush; }
            set { _colorSelectorWindow.CancelButtonBorderBrush = value; }
        }

        [Description("Color Picker Window Selected Color Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowSelectedColorFontFamily
        {
            // Font families are WPF FontFamily objects handed to the window as given; the R, G and
            // B boxes and their labels each take a separate family.
            get { return _colorSelectorWindow.SelectedColorFontFamily; }
            set { _colorSelectorWindow.SelectedColorFontFamily = value; }
        }

        [Description("Color Picker Window Label HTML Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowSelectedHTMLColorFontFamily
        {
            get { return _colorSelectorWindow.SelectedHTMLColorFontFamily; }
            set { _colorSelectorWindow.SelectedHTMLColorFontFamily = value; }
        }

        [Description("Color Picker Window Text Box R Color Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowTextBoxRFontFamily
        {
            get { return _colorSelectorWindow.TextBoxRFontFamily; }
            set { _colorSelectorWindow.TextBoxRFontFamily = value; }
        }

        [Description("Color Picker Window Label R Color Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowTextBoxRLabelFontFamily
        {
            get { return _colorSelectorWindow.TextBoxRLabelFontFamily; }
            set { _colorSelectorWindow.TextBoxRLabelFontFamily = value; }
        }

        [Description("Color Picker Window Text Box G Color Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowTextBoxGFontFamily
        {
            get { return _colorSelectorWindow.TextBoxGFontFamily; }
            set { _colorSelectorWindow.TextBoxGFontFamily = value; }
        }

        [Description("Color Picker Window Label G Color Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowTextBoxGLabelFontFamily
        {
            get { return _colorSelectorWindow.TextBoxGLabelFontFamily; }
            set { _colorSelectorWindow.TextBoxGLabelFontFamily = value; }
        }

        [Description("Color Picker Window Text Box B Color Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowTextBoxBFontFamily
        {
            get { return _colorSelectorWindow.TextBoxBFontFamily; }
            set { _colorSelectorWindow.TextBoxBFontFamily = value; }
        }

        [Description("Color Picker Window Label B Color Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowTextBoxBLabelFontFamily
        {
            get { return _colorSelectorWindow.TextBoxBLabelFontFamily; }
            set { _colorSelectorWindow.TextBoxBLabelFontFamily = value; }
        }

        [Description("Color Picker Window Text Box HTML Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowTextBoxHTMLFontFamily
        {
            get { return _colorSelectorWindow.TextBoxHTMLFontFamily; }
            set { _colorSelectorWindow.TextBoxHTMLFontFamily = value; }
        }

        [Description("Color Picker Window Ok Button Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowOkButtonFontFamily
        {
            get { return _colorSelectorWindow.OkButtonFontFamily; }
            set { _colorSelectorWindow.OkButtonFontFamily = value; }
        }

        [Description("Color Picker Window Cancel Button Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowCancelButtonFontFamily
        {
            get { return _colorSelectorWindow.CancelButtonFontFamily; }
            set { _colorSelectorWindow.CancelButtonFontFamily = value; }
        }

        [Description("Color Picker Window Selected Color Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowSelectedColorFontSize
        {
            // Font sizes are doubles in device-independent units, passed to the window unchanged
            // with no range check on this side.
            get { return _colorSelectorWindow.SelectedColorFontSize; }
            set { _colorSelectorWindow.SelectedColorFontSize = value; }
        }

        [Description("Color Picker Window Label HTML Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowSelectedHTMLColorFontSize
        {
            get { return _colorSelectorWindow.SelectedHTMLColorFontSize; }
            set { _colorSelectorWindow.SelectedHTMLColorFontSize = value; }
        }

        [Description("Color Picker Window Text Box R Color Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowTextBoxRFontSize
        {
            get { return _colorSelectorWindow.TextBoxRFontSize; }
            set { _colorSelectorWindow.TextBoxRFontSize = value; }
        }

        [Description("Color Picker Window Label R Color Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowTextBoxRLabelFontSize
        {
            get { return _colorSelectorWindow.TextBoxRLabelFontSize; }
            set { _colorSelectorWindow.TextBoxRLabelFontSize = value; }
        }

        [Description("Color Picker Window Text Box G Color Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowTextBoxGFontSize
        {
            get { return _colorSelectorWindow.TextBoxGFontSize; }
            set { _colorSelectorWindow.TextBoxGFontSize = value; }
        }

        [Description("Color Picker Window Label G Color Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowTextBoxGLabelFontSize
        {
            get { return _colorSelectorWindow.TextBoxGLabelFontSize; }
            set { _colorSelectorWindow.TextBoxGLabelFontSize = value; }
        }

        [Description("Color Picker Window Text Box B Color Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowTextBoxBFontSize
        {
            get { return _colorSelectorWindow.TextBoxBFontSize; }
            set { _colorSelectorWindow.TextBoxBFontSize = value; }
        }

        [Description("Color Picker Window Label B Color Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowTextBoxBLabelFontSize
        {
            get { return _colorSelectorWindow.TextBoxBLabelFontSize; }
            set { _colorSelectorWindow.TextBoxBLabelFontSize = value; }
        }

        [Description("Color Picker Window Text Box HTML Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowTextBoxHTMLFontSize
        {
            get { return _colorSelectorWindow.TextBoxHTMLFontSize; }
            set { _colorSelectorWindow.TextBoxHTMLFontSize = value; }
        }

        [Description("Color Picker Window Ok Button Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowOkButtonFontSize
        {
            get { return _colorSelectorWindow.OkButtonFontSize; }
            set { _colorSelectorWindow.OkButtonFontSize = value; }
        }

        [Description("Color Picker Window Cancel Button Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowCancelButtonFontSize
        {
            get { return _colorSelectorWindow.CancelButtonFontSize; }
            set { _colorSelectorWindow.CancelButtonFontSize = value; }
        }

        [Description("Color Picker Window Selected Color Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowSelectedColorContentHorizontalAlignment
        {
            // Horizontal content alignments for the window's labels, text boxes and buttons; each
            // element is set on its own.
            get { return _colorSelectorWindow.SelectedColorContentHorizontalAlignment; }
            set { _colorSelectorWindow.SelectedColorContentHorizontalAlignment = value; }
        }

        [Description("Color Picker Window Label HTML Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowSelectedHTMLColorContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.SelectedHTMLColorContentHorizontalAlignment; }
            set { _colorSelectorWindow.SelectedHTMLColorContentHorizontalAlignment = value; }
        }

        [Description("Color Picker Window Text Box R Color Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowTextBoxRContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.TextBoxRContentHorizontalAlignment; }
            set { _colorSelectorWindow.TextBoxRContentHorizontalAlignment = value; }
        }

        [Description("Color Picker Window Label R Color Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowTextBoxRLabelContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.TextBoxRLabelContentHorizontalAlignment; }
            set { _colorSelectorWindow.TextBoxRLabelContentHorizontalAlignment = value; }
        }

        [Description("Color Picker Window Text Box G Color Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowTextBoxGContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.TextBoxGContentHorizontalAlignment; }
            set { _colorSelectorWindow.TextBoxGContentHorizontalAlignment = value; }
        }

        [Description("Color Picker Window Label G Color Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowTextBoxGLabelContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.TextBoxGLabelContentHorizontalAlignment; }
            set { _colorSelectorWindow.TextBoxGLabelContentHorizontalAlignment = value; }
        }

        [Description("Color Picker Window Text Box B Color Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowTextBoxBContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.TextBoxBContentHorizontalAlignment; }
            set { _colorSelectorWindow.TextBoxBContentHorizontalAlignment = value; }
        }

        [Description("Color Picker Window Label B Color Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowTextBoxBLabelContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.TextBoxBLabelContentHorizontalAlignment; }
            set { _colorSelectorWindow.TextBoxBLabelContentHorizontalAlignment = value; }
        }

        [Description("Color Picker Window Text Box HTML Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowTextBoxHTMLContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.TextBoxHTMLContentHorizontalAlignment; }
            set { _colorSelectorWindow.TextBoxHTMLContentHorizontalAlignment = value; }
        }

        [Description("Color Picker Window Ok Button Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignmentss")]
        public System.Windows.HorizontalAlignment ColorPickerWindowOkButtonContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.OkButtonContentHorizontalAlignment; }
            set { _colorSelectorWindow.OkButtonContentHorizontalAlignment = value; }
        }

        [Description("Color Picker Window Cancel Button Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowCancelButtonContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.CancelButtonContentHorizontalAlignment; }
            set { _colorSelectorWindow.CancelButtonContentHorizontalAlignment = value; }
        }

        [Description("Color Picker Window Selected Color Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowSelectedColorContentVerticalAlignment
        {
            // Vertical content alignments follow the same per-element layout as the horizontal
            // ones above.
            get { return _colorSelectorWindow.SelectedColorContentVerticalAlignment; }
            set { _colorSelectorWindow.SelectedColorContentVerticalAlignment = value; }
        }

        [Description("Color Picker Window Label HTML Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowSelectedHTMLColorContentVerticalAlignment
        {
            get { return _colorSelectorWindow.SelectedHTMLColorContentVerticalAlignment; }
            set { _colorSelectorWindow.SelectedHTMLColorContentVerticalAlignment = value; }
        }

        [Description("Color Picker Window Text Box R Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowTextBoxRContentVerticalAlignment
        {
            get { return _colorSelectorWindow.TextBoxRContentVerticalAlignment; }
            set { _colorSelectorWindow.TextBoxRContentVerticalAlignment = value; }
        }

        [Description("Color Picker Window Label R Color Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowTextBoxRLabelContentVerticalAlignment
        {
            get { return _colorSelectorWindow.TextBoxRLabelContentVerticalAlignment; }
            set { _colorSelectorWindow.TextBoxRLabelContentVerticalAlignment = value; }
        }

        [Description("Color Picker Window Text Box G Color Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowTextBoxGContentVerticalAlignment
        {
            get { return _colorSelectorWindow.TextBoxGContentVerticalAlignment; }
            set { _colorSelectorWindow.TextBoxGContentVerticalAlignment = value; }
        }

        [Description("Color Picker Window Label G Color Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowTextBoxGLabelContentVerticalAlignment
        {
            get { return _colorSelectorWindow.TextBoxGLabelContentVerticalAlignment; }
            set { _colorSelectorWindow.TextBoxGLabelContentVerticalAlignment = value; }
        }

        [Description("Color Picker Window Text Box B Color Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowTextBoxBContentVerticalAlignment
        {
            get { return _colorSelectorWindow.TextBoxBContentVerticalAlignment; }
            set { _colorSelectorWindow.TextBoxBContentVerticalAlignment = value; }
        }

        [Description("Color Picker Window Label B Color Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowTextBoxBLabelContentVerticalAlignment
        {
            get { return _colorSelectorWindow.TextBoxBLabelContentVerticalAlignment; }
            set { _colorSelectorWindow.TextBoxBLabelContentVerticalAlignment = value; }
        }

        [Description("Color Picker Window Text Box HTML Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowTextBoxHTMLContentVerticalAlignment
        {
            get { return _colorSelectorWindow.TextBoxHTMLContentVerticalAlignment; }
            set { _colorSelectorWindow.TextBoxHTMLContentVerticalAlignment = value; }
        }

        [Description("Color Picker Window Ok Button Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowOkButtonContentVerticalAlignment
        {
            get { return _colorSelectorWindow.OkButtonContentVerticalAlignment; }
            set { _colorSelectorWindow.OkButtonContentVerticalAlignment = value; }
        }

        [Description("Color Picker Window Cancel Button Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowCancelButtonContentVerticalAlignment
        {
            get { return _colorSelectorWindow.CancelButtonContentVerticalAlignment; }
            set { _colorSelectorWindow.CancelButtonContentVerticalAlignment = value; }
        }

        /// <summary>
        /// Read-only view of _isDisposed; nothing else in the control consults it apart from
        /// Dispose.
        /// </summary>
        public bool IsDisposed
        {
            get { return _isDisposed; }
        }
        #endregion

        #region << Constructors >>
        /// <summary>
        /// Spherical color picker constructor.
        /// </summary>
        public SphericalColorPicker()
        {
            // Must run first: it builds the named XAML elements (imgSelector, cleanButton, cleanX,
            // the canvases, MainObjet) that FillImageSource, MapEvents and UpdateSelectedColor all
            // touch.
            InitializeComponent();

            // The window exists from here on, so every ColorPickerWindow* property can be used as
            // soon as the constructor returns, for example by attribute values in markup that
            // hosts this control.
            _colorSelectorWindow = new ColorSelectorWindow();
            // Subscribed before MapEvents makes the control clickable, so a choice in the window
            // always reaches OnWindowColorSelectionChange.
            _colorSelectorWindow.OnColorSelectionChange += OnWindowColorSelectionChange;

            // Loads the selector icon into imgSelector once; the image does not change afterwards.
            this.FillImageSource();
            // Hooks the hover, focus and click handlers; until this runs the control does not
            // react to the mouse.
            this.MapEvents();
        }
        #endregion

        #region << Private Methods >>
        /// <summary>
        /// Dispose resources.
        /// </summary>
        public void Dispose()
        {
            // The flag makes Dispose run its body only once, so repeated calls are harmless.
            if (!IsDisposed)
            {
                // The window is disposed together with the control because the control created it
                // and holds the only reference shown here.
                if (_colorSelectorWindow != null)
                    _colorSelectorWindow.Dispose();

                GC.ReRegisterForFinalize(_focusColorActive);
                GC.ReRegisterForFinalize(_overBorderColor);
                GC.ReRegisterForFinalize(_outBorderColor);
                GC.ReRegisterForFinalize(_selectedColor);
                GC.ReRegisterForFinalize(this);
                
                // Set last, after the window has been disposed, so IsDisposed reports true only
                // once the body has finished.
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Convert image from a resource to BitmapImage (WPF) and set as the source for the image control.
        /// </summary>
        private void FillImageSource()
        {
            // Declared outside the try so both variables are in scope for the whole method.
            System.IO.MemoryStream _MemoryStream = null;
            BitmapImage _BitmapImage = null;

            try
            {
                _MemoryStream = new System.IO.MemoryStream();
                // SelectorIcon is a System.Drawing image, which WPF cannot show directly, so it is
                // first written out as PNG bytes into the memory stream.
                Properties.Resources.SelectorIcon.Save(_MemoryStream, System.Drawing.Imaging.ImageFormat.Png);
                // Saving leaves the stream position at its end; rewinding to 0 lets BitmapImage
                // read the PNG from its first byte instead of finding an empty stream.
                _MemoryStream.Position = 0;

                _BitmapImage = new BitmapImage();
                // StreamSource and CacheOption may only be set between BeginInit and EndInit.
                _BitmapImage.BeginInit();
                _BitmapImage.StreamSource = _MemoryStream;
                // OnLoad makes EndInit decode the whole image right away, so the bitmap holds its
                // own pixels and does not read from the stream afterwards.
                _BitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                _BitmapImage.EndInit();

                // Once the source is assigned the icon appears; if any step above throws,
                // imgSelector keeps the source it had from XAML.
                this.imgSelector.Source = _BitmapImage;
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Map events.
        /// </summary>
        private void MapEvents()
        {
            // Mouse enter and got-focus share OnFocus, and mouse leave and lost-focus share
            // OutFocus, so the border shows whichever of these four events came last; a mouse
            // leave restores the out color even while the control keeps keyboard focus.
            this.MouseEnter += new MouseEventHandler(OnFocus);
            this.MouseLeave += new MouseEventHandler(OutFocus);
            this.GotFocus += new RoutedEventHandler(OnFocus);
            this.LostFocus += new RoutedEventHandler(OutFocus);
            // MouseDown bubbles, so a press on the clean button reaches OnClean first and then
            // this handler on the control itself; _mouseOverCleanButton is what keeps that second
            // call from opening the window.
            this.MouseDown += new MouseButtonEventHandler(OnMouseDown);

            // Both the clean button and its X mark are wired, so pressing either clears the color.
            this.cleanButton.MouseDown += new MouseButtonEventHandler(OnClean);
            this.cleanX.MouseDown += new MouseButtonEventHandler(OnClean);

            // Enter and leave on both parts keep _mouseOverCleanButton in step with the pointer
            // while it moves between the button and the X.
            this.cleanButton.MouseEnter += new MouseEventHandler(OnCleanOver);
            this.cleanX.MouseEnter += new MouseEventHandler(OnCleanOver);

            this.cleanButton.MouseLeave += new MouseEventHandler(OnCleanOut);
            this.cleanX.MouseLeave += new MouseEventHandler(OnCleanOut);
        }

        /// <summary>
        /// Switches between the "empty" and "filled" presentations based on _selectedColor alone.
        /// Transparent (ARGB #00FFFFFF) shows the empty canvas and hides the swatch and the clean
        /// button; Color equality compares every channel, so a different fully transparent value
        /// such as #00000000 takes the else branch and is drawn as a swatch with a clean button.
        /// </summary>
        private void UpdateSelectedColor()
        {
            if (_selectedColor == Colors.Transparent)
            {
                this.cnvEmptySelectedColor.Visibility = System.Windows.Visibility.Visible;
                this.cnvSelectedColor.Visibility = System.Windows.Visibility.Hidden;
                // The clean canvas is hidden when nothing is selected, which also makes
                // OnCleanOver ignore the pointer there.
                this.cnvClean.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                this.cnvEmptySelectedColor.Visibility = System.Windows.Visibility.Hidden;
                // A new brush is built on every update rather than recoloring the existing fill.
                this.recSelectedColor.Fill = new SolidColorBrush(_selectedColor);
                this.cnvSelectedColor.Visibility = System.Windows.Visibility.Visible;
                this.cnvClean.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Shared body of both OnFocus overloads, which exist only to match the RoutedEventHandler
        /// and MouseEventHandler signatures.
        /// </summary>
        private void OnFocus()
        {
            if (_focusColorActive)
            {
                this.MainObjet.Stroke = new SolidColorBrush(_overBorderColor);
            }

            // The hand cursor is set whether or not the border highlight is active.
            Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void OnFocus(object sender, RoutedEventArgs e)
        {
            OnFocus();
        }

        private void OnFocus(object sender, MouseEventArgs e)
        {
            OnFocus();
        }

        private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // When the pointer is over the visible clean button the press is treated as a clear
            // only; any other press on the control shows the selector window.
            if (!_mouseOverCleanButton)
            {
                // Show is modeless, so this returns immediately and the chosen color arrives later
                // through OnWindowColorSelectionChange.
                _colorSelectorWindow.Show();
            }
        }

        private void OnClean(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Going through the property, not the field, runs UpdateSelectedColor, which hides the
            // swatch and the clean canvas; OnColorSelectionChange is not raised for a clear.
            this.SelectedColor = System.Windows.Media.Colors.Transparent;
        }

        private void OnCleanOut(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Cleared on every leave, whether or not the flag was set.
            _mouseOverCleanButton = false;
        }

        private void OnCleanOver(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The flag is set only while the clean canvas is visible, so moving over a hidden
            // clean button with no color selected still lets a click open the window.
            if (this.cnvClean.Visibility == System.Windows.Visibility.Visible)
            {
                _mouseOverCleanButton = true;
            }
        }

        /// <summary>
        /// Shared body of both OutFocus overloads; mirrors OnFocus with the out border color and
        /// the arrow cursor.
        /// </summary>
        private void OutFocus()
        {
            if (_focusColorActive)
            {
                this.MainObjet.Stroke = new SolidColorBrush(_outBorderColor);
            }

            Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void OutFocus(object sender, RoutedEventArgs e)
        {
            OutFocus();
        }

        private void OutFocus(object sender, MouseEventArgs e)
        {
            OutFocus();
        }

        /// <summary>
        /// Handler for the selector window's choice: the value is stored first so that listeners
        /// reading SelectedColor during the event already see the new color.
        /// </summary>
        private void OnWindowColorSelectionChange(object sender, System.Windows.Media.Color Color)
        {
            this.SelectedColor = Color;

            // Checked for null because the event has no subscribers unless the host has attached
            // one.
            if (OnColorSelectionChange != null)
                this.OnColorSelectionChange(this, Color);
        }
        #endregion
    }
}
