/*
 * Handlers for menu buttons that colour or uncolour rows in the result grid of the active query
 * window. Each apply handler looks up the grid controller whose WindowName equals
 * ActiveDocumentFullName, reads its selected cells, reduces them to distinct row indexes, and
 * paints those rows with one configured marker colour. Each remove handler finds the same
 * controller and clears the background of rows carrying one marker colour, whatever is selected.
 * The remove-all handler runs the ten single-colour removers in turn. Exceptions are caught in
 * each handler and shown in an error message box instead of reaching the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MireRex.SSMSTools2016.DataAccess.SqlServer.Results;
using Microsoft.VisualStudio.CommandBars;
using MessageBox = System.Windows.Forms.MessageBox;

namespace MireRex.SSMSTools2016.Menus
{
    public static partial class MenuController
    {
        #region Private methods

        /// <summary>
        /// Paints every row that has at least one selected cell with the fourth marker colour; the
        /// button and cancel arguments are not read or changed.
        /// </summary>
        private static void onApplyGridRowStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            long[] lstRowIndixes = null;
            List<GridResultSelectCell> lstselCells = null;
            try
            {
                // Picks the first controller registered for the active document's window, so a
                // grid is only coloured when the active window has one.
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                // A result of -1 means no controller matches this window, and the handler does
                // nothing.
                if (i > -1)
                {
                    // The selected cells are re-read on each click, so the colour follows the
                    // selection at that moment.
                    lstselCells = _gridResultController[i].GetSelectedCells();

                    if (lstselCells != null)
                    {

                        // Several selected cells can sit in one row; for cells at (row 3, col 1),
                        // (row 3, col 2) and (row 7, col 1) this yields [3, 7], so each row is
                        // painted once.
                        lstRowIndixes = lstselCells.Select(item => item.RowIndex).Distinct().ToArray();

                        if (lstRowIndixes != null)
                        {
                            // An empty selection gives an empty array here, which is still passed
                            // on to the grid.
                            _gridResultController[i].SetRowsBackground(lstRowIndixes, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor);
                        }
                    }
                }

            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Same steps as the fourth marker, but paints the selected rows with the fifth marker
        /// colour.
        /// </summary>
        private static void onApplyGridRowStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            long[] lstRowIndixes = null;
            List<GridResultSelectCell> lstselCells = null;
            try
            {
                // Matching is by window name, so two windows with the same full name would share
                // the first controller found.
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    lstselCells = _gridResultController[i].GetSelectedCells();

                    if (lstselCells != null)
                    {

                        // Duplicate row indexes are dropped before painting; the order of first
                        // appearance in the selection is kept.
                        lstRowIndixes = lstselCells.Select(item => item.RowIndex).Distinct().ToArray();

                        if (lstRowIndixes != null)
                        {
                            _gridResultController[i].SetRowsBackground(lstRowIndixes, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor);
                        }
                    }
                }

            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Paints the rows of the current selection with the sixth marker colour.
        /// </summary>
        private static void onApplyGridRowStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            long[] lstRowIndixes = null;
            List<GridResultSelectCell> lstselCells = null;
            try
            {
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    lstselCells = _gridResultController[i].GetSelectedCells();

                    if (lstselCells != null)
                    {

                        lstRowIndixes = lstselCells.Select(item => item.RowIndex).Distinct().ToArray();

                        if (lstRowIndixes != null)
                        {
                            // Only the colour property differs between apply handlers; a new
                            // marker needs both an apply and a remove handler reading the same
                            // colour.
                            _gridResultController[i].SetRowsBackground(lstRowIndixes, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor);
                        }
                    }
                }

            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Paints the rows of the current selection with the seventh marker colour.
        /// </summary>
        private static void onApplyGridRowStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            long[] lstRowIndixes = null;
            List<GridResultSelectCell> lstselCells = null;
            try
            {
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    lstselCells = _gridResultController[i].GetSelectedCells();

                    if (lstselCells != null)
                    {

                        lstRowIndixes = lstselCells.Select(item => item.RowIndex).Distinct().ToArray();

                        if (lstRowIndixes != null)
                        {
                            // Rows already painted with another marker are passed the same way, so
                            // the new colour is applied over the earlier one.
                            _gridResultController[i].SetRowsBackground(lstRowIndixes, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor);
                        }
                    }
                }

            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Paints the rows of the current selection with the eighth marker colour.
        /// </summary>
        private static void onApplyGridRowStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            long[] lstRowIndixes = null;
            List<GridResultSelectCell> lstselCells = null;
            try
            {
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    lstselCells = _gridResultController[i].GetSelectedCells();

                    if (lstselCells != null)
                    {

                        // Row indexes are long, matching the array type SetRowsBackground takes.
                        lstRowIndixes = lstselCells.Select(item => item.RowIndex).Distinct().ToArray();

                        if (lstRowIndixes != null)
                        {
                            _gridResultController[i].SetRowsBackground(lstRowIndixes, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor);
                        }
                    }
                }

            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Paints the rows of the current selection with the ninth marker colour.
        /// </summary>
        private static void onApplyGridRowStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            long[] lstRowIndixes = null;
            List<GridResultSelectCell> lstselCells = null;
            try
            {
                // The lookup runs on every click rather than being cached, so a window opened
                // after start-up is found as soon as its controller is registered.
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    lstselCells = _gridResultController[i].GetSelectedCells();

                    if (lstselCells != null)
                    {

                        lstRowIndixes = lstselCells.Select(item => item.RowIndex).Distinct().ToArray();

                        if (lstRowIndixes != null)
                        {
                            _gridResultController[i].SetRowsBackground(lstRowIndixes, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor);
                        }
                    }
                }

            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Paints the rows of the current selection with the tenth marker colour.
        /// </summary>
        private static void onApplyGridRowStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            long[] lstRowIndixes = null;
            List<GridResultSelectCell> lstselCells = null;
            try
            {
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    lstselCells = _gridResultController[i].GetSelectedCells();

                    if (lstselCells != null)
                    {

                        lstRowIndixes = lstselCells.Select(item => item.RowIndex).Distinct().ToArray();

                        if (lstRowIndixes != null)
                        {
                            // Any exception from the grid is caught below and shown as a message
                            // box, leaving the rows as they were before this call failed.
                            _gridResultController[i].SetRowsBackground(lstRowIndixes, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor);
                        }
                    }
                }

            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Clears rows painted with the first marker colour in the active window's grid; unlike the
        /// apply handlers it does not read the selection.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerOne(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            try
            {
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    // Rows are matched by colour, so this clears every row painted with the first
                    // marker, wherever it is in the grid.
                    _gridResultController[i].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Clears rows painted with the second marker colour in the active window's grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerTwo(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            try
            {
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    // Rows with any other marker colour are left as they are.
                    _gridResultController[i].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Clears rows painted with the third marker colour in the active window's grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerThree(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            try
            {
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    _gridResultController[i].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Clears rows painted with the fourth marker colour, undoing what the fourth apply handler
        /// painted.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            try
            {
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    // Selection is ignored here, so clicking with no cells selected still clears
                    // the colour.
                    _gridResultController[i].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Clears rows painted with the fifth marker colour in the active window's grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            try
            {
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    _gridResultController[i].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Clears rows painted with the sixth marker colour in the active window's grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            try
            {
                // With no controller for the active window the handler exits quietly, without a
                // message.
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    _gridResultController[i].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Clears rows painted with the seventh marker colour in the active window's grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            try
            {
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    _gridResultController[i].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Clears rows painted with the eighth marker colour in the active window's grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            try
            {
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    _gridResultController[i].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Clears rows painted with the ninth marker colour in the active window's grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            try
            {
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    _gridResultController[i].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Clears rows painted with the tenth marker colour in the active window's grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
        {
            var i = 0;
            try
            {
                i = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                if (i > -1)
                {
                    // The colour must match the one the tenth apply handler uses, or painted rows
                    // would not be found.
                    _gridResultController[i].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Clears all ten marker colours by calling each single-colour remover with the same
        /// arguments.
        /// </summary>
        private static void onRemoveAllGridRowStyleMarkers(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                // Each remover catches its own exceptions, so a failure for one colour shows its
                // own message box and the later colours are still cleared.
                onRemoveGridRowStyleMarkerOne(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerTwo(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerThree(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerFour(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerFive(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerSix(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerSeven(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerEight(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerNine(cntrl, ref cancel);
                // Each call looks up the controller again, so the active window is resolved ten
                // times during one click.
                onRemoveGridRowStyleMarkerTen(cntrl, ref cancel);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        #endregion
    }
}
