/*
 * Sets up the add-in's command-bar menus and buttons in the host IDE and handles the clicks that
 * open its configuration and about dialogs. Initialize runs once: it stores the DTE2 object,
 * package and window conditions in static fields, creates the controller lists, subscribes to
 * highlight-configuration updates, builds the buttons, and then hooks the context service's
 * context-changed event before building the results-grid buttons. The click handlers each create a
 * form and pass it the shared configuration objects by reference. OnHighlightConfigurationUpdated
 * repaints every style-marker button with the current marker icons. _isHighlightConfigurationOpen,
 * shared between the dialog handlers and that update handler, decides whether an update also
 * reloads the configuration.
 */
using System;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.Win32;
using MireRex.SSMSTools2012.UI;
using stdole;
using System.Windows.Forms;
using System.Collections.Generic;
using MireRex.SSMSTools2012.Support;
using MireRex.SSMSTools2012.Highlights;
using MireRex.SSMSTools2012.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2012.SaveFiles;
using MireRex.SSMSTools2012.Menus.ObjectExplorer;
using Microsoft.SqlServer.Management.SqlStudio.Explorer;
using Microsoft.VisualStudio.CommandBars;

namespace MireRex.SSMSTools2012.Menus
{
    public static partial class MenuController
    {
        /// <summary>
        /// Holds the package passed to Initialize; it stays null until Initialize has run.
        /// </summary>
        private static Package _package;
        /// <summary>
        /// Exposes the stored package through its IServiceProvider interface, which Initialize uses
        /// to look up the context service.
        /// </summary>
        private static IServiceProvider ServiceProvider
        {
            get
            {
                return _package;
            }
        }
        /// <summary>
        /// Yields the full path of the active document, or an empty string when the active window
        /// is not of the one kind tested below.
        /// </summary>
        private static string ActiveDocumentFullName
        {
            get
            {
                string fullname = null;
                // The active window's ObjectKind GUID string is compared with a fixed GUID; only
                // on a match is ActiveDocument read.
                if (_applicationObject.ActiveWindow.ObjectKind == "{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}")
                {
                    fullname = _applicationObject.ActiveDocument.FullName;
                }
                else
                {
                    // An empty string rather than null is returned for every other window, so
                    // callers can use string methods on the result without a null check.
                    fullname = "";
                }
                return fullname;
            }
        }

        private static EnvDTE.WindowEvents _windowEvents;

