using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.ComponentModel;

namespace MireRex.WPF.Controls
{
    /// <summary>
    /// Interaction logic for RoundedColorPicker.xaml
    /// </summary>
    public partial class RoundedColorPicker : System.Windows.Controls.UserControl, IColorPicker, IDisposable
    {

        #region Event Handlers

        /// <summary>
        /// <para>Represents the method that will handle the OnColorSelectionChange Event.</para>
        /// </summary>		
        public event ColorSelectedEventHandler OnColorSelectionChange;
        #endregion

        #region Private Members

        /// <summary>
        /// <para>Boolean to indicate if the object has been disposed</para>
        /// </summary>		
        private bool _isDisposed = false;
        /// <summary>
        /// <para>Boolean to indicate if the Color Picker border wil change the appearance when focused.</para>
        /// </summary>		
        private bool _focusColorActive = true;
        /// <summary>
        /// <para>The color of the border when it is not on Focus.</para>
        /// </summary>		
        private System.Windows.Media.Color _outBorderColor = System.Windows.Media.Colors.Black;
        /// <summary>
        /// <para>The color of the border when it is on focus.</para>
        /// </summary>		
        private System.Windows.Media.Color _overBorderColor = System.Windows.Media.Color.FromRgb(255, 255, 175);
        /// <summary>
        /// <para>The selected color.</para>
        /// </summary>		
        private System.Windows.Media.Color _selectedColor = System.Windows.Media.Colors.Transparent;
        /// <summary>
        /// <para>The instance of the ColorSelectorWindow that contains the Color Picker tools.</para>
        /// </summary>		
        private ColorSelectorWindow _colorSelectorWindow = null;
        /// <summary>
        /// This flag is true while the pointer is over the visible clean button. OnMouseDown reads
        /// it so that a click meant to clear the color does not also open the selection window.
        /// </summary>
        private bool _mouseOverCleanButton = false;
        #endregion

        #region Constructor

        /// <summary>
        /// <para> Initializes a new instance of the RoundedColorPicker object.</para>
        /// </summary>
        public RoundedColorPicker()
        {
            this.InitializeComponent();

            // The selection window is created here, before any property is set, because almost
            // every public property below reads or writes straight through to it and would throw
            // on a null window. The instance lives as long as this control and is shown again on
            // each click.
            this._colorSelectorWindow = new ColorSelectorWindow();
            // This subscription is the only path that raises this control's
            // OnColorSelectionChange. Setting SelectedColor directly, or clearing the color with
            // the clean button, updates the display but raises no event.
            this._colorSelectorWindow.OnColorSelectionChange += new ColorSelectedEventHandler(OnWindowColorSelectionChange);

            // If the icon cannot be loaded, the failure is swallowed inside FillImageSource. The
            // control is then built without the selector image instead of failing here.
            this.FillImageSource();
            // Handlers are wired after InitializeComponent, because cleanButton and cleanX only
            // exist once the XAML has been loaded.
            this.MapEvents();

        }
        #endregion

        #region Public Properties

        /// <summary>
        /// <para>Gets or sets if the Color Picker border wil change the appearance when focused.</para>
        /// </summary>
        [Description("Indicates if the Color Picker border will change the appearance when focused.")]
        [Category("Appearance")]
        public bool FocusColorActive
        {
            get { return this._focusColorActive; }
            // This only sets the flag. Turning it off while the border shows the focus color
            // leaves that color in place.
            set { this._focusColorActive = value; }
        }

        /// <summary>
        /// <para>Gets or sets if the window has a task bar button when it is visible.</para>
        /// </summary>
        [Description("Indicates whether the Color Picker Window has a task bar button.")]
        [Category("Color Picker Window - Behavior")]
        public bool ColorPickerWindowShowInTaskbar
        {
            // This and the following properties store nothing in this control. The window is the
            // only owner of the value, so the getter always reflects the window's current state.
            get { return this._colorSelectorWindow.ShowInTaskbar; }
            set { this._colorSelectorWindow.ShowInTaskbar = value; }
        }

        /// <summary>
        /// <para>Gets or sets a value indicating whether the Color Picker Window appear in the topmost z-order.</para>
        /// </summary>
        [Description("Indicates whether the Color Picker Window appears in the topmost z-order.")]
        [Category("Color Picker Window - Behavior")]
        public bool ColorPickerWindowTopmost
        {
            get { return this._colorSelectorWindow.Topmost; }
            set { this._colorSelectorWindow.Topmost = value; }
        }

