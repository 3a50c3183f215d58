/*
 * Handlers for command bar buttons that add or remove colored markers in the grid results of the
 * active document. Each handler finds the entry in the shared _gridResultController list whose
 * WindowName equals ActiveDocumentFullName. Apply handlers then collect the distinct column or row
 * indices of the selected cells and pass them, with one marker color from
 * Constants.HIGHLIGHT_CONFIGURATION, to SetColumnsBackground or SetRowsBackground. Remove handlers
 * pass only a marker color to RemoveColumnBackgraoundByColor, and the remove-all handler calls the
 * ten single-color remove handlers in turn. Exceptions are shown in an error message box and go no
 * further, and cntrl and cancel are only ever passed along, never read or assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MireRex.SSMSTools2012.DataAccess.SqlServer;
using MireRex.SSMSTools2012.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2012.Support;
using MireRex.SSMSTools2012.UI;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell.Interop;
using TextSelection = EnvDTE.TextSelection;
using Constants = MireRex.SSMSTools2012.Support.Constants;


namespace MireRex.SSMSTools2012.Menus
{
    public static partial class MenuController
    {
        #region Grid Background Methods

        #region RowOrCell::Mark

        /// <summary>
        /// Paints the columns touched by the current grid selection with the third marker color.
        /// Only the column index of each selected cell is passed on, so the rows of the selection
        /// play no part in what is sent to the grid.
        /// </summary>
        private static void onApplyGridColumnStyleMarkerThree(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;
            int[] targetColumns = null;

            var selectedItem = new List<GridResultSelectCell>();
            try
            {
                // The active window is matched to its grid entry by comparing WindowName with
                // ActiveDocumentFullName as exact, case-sensitive strings, so a name that differs
                // in case or form counts as no match.
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                // A negative index is treated as meaning no grid is registered for the active
                // document, and the handler then returns quietly with no message.
                if (documentIndex > -1)
                {
                    // The selection is read fresh on every click, so the marker follows the cells
                    // selected at that moment rather than any earlier selection.
                    selectedItem = _gridResultController[documentIndex].GetSelectedCells();

                    // A null selection skips the paint call entirely. An empty list does not, and
                    // reaches SetColumnsBackground as a zero-length array.
                    if (selectedItem != null)
                    {
                        // Distinct collapses repeated column indices and keeps first-seen order.
                        // For example, cells at (row 2, col 1), (row 3, col 1) and (row 3, col 4)
                        // give [1, 4], so each column is passed once however many of its cells are
                        // selected.
                        targetColumns =
                            selectedItem
                                .Select(item => item.ColumnIndex)
                                .Distinct()
                                .ToArray();

                        if (targetColumns != null)
                        {
                            // The color is read from the shared highlight configuration, and
                            // onRemoveGridColumnStyleMarkerThree passes the same constant. Keeping
                            // that pairing is what lets the remove handler find these columns by
                            // color.
                            _gridResultController[documentIndex].
                                SetColumnsBackground(
                                    targetColumns,
                                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor
                                );
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the lookup, the selection read or the paint call ends here.
                // It is shown as a modal error box carrying only the exception message and is not
                // rethrown to the command bar caller.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Follows the same flow as the third-marker handler but uses StyleMarkerFourColor, which
        /// onRemoveGridColumnStyleMarkerFour also passes when removing by color.
        /// </summary>
        private static void onApplyGridColumnStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;
            int[] targetColumns = null;

            var selectedItem = new List<GridResultSelectCell>();
            try
            {
                // The lookup runs on every click, so switching to another query window changes
                // which grid entry is affected.
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    selectedItem = _gridResultController[documentIndex].GetSelectedCells();

                    // A null selection leaves the grid unchanged. An empty one still triggers a
                    // paint call with no columns.
                    if (selectedItem != null)
                    {
                        // For example, selecting cells in columns 2, 2 and 5 passes [2, 5].
                        targetColumns =
                            selectedItem
                                .Select(item => item.ColumnIndex)
                                .Distinct()
                                .ToArray();

                        if (targetColumns != null)
                        {
                            // Sends the distinct columns with the fourth marker color.
                            _gridResultController[documentIndex].
                                SetColumnsBackground(
                                    targetColumns,
                                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor
                                );
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are reported in a message box and swallowed.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Marks columns with the fifth marker color. It matches the other apply handlers except
        /// for the color read at the paint call, so a change to the shared flow has to be repeated
        /// in each copy.
        /// </summary>
        private static void onApplyGridColumnStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;
            int[] targetColumns = null;

            var selectedItem = new List<GridResultSelectCell>();
            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                // No matching grid entry means no action and no message.
                if (documentIndex > -1)
                {
                    selectedItem = _gridResultController[documentIndex].GetSelectedCells();

                    if (selectedItem != null)
                    {
                        // Only ColumnIndex is read from each selected cell. RowIndex is ignored
                        // here.
                        targetColumns =
                            selectedItem
                                .Select(item => item.ColumnIndex)
                                .Distinct()
                                .ToArray();

                        if (targetColumns != null)
                        {
                            // The fifth marker color is read when the call is made, so a changed
                            // configuration value takes effect on the next click.
                            _gridResultController[documentIndex].
                                SetColumnsBackground(
                                    targetColumns,
                                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor
                                );
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Shows the failure to the user instead of letting it reach the host.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Marks columns with the sixth marker color, using the same lookup, selection,
        /// distinct-column and paint steps.
        /// </summary>
        private static void onApplyGridColumnStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;
            int[] targetColumns = null;

            var selectedItem = new List<GridResultSelectCell>();
            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    // The grid entry is indexed twice, here and at the paint call. Both uses rely
                    // on documentIndex still pointing at the same entry.
                    selectedItem = _gridResultController[documentIndex].GetSelectedCells();

                    // A null selection leaves the grid unchanged.
                    if (selectedItem != null)
                    {
                        targetColumns =
                            selectedItem
                                .Select(item => item.ColumnIndex)
                                .Distinct()
                                .ToArray();

                        if (targetColumns != null)
                        {
                            // Pairs with onRemoveGridColumnStyleMarkerSix through
                            // StyleMarkerSixColor.
                            _gridResultController[documentIndex].
                                SetColumnsBackground(
                                    targetColumns,
                                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor
                                );
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Marks the selected columns with the seventh marker color.
        /// </summary>
        private static void onApplyGridColumnStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;
            int[] targetColumns = null;

            var selectedItem = new List<GridResultSelectCell>();
            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    // Reads the grid's current cell selection for this document.
                    selectedItem = _gridResultController[documentIndex].GetSelectedCells();

                    if (selectedItem != null)
                    {
                        // Three selected cells in one column give a single-element array.
                        targetColumns =
                            selectedItem
                                .Select(item => item.ColumnIndex)
                                .Distinct()
                                .ToArray();

                        if (targetColumns != null)
                        {
                            // Sends the distinct columns with StyleMarkerSevenColor.
                            _gridResultController[documentIndex].
                                SetColumnsBackground(
                                    targetColumns,
                                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor
                                );
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Marks the selected columns with the eighth marker color. Its steps match those of the
        /// other column apply handlers.
        /// </summary>
        private static void onApplyGridColumnStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;
            int[] targetColumns = null;

            var selectedItem = new List<GridResultSelectCell>();
            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                // Without a grid entry for the active document, nothing happens.
                if (documentIndex > -1)
                {
                    selectedItem = _gridResultController[documentIndex].GetSelectedCells();

                    if (selectedItem != null)
                    {
                        // Repeated columns are dropped before the paint call.
                        targetColumns =
                            selectedItem
                                .Select(item => item.ColumnIndex)
                                .Distinct()
                                .ToArray();

                        if (targetColumns != null)
                        {
                            // Sends the distinct columns with StyleMarkerEightColor, which
                            // onRemoveGridColumnStyleMarkerEight also uses.
                            _gridResultController[documentIndex].
                                SetColumnsBackground(
                                    targetColumns,
                                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor
                                );
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Marks the selected columns with the ninth marker color.
        /// </summary>
        private static void onApplyGridColumnStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;
            int[] targetColumns = null;

            var selectedItem = new List<GridResultSelectCell>();
            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    selectedItem = _gridResultController[documentIndex].GetSelectedCells();

                    if (selectedItem != null)
                    {
                        // Only column positions are kept; row positions are discarded.
                        targetColumns =
                            selectedItem
                                .Select(item => item.ColumnIndex)
                                .Distinct()
                                .ToArray();

                        if (targetColumns != null)
                        {
                            // Sends the distinct columns with StyleMarkerNineColor.
                            _gridResultController[documentIndex].
                                SetColumnsBackground(
                                    targetColumns,
                                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor
                                );
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Marks the selected columns with the tenth marker color, the last of the column apply
        /// handlers here.
        /// </summary>
        private static void onApplyGridColumnStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;
            int[] targetColumns = null;

            var selectedItem = new List<GridResultSelectCell>();
            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    selectedItem = _gridResultController[documentIndex].GetSelectedCells();

                    if (selectedItem != null)
                    {
                        // For example, cells in columns 0, 6 and 0 give [0, 6].
                        targetColumns =
                            selectedItem
                                .Select(item => item.ColumnIndex)
                                .Distinct()
                                .ToArray();

                        if (targetColumns != null)
                        {
                            // Sends the distinct columns with StyleMarkerTenColor, matched by
                            // onRemoveGridColumnStyleMarkerTen.
                            _gridResultController[documentIndex].
                                SetColumnsBackground(
                                    targetColumns,
                                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor
                                );
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are shown and swallowed, as in the other handlers.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Removes column backgrounds of the first marker color from the active document's grid. It
        /// does not read the selection and passes only the color, so RemoveColumnBackgraoundByColor
        /// decides from the color alone which columns are affected.
        /// </summary>
        private static void onRemoveGridColumnStyleMarkerOne(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;

            try
            {
                // Uses the same window-name lookup as the apply handlers. Without a match the
                // handler does nothing and shows nothing.
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    // If two markers are configured with the same color, their remove handlers
                    // pass identical arguments here.
                    _gridResultController[documentIndex].RemoveColumnBackgraoundByColor(
                        Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor
                    );
                }
            }
            catch (Exception e)
            {
                // A failure is shown in a message box. When this runs from the remove-all handler,
                // the remaining colors are still processed afterwards.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Removes column backgrounds of the second marker color. It uses the same lookup and needs
        /// no selection.
        /// </summary>
        private static void onRemoveGridColumnStyleMarkerTwo(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;

            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    // Passes StyleMarkerTwoColor as the color to remove.
                    _gridResultController[documentIndex].RemoveColumnBackgraoundByColor(
                        Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor
                    );
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Removes column backgrounds of the third marker color, the counterpart of
        /// onApplyGridColumnStyleMarkerThree.
        /// </summary>
        private static void onRemoveGridColumnStyleMarkerThree(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;

            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    // Must pass the same constant the apply handler painted with, or the painted
                    // columns would not be matched.
                    _gridResultController[documentIndex].RemoveColumnBackgraoundByColor(
                        Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor
                    );
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Removes column backgrounds of the fourth marker color.
        /// </summary>
        private static void onRemoveGridColumnStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;

            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    // Passes StyleMarkerFourColor.
                    _gridResultController[documentIndex].RemoveColumnBackgraoundByColor(
                        Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor
                    );
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Removes column backgrounds of the fifth marker color.
        /// </summary>
        private static void onRemoveGridColumnStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;

            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    // Passes StyleMarkerFiveColor.
                    _gridResultController[documentIndex].RemoveColumnBackgraoundByColor(
                        Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor
                    );
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Removes column backgrounds of the sixth marker color.
        /// </summary>
        private static void onRemoveGridColumnStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;

            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    // Passes StyleMarkerSixColor.
                    _gridResultController[documentIndex].RemoveColumnBackgraoundByColor(
                        Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor
                    );
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Removes column backgrounds of the seventh marker color.
        /// </summary>
        private static void onRemoveGridColumnStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;

            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    // Passes StyleMarkerSevenColor.
                    _gridResultController[documentIndex].RemoveColumnBackgraoundByColor(
                        Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor
                    );
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Removes column backgrounds of the eighth marker color.
        /// </summary>
        private static void onRemoveGridColumnStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;

            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    // Passes StyleMarkerEightColor.
                    _gridResultController[documentIndex].RemoveColumnBackgraoundByColor(
                        Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor
                    );
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Removes column backgrounds of the ninth marker color.
        /// </summary>
        private static void onRemoveGridColumnStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;

            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    // Passes StyleMarkerNineColor.
                    _gridResultController[documentIndex].RemoveColumnBackgraoundByColor(
                        Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor
                    );
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Removes column backgrounds of the tenth marker color, the last color that the remove-all
        /// handler calls.
        /// </summary>
        private static void onRemoveGridColumnStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;

            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    // Passes StyleMarkerTenColor.
                    _gridResultController[documentIndex].RemoveColumnBackgraoundByColor(
                        Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor
                    );
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears all ten column marker colors by calling the single-color remove handlers in order
        /// from one to ten. Each of them does its own document lookup and catches its own
        /// exceptions, so a failure for one color shows a message box and the calls go on with the
        /// next color. Several error boxes can appear from one click, and the outer catch only sees
        /// what escapes those handlers.
        /// </summary>
        private static void onRemoveAllGridColumnStyleMarkers(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                // cntrl and cancel are passed through unchanged, and none of the called handlers
                // assigns cancel.
                onRemoveGridColumnStyleMarkerOne(cntrl, ref cancel);
                onRemoveGridColumnStyleMarkerTwo(cntrl, ref cancel);
                onRemoveGridColumnStyleMarkerThree(cntrl, ref cancel);
                onRemoveGridColumnStyleMarkerFour(cntrl, ref cancel);
                onRemoveGridColumnStyleMarkerFive(cntrl, ref cancel);
                onRemoveGridColumnStyleMarkerSix(cntrl, ref cancel);
                onRemoveGridColumnStyleMarkerSeven(cntrl, ref cancel);
                onRemoveGridColumnStyleMarkerEight(cntrl, ref cancel);
                onRemoveGridColumnStyleMarkerNine(cntrl, ref cancel);
                // Ten separate lookups run here, one per color, each against the document that is
                // active at that moment.
                onRemoveGridColumnStyleMarkerTen(cntrl, ref cancel);
            }
            catch (Exception e)
            {
                // Reached only by exceptions that escape the inner handlers' own catch blocks.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Row counterpart of the column markers: paints the rows that hold a selected cell with
        /// the first marker color, passing the distinct row indices to SetRowsBackground.
        /// </summary>
        private static void onApplyGridRowStyleMarkerOne(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;
            // Row indices are long because RowIndex on the selected cells is long, while
            // ColumnIndex is int.
            long[] targetRows = null;

            var selectedItem = new List<GridResultSelectCell>();
            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                // A negative index means no grid entry for this document, so nothing is painted.
                if (documentIndex > -1)
                {
                    selectedItem = _gridResultController[documentIndex].GetSelectedCells();

                    if (selectedItem != null)
                    {
                        // For example, cells at (row 7, col 0), (row 7, col 3) and (row 9, col 3)
                        // give [7, 9]; column positions play no part.
                        targetRows =
                            selectedItem
                                .Select(item => item.RowIndex)
                                .Distinct()
                                .ToArray();

                        if (targetRows != null)
                        {
                            // Sends the distinct rows with StyleMarkerOneColor. An empty selection
                            // sends an empty array.
                            _gridResultController[documentIndex].
                                SetRowsBackground(
                                    targetRows,
                                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor
                                );
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are shown in a message box and swallowed.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Marks the selected rows with the second marker color, using the same steps as the first
        /// row marker.
        /// </summary>
        private static void onApplyGridRowStyleMarkerTwo(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;
            long[] targetRows = null;

            var selectedItem = new List<GridResultSelectCell>();
            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    selectedItem = _gridResultController[documentIndex].GetSelectedCells();

                    if (selectedItem != null)
                    {
                        // Repeated rows collapse to one entry each, in first-seen order.
                        targetRows =
                            selectedItem
                                .Select(item => item.RowIndex)
                                .Distinct()
                                .ToArray();

                        if (targetRows != null)
                        {
                            // Sends the distinct rows with StyleMarkerTwoColor.
                            _gridResultController[documentIndex].
                                SetRowsBackground(
                                    targetRows,
                                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor
                                );
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Marks the selected rows with the third marker color. This is the same constant the third
        /// column marker uses, so a row and a column marked this way share one color.
        /// </summary>
        private static void onApplyGridRowStyleMarkerThree(CommandBarButton cntrl, ref bool cancel)
        {
            var documentIndex = 0;
            long[] targetRows = null;

            var selectedItem = new List<GridResultSelectCell>();
            try
            {
                documentIndex =
                    _gridResultController
                        .FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (documentIndex > -1)
                {
                    selectedItem = _gridResultController[documentIndex].GetSelectedCells();

                    if (selectedItem != null)
                    {
                        // Only RowIndex is read, so selecting across many columns of one row still
                        // yields that row once.
                        targetRows =
                            selectedItem
                                .Select(item => item.RowIndex)
                                .Distinct()
                                .ToArray();

                        if (targetRows != null)
                        {
                            // Sends the distinct rows with StyleMarkerThreeColor.
                            _gridResultController[documentIndex].
                                SetRowsBackground(
                                    targetRows,
                                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor
                                );
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception in this handler ends in the error message box.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #endregion
    }
}
