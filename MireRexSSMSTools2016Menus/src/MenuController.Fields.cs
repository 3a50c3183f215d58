/*
 * Holds the shared static state of the MenuController partial class. This state includes
 * references to command bar controls and Object Explorer root menus, the DTE2 automation object,
 * two configuration objects, one-time flags, lists of controllers, and one field per style-marker
 * button. Every field is static, so it lives for the whole AppDomain and every part of the partial
 * class sees the same value. Every field starts as null, false or a fixed number. Code that reads
 * a list or control must therefore expect it to be unset until something assigns it.
 */
using EnvDTE80;
using MireRex.SSMSTools2016.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2016.Factories;
using MireRex.SSMSTools2016.Highlights;
using MireRex.SSMSTools2016.Menus.ObjectExplorer;
using MireRex.SSMSTools2016.SaveFiles;
using Microsoft.SqlServer.Management.SqlStudio.Explorer;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors.ResultsGrid;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Collections.Generic;


using cbControlButton = Microsoft.VisualStudio.CommandBars.CommandBarControl;
using EnvDTE;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MireRex.SSMSTools2016.Menus
{
    public static partial class MenuController
    {
        /// <summary>
        /// Keeping these command bar controls in static fields keeps them reachable for the
        /// lifetime of the AppDomain. All of them are typed through the cbControlButton alias for
        /// CommandBarControl.
        /// </summary>
        private static cbControlButton _mainMenu = null;
        private static cbControlButton _sqlFileContextMenu = null;
        /// <summary>
        /// The ObjectExplorer prefix resolves to the MireRex.SSMSTools2016.Menus.ObjectExplorer
        /// namespace. A namespace nested in the enclosing namespace takes precedence over names
        /// brought in by the using directives. Both root menus start null.
        /// </summary>
        private static ObjectExplorer.RootMenu copyPasteDataRootMenu = null;
        private static ObjectExplorer.RootMenu fullRootMenu = null;
        private static cbControlButton _sqlResultsGridTabContext = null;
        /// <summary>
        /// DTE2 is the Visual Studio automation root object. Because it is held in a single static
        /// field, there is one reference per AppDomain, shared by every caller.
        /// </summary>
        private static DTE2 _applicationObject = null;
        /// <summary>
        /// These types are written fully qualified even though the SaveFiles namespace is also
        /// imported above. Both objects start null.
        /// </summary>
        private static MireRex.SSMSTools2016.SaveFiles.WindowConditions _windowConditions = null;
        private static MireRex.SSMSTools2016.SaveFiles.CRUDConfiguration _crudConditions = null;

        /// <summary>
        /// A mutable static int that starts at a fixed value rather than zero. Whatever value it
        /// reaches persists for the life of the AppDomain.
        /// </summary>
        private static int _menuCount = 5892;
        /// <summary>
        /// One-time flags that start false. Being static, they are global to the AppDomain.
        /// ObjectExplorerMenuController, by contrast, keeps its own table, tables and database
        /// flags separately for each server and user pair.
        /// </summary>
        private static bool _contextMenusDone = false;
        private static bool _tableMenuDone = false;
        private static bool _tablesMenuDone = false;
        private static bool _databaseMenuDone = false;
        /// <summary>
        /// Single shared instance that starts null, so callers must assign it before first use.
        /// </summary>
        private static ContextService _contextService = null;
        /// <summary>
        /// A single static flag shared by all callers. It can describe only one open or closed
        /// state for the whole AppDomain.
        /// </summary>
        private static bool _isHighlightConfigurationOpen = false;
        /// <summary>
        /// These controller lists start null and must be created before use. For example,
        /// _oemController is the kind of list that ObjectExplorerMenuController.GetControllerIndex
        /// searches and appends to. A null list there makes FindIndex throw a
        /// NullReferenceException, which that method rethrows.
        /// </summary>
        private static List<HighlightController> _highlightControllers = null;
        private static List<GridResultController> _gridResultController = null;
        private static List<ObjectExplorerMenuController> _oemController = null;
        /// <summary>
        /// A single tree view controller. Unlike the lists above, it is not kept per item.
        /// </summary>
        private static ObjectExplorerTreeViewController _oeTreeViewController = null;


        #region "Pseudo Code Marker Styles"

        #region Button definitions
        /// <summary>
        /// The editor marker group has ten apply fields and ten remove fields, one of each per
        /// number from One to Ten, followed by a remove-all field. The grid cell, column and row
        /// groups below repeat this 21-field pattern. Each field only holds a reference and is null
        /// until assigned.
        /// </summary>
        private static cbControlButton btnApplyStyleMarkerOne = null;
        private static cbControlButton btnApplyStyleMarkerTwo = null;
        private static cbControlButton btnApplyStyleMarkerThree = null;
        private static cbControlButton btnApplyStyleMarkerFour = null;
        private static cbControlButton btnApplyStyleMarkerFive = null;
        private static cbControlButton btnApplyStyleMarkerSix = null;
        private static cbControlButton btnApplyStyleMarkerSeven = null;
        private static cbControlButton btnApplyStyleMarkerEight = null;
        private static cbControlButton btnApplyStyleMarkerNine = null;
        private static cbControlButton btnApplyStyleMarkerTen = null;
        private static cbControlButton btnRemoveStyleMarkerOne = null;
        private static cbControlButton btnRemoveStyleMarkerTwo = null;
        private static cbControlButton btnRemoveStyleMarkerThree = null;
        private static cbControlButton btnRemoveStyleMarkerFour = null;
        private static cbControlButton btnRemoveStyleMarkerFive = null;
        private static cbControlButton btnRemoveStyleMarkerSix = null;
        private static cbControlButton btnRemoveStyleMarkerSeven = null;
        private static cbControlButton btnRemoveStyleMarkerEight = null;
        private static cbControlButton btnRemoveStyleMarkerNine = null;
        private static cbControlButton btnRemoveStyleMarkerTen = null;
        private static cbControlButton btnRemoveAllStyleMarkers = null;
        /// <summary>
        /// An extra grid remove-all field sits in this editor group. It is separate from the
        /// remove-all fields of the grid cell, column and row groups below.
        /// </summary>
        private static cbControlButton btnGridStyleMarkerRemoveAll = null;

        /// <summary>
        /// The grid cell group follows the same pattern: apply One to Ten, remove One to Ten, then
        /// one remove-all field.
        /// </summary>
        private static cbControlButton btnApplyGridCellStyleMarkerOne = null;
        private static cbControlButton btnApplyGridCellStyleMarkerTwo = null;
        private static cbControlButton btnApplyGridCellStyleMarkerThree = null;
        private static cbControlButton btnApplyGridCellStyleMarkerFour = null;
        private static cbControlButton btnApplyGridCellStyleMarkerFive = null;
        private static cbControlButton btnApplyGridCellStyleMarkerSix = null;
        private static cbControlButton btnApplyGridCellStyleMarkerSeven = null;
        private static cbControlButton btnApplyGridCellStyleMarkerEight = null;
        private static cbControlButton btnApplyGridCellStyleMarkerNine = null;
        private static cbControlButton btnApplyGridCellStyleMarkerTen = null;
        private static cbControlButton btnRemoveGridCellStyleMarkerOne = null;
        private static cbControlButton btnRemoveGridCellStyleMarkerTwo = null;
        private static cbControlButton btnRemoveGridCellStyleMarkerThree = null;
        private static cbControlButton btnRemoveGridCellStyleMarkerFour = null;
        private static cbControlButton btnRemoveGridCellStyleMarkerFive = null;
        private static cbControlButton btnRemoveGridCellStyleMarkerSix = null;
        private static cbControlButton btnRemoveGridCellStyleMarkerSeven = null;
        private static cbControlButton btnRemoveGridCellStyleMarkerEight = null;
        private static cbControlButton btnRemoveGridCellStyleMarkerNine = null;
        private static cbControlButton btnRemoveGridCellStyleMarkerTen = null;
        private static cbControlButton btnRemoveAllGridCellStyleMarkers = null;

        /// <summary>
        /// The grid column group: ten apply fields, ten remove fields and a remove-all field, all
        /// null at start.
        /// </summary>
        private static cbControlButton btnApplyGridColumnStyleMarkerOne = null;
        private static cbControlButton btnApplyGridColumnStyleMarkerTwo = null;
        private static cbControlButton btnApplyGridColumnStyleMarkerThree = null;
        private static cbControlButton btnApplyGridColumnStyleMarkerFour = null;
        private static cbControlButton btnApplyGridColumnStyleMarkerFive = null;
        private static cbControlButton btnApplyGridColumnStyleMarkerSix = null;
        private static cbControlButton btnApplyGridColumnStyleMarkerSeven = null;
        private static cbControlButton btnApplyGridColumnStyleMarkerEight = null;
        private static cbControlButton btnApplyGridColumnStyleMarkerNine = null;
        private static cbControlButton btnApplyGridColumnStyleMarkerTen = null;
        private static cbControlButton btnRemoveGridColumnStyleMarkerOne = null;
        private static cbControlButton btnRemoveGridColumnStyleMarkerTwo = null;
        private static cbControlButton btnRemoveGridColumnStyleMarkerThree = null;
        private static cbControlButton btnRemoveGridColumnStyleMarkerFour = null;
        private static cbControlButton btnRemoveGridColumnStyleMarkerFive = null;
        private static cbControlButton btnRemoveGridColumnStyleMarkerSix = null;
        private static cbControlButton btnRemoveGridColumnStyleMarkerSeven = null;
        private static cbControlButton btnRemoveGridColumnStyleMarkerEight = null;
        private static cbControlButton btnRemoveGridColumnStyleMarkerNine = null;
        private static cbControlButton btnRemoveGridColumnStyleMarkerTen = null;
        private static cbControlButton btnRemoveAllGridColumnStyleMarkers = null;

        /// <summary>
        /// The grid row group: the last 21-field block, following the same numbering as the cell
        /// and column groups.
        /// </summary>
        private static cbControlButton btnApplyGridRowStyleMarkerOne = null;
        private static cbControlButton btnApplyGridRowStyleMarkerTwo = null;
        private static cbControlButton btnApplyGridRowStyleMarkerThree = null;
        private static cbControlButton btnApplyGridRowStyleMarkerFour = null;
        private static cbControlButton btnApplyGridRowStyleMarkerFive = null;
        private static cbControlButton btnApplyGridRowStyleMarkerSix = null;
        private static cbControlButton btnApplyGridRowStyleMarkerSeven = null;
        private static cbControlButton btnApplyGridRowStyleMarkerEight = null;
        private static cbControlButton btnApplyGridRowStyleMarkerNine = null;
        private static cbControlButton btnApplyGridRowStyleMarkerTen = null;
        private static cbControlButton btnRemoveGridRowStyleMarkerOne = null;
        private static cbControlButton btnRemoveGridRowStyleMarkerTwo = null;
        private static cbControlButton btnRemoveGridRowStyleMarkerThree = null;
        private static cbControlButton btnRemoveGridRowStyleMarkerFour = null;
        private static cbControlButton btnRemoveGridRowStyleMarkerFive = null;
        private static cbControlButton btnRemoveGridRowStyleMarkerSix = null;
        private static cbControlButton btnRemoveGridRowStyleMarkerSeven = null;
        private static cbControlButton btnRemoveGridRowStyleMarkerEight = null;
        private static cbControlButton btnRemoveGridRowStyleMarkerNine = null;
        private static cbControlButton btnRemoveGridRowStyleMarkerTen = null;
        private static cbControlButton btnRemoveAllGridRowStyleMarkers = null;
        #endregion
        #endregion
    }
}
