/*
 * Holds the static state that every part of the partial MenuController class shares. This includes
 * the host's DTE2 automation object, the command bar controls for the main menu, the SQL file
 * context menu and the results grid tab, and two Object Explorer root menus. It also keeps
 * one-time menu flags, lists of highlight, grid result and Object Explorer controllers, and a
 * reference to each style marker button. Being static, these fields are shared by all calls into
 * MenuController for as long as the assembly stays loaded. Each starts as null, false or a fixed
 * number, so code that reads one must cope with its unset value.
 */
using EnvDTE;
using EnvDTE80;
using MireRex.SSMSTools2012.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2012.Highlights;
using MireRex.SSMSTools2012.Menus.ObjectExplorer;
using MireRex.SSMSTools2012.SaveFiles;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.SqlStudio.Explorer;
using Microsoft.SqlServer.Management.UI.Grid;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;
using Newtonsoft.Json.Linq;
using PoorMansTSqlFormatterLib;
using PoorMansTSqlFormatterLib.Formatters;
using PoorMansTSqlFormatterLib.Interfaces;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace MireRex.SSMSTools2012.Menus
{
	public static partial class MenuController
	{
		/// <summary>
		/// Each of these top-level controls stays null until assigned, so reading one before the
		/// menus are built gives null.
		/// </summary>
		private static CommandBarControl _mainMenu = null;
		private static CommandBarControl _sqlFileContextMenu = null;
		/// <summary>
		/// Two separate root menu objects of the same type, one for copying and pasting data and
		/// one for the full menu; both stay null until assigned.
		/// </summary>
		private static ObjectExplorer.RootMenu copyPasteDataRootMenu = null;
		private static ObjectExplorer.RootMenu fullRootMenu = null;
		private static CommandBarControl _sqlResultsGridTabContext = null;
		/// <summary>
		/// The DTE2 automation root of the host, from which its command bars and windows are
		/// reached; null until assigned.
		/// </summary>
		private static DTE2 _applicationObject = null;
		private static WindowConditions _windowConditions = null;
		private static CRUDConfiguration _crudConditions = null;
		private static int _menuCount = 5892;
		/// <summary>
		/// One-time flags, all false at start. Because they are static, each is shared by every
		/// connection, unlike the per server and user flags that ObjectExplorerMenuController keeps
		/// for the table, tables and database menus.
		/// </summary>
		private static bool _contextMenusDone = false;
		private static bool _tableMenuDone = false;
		private static bool _tablesMenuDone = false;
		private static bool _databaseMenuDone = false;
		private static ContextService _contextService = null;
		/// <summary>
		/// A single add-in-wide flag, false at start, so only one open state is recorded at a time.
		/// </summary>
		private static bool _isHighlightConfigurationOpen = false;
		/// <summary>
		/// These lists start null rather than empty, so calling Add or FindIndex on one before it
		/// is created throws NullReferenceException.
		/// ObjectExplorerMenuController.GetControllerIndex calls both on the list it is given.
		/// </summary>
		private static List<HighlightController> _highlightControllers = null;
		private static List<GridResultController> _gridResultController = null;
		private static List<ObjectExplorerMenuController> _oemController = null;
		/// <summary>
		/// One instance rather than a list, unlike the three controller fields above.
		/// </summary>
		private static ObjectExplorerTreeViewController _oeTreeViewController = null;

		/// <summary>
		/// Every button the creators add, kept so that their Click handlers live as long as the
		/// add-in does.
		/// </summary>
		private static List<CommandBarButton> _buttons = null;

		/// <summary>
		/// Text editor marker buttons: ten apply and ten remove buttons numbered One to Ten, so
		/// each apply button pairs with the remove button of the same number, plus one remove-all
		/// button.
		/// </summary>
		private static CommandBarControl btnApplyStyleMarkerOne = null;
		private static CommandBarControl btnApplyStyleMarkerTwo = null;
		private static CommandBarControl btnApplyStyleMarkerThree = null;
		private static CommandBarControl btnApplyStyleMarkerFour = null;
		private static CommandBarControl btnApplyStyleMarkerFive = null;
		private static CommandBarControl btnApplyStyleMarkerSix = null;
		private static CommandBarControl btnApplyStyleMarkerSeven = null;
		private static CommandBarControl btnApplyStyleMarkerEight = null;
		private static CommandBarControl btnApplyStyleMarkerNine = null;
		private static CommandBarControl btnApplyStyleMarkerTen = null;
		private static CommandBarControl btnRemoveStyleMarkerOne = null;
		private static CommandBarControl btnRemoveStyleMarkerTwo = null;
		private static CommandBarControl btnRemoveStyleMarkerThree = null;
		private static CommandBarControl btnRemoveStyleMarkerFour = null;
		private static CommandBarControl btnRemoveStyleMarkerFive = null;
		private static CommandBarControl btnRemoveStyleMarkerSix = null;
		private static CommandBarControl btnRemoveStyleMarkerSeven = null;
		private static CommandBarControl btnRemoveStyleMarkerEight = null;
		private static CommandBarControl btnRemoveStyleMarkerNine = null;
		private static CommandBarControl btnRemoveStyleMarkerTen = null;
		private static CommandBarControl btnRemoveAllStyleMarkers = null;

		/// <summary>
		/// A lone remove-all button for the grid, with no numbered apply or remove partners of its
		/// own.
		/// </summary>
		private static CommandBarControl btnGridStyleMarkerRemoveAll = null;

		/// <summary>
		/// Grid cell marker buttons in the same layout as the text markers: ten apply, ten matching
		/// remove and one remove-all.
		/// </summary>
		private static CommandBarControl btnApplyGridCellStyleMarkerOne = null;
		private static CommandBarControl btnApplyGridCellStyleMarkerTwo = null;
		private static CommandBarControl btnApplyGridCellStyleMarkerThree = null;
		private static CommandBarControl btnApplyGridCellStyleMarkerFour = null;
		private static CommandBarControl btnApplyGridCellStyleMarkerFive = null;
		private static CommandBarControl btnApplyGridCellStyleMarkerSix = null;
		private static CommandBarControl btnApplyGridCellStyleMarkerSeven = null;
		private static CommandBarControl btnApplyGridCellStyleMarkerEight = null;
		private static CommandBarControl btnApplyGridCellStyleMarkerNine = null;
		private static CommandBarControl btnApplyGridCellStyleMarkerTen = null;
		private static CommandBarControl btnRemoveGridCellStyleMarkerOne = null;
		private static CommandBarControl btnRemoveGridCellStyleMarkerTwo = null;
		private static CommandBarControl btnRemoveGridCellStyleMarkerThree = null;
		private static CommandBarControl btnRemoveGridCellStyleMarkerFour = null;
		private static CommandBarControl btnRemoveGridCellStyleMarkerFive = null;
		private static CommandBarControl btnRemoveGridCellStyleMarkerSix = null;
		private static CommandBarControl btnRemoveGridCellStyleMarkerSeven = null;
		private static CommandBarControl btnRemoveGridCellStyleMarkerEight = null;
		private static CommandBarControl btnRemoveGridCellStyleMarkerNine = null;
		private static CommandBarControl btnRemoveGridCellStyleMarkerTen = null;
		private static CommandBarControl btnRemoveAllGridCellStyleMarkers = null;

		/// <summary>
		/// The same 21-button layout for whole grid columns. Each group holds ten numbered pairs,
		/// so a new marker number needs a new pair of fields in every group that should offer it.
		/// </summary>
		private static CommandBarControl btnApplyGridColumnStyleMarkerOne = null;
		private static CommandBarControl btnApplyGridColumnStyleMarkerTwo = null;
		private static CommandBarControl btnApplyGridColumnStyleMarkerThree = null;
		private static CommandBarControl btnApplyGridColumnStyleMarkerFour = null;
		private static CommandBarControl btnApplyGridColumnStyleMarkerFive = null;
		private static CommandBarControl btnApplyGridColumnStyleMarkerSix = null;
		private static CommandBarControl btnApplyGridColumnStyleMarkerSeven = null;
		private static CommandBarControl btnApplyGridColumnStyleMarkerEight = null;
		private static CommandBarControl btnApplyGridColumnStyleMarkerNine = null;
		private static CommandBarControl btnApplyGridColumnStyleMarkerTen = null;
		private static CommandBarControl btnRemoveGridColumnStyleMarkerOne = null;
		private static CommandBarControl btnRemoveGridColumnStyleMarkerTwo = null;
		private static CommandBarControl btnRemoveGridColumnStyleMarkerThree = null;
		private static CommandBarControl btnRemoveGridColumnStyleMarkerFour = null;
		private static CommandBarControl btnRemoveGridColumnStyleMarkerFive = null;
		private static CommandBarControl btnRemoveGridColumnStyleMarkerSix = null;
		private static CommandBarControl btnRemoveGridColumnStyleMarkerSeven = null;
		private static CommandBarControl btnRemoveGridColumnStyleMarkerEight = null;
		private static CommandBarControl btnRemoveGridColumnStyleMarkerNine = null;
		private static CommandBarControl btnRemoveGridColumnStyleMarkerTen = null;
		private static CommandBarControl btnRemoveAllGridColumnStyleMarkers = null;

		/// <summary>
		/// The same layout again for whole grid rows, the last of the four marker groups.
		/// </summary>
		private static CommandBarControl btnApplyGridRowStyleMarkerOne = null;
		private static CommandBarControl btnApplyGridRowStyleMarkerTwo = null;
		private static CommandBarControl btnApplyGridRowStyleMarkerThree = null;
		private static CommandBarControl btnApplyGridRowStyleMarkerFour = null;
		private static CommandBarControl btnApplyGridRowStyleMarkerFive = null;
		private static CommandBarControl btnApplyGridRowStyleMarkerSix = null;
		private static CommandBarControl btnApplyGridRowStyleMarkerSeven = null;
		private static CommandBarControl btnApplyGridRowStyleMarkerEight = null;
		private static CommandBarControl btnApplyGridRowStyleMarkerNine = null;
		private static CommandBarControl btnApplyGridRowStyleMarkerTen = null;
		private static CommandBarControl btnRemoveGridRowStyleMarkerOne = null;
		private static CommandBarControl btnRemoveGridRowStyleMarkerTwo = null;
		private static CommandBarControl btnRemoveGridRowStyleMarkerThree = null;
		private static CommandBarControl btnRemoveGridRowStyleMarkerFour = null;
		private static CommandBarControl btnRemoveGridRowStyleMarkerFive = null;
		private static CommandBarControl btnRemoveGridRowStyleMarkerSix = null;
		private static CommandBarControl btnRemoveGridRowStyleMarkerSeven = null;
		private static CommandBarControl btnRemoveGridRowStyleMarkerEight = null;
		private static CommandBarControl btnRemoveGridRowStyleMarkerNine = null;
		private static CommandBarControl btnRemoveGridRowStyleMarkerTen = null;
		private static CommandBarControl btnRemoveAllGridRowStyleMarkers = null;
	}
}
