/*
 * Runs a modal Find dialog over an SQL Server results grid, passing each search to a
 * GridResultController that locates, counts, selects and colours matching cells. StartWindow must
 * be called first: it stores the package, highlight settings and controller, then blocks in
 * ShowDialog while OnLoad restores the saved search texts and options from GridSearchHistory. Find
 * Next and Find Previous share a remembered row and column plus a one-entry dictionary keyed by
 * the search text, so repeating the same text walks on from the last hit while new text restarts.
 * Count and Highlight cover the whole grid or are narrowed to the selected cell's row or column,
 * and each search with non-blank text adds its text to the history and saves it.
 * VerifyAvailabilitySearchButtons keeps the buttons in step with the text box and with whether a
 * search is running.
 */
using Microsoft.VisualStudio.Shell;
using MireRex.SSMSTools2012.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2012.SaveFiles;
using MireRex.SSMSTools2012.UI.Support;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;


namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for frmGridSearch.xaml
    /// </summary>
    public partial class frmGridSearch : Window
    {
        #region Constructor

        /// <summary>
        /// Builds the XAML controls and creates the empty search-text dictionary, which Find Next
        /// and Find Previous read before any search has run.
        /// </summary>
        public frmGridSearch()
        {
            this.InitializeComponent();
            _searchHasReturn = new Dictionary<string, Boolean>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the package as the service provider that StartWindow needs to convert the window
        /// icon; it is null until StartWindow sets the package.
        /// </summary>
        private System.IServiceProvider ServiceProvider
        {
            get { return this._package; }
        }

        #endregion

        #region Members Variables

        private Package _package = null;
        /// <summary>
        /// Holds only the text of the last Find Next or Find Previous, mapped to whether that
        /// search selected a cell; a missing key tells the next search to restart.
        /// </summary>
        private Dictionary<String, bool> _searchHasReturn = null;

        /// <summary>
        /// Column and row of the last cell selected by Find Next or Find Previous. Both 0 means no
        /// position yet, and the pair is passed to the controller as the start point of the next
        /// search.
        /// </summary>
        private int _currentColumnSearchPosition = 0;
        private long _currentRowSearchPosition = 0;
        /// <summary>
        /// Tracks whether Highlight last coloured cells, so the same button alternately applies and
        /// removes the highlight colour.
        /// </summary>
        private Boolean _isHighlighted = false;
        /// <summary>
        /// Provides the colour used for highlighting; it is supplied by StartWindow, or loaded in
        /// OnLoad when none was given.
        /// </summary>
        private HighlightConfiguration _highlightConfiguration = null;
        private GridResultController _gridResultController = null;
        /// <summary>
        /// Saved search texts and options; loaded once in OnLoad, changed by the option handlers
        /// and written back to storage by UpdateGridSearchHistory.
        /// </summary>
        private GridSearchHistory _gridSearchHistory = null;

        #endregion

        #region Public Methods

        /// <summary>
        /// Entry point for callers. It stores the collaborators, sets the window icon from the
        /// System.Drawing icon, then shows the dialog modally, so this call returns only after the
        /// window is closed. The package must be set before the icon conversion, which reads it
        /// through ServiceProvider.
        /// </summary>
        public void StartWindow(Package Package, Icon Icon, ref HighlightConfiguration HighlightConfiguration, GridResultController GridResultController)
        {
            this._package = Package;
            this._highlightConfiguration = HighlightConfiguration;
            this._gridResultController = GridResultController;

            this.Icon = Support.IconConverter.ConvertToImageSorce(Icon, this.ServiceProvider);

            // The controller finds the grid that holds the focus now, and keeps working on it
            // while this modal window holds the focus.
            this._gridResultController.GetSelectedCell();
            this.ShowDialog();
        }

        #endregion

        #region Controls Events

        /// <summary>
        /// Closing the window makes the ShowDialog call in StartWindow return.
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Counts matches without moving the selection. Whitespace-only text skips the search, and
        /// the closing VerifyAvailabilitySearchButtons call then leaves the search buttons
        /// disabled. While the controller runs, the text box, the search buttons and Cancel are
        /// disabled; they are turned back on afterwards.
        /// </summary>
        private void OnCountClick(object sender, RoutedEventArgs e)
        {
            Int64 totalFindValues = 0;
            GridResultSelectCell selectedCell = null;

            try
            {
                if (this.cmbSearchFor.Text.Trim().Length > 0)
                {
                    this.HideStatusBarItems();
                    // Disabling the text box keeps the search text fixed while the controller
                    // works, since the same Text is read several more times below.
                    this.cmbSearchFor.IsEnabled = false;
                    this.VerifyAvailabilitySearchButtons(true);
                    // Row and column scope use the currently selected cell as their anchor, so it
                    // is read before the count runs.
                    selectedCell = this._gridResultController.GetSelectedCell();

                    // The three scope radio buttons are tested separately; if none is checked the
                    // total stays 0.
                    if (this.rdoSearchOnEntireGrid.IsChecked.Value)
                    {
                        // The last two arguments narrow the search: null for both means the whole
                        // grid, a row index limits it to that row, and a column index limits it to
                        // that column.
                        totalFindValues = this._gridResultController.FindCount(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, null, null);
                    }

                    if (this.rdoSearchOnRow.IsChecked.Value)
                    {
                        totalFindValues = this._gridResultController.FindCount(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, null, selectedCell.RowIndex);
                    }

                    if (this.rdoSearchOnColumn.IsChecked.Value)
                    {
                        totalFindValues = this._gridResultController.FindCount(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, selectedCell.ColumnIndex, null);
                    }

                    this.UpdateGridSearchHistory();

                    // For three matches this shows "3 Matche(s).".
                    this.txbStatusCountText.Text = String.Format("{0} Matche(s).", totalFindValues);

                    this.sbiStatusCountLabel.Visibility = Visibility.Visible;
                    this.sbiStatusCountText.Visibility = Visibility.Visible;
                }
                // Runs even for blank text, re-enabling the buttons and Cancel that were disabled
                // for the search, or keeping the search buttons off when there is nothing to
                // search for.
                this.VerifyAvailabilitySearchButtons();
                this.cmbSearchFor.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // On failure the text box and Cancel are made usable again so the dialog can still
                // be closed, then the exception goes on to the caller; the search buttons stay as
                // the failed run left them.
                this.btnCancel.IsEnabled = true;
                this.cmbSearchFor.IsEnabled = true;
                throw ex;
            }
        }

        /// <summary>
        /// Toggles a background colour on matching cells. Matches are fetched over the whole grid
        /// and then filtered in memory: row scope keeps only cells in the selected cell's row,
        /// column scope only those in its column. For example, matches at (row 2, col 1), (2, 4)
        /// and (5, 1) with row scope and a selected cell in row 2 leave two cells.
        /// </summary>
        private void OnHighlightClick(object sender, RoutedEventArgs e)
        {
            List<GridResultSelectCell> resultSelects = null;
            GridResultSelectCell selectedCell = null;

            try
            {
                if (this.cmbSearchFor.Text.Trim().Length > 0)
                {
                    this.HideStatusBarItems();
                    this.cmbSearchFor.IsEnabled = false;
                    this.VerifyAvailabilitySearchButtons(true);

                    // The match list is built on both clicks; when the highlight is being removed
                    // it serves only for the count shown in the status bar.
                    resultSelects = this._gridResultController.FindAll(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value);
                    selectedCell = this._gridResultController.GetSelectedCell();

                    if (this.rdoSearchOnRow.IsChecked.Value)
                    {
                        resultSelects.RemoveAll(item => item.RowIndex != selectedCell.RowIndex);
                    }

                    if (this.rdoSearchOnColumn.IsChecked.Value)
                    {
                        resultSelects.RemoveAll(item => item.ColumnIndex != selectedCell.ColumnIndex);
                    }

                    // The first click colours the matching cells with the configured highlight
                    // colour. The next click passes only that colour, not the match list, to the
                    // controller for removal. The button caption shows which action comes next.
                    if (this._isHighlighted == false)
                    {
                        if (this._gridResultController.SetCellsBackground(resultSelects, this._highlightConfiguration.SelectionHighlightColor))
                        {
                            this._isHighlighted = true;
                            this.btnHighlight.Content = "Clean Highlight";

                            this.txbStatusCountText.Text = String.Format("{0} Matche(s).", resultSelects.Count);

                            this.sbiStatusCountLabel.Visibility = Visibility.Visible;
                            this.sbiStatusCountText.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // A failed call leaves _isHighlighted and the caption unchanged, so
                            // the next click tries the same action again.
                            System.Windows.MessageBox.Show("The Highlight was unsuccessfully, try again.", "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                    }
                    else
                    {
                        if (this._gridResultController.RemoveCellBackgraoundByColor(this._highlightConfiguration.SelectionHighlightColor))
                        {
                            this._isHighlighted = false;
                            this.btnHighlight.Content = "Highlight";

                            this.txbStatusCountText.Text = String.Format("{0} Matche(s).", resultSelects.Count);

                            this.sbiStatusCountLabel.Visibility = Visibility.Visible;
                            this.sbiStatusCountText.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("The Cleaning of the Highlight was unsuccessfully, try again.", "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                    }

                    this.UpdateGridSearchHistory();
                }
                this.VerifyAvailabilitySearchButtons();
                this.cmbSearchFor.IsEnabled = true;
            }
            catch (Exception ex)
            {
                this.btnCancel.IsEnabled = true;
                this.cmbSearchFor.IsEnabled = true;
                throw ex;
            }
        }

        /// <summary>
        /// Moves the selection to the previous match before the remembered position. Each scope
        /// calls a different controller method; the column variant takes the column before the row,
        /// the reverse of the other two.
        /// </summary>
        private void OnFindPreviousClick(object sender, RoutedEventArgs e)
        {
            GridResultSelectCell resultSelect = null;

            try
            {
                if (this.cmbSearchFor.Text.Trim().Length > 0)
                {
                    this.HideStatusBarItems();
                    this.cmbSearchFor.IsEnabled = false;
                    this.VerifyAvailabilitySearchButtons(true);

                    // The dictionary holds at most one key: the text of the last Find Next or
                    // Previous, because it is cleared below on every search. A missing key means
                    // the text changed since then, so the search restarts from row 0, column 0,
                    // which the controller takes as no position yet (no match is in column 0).
                    // The same text continues from the last selected cell.
                    if (!this._searchHasReturn.ContainsKey(this.cmbSearchFor.Text))
                    {
                        this._currentColumnSearchPosition = 0;
                        this._currentRowSearchPosition = 0;
                    }
                    
                    //Ensure the correct search with this lines
                    this._searchHasReturn.Clear();
                    // The entry stays false until a cell is selected. A failed search therefore
                    // leaves the key present and the position untouched, so the next click with
                    // the same text starts from the same place rather than restarting.
                    this._searchHasReturn[this.cmbSearchFor.Text] = false;

                    if (this.rdoSearchOnEntireGrid.IsChecked.Value)
                    {
                        resultSelect = this._gridResultController.FindPreviousInGrid(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, this._currentRowSearchPosition, this._currentColumnSearchPosition);
                    }

                    if (this.rdoSearchOnRow.IsChecked.Value)
                    {
                        resultSelect = this._gridResultController.FindPreviousInRow(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, this._currentRowSearchPosition, this._currentColumnSearchPosition);
                    }

                    if (this.rdoSearchOnColumn.IsChecked.Value)
                    {
                        resultSelect = this._gridResultController.FindPreviousInColumn(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, this._currentColumnSearchPosition, this._currentRowSearchPosition);
                    }

                    // A match counts only if the controller also manages to select it; otherwise
                    // the position stays where it was and the user is told nothing was found.
                    if (resultSelect != null)
                    {
                        if (this._gridResultController.SetSelectedCell(resultSelect.RowIndex, resultSelect.ColumnIndex, true))
                        {
                            // The selected cell becomes the start point for the next Find Next or
                            // Find Previous.
                            this._currentColumnSearchPosition = resultSelect.ColumnIndex;
                            this._currentRowSearchPosition = resultSelect.RowIndex;
                            this._searchHasReturn[this.cmbSearchFor.Text] = true;

                            this.sbiStatusFindColumnLabel.Visibility = Visibility.Visible;
                            this.sbiStatusFindColumnText.Visibility = Visibility.Visible;
                            // The column is shown by its header in brackets, for example [Name]
                            // for a column headed Name.
                            this.txbStatusFindColumnText.Text = String.Format("[{0}]", this._gridResultController.GetColumnHeader(resultSelect.ColumnIndex));

                            this.sbiStatusFindRowLabel.Visibility = Visibility.Visible;
                            this.sbiStatusFindRowText.Visibility = Visibility.Visible;
                            // Row indices from the controller start at 0, so 1 is added for
                            // display; index 4 shows as row 5.
                            this.txbStatusFindRowText.Text = String.Format("{0}", (resultSelect.RowIndex + 1));
                        }
                        else
                        {
                            this._searchHasReturn[this.cmbSearchFor.Text] = false;
                            System.Windows.MessageBox.Show("The Search didn't find any previous value with the condition passed.", "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        }
                    }
                    else
                    {
                        this._searchHasReturn[this.cmbSearchFor.Text] = false;
                        System.Windows.MessageBox.Show("The Search didn't find any previous value with the condition passed.", "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    }

                    this.UpdateGridSearchHistory();
                }

                this.VerifyAvailabilitySearchButtons();
                this.cmbSearchFor.IsEnabled = true;
            }
            catch (Exception ex)
            {
                this.btnCancel.IsEnabled = true;
                this.cmbSearchFor.IsEnabled = true;
                throw ex;
            }
        }

        /// <summary>
        /// Moves the selection to the next match after the remembered position. After its first
        /// success it also reveals the Find Previous button beside it.
        /// </summary>
        private void OnFindNextClick(object sender, RoutedEventArgs e)
        {
            GridResultSelectCell resultSelect = null;

            try
            {
                if (this.cmbSearchFor.Text.Trim().Length > 0)
                {
                    this.HideStatusBarItems();
                    this.cmbSearchFor.IsEnabled = false;
                    this.VerifyAvailabilitySearchButtons(true);

                    // Same rule as Find Previous: a new search text restarts from row 0, column 0
                    // (no position yet), and a repeated one continues from the last selected cell.
                    // The dictionary and positions are shared, so switching between Next and
                    // Previous keeps the place.
                    if (!this._searchHasReturn.ContainsKey(this.cmbSearchFor.Text))
                    {
                        this._currentColumnSearchPosition = 0;
                        this._currentRowSearchPosition = 0;
                    }

                    //Ensure the correct search with this lines
                    this._searchHasReturn.Clear();
                    this._searchHasReturn[this.cmbSearchFor.Text] = false;

                    if (this.rdoSearchOnEntireGrid.IsChecked.Value)
                    {
                        resultSelect = this._gridResultController.FindNextInGrid(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, this._currentRowSearchPosition, this._currentColumnSearchPosition);
                    }

                    if (this.rdoSearchOnRow.IsChecked.Value)
                    {
                        resultSelect = this._gridResultController.FindNextInRow(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, this._currentRowSearchPosition, this._currentColumnSearchPosition);
                    }

                    if (this.rdoSearchOnColumn.IsChecked.Value)
                    {
                        resultSelect = this._gridResultController.FindNextInColumn(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, this._currentColumnSearchPosition, this._currentRowSearchPosition);
                    }

                    if (resultSelect != null)
                    {
                        if (this._gridResultController.SetSelectedCell(resultSelect.RowIndex, resultSelect.ColumnIndex, true))
                        {
                            this._currentColumnSearchPosition = resultSelect.ColumnIndex;
                            this._currentRowSearchPosition = resultSelect.RowIndex;
                            this._searchHasReturn[this.cmbSearchFor.Text] = true;

                            this.sbiStatusFindColumnLabel.Visibility = Visibility.Visible;
                            this.sbiStatusFindColumnText.Visibility = Visibility.Visible;
                            this.txbStatusFindColumnText.Text = String.Format("[{0}]", this._gridResultController.GetColumnHeader(resultSelect.ColumnIndex));

                            this.sbiStatusFindRowLabel.Visibility = Visibility.Visible;
                            this.sbiStatusFindRowText.Visibility = Visibility.Visible;
                            this.txbStatusFindRowText.Text = String.Format("{0}", (resultSelect.RowIndex + 1));
                        }
                        else
                        {
                            this._searchHasReturn[this.cmbSearchFor.Text] = false;
                            System.Windows.MessageBox.Show("The Search didn't find any next value with the condition passed.", "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        }
                    }
                    else
                    {
                        this._searchHasReturn[this.cmbSearchFor.Text] = false;
                        System.Windows.MessageBox.Show("The Search didn't find any next value with the condition passed.", "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    }

                    // The first successful Find Next splits the space: Next shrinks to 65 wide and
                    // Previous appears next to it. VerifyAvailabilitySearchButtons restores the
                    // 138-wide Find Next once Previous is hidden again.
                    if (this._searchHasReturn[this.cmbSearchFor.Text] == true && !this.btnFindPrevious.IsVisible)
                    {
                        this.btnFindNext.Width = 65;
                        this.btnFindNext.Content = "Next";
                        this.btnFindPrevious.Visibility = Visibility.Visible;
                        this.btnFindPrevious.IsEnabled = true;
                    }

                    if (this._searchHasReturn[this.cmbSearchFor.Text] == false)
                    {
                        this.btnFindNext.IsEnabled = false;
                    }

                    this.UpdateGridSearchHistory();
                }

                this.VerifyAvailabilitySearchButtons();
                this.cmbSearchFor.IsEnabled = true;
            }
            catch (Exception ex)
            {
                this.btnCancel.IsEnabled = true;
                this.cmbSearchFor.IsEnabled = true;
                throw ex;
            }
        }

        /// <summary>
        /// Runs when the window loads, inside ShowDialog. Settings are loaded from storage only
        /// when StartWindow did not pass them, and the history is loaded once per window. A null
        /// history leaves every option as declared in the XAML; otherwise the saved texts fill the
        /// drop-down and the saved scope and mode pick their radio buttons.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this._highlightConfiguration == null)
                {
                    this._highlightConfiguration = HighlightConfiguration.Load();
                }

                if (this._gridSearchHistory == null)
                {
                    this._gridSearchHistory = GridSearchHistory.Load();
                }

                if (this._gridSearchHistory != null)
                {
                    // Binding the saved texts lets the user pick an earlier search from the
                    // drop-down; Refresh updates any items already shown.
                    this.cmbSearchFor.ItemsSource = this._gridSearchHistory.SearchTexts;
                    this.cmbSearchFor.Items.Refresh();

                    // Each saved value explicitly unchecks the other two choices; a value that
                    // matches none of the constants leaves the XAML defaults.
                    if (this._gridSearchHistory.SearchOn == GridSearchHistory.SEARCH_ON_ENTIRE_GRID)
                    {
                        this.rdoSearchOnEntireGrid.IsChecked = true;
                        this.rdoSearchOnRow.IsChecked = false;
                        this.rdoSearchOnColumn.IsChecked = false;
                    }
                    if (this._gridSearchHistory.SearchOn == GridSearchHistory.SEARCH_ON_ROW)
                    {
                        this.rdoSearchOnEntireGrid.IsChecked = false;
                        this.rdoSearchOnRow.IsChecked = true;
                        this.rdoSearchOnColumn.IsChecked = false;
                    }
                    if (this._gridSearchHistory.SearchOn == GridSearchHistory.SEARCH_ON_COLUMN)
                    {
                        this.rdoSearchOnEntireGrid.IsChecked = false;
                        this.rdoSearchOnRow.IsChecked = false;
                        this.rdoSearchOnColumn.IsChecked = true;
                    }

                    if (this._gridSearchHistory.SearchMode == GridSearchHistory.SEARCH_MODE_NORMAL)
                    {
                        this.rdoSearchModeNormal.IsChecked = true;
                        this.rdoSearchModeRegularExpression.IsChecked = false;
                        this.rdoSearchModeExtended.IsChecked = false;
                    }
                    if (this._gridSearchHistory.SearchMode == GridSearchHistory.SEARCH_MODE_REGEX)
                    {
                        this.rdoSearchModeNormal.IsChecked = false;
                        this.rdoSearchModeRegularExpression.IsChecked = true;
                        this.rdoSearchModeExtended.IsChecked = false;
                    }
                    if (this._gridSearchHistory.SearchMode == GridSearchHistory.SEARCH_MODE_EXTENDED)
                    {
                        this.rdoSearchModeNormal.IsChecked = false;
                        this.rdoSearchModeRegularExpression.IsChecked = false;
                        this.rdoSearchModeExtended.IsChecked = true;
                    }

                    this.chkMatchCase.IsChecked = this._gridSearchHistory.IsMatchCase;
                    this.chkWholeWord.IsChecked = this._gridSearchHistory.IsWholeWord;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Records the Match Case choice in the in-memory history, which reaches storage at the
        /// next Save in UpdateGridSearchHistory. Changes made while the window is not visible, or
        /// before the history exists, are not recorded.
        /// </summary>
        private void OnOptionMatchCaseClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.IsVisible)
                {
                    if (this._gridSearchHistory != null)
                    {
                        this._gridSearchHistory.IsMatchCase = this.chkMatchCase.IsChecked.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same rule as Match Case, applied to the Whole Word option.
        /// </summary>
        private void OnOptionWholeWordClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.IsVisible)
                {
                    if (this._gridSearchHistory != null)
                    {
                        this._gridSearchHistory.IsWholeWord = this.chkWholeWord.IsChecked.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Re-evaluates the buttons when a saved text is picked from the drop-down.
        /// </summary>
        private void OnSearchForSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.VerifyAvailabilitySearchButtons();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Re-evaluates the buttons on each keystroke, so they turn off as soon as the text becomes
        /// blank.
        /// </summary>
        private void OnSearchForTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                this.VerifyAvailabilitySearchButtons();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Stores whichever mode radio button is checked into the history, under the same
        /// visibility and history rules as the option handlers; it is saved with the next search.
        /// </summary>
        private void OnSearchModeClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.IsVisible)
                {
                    if (this._gridSearchHistory != null)
                    {
                        if (this.rdoSearchModeNormal.IsChecked == true)
                        {
                            this._gridSearchHistory.SearchMode = GridSearchHistory.SEARCH_MODE_NORMAL;
                        }
                        if (this.rdoSearchModeRegularExpression.IsChecked == true)
                        {
                            this._gridSearchHistory.SearchMode = GridSearchHistory.SEARCH_MODE_REGEX;
                        }
                        if (this.rdoSearchModeExtended.IsChecked == true)
                        {
                            this._gridSearchHistory.SearchMode = GridSearchHistory.SEARCH_MODE_EXTENDED;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Stores the checked scope the same way; if none is checked, the history keeps its
        /// previous value.
        /// </summary>
        private void OnSearchOnClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.IsVisible)
                {
                    if (this._gridSearchHistory != null)
                    {
                        if (this.rdoSearchOnEntireGrid.IsChecked == true)
                        {
                            this._gridSearchHistory.SearchOn = GridSearchHistory.SEARCH_ON_ENTIRE_GRID;
                        }
                        if (this.rdoSearchOnRow.IsChecked == true)
                        {
                            this._gridSearchHistory.SearchOn = GridSearchHistory.SEARCH_ON_ROW;
                        }
                        if (this.rdoSearchOnColumn.IsChecked == true)
                        {
                            this._gridSearchHistory.SearchOn = GridSearchHistory.SEARCH_ON_COLUMN;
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
        /// Collapses the count and found-cell entries, so each new search starts with an empty
        /// status bar and shows only the items it sets.
        /// </summary>
        private void HideStatusBarItems()
        {
            try
            {
                this.sbiStatusCountLabel.Visibility = Visibility.Collapsed;
                this.sbiStatusCountText.Visibility = Visibility.Collapsed;

                this.sbiStatusFindColumnLabel.Visibility = Visibility.Collapsed;
                this.sbiStatusFindColumnText.Visibility = Visibility.Collapsed;

                this.sbiStatusFindRowLabel.Visibility = Visibility.Collapsed;
                this.sbiStatusFindRowText.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Adds the current text to the history, saves it, and rebinds the drop-down to the updated
        /// list. The text is captured before the rebind and reselected afterwards, so the box still
        /// shows what was searched. The box is enabled for the rebind and then returned to the
        /// state the caller left it in, which is disabled during a search.
        /// </summary>
        private void UpdateGridSearchHistory()
        {
            String currentText = null;
            Boolean isEnabled = false;

            try
            {
                this._gridSearchHistory.AddSearchText(this.cmbSearchFor.Text);
                this._gridSearchHistory.Save();

                currentText = this.cmbSearchFor.Text;

                isEnabled = this.cmbSearchFor.IsEnabled;
                this.cmbSearchFor.IsEnabled = true;

                this.cmbSearchFor.ItemsSource = this._gridSearchHistory.SearchTexts;
                this.cmbSearchFor.Items.Refresh();
                this.cmbSearchFor.SelectedValue = currentText;

                this.cmbSearchFor.IsEnabled = isEnabled;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (currentText != null)
                {
                    currentText = null;
                }
            }
        }

        /// <summary>
        /// Sets the buttons from the text and the search state. With non-blank text and no search
        /// running, Find Next, Highlight and Count are enabled, and so is Find Previous when it is
        /// visible and a position past column 0 is remembered. Otherwise they are disabled, and
        /// blank text also hides Find Previous. Passing IsOnSearch as true at the start of a search
        /// locks Cancel as well.
        /// </summary>
        private void VerifyAvailabilitySearchButtons(Boolean IsOnSearch = false)
        {
            try
            {
                if (this.cmbSearchFor.Text.Trim().Length > 0 && (!IsOnSearch))
                {
                    this.btnFindNext.IsEnabled = true;
                    this.btnHighlight.IsEnabled = true;
                    this.btnCount.IsEnabled = true;

                    // For example, after a match at row 3, column 2 this condition holds. At the
                    // initial 0, 0 it fails, and Previous keeps whatever enabled state it already
                    // had.
                    if (this.btnFindPrevious.IsVisible && this._currentColumnSearchPosition > 0 && this._currentRowSearchPosition > -1)
                    {
                        this.btnFindPrevious.IsEnabled = true;
                    }
                }
                else
                {
                    this.btnFindNext.IsEnabled = false;
                    this.btnHighlight.IsEnabled = false;
                    this.btnCount.IsEnabled = false;
                    if (this.btnFindPrevious.IsVisible)
                    {
                        this.btnFindPrevious.IsEnabled = false;
                    }

                    if (this.cmbSearchFor.Text.Trim().Length == 0 && this.btnFindPrevious.IsVisible)
                    {
                        // Hidden, unlike Collapsed, keeps the button's space in the layout while
                        // it is not shown.
                        this.btnFindPrevious.Visibility = Visibility.Hidden;
                        this.btnFindPrevious.IsEnabled = false;
                    }
                }

                // Once Previous is not visible, Find Next takes back the full 138 width and its
                // long caption, undoing the split made by OnFindNextClick.
                if (!this.btnFindPrevious.IsVisible)
                {
                    this.btnFindNext.Width = 138;
                    this.btnFindNext.Content = "Find Next";
                }

                // Cancel is locked only while a search runs; every other call enables it.
                if (IsOnSearch)
                {
                    this.btnCancel.IsEnabled = false;
                }
                else
                {
                    this.btnCancel.IsEnabled = true;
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
