/*
 * Drives GridResultController against GridControl objects nested the way SSMS nests them. The
 * document frame's view is a SqlScriptEditorControl holding a SQLResultsControl, then a
 * GridResultsTabPageControl, then one ResultSetAndGridContainer per grid. ShowScriptWindow
 * installs that frame as ServiceCache.VSMonitorSelection along with a new ScriptFactory, and the
 * controller reaches the grids through them. The tests cover searching in reading order, within a
 * row and within a column; match counts under each mode and option; colour maps kept per grid and
 * their rendering into a bitmap; and the focus rule that picks which grid is worked on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EnvDTE80;
using Microsoft.SqlServer.Management.UI.Grid;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.VisualStudio.Shell.Interop;
using MireRex.SSMSTools2012.DataAccess.SqlServer.Results;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// Runs the results-grid controller over stand-in grids placed where SSMS keeps them: the
    /// editor control of the active document frame, its results control and grid containers.
    /// </summary>
    [Collection("ServiceCache")]
    public class GridResultControllerTests
    {
        /// <summary>
        /// A result set; column 0 shows the row numbers, as SSMS does.
        /// </summary>
        private class Storage : IGridStorage
        {
            /// <summary>
            /// Data rows only, without the row-number column, so element 0 of each inner array is
            /// grid column 1.
            /// </summary>
            private readonly string[][] _rows;

            public Storage(params string[][] Rows)
            {
                this._rows = Rows;
            }

            public long NumRows()
            {
                return this._rows.Length;
            }

            public string GetCellDataAsString(long nRowIndex, int nColIndex)
            {
                // Column 0 is computed as the 1-based row number, so row index 3 shows "4"; data
                // column n reads element n - 1 of the row.
                return (nColIndex == 0) ? (nRowIndex + 1).ToString() : this._rows[nRowIndex][nColIndex - 1];
            }
        }

        /// <summary>
        /// The shell's selection service with the active document frame, whose view is DocView.
        /// </summary>
        private class ActiveDocumentFrame : IVsMonitorSelection, IVsWindowFrame
        {
            /// <summary>
            /// GetProperty returns this for VSFPROPID_DocView; ShowScriptWindow replaces it to
            /// switch the active script window.
            /// </summary>
            public object DocView;

            /// <summary>
            /// Any element id yields this object, so the frame the controller asks the selection
            /// service for is this same instance.
            /// </summary>
            public int GetCurrentElementValue(uint elementid, out object pvarValue) { pvarValue = this; return 0; }
            /// <summary>
            /// Only DocView has a value; every other property id yields null, with a return code of
            /// 0.
            /// </summary>
            public int GetProperty(int propid, out object pvar) { pvar = (propid == (int)__VSFPROPID.VSFPROPID_DocView) ? this.DocView : null; return 0; }
            /// <summary>
            /// The remaining members throw NotImplementedException, so a call to any of them from
            /// the controller fails the test.
            /// </summary>
            public int GetCurrentSelection(out IntPtr ppHier, out uint pitemid, out IVsMultiItemSelect ppMIS, out IntPtr ppSC) { throw new NotImplementedException(); }
            public int AdviseSelectionEvents(IVsSelectionEvents pSink, out uint pdwCookie) { throw new NotImplementedException(); }
            public int UnadviseSelectionEvents(uint dwCookie) { throw new NotImplementedException(); }
            public int GetCmdUIContextCookie(ref Guid rguidCmdUI, out uint pdwCmdUICookie) { throw new NotImplementedException(); }
            public int IsCmdUIContextActive(uint dwCmdUICookie, out int pfActive) { throw new NotImplementedException(); }
            public int SetCmdUIContext(uint dwCmdUICookie, int fActive) { throw new NotImplementedException(); }
            public int Show() { throw new NotImplementedException(); }
            public int Hide() { throw new NotImplementedException(); }
            public int IsVisible() { throw new NotImplementedException(); }
            public int ShowNoActivate() { throw new NotImplementedException(); }
            public int CloseFrame(uint grfSaveOptions) { throw new NotImplementedException(); }
            public int SetFramePos(VSSETFRAMEPOS dwSFP, ref Guid rguidRelativeTo, int x, int y, int cx, int cy) { throw new NotImplementedException(); }
            public int GetFramePos(VSSETFRAMEPOS[] pdwSFP, out Guid pguidRelativeTo, out int px, out int py, out int pcx, out int pcy) { throw new NotImplementedException(); }
            public int SetProperty(int propid, object var) { throw new NotImplementedException(); }
            public int GetGuidProperty(int propid, out Guid pguid) { throw new NotImplementedException(); }
            public int SetGuidProperty(int propid, ref Guid rguid) { throw new NotImplementedException(); }
            public int QueryViewInterface(ref Guid riid, out IntPtr ppv) { throw new NotImplementedException(); }
            public int IsOnScreen(out int pfOnScreen) { throw new NotImplementedException(); }
        }

        private readonly ActiveDocumentFrame _frame = new ActiveDocumentFrame();

        /// <summary>
        /// The grid has columns 1 Id, 2 Name and 3 Note, and four headers for four columns, so ""
        /// heads the row-number column. "apple" appears in both cases and inside longer words; row
        /// 1 has a literal "NULL" note and row 2 a note with a real tab character.
        /// </summary>
        private readonly GridControl _orders = new GridControl(new Storage(
            new[] { "1", "Apple", "apple pie" },
            new[] { "2", "Pineapple", "NULL" },
            new[] { "3", "apple", "Tab\there" },
            new[] { "12", "Apples", "an apple" }), "", "Id", "Name", "Note");

        /// <summary>
        /// A second result set with one row and one column, used to check that only the grid with
        /// the focus is worked on.
        /// </summary>
        private readonly GridControl _totals = new GridControl(new Storage(new[] { "4" }), "", "Total");

        /// <summary>
        /// Makes the script window with these result grids the active document, as SSMS does once
        /// its script has run, and returns the window's controller as the package makes it.
        /// </summary>
        private GridResultController ShowScriptWindow(params GridControl[] Grids)
        {
            // The controller takes the DTE by ref and is given null here; the grids are reached
            // through the frame placed on ServiceCache below.
            DTE2 application = null;

            // Each call builds a new view around the given grids, so the previous window's grids
            // drop out; with no grids the results tab has no containers.
            this._frame.DocView = new SqlScriptEditorControl(new SQLResultsControl(new GridResultsTabPageControl(Grids.Select(grid => new ResultSetAndGridContainer(grid)).ToArray())));
            ServiceCache.ScriptFactory = new ScriptFactory();
            ServiceCache.VSMonitorSelection = this._frame;
            return new GridResultController(ref application, @"C:\Scripts\Orders.sql");
        }

        /// <summary>
        /// Turns a found cell into {row, column} for comparison and keeps null, so "not found"
        /// stays visible in the asserts.
        /// </summary>
        private static long[] Cell(GridResultSelectCell Cell)
        {
            return (Cell == null) ? null : new long[] { Cell.RowIndex, Cell.ColumnIndex };
        }

        [Fact]
        public void FindNextAndPreviousGoInReadingOrderFromTheStartCellWithoutWrapping()
        {
            GridResultController controller = this.ShowScriptWindow(this._orders);
            List<long[]> found = new List<long[]>();

            // A new search starts at row 0, column 0, which is no position yet: the row-number
            // column is never searched.
            for (GridResultSelectCell cell = controller.FindNextInGrid("apple", true, false, false, false, false, 0, 0); cell != null; cell = controller.FindNextInGrid("apple", true, false, false, false, false, cell.RowIndex, cell.ColumnIndex))
            {
                found.Add(Cell(cell));
            }
            // A case-insensitive search goes row by row, left to right: Name and Note of row 0,
            // Name of row 1 (Pineapple), Name of row 2, then Name and Note of row 3. "NULL" and
            // the tab note do not match, and after (3,3) the loop ends because the search does not
            // wrap.
            Assert.Equal(new[] { new long[] { 0, 2 }, new long[] { 0, 3 }, new long[] { 1, 2 }, new long[] { 2, 2 }, new long[] { 3, 2 }, new long[] { 3, 3 } }, found);
            // From (3,2) the previous match is (2,2), and from (1,2) it is (0,3). From (0,2)
            // nothing earlier matches, because (0,1) holds "1" and column 0 is not searched. From
            // (0,0) the search starts as new, from the end, and gives the last match, (3,3).
            Assert.Equal(new long[] { 2, 2 }, Cell(controller.FindPreviousInGrid("apple", true, false, false, false, false, 3, 2)));
            Assert.Equal(new long[] { 0, 3 }, Cell(controller.FindPreviousInGrid("apple", true, false, false, false, false, 1, 2)));
            Assert.Null(controller.FindPreviousInGrid("apple", true, false, false, false, false, 0, 2));
            Assert.Equal(new long[] { 3, 3 }, Cell(controller.FindPreviousInGrid("apple", true, false, false, false, false, 0, 0)));

            // In a row or a column, a new search takes the selected cell's.
            Assert.True(controller.SetSelectedCell(3, 3, false));
            // With (3,3) selected, a new row search uses row 3 and gives its first match, (3,2). A
            // new column search uses column 3: next gives its first match, (0,3), and previous
            // gives its last, (3,3).
            Assert.Equal(new long[] { 3, 2 }, Cell(controller.FindNextInRow("apple", true, false, false, false, false, 0, 0)));
            Assert.Equal(new long[] { 0, 3 }, Cell(controller.FindNextInColumn("apple", true, false, false, false, false, 0, 0)));
            Assert.Equal(new long[] { 3, 3 }, Cell(controller.FindPreviousInColumn("apple", true, false, false, false, false, 0, 0)));
            // From a given cell only that row is searched: after (3,2) the next match is (3,3),
            // and after (3,3) there is none. Row 1 has no "pie" even though row 0 does. Previous
            // from (3,3) is (3,2), and from (3,2) it is null, since (3,1) holds "12".
            Assert.Equal(new long[] { 3, 3 }, Cell(controller.FindNextInRow("apple", true, false, false, false, false, 3, 2)));
            Assert.Null(controller.FindNextInRow("apple", true, false, false, false, false, 3, 3));
            Assert.Null(controller.FindNextInRow("pie", true, false, false, false, false, 1, 1));
            Assert.Equal(new long[] { 3, 2 }, Cell(controller.FindPreviousInRow("apple", true, false, false, false, false, 3, 3)));
            Assert.Null(controller.FindPreviousInRow("apple", true, false, false, false, false, 3, 2));

            // For column searches the two position arguments are read as column, then row. (2,0)
            // means column 2 from row 0, so the next match is Pineapple at (1,2). (3,0) skips the
            // NULL and tab notes to reach (3,3). (2,3) starts at the last row, so null. Previous
            // from column 3, row 3 gives (0,3), and previous from column 2, row 0 gives null.
            Assert.Equal(new long[] { 1, 2 }, Cell(controller.FindNextInColumn("apple", true, false, false, false, false, 2, 0)));
            Assert.Equal(new long[] { 3, 3 }, Cell(controller.FindNextInColumn("apple", true, false, false, false, false, 3, 0)));
            Assert.Null(controller.FindNextInColumn("apple", true, false, false, false, false, 2, 3));
            Assert.Equal(new long[] { 0, 3 }, Cell(controller.FindPreviousInColumn("apple", true, false, false, false, false, 3, 3)));
            Assert.Null(controller.FindPreviousInColumn("apple", true, false, false, false, false, 2, 0));
        }

        /// <summary>
        /// Counts traced over the grid: normal mode finds 6. MatchCase drops Apple and Apples,
        /// leaving 4. WholeWord drops Pineapple and Apples, leaving 4. Row 3 alone holds 2, and so
        /// does column 3 alone. "pp.e" matches nothing literally but 6 as a regex, and "appl." as a
        /// whole-word regex finds 4. Extended mode reads \t as a tab, matching "Tab\there" once,
        /// and reads \x41 as "A", which with MatchCase finds Apple and Apples.
        /// </summary>
        [Theory]
        [InlineData("apple", true, false, false, false, false, null, null, 6)]
        [InlineData("apple", true, false, false, true, false, null, null, 4)]
        [InlineData("apple", true, false, false, false, true, null, null, 4)]
        [InlineData("apple", true, false, false, false, false, null, 3L, 2)]
        [InlineData("apple", true, false, false, false, false, 3, null, 2)]
        [InlineData("pp.e", true, false, false, false, false, null, null, 0)]
        [InlineData("pp.e", false, true, false, false, false, null, null, 6)]
        [InlineData("appl.", false, true, false, false, true, null, null, 4)]
        [InlineData(@"b\there", false, false, true, false, false, null, null, 1)]
        [InlineData(@"\x41pple", false, false, true, true, false, null, null, 2)]
        public void FindCountFollowsTheModeTheOptionsAndTheScope(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, int? Column, long? Row, long Expected)
        {
            GridResultController controller = this.ShowScriptWindow(this._orders);

            Assert.Equal(Expected, controller.FindCount(Text, Normal, Regex, Extended, MatchCase, WholeWord, Column, Row));
        }

        [Fact]
        public void ColourMapsAreKeptForEachGridInGridNumberingAndRemovedByColour()
        {
            GridResultController controller = this.ShowScriptWindow(this._orders, this._totals);
            // BlockOfCells(1, 2) starts at row 1, column 2; with Bottom 2 and Right 3 it covers a
            // 2x2 block, which GetSelectedCells lists cell by cell, row by row.
            BlockOfCells block = new BlockOfCells(1, 2);
            block.Bottom = 2;
            block.Right = 3;
            this._orders.SelectedCells.Add(block);

            List<GridResultSelectCell> selected = controller.GetSelectedCells();
            Assert.Equal(new[] { new long[] { 1, 2 }, new long[] { 1, 3 }, new long[] { 2, 2 }, new long[] { 2, 3 } }, selected.Select(Cell));
            // The four selected cells turn red and (0,1) turns green; columns 2 and 3 turn blue
            // and row 3 turns red, each colour going to its own map.
            Assert.True(controller.SetCellsBackground(selected, Color.Red, false));
            Assert.True(controller.SetCellsBackground(new List<GridResultSelectCell> { new GridResultSelectCell(0, 1) }, Color.Green));
            Assert.True(controller.SetColumnsBackground(selected.Select(cell => cell.ColumnIndex).Distinct().ToArray(), Color.Blue));
            Assert.True(controller.SetRowsBackground(new long[] { 3 }, Color.Red));

            // Color.FromArgb(255, 0, 0) is not Equal to the named Color.Red, yet the four red
            // cells go, so removal matches them anyway; the red row stays because it sits in the
            // row map, not the cell map.
            Assert.True(controller.RemoveCellBackgraoundByColor(Color.FromArgb(255, 0, 0)));
            // The one remaining cell entry is keyed 0 and then 1, which matches the green cell at
            // (0,1).
            Assert.Equal(Color.Green, controller.GetCellDefinedBackgroundColors().Single().Value.Single().Value);
            Assert.Equal(1, controller.GetCellDefinedBackgroundColors().Single().Value.Single().Key);
            Assert.Equal(new Dictionary<int, Color> { { 2, Color.Blue }, { 3, Color.Blue } }, controller.GetColumnDefinedBackgroundColors());
            Assert.Equal(new Dictionary<long, Color> { { 3, Color.Red } }, controller.GetRowDefinedBackgroundColors());

            // The grid with the focus is the one worked on; the other keeps its colours.
            this._totals.Focus();
            // The totals grid now has the focus and has no column colours of its own.
            Assert.Empty(controller.GetColumnDefinedBackgroundColors());
            Assert.True(controller.SetCellsBackground(new List<GridResultSelectCell> { new GridResultSelectCell(0, 1) }, Color.Blue, true));
            this._orders.Focus();
            // Column and row removal on the orders grid clears only those maps; its green cell
            // stays, and the totals grid keeps the blue cell set while it had the focus.
            Assert.True(controller.RemoveColumnBackgraoundByColor(Color.Blue));
            Assert.True(controller.RemoveRowBackgraoundByColor(Color.Red));
            Assert.Empty(controller.GetColumnDefinedBackgroundColors());
            Assert.Empty(controller.GetRowDefinedBackgroundColors());
            Assert.Equal(Color.Green, controller.GetCellDefinedBackgroundColors()[0][1]);
            this._totals.Focus();
            Assert.Equal(Color.Blue, controller.GetCellDefinedBackgroundColors()[0][1]);
        }

        [Fact]
        public void TheGridThatHadTheFocusWhenTheSearchWindowOpenedIsSearched()
        {
            GridResultController controller = this.ShowScriptWindow(this._orders, this._totals);

            // GetSelectedCell is called while the totals grid has the focus. Orders holds no "4"
            // outside its unsearched row-number column, so a count of 1 shows that totals, not the
            // newly focused grid, was searched.
            this._totals.Focus();
            controller.GetSelectedCell();
            // The modal search window takes the focus from the grids.
            new GridControl(new Storage()).Focus();
            Assert.Equal(1, controller.FindCount("4", true, false, false, false, false));
        }

        [Fact]
        public void ColoursShowAtTheirPlacesInThePictureOfTheGrid()
        {
            GridResultController controller = this.ShowScriptWindow(this._orders);

            Assert.True(controller.SetCellsBackground(new List<GridResultSelectCell> { new GridResultSelectCell(0, 1) }, Color.Green));
            Assert.True(controller.SetCellsBackground(new List<GridResultSelectCell> { new GridResultSelectCell(1, 1) }, Color.Yellow));
            Assert.True(controller.SetColumnsBackground(new[] { 3 }, Color.Blue));
            Assert.True(controller.SetRowsBackground(new long[] { 2 }, Color.Red));
            Assert.True(controller.RemoveCellBackgraoundByColor(Color.Yellow));
            // GetPrintScreen returns a Bitmap that the caller disposes.
            using (Bitmap picture = controller.GetPrintScreen())
            {
                // A point of the cell that its text leaves blank.
                Func<long, int, int> colour = (row, column) => picture.GetPixel(this._orders.GetCellRectangle(row, column).Right - 5, this._orders.GetCellRectangle(row, column).Bottom - 5).ToArgb();

                // Each point shows one source: a cell colour at (0,1), the column 3 colour at
                // (0,3) and the row 2 colour at (2,1). (1,1) is white because its yellow was
                // removed and neither row 1 nor column 1 has a colour.
                Assert.Equal(Color.Green.ToArgb(), colour(0, 1));
                Assert.Equal(Color.Blue.ToArgb(), colour(0, 3));
                Assert.Equal(Color.Red.ToArgb(), colour(2, 1));
                Assert.Equal(Color.White.ToArgb(), colour(1, 1));
            }
        }

        [Fact]
        public void SelectionStaysInTheGridAndNeedsTheWindowsGrid()
        {
            GridResultController controller = this.ShowScriptWindow(this._orders);

            // A grid with no selection gives null; after (3,2) is selected it reads back, while
            // row 4 lies past the last row (index 3) and is refused with false.
            Assert.Null(controller.GetSelectedCell());
            Assert.True(controller.SetSelectedCell(3, 2, true));
            Assert.Equal(new long[] { 3, 2 }, Cell(controller.GetSelectedCell()));
            Assert.False(controller.SetSelectedCell(4, 1, true));

            // A script window whose results are not shown yet has no grid.
            controller = this.ShowScriptWindow();
            // Without a grid, GetSelectedCells gives null, setting colours gives false even for a
            // null list, headers come back empty rather than null, the picture is null and the
            // count is 0.
            Assert.Null(controller.GetSelectedCells());
            Assert.False(controller.SetCellsBackground(null, Color.Red, false));
            Assert.Empty(controller.GetColumnHeaders());
            Assert.Null(controller.GetPrintScreen());
            Assert.Equal(0, controller.FindCount("apple", true, false, false, false, false));
        }
    }
}
