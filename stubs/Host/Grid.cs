// Stand-in of the SSMS 2012 host: the results grid (Microsoft.SqlServer.GridControl.dll, not the
// product's code), with only the members the add-in calls. The real GridControl is a WinForms
// control; this one is a plain class, so that it works without a display. The members that only
// tests call (GridControl's constructor and Focus, the Bottom and Right setters of a block) are
// the points where a host or a test sets the grid up.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.SqlServer.Management.UI.Grid
{
    /// <summary>
    /// The data behind a grid, in grid numbering (column 0 is the row-number column).
    /// </summary>
    public interface IGridStorage
    {
        long NumRows();

        string GetCellDataAsString(long nRowIndex, int nColIndex);
    }

    /// <summary>
    /// A rectangle of selected cells, from (Y, X) to (Bottom, Right).
    /// </summary>
    public class BlockOfCells
    {
        public BlockOfCells(long nRowIndex, int nColIndex)
        {
            this.Y = nRowIndex;
            this.X = nColIndex;
            this.Bottom = nRowIndex;
            this.Right = nColIndex;
        }

        public long Y { get; private set; }

        public int X { get; private set; }

        public long Bottom { get; set; }

        public int Right { get; set; }
    }

    /// <summary>
    /// The selected blocks of a grid.
    /// </summary>
    public class BlockOfCellsCollection : Collection<BlockOfCells>
    {
    }

    /// <summary>
    /// A results grid: its storage, column headers, selection and focus.
    /// </summary>
    public class GridControl
    {
        private const int CELL_WIDTH = 100;
        private const int CELL_HEIGHT = 20;

        /// <summary>
        /// The grid that holds the keyboard focus, as the window system keeps one for all.
        /// </summary>
        private static GridControl _focusedGrid = null;

        private readonly string[] _columnHeaders;

        public GridControl(IGridStorage GridStorage, params string[] ColumnHeaders)
        {
            this.GridStorage = GridStorage;
            this._columnHeaders = ColumnHeaders;
            this.SelectedCells = new BlockOfCellsCollection();
            this.Width = ColumnHeaders.Length * CELL_WIDTH;
            this.Height = (int)(GridStorage.NumRows() + 1) * CELL_HEIGHT;
        }

        /// <summary>
        /// Raised after the grid has drawn itself, with the graphics it drew on.
        /// </summary>
        public event PaintEventHandler Paint;

        public IGridStorage GridStorage { get; private set; }

        public int ColumnsNumber
        {
            get { return this._columnHeaders.Length; }
        }

        public BlockOfCellsCollection SelectedCells { get; set; }

        public bool ContainsFocus
        {
            get { return GridControl._focusedGrid == this; }
        }

        public int Width { get; }

        public int Height { get; }

        public bool Focus()
        {
            GridControl._focusedGrid = this;
            return true;
        }

        public void GetHeaderInfo(int colIndex, out string headerText, out Bitmap headerBitmap)
        {
            headerText = this._columnHeaders[colIndex];
            headerBitmap = null;
        }

        /// <summary>
        /// Scrolls the cell into view; without a screen there is nothing to scroll, so it only
        /// tells whether the cell is in the grid.
        /// </summary>
        public bool EnsureCellIsVisible(long nRowIndex, int nColIndex)
        {
            return nRowIndex >= 0 && nRowIndex < this.GridStorage.NumRows() && nColIndex >= 0 && nColIndex < this.ColumnsNumber;
        }

        /// <summary>
        /// Returns the cell's place on the grid; row -1 is the header row.
        /// </summary>
        public Rectangle GetCellRectangle(long nRowIndex, int nColIndex)
        {
            return new Rectangle(nColIndex * CELL_WIDTH, (int)(nRowIndex + 1) * CELL_HEIGHT, CELL_WIDTH, CELL_HEIGHT);
        }

        /// <summary>
        /// Asks for a repaint; without a screen there is nothing to repaint.
        /// </summary>
        public void Invalidate()
        {
        }

        /// <summary>
        /// Draws the headers and the cells' text, in plain lines, into the bitmap, then raises
        /// Paint on it, as the real grid paints.
        /// </summary>
        public void DrawToBitmap(Bitmap bitmap, Rectangle targetBounds)
        {
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 8))
            {
                graphics.Clear(Color.White);
                graphics.TranslateTransform(targetBounds.X, targetBounds.Y);
                for (long row = -1; row < this.GridStorage.NumRows() && (row + 1) * CELL_HEIGHT < targetBounds.Height; row++)
                {
                    for (int column = 0; column < this.ColumnsNumber; column++)
                    {
                        Rectangle cell = this.GetCellRectangle(row, column);
                        graphics.DrawRectangle(Pens.Gray, cell);
                        graphics.DrawString(row < 0 ? this._columnHeaders[column] : this.GridStorage.GetCellDataAsString(row, column), font, Brushes.Black, cell);
                    }
                }
                if (this.Paint != null)
                {
                    this.Paint(this, new PaintEventArgs(graphics, new Rectangle(Point.Empty, targetBounds.Size)));
                }
            }
        }
    }
}
