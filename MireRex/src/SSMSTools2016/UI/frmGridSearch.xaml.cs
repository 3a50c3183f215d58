/*
 * Runs a modal find dialog over a query-result grid. The caller passes the package, icon,
 * highlight settings and a GridResultController to StartWindow, which shows the window and blocks
 * until it closes. On load, the saved search history restores the scope and mode radios, the case
 * and whole-word boxes, and the list of earlier search texts. Find Next and Find Previous step
 * onward from the last matched cell held in the position fields. Count asks the controller for a
 * match total, and Highlight toggles a background color on the matches. Each search handler locks
 * input with VerifyAvailabilitySearchButtons(true), records the text in the history, then unlocks
 * with VerifyAvailabilitySearchButtons(false).
 */
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using MireRex.SSMSTools2016.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2016.SaveFiles;
using MireRex.SSMSTools2016.UI.Support;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;

namespace MireRex.SSMSTools2016.UI
{
    public partial class frmGridSearch : Window
    {
        #region Private Properties

        /// <summary>
        /// Host package set by StartWindow; it also serves as the service provider that the
        /// ServiceProvider property hands to the icon conversion.
        /// </summary>
        Package _package = null;
        /// <summary>
        /// Holds at most one entry. The Find handlers clear it before adding the current text, so
        /// its key is the text of the last Find Next or Find Previous and its value tells whether
        /// that search selected a cell. A text missing from it means the search text has changed
        /// since the last Find.
        /// </summary>
        Dictionary<string, bool> _searchHasReturn = null;
        /// <summary>
        /// Column of the last cell a Find selected. The next Find starts from here, and it goes
        /// back to zero whenever the search text differs from the previous Find's text.
        /// </summary>
        Int32 _currentColumnSearchPosition = 0;
        /// <summary>
        /// Row of the last cell a Find selected. It is paired with the column field above and is
        /// reset together with it.
        /// </summary>
        Int64 _currentRowSearchPosition = 0;
        /// <summary>
        /// Toggled only by a successful Highlight or clean. While true, the next Highlight click
        /// removes the color instead of painting it.
        /// </summary>
        Boolean _isHighlighted = false;
        /// <summary>
        /// Supplied by the caller through StartWindow, or loaded in OnLoad when the caller passed
        /// null.
        /// </summary>
        HighlightConfiguration _highlightConfiguration = null;
        GridResultController _gridResultController = null;
        /// <summary>
        /// Loaded in OnLoad. UpdateGridSearchHistory dereferences it without a check, so searches
        /// depend on it having been loaded.
        /// </summary>
        GridSearchHistory _gridSearchHistory = null;

        #endregion

        #region Public Properties

        #endregion

        #region Constructors

