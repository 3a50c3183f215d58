namespace MireRex.SSMSTools2012.DataAccess.SqlServer.Results
{
    /// <summary>
    /// A cell of a results grid, in grid numbering (column 0 is the row-number column).
    /// </summary>
    public class GridResultSelectCell
    {
        public GridResultSelectCell(long RowIndex, int ColumnIndex)
        {
            this.RowIndex = RowIndex;
            this.ColumnIndex = ColumnIndex;
        }

        public long RowIndex { get; private set; }

        public int ColumnIndex { get; private set; }
    }
}
