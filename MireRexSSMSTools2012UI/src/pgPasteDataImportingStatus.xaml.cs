/*
 * Wraps the import page's bars, error box and per-table group header in plain properties. Each bar
 * appears as a Maximum and a Value of type double. Each getter or setter goes straight to the
 * control named in the XAML. The page keeps no copy of any number or text, so a getter returns
 * what the control holds at that moment. The named controls are fields that InitializeComponent
 * fills, and the constructor runs it first, so every property works as soon as the page exists.
 */
using System.Windows.Controls;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for pgPasteDataImportingStatus.xaml; shows the progress of every step of
    /// frmPasteDataMVVM.ImportCopyFile, the steps of the table being imported under its own header,
    /// and the error messages of a failed import.
    /// </summary>
    public partial class pgPasteDataImportingStatus : Page
    {
        #region Constructors

        /// <summary>
        /// Only loads the XAML, so each bar starts at the minimum, maximum and value its markup
        /// gives it, and the error box and group header start with their markup text.
        /// </summary>
        public pgPasteDataImportingStatus()
        {
            this.InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The fill of each bar is its Value measured against its Maximum. Each pair below works
        /// the same way on its own control and touches no other bar.
        /// </summary>
        public double LoadingMissingFilesMaximum
        {
            get { return pbLoadingMissingFiles.Maximum; }
            set { pbLoadingMissingFiles.Maximum = value; }
        }

        public double LoadingMissingFilesValue
        {
            get { return pbLoadingMissingFiles.Value; }
            set { pbLoadingMissingFiles.Value = value; }
        }

        /// <summary>
        /// Maximum and Value are doubles, so an int or long count of files or rows converts
        /// implicitly when it is assigned here.
        /// </summary>
        public double DesimplifyingFilesMaximum
        {
            get { return pbDesimplifyingFiles.Maximum; }
            set { pbDesimplifyingFiles.Maximum = value; }
        }

        public double DesimplifyingFilesValue
        {
            get { return pbDesimplifyingFiles.Value; }
            set { pbDesimplifyingFiles.Value = value; }
        }

        public double CreatingAssembliesMaximum
        {
            get { return pbCreatingAssemblies.Maximum; }
            set { pbCreatingAssemblies.Maximum = value; }
        }

        public double CreatingAssembliesValue
        {
            get { return pbCreatingAssemblies.Value; }
            set { pbCreatingAssemblies.Value = value; }
        }

        /// <summary>
        /// Reading this back returns the range pbCreatingSchemas has now, not a figure stored by
        /// the page.
        /// </summary>
        public double CreatingSchemasMaximum
        {
            get { return pbCreatingSchemas.Maximum; }
            set { pbCreatingSchemas.Maximum = value; }
        }

        public double CreatingSchemasValue
        {
            get { return pbCreatingSchemas.Value; }
            set { pbCreatingSchemas.Value = value; }
        }

        public double CreatingDataTypesMaximum
        {
            get { return pbCreatingDataTypes.Maximum; }
            set { pbCreatingDataTypes.Maximum = value; }
        }

        public double CreatingDataTypesValue
        {
            get { return pbCreatingDataTypes.Value; }
            set { pbCreatingDataTypes.Value = value; }
        }

        public double RetrievingCollationsMaximum
        {
            get { return pbRetrievingCollations.Maximum; }
            set { pbRetrievingCollations.Maximum = value; }
        }

        public double RetrievingCollationsValue
        {
            get { return pbRetrievingCollations.Value; }
            set { pbRetrievingCollations.Value = value; }
        }

        /// <summary>
        /// The page does not keep this pair in step with any other bar, so each step's Maximum has
        /// to be set on its own pair.
        /// </summary>
        public double SettingImportOrderMaximum
        {
            get { return pbSettingImportOrder.Maximum; }
            set { pbSettingImportOrder.Maximum = value; }
        }

        public double SettingImportOrderValue
        {
            get { return pbSettingImportOrder.Value; }
            set { pbSettingImportOrder.Value = value; }
        }

        public double RefiningForeignKeysMaximum
        {
            get { return pbRefiningForeignKeys.Maximum; }
            set { pbRefiningForeignKeys.Maximum = value; }
        }

        public double RefiningForeignKeysValue
        {
            get { return pbRefiningForeignKeys.Value; }
            set { pbRefiningForeignKeys.Value = value; }
        }

        public double LoadingDataFilesMaximum
        {
            get { return pbLoadingDataFiles.Maximum; }
            set { pbLoadingDataFiles.Maximum = value; }
        }

        public double LoadingDataFilesValue
        {
            get { return pbLoadingDataFiles.Value; }
            set { pbLoadingDataFiles.Value = value; }
        }

        /// <summary>
        /// Because the getter returns the control's own Value, a caller can advance this bar with
        /// ImportingTablesValue++ or += n without a counter of its own.
        /// </summary>
        public double ImportingTablesMaximum
        {
            get { return pbImportingTables.Maximum; }
            set { pbImportingTables.Maximum = value; }
        }

        public double ImportingTablesValue
        {
            get { return pbImportingTables.Value; }
            set { pbImportingTables.Value = value; }
        }

        public double CreatingDependentFunctionsMaximum
        {
            get { return pbCreatingDependentFunctions.Maximum; }
            set { pbCreatingDependentFunctions.Maximum = value; }
        }

        public double CreatingDependentFunctionsValue
        {
            get { return pbCreatingDependentFunctions.Value; }
            set { pbCreatingDependentFunctions.Value = value; }
        }

        /// <summary>
        /// The temporary-table, primary-key, foreign-key, check-constraint, index and raw-data
        /// pairs from here on follow the same read-through pattern, each on the control of the same
        /// name.
        /// </summary>
        public double CreatingTemporaryTableMaximum
        {
            get { return pbCreatingTemporaryTable.Maximum; }
            set { pbCreatingTemporaryTable.Maximum = value; }
        }

        public double CreatingTemporaryTableValue
        {
            get { return pbCreatingTemporaryTable.Value; }
            set { pbCreatingTemporaryTable.Value = value; }
        }

        public double CreatingPrimaryKeyMaximum
        {
            get { return pbCreatingPrimaryKey.Maximum; }
            set { pbCreatingPrimaryKey.Maximum = value; }
        }

        public double CreatingPrimaryKeyValue
        {
            get { return pbCreatingPrimaryKey.Value; }
            set { pbCreatingPrimaryKey.Value = value; }
        }

        public double CreatingForeingKeysMaximum
        {
            get { return pbCreatingForeingKeys.Maximum; }
            set { pbCreatingForeingKeys.Maximum = value; }
        }

        public double CreatingForeingKeysValue
        {
            get { return pbCreatingForeingKeys.Value; }
            set { pbCreatingForeingKeys.Value = value; }
        }

        public double CreatingCheckConstraintsMaximum
        {
            get { return pbCreatingCheckConstraints.Maximum; }
            set { pbCreatingCheckConstraints.Maximum = value; }
        }

        public double CreatingCheckConstraintsValue
        {
            get { return pbCreatingCheckConstraints.Value; }
            set { pbCreatingCheckConstraints.Value = value; }
        }

        public double CreatingIndexesMaximum
        {
            get { return pbCreatingIndexes.Maximum; }
            set { pbCreatingIndexes.Maximum = value; }
        }

        public double CreatingIndexesValue
        {
            get { return pbCreatingIndexes.Value; }
            set { pbCreatingIndexes.Value = value; }
        }

        public double ImportingRawDataMaximum
        {
            get { return pbImportingRawData.Maximum; }
            set { pbImportingRawData.Maximum = value; }
        }

        public double ImportingRawDataValue
        {
            get { return pbImportingRawData.Value; }
            set { pbImportingRawData.Value = value; }
        }

        public double ProcessingRawDataMaximum
        {
            get { return pbProcessingRawData.Maximum; }
            set { pbProcessingRawData.Maximum = value; }
        }

        public double ProcessingRawDataValue
        {
            get { return pbProcessingRawData.Value; }
            set { pbProcessingRawData.Value = value; }
        }

        /// <summary>
        /// As with every pair, the setter assigns the control directly and does no checking against
        /// the other steps.
        /// </summary>
        public double DroppingTemporaryTableMaximum
        {
            get { return pbDroppingTemporaryTable.Maximum; }
            set { pbDroppingTemporaryTable.Maximum = value; }
        }

        public double DroppingTemporaryTableValue
        {
            get { return pbDroppingTemporaryTable.Value; }
            set { pbDroppingTemporaryTable.Value = value; }
        }

        /// <summary>
        /// Setting this replaces the whole text of txtErrorMessages. Because the getter returns the
        /// current text, ErrorMessages += line adds a message after those already shown.
        /// </summary>
        public string ErrorMessages
        {
            get { return txtErrorMessages.Text; }
            set { txtErrorMessages.Text = value; }
        }

        /// <summary>
        /// The group's Header is an object, and the getter casts it to string. It therefore returns
        /// null when no header is set, and throws InvalidCastException if something other than a
        /// string was put there through the control directly.
        /// </summary>
        public string ImportStatusOf
        {
            get { return (string)grpImportStatusOf.Header; }
            set { grpImportStatusOf.Header = value; }
        }

        #endregion Properties
    }
}