        public frmGridSearch()
        {
            this.InitializeComponent();
            // Created empty here, so the first Find finds no entry for its text and starts from
            // row 0, column 0.
            _searchHasReturn = new Dictionary<string, bool>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// A VS SDK Package implements IServiceProvider, so the package itself is returned. This
        /// returns null until StartWindow has assigned _package.
        /// </summary>
        private System.IServiceProvider ServiceProvider
        {
            get
            {
                return _package;
            }
        }

        #endregion

        #region Void Methods

        /// <summary>
        /// The fields must be set before ShowDialog, because OnLoad and every handler run while the
        /// dialog is open. HighlightConfiguration is taken by ref, but only its current reference
        /// is copied into the field, so a configuration that OnLoad loads later does not reach the
        /// caller's variable.
        /// </summary>
        public void StartWindow(Package Package, Icon Icon, ref HighlightConfiguration HighlightConfiguration, GridResultController GridResultController)
        {
            _package = Package;
            _highlightConfiguration = HighlightConfiguration;
            _gridResultController = GridResultController;

            // Needs the service provider, which is why _package is assigned first.
            this.Icon = IconConverter.ConvertToImageSorce(Icon, this.ServiceProvider);

            // ShowDialog blocks until the window closes, so StartWindow returns only after the
            // user has dismissed the dialog.
            this.ShowDialog();
        }

        #endregion

        #region Events

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing here saves nothing; history is persisted only as part of each search.
                this.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnCountClick(object sender, RoutedEventArgs e)
        {
            Int64 nCountFrequency = 0;
            GridResultSelectCell selectedCell = null;

            try
            {

                // Blank or whitespace-only text skips the search entirely and only re-evaluates
                // the buttons below.
                if (cmbSearchFor.Text.Trim().Length > 0)
                {

                    // Clears results left by the previous action, then locks the text box and the
                    // action buttons while the count runs.
                    this.HideStatusBarItems();
                    cmbSearchFor.IsEnabled = false;
                    this.VerifyAvailabilitySearchButtons(true);

                    // Read once, before counting; the row and column scopes use this cell's
                    // indexes.
                    selectedCell = _gridResultController.GetSelectedCell();

                    // Each scope radio is tested on its own, and whichever one is checked picks
                    // the overload. If none is checked, the count stays 0.
                    if (rdoSearchOnEntireGrid.IsChecked.Value)
                    {
                        nCountFrequency = _gridResultController.FindCount(cmbSearchFor.Text,
                                                                          rdoSearchModeNormal.IsChecked.Value,
                                                                          rdoSearchModeRegularExpression.IsChecked.Value,
                                                                          rdoSearchModeExtended.IsChecked.Value,
                                                                          chkMatchCase.IsChecked.Value,
                                                                          chkWholeWord.IsChecked.Value);
                    }

                    if (rdoSearchOnRow.IsChecked.Value)
                    {
                        // Passes null in the column slot and the selected row index, which limits
                        // the count to that row.
                        nCountFrequency = _gridResultController.FindCount(cmbSearchFor.Text,
                                                                          rdoSearchModeNormal.IsChecked.Value,
                                                                          rdoSearchModeRegularExpression.IsChecked.Value,
                                                                          rdoSearchModeExtended.IsChecked.Value,
                                                                          chkMatchCase.IsChecked.Value,
                                                                          chkWholeWord.IsChecked.Value,
                                                                          null, selectedCell.RowIndex);
                    }

                    if (rdoSearchOnColumn.IsChecked.Value)
                    {
                        // Passes only the selected column index, which limits the count to that
                        // column.
                        nCountFrequency = _gridResultController.FindCount(cmbSearchFor.Text,
                                                                          rdoSearchModeNormal.IsChecked.Value,
                                                                          rdoSearchModeRegularExpression.IsChecked.Value,
                                                                          rdoSearchModeExtended.IsChecked.Value,
                                                                          chkMatchCase.IsChecked.Value,
                                                                          chkWholeWord.IsChecked.Value,
                                                                          selectedCell.ColumnIndex);
                    }

                    // Every count adds the text to the history and saves it, just as the Find and
                    // Highlight actions do.
                    this.UpdateGridSearchHistory();

                    // For example, a controller result of 7 shows "7 Matche(s)." in the status
                    // bar.
                    txbStatusCountText.Text = string.Format("{0} Matche(s).", nCountFrequency);
                    sbiStatusCountLabel.Visibility = Visibility.Visible;
                    sbiStatusCountText.Visibility = Visibility.Visible;

                }

                // Also reached when the text was blank, so the buttons always end up matching the
                // current text.
                this.VerifyAvailabilitySearchButtons(false);
                cmbSearchFor.IsEnabled = true;

            }
            catch (Exception ex)
            {
                // On failure, Cancel and the text box are re-enabled before rethrowing, so the
                // dialog can still be closed. The action buttons stay as the locking call left
                // them.
                btnCancel.IsEnabled = true;
                cmbSearchFor.IsEnabled = true;
                throw ex;
            }
        }

        private void OnHighlightClick(object sender, RoutedEventArgs e)
        {
            List<GridResultSelectCell> lstGridResultSelectCell = null;
            GridResultSelectCell selectedCell = null;

            try
            {

                if (cmbSearchFor.Text.Trim().Length > 0)
                {

                    this.HideStatusBarItems();
                    cmbSearchFor.IsEnabled = false;
                    this.VerifyAvailabilitySearchButtons(true);

                    // Always searches the whole grid; the row and column scopes are then applied
                    // by filtering this list.
                    lstGridResultSelectCell = _gridResultController.FindAll(cmbSearchFor.Text,
                                                                            rdoSearchModeNormal.IsChecked.Value,
                                                                            rdoSearchModeRegularExpression.IsChecked.Value,
                                                                            rdoSearchModeExtended.IsChecked.Value,
                                                                            chkMatchCase.IsChecked.Value,
                                                                            chkWholeWord.IsChecked.Value);
                    // Read after FindAll, and used only to filter by row or column.
                    selectedCell = _gridResultController.GetSelectedCell();

                    if (rdoSearchOnRow.IsChecked.Value)
                    {
                        // For example, with the selected cell in row 4, only matches whose
                        // RowIndex is 4 remain.
                        lstGridResultSelectCell.RemoveAll(item => item.RowIndex != selectedCell.RowIndex);
                    }

                    if (rdoSearchOnColumn.IsChecked.Value)
                    {
                        // Keeps only the matches in the selected cell's column.
                        lstGridResultSelectCell.RemoveAll(item => item.ColumnIndex != selectedCell.ColumnIndex);
                    }

                    // Paint on one click and clean on the next, decided by _isHighlighted rather
                    // than by the button label.
                    if (!_isHighlighted)
                    {
                        // The state flips and the button is relabeled only when the controller
                        // reports success. A failed paint leaves _isHighlighted false, so the next
                        // click tries to paint again.
                        if (_gridResultController.SetCellsBackground(lstGridResultSelectCell, _highlightConfiguration.SelectionHighlightColor, false))
                        {
                            _isHighlighted = true;
                            btnHighlight.Content = "Clean Highlight";
                            txbStatusCountText.Text = string.Format("{0} Matche(s).", lstGridResultSelectCell.Count);
                            sbiStatusCountLabel.Visibility = Visibility.Visible;
                            sbiStatusCountText.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            MessageBox.Show("The Highlight was unsuccessfully, try again.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    else
                    {
                        // Removal is keyed on the configured highlight color, not on the match
                        // list. The count shown afterwards comes from the fresh search made on
                        // this click.
                        if (_gridResultController.RemoveCellBackgraoundByColor(_highlightConfiguration.SelectionHighlightColor))
                        {
                            _isHighlighted = false;
                            btnHighlight.Content = "Highlight";
                            txbStatusCountText.Text = string.Format("{0} Matche(s).", lstGridResultSelectCell.Count);
                            sbiStatusCountLabel.Visibility = Visibility.Visible;
                            sbiStatusCountText.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            MessageBox.Show("The Cleaning of the Highlight was unsuccessfully, try again.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }

                    // History is updated whether the click painted or cleaned.
                    this.UpdateGridSearchHistory();
                }

                this.VerifyAvailabilitySearchButtons(false);
                cmbSearchFor.IsEnabled = true;

            }
            catch (Exception ex)
            {
                btnCancel.IsEnabled = true;
                cmbSearchFor.IsEnabled = true;
                throw ex;
            }
        }

        private void OnFindPreviousClick(object sender, RoutedEventArgs e)
        {
            GridResultSelectCell resultSelecteCell = null;

            try
            {

                if (cmbSearchFor.Text.Trim().Length > 0)
                {

                    this.HideStatusBarItems();
                    cmbSearchFor.IsEnabled = false;
                    this.VerifyAvailabilitySearchButtons(true);

                    // The dictionary holds only the last Find's text, so this detects a changed
                    // search text. For example, if the last Find for "abc" stopped at row 5,
                    // column 2, a new Find for "abc" continues from 5,2, while "abd" restarts from
                    // 0,0.
                    if (!_searchHasReturn.ContainsKey(cmbSearchFor.Text))
                    {
                        _currentColumnSearchPosition = 0;
                        _currentRowSearchPosition = 0;
                    }

                    //Clear Dictionary
                    _searchHasReturn.Clear();
                    // Starts as no match; it becomes true only after the controller both finds and
                    // selects a cell.
                    _searchHasReturn[cmbSearchFor.Text] = false;

                    if (rdoSearchOnEntireGrid.IsChecked.Value)
                    {
                        // The grid and row variants take the row position first, then the column.
                        resultSelecteCell = _gridResultController.FindPreviousInGrid(cmbSearchFor.Text,
                                                                                     rdoSearchModeNormal.IsChecked.Value,
                                                                                     rdoSearchModeRegularExpression.IsChecked.Value,
                                                                                     rdoSearchModeExtended.IsChecked.Value,
                                                                                     chkMatchCase.IsChecked.Value,
                                                                                     chkWholeWord.IsChecked.Value,
                                                                                     _currentRowSearchPosition,
                                                                                     _currentColumnSearchPosition);
                    }

                    if (rdoSearchOnRow.IsChecked.Value)
                    {
                        resultSelecteCell = _gridResultController.FindPreviousInRow(cmbSearchFor.Text,
                                                                                    rdoSearchModeNormal.IsChecked.Value,
                                                                                    rdoSearchModeRegularExpression.IsChecked.Value,
                                                                                    rdoSearchModeExtended.IsChecked.Value,
                                                                                    chkMatchCase.IsChecked.Value,
                                                                                    chkWholeWord.IsChecked.Value,
                                                                                    _currentRowSearchPosition,
                                                                                    _currentColumnSearchPosition);
                    }

                    if (rdoSearchOnColumn.IsChecked.Value)
                    {
                        // The column variant takes the column position first, then the row, which
                        // is the reverse of the other two calls.
                        resultSelecteCell = _gridResultController.FindPreviousInColumn(cmbSearchFor.Text,
                                                                                       rdoSearchModeNormal.IsChecked.Value,
                                                                                       rdoSearchModeRegularExpression.IsChecked.Value,
                                                                                       rdoSearchModeExtended.IsChecked.Value,
                                                                                       chkMatchCase.IsChecked.Value,
                                                                                       chkWholeWord.IsChecked.Value,
                                                                                       _currentColumnSearchPosition,
                                                                                       _currentRowSearchPosition);
                    }

                    // A null result and a failed selection are both treated as no match, and the
                    // stored position is left unchanged in either case.
                    if (resultSelecteCell != null)
                    {
                        if (_gridResultController.SetSelectedCell(resultSelecteCell.RowIndex, resultSelecteCell.ColumnIndex, true))
                        {
                            // Storing the selected cell makes the next Find Previous or Find Next
                            // continue from it.
                            _currentColumnSearchPosition = resultSelecteCell.ColumnIndex;
                            _currentRowSearchPosition = resultSelecteCell.RowIndex;
                            _searchHasReturn[cmbSearchFor.Text] = true;

                            sbiStatusFindColumnLabel.Visibility = Visibility.Visible;
                            sbiStatusFindColumnText.Visibility = Visibility.Visible;
                            // Shows the column header in brackets, taken from the controller.
                            txbStatusFindColumnText.Text = string.Format("[{0}]", _gridResultController.GetColumnHeader(resultSelecteCell.ColumnIndex));

                            sbiStatusFindRowLabel.Visibility = Visibility.Visible;
                            sbiStatusFindRowText.Visibility = Visibility.Visible;
                            // RowIndex is zero-based, so RowIndex 4 is shown as row 5.
                            txbStatusFindRowText.Text = $"{resultSelecteCell.RowIndex + 1}";
                        }
                        else
                        {
                            _searchHasReturn[cmbSearchFor.Text] = false;
                            MessageBox.Show("The Search didn't find any previous value with the condition passed.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    else
                    {
                        _searchHasReturn[cmbSearchFor.Text] = false;
                        MessageBox.Show("The Search didn't find any previous value with the condition passed.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    }

                    // History is saved whether or not a cell was found.
                    this.UpdateGridSearchHistory();
                }

                this.VerifyAvailabilitySearchButtons(false);
                cmbSearchFor.IsEnabled = true;
            }
            catch (Exception ex)
            {
                btnCancel.IsEnabled = true;
                cmbSearchFor.IsEnabled = true;
                throw ex;
            }
        }

        private void OnFindNextClick(object sender, RoutedEventArgs e)
        {
            GridResultSelectCell resultSelecteCell = null;

            try
            {

                if (cmbSearchFor.Text.Trim().Length > 0)
                {

                    this.HideStatusBarItems();
                    cmbSearchFor.IsEnabled = false;
                    this.VerifyAvailabilitySearchButtons(true);

                    // Same text check as Find Previous: an unchanged text keeps the stored
                    // position, and a new text restarts at row 0, column 0.
                    if (!_searchHasReturn.ContainsKey(cmbSearchFor.Text))
                    {
                        _currentColumnSearchPosition = 0;
                        _currentRowSearchPosition = 0;
                    }

                    //Clear Dictionary
                    _searchHasReturn.Clear();
                    _searchHasReturn[cmbSearchFor.Text] = false;

                    if (rdoSearchOnEntireGrid.IsChecked.Value)
                    {
                        // Same argument order as Find Previous: row then column for the grid and
                        // row variants.
                        resultSelecteCell = _gridResultController.FindNextInGrid(cmbSearchFor.Text,
                                                                                 rdoSearchModeNormal.IsChecked.Value,
                                                                                 rdoSearchModeRegularExpression.IsChecked.Value,
                                                                                 rdoSearchModeExtended.IsChecked.Value,
                                                                                 chkMatchCase.IsChecked.Value,
                                                                                 chkWholeWord.IsChecked.Value,
                                                                                 _currentRowSearchPosition,
                                                                                 _currentColumnSearchPosition);
                    }

                    if (rdoSearchOnRow.IsChecked.Value)
                    {
                        resultSelecteCell = _gridResultController.FindNextInRow(cmbSearchFor.Text,
                                                                                rdoSearchModeNormal.IsChecked.Value,
                                                                                rdoSearchModeRegularExpression.IsChecked.Value,
                                                                                rdoSearchModeExtended.IsChecked.Value,
                                                                                chkMatchCase.IsChecked.Value,
                                                                                chkWholeWord.IsChecked.Value,
                                                                                _currentRowSearchPosition,
                                                                                _currentColumnSearchPosition);
                    }

                    if (rdoSearchOnColumn.IsChecked.Value)
                    {
                        // Column first, then row, as in FindPreviousInColumn.
                        resultSelecteCell = _gridResultController.FindNextInColumn(cmbSearchFor.Text,
                                                                                   rdoSearchModeNormal.IsChecked.Value,
                                                                                   rdoSearchModeRegularExpression.IsChecked.Value,
                                                                                   rdoSearchModeExtended.IsChecked.Value,
                                                                                   chkMatchCase.IsChecked.Value,
                                                                                   chkWholeWord.IsChecked.Value,
                                                                                   _currentColumnSearchPosition,
                                                                                   _currentRowSearchPosition);
                    }

                    // A null result and a failed selection both count as a miss, and the stored
                    // position stays where it was.
                    if (resultSelecteCell != null)
                    {
                        if (_gridResultController.SetSelectedCell(resultSelecteCell.RowIndex, resultSelecteCell.ColumnIndex, true))
                        {
                            // The matched cell becomes the starting point for the next Find in
                            // either direction.
                            _currentColumnSearchPosition = resultSelecteCell.ColumnIndex;
                            _currentRowSearchPosition = resultSelecteCell.RowIndex;
                            _searchHasReturn[cmbSearchFor.Text] = true;

                            sbiStatusFindColumnLabel.Visibility = Visibility.Visible;
                            sbiStatusFindColumnText.Visibility = Visibility.Visible;
                            txbStatusFindColumnText.Text = string.Format("[{0}]", _gridResultController.GetColumnHeader(resultSelecteCell.ColumnIndex));

                            sbiStatusFindRowLabel.Visibility = Visibility.Visible;
                            sbiStatusFindRowText.Visibility = Visibility.Visible;
                            // The row is displayed one-based, so RowIndex 0 shows as 1.
                            txbStatusFindRowText.Text = $"{resultSelecteCell.RowIndex + 1}";
                        }
                        else
                        {
                            _searchHasReturn[cmbSearchFor.Text] = false;
                            MessageBox.Show("The Search didn't find any next value with the condition passed.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    else
                    {
                        _searchHasReturn[cmbSearchFor.Text] = false;
                        MessageBox.Show("The Search didn't find any next value with the condition passed.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    }

                    // The first successful Find Next reveals Find Previous and narrows Find Next
                    // to 65 with the shorter label. VerifyAvailabilitySearchButtons widens it back
                    // to 138 once Find Previous is hidden again.
                    if (_searchHasReturn[cmbSearchFor.Text] && !btnFindPrevious.IsVisible)
                    {
                        btnFindNext.Width = 65;
                        btnFindNext.Content = "Next";
                        btnFindPrevious.Visibility = Visibility.Visible;
                        btnFindPrevious.IsEnabled = true;
                    }

                    // After a miss, Find Next is disabled here.
                    // VerifyAvailabilitySearchButtons(false) runs afterwards and sets Find Next
                    // again from whether the text is blank.
                    if (!_searchHasReturn[cmbSearchFor.Text])
                    {
                        btnFindNext.IsEnabled = false;
                    }

                    this.UpdateGridSearchHistory();
                }

                this.VerifyAvailabilitySearchButtons(false);
                cmbSearchFor.IsEnabled = true;

            }
            catch (Exception ex)
            {
                btnCancel.IsEnabled = true;
                cmbSearchFor.IsEnabled = true;
                throw ex;
            }
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            try
            {

                // The configuration is loaded only when the caller passed none through
                // StartWindow.
                if (_highlightConfiguration == null)
                {
                    _highlightConfiguration = HighlightConfiguration.Load();
                }

                // Loaded once per window, so later loads keep the same history object that the
                // option handlers write to.
                if (_gridSearchHistory == null)
                {
                    _gridSearchHistory = GridSearchHistory.Load();
                }

                // If no history is available, the controls keep their initial state and the option
                // handlers have nothing to record into.
                if (_gridSearchHistory != null)
                {

                    // Offers earlier search texts in the drop-down. Refresh makes the combo box
                    // re-read the list.
                    cmbSearchFor.ItemsSource = _gridSearchHistory.SearchTexts;
                    cmbSearchFor.Items.Refresh();

                    // Each stored scope checks exactly one radio and clears the others. A value
                    // matching none of the three constants leaves the radios untouched.
                    if (_gridSearchHistory.SearchOn == GridSearchHistory.SEARCH_ON_ENTIRE_GRID)
                    {
                        rdoSearchOnEntireGrid.IsChecked = true;
                        rdoSearchOnRow.IsChecked = false;
                        rdoSearchOnColumn.IsChecked = false;
                    }

                    if (_gridSearchHistory.SearchOn == GridSearchHistory.SEARCH_ON_ROW)
                    {
                        rdoSearchOnEntireGrid.IsChecked = false;
                        rdoSearchOnRow.IsChecked = true;
                        rdoSearchOnColumn.IsChecked = false;
                    }

                    if (_gridSearchHistory.SearchOn == GridSearchHistory.SEARCH_ON_COLUMN)
                    {
                        rdoSearchOnEntireGrid.IsChecked = false;
                        rdoSearchOnRow.IsChecked = false;
                        rdoSearchOnColumn.IsChecked = true;
                    }

                    // The mode is restored the same way: one radio is checked per recognised
                    // value, and an unrecognised value changes nothing.
                    if (_gridSearchHistory.SearchMode == GridSearchHistory.SEARCH_MODE_NORMAL)
                    {
                        rdoSearchModeNormal.IsChecked = true;
                        rdoSearchModeRegularExpression.IsChecked = false;
                        rdoSearchModeExtended.IsChecked = false;
                    }

                    if (_gridSearchHistory.SearchMode == GridSearchHistory.SEARCH_MODE_REGEX)
                    {
                        rdoSearchModeNormal.IsChecked = false;
                        rdoSearchModeRegularExpression.IsChecked = true;
                        rdoSearchModeExtended.IsChecked = false;
                    }

                    if (_gridSearchHistory.SearchMode == GridSearchHistory.SEARCH_MODE_EXTENDED)
                    {
                        rdoSearchModeNormal.IsChecked = false;
                        rdoSearchModeRegularExpression.IsChecked = false;
                        rdoSearchModeExtended.IsChecked = true;
                    }

                    // Copies the stored flags straight into the check boxes.
                    chkMatchCase.IsChecked = _gridSearchHistory.IsMatchCase;
                    chkWholeWord.IsChecked = _gridSearchHistory.IsWholeWord;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnOptionMatchCaseClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Records only while the window is visible, so check-state changes made before it
                // is shown are not written back. The change stays in memory until the next search
                // saves the history.
                if (this.IsVisible)
                {
                    if (_gridSearchHistory != null)
                    {
                        _gridSearchHistory.IsMatchCase = chkMatchCase.IsChecked.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnOptionWholeWordClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same visibility guard as Match Case; the flag is persisted by the next search's
                // save.
                if (this.IsVisible)
                {
                    if (_gridSearchHistory != null)
                    {
                        _gridSearchHistory.IsWholeWord = chkWholeWord.IsChecked.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnSearchForSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A selection from the history list can change the text, so the buttons are
                // re-evaluated just as they are for typing.
                this.VerifyAvailabilitySearchButtons(false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnSearchForTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Runs on every keystroke, enabling or disabling the actions as the text moves
                // between blank and non-blank.
                this.VerifyAvailabilitySearchButtons(false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnSearchModeClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The ifs run in order Normal, Regex, Extended, so if more than one radio reports
                // checked, the last of them sets the stored mode. Nothing is saved until the next
                // search.
                if (this.IsVisible)
                {
                    if (_gridSearchHistory != null)
                    {
                        if (rdoSearchModeNormal.IsChecked == true)
                        {
                            _gridSearchHistory.SearchMode = GridSearchHistory.SEARCH_MODE_NORMAL;
                        }

                        if (rdoSearchModeRegularExpression.IsChecked == true)
                        {
                            _gridSearchHistory.SearchMode = GridSearchHistory.SEARCH_MODE_REGEX;
                        }

                        if (rdoSearchModeExtended.IsChecked == true)
                        {
                            _gridSearchHistory.SearchMode = GridSearchHistory.SEARCH_MODE_EXTENDED;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnSearchOnClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Scope is recorded the same way: Entire Grid, Row, then Column, with the last
                // checked one winning and the value saved by the next search.
                if (this.IsVisible)
                {
                    if (_gridSearchHistory != null)
                    {
                        if (rdoSearchOnEntireGrid.IsChecked == true)
                        {
                            _gridSearchHistory.SearchOn = GridSearchHistory.SEARCH_ON_ENTIRE_GRID;
                        }

                        if (rdoSearchOnRow.IsChecked == true)
                        {
                            _gridSearchHistory.SearchOn = GridSearchHistory.SEARCH_ON_ROW;
                        }

                        if (rdoSearchOnColumn.IsChecked == true)
                        {
                            _gridSearchHistory.SearchOn = GridSearchHistory.SEARCH_ON_COLUMN;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Collapses the count and found-cell status items, so a result from an earlier action is
        /// not shown while a new one runs.
        /// </summary>
        private void HideStatusBarItems()
        {
            try
            {
                sbiStatusCountLabel.Visibility = Visibility.Collapsed;
                sbiStatusCountText.Visibility = Visibility.Collapsed;
                sbiStatusFindColumnLabel.Visibility = Visibility.Collapsed;
                sbiStatusFindColumnText.Visibility = Visibility.Collapsed;
                sbiStatusFindRowLabel.Visibility = Visibility.Collapsed;
                sbiStatusFindRowText.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Relies on OnLoad having set _gridSearchHistory. Every count, highlight and find calls
        /// this, so each search text is added and saved immediately.
        /// </summary>
        private void UpdateGridSearchHistory()
        {
            String strSelected = null;
            Boolean blnSelectEnabled = false;

            try
            {

                _gridSearchHistory.AddSearchText(cmbSearchFor.Text);
                _gridSearchHistory.Save();

                // The text is captured before the item list is replaced, so it can be put back as
                // the selected value afterwards.
                strSelected = cmbSearchFor.Text;
                
                // During a search the combo box is disabled. It is enabled for the refresh, then
                // returned to whatever state it had before.
                blnSelectEnabled = cmbSearchFor.IsEnabled;
                cmbSearchFor.IsEnabled = true;

                cmbSearchFor.ItemsSource = _gridSearchHistory.SearchTexts;
                cmbSearchFor.Items.Refresh();
                cmbSearchFor.SelectedValue = strSelected;

                cmbSearchFor.IsEnabled = blnSelectEnabled;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// With IsOnSearch true, it locks the action buttons and Cancel for the duration of a
        /// search. With false, it enables them according to whether the text is blank.
        /// </summary>
        private void VerifyAvailabilitySearchButtons(Boolean IsOnSearch = false)
        {
            try
            {

                // The actions are enabled only when the text has non-whitespace content and no
                // search is running.
                if (cmbSearchFor.Text.Trim().Length > 0 && !IsOnSearch)
                {
                    btnFindNext.IsEnabled = true;
                    btnHighlight.IsEnabled = true;
                    btnCount.IsEnabled = true;

                    // Find Previous is enabled only when it is visible and the last match's column
                    // is above 0. For example, a match in column 2 enables it, while a match in
                    // column 0 leaves it disabled, as the locking call at the start of the search
                    // left it.
                    if (btnFindPrevious.IsVisible && _currentColumnSearchPosition > 0 && _currentRowSearchPosition > -1)
                    {
                        btnFindPrevious.IsEnabled = true;
                    }
                }
                else
                {
                    btnFindNext.IsEnabled = false;
                    btnHighlight.IsEnabled = false;
                    btnCount.IsEnabled = false;

                    // Locks Find Previous only when it is shown, keeping its state untouched while
                    // hidden.
                    if (btnFindPrevious.IsVisible)
                    {
                        btnFindPrevious.IsEnabled = false;
                    }

                    // Clearing the text hides Find Previous again, which returns the dialog to its
                    // single Find Next layout.
                    if (cmbSearchFor.Text.Trim().Length == 0 && btnFindPrevious.IsVisible)
                    {
                        btnFindPrevious.Visibility = Visibility.Hidden;
                        btnFindPrevious.IsEnabled = false;
                    }

                }

                // This is the reverse of the narrowing in OnFindNextClick: with Find Previous
                // hidden, Find Next takes the full 138 width and the long label.
                if (!btnFindPrevious.IsVisible)
                {
                    btnFindNext.Width = 138;
                    btnFindNext.Content = "Find Next";
                }

                // Cancel is disabled during a search and re-enabled by the unlocking call; the
                // catch blocks also re-enable it when a search throws.
                if (IsOnSearch)
                {
                    btnCancel.IsEnabled = false;
                }
                else
                {
                    btnCancel.IsEnabled = true;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
    }
}
