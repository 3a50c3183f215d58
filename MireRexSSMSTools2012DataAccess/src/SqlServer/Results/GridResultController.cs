using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using EnvDTE80;
using Microsoft.SqlServer.Management.UI.Grid;
using Microsoft.SqlServer.Management.UI.VSIntegration;

namespace MireRex.SSMSTools2012.DataAccess.SqlServer.Results
{
    /// <summary>
    /// Works on the results grid of a script window: selection, search, headers, values, picture
    /// and the background colours that the add-in sets on cells, columns and rows. SSMS makes new
    /// grids each time the script runs, so the grid is looked up at each call: the editor control
    /// of the active document frame, its results control, its grid containers and their grids.
    /// Of several result sets, the grid that holds the focus is used, else the one last found
    /// with it while it is still shown (the modal search window takes the focus), else the first
    /// one. Indexes are in grid numbering: column 0 holds the row numbers and is never searched.
    /// The colours are drawn by the controller over the cells when the grid paints.
    /// </summary>
    public class GridResultController
    {
        #region Members Variables

        /// <summary>
        /// The colours set on each grid; a grid that SSMS drops takes its colours with it.
        /// </summary>
        private ConditionalWeakTable<GridControl, GridColors> _gridColors = new ConditionalWeakTable<GridControl, GridColors>();

