/*
 * Sets up the add-in's menus once and routes their clicks to configuration windows. Initialize
 * stores the automation object, the package and the shared configuration objects in static fields,
 * then builds every menu, button and grid menu in a fixed order. It also subscribes to
 * highlight-configuration updates and to context changes from the management studio context
 * service. The click handlers open forms and pass the shared configuration objects by reference,
 * so a form can replace the instance the whole controller uses. When the highlight configuration
 * changes, OnHighlightConfigurationUpdated reloads it unless a form has flagged itself as open,
 * then puts the new marker icons on every style-marker button.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.SqlManagerUI;
using Microsoft.SqlServer.Management.UI.Grid;
using SqlPackage;
using PoorMansTSqlFormatterLib;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using MireRex.SSMSTools2016.Support;
using MireRex.SSMSTools2016.UI;
using MireRex.SSMSTools2016.SaveFiles;
using Microsoft.SqlServer.Management.UI.ConnectionDlg;
using Microsoft.SqlServer.Management.SqlStudio.Explorer;
using System.Drawing;

using MireRex.SSMSTools2016.Forms;
using MireRex.SSMSTools2016.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2016.Menus.SQLServerResultsGrid;
using Microsoft.SqlServer.Management.SqlStudio.FilteredView;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Windows;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using MireRex.SSMSTools2016.Menus.ObjectExplorer;

using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.Forms.MessageBox;
using FilteredTreeConstants = Microsoft.SqlServer.Management.SqlStudio.Explorer.FilteredTreeConstants;
using MireRex.SSMSTools2016.Highlights;

namespace MireRex.SSMSTools2016.Menus
{
    public static partial class MenuController
    {
        #region DataMembers

        /// <summary>
        /// Assigned only in Initialize. It also serves as the controller's service provider, so it
        /// is null until Initialize has run.
        /// </summary>
        private static Microsoft.VisualStudio.Shell.Package _package;
        private static WindowEvents _windowEvents;

        #endregion

        #region Properties

        /// <summary>
        /// The package implements IServiceProvider, so services are looked up through it; this
        /// returns null before Initialize.
        /// </summary>
        private static IServiceProvider ServiceProvider
        {
            get { return _package; }
        }

        /// <summary>
        /// Returns the active document's full path only when the active window's ObjectKind equals
        /// the fixed GUID below, and returns an empty string for any other window, never null. It
        /// reads _applicationObject, so it can only be used after Initialize.
        /// </summary>
        private static String ActiveDocumentFullName
        {
            get
            {
                // This starting null is always overwritten by one of the two branches below.
                String fullName = null;

                // The ObjectKind comparison is an exact, case-sensitive string match against the
                // braced GUID text.
                if (_applicationObject.ActiveWindow.ObjectKind == "{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}")
                {
                    fullName = _applicationObject.ActiveDocument.FullName;
                }
                else
                {
                    fullName = "";
                }

                return fullName;
            }
        }

        #endregion

        #region InitEventHandlers

        /// <summary>
        /// Runs its setup only while _contextMenusDone is false, so repeated calls after a
        /// successful run do nothing. The ref parameters are only read and stored, never
        /// reassigned. If any step throws, the flag stays false, and the next call repeats every
        /// step, including the event subscriptions.
        /// </summary>
        public static void Initialize(ref DTE2 ApplicationObject, ref WindowConditions WindowConditions, Microsoft.VisualStudio.Shell.Package Package)
        {
            try
            {
                if (!_contextMenusDone)
                {
                    // The shared state is stored first because the Create methods below and the
                    // click handlers read these fields.
                    _applicationObject = ApplicationObject;
                    _package = Package;
                    _windowConditions = WindowConditions;
                    // New, empty controller lists replace any previous ones. They must exist
                    // before the Create calls and before any window events can add to them.
                    _highlightControllers = new List<HighlightController>();
                    _gridResultController = new List<GridResultController>();
                    _oemController = new List<ObjectExplorerMenuController>();
                    _oeTreeViewController = new ObjectExplorerTreeViewController();
                    // Starts from a default CRUD configuration. onClickCRUDConfiguration and
                    // onClickExportImportConfigurations may later replace it through their ref
                    // arguments.
                    _crudConditions = new CRUDConfiguration();

                    // Any later save of the highlight configuration calls
                    // OnHighlightConfigurationUpdated, which updates the icons on the buttons
                    // created below.
                    Support.Constants.HIGHLIGHT_CONFIGURATION.OnConfigurationUpdated += OnHighlightConfigurationUpdated;

                    // The window-created handler is hooked before the menus are built, so windows
                    // opened from this point on are seen.
                    CreateWindowCreatedEvent();
                    SaveObjectExploreIconImages();
                    CreateMainMenu();
                    CreateColorConfigurationButton();
                    CreateCRUDConfigurationButton();
                    CreateHeaderConfigurationButton();
                    CreateHighlightConfigurationButton();
                    CreateExportImportConfigurationsButton();
                    CreateAboutButton();

                    // SQL file context-menu commands are created here, after the main menu and its
                    // configuration buttons.
                    CreateSQLFileContextMenu();
                    CreatePrepareFunctionsAndProceduresButton();
                    CreateFormatButton();
                    CreateTableInformationButton();
                    CreateWritingButton();
                    CreateGenerateCRUDButton();
                    CreateCopyPasteButton();
                    CreateStyleMarkersButtons();

                    // Needs _package, set above, to resolve the service. If the returned object is
                    // not a ContextService the cast throws. If the service is missing, the next
                    // line throws on null. In both cases the catch below reports it and
                    // _contextMenusDone stays false.
                    _contextService = (ContextService)ServiceProvider.GetService(typeof(Microsoft.SqlServer.Management.IContextService));
                    _contextService.ActionContext.CurrentContextChanged += OnCurrentContextChanged;
                    // The results-grid menu items are built only after the context-change
                    // subscription exists.
                    SQLResultsGridTabContext();
                    CreateSearch();
                    CreateExportButtons();
                    CreateCaptureImageButtons();
                    CreateGridStyleMarkersButtons();

                    // Set last, so the one-time guard counts only a run in which every step
                    // finished.
                    _contextMenusDone = true;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown. The stack trace and inner exceptions are
                // not displayed.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Events



        #region ClickEventHandlers

        /// <summary>
        /// Matches the CommandBarButton click signature. The cancel flag is never changed, so the
        /// command always continues normally.
        /// </summary>
        static void onClickColorConfiguration(CommandBarButton cntrl, ref Boolean cancel)
        {
            frmColorConfiguration _fc = null;

            try
            {
                _fc = new frmColorConfiguration();
                // _windowConditions goes by reference, so if the form assigns a new object, every
                // later reader of the static field gets it.
                _fc.StartWindow(ref _windowConditions, _package, Properties.Resources.MMGearIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        static void onClickCRUDConfiguration(CommandBarButton cntrl, ref Boolean cancel)
        {
            frmCRUDConfiguration _fc = null;

            try
            {
                _fc = new frmCRUDConfiguration();
                // Same by-reference hand-off as the color form, here for the shared CRUD
                // configuration.
                _fc.StartWindow(ref _crudConditions, _package, Properties.Resources.MMGearIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        static void onClickHeaderConfiguration(CommandBarButton cntrl, ref Boolean cancel)
        {
            frmHeaderConfiguration _fc = null;

            try
            {
                // While this flag is true, OnHighlightConfigurationUpdated skips ReLoad, so
                // updates raised while the header form runs do not reload the highlight
                // configuration. If StartWindow throws, control goes to the catch and the flag
                // stays true.
                _isHighlightConfigurationOpen = true;

                _fc = new frmHeaderConfiguration();
                // Support.Constants.DEFAULT_HEADER is a field passed by reference, so the form can
                // replace the global default header.
                _fc.StartWindow(ref Support.Constants.DEFAULT_HEADER, _package, Properties.Resources.MMGearIcon);

                _isHighlightConfigurationOpen = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        static void onClickHighlightConfiguration(CommandBarButton cntrl, ref Boolean cancel)
        {
            frmHighlightConfiguration _fc = null;

            try
            {
                _fc = new frmHighlightConfiguration();
                // This handler does not set _isHighlightConfigurationOpen, so updates raised
                // during this form do trigger a ReLoad in OnHighlightConfigurationUpdated.
                _fc.StartWindow(_package, Properties.Resources.MMGearIcon, ref Support.Constants.HIGHLIGHT_CONFIGURATION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// UpdatedAt is not used. Every call reapplies all icons whenever it was raised.
        /// </summary>
        static void OnHighlightConfigurationUpdated(DateTime UpdatedAt)
        {

            // Eleven pictures are built once and shared by all the style-marker buttons below, so
            // ten marker icons plus one remove-all icon cover every button.
            stdole.StdPicture _styleMarkerOneIcon = null;
            stdole.StdPicture _styleMarkerTwoIcon = null;
            stdole.StdPicture _styleMarkerThreeIcon = null;
            stdole.StdPicture _styleMarkerFourIcon = null;
            stdole.StdPicture _styleMarkerFiveIcon = null;
            stdole.StdPicture _styleMarkerSixIcon = null;
            stdole.StdPicture _styleMarkerSevenIcon = null;
            stdole.StdPicture _styleMarkerEightIcon = null;
            stdole.StdPicture _styleMarkerNineIcon = null;
            stdole.StdPicture _styleMarkerTenIcon = null;
            stdole.StdPicture _removeAllMarkersIcon = null;

            try
            {

                // Skipped while a form that sets _isHighlightConfigurationOpen is running. The
                // icons below are then taken from the configuration object as it currently stands.
                if (!_isHighlightConfigurationOpen) Support.Constants.HIGHLIGHT_CONFIGURATION.ReLoad(false);

                // Each Image is turned into an OLE picture, the format CommandBarButton.Picture
                // takes. A failed conversion stops the remaining assignments, and the catch
                // reports it.
                _styleMarkerOneIcon = (stdole.StdPicture)Support.IconConverter.GetIPictureDispFromImage(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneIcon);
                _styleMarkerTwoIcon = (stdole.StdPicture)Support.IconConverter.GetIPictureDispFromImage(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoIcon);
                _styleMarkerThreeIcon = (stdole.StdPicture)Support.IconConverter.GetIPictureDispFromImage(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeIcon);
                _styleMarkerFourIcon = (stdole.StdPicture)Support.IconConverter.GetIPictureDispFromImage(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourIcon);
                _styleMarkerFiveIcon = (stdole.StdPicture)Support.IconConverter.GetIPictureDispFromImage(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveIcon);
                _styleMarkerSixIcon = (stdole.StdPicture)Support.IconConverter.GetIPictureDispFromImage(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixIcon);
                _styleMarkerSevenIcon = (stdole.StdPicture)Support.IconConverter.GetIPictureDispFromImage(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenIcon);
                _styleMarkerEightIcon = (stdole.StdPicture)Support.IconConverter.GetIPictureDispFromImage(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightIcon);
                _styleMarkerNineIcon = (stdole.StdPicture)Support.IconConverter.GetIPictureDispFromImage(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineIcon);
                _styleMarkerTenIcon = (stdole.StdPicture)Support.IconConverter.GetIPictureDispFromImage(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenIcon);
                _removeAllMarkersIcon = (stdole.StdPicture)Support.IconConverter.GetIPictureDispFromImage(Support.Constants.HIGHLIGHT_CONFIGURATION.RemoveAllMarkersIcon);

                // Editor buttons that apply markers one to ten, in the same order as the icon
                // variables.
                btnApplyStyleMarkerOne.Picture = _styleMarkerOneIcon;
                btnApplyStyleMarkerTwo.Picture = _styleMarkerTwoIcon;
                btnApplyStyleMarkerThree.Picture = _styleMarkerThreeIcon;
                btnApplyStyleMarkerFour.Picture = _styleMarkerFourIcon;
                btnApplyStyleMarkerFive.Picture = _styleMarkerFiveIcon;
                btnApplyStyleMarkerSix.Picture = _styleMarkerSixIcon;
                btnApplyStyleMarkerSeven.Picture = _styleMarkerSevenIcon;
                btnApplyStyleMarkerEight.Picture = _styleMarkerEightIcon;
                btnApplyStyleMarkerNine.Picture = _styleMarkerNineIcon;
                btnApplyStyleMarkerTen.Picture = _styleMarkerTenIcon;

                // Remove buttons reuse the apply icons, so each marker number looks the same in
                // both menus.
                btnRemoveStyleMarkerOne.Picture = _styleMarkerOneIcon;
                btnRemoveStyleMarkerTwo.Picture = _styleMarkerTwoIcon;
                btnRemoveStyleMarkerThree.Picture = _styleMarkerThreeIcon;
                btnRemoveStyleMarkerFour.Picture = _styleMarkerFourIcon;
                btnRemoveStyleMarkerFive.Picture = _styleMarkerFiveIcon;
                btnRemoveStyleMarkerSix.Picture = _styleMarkerSixIcon;
                btnRemoveStyleMarkerSeven.Picture = _styleMarkerSevenIcon;
                btnRemoveStyleMarkerEight.Picture = _styleMarkerEightIcon;
                btnRemoveStyleMarkerNine.Picture = _styleMarkerNineIcon;
                btnRemoveStyleMarkerTen.Picture = _styleMarkerTenIcon;

                // The remove-all buttons for the editor and the grid share a single icon.
                btnRemoveAllStyleMarkers.Picture = _removeAllMarkersIcon;

                btnGridStyleMarkerRemoveAll.Picture = _removeAllMarkersIcon;

                // Grid cell marker buttons, apply then remove, numbered one to ten like the editor
                // buttons.
                btnApplyGridCellStyleMarkerOne.Picture = _styleMarkerOneIcon;
                btnApplyGridCellStyleMarkerTwo.Picture = _styleMarkerTwoIcon;
                btnApplyGridCellStyleMarkerThree.Picture = _styleMarkerThreeIcon;
                btnApplyGridCellStyleMarkerFour.Picture = _styleMarkerFourIcon;
                btnApplyGridCellStyleMarkerFive.Picture = _styleMarkerFiveIcon;
                btnApplyGridCellStyleMarkerSix.Picture = _styleMarkerSixIcon;
                btnApplyGridCellStyleMarkerSeven.Picture = _styleMarkerSevenIcon;
                btnApplyGridCellStyleMarkerEight.Picture = _styleMarkerEightIcon;
                btnApplyGridCellStyleMarkerNine.Picture = _styleMarkerNineIcon;
                btnApplyGridCellStyleMarkerTen.Picture = _styleMarkerTenIcon;

                btnRemoveGridCellStyleMarkerOne.Picture = _styleMarkerOneIcon;
                btnRemoveGridCellStyleMarkerTwo.Picture = _styleMarkerTwoIcon;
                btnRemoveGridCellStyleMarkerThree.Picture = _styleMarkerThreeIcon;
                btnRemoveGridCellStyleMarkerFour.Picture = _styleMarkerFourIcon;
                btnRemoveGridCellStyleMarkerFive.Picture = _styleMarkerFiveIcon;
                btnRemoveGridCellStyleMarkerSix.Picture = _styleMarkerSixIcon;
                btnRemoveGridCellStyleMarkerSeven.Picture = _styleMarkerSevenIcon;
                btnRemoveGridCellStyleMarkerEight.Picture = _styleMarkerEightIcon;
                btnRemoveGridCellStyleMarkerNine.Picture = _styleMarkerNineIcon;
                btnRemoveGridCellStyleMarkerTen.Picture = _styleMarkerTenIcon;

                btnRemoveAllGridCellStyleMarkers.Picture = _removeAllMarkersIcon;

                // Grid column marker buttons follow the same one-to-ten pattern with shared icons.
                btnApplyGridColumnStyleMarkerOne.Picture = _styleMarkerOneIcon;
                btnApplyGridColumnStyleMarkerTwo.Picture = _styleMarkerTwoIcon;
                btnApplyGridColumnStyleMarkerThree.Picture = _styleMarkerThreeIcon;
                btnApplyGridColumnStyleMarkerFour.Picture = _styleMarkerFourIcon;
                btnApplyGridColumnStyleMarkerFive.Picture = _styleMarkerFiveIcon;
                btnApplyGridColumnStyleMarkerSix.Picture = _styleMarkerSixIcon;
                btnApplyGridColumnStyleMarkerSeven.Picture = _styleMarkerSevenIcon;
                btnApplyGridColumnStyleMarkerEight.Picture = _styleMarkerEightIcon;
                btnApplyGridColumnStyleMarkerNine.Picture = _styleMarkerNineIcon;
                btnApplyGridColumnStyleMarkerTen.Picture = _styleMarkerTenIcon;

                btnRemoveGridColumnStyleMarkerOne.Picture = _styleMarkerOneIcon;
                btnRemoveGridColumnStyleMarkerTwo.Picture = _styleMarkerTwoIcon;
                btnRemoveGridColumnStyleMarkerThree.Picture = _styleMarkerThreeIcon;
                btnRemoveGridColumnStyleMarkerFour.Picture = _styleMarkerFourIcon;
                btnRemoveGridColumnStyleMarkerFive.Picture = _styleMarkerFiveIcon;
                btnRemoveGridColumnStyleMarkerSix.Picture = _styleMarkerSixIcon;
                btnRemoveGridColumnStyleMarkerSeven.Picture = _styleMarkerSevenIcon;
                btnRemoveGridColumnStyleMarkerEight.Picture = _styleMarkerEightIcon;
                btnRemoveGridColumnStyleMarkerNine.Picture = _styleMarkerNineIcon;
                btnRemoveGridColumnStyleMarkerTen.Picture = _styleMarkerTenIcon;

                btnRemoveAllGridColumnStyleMarkers.Picture = _removeAllMarkersIcon;

                // Grid row marker buttons complete the set. All of these button fields must
                // already exist, so this handler expects Initialize to have created the grid
                // menus.
                btnApplyGridRowStyleMarkerOne.Picture = _styleMarkerOneIcon;
                btnApplyGridRowStyleMarkerTwo.Picture = _styleMarkerTwoIcon;
                btnApplyGridRowStyleMarkerThree.Picture = _styleMarkerThreeIcon;
                btnApplyGridRowStyleMarkerFour.Picture = _styleMarkerFourIcon;
                btnApplyGridRowStyleMarkerFive.Picture = _styleMarkerFiveIcon;
                btnApplyGridRowStyleMarkerSix.Picture = _styleMarkerSixIcon;
                btnApplyGridRowStyleMarkerSeven.Picture = _styleMarkerSevenIcon;
                btnApplyGridRowStyleMarkerEight.Picture = _styleMarkerEightIcon;
                btnApplyGridRowStyleMarkerNine.Picture = _styleMarkerNineIcon;
                btnApplyGridRowStyleMarkerTen.Picture = _styleMarkerTenIcon;

                btnRemoveGridRowStyleMarkerOne.Picture = _styleMarkerOneIcon;
                btnRemoveGridRowStyleMarkerTwo.Picture = _styleMarkerTwoIcon;
                btnRemoveGridRowStyleMarkerThree.Picture = _styleMarkerThreeIcon;
                btnRemoveGridRowStyleMarkerFour.Picture = _styleMarkerFourIcon;
                btnRemoveGridRowStyleMarkerFive.Picture = _styleMarkerFiveIcon;
                btnRemoveGridRowStyleMarkerSix.Picture = _styleMarkerSixIcon;
                btnRemoveGridRowStyleMarkerSeven.Picture = _styleMarkerSevenIcon;
                btnRemoveGridRowStyleMarkerEight.Picture = _styleMarkerEightIcon;
                btnRemoveGridRowStyleMarkerNine.Picture = _styleMarkerNineIcon;
                btnRemoveGridRowStyleMarkerTen.Picture = _styleMarkerTenIcon;

                btnRemoveAllGridRowStyleMarkers.Picture = _removeAllMarkersIcon;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sets the same flag as the header form, so ReLoad is skipped while this window runs. The
        /// flag is reset only if StartWindow returns without throwing.
        /// </summary>
        static void onClickExportImportConfigurations(CommandBarButton cntrl, ref Boolean cancel)
        {
            frmExportImportConfigurations _fc = null;

            try
            {
                _isHighlightConfigurationOpen = true;

                _fc = new frmExportImportConfigurations();
                // All four shared configuration objects go by reference, so one import can replace
                // the header, the window conditions, the CRUD settings and the highlight
                // configuration at once.
                _fc.StartWindow(_package, Properties.Resources.MMGearIcon, ref Support.Constants.DEFAULT_HEADER, ref _windowConditions, ref _crudConditions, ref Support.Constants.HIGHLIGHT_CONFIGURATION);

                _isHighlightConfigurationOpen = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        static void onClickAbout(CommandBarButton cntrl, ref Boolean cancel)
        {
            frmAbout _fc = null;

            try
            {
                _fc = new frmAbout();
                // The About window is the only one here that gets MMIcon instead of the gear icon.
                _fc.StartWindow(_package, Properties.Resources.MMIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #endregion


    }
}