        /// <summary>
        /// <para>Gets or sets the border color when it has focus.</para>
        /// </summary>
        [Description("Color of the Border when it is on Focus.")]
        [Category("Appearance")]
        public System.Windows.Media.Color OverBorderColor
        {
            get { return this._overBorderColor; }
            // The stored color is used on the next OnFocus call. The current stroke is not changed
            // by this setter.
            set { this._overBorderColor = value; }
        }

        /// <summary>
        /// <para>Gets or sets the border color when it is not on Focus.</para>
        /// </summary>
        [Description("Color of the Border when it is not on Focus.")]
        [Category("Appearance")]
        public System.Windows.Media.Color OutBorderColor
        {
            get { return this._outBorderColor; }
            // The stored color is used on the next OutFocus call. The current stroke is not
            // changed by this setter.
            set { this._outBorderColor = value; }
        }
        #endregion

        #region Color Picker Window Properties

        /// <summary>
        /// <para>Gets or sets the selected color.</para>
        /// </summary>
        [Description("Selected Color.")]
        [Category("Color Picker Window - Selection")]
        public System.Windows.Media.Color SelectedColor
        {
            get { return this._selectedColor; }
            set
            {
                // The field is assigned before the display refresh, because UpdateSelectedColor
                // reads the field and not the value.
                this._selectedColor = value;
                // Assigning the same color again still rebuilds the fill brush. No change event is
                // raised from here.
                this.UpdateSelectedColor();
            }
        }

        /// <summary>
        /// <para>Gets or Sets the background Brush of the Panels.</para>
        /// </summary>
        [Description("Color Picker Window Background Brush.")]
        [Category("Color Picker Window - Texts")]
        public System.Windows.Media.Brush ColorPickerWindowBackgroundBrush
        {
            // The brush object is handed to the window as given, and the getter returns whatever
            // the window currently holds.
            get { return this._colorSelectorWindow.PanelBackgroundBrush; }
            set { this._colorSelectorWindow.PanelBackgroundBrush = value; }
        }

        /// <summary>
        /// <para>Gets or sets the text of the selected color.</para>
        /// </summary>
        [Description("Color Picker Window Selected Color Label Text.")]
        [Category("Color Picker Window - Texts")]
        public string ColorPickerWindowSelectedColorText
        {
            get { return this._colorSelectorWindow.SelectedColorText; }
            set { this._colorSelectorWindow.SelectedColorText = value; }
        }

