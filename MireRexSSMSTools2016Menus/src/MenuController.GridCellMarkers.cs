/*
 * Menu command handlers for SSMS result grids, plus a helper that writes toolbar icons to disk.
 * Each grid handler matches ActiveDocumentFullName against WindowName in the shared
 * _gridResultController list to find the grid controller for the active window. It then reads that
 * grid's selected cells and paints or clears a background color taken from the shared
 * Support.Constants.HIGHLIGHT_CONFIGURATION. Cell markers are applied to the selection but removed
 * by color across the whole grid, and column markers colour whole columns. Handler errors are
 * shown in a message box, while the icon helper hides its failures.
 */
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using MireRex.SSMSTools2016.Localization;
using MireRex.SSMSTools2016.Support;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using MireRex.SSMSTools2016.Snippets;
using Microsoft.SqlServer.Management.QueryExecution;
using System.Linq;
using MireRex.SSMSTools2016.UI;
using MireRex.SSMSTools2016.DataAccess.Support;
using MireRex.SSMSTools2016.Autoload;
using System.Timers;
using System.Collections.Concurrent;
using System.Windows.Controls;
using MireRex.SSMSTools2016.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2016.DataAccess;
using Microsoft.SqlServer.Management.SqlStudio.Explorer;

namespace MireRex.SSMSTools2016.Menus
{
    public static partial class MenuController
    {
        #region private methods

        /// <summary>
        /// Writes four embedded icon resources into Support.Constants.TemporaryPath as 32x32 PNG
        /// files. Each file is written only if it does not already exist, so repeated calls only
        /// create the missing ones, and an existing file is never refreshed from the resource.
        /// </summary>
        private static void SaveObjectExploreIconImages()
        {
            // Any failure here, such as an unwritable folder or a failed conversion or save, is
            // swallowed without a message. Callers cannot tell whether the PNG files exist
            // afterwards.
            try
            {
                // The folder must exist before the existence checks and Save calls below, because
                // Bitmap.Save throws when the target directory is missing.
                if (!Directory.Exists(Support.Constants.TemporaryPath))
                    Directory.CreateDirectory(Support.Constants.TemporaryPath);

                // Each icon follows the same pattern: convert the Icon resource to a Bitmap,
                // resize it to 32x32 through IconConverter, and save it as PNG under a fixed file
                // name. A new icon needs the same existence check so that startup does not rewrite
                // it.
                if (!File.Exists(Path.Combine(Support.Constants.TemporaryPath, "DBCopyIcon.png")))
                    IconConverter.ResizeImage(Properties.Resources.DBCopyIcon.ToBitmap(), 32, 32).Save(Path.Combine(Support.Constants.TemporaryPath, "DBCopyIcon.png"), System.Drawing.Imaging.ImageFormat.Png);

                if (!File.Exists(Path.Combine(Support.Constants.TemporaryPath, "DBPasteIcon.png")))
                    IconConverter.ResizeImage(Properties.Resources.DBPasteIcon.ToBitmap(), 32, 32).Save(Path.Combine(Support.Constants.TemporaryPath, "DBPasteIcon.png"), System.Drawing.Imaging.ImageFormat.Png);

                if (!File.Exists(Path.Combine(Support.Constants.TemporaryPath, "Button_Info_icon.png")))
                    IconConverter.ResizeImage(Properties.Resources.Button_Info_icon.ToBitmap(), 32, 32).Save(Path.Combine(Support.Constants.TemporaryPath, "Button_Info_icon.png"), System.Drawing.Imaging.ImageFormat.Png);

                // Custom Script Icon
                if (!File.Exists(Path.Combine(Support.Constants.TemporaryPath, "ScriptIcon.png")))
                    IconConverter.ResizeImage(Properties.Resources.ScriptIcon.ToBitmap(), 32, 32).Save(Path.Combine(Support.Constants.TemporaryPath, "ScriptIcon.png"), System.Drawing.Imaging.ImageFormat.Png);
            }
            catch (Exception) { }
        }

