/*
 * Shows a square swatch of a chosen color, or an empty-state canvas while the color is
 * Colors.Transparent, and opens a separate ColorSelectorWindow when the control is clicked. The
 * constructor creates that window once, subscribes to its selection event, loads the selector icon
 * and wires the mouse and focus handlers. A choice made in the window flows through
 * OnWindowColorSelectionChange into SelectedColor, which redraws the swatch through
 * UpdateSelectedColor, and is then raised again as this control's own OnColorSelectionChange. The
 * clean button resets the color to Transparent, and the _mouseOverCleanButton flag keeps that same
 * click from also opening the window. The border stroke and the cursor follow mouse hover and
 * keyboard focus.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;

namespace MireRex.WPF.Controls
{
    public partial class SquaredColorPicker : UserControl, IColorPicker, IDisposable
    {
        /// <summary>
        /// Builds the control in a fixed order. The XAML elements must exist before the icon is
        /// loaded and the handlers are wired. The window must exist before any of the
        /// ColorPickerWindow* properties is read or written.
        /// </summary>
        public SquaredColorPicker()
        {
            // Must run first, because FillImageSource and MapEvents reach the named XAML elements
            // (imgSelector, cleanButton, cleanX), and those fields are only assigned by
            // InitializeComponent.
            InitializeComponent();
            // One window instance serves the whole life of the control. Every pass-through
            // property below reads and writes this object, so it must be non-null before a
            // designer or caller sets any of them.
            _colorSelectorWindow = new ColorSelectorWindow();
            // The subscription is the only route by which a color picked in the window reaches
            // this control. Without it, SelectedColor would change only through code or the clean
            // button.
            _colorSelectorWindow.OnColorSelectionChange += OnWindowColorSelectionChange;
            FillImageSource();
            MapEvents();
        }

        #region Properties
        /// <summary>
        /// Set once by Dispose so that later calls skip the cleanup block.
        /// </summary>
        private bool _isDisposed = false;
        /// <summary>
        /// Gates only the border stroke changes in OnFocus and OutFocus. The cursor switches
        /// between hand and arrow whatever this value is.
        /// </summary>
        private bool _focusColorActive = true;
        private Color _outBorderColor = Colors.Black;
        /// <summary>
        /// Stroke color used while the pointer is over the control or it has keyboard focus. It is
        /// not applied until the next OnFocus call.
        /// </summary>
        private Color _overBorderColor = Color.FromRgb(255, 255, 175);
        /// <summary>
        /// Transparent is the "no color chosen" marker. UpdateSelectedColor compares against
        /// Colors.Transparent exactly, so another fully transparent value, such as black with zero
        /// alpha, is not equal to it and takes the filled-swatch branch.
        /// </summary>
        private Color _selectedColor = Colors.Transparent;
        /// <summary>
        /// Owned by this control. It is created in the constructor and disposed in Dispose, and
        /// Show is called on this same instance for every opening.
        /// </summary>
        private ColorSelectorWindow _colorSelectorWindow = null;
        /// <summary>
        /// True only while the pointer is over cleanButton or cleanX and the clean canvas is
        /// visible. OnMouseDown reads it to tell a clean click apart from a click that should open
        /// the window.
        /// </summary>
        private bool _mouseOverCleanButton = false;

        /// <summary>
        /// Changing this does not repaint the border immediately. The new value is consulted on the
        /// next enter, leave or focus change.
        /// </summary>
        [System.ComponentModel.Description("Indicates if the Color Picker border will change the appearance when focused.")]
        [System.ComponentModel.Category("Appearance")]
        public bool FocusColorActive
        {
            get { return _focusColorActive; }
            set { _focusColorActive = value; }
        }
        /// <summary>
        /// Forwarded straight to the window, so the value is stored there and kept for every later
        /// opening of the same instance.
        /// </summary>
        [System.ComponentModel.Description("Indicates whether the Color Picker Window has a task bar button.")]
        [System.ComponentModel.Category("Color Picker Window - Behavior")]
        public bool ColorPickerWindowShowInTaskbar
        {
            get { return _colorSelectorWindow.ShowInTaskbar; }
            set { _colorSelectorWindow.ShowInTaskbar = value; }
        }
        /// <summary>
        /// Also forwarded to the window, so the current value is read back from the window and not
        /// from this control.
        /// </summary>
        [System.ComponentModel.Description("Indicates whether the Color Picker Window appears in the topmost z-order.")]
        [System.ComponentModel.Category("Color Picker Window - Behavior")]
        public bool ColorPickerWindowTopmost
        {
            get { return _colorSelectorWindow.Topmost; }
            set { _colorSelectorWindow.Topmost = value; }
        }
        /// <summary>
        /// Only stored here. The stroke is replaced only inside OnFocus, so a new value shows the
        /// next time the pointer enters or the control gains focus, and only while FocusColorActive
        /// is true.
        /// </summary>
        [System.ComponentModel.Description("Color of the Border when it is on Focus.")]
        [System.ComponentModel.Category("Appearance")]
        public Color OverBorderColor
        {
            get { return _overBorderColor; }
            set { _overBorderColor = value; }
        }
        /// <summary>
        /// Only stored here. It is applied by OutFocus on the next leave or focus loss, and only
        /// while FocusColorActive is true.
        /// </summary>
        [System.ComponentModel.Description("Color of the Border when it is not on Focus.")]
        [System.ComponentModel.Category("Appearance")]
        public Color OutBorderColor
        {
            get { return _outBorderColor; }
            set { _outBorderColor = value; }
        }
        /// <summary>
        /// Setting this always redraws the swatch, including when the value is unchanged. It does
        /// not raise OnColorSelectionChange and does not push the value into the window, so a color
        /// assigned from code is not reported to listeners.
        /// </summary>
        [System.ComponentModel.Description("Selected Color.")]
        [System.ComponentModel.Category("Color Picker Window - Selection")]
        public Color SelectedColor
        {
            set
            {
                // The field is assigned before UpdateSelectedColor runs because that method reads
                // _selectedColor, not the incoming value.
                _selectedColor = value;
                UpdateSelectedColor();
            }
            get { return _selectedColor; }
        }
        /// <summary>
        /// From here to the end of the region every property is a plain pass-through to the
        /// window's member of the same meaning. Nothing is cached or checked in this control, and
        /// the Category and Description attributes only group and label the entries in a property
        /// grid.
        /// </summary>
        [System.ComponentModel.Description("Color Picker Window Background Brush.")]
        [System.ComponentModel.Category("Color Picker Window - Texts")]
        public Brush ColorPickerWindowBackgroundBrush
        {
            get { return _colorSelectorWindow.PanelBackgroundBrush; }
            set { _colorSelectorWindow.PanelBackgroundBrush = value; }
        }
        /// <summary>
        /// Label texts are forwarded as given. Whether a null or empty string is accepted is up to
        /// the window's own property.
        /// </summary>
        [System.ComponentModel.Description("Color Picker Window Selected Color Label Text.")]
        [System.ComponentModel.Category("Color Picker Window - Texts")]
        public string ColorPickerWindowSelectedColorText
        {
            get { return _colorSelectorWindow.SelectedColorText; }
            set { _colorSelectorWindow.SelectedColorText = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Selected HTML Color Label Text.")]
        [System.ComponentModel.Category("Color Picker Window - Texts")]
        public string ColorPickerWindowSelectedHTMLColorText
        {
            get { return _colorSelectorWindow.SelectedHTMLColorText; }
            set { _colorSelectorWindow.SelectedHTMLColorText = value; }
        }
        /// <summary>
        /// Sets the window's title bar text, which is held by the window and not by this control.
        /// </summary>
        [System.ComponentModel.Description("Color Picker Window Title.")]
        [System.ComponentModel.Category("Color Picker Window - Texts")]
        public string ColorPickerWindowTitle
        {
            get { return _colorSelectorWindow.Title; }
            set { _colorSelectorWindow.Title = value; }
        }
        /// <summary>
        /// The border brushes for the R, G, B and HTML text boxes are kept as separate properties,
        /// so each field can be styled on its own.
        /// </summary>
        [System.ComponentModel.Description("Color Picker Window TextBox R Border Brush.")]
        [System.ComponentModel.Category("Color Picker Window - Border Brushes")]
        public Brush ColorPickerWindowTextBoxRBorderBrush
        {
            get { return _colorSelectorWindow.TextBoxRBorderBrush; }
            set { _colorSelectorWindow.TextBoxRBorderBrush = value; }
        }
        [System.ComponentModel.Description("Color Picker Window TextBox G Border Brush.")]
        [System.ComponentModel.Category("Color Picker Window - Border Brushes")]
        public Brush ColorPickerWindowTextBoxGBorderBrush
        {
            get { return _colorSelectorWindow.TextBoxGBorderBrush; }
            set { _colorSelectorWindow.TextBoxGBorderBrush = value; }
        }
        [System.ComponentModel.Description("Color Picker Window TextBox B Border Brush.")]
        [System.ComponentModel.Category("Color Picker Window - Border Brushes")]
        public Brush ColorPickerWindowTextBoxBBorderBrush
        {
            get { return _colorSelectorWindow.TextBoxBBorderBrush; }
            set { _colorSelectorWindow.TextBoxBBorderBrush = value; }
        }
        /// <summary>
        /// The background brushes are forwarded one per text box. A brush assigned here is handed
        /// to the window as it stands, and changes to it made later from outside reach the window
        /// as well.
        /// </summary>
        [System.ComponentModel.Description("Color Picker Window TextBox R Background Brush.")]
        [System.ComponentModel.Category("Color Picker Window - Background Brushes")]
        public Brush ColorPickerWindowTextBoxRBackgroundBrush
        {
            get { return _colorSelectorWindow.TextBoxRBackgroundBrush; }
            set { _colorSelectorWindow.TextBoxRBackgroundBrush = value; }
        }
        [System.ComponentModel.Description("Color Picker Window TextBox G Background Brush.")]
        [System.ComponentModel.Category("Color Picker Window - Background Brushes")]
        public Brush ColorPickerWindowTextBoxGBackgroundBrush
        {
            get { return _colorSelectorWindow.TextBoxGBackgroundBrush; }
            set { _colorSelectorWindow.TextBoxGBackgroundBrush = value; }
        }
        [System.ComponentModel.Description("Color Picker Window TextBox B Background Brush.")]
        [System.ComponentModel.Category("Color Picker Window - Background Brushes")]
        public Brush ColorPickerWindowTextBoxBBackgroundBrush
        {
            get { return _colorSelectorWindow.TextBoxBBackgroundBrush; }
            set { _colorSelectorWindow.TextBoxBBackgroundBrush = value; }
        }
        [System.ComponentModel.Description("Color Picker Window TextBox HTML Color Border Brush.")]
        [System.ComponentModel.Category("Color Picker Window - Border Brushes")]
        public Brush ColorPickerWindowTextBoxHTMLColorBorderBrush
        {
            get { return _colorSelectorWindow.TextBoxHTMLColorBorderBrush; }
            set { _colorSelectorWindow.TextBoxHTMLColorBorderBrush = value; }
        }
        [System.ComponentModel.Description("Color Picker Window TextBox HTML Color Background Brush.")]
        [System.ComponentModel.Category("Color Picker Window - Background Brushes")]
        public Brush ColorPickerWindowTextBoxHTMLColorBackgroundBrush
        {
            get { return _colorSelectorWindow.TextBoxHTMLColorBackgroundBrush; }
            set { _colorSelectorWindow.TextBoxHTMLColorBackgroundBrush = value; }
        }
        /// <summary>
        /// The button captions are forwarded on each set and read back from the window on each get,
        /// so a caption changed inside the window is what the getter returns.
        /// </summary>
        [System.ComponentModel.Description("Color Picker Window Ok Button Text.")]
        [System.ComponentModel.Category("Color Picker Window - Texts")]
        public string ColorPickerWindowOkButtonText
        {
            get { return _colorSelectorWindow.OkButtonText; }
            set { _colorSelectorWindow.OkButtonText = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Cancel Button Text.")]
        [System.ComponentModel.Category("Color Picker Window - Texts")]
        public string ColorPickerWindowCancelButtonText
        {
            get { return _colorSelectorWindow.CancelButtonText; }
            set { _colorSelectorWindow.CancelButtonText = value; }
        }
        /// <summary>
        /// Filed under the border brush category despite being a background brush. The category
        /// only affects grouping in a property grid, not behavior.
        /// </summary>
        [System.ComponentModel.Description("Color Picker Window Ok Button Background Brush.")]
        [System.ComponentModel.Category("Color Picker Window - Border Brushes")]
        public Brush ColorPickerWindowOkButtonBackgroundBrush
        {
            get { return _colorSelectorWindow.OkButtonBackgroundBrush; }
            set { _colorSelectorWindow.OkButtonBackgroundBrush = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Cancel Button Background Brush.")]
        [System.ComponentModel.Category("Color Picker Window - Border Brushes")]
        public Brush ColorPickerWindowCancelButtonBackgroundBrush
        {
            get { return _colorSelectorWindow.CancelButtonBackgroundBrush; }
            set { _colorSelectorWindow.CancelButtonBackgroundBrush = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Ok Button Border Brush.")]
        [System.ComponentModel.Category("Color Picker Window - Border Brushes")]
        public Brush ColorPickerWindowOkButtonBorderBrush
        {
            get { return _colorSelectorWindow.OkButtonBorderBrush; }
            set { _colorSelectorWindow.OkButtonBorderBrush = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Cancel Button Border Brush.")]
        [System.ComponentModel.Category("Color Picker Window - Border Brushes")]
        public Brush ColorPickerWindowCancelButtonBorderBrush
        {
            get { return _colorSelectorWindow.CancelButtonBorderBrush; }
            set { _colorSelectorWindow.CancelButtonBorderBrush = value; }
        }
        /// <summary>
        /// Font families are forwarded per label and per text box, so the window's own members
        /// decide what a null value does.
        /// </summary>
        [System.ComponentModel.Description("Color Picker Window Selected Color Font Family.")]
        [System.ComponentModel.Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowSelectedColorFontFamily
        {
            get { return _colorSelectorWindow.SelectedColorFontFamily; }
            set { _colorSelectorWindow.SelectedColorFontFamily = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label HTML Font Family.")]
        [System.ComponentModel.Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowSelectedHTMLColorFontFamily
        {
            get { return _colorSelectorWindow.SelectedHTMLColorFontFamily; }
            set { _colorSelectorWindow.SelectedHTMLColorFontFamily = value; }
        }
        /// <summary>
        /// The R, G and B entries each come as a pair: the editable text box and its caption label
        /// have separate font properties.
        /// </summary>
        [System.ComponentModel.Description("Color Picker Window Text Box R Color Font Family.")]
        [System.ComponentModel.Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowTextBoxRFontFamily
        {
            get { return _colorSelectorWindow.TextBoxRFontFamily; }
            set { _colorSelectorWindow.TextBoxRFontFamily = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label R Color Font Family.")]
        [System.ComponentModel.Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowTextBoxRLabelFontFamily
        {
            get { return _colorSelectorWindow.TextBoxRLabelFontFamily; }
            set { _colorSelectorWindow.TextBoxRLabelFontFamily = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Text Box G Color Font Family.")]
        [System.ComponentModel.Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowTextBoxGFontFamily
        {
            get { return _colorSelectorWindow.TextBoxGFontFamily; }
            set { _colorSelectorWindow.TextBoxGFontFamily = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label G Color Font Family.")]
        [System.ComponentModel.Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowTextBoxGLabelFontFamily
        {
            get { return _colorSelectorWindow.TextBoxGLabelFontFamily; }
            set { _colorSelectorWindow.TextBoxGLabelFontFamily = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Text Box B Color Font Family.")]
        [System.ComponentModel.Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowTextBoxBFontFamily
        {
            get { return _colorSelectorWindow.TextBoxBFontFamily; }
            set { _colorSelectorWindow.TextBoxBFontFamily = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label B Color Font Family.")]
        [System.ComponentModel.Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowTextBoxBLabelFontFamily
        {
            get { return _colorSelectorWindow.TextBoxBLabelFontFamily; }
            set { _colorSelectorWindow.TextBoxBLabelFontFamily = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Text Box HTML Font Family.")]
        [System.ComponentModel.Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowTextBoxHTMLFontFamily
        {
            get { return _colorSelectorWindow.TextBoxHTMLFontFamily; }
            set { _colorSelectorWindow.TextBoxHTMLFontFamily = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Ok Button Font Family.")]
        [System.ComponentModel.Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowOkButtonFontFamily
        {
            get { return _colorSelectorWindow.OkButtonFontFamily; }
            set { _colorSelectorWindow.OkButtonFontFamily = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Cancel Button Font Family.")]
        [System.ComponentModel.Category("Color Picker Window - Font Families")]
        public FontFamily ColorPickerWindowCancelButtonFontFamily
        {
            get { return _colorSelectorWindow.CancelButtonFontFamily; }
            set { _colorSelectorWindow.CancelButtonFontFamily = value; }
        }
        /// <summary>
        /// Font sizes are doubles passed through without any range check in this control. A zero,
        /// negative or NaN value reaches the window's setter unchanged.
        /// </summary>
        [System.ComponentModel.Description("Color Picker Window Selected Color Font Size.")]
        [System.ComponentModel.Category("Color Picker Window - Font Sizes")]
        public System.Double ColorPickerWindowSelectedColorFontSize
        {
            get { return _colorSelectorWindow.SelectedColorFontSize; }
            set { _colorSelectorWindow.SelectedColorFontSize = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label HTML Font Size.")]
        [System.ComponentModel.Category("Color Picker Window - Font Sizes")]
        public System.Double ColorPickerWindowSelectedHTMLColorFontSize
        {
            get { return _colorSelectorWindow.SelectedHTMLColorFontSize; }
            set { _colorSelectorWindow.SelectedHTMLColorFontSize = value; }
        }
        /// <summary>
        /// As with the families, each channel has one size for its text box and one for its label.
        /// </summary>
        [System.ComponentModel.Description("Color Picker Window Text Box R Color Font Size.")]
        [System.ComponentModel.Category("Color Picker Window - Font Sizes")]
        public System.Double ColorPickerWindowTextBoxRFontSize
        {
            get { return _colorSelectorWindow.TextBoxRFontSize; }
            set { _colorSelectorWindow.TextBoxRFontSize = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label R Color Font Size.")]
        [System.ComponentModel.Category("Color Picker Window - Font Sizes")]
        public System.Double ColorPickerWindowTextBoxRLabelFontSize
        {
            get { return _colorSelectorWindow.TextBoxRLabelFontSize; }
            set { _colorSelectorWindow.TextBoxRLabelFontSize = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Text Box G Color Font Size.")]
        [System.ComponentModel.Category("Color Picker Window - Font Sizes")]
        public System.Double ColorPickerWindowTextBoxGFontSize
        {
            get { return _colorSelectorWindow.TextBoxGFontSize; }
            set { _colorSelectorWindow.TextBoxGFontSize = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label G Color Font Size.")]
        [System.ComponentModel.Category("Color Picker Window - Font Sizes")]
        public System.Double ColorPickerWindowTextBoxGLabelFontSize
        {
            get { return _colorSelectorWindow.TextBoxGLabelFontSize; }
            set { _colorSelectorWindow.TextBoxGLabelFontSize = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Text Box B Color Font Size.")]
        [System.ComponentModel.Category("Color Picker Window - Font Sizes")]
        public System.Double ColorPickerWindowTextBoxBFontSize
        {
            get { return _colorSelectorWindow.TextBoxBFontSize; }
            set { _colorSelectorWindow.TextBoxBFontSize = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label B Color Font Size.")]
        [System.ComponentModel.Category("Color Picker Window - Font Sizes")]
        public System.Double ColorPickerWindowTextBoxBLabelFontSize
        {
            get { return _colorSelectorWindow.TextBoxBLabelFontSize; }
            set { _colorSelectorWindow.TextBoxBLabelFontSize = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Text Box HTML Font Size.")]
        [System.ComponentModel.Category("Color Picker Window - Font Sizes")]
        public System.Double ColorPickerWindowTextBoxHTMLFontSize
        {
            get { return _colorSelectorWindow.TextBoxHTMLFontSize; }
            set { _colorSelectorWindow.TextBoxHTMLFontSize = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Ok Button Font Size.")]
        [System.ComponentModel.Category("Color Picker Window - Font Sizes")]
        public System.Double ColorPickerWindowOkButtonFontSize
        {
            get { return _colorSelectorWindow.OkButtonFontSize; }
            set { _colorSelectorWindow.OkButtonFontSize = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Cancel Button Font Size.")]
        [System.ComponentModel.Category("Color Picker Window - Font Sizes")]
        public System.Double ColorPickerWindowCancelButtonFontSize
        {
            get { return _colorSelectorWindow.CancelButtonFontSize; }
            set { _colorSelectorWindow.CancelButtonFontSize = value; }
        }
        /// <summary>
        /// The horizontal alignment properties control where content sits inside each element of
        /// the window. The values are standard WPF HorizontalAlignment members, forwarded as they
        /// are.
        /// </summary>
        [System.ComponentModel.Description("Color Picker Window Selected Color Content Horizontal Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Horizontal Alignments")]
        public HorizontalAlignment ColorPickerWindowSelectedColorContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.SelectedColorContentHorizontalAlignment; }
            set { _colorSelectorWindow.SelectedColorContentHorizontalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label HTML Content Horizontal Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Horizontal Alignments")]
        public HorizontalAlignment ColorPickerWindowSelectedHTMLColorContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.SelectedHTMLColorContentHorizontalAlignment; }
            set { _colorSelectorWindow.SelectedHTMLColorContentHorizontalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Text Box R Color Content Horizontal Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Horizontal Alignments")]
        public HorizontalAlignment ColorPickerWindowTextBoxRContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.TextBoxRContentHorizontalAlignment; }
            set { _colorSelectorWindow.TextBoxRContentHorizontalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label R Color Content Horizontal Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Horizontal Alignments")]
        public HorizontalAlignment ColorPickerWindowTextBoxRLabelContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.TextBoxRLabelContentHorizontalAlignment; }
            set { _colorSelectorWindow.TextBoxRLabelContentHorizontalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Text Box G Color Content Horizontal Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Horizontal Alignments")]
        public HorizontalAlignment ColorPickerWindowTextBoxGContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.TextBoxGContentHorizontalAlignment; }
            set { _colorSelectorWindow.TextBoxGContentHorizontalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label G Color Content Horizontal Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Horizontal Alignments")]
        public HorizontalAlignment ColorPickerWindowTextBoxGLabelContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.TextBoxGLabelContentHorizontalAlignment; }
            set { _colorSelectorWindow.TextBoxGLabelContentHorizontalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Text Box B Color Content Horizontal Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Horizontal Alignments")]
        public HorizontalAlignment ColorPickerWindowTextBoxBContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.TextBoxBContentHorizontalAlignment; }
            set { _colorSelectorWindow.TextBoxBContentHorizontalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label B Color Content Horizontal Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Horizontal Alignments")]
        public HorizontalAlignment ColorPickerWindowTextBoxBLabelContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.TextBoxBLabelContentHorizontalAlignment; }
            set { _colorSelectorWindow.TextBoxBLabelContentHorizontalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Text Box HTML Content Horizontal Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Horizontal Alignments")]
        public HorizontalAlignment ColorPickerWindowTextBoxHTMLContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.TextBoxHTMLContentHorizontalAlignment; }
            set { _colorSelectorWindow.TextBoxHTMLContentHorizontalAlignment = value; }
        }
        /// <summary>
        /// Works like the other horizontal alignment pass-throughs, including for grouping
        /// purposes, apart from the category text.
        /// </summary>
        [System.ComponentModel.Description("Color Picker Window Ok Button Content Horizontal Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Horizontal Alignmentss")]
        public HorizontalAlignment ColorPickerWindowOkButtonContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.OkButtonContentHorizontalAlignment; }
            set { _colorSelectorWindow.OkButtonContentHorizontalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Cancel Button Content Horizontal Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Horizontal Alignments")]
        public HorizontalAlignment ColorPickerWindowCancelButtonContentHorizontalAlignment
        {
            get { return _colorSelectorWindow.CancelButtonContentHorizontalAlignment; }
            set { _colorSelectorWindow.CancelButtonContentHorizontalAlignment = value; }
        }
        /// <summary>
        /// The vertical alignment properties mirror the horizontal ones element for element, again
        /// forwarding to the window with no local state.
        /// </summary>
        [System.ComponentModel.Description("Color Picker Window Selected Color Content Vertical Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Vertical Alignments")]
        public VerticalAlignment ColorPickerWindowSelectedColorContentVerticalAlignment
        {
            get { return _colorSelectorWindow.SelectedColorContentVerticalAlignment; }
            set { _colorSelectorWindow.SelectedColorContentVerticalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label HTML Content Vertical Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Vertical Alignments")]
        public VerticalAlignment ColorPickerWindowSelectedHTMLColorContentVerticalAlignment
        {
            get { return _colorSelectorWindow.SelectedHTMLColorContentVerticalAlignment; }
            set { _colorSelectorWindow.SelectedHTMLColorContentVerticalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Text Box R Content Vertical Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Vertical Alignments")]
        public VerticalAlignment ColorPickerWindowTextBoxRContentVerticalAlignment
        {
            get { return _colorSelectorWindow.TextBoxRContentVerticalAlignment; }
            set { _colorSelectorWindow.TextBoxRContentVerticalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label R Color Content Vertical Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Vertical Alignments")]
        public VerticalAlignment ColorPickerWindowTextBoxRLabelContentVerticalAlignment
        {
            get { return _colorSelectorWindow.TextBoxRLabelContentVerticalAlignment; }
            set { _colorSelectorWindow.TextBoxRLabelContentVerticalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Text Box G Color Content Vertical Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Vertical Alignments")]
        public VerticalAlignment ColorPickerWindowTextBoxGContentVerticalAlignment
        {
            get { return _colorSelectorWindow.TextBoxGContentVerticalAlignment; }
            set { _colorSelectorWindow.TextBoxGContentVerticalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label G Color Content Vertical Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Vertical Alignments")]
        public VerticalAlignment ColorPickerWindowTextBoxGLabelContentVerticalAlignment
        {
            get { return _colorSelectorWindow.TextBoxGLabelContentVerticalAlignment; }
            set { _colorSelectorWindow.TextBoxGLabelContentVerticalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Text Box B Color Content Vertical Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Vertical Alignments")]
        public VerticalAlignment ColorPickerWindowTextBoxBContentVerticalAlignment
        {
            get { return _colorSelectorWindow.TextBoxBContentVerticalAlignment; }
            set { _colorSelectorWindow.TextBoxBContentVerticalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Label B Color Content Vertical Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Vertical Alignments")]
        public VerticalAlignment ColorPickerWindowTextBoxBLabelContentVerticalAlignment
        {
            get { return _colorSelectorWindow.TextBoxBLabelContentVerticalAlignment; }
            set { _colorSelectorWindow.TextBoxBLabelContentVerticalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Text Box HTML Content Vertical Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Vertical Alignments")]
        public VerticalAlignment ColorPickerWindowTextBoxHTMLContentVerticalAlignment
        {
            get { return _colorSelectorWindow.TextBoxHTMLContentVerticalAlignment; }
            set { _colorSelectorWindow.TextBoxHTMLContentVerticalAlignment = value; }
        }
        [System.ComponentModel.Description("Color Picker Window Ok Button Content Vertical Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Vertical Alignments")]
        public VerticalAlignment ColorPickerWindowOkButtonContentVerticalAlignment
        {
            get { return _colorSelectorWindow.OkButtonContentVerticalAlignment; }
            set { _colorSelectorWindow.OkButtonContentVerticalAlignment = value; }
        }
        /// <summary>
        /// This is the last pass-through. Like all of them, it would throw if _colorSelectorWindow
        /// were null, which the constructor prevents.
        /// </summary>
        [System.ComponentModel.Description("Color Picker Window Cancel Button Content Vertical Alignment.")]
        [System.ComponentModel.Category("Color Picker Window - Vertical Alignments")]
        public VerticalAlignment ColorPickerWindowCancelButtonContentVerticalAlignment
        {
            get { return _colorSelectorWindow.CancelButtonContentVerticalAlignment; }
            set { _colorSelectorWindow.CancelButtonContentVerticalAlignment = value; }
        }
        #endregion Properties

        #region Implement IDisposable.
        /// <summary>
        /// Reports whether Dispose has already completed its cleanup once.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return _isDisposed;
            }
        }
        /// <summary>
        /// The IsDisposed guard turns repeated calls into no-ops. The window is released first, and
        /// the flag is set only at the end, after the whole block has run.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                // The null check covers the window field even though the constructor always
                // assigns it.
                if (_colorSelectorWindow != null)
                {
                    _colorSelectorWindow.Dispose();
                }

                System.GC.ReRegisterForFinalize(_focusColorActive);
                System.GC.ReRegisterForFinalize(_overBorderColor);
                System.GC.ReRegisterForFinalize(_outBorderColor);
                System.GC.ReRegisterForFinalize(_selectedColor);
                System.GC.ReRegisterForFinalize(this);

                // Set last, so a call that throws earlier in the block leaves the control marked
                // as not disposed.
                _isDisposed = true;
            }
        }

        #endregion Implement IDisposable.
        #region Color Picker Methods
        /// <summary>
        /// Converts a System.Drawing resource image into a WPF BitmapImage by encoding it as PNG
        /// into memory and decoding that stream, then assigns it to imgSelector. Any exception on
        /// the way is swallowed, and the control is then shown without the selector icon.
        /// </summary>
        private void FillImageSource()
        {
            // Fill Color Picker Selector Icon using System.Drawing library resources.
            MemoryStream memoryStream = null;
            BitmapImage bitmapImage = null;
            try
            {
                memoryStream = new MemoryStream();
                // Encoding to PNG keeps the image's pixels and alpha in a format the WPF decoder
                // reads.
                Properties.Resources.SelectorIcon.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                // Rewinds the stream after Save has left the position at the end. Otherwise
                // BitmapImage would start reading at the end and find no image data.
                memoryStream.Position = 0;
                // Create BitmapImage 
                bitmapImage = new BitmapImage();
                // StreamSource and CacheOption take effect only when set between BeginInit and
                // EndInit.
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memoryStream;
                // OnLoad makes EndInit decode the whole stream at once, so the bitmap no longer
                // depends on the MemoryStream after this method returns.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                // Draw Icon
                imgSelector.Source = bitmapImage;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Hover and keyboard focus share the same OnFocus and OutFocus logic. The matching
        /// overload is picked by the delegate type of each event, MouseEventHandler for the mouse
        /// events and RoutedEventHandler for the focus events.
        /// </summary>
        private void MapEvents()
        {
            // Map events
            this.MouseEnter += OnFocus;
            this.MouseLeave += OutFocus;
            this.GotFocus += OnFocus;
            this.LostFocus += OutFocus;
            // MouseDown is a routed event, so a press inside the control's content also reaches
            // this handler. The _mouseOverCleanButton check in OnMouseDown keeps a clean click
            // from opening the window as well.
            this.MouseDown += new MouseButtonEventHandler(OnMouseDown);
            // Both the clean button and its X glyph are wired, so a click on either one clears the
            // color.
            cleanButton.MouseDown += new MouseButtonEventHandler(OnClean);
            cleanX.MouseDown += new MouseButtonEventHandler(OnClean);
            // The enter and leave handlers on both elements keep _mouseOverCleanButton in step
            // with the pointer, whichever of the two it is over.
            cleanButton.MouseEnter += new MouseEventHandler(OnCleanOver);
            cleanX.MouseEnter += new MouseEventHandler(OnCleanOver);
            cleanButton.MouseLeave += new MouseEventHandler(OnCleanOut);
            cleanX.MouseLeave += new MouseEventHandler(OnCleanOut);
        }
        /// <summary>
        /// Switches between two display states. For Colors.Transparent it shows the empty canvas
        /// and hides the swatch and the clean button. For any other value, for example Colors.Red,
        /// it fills recSelectedColor with a red brush and shows the swatch and the clean button.
        /// </summary>
        private void UpdateSelectedColor()
        {
            if (_selectedColor == Colors.Transparent)
            {
                cnvEmptySelectedColor.Visibility = Visibility.Visible;
                // Hidden, unlike Collapsed, keeps the element's layout space, so switching states
                // does not resize the control.
                cnvSelectedColor.Visibility = Visibility.Hidden;
                // Hiding the clean canvas also disables the clean-click guard, because OnCleanOver
                // sets the flag only while cnvClean is visible.
                cnvClean.Visibility = Visibility.Hidden;
            }
            else
            {
                cnvEmptySelectedColor.Visibility = Visibility.Hidden;
                // A new SolidColorBrush is made on every call, so the swatch reflects the latest
                // value even when the same color is set again.
                recSelectedColor.Fill = new SolidColorBrush(_selectedColor);
                cnvSelectedColor.Visibility = Visibility.Visible;
                cnvClean.Visibility = Visibility.Visible;
            }
        }

        #endregion Color Picker Methods
        #region Event Methods
        /// <summary>
        /// Applies the hover or focused look: the OverBorderColor stroke when enabled, and a hand
        /// cursor either way.
        /// </summary>
        private void OnFocus()
        {
            // Border Color.
            if (_focusColorActive)
            { 
                MainObjet.Stroke = new SolidColorBrush(_overBorderColor);
            }
            // Cursor
            this.Cursor = Cursors.Hand;
        }
        /// <summary>
        /// Adapts the GotFocus signature to the shared OnFocus logic.
        /// </summary>
        private void OnFocus(object sender, RoutedEventArgs e)
        {
            OnFocus();
        }
        /// <summary>
        /// Adapts the MouseEnter signature to the shared OnFocus logic.
        /// </summary>
        private void OnFocus(object sender, MouseEventArgs e)
        {
            OnFocus();
        }
        /// <summary>
        /// Opens the window unless the press is on the visible clean button. Show is called on the
        /// same instance each time, and the chosen color comes back only through the window's
        /// selection event, not as a return value.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!_mouseOverCleanButton)
            {
                // Show Color Picker Window
                _colorSelectorWindow.Show();
            }
        }
        /// <summary>
        /// Clearing goes through the SelectedColor setter, so the empty state is drawn at once.
        /// Listeners to OnColorSelectionChange are not notified of the clear.
        /// </summary>
        private void OnClean(object sender, MouseButtonEventArgs e)
        {
            SelectedColor = Colors.Transparent;
        }
        /// <summary>
        /// Leaving either clean element re-enables opening the window on click.
        /// </summary>
        private void OnCleanOut(object sender, MouseEventArgs e)
        {
            _mouseOverCleanButton = false;
        }
        /// <summary>
        /// The flag is set only while a color is selected, because only then is cnvClean visible.
        /// In the empty state a click on the clean area opens the window as usual.
        /// </summary>
        private void OnCleanOver(object sender, MouseEventArgs e)
        {
            if (cnvClean.Visibility == Visibility.Visible)
            {
                _mouseOverCleanButton = true;
            }
        }
        /// <summary>
        /// Restores the resting look. Because hover and focus share these handlers, a mouse leave
        /// resets the border even while the control still holds keyboard focus, and whichever event
        /// fires last decides the look.
        /// </summary>
        private void OutFocus()
        {
            // Border Color.
            if (_focusColorActive)
            {
                MainObjet.Stroke = new SolidColorBrush(_outBorderColor);
            }
            // Cursor
            this.Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// Adapts the LostFocus signature to the shared OutFocus logic.
        /// </summary>
        private void OutFocus(object sender, RoutedEventArgs e)
        {
            OutFocus();
        }
        /// <summary>
        /// Adapts the MouseLeave signature to the shared OutFocus logic.
        /// </summary>
        private void OutFocus(object sender, MouseEventArgs e)
        {
            OutFocus();
        }
        /// <summary>
        /// Handles a choice made in the window. The swatch is updated first, so handlers of this
        /// control's event that read SelectedColor already see the new value. The event is then
        /// raised with this control as sender, not the window.
        /// </summary>
        private void OnWindowColorSelectionChange(object sender, Color Color)
        {
            SelectedColor = Color;
            // With no subscribers the event field is null, and raising it without this check would
            // throw a NullReferenceException.
            if (OnColorSelectionChange != null)
            {
                OnColorSelectionChange(this, Color);
            }
        }

        #endregion Event Methods
        #region IColorPicker Interface

        /// <summary>
        /// Raised only when the window reports a selection. It is not raised when SelectedColor is
        /// set from code or the clean button clears the color.
        /// </summary>
        public event ColorSelectedEventHandler OnColorSelectionChange;

        #endregion IColorPicker Interface
    }
}