        /// <summary>
        /// <para>Gets or sets the text of the selected color in HTML Format.</para>
        /// </summary>
        [Description("Color Picker Window Selected HTML Color Label Text.")]
        [Category("Color Picker Window - Texts")]
        public string ColorPickerWindowSelectedHTMLColorText
        {
            get { return this._colorSelectorWindow.SelectedHTMLColorText; }
            set { this._colorSelectorWindow.SelectedHTMLColorText = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Color Picker Window Title.</para>
        /// </summary>
        [Description("Color Picker Window Title.")]
        [Category("Color Picker Window - Texts")]
        public string ColorPickerWindowTitle
        {
            get { return this._colorSelectorWindow.Title; }
            set { this._colorSelectorWindow.Title = value; }
        }

        /// <summary>
        /// <para>Gets or Sets the TextBox R Border Color.</para>
        /// </summary>
        [Description("Color Picker Window TextBox R Border Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxRBorderBrush
        {
            get { return this._colorSelectorWindow.TextBoxRBorderBrush; }
            set { this._colorSelectorWindow.TextBoxRBorderBrush = value; }
        }

        /// <summary>
        /// <para>Gets or sets the TextBox G Border Color.</para>
        /// </summary>
        [Description("Color Picker Window TextBox G Border Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxGBorderBrush
        {
            get { return this._colorSelectorWindow.TextBoxGBorderBrush; }
            set { this._colorSelectorWindow.TextBoxGBorderBrush = value; }
        }

        /// <summary>
        /// <para>Gets or sets the TextBox B Border Color.</para>
        /// </summary>
        [Description("Color Picker Window TextBox B Border Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxBBorderBrush
        {
            get { return this._colorSelectorWindow.TextBoxBBorderBrush; }
            set { this._colorSelectorWindow.TextBoxBBorderBrush = value; }
        }

        /// <summary>
        /// <para>Gets or sets the TextBox R Background Color.</para>
        /// </summary>
        [Description("Color Picker Window TextBox R Background Brush.")]
        [Category("Color Picker Window - Background Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxRBackgroundBrush
        {
            get { return this._colorSelectorWindow.TextBoxRBackgroundBrush; }
            set { this._colorSelectorWindow.TextBoxRBackgroundBrush = value; }
        }

        /// <summary>
        /// <para>Gets or sets the TextBox G Background Color.</para>
        /// </summary>
        [Description("Color Picker Window TextBox G Background Brush.")]
        [Category("Color Picker Window - Background Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxGBackgroundBrush
        {
            get { return this._colorSelectorWindow.TextBoxGBackgroundBrush; }
            set { this._colorSelectorWindow.TextBoxGBackgroundBrush = value; }
        }

        /// <summary>
        /// <para>Gets or sets the TextBox B Background Color.</para>
        /// </summary>
        [Description("Color Picker Window TextBox B Background Brush.")]
        [Category("Color Picker Window - Background Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxBBackgroundBrush
        {
            get { return this._colorSelectorWindow.TextBoxBBackgroundBrush; }
            set { this._colorSelectorWindow.TextBoxBBackgroundBrush = value; }
        }

        /// <summary>
        /// <para>Gets or sets the TextBox HTML Color Border Color.</para>
        /// </summary>
        [Description("Color Picker Window TextBox HTML Color Border Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxHTMLColorBorderBrush
        {
            get { return this._colorSelectorWindow.TextBoxHTMLColorBorderBrush; }
            set { this._colorSelectorWindow.TextBoxHTMLColorBorderBrush = value; }
        }

        /// <summary>
        /// <para>Gets or sets the TextBox HTML Background Color.</para>
        /// </summary>
        [Description("Color Picker Window TextBox HTML Color Background Brush.")]
        [Category("Color Picker Window - Background Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowTextBoxHTMLColorBackgroundBrush
        {
            get { return this._colorSelectorWindow.TextBoxHTMLColorBackgroundBrush; }
            set { this._colorSelectorWindow.TextBoxHTMLColorBackgroundBrush = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Ok Button Text.</para>
        /// </summary>
        [Description("Color Picker Window Ok Button Text.")]
        [Category("Color Picker Window - Texts")]
        public string ColorPickerWindowOkButtonText
        {
            get { return this._colorSelectorWindow.OkButtonText; }
            set { this._colorSelectorWindow.OkButtonText = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Cancel Button Text.</para>
        /// </summary>
        [Description("Color Picker Window Cancel Button Text.")]
        [Category("Color Picker Window - Texts")]
        public string ColorPickerWindowCancelButtonText
        {
            get { return this._colorSelectorWindow.CancelButtonText; }
            set { this._colorSelectorWindow.CancelButtonText = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Ok Button Background color.</para>
        /// </summary>
        [Description("Color Picker Window Ok Button Background Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowOkButtonBackgroundBrush
        {
            get { return this._colorSelectorWindow.OkButtonBackgroundBrush; }
            set { this._colorSelectorWindow.OkButtonBackgroundBrush = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Cancel Button Background color.</para>
        /// </summary>
        [Description("Color Picker Window Cancel Button Background Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowCancelButtonBackgroundBrush
        {
            get { return this._colorSelectorWindow.CancelButtonBackgroundBrush; }
            set { this._colorSelectorWindow.CancelButtonBackgroundBrush = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Ok Button Border Color.</para>
        /// </summary>
        [Description("Color Picker Window Ok Button Border Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowOkButtonBorderBrush
        {
            get { return this._colorSelectorWindow.OkButtonBorderBrush; }
            set { this._colorSelectorWindow.OkButtonBorderBrush = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Cancel Button Border Color.</para>
        /// </summary>
        [Description("Color Picker Window Cancel Button Border Brush.")]
        [Category("Color Picker Window - Border Brushes")]
        public System.Windows.Media.Brush ColorPickerWindowCancelButtonBorderBrush
        {
            get { return this._colorSelectorWindow.CancelButtonBorderBrush; }
            set { this._colorSelectorWindow.CancelButtonBorderBrush = value; }
        }

        /// <summary>
        /// <para>Gets or Sets the FontFamily of the Selected Color Label.</para>
        /// </summary>
        [Description("Color Picker Window Selected Color Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public System.Windows.Media.FontFamily ColorPickerWindowSelectedColorFontFamily
        {
            get { return this._colorSelectorWindow.SelectedColorFontFamily; }
            set { this._colorSelectorWindow.SelectedColorFontFamily = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontFamily of the Selected Color HTML Label.</para>
        /// </summary>
        [Description("Color Picker Window Label HTML Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public System.Windows.Media.FontFamily ColorPickerWindowSelectedHTMLColorFontFamily
        {
            get { return this._colorSelectorWindow.SelectedHTMLColorFontFamily; }
            set { this._colorSelectorWindow.SelectedHTMLColorFontFamily = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontFamily of the TextBox of the R Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box R Color Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public System.Windows.Media.FontFamily ColorPickerWindowTextBoxRFontFamily
        {
            get { return this._colorSelectorWindow.TextBoxRFontFamily; }
            set { this._colorSelectorWindow.TextBoxRFontFamily = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontFamily of the Label of the TextBox of the R Color.</para>
        /// </summary>
        [Description("Color Picker Window Label R Color Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public System.Windows.Media.FontFamily ColorPickerWindowTextBoxRLabelFontFamily
        {
            get { return this._colorSelectorWindow.TextBoxRLabelFontFamily; }
            set { this._colorSelectorWindow.TextBoxRLabelFontFamily = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontFamily of the TextBox of the G Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box G Color Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public System.Windows.Media.FontFamily ColorPickerWindowTextBoxGFontFamily
        {
            get { return this._colorSelectorWindow.TextBoxGFontFamily; }
            set { this._colorSelectorWindow.TextBoxGFontFamily = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontFamily of the Label of the TextBox of the G Color.</para>
        /// </summary>
        [Description("Color Picker Window Label G Color Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public System.Windows.Media.FontFamily ColorPickerWindowTextBoxGLabelFontFamily
        {
            get { return this._colorSelectorWindow.TextBoxGLabelFontFamily; }
            set { this._colorSelectorWindow.TextBoxGLabelFontFamily = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontFamily of the TextBox of the B Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box B Color Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public System.Windows.Media.FontFamily ColorPickerWindowTextBoxBFontFamily
        {
            get { return this._colorSelectorWindow.TextBoxBFontFamily; }
            set { this._colorSelectorWindow.TextBoxBFontFamily = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontFamily of the Label of the TextBox of the B Color.</para>
        /// </summary>
        [Description("Color Picker Window Label B Color Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public System.Windows.Media.FontFamily ColorPickerWindowTextBoxBLabelFontFamily
        {
            get { return this._colorSelectorWindow.TextBoxBLabelFontFamily; }
            set { this._colorSelectorWindow.TextBoxBLabelFontFamily = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontFamily of the TextBox of the HTML Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box HTML Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public System.Windows.Media.FontFamily ColorPickerWindowTextBoxHTMLFontFamily
        {
            get { return this._colorSelectorWindow.TextBoxHTMLFontFamily; }
            set { this._colorSelectorWindow.TextBoxHTMLFontFamily = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontFamily of the Ok Button.</para>
        /// </summary>
        [Description("Color Picker Window Ok Button Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public System.Windows.Media.FontFamily ColorPickerWindowOkButtonFontFamily
        {
            get { return this._colorSelectorWindow.OkButtonFontFamily; }
            set { this._colorSelectorWindow.OkButtonFontFamily = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontFamily of the Cancel Button.</para>
        /// </summary>
        [Description("Color Picker Window Cancel Button Font Family.")]
        [Category("Color Picker Window - Font Families")]
        public System.Windows.Media.FontFamily ColorPickerWindowCancelButtonFontFamily
        {
            get { return this._colorSelectorWindow.CancelButtonFontFamily; }
            set { this._colorSelectorWindow.CancelButtonFontFamily = value; }
        }

        /// <summary>
        /// <para>Gets or Sets the FontSize of the Selected Color Label.</para>
        /// </summary>
        [Description("Color Picker Window Selected Color Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowSelectedColorFontSize
        {
            get { return this._colorSelectorWindow.SelectedColorFontSize; }
            set { this._colorSelectorWindow.SelectedColorFontSize = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontSize of the Selected Color HTML Label.</para>
        /// </summary>
        [Description("Color Picker Window Label HTML Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowSelectedHTMLColorFontSize
        {
            get { return this._colorSelectorWindow.SelectedHTMLColorFontSize; }
            set { this._colorSelectorWindow.SelectedHTMLColorFontSize = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontSize of the TextBox of the R Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box R Color Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowTextBoxRFontSize
        {
            get { return this._colorSelectorWindow.TextBoxRFontSize; }
            set { this._colorSelectorWindow.TextBoxRFontSize = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontSize of the Label of the TextBox of the R Color.</para>
        /// </summary>
        [Description("Color Picker Window Label R Color Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowTextBoxRLabelFontSize
        {
            get { return this._colorSelectorWindow.TextBoxRLabelFontSize; }
            set { this._colorSelectorWindow.TextBoxRLabelFontSize = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontSize of the TextBox of the G Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box G Color Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowTextBoxGFontSize
        {
            get { return this._colorSelectorWindow.TextBoxGFontSize; }
            set { this._colorSelectorWindow.TextBoxGFontSize = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontSize of the Label of the TextBox of the G Color.</para>
        /// </summary>
        [Description("Color Picker Window Label G Color Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowTextBoxGLabelFontSize
        {
            get { return this._colorSelectorWindow.TextBoxGLabelFontSize; }
            set { this._colorSelectorWindow.TextBoxGLabelFontSize = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontSize of the TextBox of the B Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box B Color Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowTextBoxBFontSize
        {
            get { return this._colorSelectorWindow.TextBoxBFontSize; }
            set { this._colorSelectorWindow.TextBoxBFontSize = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontSize of the Label of the TextBox of the B Color.</para>
        /// </summary>
        [Description("Color Picker Window Label B Color Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowTextBoxBLabelFontSize
        {
            get { return this._colorSelectorWindow.TextBoxBLabelFontSize; }
            set { this._colorSelectorWindow.TextBoxBLabelFontSize = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontSize of the TextBox of the HTML Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box HTML Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowTextBoxHTMLFontSize
        {
            get { return this._colorSelectorWindow.TextBoxHTMLFontSize; }
            set { this._colorSelectorWindow.TextBoxHTMLFontSize = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontSize of the Ok Button.</para>
        /// </summary>
        [Description("Color Picker Window Ok Button Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowOkButtonFontSize
        {
            get { return this._colorSelectorWindow.OkButtonFontSize; }
            set { this._colorSelectorWindow.OkButtonFontSize = value; }
        }

        /// <summary>
        /// <para>Gets or sets the FontSize of the Cancel Button.</para>
        /// </summary>
        [Description("Color Picker Window Cancel Button Font Size.")]
        [Category("Color Picker Window - Font Sizes")]
        public double ColorPickerWindowCancelButtonFontSize
        {
            get { return this._colorSelectorWindow.CancelButtonFontSize; }
            set { this._colorSelectorWindow.CancelButtonFontSize = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Horizontal Alignment of the Selected Color Label.</para>
        /// </summary>
        [Description("Color Picker Window Selected Color Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowSelectedColorContentHorizontalAlignment
        {
            get { return this._colorSelectorWindow.SelectedColorContentHorizontalAlignment; }
            set { this._colorSelectorWindow.SelectedColorContentHorizontalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Horizontal Alignment of the Selected HTML Label.</para>
        /// </summary>
        [Description("Color Picker Window Label HTML Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowSelectedHTMLColorContentHorizontalAlignment
        {
            get { return this._colorSelectorWindow.SelectedHTMLColorContentHorizontalAlignment; }
            set { this._colorSelectorWindow.SelectedHTMLColorContentHorizontalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Horizontal Alignment of the TextBox of the R Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box R Color Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowTextBoxRContentHorizontalAlignment
        {
            get { return this._colorSelectorWindow.TextBoxRContentHorizontalAlignment; }
            set { this._colorSelectorWindow.TextBoxRContentHorizontalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Horizontal Alignment of the Label of the TextBox of the R Color.</para>
        /// </summary>
        [Description("Color Picker Window Label R Color Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowTextBoxRLabelContentHorizontalAlignment
        {
            get { return this._colorSelectorWindow.TextBoxRLabelContentHorizontalAlignment; }
            set { this._colorSelectorWindow.TextBoxRLabelContentHorizontalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Horizontal Alignment of the TextBox of the G Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box G Color Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowTextBoxGContentHorizontalAlignment
        {
            get { return this._colorSelectorWindow.TextBoxGContentHorizontalAlignment; }
            set { this._colorSelectorWindow.TextBoxGContentHorizontalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Horizontal Alignment of the Label of the TextBox of the G Color.</para>
        /// </summary>
        [Description("Color Picker Window Label G Color Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowTextBoxGLabelContentHorizontalAlignment
        {
            get { return this._colorSelectorWindow.TextBoxGLabelContentHorizontalAlignment; }
            set { this._colorSelectorWindow.TextBoxGLabelContentHorizontalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Horizontal Alignment of the TextBox of the B Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box B Color Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowTextBoxBContentHorizontalAlignment
        {
            get { return this._colorSelectorWindow.TextBoxBContentHorizontalAlignment; }
            set { this._colorSelectorWindow.TextBoxBContentHorizontalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Horizontal Alignment of the Label of the TextBox of the B Color.</para>
        /// </summary>
        [Description("Color Picker Window Label B Color Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowTextBoxBLabelContentHorizontalAlignment
        {
            get { return this._colorSelectorWindow.TextBoxBLabelContentHorizontalAlignment; }
            set { this._colorSelectorWindow.TextBoxBLabelContentHorizontalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Horizontal Alignment of the TextBox of the HTML Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box HTML Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowTextBoxHTMLContentHorizontalAlignment
        {
            get { return this._colorSelectorWindow.TextBoxHTMLContentHorizontalAlignment; }
            set { this._colorSelectorWindow.TextBoxHTMLContentHorizontalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Horizontal Alignment of the Ok Button.</para>
        /// </summary>
        [Description("Color Picker Window Ok Button Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignmentss")]
        public System.Windows.HorizontalAlignment ColorPickerWindowOkButtonContentHorizontalAlignment
        {
            get { return this._colorSelectorWindow.OkButtonContentHorizontalAlignment; }
            set { this._colorSelectorWindow.OkButtonContentHorizontalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Horizontal Alignment of the Cancel Button.</para>
        /// </summary>
        [Description("Color Picker Window Cancel Button Content Horizontal Alignment.")]
        [Category("Color Picker Window - Horizontal Alignments")]
        public System.Windows.HorizontalAlignment ColorPickerWindowCancelButtonContentHorizontalAlignment
        {
            get { return this._colorSelectorWindow.CancelButtonContentHorizontalAlignment; }
            set { this._colorSelectorWindow.CancelButtonContentHorizontalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Vertical Alignment of the Selected Color Label.</para>
        /// </summary>
        [Description("Color Picker Window Selected Color Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowSelectedColorContentVerticalAlignment
        {
            get { return this._colorSelectorWindow.SelectedColorContentVerticalAlignment; }
            set { this._colorSelectorWindow.SelectedColorContentVerticalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Vertical Alignment of the Selected HTML Label.</para>
        /// </summary>
        [Description("Color Picker Window Label HTML Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowSelectedHTMLColorContentVerticalAlignment
        {
            get { return this._colorSelectorWindow.SelectedHTMLColorContentVerticalAlignment; }
            set { this._colorSelectorWindow.SelectedHTMLColorContentVerticalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Vertical Alignment of the TextBox of the R Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box R Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowTextBoxRContentVerticalAlignment
        {
            get { return this._colorSelectorWindow.TextBoxRContentVerticalAlignment; }
            set { this._colorSelectorWindow.TextBoxRContentVerticalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Vertical Alignment of the Label of the TextBox of the R Color.</para>
        /// </summary>
        [Description("Color Picker Window Label R Color Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowTextBoxRLabelContentVerticalAlignment
        {
            get { return this._colorSelectorWindow.TextBoxRLabelContentVerticalAlignment; }
            set { this._colorSelectorWindow.TextBoxRLabelContentVerticalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Vertical Alignment of the TextBox of the G Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box G Color Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowTextBoxGContentVerticalAlignment
        {
            get { return this._colorSelectorWindow.TextBoxGContentVerticalAlignment; }
            set { this._colorSelectorWindow.TextBoxGContentVerticalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Vertical Alignment of the Label of the TextBox of the G Color.</para>
        /// </summary>
        [Description("Color Picker Window Label G Color Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowTextBoxGLabelContentVerticalAlignment
        {
            get { return this._colorSelectorWindow.TextBoxGLabelContentVerticalAlignment; }
            set { this._colorSelectorWindow.TextBoxGLabelContentVerticalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Vertical Alignment of the TextBox of the B Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box B Color Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowTextBoxBContentVerticalAlignment
        {
            get { return this._colorSelectorWindow.TextBoxBContentVerticalAlignment; }
            set { this._colorSelectorWindow.TextBoxBContentVerticalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Vertical Alignment of the Label of the TextBox of the B Color.</para>
        /// </summary>
        [Description("Color Picker Window Label B Color Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowTextBoxBLabelContentVerticalAlignment
        {
            get { return this._colorSelectorWindow.TextBoxBLabelContentVerticalAlignment; }
            set { this._colorSelectorWindow.TextBoxBLabelContentVerticalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Vertical Alignment of the TextBox of the HTML Color.</para>
        /// </summary>
        [Description("Color Picker Window Text Box HTML Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowTextBoxHTMLContentVerticalAlignment
        {
            get { return this._colorSelectorWindow.TextBoxHTMLContentVerticalAlignment; }
            set { this._colorSelectorWindow.TextBoxHTMLContentVerticalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Vertical Alignment of the Ok Button.</para>
        /// </summary>
        [Description("Color Picker Window Ok Button Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowOkButtonContentVerticalAlignment
        {
            get { return this._colorSelectorWindow.OkButtonContentVerticalAlignment; }
            set { this._colorSelectorWindow.OkButtonContentVerticalAlignment = value; }
        }

        /// <summary>
        /// <para>Gets or sets the Vertical Alignment of the Cancel Button.</para>
        /// </summary>
        [Description("Color Picker Window Cancel Button Content Vertical Alignment.")]
        [Category("Color Picker Window - Vertical Alignments")]
        public System.Windows.VerticalAlignment ColorPickerWindowCancelButtonContentVerticalAlignment
        {
            get { return this._colorSelectorWindow.CancelButtonContentVerticalAlignment; }
            set { this._colorSelectorWindow.CancelButtonContentVerticalAlignment = value; }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Gets if the object has been disposed
        /// </summary>
        public bool IsDisposed
        {
            get { return this._isDisposed; }
        }

        /// <summary>
        /// <para>Releases all resources used by this RoundedColorPicker object.</para>
        /// </summary>
        /// <remarks>Call Dispose when you are finished using the RoundedColorPicker. The Dispose method leaves the RoundedColorPicker in an unusable state. After calling Dispose, you must release all references to the RoundedColorPicker so the garbage collector can reclaim the memory that the RoundedColorPicker was occupying.
        /// </remarks>
        public void Dispose()
        {
            // Repeated calls do nothing after the first, because _isDisposed is set only at the
            // end of this block.
            if (!this.IsDisposed)
            {
                // The window is disposed together with this control, since this control created it
                // and holds the only reference shown here.
                if (this._colorSelectorWindow != null)
                {
                    this._colorSelectorWindow.Dispose();
                }

                GC.ReRegisterForFinalize(this._focusColorActive);
                GC.ReRegisterForFinalize(this._overBorderColor);
                GC.ReRegisterForFinalize(this._outBorderColor);
                GC.ReRegisterForFinalize(this._selectedColor);
                GC.ReRegisterForFinalize(this);
                // After this point the properties still forward to the disposed window. IsDisposed
                // is the only way shown for callers to detect that state.
                this._isDisposed = true;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// <para>Imports the image needed by the Color Picker Object from the ressources.</para>
        /// </summary>
        private void FillImageSource()
        {
            MemoryStream _memoryStreamImg = null;
            System.Windows.Media.Imaging.BitmapImage myResourceImage = null;
            try
            {
                // The stream is filled by saving the resource image as PNG, and BitmapImage then
                // decodes it from that stream.
                _memoryStreamImg = new MemoryStream();
                Properties.Resources.SelectorIcon.Save(_memoryStreamImg, ImageFormat.Png);
                _memoryStreamImg.Position = 0;
                myResourceImage = new System.Windows.Media.Imaging.BitmapImage();
                myResourceImage.BeginInit();
                myResourceImage.StreamSource = _memoryStreamImg;
                // OnLoad makes the image decode fully during EndInit. After that the bitmap no
                // longer depends on the stream staying readable.
                myResourceImage.CacheOption = BitmapCacheOption.OnLoad;
                myResourceImage.EndInit();
                // The source is assigned only after a successful EndInit. Any exception on the way
                // leaves imgSelector with no source.
                this.imgSelector.Source = myResourceImage;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// <para>Maps the events of the user control</para>
        /// </summary>
        private void MapEvents()
        {
            // Mouse hover and keyboard focus share the same pair of handlers. Leaving with the
            // mouse therefore restores the normal border even while keyboard focus is still
            // inside, and losing focus does the same while the pointer is still over the control.
            this.MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnFocus);
            this.MouseLeave += new System.Windows.Input.MouseEventHandler(this.OutFocus);
            this.GotFocus += new RoutedEventHandler(this.OnFocus);
            this.LostFocus += new RoutedEventHandler(this.OutFocus);
            // MouseDown is handled on the whole control, so a click anywhere, including on the
            // clean button, arrives here after any child handler.
            this.MouseDown += new MouseButtonEventHandler(this.OnMouseDown);
            // Both the rectangle and the X polygon get every handler, so a press on either shape
            // clears the color and updates the hover flag.
            this.cleanButton.MouseDown += new MouseButtonEventHandler(this.OnClean);
            this.cleanX.MouseDown += new MouseButtonEventHandler(this.OnClean);
            this.cleanButton.MouseEnter += new MouseEventHandler(this.OnCleanOver);
            this.cleanX.MouseEnter += new MouseEventHandler(this.OnCleanOver);
            this.cleanButton.MouseLeave += new MouseEventHandler(this.OnCleanOut);
            this.cleanX.MouseLeave += new MouseEventHandler(this.OnCleanOut);
        }

        /// <summary>
        /// <para>Updates the color that is currently selected.</para>
        /// </summary>
        private void UpdateSelectedColor()
        {
            // Transparent is the "no color" value: it shows the empty state and hides the clean
            // button. The comparison is exact on all four channels, so any other fully transparent
            // color, such as one with alpha 0 but non-white RGB, counts as a real selection.
            if (this._selectedColor == System.Windows.Media.Colors.Transparent)
            {
                this.cnvEmptySelectedColor.Visibility = Visibility.Visible;
                this.cnvSelectedColor.Visibility = Visibility.Hidden;
                // The clean canvas is hidden while nothing is selected. OnCleanOver checks this
                // visibility, so the flag cannot be set while there is nothing to clear.
                this.cnvClean.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                this.cnvEmptySelectedColor.Visibility = Visibility.Hidden;
                // A new brush is built on every update, so the fill always matches the current
                // _selectedColor.
                this.recSelectedColor.Fill = new SolidColorBrush(this._selectedColor);
                this.cnvSelectedColor.Visibility = Visibility.Visible;
                this.cnvClean.Visibility = System.Windows.Visibility.Visible;
            }
        }
        #endregion

        #region Selected Color

        /// <summary>
        /// <para>Handles the event of the Control getting the focus.</para>
        /// </summary>
        private void OnFocus()
        {
            // The border color changes only when FocusColorActive is true. The cursor changes
            // regardless of that setting.
            if (this._focusColorActive)
            {
                // OverBorderColor is read at this moment. Changing the property does not repaint a
                // border that is already showing, and the new color appears on the next enter or
                // focus.
                this.MainObjet.Stroke = new SolidColorBrush(this._overBorderColor);
            }
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }
        private void OnFocus(object sender, RoutedEventArgs e)
        {
            this.OnFocus();
        }
        private void OnFocus(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.OnFocus();
        }

        /// <summary>
        /// <para>Handles The event of the user clicking on the control.</para>
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the clean button reaches OnClean on the child shape and then bubbles up
            // to this handler. The flag, set on MouseEnter of the button, is what stops the window
            // from opening on that same click.
            if (!this._mouseOverCleanButton)
            {
                // Show is not modal. Control returns at once, and the result comes back later
                // through OnWindowColorSelectionChange.
                this._colorSelectorWindow.Show();
            }
        }

        private void OnClean(object sender, MouseButtonEventArgs e)
        {
            // This goes through the property setter so the display switches to the empty state.
            // The setter raises no change event.
            this.SelectedColor = System.Windows.Media.Colors.Transparent;
        }

        private void OnCleanOut(object sender, MouseEventArgs e)
        {
            // The flag is cleared on leaving either the rectangle or the X. The two shapes
            // overlap, so moving from one to the other can briefly clear the flag until the next
            // MouseEnter sets it again.
            this._mouseOverCleanButton = false;
        }

        private void OnCleanOver(object sender, MouseEventArgs e)
        {
            // The flag is set only while the clean button is shown. Entering the hidden button's
            // area therefore never blocks opening the window.
            if (cnvClean.Visibility == Visibility.Visible)
            {
                this._mouseOverCleanButton = true;
            }
        }
        #endregion

        #region Go Focus

        /// <summary>
        /// <para>Handles the event of the Control loosing the focus.</para>
        /// </summary>
        private void OutFocus()
        {
            // This mirrors OnFocus. With FocusColorActive set to false, the stroke keeps whatever
            // color it last had, which is Black from the XAML if it has never changed.
            if (this._focusColorActive)
            {
                // OutBorderColor is read here, so a new value takes effect on the next leave or
                // loss of focus.
                this.MainObjet.Stroke = new SolidColorBrush(this._outBorderColor);
            }
            // The arrow cursor is set explicitly, not cleared, so a Cursor assigned to the control
            // from outside is overwritten here.
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        private void OutFocus(object sender, RoutedEventArgs e)
        {
            this.OutFocus();
        }
        private void OutFocus(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.OutFocus();
        }
        #endregion

        /// <summary>
        /// <para>Handles the event of the ColorSelectorWindow color selection change.</para>
        /// </summary>
        /// <param name="sender">Owner of the event</param>
        /// <param name="Color">The selected color</param>
        private void OnWindowColorSelectionChange(object sender, System.Windows.Media.Color Color)
        {
            // The control's own state is updated first, so subscribers that read SelectedColor
            // inside the event already see the new value.
            this.SelectedColor = Color;
            // The handler is checked for null because no one has to subscribe. The color passed on
            // is the one received from the window, unchanged.
            if (this.OnColorSelectionChange != null)
            {
                this.OnColorSelectionChange(this, Color);
            }

        }
    }
}
