/*
 * Exposes the four loading steps of a copy file (decryption, decompression, schema loading and
 * table loading). Each step appears as a Maximum, a Value and a status text that go straight to
 * the step's bar and label in the XAML. The page stores nothing itself, and the four static
 * strings are the status words for those labels.
 */
using System.Windows.Controls;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for pgPasteDataLoadingStatus.xaml; shows the four steps of loading a copy
    /// file, each with its progress bar and status text, driven by frmPasteDataMVVM.LoadCopyFile.
    /// </summary>
    public partial class pgPasteDataLoadingStatus : Page
    {
        #region Fields

        /// <summary>
        /// These are static readonly rather than const, so code in other assemblies reads the value
        /// at run time instead of a copy fixed when that code was compiled.
        /// </summary>
        public static readonly string PROGRESS_BAR_STATUS_PENDING = "Pending";
        public static readonly string PROGRESS_BAR_STATUS_COMPLETE = "Complete";
        public static readonly string PROGRESS_BAR_STATUS_FAIL = "Failed";
        public static readonly string PROGRESS_BAR_STATUS_AVOIDED = "Not required";

        #endregion Fields

        #region Constructors

        public pgPasteDataLoadingStatus()
        {
            this.InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The bar and its label are separate controls, so setting DecriptionProgressValue changes
        /// no status text. DecriptionStatusDescription has to be set on its own.
        /// </summary>
        public double DecriptionProgressMaximum
        {
            get { return pbDecription.Maximum; }
            set { pbDecription.Maximum = value; }
        }

        public double DecriptionProgressValue
        {
            get { return pbDecription.Value; }
            set { pbDecription.Value = value; }
        }

        /// <summary>
        /// Label content is an object, and the getter casts it to string. It returns null when the
        /// label has no content, and throws InvalidCastException if non-string content was put
        /// there directly.
        /// </summary>
        public string DecriptionStatusDescription
        {
            get { return (string)lblDecriptionStatus.Content; }
            set { lblDecriptionStatus.Content = value; }
        }

        public double DecompressionProgressMaximum
        {
            get { return pbDecompression.Maximum; }
            set { pbDecompression.Maximum = value; }
        }

        public double DecompressionProgressValue
        {
            get { return pbDecompression.Value; }
            set { pbDecompression.Value = value; }
        }

        public string DecompressionStatusDescription
        {
            get { return (string)lblDecompressionStatus.Content; }
            set { lblDecompressionStatus.Content = value; }
        }

        public double SchemasLoadingProgressMaximum
        {
            get { return pbSchemasLoading.Maximum; }
            set { pbSchemasLoading.Maximum = value; }
        }

        public double SchemasLoadingProgressValue
        {
            get { return pbSchemasLoading.Value; }
            set { pbSchemasLoading.Value = value; }
        }

        public string SchemasLoadingStatusDescription
        {
            get { return (string)lblSchemasLoadingStatus.Content; }
            set { lblSchemasLoadingStatus.Content = value; }
        }

        public double TableLoadingProgressMaximum
        {
            get { return pbTableLoading.Maximum; }
            set { pbTableLoading.Maximum = value; }
        }

        public double TableLoadingProgressValue
        {
            get { return pbTableLoading.Value; }
            set { pbTableLoading.Value = value; }
        }

        public string TableLoadingStatusDescription
        {
            get { return (string)lblTableLoadingStatus.Content; }
            set { lblTableLoadingStatus.Content = value; }
        }

        #endregion Properties
    }
}
