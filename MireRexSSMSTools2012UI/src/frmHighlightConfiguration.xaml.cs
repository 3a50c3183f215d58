/*
 * Edits the eleven highlight colours in place. StartWindow copies each System.Drawing colour of
 * the given instance into a WPF colour picker and shows the window; Ok converts every picker back
 * and writes it onto the same instance before saving it. The pickers hold copies, so nothing
 * reaches the instance before Ok.
 */
using System;
using System.Windows;
using MireRex.SSMSTools2012.UI.Support;
using MireRex.SSMSTools2012.SaveFiles;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for frmHighlightConfiguration.xaml: the colour of the selection highlight
    /// and of the ten style markers.
    /// </summary>
    public partial class frmHighlightConfiguration : Window
    {
        private Microsoft.VisualStudio.Shell.Package _package;
        /// <summary>
        /// The caller's instance itself, written to by Ok.
        /// </summary>
        private HighlightConfiguration _highlightConfiguration = null;

        public frmHighlightConfiguration()
        {
            InitializeComponent();
        }

        private IServiceProvider ServiceProvider { get { return _package; } }

        /// <summary>
        /// Shows the dialog modally. Ok changes the given instance itself and saves it; the save
        /// raises OnConfigurationUpdated, which refreshes the icons of the marker buttons.
        /// </summary>
        public void StartWindow(Microsoft.VisualStudio.Shell.Package Package, System.Drawing.Icon Icon, ref HighlightConfiguration HighlightConfiguration)
        {
            // The ref only passes the instance in; the parameter is never assigned, so the caller
            // keeps the same object.
            _highlightConfiguration = HighlightConfiguration;
            _package = Package;
            this.Icon = IconConverter.ConvertToImageSorce(Icon, ServiceProvider);

            // Each picker starts from the stored colour, alpha included.
            cpSelectionHighlight.SelectedColor = ToMediaColor(HighlightConfiguration.SelectionHighlightColor);
            cpStyleMarkerOne.SelectedColor = ToMediaColor(HighlightConfiguration.StyleMarkerOneColor);
            cpStyleMarkerTwo.SelectedColor = ToMediaColor(HighlightConfiguration.StyleMarkerTwoColor);
            cpStyleMarkerThree.SelectedColor = ToMediaColor(HighlightConfiguration.StyleMarkerThreeColor);
            cpStyleMarkerFour.SelectedColor = ToMediaColor(HighlightConfiguration.StyleMarkerFourColor);
            cpStyleMarkerFive.SelectedColor = ToMediaColor(HighlightConfiguration.StyleMarkerFiveColor);
            cpStyleMarkerSix.SelectedColor = ToMediaColor(HighlightConfiguration.StyleMarkerSixColor);
            cpStyleMarkerSeven.SelectedColor = ToMediaColor(HighlightConfiguration.StyleMarkerSevenColor);
            cpStyleMarkerEight.SelectedColor = ToMediaColor(HighlightConfiguration.StyleMarkerEightColor);
            cpStyleMarkerNine.SelectedColor = ToMediaColor(HighlightConfiguration.StyleMarkerNineColor);
            cpStyleMarkerTen.SelectedColor = ToMediaColor(HighlightConfiguration.StyleMarkerTenColor);

            this.ShowDialog();
        }

        /// <summary>
        /// Copies the four channels one to one, so no value is scaled or lost: Drawing red (A 255,
        /// R 255, G 0, B 0) becomes Media #FFFF0000.
        /// </summary>
        private static System.Windows.Media.Color ToMediaColor(System.Drawing.Color Value)
        {
            return System.Windows.Media.Color.FromArgb(Value.A, Value.R, Value.G, Value.B);
        }

        /// <summary>
        /// Inverse of ToMediaColor. The result carries no colour name, so a stored Color.Red comes
        /// back with the same ARGB but does not compare equal to Color.Red, since
        /// System.Drawing.Color equality also looks at the name.
        /// </summary>
        private static System.Drawing.Color ToDrawingColor(System.Windows.Media.Color Value)
        {
            return System.Drawing.Color.FromArgb(Value.A, Value.R, Value.G, Value.B);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All eleven colours are written before Save; if Save throws, the message box
                // shows, the window stays open and the instance already holds the new colours.
                _highlightConfiguration.SelectionHighlightColor = ToDrawingColor(cpSelectionHighlight.SelectedColor);
                _highlightConfiguration.StyleMarkerOneColor = ToDrawingColor(cpStyleMarkerOne.SelectedColor);
                _highlightConfiguration.StyleMarkerTwoColor = ToDrawingColor(cpStyleMarkerTwo.SelectedColor);
                _highlightConfiguration.StyleMarkerThreeColor = ToDrawingColor(cpStyleMarkerThree.SelectedColor);
                _highlightConfiguration.StyleMarkerFourColor = ToDrawingColor(cpStyleMarkerFour.SelectedColor);
                _highlightConfiguration.StyleMarkerFiveColor = ToDrawingColor(cpStyleMarkerFive.SelectedColor);
                _highlightConfiguration.StyleMarkerSixColor = ToDrawingColor(cpStyleMarkerSix.SelectedColor);
                _highlightConfiguration.StyleMarkerSevenColor = ToDrawingColor(cpStyleMarkerSeven.SelectedColor);
                _highlightConfiguration.StyleMarkerEightColor = ToDrawingColor(cpStyleMarkerEight.SelectedColor);
                _highlightConfiguration.StyleMarkerNineColor = ToDrawingColor(cpStyleMarkerNine.SelectedColor);
                _highlightConfiguration.StyleMarkerTenColor = ToDrawingColor(cpStyleMarkerTen.SelectedColor);
                _highlightConfiguration.Save();
                // Close runs only after Save has returned without an exception.
                this.Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Cancel skips the write-back, so changes made in the pickers are dropped.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
