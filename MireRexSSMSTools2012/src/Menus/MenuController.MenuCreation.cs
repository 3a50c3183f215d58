/*
 * Builds the add-in's menus in the host's command bars and adds Object Explorer menus as nodes are
 * selected. Three popups are made: one on the main menu bar for the configuration and About
 * buttons, one in the script editor's context menu for editor commands and style markers, and one
 * in the results grid's context menu for search, export, capture and grid markers. Each popup
 * creator must run before the button creators that read its static field (_mainMenu,
 * _sqlFileContextMenu, _sqlResultsGridTabContext). All controls go through AddPopup and AddButton.
 * OnCurrentContextChanged matches the selected node's path against regexes and uses per-connection
 * flags so each root menu is added once per connection.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using Microsoft.VisualStudio.CommandBars;
using MireRex.SSMSTools2012.Menus.ObjectExplorer;
using MireRex.SSMSTools2012.SaveFiles;
using stdole;
using Constants = MireRex.SSMSTools2012.Support.Constants;
using IconConverter = MireRex.SSMSTools2012.Support.IconConverter;
using Image = System.Drawing.Image;

namespace MireRex.SSMSTools2012.Menus
{
    public static partial class MenuController
    {
        /// <summary>
        /// Object Explorer paths of a database node and of its Tables folder; a table node is
        /// told by RootMenu._regexTemplate.
        /// </summary>
        private const string _databaseNodeTemplate = @"^Server\[[^\]]*\]/Database\[[^\]]*\]$";
        private const string _tablesFolderNodeTemplate = @"^Server\[[^\]]*\]/Database\[[^\]]*\]/Folder\[@Name='Tables'[^\]]*\]$";

        #region Menu and button creators
        /// <summary>
        /// Keeps the window events object alive, so OnWindowCreated is called for every new window.
        /// </summary>
        private static void CreateWindowCreatedEvent()
        {
            // Passing null as the window asks for the events of all windows, not of one window.
            _windowEvents = _applicationObject.Events.WindowEvents[null];
            // Each call adds another handler, so calling this method twice would run
            // OnWindowCreated twice for each new window.
            _windowEvents.WindowCreated += OnWindowCreated;
        }

        /// <summary>
        /// Must run before the Create...Button methods that use _mainMenu, since AddButton casts
        /// its popup argument and a null popup would throw.
        /// </summary>
        private static void CreateMainMenu()
        {
            _mainMenu = AddPopup(((CommandBars)_applicationObject.CommandBars)["MenuBar"].Controls, "MireRex - SSMS Tools");
        }

        private static void CreateColorConfigurationButton()
        {
            // The configuration buttons share the gear icon; ToBitmap turns the icon resource into
            // the Image that AddButton hands to IconConverter.
            AddButton(_mainMenu, "Tab Color Configuration", Properties.Resources.MMGearIcon.ToBitmap(), onClickColorConfiguration);
        }

        private static void CreateCRUDConfigurationButton()
        {
            AddButton(_mainMenu, "CRUD Configuration", Properties.Resources.MMGearIcon.ToBitmap(), onClickCRUDConfiguration);
        }

        private static void CreateHeaderConfigurationButton()
        {
            AddButton(_mainMenu, "Header Configuration", Properties.Resources.MMGearIcon.ToBitmap(), onClickHeaderConfiguration);
        }

        private static void CreateHighlightConfigurationButton()
        {
            AddButton(_mainMenu, "Highlight Configuration", Properties.Resources.MMGearIcon.ToBitmap(), onClickHighlightConfiguration);
        }

        private static void CreateExportImportConfigurationsButton()
        {
            // BeginGroup true draws a separator above this button, splitting the configuration
            // editors from export/import; About below opens its own group the same way.
            AddButton(_mainMenu, "Export/Import Configurations", Properties.Resources.MMGearIcon.ToBitmap(), onClickExportImportConfigurations, true);
        }

        private static void CreateAboutButton()
        {
            AddButton(_mainMenu, "About", Properties.Resources.MMIcon.ToBitmap(), onClickAbout, true);
        }

        /// <summary>
        /// The script editor's context menu gets one popup that holds every editor command.
        /// </summary>
        private static void CreateSQLFileContextMenu()
        {
            // Created in the editor context bar found by name; it has to exist before the editor
            // button creators and CreateStyleMarkersButtons, which all add into
            // _sqlFileContextMenu.
            _sqlFileContextMenu = AddPopup(((CommandBars)_applicationObject.CommandBars)["SQL Files Editor Context"].Controls, "MireRex - SSMS Tools", true);
        }

        private static void CreatePrepareFunctionsAndProceduresButton()
        {
            AddButton(_sqlFileContextMenu, "Prepare Function/Procedure Call", Properties.Resources.Procedure.ToBitmap(), onClickPrepareFunctionsAndProcedures);
        }

        private static void CreateFormatButton()
        {
            // Format Selection opens a group and Format All, added without BeginGroup, joins it,
            // so the two format commands sit together between separators.
            AddButton(_sqlFileContextMenu, "Format Selection", Properties.Resources.formatSelectionIcon.ToBitmap(), onClickFormatSelection, true);
            AddButton(_sqlFileContextMenu, "Format All", Properties.Resources.formatAllIcon.ToBitmap(), onClickFormatAll);
        }

        private static void CreateTableInformationButton()
        {
            // Starts a new group, so Table Information stands apart from the formatting commands
            // above it.
            AddButton(_sqlFileContextMenu, "Table Information", Properties.Resources.Button_Info_icon.ToBitmap(), onClickTableInformation, true);
        }

        private static void CreateWritingButton()
        {
            // Encapsulate in Region opens a group that Insert Header joins, the same pairing
            // pattern as the format buttons.
            AddButton(_sqlFileContextMenu, "Encapsulate in Region", Properties.Resources.EncapsulateCodeIcon.ToBitmap(), onClickEncasulateInRegion, true);
            AddButton(_sqlFileContextMenu, "Insert Header", Properties.Resources.InsertHeaderIcon.ToBitmap(), onClickInsertHeader);
        }

        private static void CreateGenerateCRUDButton()
        {
            // Starts its own group, keeping the CRUD generator apart from the writing commands.
            AddButton(_sqlFileContextMenu, "Generate CRUD", Properties.Resources.ScriptIcon.ToBitmap(), onClickGenerateCRUD, true);
        }

        private static void CreateCopyPasteButton()
        {
            // Copy opens a group and Paste joins it, so the copy/paste pair is separated from
            // Generate CRUD.
            AddButton(_sqlFileContextMenu, "Copy Data and Table Structure", Properties.Resources.DBCopyIcon.ToBitmap(), onClickCopyPasteCopy, true);
            AddButton(_sqlFileContextMenu, "Paste Data and Table Structure", Properties.Resources.DBPasteIcon.ToBitmap(), onClickCopyPastePaste);
        }

        /// <summary>
        /// The editor markers sit in their own popup; their icons are the marker icons of the
        /// highlight configuration, refreshed by OnHighlightConfigurationUpdated.
        /// </summary>
        private static void CreateStyleMarkersButtons()
        {
            // The configuration is read once here, so the icons set below are those current when
            // the menu is built; later changes reach the buttons only by updating the stored
            // button fields.
            HighlightConfiguration highlight = Constants.HIGHLIGHT_CONFIGURATION;
            // The cast holds because _sqlFileContextMenu was made by AddPopup as an
            // msoControlPopup; the nested popup opens a group inside the editor popup.
            CommandBarControl markers = AddPopup(((CommandBarPopup)_sqlFileContextMenu).Controls, "Style Markers", true);

            // Each marker button is kept in its own field, so a single marker's icon can be
            // reached by name when the highlight configuration changes.
            btnApplyStyleMarkerOne = AddButton(markers, "Apply Style Marker One", highlight.StyleMarkerOneIcon, onApplyStyleMarkerOne);
            btnApplyStyleMarkerTwo = AddButton(markers, "Apply Style Marker Two", highlight.StyleMarkerTwoIcon, onApplyStyleMarkerTwo);
            btnApplyStyleMarkerThree = AddButton(markers, "Apply Style Marker Three", highlight.StyleMarkerThreeIcon, onApplyStyleMarkerThree);
            btnApplyStyleMarkerFour = AddButton(markers, "Apply Style Marker Four", highlight.StyleMarkerFourIcon, onApplyStyleMarkerFour);
            btnApplyStyleMarkerFive = AddButton(markers, "Apply Style Marker Five", highlight.StyleMarkerFiveIcon, onApplyStyleMarkerFive);
            btnApplyStyleMarkerSix = AddButton(markers, "Apply Style Marker Six", highlight.StyleMarkerSixIcon, onApplyStyleMarkerSix);
            btnApplyStyleMarkerSeven = AddButton(markers, "Apply Style Marker Seven", highlight.StyleMarkerSevenIcon, onApplyStyleMarkerSeven);
            btnApplyStyleMarkerEight = AddButton(markers, "Apply Style Marker Eight", highlight.StyleMarkerEightIcon, onApplyStyleMarkerEight);
            btnApplyStyleMarkerNine = AddButton(markers, "Apply Style Marker Nine", highlight.StyleMarkerNineIcon, onApplyStyleMarkerNine);
            btnApplyStyleMarkerTen = AddButton(markers, "Apply Style Marker Ten", highlight.StyleMarkerTenIcon, onApplyStyleMarkerTen);

            // Remove buttons reuse the apply icons of the same marker number; BeginGroup on the
            // first one separates the ten remove buttons from the ten apply buttons.
            btnRemoveStyleMarkerOne = AddButton(markers, "Remove Style Marker One", highlight.StyleMarkerOneIcon, onRemoveStyleMarkerOne, true);
            btnRemoveStyleMarkerTwo = AddButton(markers, "Remove Style Marker Two", highlight.StyleMarkerTwoIcon, onRemoveStyleMarkerTwo);
            btnRemoveStyleMarkerThree = AddButton(markers, "Remove Style Marker Three", highlight.StyleMarkerThreeIcon, onRemoveStyleMarkerThree);
            btnRemoveStyleMarkerFour = AddButton(markers, "Remove Style Marker Four", highlight.StyleMarkerFourIcon, onRemoveStyleMarkerFour);
            btnRemoveStyleMarkerFive = AddButton(markers, "Remove Style Marker Five", highlight.StyleMarkerFiveIcon, onRemoveStyleMarkerFive);
            btnRemoveStyleMarkerSix = AddButton(markers, "Remove Style Marker Six", highlight.StyleMarkerSixIcon, onRemoveStyleMarkerSix);
            btnRemoveStyleMarkerSeven = AddButton(markers, "Remove Style Marker Seven", highlight.StyleMarkerSevenIcon, onRemoveStyleMarkerSeven);
            btnRemoveStyleMarkerEight = AddButton(markers, "Remove Style Marker Eight", highlight.StyleMarkerEightIcon, onRemoveStyleMarkerEight);
            btnRemoveStyleMarkerNine = AddButton(markers, "Remove Style Marker Nine", highlight.StyleMarkerNineIcon, onRemoveStyleMarkerNine);
            btnRemoveStyleMarkerTen = AddButton(markers, "Remove Style Marker Ten", highlight.StyleMarkerTenIcon, onRemoveStyleMarkerTen);

            // Remove All gets its own group at the end, after the ten apply and ten remove
            // buttons, so the popup holds 21 buttons in three groups.
            btnRemoveAllStyleMarkers = AddButton(markers, "Remove All Style Markers", highlight.RemoveAllMarkersIcon, onRemoveAllStyleMarkers, true);
        }

        /// <summary>
        /// The results grid's context menu gets one popup that holds every grid command.
        /// </summary>
        private static void SQLResultsGridTabContext()
        {
            // Despite its name this only creates the grid popup; it has to run before
            // CreateSearch, CreateExportButtons, CreateCaptureImageButtons and
            // CreateGridStyleMarkersButtons, which all add into _sqlResultsGridTabContext.
            _sqlResultsGridTabContext = AddPopup(((CommandBars)_applicationObject.CommandBars)["SQL Results Grid Tab Context"].Controls, "MireRex - SSMS Tools", true);
        }

        private static void CreateSearch()
        {
            // Search is added without BeginGroup, so it joins the first group of the grid popup.
            AddButton(_sqlResultsGridTabContext, "Search", Properties.Resources.MMIcon.ToBitmap(), onSearch);
        }

        private static void CreateExportButtons()
        {
            // Export to JSON opens a group that Export to Excel joins.
            AddButton(_sqlResultsGridTabContext, "Export to JSON", Properties.Resources.MMJsonIcon.ToBitmap(), onClickExportToJSON, true);
            AddButton(_sqlResultsGridTabContext, "Export to Excel", Properties.Resources.MMXMLExcelIcon.ToBitmap(), onClickExportToExcel);
        }

        private static void CreateCaptureImageButtons()
        {
            // Both capture buttons share the image icon; the file button opens a group and the
            // clipboard button joins it.
            AddButton(_sqlResultsGridTabContext, "Capture Image to File", Properties.Resources.MMImageIcon.ToBitmap(), onCaptureImageToFile, true);
            AddButton(_sqlResultsGridTabContext, "Capture Image to Clipboard", Properties.Resources.MMImageIcon.ToBitmap(), onCaptureImageToClipboard);
        }

        /// <summary>
        /// The grid markers sit in a popup with one remove-all button and a popup each for cells,
        /// columns and rows.
        /// </summary>
        private static void CreateGridStyleMarkersButtons()
        {
            // As in the editor markers, icons come from the configuration as it stands at build
            // time.
            HighlightConfiguration highlight = Constants.HIGHLIGHT_CONFIGURATION;
            CommandBarControl markers = AddPopup(((CommandBarPopup)_sqlResultsGridTabContext).Controls, "Style Markers", true);
            // The three sub-popups are added before the remove-all button; since each Add appends
            // at the end, Remove All appears below Cells, Columns and Rows, with a separator above
            // it.
            CommandBarControl cells = AddPopup(((CommandBarPopup)markers).Controls, "Cells");
            CommandBarControl columns = AddPopup(((CommandBarPopup)markers).Controls, "Columns");
            CommandBarControl rows = AddPopup(((CommandBarPopup)markers).Controls, "Rows");

            // This clears markers across cells, columns and rows from one place, while each
            // sub-popup below keeps its own Remove All for its own kind.
            btnGridStyleMarkerRemoveAll = AddButton(markers, "Remove All Style Markers", highlight.RemoveAllMarkersIcon, onGridStyleMarkerRemoveAll, true);

            // Cells, Columns and Rows each repeat the editor marker layout: ten apply buttons, ten
            // remove buttons opened by a separator, then Remove All in its own group, 21 buttons
            // per sub-popup.
            btnApplyGridCellStyleMarkerOne = AddButton(cells, "Apply Style Marker One", highlight.StyleMarkerOneIcon, onApplyGridCellStyleMarkerOne);
            btnApplyGridCellStyleMarkerTwo = AddButton(cells, "Apply Style Marker Two", highlight.StyleMarkerTwoIcon, onApplyGridCellStyleMarkerTwo);
            btnApplyGridCellStyleMarkerThree = AddButton(cells, "Apply Style Marker Three", highlight.StyleMarkerThreeIcon, onApplyGridCellStyleMarkerThree);
            btnApplyGridCellStyleMarkerFour = AddButton(cells, "Apply Style Marker Four", highlight.StyleMarkerFourIcon, onApplyGridCellStyleMarkerFour);
            btnApplyGridCellStyleMarkerFive = AddButton(cells, "Apply Style Marker Five", highlight.StyleMarkerFiveIcon, onApplyGridCellStyleMarkerFive);
            btnApplyGridCellStyleMarkerSix = AddButton(cells, "Apply Style Marker Six", highlight.StyleMarkerSixIcon, onApplyGridCellStyleMarkerSix);
            btnApplyGridCellStyleMarkerSeven = AddButton(cells, "Apply Style Marker Seven", highlight.StyleMarkerSevenIcon, onApplyGridCellStyleMarkerSeven);
            btnApplyGridCellStyleMarkerEight = AddButton(cells, "Apply Style Marker Eight", highlight.StyleMarkerEightIcon, onApplyGridCellStyleMarkerEight);
            btnApplyGridCellStyleMarkerNine = AddButton(cells, "Apply Style Marker Nine", highlight.StyleMarkerNineIcon, onApplyGridCellStyleMarkerNine);
            btnApplyGridCellStyleMarkerTen = AddButton(cells, "Apply Style Marker Ten", highlight.StyleMarkerTenIcon, onApplyGridCellStyleMarkerTen);
            btnRemoveGridCellStyleMarkerOne = AddButton(cells, "Remove Style Marker One", highlight.StyleMarkerOneIcon, onRemoveGridCellStyleMarkerOne, true);
            btnRemoveGridCellStyleMarkerTwo = AddButton(cells, "Remove Style Marker Two", highlight.StyleMarkerTwoIcon, onRemoveGridCellStyleMarkerTwo);
            btnRemoveGridCellStyleMarkerThree = AddButton(cells, "Remove Style Marker Three", highlight.StyleMarkerThreeIcon, onRemoveGridCellStyleMarkerThree);
            btnRemoveGridCellStyleMarkerFour = AddButton(cells, "Remove Style Marker Four", highlight.StyleMarkerFourIcon, onRemoveGridCellStyleMarkerFour);
            btnRemoveGridCellStyleMarkerFive = AddButton(cells, "Remove Style Marker Five", highlight.StyleMarkerFiveIcon, onRemoveGridCellStyleMarkerFive);
            btnRemoveGridCellStyleMarkerSix = AddButton(cells, "Remove Style Marker Six", highlight.StyleMarkerSixIcon, onRemoveGridCellStyleMarkerSix);
            btnRemoveGridCellStyleMarkerSeven = AddButton(cells, "Remove Style Marker Seven", highlight.StyleMarkerSevenIcon, onRemoveGridCellStyleMarkerSeven);
            btnRemoveGridCellStyleMarkerEight = AddButton(cells, "Remove Style Marker Eight", highlight.StyleMarkerEightIcon, onRemoveGridCellStyleMarkerEight);
            btnRemoveGridCellStyleMarkerNine = AddButton(cells, "Remove Style Marker Nine", highlight.StyleMarkerNineIcon, onRemoveGridCellStyleMarkerNine);
            btnRemoveGridCellStyleMarkerTen = AddButton(cells, "Remove Style Marker Ten", highlight.StyleMarkerTenIcon, onRemoveGridCellStyleMarkerTen);
            btnRemoveAllGridCellStyleMarkers = AddButton(cells, "Remove All Style Markers", highlight.RemoveAllMarkersIcon, onRemoveAllGridCellStyleMarkers, true);

            btnApplyGridColumnStyleMarkerOne = AddButton(columns, "Apply Style Marker One", highlight.StyleMarkerOneIcon, onApplyGridColumnStyleMarkerOne);
            btnApplyGridColumnStyleMarkerTwo = AddButton(columns, "Apply Style Marker Two", highlight.StyleMarkerTwoIcon, onApplyGridColumnStyleMarkerTwo);
            btnApplyGridColumnStyleMarkerThree = AddButton(columns, "Apply Style Marker Three", highlight.StyleMarkerThreeIcon, onApplyGridColumnStyleMarkerThree);
            btnApplyGridColumnStyleMarkerFour = AddButton(columns, "Apply Style Marker Four", highlight.StyleMarkerFourIcon, onApplyGridColumnStyleMarkerFour);
            btnApplyGridColumnStyleMarkerFive = AddButton(columns, "Apply Style Marker Five", highlight.StyleMarkerFiveIcon, onApplyGridColumnStyleMarkerFive);
            btnApplyGridColumnStyleMarkerSix = AddButton(columns, "Apply Style Marker Six", highlight.StyleMarkerSixIcon, onApplyGridColumnStyleMarkerSix);
            btnApplyGridColumnStyleMarkerSeven = AddButton(columns, "Apply Style Marker Seven", highlight.StyleMarkerSevenIcon, onApplyGridColumnStyleMarkerSeven);
            btnApplyGridColumnStyleMarkerEight = AddButton(columns, "Apply Style Marker Eight", highlight.StyleMarkerEightIcon, onApplyGridColumnStyleMarkerEight);
            btnApplyGridColumnStyleMarkerNine = AddButton(columns, "Apply Style Marker Nine", highlight.StyleMarkerNineIcon, onApplyGridColumnStyleMarkerNine);
            btnApplyGridColumnStyleMarkerTen = AddButton(columns, "Apply Style Marker Ten", highlight.StyleMarkerTenIcon, onApplyGridColumnStyleMarkerTen);
            btnRemoveGridColumnStyleMarkerOne = AddButton(columns, "Remove Style Marker One", highlight.StyleMarkerOneIcon, onRemoveGridColumnStyleMarkerOne, true);
            btnRemoveGridColumnStyleMarkerTwo = AddButton(columns, "Remove Style Marker Two", highlight.StyleMarkerTwoIcon, onRemoveGridColumnStyleMarkerTwo);
            btnRemoveGridColumnStyleMarkerThree = AddButton(columns, "Remove Style Marker Three", highlight.StyleMarkerThreeIcon, onRemoveGridColumnStyleMarkerThree);
            btnRemoveGridColumnStyleMarkerFour = AddButton(columns, "Remove Style Marker Four", highlight.StyleMarkerFourIcon, onRemoveGridColumnStyleMarkerFour);
            btnRemoveGridColumnStyleMarkerFive = AddButton(columns, "Remove Style Marker Five", highlight.StyleMarkerFiveIcon, onRemoveGridColumnStyleMarkerFive);
            btnRemoveGridColumnStyleMarkerSix = AddButton(columns, "Remove Style Marker Six", highlight.StyleMarkerSixIcon, onRemoveGridColumnStyleMarkerSix);
            btnRemoveGridColumnStyleMarkerSeven = AddButton(columns, "Remove Style Marker Seven", highlight.StyleMarkerSevenIcon, onRemoveGridColumnStyleMarkerSeven);
            btnRemoveGridColumnStyleMarkerEight = AddButton(columns, "Remove Style Marker Eight", highlight.StyleMarkerEightIcon, onRemoveGridColumnStyleMarkerEight);
            btnRemoveGridColumnStyleMarkerNine = AddButton(columns, "Remove Style Marker Nine", highlight.StyleMarkerNineIcon, onRemoveGridColumnStyleMarkerNine);
            btnRemoveGridColumnStyleMarkerTen = AddButton(columns, "Remove Style Marker Ten", highlight.StyleMarkerTenIcon, onRemoveGridColumnStyleMarkerTen);
            btnRemoveAllGridColumnStyleMarkers = AddButton(columns, "Remove All Style Markers", highlight.RemoveAllMarkersIcon, onRemoveAllGridColumnStyleMarkers, true);

            btnApplyGridRowStyleMarkerOne = AddButton(rows, "Apply Style Marker One", highlight.StyleMarkerOneIcon, onApplyGridRowStyleMarkerOne);
            btnApplyGridRowStyleMarkerTwo = AddButton(rows, "Apply Style Marker Two", highlight.StyleMarkerTwoIcon, onApplyGridRowStyleMarkerTwo);
            btnApplyGridRowStyleMarkerThree = AddButton(rows, "Apply Style Marker Three", highlight.StyleMarkerThreeIcon, onApplyGridRowStyleMarkerThree);
            btnApplyGridRowStyleMarkerFour = AddButton(rows, "Apply Style Marker Four", highlight.StyleMarkerFourIcon, onApplyGridRowStyleMarkerFour);
            btnApplyGridRowStyleMarkerFive = AddButton(rows, "Apply Style Marker Five", highlight.StyleMarkerFiveIcon, onApplyGridRowStyleMarkerFive);
            btnApplyGridRowStyleMarkerSix = AddButton(rows, "Apply Style Marker Six", highlight.StyleMarkerSixIcon, onApplyGridRowStyleMarkerSix);
            btnApplyGridRowStyleMarkerSeven = AddButton(rows, "Apply Style Marker Seven", highlight.StyleMarkerSevenIcon, onApplyGridRowStyleMarkerSeven);
            btnApplyGridRowStyleMarkerEight = AddButton(rows, "Apply Style Marker Eight", highlight.StyleMarkerEightIcon, onApplyGridRowStyleMarkerEight);
            btnApplyGridRowStyleMarkerNine = AddButton(rows, "Apply Style Marker Nine", highlight.StyleMarkerNineIcon, onApplyGridRowStyleMarkerNine);
            btnApplyGridRowStyleMarkerTen = AddButton(rows, "Apply Style Marker Ten", highlight.StyleMarkerTenIcon, onApplyGridRowStyleMarkerTen);
            btnRemoveGridRowStyleMarkerOne = AddButton(rows, "Remove Style Marker One", highlight.StyleMarkerOneIcon, onRemoveGridRowStyleMarkerOne, true);
            btnRemoveGridRowStyleMarkerTwo = AddButton(rows, "Remove Style Marker Two", highlight.StyleMarkerTwoIcon, onRemoveGridRowStyleMarkerTwo);
            btnRemoveGridRowStyleMarkerThree = AddButton(rows, "Remove Style Marker Three", highlight.StyleMarkerThreeIcon, onRemoveGridRowStyleMarkerThree);
            btnRemoveGridRowStyleMarkerFour = AddButton(rows, "Remove Style Marker Four", highlight.StyleMarkerFourIcon, onRemoveGridRowStyleMarkerFour);
            btnRemoveGridRowStyleMarkerFive = AddButton(rows, "Remove Style Marker Five", highlight.StyleMarkerFiveIcon, onRemoveGridRowStyleMarkerFive);
            btnRemoveGridRowStyleMarkerSix = AddButton(rows, "Remove Style Marker Six", highlight.StyleMarkerSixIcon, onRemoveGridRowStyleMarkerSix);
            btnRemoveGridRowStyleMarkerSeven = AddButton(rows, "Remove Style Marker Seven", highlight.StyleMarkerSevenIcon, onRemoveGridRowStyleMarkerSeven);
            btnRemoveGridRowStyleMarkerEight = AddButton(rows, "Remove Style Marker Eight", highlight.StyleMarkerEightIcon, onRemoveGridRowStyleMarkerEight);
            btnRemoveGridRowStyleMarkerNine = AddButton(rows, "Remove Style Marker Nine", highlight.StyleMarkerNineIcon, onRemoveGridRowStyleMarkerNine);
            btnRemoveGridRowStyleMarkerTen = AddButton(rows, "Remove Style Marker Ten", highlight.StyleMarkerTenIcon, onRemoveGridRowStyleMarkerTen);
            btnRemoveAllGridRowStyleMarkers = AddButton(rows, "Remove All Style Markers", highlight.RemoveAllMarkersIcon, onRemoveAllGridRowStyleMarkers, true);
        }

        /// <summary>
        /// Adds a popup at the end of the given controls; it is temporary, so the host drops it
        /// when it closes and the next start builds it again.
        /// </summary>
        private static CommandBarControl AddPopup(CommandBarControls Controls, string Caption, bool BeginGroup = false)
        {
            // The Type.Missing arguments leave id, parameter and insert position unset; the cast
            // to CommandBarPopup holds because the control type asked for is msoControlPopup.
            CommandBarPopup popup = (CommandBarPopup)Controls.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
            popup.Caption = Caption;
            // BeginGroup true draws a separator above the popup within its parent's list.
            popup.BeginGroup = BeginGroup;
            return popup;
        }

        /// <summary>
        /// Adds a temporary button to a popup. Each button gets its own Tag from _menuCount,
        /// because the host raises Click on every button that shares a Tag, and is kept in
        /// _buttons, because its Click handler lives only as long as the button object does.
        /// </summary>
        private static CommandBarControl AddButton(CommandBarControl Popup, string Caption, Image Icon, _CommandBarButtonEvents_ClickEventHandler Click, bool BeginGroup = false)
        {
            // Popup must be a popup made by AddPopup; passing a plain button would fail the cast
            // with an InvalidCastException.
            CommandBarButton button = (CommandBarButton)((CommandBarPopup)Popup).Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            button.Caption = Caption;
            // Post-increment hands this button the counter's value before it grows: if _menuCount
            // is 5, this button's Tag is "5" and the next one gets "6", so no two buttons made in
            // this process share a Tag unless the counter is reset.
            button.Tag = (_menuCount++).ToString();
            // Shows both icon and caption; without this style the button could show only the
            // caption and the Picture set below would not be seen.
            button.Style = MsoButtonStyle.msoButtonIconAndCaption;
            button.BeginGroup = BeginGroup;
            // Command bars take a COM picture, not a System.Drawing image, so the icon is
            // converted to IPictureDisp and cast to StdPicture.
            button.Picture = (StdPicture)IconConverter.GetIPictureDispFromImage(Icon);
            // The handler is attached to this button object, which is why the object is stored in
            // _buttons on the next line.
            button.Click += Click;
            _buttons.Add(button);
            return button;
        }
        #endregion

        #region Object Explorer context
        /// <summary>
        /// Runs on every change of the Object Explorer selection. It starts the tree watcher once,
        /// finds the menu state of the selected node's connection and adds the root menu of the
        /// node's kind the first time that kind is selected on that connection: the full menu on a
        /// table, the copy/paste menu on a database or its Tables folder.
        /// </summary>
        private static void OnCurrentContextChanged(object sender, EventArgs e)
        {
            // Locals start empty so the catch below can run at any step without reading unassigned
            // values.
            IObjectExplorerService objectExplorerService = null;
            INodeInformation[] nodes = null;
            ObjectExplorerMenuController controller = null;
            int nodeCount = 0;
            try
            {
                // The Object Explorer service is fetched anew on each selection change instead of
                // being cached.
                objectExplorerService = (IObjectExplorerService)ServiceProvider.GetService(typeof(IObjectExplorerService));
                // Both arguments go by ref, so StartController may replace the service reference
                // or the controller array before they are used below.
                _oeTreeViewController.StartController(ref objectExplorerService, ref _oemController);
                // GetSelectedNodes fills the count and node array; with nothing selected nodeCount
                // stays 0 and the method does nothing.
                objectExplorerService.GetSelectedNodes(out nodeCount, out nodes);
                if (nodeCount > 0)
                {
                    // Only the first selected node is considered; with a multiple selection the
                    // others are ignored.
                    controller = _oemController[ObjectExplorerMenuController.GetControllerIndex(ref _oemController, nodes[0])];
                    // Order matters: a table path is tested first. If its table menu is already
                    // done, the two tests below still run but cannot match a table path, because
                    // both patterns end with $ at the folder or database segment, so nothing is
                    // added.
                    if (Regex.IsMatch(nodes[0].Context, RootMenu._regexTemplate) && !controller.IsTableMenuDone)
                    {
                        CreateFullRootMenu(nodes[0]);
                        // The flag is set only after creation returns; if CreateFullRootMenu
                        // throws, the catch swallows it, the flag stays false and the next
                        // selection of a table on that connection tries again.
                        controller.IsTableMenuDone = true;
                    }
                    else if (Regex.IsMatch(nodes[0].Context, _tablesFolderNodeTemplate) && !controller.IsTablesMenuDone)
                    {
                        // The Tables folder and the database node both get the copy/paste menu,
                        // but through separate flags, so each kind gets its own menu once per
                        // connection.
                        CreateCopyPasteDataRootMenu(nodes[0]);
                        controller.IsTablesMenuDone = true;
                    }
                    else if (Regex.IsMatch(nodes[0].Context, _databaseNodeTemplate) && !controller.IsDatabaseMenuDone)
                    {
                        CreateCopyPasteDataRootMenu(nodes[0]);
                        // Setting the flag here keeps a later selection of the same database on
                        // this connection from adding the copy/paste menu a second time.
                        controller.IsDatabaseMenuDone = true;
                    }
                }
            }
            catch (Exception)
            {
                // The selection changes often; a node that cannot be read simply gets no menu.
            }
        }
        #endregion
    }
}
