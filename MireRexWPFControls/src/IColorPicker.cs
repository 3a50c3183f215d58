/*
 * Defines the contract for a WPF color picker. It holds the selected color, two border colors and
 * a focus flag. Most members style a separate picker window: its texts, brushes, fonts, font sizes
 * and content alignments for the selected-color labels, the R, G, B and HTML text boxes with their
 * labels, and the OK and Cancel buttons. It also has an event that reports a color through the
 * delegate declared here.
 */
namespace MireRex.WPF.Controls
{
  #region Using Directives

  using System.Runtime.InteropServices;
  using System.Windows.Media;
  using System.Windows;

  #endregion

  #region Delegats
  /// <summary>
  /// Handlers get the color as a System.Windows.Media.Color struct, so each call receives its own
  /// copy. The parameter name Color matches its type name, which C# allows.
  /// </summary>
  public delegate void ColorSelectedEventHandler(object sender, Color Color);
  #endregion

  /// <summary>
  /// Setting ComVisible to true exposes this interface to COM interop, whatever the assembly-level
  /// setting is.
  /// </summary>
  [ComVisibleAttribute(true)]
  public interface IColorPicker
  {
    #region Properties
    bool FocusColorActive { get; set; }
    /// <summary>
    /// The two border colors are plain Color values, unlike the window styling below, which uses
    /// Brush. An implementer must wrap these in a brush before painting with them.
    /// </summary>
    Color OverBorderColor { get; set; }
    Color OutBorderColor { get; set; }
    /// <summary>
    /// SelectedColor has the same Color type that the OnColorSelectionChange event carries, so the
    /// property and the event describe the same kind of value.
    /// </summary>
    Color SelectedColor{get;set;}
        /// <summary>
        /// Every ColorPickerWindow member configures the picker window rather than the control
        /// itself. The brush members are typed as Brush, so solid, gradient or image brushes all
        /// fit.
        /// </summary>
        Brush ColorPickerWindowBackgroundBrush { get; set; }
        string ColorPickerWindowTitle { get; set; }
        string ColorPickerWindowSelectedColorText { get; set; }
        string ColorPickerWindowSelectedHTMLColorText { get; set; }
        /// <summary>
        /// These two flags share their names with the ShowInTaskbar and Topmost properties of the
        /// WPF Window class.
        /// </summary>
        bool ColorPickerWindowShowInTaskbar { get; set; }
        bool ColorPickerWindowTopmost { get; set; }
        /// <summary>
        /// The R, G and B text boxes each have their own border and background brush, so each
        /// channel can be tinted on its own.
        /// </summary>
        Brush ColorPickerWindowTextBoxRBorderBrush { get; set; }
        Brush ColorPickerWindowTextBoxGBorderBrush { get; set; }
        Brush ColorPickerWindowTextBoxBBorderBrush { get; set; }
        Brush ColorPickerWindowTextBoxRBackgroundBrush { get; set; }
        Brush ColorPickerWindowTextBoxGBackgroundBrush { get; set; }
        Brush ColorPickerWindowTextBoxBBackgroundBrush { get; set; }
        Brush ColorPickerWindowTextBoxHTMLColorBorderBrush { get; set; }
        Brush ColorPickerWindowTextBoxHTMLColorBackgroundBrush { get; set; }
        string ColorPickerWindowOkButtonText { get; set; }
        string ColorPickerWindowCancelButtonText { get; set; }
        Brush ColorPickerWindowOkButtonBackgroundBrush { get; set; }
        Brush ColorPickerWindowCancelButtonBackgroundBrush { get; set; }
        Brush ColorPickerWindowOkButtonBorderBrush { get; set; }
        Brush ColorPickerWindowCancelButtonBorderBrush { get; set; }
        /// <summary>
        /// Each text box has a font family separate from its label's, which allows eleven
        /// separately styled elements.
        /// </summary>
        FontFamily ColorPickerWindowSelectedColorFontFamily { get; set; }
        FontFamily ColorPickerWindowSelectedHTMLColorFontFamily { get; set; }
        FontFamily ColorPickerWindowTextBoxRFontFamily { get; set; }
        FontFamily ColorPickerWindowTextBoxRLabelFontFamily { get; set; }
        FontFamily ColorPickerWindowTextBoxGFontFamily { get; set; }
        FontFamily ColorPickerWindowTextBoxGLabelFontFamily { get; set; }
        FontFamily ColorPickerWindowTextBoxBFontFamily { get; set; }
        FontFamily ColorPickerWindowTextBoxBLabelFontFamily { get; set; }
        FontFamily ColorPickerWindowTextBoxHTMLFontFamily { get; set; }
        FontFamily ColorPickerWindowOkButtonFontFamily { get; set; }
        FontFamily ColorPickerWindowCancelButtonFontFamily { get; set; }
        /// <summary>
        /// Font sizes are doubles, matching the type of WPF's FontSize. The same eleven elements
        /// listed for font families appear here.
        /// </summary>
        double ColorPickerWindowSelectedColorFontSize { get; set; }
        double ColorPickerWindowSelectedHTMLColorFontSize { get; set; }
        double ColorPickerWindowTextBoxRFontSize { get; set; }
        double ColorPickerWindowTextBoxRLabelFontSize { get; set; }
        double ColorPickerWindowTextBoxGFontSize { get; set; }
        double ColorPickerWindowTextBoxGLabelFontSize { get; set; }
        double ColorPickerWindowTextBoxBFontSize { get; set; }
        double ColorPickerWindowTextBoxBLabelFontSize { get; set; }
        double ColorPickerWindowTextBoxHTMLFontSize { get; set; }
        double ColorPickerWindowOkButtonFontSize { get; set; }
        double ColorPickerWindowCancelButtonFontSize { get; set; }
        /// <summary>
        /// The fully qualified System.Windows.HorizontalAlignment names the same enum that the
        /// using directive already imports.
        /// </summary>
        System.Windows.HorizontalAlignment ColorPickerWindowSelectedColorContentHorizontalAlignment { get; set; }
        System.Windows.HorizontalAlignment ColorPickerWindowSelectedHTMLColorContentHorizontalAlignment { get; set; }
        System.Windows.HorizontalAlignment ColorPickerWindowTextBoxRContentHorizontalAlignment { get; set; }
        System.Windows.HorizontalAlignment ColorPickerWindowTextBoxRLabelContentHorizontalAlignment { get; set; }
        System.Windows.HorizontalAlignment ColorPickerWindowTextBoxGContentHorizontalAlignment { get; set; }
        System.Windows.HorizontalAlignment ColorPickerWindowTextBoxGLabelContentHorizontalAlignment { get; set; }
        System.Windows.HorizontalAlignment ColorPickerWindowTextBoxBContentHorizontalAlignment { get; set; }
        System.Windows.HorizontalAlignment ColorPickerWindowTextBoxBLabelContentHorizontalAlignment { get; set; }
        System.Windows.HorizontalAlignment ColorPickerWindowTextBoxHTMLContentHorizontalAlignment { get; set; }
        System.Windows.HorizontalAlignment ColorPickerWindowOkButtonContentHorizontalAlignment { get; set; }
        System.Windows.HorizontalAlignment ColorPickerWindowCancelButtonContentHorizontalAlignment { get; set; }
        /// <summary>
        /// Vertical alignment covers the same eleven elements in the same order as the horizontal
        /// alignment list above.
        /// </summary>
        System.Windows.VerticalAlignment ColorPickerWindowSelectedColorContentVerticalAlignment { get; set; }
        System.Windows.VerticalAlignment ColorPickerWindowSelectedHTMLColorContentVerticalAlignment { get; set; }
        System.Windows.VerticalAlignment ColorPickerWindowTextBoxRContentVerticalAlignment { get; set; }
        System.Windows.VerticalAlignment ColorPickerWindowTextBoxRLabelContentVerticalAlignment { get; set; }
        System.Windows.VerticalAlignment ColorPickerWindowTextBoxGContentVerticalAlignment { get; set; }
        System.Windows.VerticalAlignment ColorPickerWindowTextBoxGLabelContentVerticalAlignment { get; set; }
        System.Windows.VerticalAlignment ColorPickerWindowTextBoxBContentVerticalAlignment { get; set; }
        System.Windows.VerticalAlignment ColorPickerWindowTextBoxBLabelContentVerticalAlignment { get; set; }
        System.Windows.VerticalAlignment ColorPickerWindowTextBoxHTMLContentVerticalAlignment { get; set; }
        System.Windows.VerticalAlignment ColorPickerWindowOkButtonContentVerticalAlignment { get; set; }
        System.Windows.VerticalAlignment ColorPickerWindowCancelButtonContentVerticalAlignment { get; set; }
        #endregion Properties

    #region Events
    /// <summary>
    /// Subscribers receive the sender and a Color. The interface itself does not say when the event
    /// is raised.
    /// </summary>
    event ColorSelectedEventHandler OnColorSelectionChange;
    #endregion

  }
}
