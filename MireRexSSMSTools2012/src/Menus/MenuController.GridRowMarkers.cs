/*
 * Handles menu commands that color or uncolor rows in the result grid of the active document. Each
 * handler searches the shared _gridResultController list for the entry whose WindowName equals
 * ActiveDocumentFullName, and does nothing when no entry matches. Apply handlers turn the current
 * cell selection into distinct row indexes and paint those rows with a marker color from
 * Constants.HIGHLIGHT_CONFIGURATION. Remove handlers clear every row painted with one marker
 * color, and the remove-all handler runs all ten remove handlers in turn. Every handler catches
 * exceptions and shows the message in an error box, so no exception reaches the command bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualStudio.CommandBars;
using MireRex.SSMSTools2012.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2012.Support;

namespace MireRex.SSMSTools2012.Menus
{
    public static partial class MenuController
    {
        #region event handlers
        /// <summary>
        /// Paints each row that holds at least one selected cell in the active grid with the fourth
        /// marker color. Selecting two cells in one row colors that row once. If no controller is
        /// registered for the active window, nothing changes. The cntrl and cancel arguments are
        /// neither read nor assigned.
        /// </summary>
        private static void onApplyGridRowStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
        {
            // FindIndex overwrites the initial 0 before it is used. A failed lookup gives -1,
            // which the next check filters out.
            int controllerIndex = 0;
            long[] rows = null;
            List<GridResultSelectCell> selectedCells = null;
            try
            {
                // The lookup matches the exact window name, and FindIndex returns the first match.
                // A grid whose controller was never added to the list cannot be marked.
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                if (controllerIndex > -1)
                {
                    // A null result is checked next. An empty list passes that check and leads to
                    // an empty row array.
                    selectedCells = _gridResultController[controllerIndex].GetSelectedCells();

                    if (selectedCells != null)
                    {
                        // Reduces cells to their row indexes and drops repeats. For example,
                        // selected cells at (row 3, column 1), (row 3, column 2) and (row 7,
                        // column 1) give rows 3 and 7, each passed once to SetRowsBackground.
                        rows = selectedCells.Select((item) => item.RowIndex).Distinct().ToArray();
                        if (rows != null)
                            _gridResultController[controllerIndex].SetRowsBackground(rows, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the lookup, the selection or the painting ends the handler
                // here. The user sees only the message, and this code does not undo rows already
                // painted.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Follows the same steps as the fourth-marker handler, using StyleMarkerFiveColor. The
        /// apply handlers share no helper, so a change to the selection-to-rows logic must be
        /// repeated in each of them.
        /// </summary>
        private static void onApplyGridRowStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            long[] rows = null;
            List<GridResultSelectCell> selectedCells = null;

            try
            {
                // The lookup runs again on every call. Switching to another document between
                // commands makes the next command act on that document's grid.
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                if (controllerIndex > -1)
                {
                    selectedCells = _gridResultController[controllerIndex].GetSelectedCells();

                    if (selectedCells != null)
                    {
                        // Example: a selection of three cells spread over rows 0 and 4 sends the
                        // array {0, 4} to the controller.
                        rows = selectedCells.Select((item) => item.RowIndex).Distinct().ToArray();
                        if (rows != null)
                            _gridResultController[controllerIndex].SetRowsBackground(rows, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor);
                    }
                }
            }
            catch (Exception e)
            {
                // Reports the failure and returns, so the menu click ends normally.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Applies StyleMarkerSixColor to the distinct rows of the current selection in the active
        /// document's grid, after the same lookup and null check.
        /// </summary>
        private static void onApplyGridRowStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            long[] rows = null;
            List<GridResultSelectCell> selectedCells = null;
            try
            {
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                if (controllerIndex > -1)
                {
                    // Reads the selection at click time, so cells selected after the click are not
                    // affected.
                    selectedCells = _gridResultController[controllerIndex].GetSelectedCells();

                    if (selectedCells != null)
                    {
                        // A row index repeated across many selected columns still appears once in
                        // the array.
                        rows = selectedCells.Select((item) => item.RowIndex).Distinct().ToArray();
                        if (rows != null)
                            _gridResultController[controllerIndex].SetRowsBackground(rows, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Applies StyleMarkerSevenColor to the selected rows of the active grid. It follows the
        /// same flow: look up the controller, read the selection, reduce to distinct rows, then
        /// paint.
        /// </summary>
        private static void onApplyGridRowStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            long[] rows = null;
            List<GridResultSelectCell> selectedCells = null;
            try
            {
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                if (controllerIndex > -1)
                {
                    selectedCells = _gridResultController[controllerIndex].GetSelectedCells();

                    if (selectedCells != null)
                    {
                        // With no cells selected, this gives an empty array and SetRowsBackground
                        // receives zero rows.
                        rows = selectedCells.Select((item) => item.RowIndex).Distinct().ToArray();
                        if (rows != null)
                            _gridResultController[controllerIndex].SetRowsBackground(rows, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Applies StyleMarkerEightColor to the rows covered by the current selection in the active
        /// grid.
        /// </summary>
        private static void onApplyGridRowStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            long[] rows = null;
            List<GridResultSelectCell> selectedCells = null;
            try
            {
                // A -1 result skips all grid work, and no message is shown.
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                if (controllerIndex > -1)
                {
                    selectedCells = _gridResultController[controllerIndex].GetSelectedCells();

                    if (selectedCells != null)
                    {
                        rows = selectedCells.Select((item) => item.RowIndex).Distinct().ToArray();
                        if (rows != null)
                            _gridResultController[controllerIndex].SetRowsBackground(rows, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Applies StyleMarkerNineColor to the rows covered by the current selection in the active
        /// grid.
        /// </summary>
        private static void onApplyGridRowStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            long[] rows = null;
            List<GridResultSelectCell> selectedCells = null;
            try
            {
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                if (controllerIndex > -1)
                {
                    selectedCells = _gridResultController[controllerIndex].GetSelectedCells();

                    if (selectedCells != null)
                    {
                        // The row indexes are longs, matching the long[] parameter that
                        // SetRowsBackground takes here.
                        rows = selectedCells.Select((item) => item.RowIndex).Distinct().ToArray();
                        if (rows != null)
                            _gridResultController[controllerIndex].SetRowsBackground(rows, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Applies StyleMarkerTenColor to the rows covered by the current selection. This is the
        /// last of the apply handlers in this file.
        /// </summary>
        private static void onApplyGridRowStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            long[] rows = null;
            List<GridResultSelectCell> selectedCells = null;
            try
            {
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                if (controllerIndex > -1)
                {
                    selectedCells = _gridResultController[controllerIndex].GetSelectedCells();

                    if (selectedCells != null)
                    {
                        rows = selectedCells.Select((item) => item.RowIndex).Distinct().ToArray();
                        if (rows != null)
                            _gridResultController[controllerIndex].SetRowsBackground(rows, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor);
                    }
                }
            }
            catch (Exception e)
            {
                // The error box is modal, so the user must close it before the command finishes.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
            

        /// <summary>
        /// Clears the first marker color from the active grid. Every row whose background was set
        /// to StyleMarkerOneColor loses it, whatever the current selection is.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerOne(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            try
            {
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                // Removal is keyed by color, not by row. If two markers are configured with the
                // same color, this call clears rows painted by either of them.
                if (controllerIndex > -1)
                    _gridResultController[controllerIndex].RemoveRowBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Clears rows painted with StyleMarkerTwoColor in the active grid, using the same
        /// lookup-then-remove steps.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerTwo(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            try
            {
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                if (controllerIndex > -1)
                    _gridResultController[controllerIndex].RemoveRowBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Clears rows painted with StyleMarkerThreeColor in the active grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerThree(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            try
            {
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                if (controllerIndex > -1)
                    _gridResultController[controllerIndex].RemoveRowBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Clears rows painted with StyleMarkerFourColor. This undoes onApplyGridRowStyleMarkerFour
        /// for the whole grid, not only for the selected rows.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            try
            {
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                if (controllerIndex > -1)
                    _gridResultController[controllerIndex].RemoveRowBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Clears rows painted with StyleMarkerFiveColor, reversing the fifth-marker apply handler
        /// for the whole grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            try
            {
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                if (controllerIndex > -1)
                    _gridResultController[controllerIndex].RemoveRowBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Clears rows painted with StyleMarkerSixColor in the active grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            try
            {
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                if (controllerIndex > -1)
                    _gridResultController[controllerIndex].RemoveRowBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor);

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Clears rows painted with StyleMarkerSevenColor in the active grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            try
            {
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                if (controllerIndex > -1)
                    _gridResultController[controllerIndex].RemoveRowBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Clears rows painted with StyleMarkerEightColor in the active grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            try
            {
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                if (controllerIndex > -1)
                    _gridResultController[controllerIndex].RemoveRowBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Clears rows painted with StyleMarkerNineColor in the active grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            try
            {
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                if (controllerIndex > -1)
                    _gridResultController[controllerIndex].RemoveRowBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Clears rows painted with StyleMarkerTenColor in the active grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
        {
            int controllerIndex = 0;
            try
            {
                controllerIndex = _gridResultController.FindIndex((item) => item.WindowName == ActiveDocumentFullName);
                // The color is read from the configuration at click time. If the configured color
                // changes after rows were painted, rows with the old color stay colored.
                if (controllerIndex > -1)
                    _gridResultController[controllerIndex].RemoveRowBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Runs the ten remove handlers in order, from One to Ten. Each one catches its own
        /// exceptions, so a failure for one marker shows an error box and the rest still run.
        /// Several failures can show several boxes in a row.
        /// </summary>
        private static void onRemoveAllGridRowStyleMarkers(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                // Each call repeats the window-name lookup. If no controller matches, all ten
                // return without changing anything.
                onRemoveGridRowStyleMarkerOne(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerTwo(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerThree(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerFour(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerFive(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerSix(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerSeven(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerEight(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerNine(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerTen(cntrl, ref cancel);
            }
            catch (Exception e)
            {
                // Only an exception that escapes an inner handler's own catch reaches this block.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion
    }
}