        /// <summary>
        /// The grid last found with the focus.
        /// </summary>
        private GridControl _focusedGrid = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Makes the controller of the script window whose document is WindowName. The callers
        /// use the controller of the active window, whose grid SSMS gives through its script
        /// factory, so the DTE is not needed to reach it.
        /// </summary>
        public GridResultController(ref DTE2 Application, string WindowName)
        {
            this.WindowName = WindowName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the full name of the script window's document.
        /// </summary>
        public string WindowName { get; private set; }

        /// <summary>
        /// Gets the number of rows of the grid, 0 when there is none.
        /// </summary>
        public long RowCount
        {
            get
            {
                GridControl grid = this.GetGrid();
                return (grid == null) ? 0 : grid.GridStorage.NumRows();
            }
        }

        /// <summary>
        /// Gets the number of columns of the grid, the row-number column included.
        /// </summary>
        public int ColumnCount
        {
            get
            {
                GridControl grid = this.GetGrid();
                return (grid == null) ? 0 : grid.ColumnsNumber;
            }
        }

        #endregion

        #region Public Methods

        #region Selection

        /// <summary>
        /// Returns the first selected cell (the top left of the first selected block), or null.
        /// </summary>
        public GridResultSelectCell GetSelectedCell()
        {
            GridControl grid = this.GetGrid();

            if (grid == null || grid.SelectedCells.Count == 0)
            {
                return null;
            }
            return new GridResultSelectCell(grid.SelectedCells[0].Y, grid.SelectedCells[0].X);
        }

        /// <summary>
        /// Returns every cell of the selected blocks, or null when the window has no grid.
        /// </summary>
        public List<GridResultSelectCell> GetSelectedCells()
        {
            GridControl grid = this.GetGrid();
            List<GridResultSelectCell> cells = null;

            if (grid != null)
            {
                cells = new List<GridResultSelectCell>();
                foreach (BlockOfCells block in grid.SelectedCells)
                {
                    for (long row = block.Y; row <= block.Bottom; row++)
                    {
                        for (int column = block.X; column <= block.Right; column++)
                        {
                            cells.Add(new GridResultSelectCell(row, column));
                        }
                    }
                }
            }
            return cells;
        }

        /// <summary>
        /// Selects the cell alone, and scrolls it into view when EnsureVisible is true. Returns
        /// false when there is no grid or the cell is not in it.
        /// </summary>
        public bool SetSelectedCell(long Row, int Column, bool EnsureVisible)
        {
            GridControl grid = this.GetGrid();
            BlockOfCellsCollection cells = new BlockOfCellsCollection();

            if (grid == null || Row < 0 || Row >= grid.GridStorage.NumRows() || Column < 0 || Column >= grid.ColumnsNumber)
            {
                return false;
            }

            cells.Add(new BlockOfCells(Row, Column));
            grid.SelectedCells = cells;
            if (EnsureVisible)
            {
                grid.EnsureCellIsVisible(Row, Column);
            }
            return true;
        }

        #endregion

        #region Search

        // A cell matches when the text is found in its value. Normal searches the text as it is,
        // Extended first turns \n, \r, \t, \0, \\, \xHH and \uHHHH into their characters, Regex
        // takes the text as a regular expression. WholeWord wants no letter, digit or underscore
        // right before and after the match. "Next" and "previous" go from the cell after (or
        // before) the start cell in reading order, and do not wrap around. No match is ever in
        // column 0, so a start in column 0 is no position yet: a row or a column search takes
        // the selected cell's row or column from its start (next) or its end (previous), and the
        // grid search takes the grid from its first or its last cell.

        /// <summary>
        /// Counts the matching cells, of one column and/or one row when given.
        /// </summary>
        public long FindCount(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, int? Column = null, long? Row = null)
        {
            return this.FindAll(Text, Normal, Regex, Extended, MatchCase, WholeWord).LongCount(cell => (!Column.HasValue || cell.ColumnIndex == Column.Value) && (!Row.HasValue || cell.RowIndex == Row.Value));
        }

        /// <summary>
        /// Returns every matching cell in reading order (empty when there is no grid).
        /// </summary>
        public List<GridResultSelectCell> FindAll(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord)
        {
            GridControl grid = this.GetGrid();
            Regex expression = GridResultController.GetSearchExpression(Text, Regex, Extended, MatchCase, WholeWord);

            return (grid == null) ? new List<GridResultSelectCell>() : GridResultController.Walk(grid, 0, 0, 1, false, false).Where(cell => GridResultController.IsMatch(grid, expression, cell)).ToList();
        }

        public GridResultSelectCell FindNextInGrid(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, long Row, int Column)
        {
            return this.FindFirst(Text, Regex, Extended, MatchCase, WholeWord, Row, Column, 1, false, false);
        }

        public GridResultSelectCell FindPreviousInGrid(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, long Row, int Column)
        {
            return this.FindFirst(Text, Regex, Extended, MatchCase, WholeWord, Row, Column, -1, false, false);
        }

        public GridResultSelectCell FindNextInRow(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, long Row, int Column)
        {
            return this.FindFirst(Text, Regex, Extended, MatchCase, WholeWord, Row, Column, 1, true, false);
        }

        public GridResultSelectCell FindPreviousInRow(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, long Row, int Column)
        {
            return this.FindFirst(Text, Regex, Extended, MatchCase, WholeWord, Row, Column, -1, true, false);
        }

        public GridResultSelectCell FindNextInColumn(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, int Column, long Row)
        {
            return this.FindFirst(Text, Regex, Extended, MatchCase, WholeWord, Row, Column, 1, false, true);
        }

        public GridResultSelectCell FindPreviousInColumn(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, int Column, long Row)
        {
            return this.FindFirst(Text, Regex, Extended, MatchCase, WholeWord, Row, Column, -1, false, true);
        }

        #endregion

        #region Background Colors

        /// <summary>
        /// Colours the cells; when ClearOtherCells is true the cell colours set before are removed
        /// first. Returns false when there is no grid or no list of cells.
        /// </summary>
        public bool SetCellsBackground(List<GridResultSelectCell> Cells, Color Color, bool ClearOtherCells = false)
        {
            return Cells != null && this.ChangeColors(colors =>
            {
                if (ClearOtherCells)
                {
                    colors.Cells.Clear();
                }
                foreach (GridResultSelectCell cell in Cells)
                {
                    if (!colors.Cells.ContainsKey(cell.RowIndex))
                    {
                        colors.Cells[cell.RowIndex] = new Dictionary<int, Color>();
                    }
                    colors.Cells[cell.RowIndex][cell.ColumnIndex] = Color;
                }
            });
        }

        public bool SetColumnsBackground(int[] Columns, Color Color)
        {
            return this.ChangeColors(colors => Array.ForEach(Columns, column => colors.Columns[column] = Color));
        }

        public bool SetRowsBackground(long[] Rows, Color Color)
        {
            return this.ChangeColors(colors => Array.ForEach(Rows, row => colors.Rows[row] = Color));
        }

        /// <summary>
        /// Removes the colour from every cell that has it; cells with other colours keep theirs.
        /// </summary>
        public bool RemoveCellBackgraoundByColor(Color Color)
        {
            return this.ChangeColors(colors =>
            {
                foreach (long row in colors.Cells.Keys.ToList())
                {
                    GridResultController.RemoveByColor(colors.Cells[row], Color);
                    if (colors.Cells[row].Count == 0)
                    {
                        colors.Cells.Remove(row);
                    }
                }
            });
        }

        public bool RemoveColumnBackgraoundByColor(Color Color)
        {
            return this.ChangeColors(colors => GridResultController.RemoveByColor(colors.Columns, Color));
        }

        public bool RemoveRowBackgraoundByColor(Color Color)
        {
            return this.ChangeColors(colors => GridResultController.RemoveByColor(colors.Rows, Color));
        }

        /// <summary>
        /// Returns the cell colours: grid row, then grid column, to colour.
        /// </summary>
        public Dictionary<long, Dictionary<int, Color>> GetCellDefinedBackgroundColors()
        {
            return this.GetColors().Cells;
        }

        public Dictionary<int, Color> GetColumnDefinedBackgroundColors()
        {
            return this.GetColors().Columns;
        }

        public Dictionary<long, Color> GetRowDefinedBackgroundColors()
        {
            return this.GetColors().Rows;
        }

        #endregion

        #region Headers, Values and Picture

        /// <summary>
        /// Returns the headers of the data columns, without column 0 (the row numbers).
        /// </summary>
        public List<string> GetColumnHeaders()
        {
            GridControl grid = this.GetGrid();
            List<string> headers = new List<string>();

            for (int column = 1; grid != null && column < grid.ColumnsNumber; column++)
            {
                headers.Add(GridResultController.GetColumnHeader(grid, column));
            }
            return headers;
        }

        public string GetColumnHeader(int Column)
        {
            GridControl grid = this.GetGrid();
            return (grid == null) ? null : GridResultController.GetColumnHeader(grid, Column);
        }

        public string GetCellValue(long Row, int Column)
        {
            GridControl grid = this.GetGrid();
            return (grid == null) ? null : grid.GridStorage.GetCellDataAsString(Row, Column);
        }

        /// <summary>
        /// Returns a picture of the grid as it draws itself, or null when there is no grid.
        /// </summary>
        public Bitmap GetPrintScreen()
        {
            GridControl grid = this.GetGrid();
            Bitmap bitmap = null;

            if (grid != null)
            {
                bitmap = new Bitmap(grid.Width, grid.Height);
                grid.DrawToBitmap(bitmap, new Rectangle(0, 0, grid.Width, grid.Height));
            }
            return bitmap;
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Finds the grid of the active script window in SSMS: the script factory gives the
        /// editor control of the active document frame, whose private fields lead to the results
        /// control, its Results tab, the grid containers and their grids. Null when the active
        /// document is not a script window or it shows no grid.
        /// </summary>
        private GridControl GetGrid()
        {
            object scriptFactory = ServiceCache.ScriptFactory;
            object editorControl = null;
            List<GridControl> grids = new List<GridControl>();

            if (scriptFactory != null)
            {
                editorControl = scriptFactory.GetType().GetMethod("GetCurrentlyActiveFrameDocView", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(scriptFactory, new object[] { ServiceCache.VSMonitorSelection, false, null });
            }

            IEnumerable containers = GridResultController.GetPrivateField(GridResultController.GetPrivateField(GridResultController.GetPrivateField(editorControl, "m_sqlResultsControl"), "m_gridResultsPage"), "m_gridContainers") as IEnumerable;
            if (containers != null)
            {
                foreach (object container in containers)
                {
                    GridControl grid = GridResultController.GetPrivateField(container, "m_grid") as GridControl;
                    if (grid != null)
                    {
                        grids.Add(grid);
                    }
                }
            }
            this._focusedGrid = grids.FirstOrDefault(grid => grid.ContainsFocus) ?? grids.FirstOrDefault(grid => grid == this._focusedGrid);
            return this._focusedGrid ?? grids.FirstOrDefault();
        }

        private static object GetPrivateField(object Owner, string FieldName)
        {
            FieldInfo field = (Owner == null) ? null : Owner.GetType().GetField(FieldName, BindingFlags.Instance | BindingFlags.NonPublic);
            return (field == null) ? null : field.GetValue(Owner);
        }

        private static string GetColumnHeader(GridControl Grid, int Column)
        {
            string header = null;
            Bitmap bitmap = null;

            Grid.GetHeaderInfo(Column, out header, out bitmap);
            return header;
        }

        private GridColors GetColors()
        {
            GridControl grid = this.GetGrid();
            return (grid == null) ? new GridColors() : this._gridColors.GetValue(grid, GridResultController.CreateColors);
        }

        /// <summary>
        /// Makes the colours of a grid that the controller works on for the first time, and hooks
        /// the grid's painting to draw them.
        /// </summary>
        private static GridColors CreateColors(GridControl Grid)
        {
            GridColors colors = new GridColors();

            Grid.Paint += (sender, e) => GridResultController.PaintColors(Grid, colors, e.Graphics);
            return colors;
        }

        /// <summary>
        /// Fills the coloured columns, then rows, then cells over what the grid has drawn; the
        /// marker colours are half transparent, so the text stays readable.
        /// </summary>
        private static void PaintColors(GridControl Grid, GridColors Colors, Graphics Graphics)
        {
            long rows = Grid.GridStorage.NumRows();

            foreach (KeyValuePair<int, Color> column in Colors.Columns)
            {
                for (long row = 0; row < rows; row++)
                {
                    GridResultController.PaintCell(Grid, Graphics, row, column.Key, column.Value);
                }
            }
            foreach (KeyValuePair<long, Color> row in Colors.Rows)
            {
                for (int column = 1; column < Grid.ColumnsNumber; column++)
                {
                    GridResultController.PaintCell(Grid, Graphics, row.Key, column, row.Value);
                }
            }
            foreach (KeyValuePair<long, Dictionary<int, Color>> row in Colors.Cells)
            {
                foreach (KeyValuePair<int, Color> cell in row.Value)
                {
                    GridResultController.PaintCell(Grid, Graphics, row.Key, cell.Key, cell.Value);
                }
            }
        }

        private static void PaintCell(GridControl Grid, Graphics Graphics, long Row, int Column, Color Color)
        {
            using (SolidBrush brush = new SolidBrush(Color))
            {
                Graphics.FillRectangle(brush, Grid.GetCellRectangle(Row, Column));
            }
        }

        /// <summary>
        /// Changes the colours of the grid and asks it to repaint; false when there is no grid.
        /// </summary>
        private bool ChangeColors(Action<GridColors> Change)
        {
            GridControl grid = this.GetGrid();

            if (grid == null)
            {
                return false;
            }
            Change(this._gridColors.GetValue(grid, GridResultController.CreateColors));
            grid.Invalidate();
            return true;
        }

        private static void RemoveByColor<T>(Dictionary<T, Color> Colors, Color Color)
        {
            foreach (T key in Colors.Where(item => item.Value.ToArgb() == Color.ToArgb()).Select(item => item.Key).ToList())
            {
                Colors.Remove(key);
            }
        }

        private GridResultSelectCell FindFirst(string Text, bool IsRegex, bool Extended, bool MatchCase, bool WholeWord, long Row, int Column, int Step, bool InRow, bool InColumn)
        {
            GridControl grid = this.GetGrid();
            Regex expression = GridResultController.GetSearchExpression(Text, IsRegex, Extended, MatchCase, WholeWord);
            GridResultSelectCell selected = null;

            // No position yet: the start is set just outside the selected cell's row or column,
            // or the grid, on the side the search comes from (Walk does not yield the start).
            if (grid != null && Column == 0)
            {
                selected = this.GetSelectedCell();
                if (InRow)
                {
                    Row = selected.RowIndex;
                    Column = (Step > 0) ? 0 : grid.ColumnsNumber;
                }
                else
                {
                    Row = (Step > 0) ? -1 : grid.GridStorage.NumRows();
                    Column = InColumn ? selected.ColumnIndex : (Step > 0) ? grid.ColumnsNumber : 0;
                }
            }
            return (grid == null) ? null : GridResultController.Walk(grid, Row, Column, Step, InRow, InColumn).FirstOrDefault(cell => GridResultController.IsMatch(grid, expression, cell));
        }

        /// <summary>
        /// Yields the data cells after the start cell (Step 1) or before it (Step -1) in reading
        /// order, up to the grid's edge; only those of the start row or the start column when
        /// asked. The start cell itself is not yielded.
        /// </summary>
        private static IEnumerable<GridResultSelectCell> Walk(GridControl Grid, long Row, int Column, int Step, bool InRow, bool InColumn)
        {
            long rows = Grid.GridStorage.NumRows();
            int columns = Grid.ColumnsNumber;

            if (columns < 2 || (InColumn && (Column < 1 || Column >= columns)))
            {
                yield break;
            }

            while (true)
            {
                if (InColumn)
                {
                    Row += Step;
                }
                else
                {
                    Column += Step;
                    if (Column < 1 || Column >= columns)
                    {
                        if (InRow)
                        {
                            yield break;
                        }
                        Row += Step;
                        Column = (Step > 0) ? 1 : columns - 1;
                    }
                }

                if (Row < 0 || Row >= rows)
                {
                    yield break;
                }
                yield return new GridResultSelectCell(Row, Column);
            }
        }

        private static bool IsMatch(GridControl Grid, Regex Expression, GridResultSelectCell Cell)
        {
            return Expression.IsMatch(Grid.GridStorage.GetCellDataAsString(Cell.RowIndex, Cell.ColumnIndex) ?? String.Empty);
        }

        private static Regex GetSearchExpression(string Text, bool IsRegex, bool Extended, bool MatchCase, bool WholeWord)
        {
            string pattern = IsRegex ? Text : Regex.Escape(Extended ? GridResultController.UnescapeExtended(Text) : Text);

            if (WholeWord)
            {
                pattern = @"(?<!\w)(?:" + pattern + @")(?!\w)";
            }
            return new Regex(pattern, (MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase) | RegexOptions.CultureInvariant);
        }

        private static string UnescapeExtended(string Text)
        {
            return Regex.Replace(Text, @"\\(x[0-9A-Fa-f]{2}|u[0-9A-Fa-f]{4}|[nrt0\\])", match =>
            {
                switch (match.Groups[1].Value[0])
                {
                    case 'n': return "\n";
                    case 'r': return "\r";
                    case 't': return "\t";
                    case '0': return "\0";
                    case '\\': return "\\";
                    default: return ((char)Convert.ToInt32(match.Groups[1].Value.Substring(1), 16)).ToString();
                }
            });
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// The background colours of one grid, in grid numbering.
        /// </summary>
        private class GridColors
        {
            public Dictionary<long, Dictionary<int, Color>> Cells = new Dictionary<long, Dictionary<int, Color>>();
            public Dictionary<int, Color> Columns = new Dictionary<int, Color>();
            public Dictionary<long, Color> Rows = new Dictionary<long, Color>();
        }

        #endregion
    }
}
