/*
 * Handles command-bar clicks that color or clear cells and columns in the active query window's
 * results grid, opens a grid search form, and writes icon images to a temporary folder. Each grid
 * handler finds its target in the shared _gridResultController list by matching an entry's
 * WindowName to MenuController.ActiveDocumentFullName at click time. Marker colors one through ten
 * come from the shared Constants.HIGHLIGHT_CONFIGURATION, which the search form receives by
 * reference. The remove-all handlers call the single-marker handlers in sequence, so each step
 * repeats the lookup and handles its own errors. Click handlers report exceptions in an error
 * dialog, while the icon writer suppresses them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using EnvDTE;
using EnvDTE80;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.SqlServer.Management.SqlStudio.Explorer;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Sdk.Sfc;
using Microsoft.SqlServer.Management.Common;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using MireRex.SSMSTools2012.DataAccess;
using MireRex.SSMSTools2012.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2012.Support;
using MireRex.SSMSTools2012.UI;
using Microsoft.VisualStudio;
using Constants = MireRex.SSMSTools2012.Support.Constants;
using IconConverter = MireRex.SSMSTools2012.Support.IconConverter;

namespace MireRex.SSMSTools2012.Menus
{
    public static partial class MenuController
    {
        #region private methods

        /// <summary>
        /// Writes four embedded image resources as 32 by 32 PNG files into Constants.TemporaryPath.
        /// Each file is checked and written on its own, so one call can fill in whichever files are
        /// absent and leave the rest alone. A file already on disk is never rewritten, even if the
        /// resource differs. Any exception ends the method silently, so a failure partway can leave
        /// only some of the four files written.
        /// </summary>
        private static void SaveObjectExploreIconImages()
        {
            try
            {

                // The folder is created before any Save call because saving into a directory that
                // doesn't exist throws.
                if (!Directory.Exists(Constants.TemporaryPath))
                {
                    Directory.CreateDirectory(Constants.TemporaryPath);
                }
                // This per-file existence check makes repeated calls cheap. It also means deleting
                // one PNG and calling again recreates just that file.
                if (!System.IO.File.Exists(System.IO.Path.Combine(Constants.TemporaryPath, "DBCopyIcon.png")))
                {
                    // The resource is converted to a bitmap and scaled to 32 by 32 before it is
                    // saved. The same path expression is built twice, once for the check and once
                    // for the save, so both must name the same file.
                    IconConverter.ResizeImage(Properties.Resources.DBCopyIcon.ToBitmap(), 32, 32).Save(System.IO.Path.Combine(Constants.TemporaryPath, "DBCopyIcon.png"), ImageFormat.Png);
                }
                if (!System.IO.File.Exists(System.IO.Path.Combine(Constants.TemporaryPath, "DBPasteIcon.png")))
                {
                    // This follows the same check-then-write step as the first icon, for the paste
                    // icon.
                    IconConverter.ResizeImage(Properties.Resources.DBPasteIcon.ToBitmap(), 32, 32).Save(System.IO.Path.Combine(Constants.TemporaryPath, "DBPasteIcon.png"), ImageFormat.Png);
                }
                if (!System.IO.File.Exists(System.IO.Path.Combine(Constants.TemporaryPath, "Button_Info_icon.png")))
                {
                    // This follows the same check-then-write step, for the info icon.
                    IconConverter.ResizeImage(Properties.Resources.Button_Info_icon.ToBitmap(), 32, 32).Save(System.IO.Path.Combine(Constants.TemporaryPath, "Button_Info_icon.png"), ImageFormat.Png);
                }
                if(!System.IO.File.Exists(System.IO.Path.Combine(Constants.TemporaryPath, "ScriptIcon.png")))
                {
                    // This follows the same check-then-write step, for the script icon.
                    IconConverter.ResizeImage(Properties.Resources.ScriptIcon.ToBitmap(), 32, 32).Save(System.IO.Path.Combine(Constants.TemporaryPath, "ScriptIcon.png"), ImageFormat.Png);
                }

            }
            catch (Exception)
            {
                //at the moment we are just supressing the error
            }
        }

        #endregion
        #region event raisers

        /// <summary>
        /// Opens a fresh search form for the grid result that belongs to the active document
        /// window. No instance is kept in a field, so every click builds a new form. Any exception
        /// from the lookup, construction or StartWindow is shown in an error dialog instead of
        /// reaching the command bar.
        /// </summary>
        private static void onSearch(CommandBarButton cntrl, ref bool cancel)
        {
            frmGridSearch _frmGridSearch = null;
            int currentGridResultIndex = 0;
            try
            {
                // The entry is matched by an exact, case-sensitive string comparison between
                // WindowName and the active document's full name.
                currentGridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                _frmGridSearch = new frmGridSearch();
                // The highlight configuration is passed by ref, so StartWindow can change it and
                // also replace the shared field itself. Whatever it leaves there is the value that
                // later marker clicks read their colors from.
                _frmGridSearch.StartWindow(_package, Properties.Resources.MMIcon , ref Support.Constants.HIGHLIGHT_CONFIGURATION, _gridResultController[currentGridResultIndex]);
            }
            catch(Exception ex)
            {
                // After the dialog closes, the handler returns normally, so the caller sees no
                // exception.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        /// <summary>
        /// Runs the cell, column and row remove-all handlers in that order, passing through the
        /// same button and cancel flag. The cell handler catches its own errors and shows them, so
        /// a failure there does not stop the column and row handlers from running. This outer catch
        /// only sees exceptions that escape the called handlers.
        /// </summary>
        private static void onGridStyleMarkerRemoveAll(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                // The cancel flag is passed by ref down the chain, so a value set by one handler
                // is what the next one and the original caller see.
                onRemoveAllGridCellStyleMarkers(cntrl, ref cancel);
                onRemoveAllGridColumnStyleMarkers(cntrl, ref cancel);
                onRemoveAllGridRowStyleMarkers(cntrl, ref cancel);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Colors the cells currently selected in the active window's grid with marker one's color.
        /// The grid result entry supplies its own selection, and that selection goes straight back
        /// to the same entry's SetCellsBackground along with the color. If no entry matches the
        /// active document, the click does nothing and shows no dialog.
        /// </summary>
        private static void onApplyGridCellStyleMarkerOne(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            List<GridResultSelectCell> gridSelectedCells = null;
            try
            {
                // The lookup gives -1 when no entry's WindowName equals the active document name,
                // for example when focus is on a window whose grid results were never registered.
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                // Only a non-negative index is used for indexing. With -1 the handler falls
                // through to the end without touching any grid.
                if (gridResultIndex > -1)
                {
                    // The selection is read at click time, so it reflects what the user has
                    // highlighted at the moment the button is pressed.
                    gridSelectedCells = _gridResultController[gridResultIndex].GetSelectedCells();
                    // The color is read from the shared configuration on every click, so a marker
                    // color changed through the search form applies from the next click onward.
                    _gridResultController[gridResultIndex].SetCellsBackground(gridSelectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor, false);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This does the same as the marker-one cell handler, using StyleMarkerTwoColor for the
        /// selected cells.
        /// </summary>
        private static void onApplyGridCellStyleMarkerTwo(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            List<GridResultSelectCell> gridSelectedCells = null;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    gridSelectedCells = _gridResultController[gridResultIndex].GetSelectedCells();
                    _gridResultController[gridResultIndex].SetCellsBackground(gridSelectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This does the same as the marker-one cell handler, using StyleMarkerThreeColor.
        /// </summary>
        private static void onApplyGridCellStyleMarkerThree(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            List<GridResultSelectCell> gridSelectedCells = null;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    gridSelectedCells = _gridResultController[gridResultIndex].GetSelectedCells();
                    _gridResultController[gridResultIndex].SetCellsBackground(gridSelectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This does the same as the marker-one cell handler, using StyleMarkerFourColor.
        /// </summary>
        private static void onApplyGridCellStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            List<GridResultSelectCell> gridSelectedCells = null;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    gridSelectedCells = _gridResultController[gridResultIndex].GetSelectedCells();
                    _gridResultController[gridResultIndex].SetCellsBackground(gridSelectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This does the same as the marker-one cell handler, using StyleMarkerFiveColor.
        /// </summary>
        private static void onApplyGridCellStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            List<GridResultSelectCell> gridSelectedCells = null;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    gridSelectedCells = _gridResultController[gridResultIndex].GetSelectedCells();
                    _gridResultController[gridResultIndex].SetCellsBackground(gridSelectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This does the same as the marker-one cell handler, using StyleMarkerSixColor.
        /// </summary>
        private static void onApplyGridCellStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            List<GridResultSelectCell> gridSelectedCells = null;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    gridSelectedCells = _gridResultController[gridResultIndex].GetSelectedCells();
                    _gridResultController[gridResultIndex].SetCellsBackground(gridSelectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This does the same as the marker-one cell handler, using StyleMarkerSevenColor.
        /// </summary>
        private static void onApplyGridCellStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            List<GridResultSelectCell> gridSelectedCells = null;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    gridSelectedCells = _gridResultController[gridResultIndex].GetSelectedCells();
                    _gridResultController[gridResultIndex].SetCellsBackground(gridSelectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This does the same as the marker-one cell handler, using StyleMarkerEightColor.
        /// </summary>
        private static void onApplyGridCellStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            List<GridResultSelectCell> gridSelectedCells = null;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    gridSelectedCells = _gridResultController[gridResultIndex].GetSelectedCells();
                    _gridResultController[gridResultIndex].SetCellsBackground(gridSelectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This does the same as the marker-one cell handler, using StyleMarkerNineColor.
        /// </summary>
        private static void onApplyGridCellStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            List<GridResultSelectCell> gridSelectedCells = null;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    gridSelectedCells = _gridResultController[gridResultIndex].GetSelectedCells();
                    _gridResultController[gridResultIndex].SetCellsBackground(gridSelectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This does the same as the marker-one cell handler, using StyleMarkerTenColor.
        /// </summary>
        private static void onApplyGridCellStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            List<GridResultSelectCell> gridSelectedCells = null;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    gridSelectedCells = _gridResultController[gridResultIndex].GetSelectedCells();
                    _gridResultController[gridResultIndex].SetCellsBackground(gridSelectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears marker one's color from the active window's grid. RemoveCellBackgraoundByColor
        /// receives only a color and no selection, so what it clears does not depend on what the
        /// user has selected. For the same reason it cannot tell two markers apart: if markers one
        /// and four were set to the same color, this click would also reach cells colored with
        /// marker four.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerOne(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            try
            {
                // This uses the same exact-name lookup as the apply handlers. A -1 result makes
                // the click a silent no-op.
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    _gridResultController[gridResultIndex].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// This matches the marker-one removal, keyed on StyleMarkerTwoColor.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerTwo(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    _gridResultController[gridResultIndex].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This matches the marker-one removal, keyed on StyleMarkerThreeColor.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerThree(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    _gridResultController[gridResultIndex].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This matches the marker-one removal, keyed on StyleMarkerFourColor.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    _gridResultController[gridResultIndex].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This matches the marker-one removal, keyed on StyleMarkerFiveColor.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    _gridResultController[gridResultIndex].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This matches the marker-one removal, keyed on StyleMarkerSixColor.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    _gridResultController[gridResultIndex].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This matches the marker-one removal, keyed on StyleMarkerSevenColor.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    _gridResultController[gridResultIndex].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This matches the marker-one removal, keyed on StyleMarkerEightColor.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    _gridResultController[gridResultIndex].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This matches the marker-one removal, keyed on StyleMarkerNineColor.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    _gridResultController[gridResultIndex].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This matches the marker-one removal, keyed on StyleMarkerTenColor.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    _gridResultController[gridResultIndex].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Removes all ten marker colors by calling the per-marker removals in order from one to
        /// ten. Each call repeats the active-window lookup and catches its own exceptions. As a
        /// result, an error for one color shows a dialog and the remaining colors are still
        /// processed, so up to ten dialogs can appear for one click. When no grid entry matches,
        /// all ten calls return without doing anything.
        /// </summary>
        private static void onRemoveAllGridCellStyleMarkers(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                // The order matters only for when dialogs appear. Each removal is keyed by a
                // different configured color and receives nothing from the previous call.
                onRemoveGridCellStyleMarkerOne(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerTwo(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerThree(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerFour(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerFive(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerSix(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerSeven(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerEight(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerNine(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerTen(cntrl, ref cancel);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Colors whole columns rather than single cells. It takes the selected cells, keeps only
        /// their distinct column indexes, and passes that array with marker one's color to
        /// SetColumnsBackground. For example, selected cells at (row 0, column 2), (row 3, column
        /// 2) and (row 1, column 5) reduce to [2, 5], so columns 2 and 5 are colored once each,
        /// whatever rows were picked.
        /// </summary>
        private static void onApplyGridColumnStyleMarkerOne(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            int[] gridSelectedColumns;
            List<GridResultSelectCell> gridSelectedCells = null;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    gridSelectedCells = _gridResultController[gridResultIndex].GetSelectedCells();
                    // A null selection skips the column step entirely, and the click leaves the
                    // grid unchanged.
                    if (gridSelectedCells != null)
                    {
                        // Distinct drops repeated column indexes while keeping the order in which
                        // each first appears among the selected cells. An empty selection produces
                        // an empty array, which is still passed on.
                        gridSelectedColumns = gridSelectedCells.Select(item => item.ColumnIndex).Distinct().ToArray();
                        if (gridSelectedColumns != null)
                        {
                            _gridResultController[gridResultIndex].SetColumnsBackground(gridSelectedColumns, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This does the same as the marker-one column handler, coloring the distinct selected
        /// columns with StyleMarkerTwoColor.
        /// </summary>
        private static void onApplyGridColumnStyleMarkerTwo(CommandBarButton cntrl, ref bool cancel)
        {
            int gridResultIndex = 0;
            int[] gridSelectedColumns;
            List<GridResultSelectCell> gridSelectedCells = null;
            try
            {
                gridResultIndex = _gridResultController.FindIndex(item => item.WindowName == MenuController.ActiveDocumentFullName);
                if (gridResultIndex > -1)
                {
                    gridSelectedCells = _gridResultController[gridResultIndex].GetSelectedCells();
                    if (gridSelectedCells != null)
                    {
                        // The reduction works exactly as in the marker-one column handler: many
                        // selected cells in one column yield a single index for that column.
                        gridSelectedColumns = gridSelectedCells.Select(item => item.ColumnIndex).Distinct().ToArray();
                        if (gridSelectedColumns != null)
                        {
                            _gridResultController[gridResultIndex].SetColumnsBackground(gridSelectedColumns, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion
    }
}
