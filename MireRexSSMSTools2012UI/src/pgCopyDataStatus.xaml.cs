/*
 * Shows the progress of a copy-data run. The constructor builds the page, sets the view model as
 * DataContext and then stores the group box and the bars listed below in the view model's
 * properties; the page keeps no other logic, so the bars change only through the view model.
 */
using System.Windows.Controls;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for pgCopyDataStatus.xaml
    /// </summary>
    public partial class pgCopyDataStatus : Page
    {
        #region Constructor

        /// <summary>
        /// Hands the group box and the bars to the view model, whose generation steps move them;
        /// nothing else gives it any.
        /// </summary>
        public pgCopyDataStatus(object DataContext)
        {
            // Must come first: the named controls are only created by InitializeComponent and
            // would be null before it.
            this.InitializeComponent();
            // Must precede the assignments, because MVVMData reads DataContext; a null one makes
            // the first assignment throw.
            this.DataContext = DataContext;

            MVVMData.TableDataOf = grpTableDataOf;

            MVVMData.MinimizingMetaData = ppbMinimizingMetaData;

            // Seven Missing… bars; each line ties one XAML name to one view-model property, so
            // dropping a line leaves that property unset.
            MVVMData.MissingMetaDataTableColumns = ppbMissingMetaDataTableColumns;
            MVVMData.MissingTableFunctionDependencies = ppbMissingTableFunctionDependencies;
            MVVMData.MissingMetaDataIndexesColumns = ppbMissingMetaDataIndexesColumns;
            MVVMData.MissingMetaDataForeignKeysColumns = ppbMissingMetaDataForeignKeysColumns;
            MVVMData.MissingMetaDataPrimaryKeys = ppbMissingMetaDataPrimaryKeys;
            MVVMData.MissingMetaDataAssemblies = ppbMissingMetaDataAssemblies;
            MVVMData.MissingMetaDataAssembliesData = ppbMissingMetaDataAssembliesData;

            // Eight bars; the property names keep the spelling Refrences, so a rename in the XAML
            // or in the view model must be made on both sides.
            MVVMData.MetaDataRefrencesSchemaID = ppbMetaDataRefrencesSchemaID;
            MVVMData.MetaDataRefrencesDataTypeID = ppbMetaDataRefrencesDataTypeID;
            MVVMData.MetaDataRefrencesAssemblyID = ppbMetaDataRefrencesAssemblyID;
            MVVMData.MetaDataRefrencesTableID = ppbMetaDataRefrencesTableID;
            MVVMData.MetaDataRefrencesColumnID = ppbMetaDataRefrencesColumnID;
            MVVMData.MetaDataTableFunctionDependenciesID = ppbMetaDataTableFunctionDependenciesID;
            MVVMData.MetaDataRefrencesIndexID = ppbMetaDataRefrencesIndexID;
            MVVMData.MetaDataRefrencesForeignKeyID = ppbMetaDataRefrencesForeignKeyID;

            // Thirteen CreatingMetaData… bars, one per property, assigned the same way as the
            // groups above.
            MVVMData.CreatingMetaDataFilesDataType = ppbCreatingMetaDataFilesDataType;
            MVVMData.CreatingMetaDataFilesAssembly = ppbCreatingMetaDataFilesAssembly;
            MVVMData.CreatingMetaDataFilesAssemblyXDataType = ppbCreatingMetaDataFilesAssemblyXDataType;
            MVVMData.CreatingMetaDataFilesSchema = ppbCreatingMetaDataFilesSchema;
            MVVMData.CreatingMetaDataFilesTable = ppbCreatingMetaDataFilesTable;
            MVVMData.CreatingMetaDataFilesTableColumns = ppbCreatingMetaDataFilesTableColumns;
            MVVMData.CreatingMetaDataFilesIndex = ppbCreatingMetaDataFilesIndex;
            MVVMData.CreatingMetaDataFilesForeignKey = ppbCreatingMetaDataFilesForeignKey;
            MVVMData.CreatingMetaDataFilesIndexColumns = ppbCreatingMetaDataFilesIndexColumns;
            MVVMData.CreatingMetaDataFilesForeignKeyColumns = ppbCreatingMetaDataFilesForeignKeyColumns;
            MVVMData.CreatingMetaDataFilesPrimaryKey = ppbCreatingMetaDataFilesPrimaryKey;
            MVVMData.CreatingMetaDataTableFunctionDependencies = ppbCreatingMetaDataTableFunctionDependencies;
            MVVMData.CreatingMetaDataFilesCheckConstraint = ppbCreatingMetaDataFilesCheckConstraint;

            MVVMData.CreatingTableData = ppbCreatingTableData;

            MVVMData.FileCreationFile = ppbFileCreationFile;
            MVVMData.FileCreationEncryption = ppbFileCreationEncryption;
        }

        #endregion

        #region Properties

        /// <summary>
        /// A DataContext of any other type makes this cast throw InvalidCastException.
        /// </summary>
        private frmCopyDataMVVM MVVMData
        {
            get { return (frmCopyDataMVVM)this.DataContext; }
        }

        #endregion
    }
}