        #region Search
        /// <summary>
        /// Opens the grid search window for the result grid of the active document.
        /// </summary>
        private static void onSearch(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // The form is built inside the try block, so an exception from its constructor or from
            // StartWindow is reported in the message box below.
            frmGridSearch oFrm = null;
            int iIndex = 0;

            try
            {
                // FindIndex returns the first controller whose WindowName equals the active
                // document name, or -1 if none matches. Unlike the marker handlers, the result is
                // used without a -1 test, so an unmatched window ends in the catch block with an
                // error box.
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                oFrm = new frmGridSearch();
                
                // HIGHLIGHT_CONFIGURATION is passed by ref, so StartWindow may assign a new
                // configuration object. Every marker handler in this class reads its colors from
                // that same field afterwards.
                oFrm.StartWindow(_package, Properties.Resources.MMIcon, ref Support.Constants.HIGHLIGHT_CONFIGURATION, _gridResultController[iIndex]);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        #endregion

        #region Result Grid Style Marker

        #region Remove All Result Grid Style Marker
        /// <summary>
        /// Clears the cell, column and row markers in that order. The cell step catches its own
        /// exceptions, so a failure there does not stop the column and row steps from running.
        /// </summary>
        private static void onGridStyleMarkerRemoveAll(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                onRemoveAllGridCellStyleMarkers(Ctrl, ref CancelDefault);
                onRemoveAllGridColumnStyleMarkers(Ctrl, ref CancelDefault);
                onRemoveAllGridRowStyleMarkers(Ctrl, ref CancelDefault);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        #endregion

        #region Apply Result Grid Cell Style Marker
        /// <summary>
        /// Paints every currently selected cell in the active grid with marker color one. The other
        /// nine apply handlers are identical except for the HIGHLIGHT_CONFIGURATION property they
        /// read, so a change to the lookup or to the SetCellsBackground call should be made in all
        /// ten.
        /// </summary>
        private static void onApplyGridCellStyleMarkerOne(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;
            List<GridResultSelectCell> lSelectedCells = null;

            try
            {
                // The controller is looked up again on every click rather than cached. Switching
                // query windows therefore targets the grid of whichever document is active now.
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                // A result of -1 means the active document has no registered grid controller, and
                // the command then does nothing.
                if (iIndex > -1)
                {
                    // The selection is read at click time. It is passed straight to
                    // SetCellsBackground with no null or empty check here, unlike the column
                    // handlers.
                    lSelectedCells = _gridResultController[iIndex].GetSelectedCells();
                    _gridResultController[iIndex].SetCellsBackground(lSelectedCells, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor, false);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Applies marker color two to the selected cells, using the same lookup and call as marker
        /// one.
        /// </summary>
        private static void onApplyGridCellStyleMarkerTwo(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;
            List<GridResultSelectCell> lSelectedCells = null;

            try
            {
                // The same window-name lookup as marker one. If several controllers share a name,
                // only the first one is coloured.
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                {
                    lSelectedCells = _gridResultController[iIndex].GetSelectedCells();
                    _gridResultController[iIndex].SetCellsBackground(lSelectedCells, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor, false);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Applies marker color three to the selected cells.
        /// </summary>
        private static void onApplyGridCellStyleMarkerThree(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;
            List<GridResultSelectCell> lSelectedCells = null;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                {
                    lSelectedCells = _gridResultController[iIndex].GetSelectedCells();
                    _gridResultController[iIndex].SetCellsBackground(lSelectedCells, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor, false);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Applies marker color four to the selected cells.
        /// </summary>
        private static void onApplyGridCellStyleMarkerFour(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;
            List<GridResultSelectCell> lSelectedCells = null;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                {
                    lSelectedCells = _gridResultController[iIndex].GetSelectedCells();
                    _gridResultController[iIndex].SetCellsBackground(lSelectedCells, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor, false);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Applies marker color five to the selected cells.
        /// </summary>
        private static void onApplyGridCellStyleMarkerFive(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;
            List<GridResultSelectCell> lSelectedCells = null;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                {
                    lSelectedCells = _gridResultController[iIndex].GetSelectedCells();
                    _gridResultController[iIndex].SetCellsBackground(lSelectedCells, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor, false);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Applies marker color six to the selected cells.
        /// </summary>
        private static void onApplyGridCellStyleMarkerSix(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;
            List<GridResultSelectCell> lSelectedCells = null;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                {
                    lSelectedCells = _gridResultController[iIndex].GetSelectedCells();
                    _gridResultController[iIndex].SetCellsBackground(lSelectedCells, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor, false);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Applies marker color seven to the selected cells.
        /// </summary>
        private static void onApplyGridCellStyleMarkerSeven(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;
            List<GridResultSelectCell> lSelectedCells = null;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                {
                    lSelectedCells = _gridResultController[iIndex].GetSelectedCells();
                    _gridResultController[iIndex].SetCellsBackground(lSelectedCells, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor, false);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Applies marker color eight to the selected cells.
        /// </summary>
        private static void onApplyGridCellStyleMarkerEight(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;
            List<GridResultSelectCell> lSelectedCells = null;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                {
                    lSelectedCells = _gridResultController[iIndex].GetSelectedCells();
                    _gridResultController[iIndex].SetCellsBackground(lSelectedCells, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor, false);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Applies marker color nine to the selected cells.
        /// </summary>
        private static void onApplyGridCellStyleMarkerNine(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;
            List<GridResultSelectCell> lSelectedCells = null;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                {
                    lSelectedCells = _gridResultController[iIndex].GetSelectedCells();
                    _gridResultController[iIndex].SetCellsBackground(lSelectedCells, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor, false);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Applies marker color ten to the selected cells. This is the last of the ten cell markers
        /// that onRemoveAllGridCellStyleMarkers later clears.
        /// </summary>
        private static void onApplyGridCellStyleMarkerTen(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;
            List<GridResultSelectCell> lSelectedCells = null;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                {
                    lSelectedCells = _gridResultController[iIndex].GetSelectedCells();
                    _gridResultController[iIndex].SetCellsBackground(lSelectedCells, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor, false);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        #endregion

        #region Remove Result Grid Cell Style Marker
        /// <summary>
        /// Clears marker color one from the active grid. Only the color is passed, not the
        /// selection, so the call is not limited to the selected cells. It also cannot tell two
        /// markers apart if both are configured with the same color.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerOne(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;

            try
            {
                // The same active-window lookup as the apply handlers. The colour is read from
                // HIGHLIGHT_CONFIGURATION at click time, so if the configuration changed after
                // cells were painted, cells in the old colour are not matched.
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                // With no matching controller, the call is skipped and nothing happens.
                if (iIndex > -1)
                    _gridResultController[iIndex].RemoveCellBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Clears marker color two from the active grid.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerTwo(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                    _gridResultController[iIndex].RemoveCellBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Clears marker color three from the active grid.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerThree(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                    _gridResultController[iIndex].RemoveCellBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Clears marker color four from the active grid.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerFour(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                    _gridResultController[iIndex].RemoveCellBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Clears marker color five from the active grid.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerFive(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                    _gridResultController[iIndex].RemoveCellBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Clears marker color six from the active grid.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerSix(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                    _gridResultController[iIndex].RemoveCellBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Clears marker color seven from the active grid.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerSeven(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                    _gridResultController[iIndex].RemoveCellBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Clears marker color eight from the active grid.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerEight(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                    _gridResultController[iIndex].RemoveCellBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Clears marker color nine from the active grid.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerNine(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                    _gridResultController[iIndex].RemoveCellBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Clears marker color ten from the active grid.
        /// </summary>
        private static void onRemoveGridCellStyleMarkerTen(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;

            try
            {
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                    _gridResultController[iIndex].RemoveCellBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Removes all ten cell marker colors by calling each single-color remover in turn. Each of
        /// them repeats the controller lookup and catches its own exceptions, so a failure on one
        /// color shows a box and the remaining colors are still processed. The same error can
        /// therefore appear up to ten times.
        /// </summary>
        private static void onRemoveAllGridCellStyleMarkers(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // Because CancelDefault is passed by ref, any of these calls could change the flag
                // the caller eventually sees.
                onRemoveGridCellStyleMarkerOne(Ctrl, ref CancelDefault);
                onRemoveGridCellStyleMarkerTwo(Ctrl, ref CancelDefault);
                onRemoveGridCellStyleMarkerThree(Ctrl, ref CancelDefault);
                onRemoveGridCellStyleMarkerFour(Ctrl, ref CancelDefault);
                onRemoveGridCellStyleMarkerFive(Ctrl, ref CancelDefault);
                onRemoveGridCellStyleMarkerSix(Ctrl, ref CancelDefault);
                onRemoveGridCellStyleMarkerSeven(Ctrl, ref CancelDefault);
                onRemoveGridCellStyleMarkerEight(Ctrl, ref CancelDefault);
                onRemoveGridCellStyleMarkerNine(Ctrl, ref CancelDefault);
                onRemoveGridCellStyleMarkerTen(Ctrl, ref CancelDefault);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        #endregion

        #region Apply Result Grid Column Style Marker
        /// <summary>
        /// Colours whole columns with marker color one. Any selected cell marks its entire column,
        /// so selecting one cell per column is enough.
        /// </summary>
        private static void onApplyGridColumnStyleMarkerOne(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;
            int[] iaSelectedColumnIndexes = null;
            List<GridResultSelectCell> lSelectedCells = null;

            try
            {
                // The same active-window lookup as the cell handlers. A result of -1 skips the
                // command without a message.
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                {
                    // The selected cells are read only to find out which columns they touch; their
                    // row indexes are ignored.
                    lSelectedCells = _gridResultController[iIndex].GetSelectedCells();

                    // A null selection skips the command. An empty list is not null and carries
                    // on, giving an empty index array below.
                    if (lSelectedCells != null)
                    {
                        // Get unique column indexes
                        iaSelectedColumnIndexes = lSelectedCells.Select(item => item.ColumnIndex).Distinct().ToArray();

                        // Unlike SetCellsBackground, SetColumnsBackground takes no third argument
                        // here. The index array may be empty when no cells were selected.
                        if (iaSelectedColumnIndexes != null)
                            _gridResultController[iIndex].SetColumnsBackground(iaSelectedColumnIndexes, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor);
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Colours whole columns with marker color two, using the same steps as marker one.
        /// </summary>
        private static void onApplyGridColumnStyleMarkerTwo(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int iIndex = 0;
            int[] iaSelectedColumnIndexes = null;
            List<GridResultSelectCell> lSelectedCells = null;

            try
            {
                // Each click looks up the active window's grid controller by name again.
                iIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (iIndex > -1)
                {
                    lSelectedCells = _gridResultController[iIndex].GetSelectedCells();

                    // As with marker one, only a null selection stops the command; an empty list
                    // goes on to the distinct step.
                    if (lSelectedCells != null)
                    {
                        // Get unique column indexes
                        iaSelectedColumnIndexes = lSelectedCells.Select(item => item.ColumnIndex).Distinct().ToArray();

                        // The distinct column indexes go to SetColumnsBackground together with
                        // StyleMarkerTwoColor from the shared configuration.
                        if (iaSelectedColumnIndexes != null)
                            _gridResultController[iIndex].SetColumnsBackground(iaSelectedColumnIndexes, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor);
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        #endregion

        #endregion
        #endregion
    }
}