        /// <summary>
        /// Only the first call that reaches the end does any work: _contextMenusDone is set only
        /// after every step below has finished. If a step throws, the flag stays false, the error
        /// is shown, and a later call starts again from the top with new lists.
        /// </summary>
        public static void Initialize(ref DTE2 ApplicationObject, ref WindowConditions WindowConditions, Package Package)
        {
            try
            {
                // Guards against building the menus and subscribing the event handlers twice,
                // which would add duplicate buttons and duplicate event calls.
                if (!_contextMenusDone)
                {
                    // The host objects are stored before any Create call below runs.
                    _applicationObject = ApplicationObject;
                    _package = Package;
                    _windowConditions = WindowConditions;

                    // Each call that gets past the guard starts with new, empty controller and
                    // button lists.
                    _highlightControllers = new List<HighlightController>();
                    _gridResultController = new List<GridResultController>();
                    _oemController = new List<ObjectExplorerMenuController>();
                    _buttons = new List<CommandBarButton>();
                    _oeTreeViewController = new ObjectExplorerTreeViewController();
                    _crudConditions = new CRUDConfiguration();

                    // Subscribed before the style-marker buttons exist;
                    // OnHighlightConfigurationUpdated assigns pictures to those buttons, so an
                    // update raised before CreateStyleMarkersButtons and
                    // CreateGridStyleMarkersButtons have run would reach it before they exist.
                    Constants.HIGHLIGHT_CONFIGURATION.OnConfigurationUpdated += new HighlightConfiguration.ConfigurationUpdated(OnHighlightConfigurationUpdated);

                    CreateWindowCreatedEvent();
                    SaveObjectExploreIconImages();

                    // The main menu is created before the buttons that follow.
                    CreateMainMenu();
                    CreateColorConfigurationButton();
                    CreateCRUDConfigurationButton();
                    CreateHeaderConfigurationButton();
                    CreateHighlightConfigurationButton();
                    CreateExportImportConfigurationsButton();
                    CreateAboutButton();
                    CreateSQLFileContextMenu();
                    CreatePrepareFunctionsAndProceduresButton();
                    CreateFormatButton();
                    CreateTableInformationButton();
                    CreateWritingButton();
                    CreateGenerateCRUDButton();
                    CreateCopyPasteButton();
                    CreateStyleMarkersButtons();

                    // The service returned for IContextService is cast to the concrete
                    // ContextService; a different type throws InvalidCastException, and a null
                    // result throws on the next line, and in both cases the catch below shows the
                    // message and the steps after it are skipped.
                    _contextService = (ContextService)ServiceProvider.GetService(typeof(Microsoft.SqlServer.Management.IContextService));
                    // The results-grid steps that follow run only after this context-changed
                    // subscription is in place.
                    _contextService.ActionContext.CurrentContextChanged += new EventHandler(OnCurrentContextChanged);

                    SQLResultsGridTabContext();
                    CreateSearch();
                    CreateExportButtons();
                    CreateCaptureImageButtons();
                    CreateGridStyleMarkersButtons();

                    // Set last so the guard above treats a partly failed run as not done.
                    _contextMenusDone = true;
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and not rethrown, so the host keeps running with
                // whatever menus were built before the failure.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Click handler with the CommandBarButton click signature; cancel is left unchanged.
        /// </summary>
        static void onClickColorConfiguration(Microsoft.VisualStudio.CommandBars.CommandBarButton cntrl, ref bool cancel)
        {
            frmColorConfiguration frmColorConfiguration = null;
            try
            {
                frmColorConfiguration = new frmColorConfiguration();
                // _windowConditions is passed by reference, so the form can replace the shared
                // window-conditions object that other handlers read.
                frmColorConfiguration.StartWindow(ref _windowConditions, _package, Properties.Resources.MMGearIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Opens the CRUD configuration dialog on a new form each click.
        /// </summary>
        static void onClickCRUDConfiguration(Microsoft.VisualStudio.CommandBars.CommandBarButton cntrl, ref bool cancel)
        {
            frmCRUDConfiguration frmCRUDConfiguration = null;
            try
            {
                frmCRUDConfiguration = new frmCRUDConfiguration();
                // _crudConditions goes by reference, so a replacement made by the form is the
                // object later passed to the export/import dialog.
                frmCRUDConfiguration.StartWindow(ref _crudConditions, _package, Properties.Resources.MMGearIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Opens the header configuration dialog; it shares the same flag as the highlight dialog.
        /// </summary>
        static void onClickHeaderConfiguration(Microsoft.VisualStudio.CommandBars.CommandBarButton cntrl, ref bool cancel)
        {
            frmHeaderConfiguration frmHeaderConfiguration = null;
            try
            {
                // The flag is set while the header form runs, so a highlight-configuration update
                // raised in that time refreshes button pictures without calling ReLoad.
                _isHighlightConfigurationOpen = true;
                frmHeaderConfiguration = new frmHeaderConfiguration();
                // Constants.DEFAULT_HEADER is passed by reference, so the form can replace the
                // shared default header.
                frmHeaderConfiguration.StartWindow(ref Constants.DEFAULT_HEADER, _package, Properties.Resources.MMGearIcon);
                _isHighlightConfigurationOpen = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Opens the highlight configuration dialog, handing it the shared highlight configuration
        /// by reference.
        /// </summary>
        static void onClickHighlightConfiguration(Microsoft.VisualStudio.CommandBars.CommandBarButton cntrl, ref bool cancel)
        {
            frmHighlightConfiguration frmHighlightConfiguration = null;
            try
            {
                _isHighlightConfigurationOpen = true;
                frmHighlightConfiguration = new frmHighlightConfiguration();
                // While the highlight configuration window is open, _isHighlightConfigurationOpen
                // is set, so updates it raises refresh the icons without reloading the configuration.
                frmHighlightConfiguration.StartWindow(_package, Properties.Resources.MMGearIcon, ref Constants.HIGHLIGHT_CONFIGURATION);
                _isHighlightConfigurationOpen = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs on each OnConfigurationUpdated event from the highlight configuration and repaints
        /// all style-marker buttons from its current icons.
        /// </summary>
        private static void OnHighlightConfigurationUpdated(DateTime UpdatedAt)
        {
            try
            {
                // When no configuration dialog has set the flag, the update came from somewhere
                // else, so the configuration is reloaded with ReLoad(false) before its icons are
                // read; with the flag set, the in-memory configuration is used as it stands.
                if (!_isHighlightConfigurationOpen)
                {
                    Constants.HIGHLIGHT_CONFIGURATION.ReLoad(false);
                }
                // Each of the ten marker icons and the remove-all icon is converted to a
                // StdPicture once, and each picture is then assigned to several buttons instead of
                // being converted per button.
                StdPicture styleMarkerOne = (StdPicture)IconConverter.GetIPictureDispFromImage(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneIcon);
                StdPicture styleMarkerTwo = (StdPicture)IconConverter.GetIPictureDispFromImage(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoIcon);
                StdPicture styleMarkerThree = (StdPicture)IconConverter.GetIPictureDispFromImage(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeIcon);
                StdPicture styleMarkerFour = (StdPicture)IconConverter.GetIPictureDispFromImage(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourIcon);
                StdPicture styleMarkerFive = (StdPicture)IconConverter.GetIPictureDispFromImage(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveIcon);
                StdPicture styleMarkerSix = (StdPicture)IconConverter.GetIPictureDispFromImage(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixIcon);
                StdPicture styleMarkerSeven = (StdPicture)IconConverter.GetIPictureDispFromImage(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenIcon);
                StdPicture styleMarkerEight = (StdPicture)IconConverter.GetIPictureDispFromImage(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightIcon);
                StdPicture styleMarkerNine = (StdPicture)IconConverter.GetIPictureDispFromImage(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineIcon);
                StdPicture styleMarkerTen = (StdPicture)IconConverter.GetIPictureDispFromImage(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenIcon);
                // Pictures are set through the _CommandBarButton interface. Each marker picture
                // goes to eight buttons: apply and remove for the editor, grid cell, grid column
                // and grid row. The remove-all picture goes to five buttons. An exception at any
                // assignment skips the remaining ones, so later buttons keep their old pictures,
                // and the message is shown.
                StdPicture removeAllStyleMarkerIcon = (StdPicture)IconConverter.GetIPictureDispFromImage(Constants.HIGHLIGHT_CONFIGURATION.RemoveAllMarkersIcon);

                ((_CommandBarButton)btnApplyStyleMarkerOne).Picture = styleMarkerOne;
                ((_CommandBarButton)btnApplyStyleMarkerTwo).Picture = styleMarkerTwo;
                ((_CommandBarButton)btnApplyStyleMarkerThree).Picture = styleMarkerThree;
                ((_CommandBarButton)btnApplyStyleMarkerFour).Picture = styleMarkerFour;
                ((_CommandBarButton)btnApplyStyleMarkerFive).Picture = styleMarkerFive;
                ((_CommandBarButton)btnApplyStyleMarkerSix).Picture = styleMarkerSix;
                ((_CommandBarButton)btnApplyStyleMarkerSeven).Picture = styleMarkerSeven;
                ((_CommandBarButton)btnApplyStyleMarkerEight).Picture = styleMarkerEight;
                ((_CommandBarButton)btnApplyStyleMarkerNine).Picture = styleMarkerNine;
                ((_CommandBarButton)btnApplyStyleMarkerTen).Picture = styleMarkerTen;

                ((_CommandBarButton)btnRemoveStyleMarkerOne).Picture = styleMarkerOne;
                ((_CommandBarButton)btnRemoveStyleMarkerTwo).Picture = styleMarkerTwo;
                ((_CommandBarButton)btnRemoveStyleMarkerThree).Picture = styleMarkerThree;
                ((_CommandBarButton)btnRemoveStyleMarkerFour).Picture = styleMarkerFour;
                ((_CommandBarButton)btnRemoveStyleMarkerFive).Picture = styleMarkerFive;
                ((_CommandBarButton)btnRemoveStyleMarkerSix).Picture = styleMarkerSix;
                ((_CommandBarButton)btnRemoveStyleMarkerSeven).Picture = styleMarkerSeven;
                ((_CommandBarButton)btnRemoveStyleMarkerEight).Picture = styleMarkerEight;
                ((_CommandBarButton)btnRemoveStyleMarkerNine).Picture = styleMarkerNine;
                ((_CommandBarButton)btnRemoveStyleMarkerTen).Picture = styleMarkerTen;
                ((_CommandBarButton)btnRemoveAllStyleMarkers).Picture = removeAllStyleMarkerIcon;
                ((_CommandBarButton)btnGridStyleMarkerRemoveAll).Picture = removeAllStyleMarkerIcon;

                ((_CommandBarButton)btnApplyGridCellStyleMarkerOne).Picture = styleMarkerOne;
                ((_CommandBarButton)btnApplyGridCellStyleMarkerTwo).Picture = styleMarkerTwo;
                ((_CommandBarButton)btnApplyGridCellStyleMarkerThree).Picture = styleMarkerThree;
                ((_CommandBarButton)btnApplyGridCellStyleMarkerFour).Picture = styleMarkerFour;
                ((_CommandBarButton)btnApplyGridCellStyleMarkerFive).Picture = styleMarkerFive;
                ((_CommandBarButton)btnApplyGridCellStyleMarkerSix).Picture = styleMarkerSix;
                ((_CommandBarButton)btnApplyGridCellStyleMarkerSeven).Picture = styleMarkerSeven;
                ((_CommandBarButton)btnApplyGridCellStyleMarkerEight).Picture = styleMarkerEight;
                ((_CommandBarButton)btnApplyGridCellStyleMarkerNine).Picture = styleMarkerNine;
                ((_CommandBarButton)btnApplyGridCellStyleMarkerTen).Picture = styleMarkerTen;

                ((_CommandBarButton)btnRemoveGridCellStyleMarkerOne).Picture = styleMarkerOne;
                ((_CommandBarButton)btnRemoveGridCellStyleMarkerTwo).Picture = styleMarkerTwo;
                ((_CommandBarButton)btnRemoveGridCellStyleMarkerThree).Picture = styleMarkerThree;
                ((_CommandBarButton)btnRemoveGridCellStyleMarkerFour).Picture = styleMarkerFour;
                ((_CommandBarButton)btnRemoveGridCellStyleMarkerFive).Picture = styleMarkerFive;
                ((_CommandBarButton)btnRemoveGridCellStyleMarkerSix).Picture = styleMarkerSix;
                ((_CommandBarButton)btnRemoveGridCellStyleMarkerSeven).Picture = styleMarkerSeven;
                ((_CommandBarButton)btnRemoveGridCellStyleMarkerEight).Picture = styleMarkerEight;
                ((_CommandBarButton)btnRemoveGridCellStyleMarkerNine).Picture = styleMarkerNine;
                ((_CommandBarButton)btnRemoveGridCellStyleMarkerTen).Picture = styleMarkerTen;
                ((_CommandBarButton)btnRemoveAllGridCellStyleMarkers).Picture = removeAllStyleMarkerIcon;

                ((_CommandBarButton)btnApplyGridColumnStyleMarkerOne).Picture = styleMarkerOne;
                ((_CommandBarButton)btnApplyGridColumnStyleMarkerTwo).Picture = styleMarkerTwo;
                ((_CommandBarButton)btnApplyGridColumnStyleMarkerThree).Picture = styleMarkerThree;
                ((_CommandBarButton)btnApplyGridColumnStyleMarkerFour).Picture = styleMarkerFour;
                ((_CommandBarButton)btnApplyGridColumnStyleMarkerFive).Picture = styleMarkerFive;
                ((_CommandBarButton)btnApplyGridColumnStyleMarkerSix).Picture = styleMarkerSix;
                ((_CommandBarButton)btnApplyGridColumnStyleMarkerSeven).Picture = styleMarkerSeven;
                ((_CommandBarButton)btnApplyGridColumnStyleMarkerEight).Picture = styleMarkerEight;
                ((_CommandBarButton)btnApplyGridColumnStyleMarkerNine).Picture = styleMarkerNine;
                ((_CommandBarButton)btnApplyGridColumnStyleMarkerTen).Picture = styleMarkerTen;

                ((_CommandBarButton)btnRemoveGridColumnStyleMarkerOne).Picture = styleMarkerOne;
                ((_CommandBarButton)btnRemoveGridColumnStyleMarkerTwo).Picture = styleMarkerTwo;
                ((_CommandBarButton)btnRemoveGridColumnStyleMarkerThree).Picture = styleMarkerThree;
                ((_CommandBarButton)btnRemoveGridColumnStyleMarkerFour).Picture = styleMarkerFour;
                ((_CommandBarButton)btnRemoveGridColumnStyleMarkerFive).Picture = styleMarkerFive;
                ((_CommandBarButton)btnRemoveGridColumnStyleMarkerSix).Picture = styleMarkerSix;
                ((_CommandBarButton)btnRemoveGridColumnStyleMarkerSeven).Picture = styleMarkerSeven;
                ((_CommandBarButton)btnRemoveGridColumnStyleMarkerEight).Picture = styleMarkerEight;
                ((_CommandBarButton)btnRemoveGridColumnStyleMarkerNine).Picture = styleMarkerNine;
                ((_CommandBarButton)btnRemoveGridColumnStyleMarkerTen).Picture = styleMarkerTen;
                ((_CommandBarButton)btnRemoveAllGridColumnStyleMarkers).Picture = removeAllStyleMarkerIcon;

                ((_CommandBarButton)btnApplyGridRowStyleMarkerOne).Picture = styleMarkerOne;
                ((_CommandBarButton)btnApplyGridRowStyleMarkerTwo).Picture = styleMarkerTwo;
                ((_CommandBarButton)btnApplyGridRowStyleMarkerThree).Picture = styleMarkerThree;
                ((_CommandBarButton)btnApplyGridRowStyleMarkerFour).Picture = styleMarkerFour;
                ((_CommandBarButton)btnApplyGridRowStyleMarkerFive).Picture = styleMarkerFive;
                ((_CommandBarButton)btnApplyGridRowStyleMarkerSix).Picture = styleMarkerSix;
                ((_CommandBarButton)btnApplyGridRowStyleMarkerSeven).Picture = styleMarkerSeven;
                ((_CommandBarButton)btnApplyGridRowStyleMarkerEight).Picture = styleMarkerEight;
                ((_CommandBarButton)btnApplyGridRowStyleMarkerNine).Picture = styleMarkerNine;
                ((_CommandBarButton)btnApplyGridRowStyleMarkerTen).Picture = styleMarkerTen;

                ((_CommandBarButton)btnRemoveGridRowStyleMarkerOne).Picture = styleMarkerOne;
                ((_CommandBarButton)btnRemoveGridRowStyleMarkerTwo).Picture = styleMarkerTwo;
                ((_CommandBarButton)btnRemoveGridRowStyleMarkerThree).Picture = styleMarkerThree;
                ((_CommandBarButton)btnRemoveGridRowStyleMarkerFour).Picture = styleMarkerFour;
                ((_CommandBarButton)btnRemoveGridRowStyleMarkerFive).Picture = styleMarkerFive;
                ((_CommandBarButton)btnRemoveGridRowStyleMarkerSix).Picture = styleMarkerSix;
                ((_CommandBarButton)btnRemoveGridRowStyleMarkerSeven).Picture = styleMarkerSeven;
                ((_CommandBarButton)btnRemoveGridRowStyleMarkerEight).Picture = styleMarkerEight;
                ((_CommandBarButton)btnRemoveGridRowStyleMarkerNine).Picture = styleMarkerNine;
                ((_CommandBarButton)btnRemoveGridRowStyleMarkerTen).Picture = styleMarkerTen;
                ((_CommandBarButton)btnRemoveAllGridRowStyleMarkers).Picture = removeAllStyleMarkerIcon;
            }
            catch (Exception ex)
            {
                // A failed repaint is reported to the user and not rethrown to the code that
                // raised the update.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Opens the export/import dialog with every shared configuration object.
        /// </summary>
        static void onClickExportImportConfigurations(Microsoft.VisualStudio.CommandBars.CommandBarButton cntrl, ref bool cancel)
        {
            frmExportImportConfigurations frmExportImportConfigurations = null;
            try
            {
                // The flag is set so that highlight updates raised while importing only repaint
                // the buttons and do not reload the configuration.
                _isHighlightConfigurationOpen = true;
                frmExportImportConfigurations = new frmExportImportConfigurations();
                // The header, window conditions, CRUD configuration and highlight configuration
                // all go by reference, so an import can replace any of the four shared objects.
                frmExportImportConfigurations.StartWindow(_package, Properties.Resources.MMGearIcon, ref Constants.DEFAULT_HEADER, ref _windowConditions, ref _crudConditions, ref Constants.HIGHLIGHT_CONFIGURATION);
                _isHighlightConfigurationOpen = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Opens the about dialog, which uses MMIcon instead of the gear icon used by the
        /// configuration dialogs.
        /// </summary>
        static void onClickAbout(Microsoft.VisualStudio.CommandBars.CommandBarButton cntrl, ref bool cancel)
        {
            frmAbout frmAbout = null;
            try
            {
                frmAbout = new frmAbout();
                // The about form gets only the package and its icon, and no configuration object.
                frmAbout.StartWindow(_package, Properties.Resources.MMIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
