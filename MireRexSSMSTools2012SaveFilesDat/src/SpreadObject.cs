using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace MireRex.SSMSTools2012.SaveFiles.Spreadsheet
{
    /// <summary>
    /// An Excel 2003 XML (SpreadsheetML) workbook of one sheet: the column headers, then one row
    /// per grid row, every value a String cell. Values come in sheet columns (grid column - 1);
    /// the colour setters take grid column numbers and move them to sheet columns themselves.
    /// Each added colour is one style, and a cell's background is its cell colour, else its row
    /// colour, else its column colour.
    /// </summary>
    public class SpreadObject : IDisposable
    {
        #region Private Variables

        private static readonly XNamespace _ss = "urn:schemas-microsoft-com:office:spreadsheet";
        private List<string> _columns = new List<string>();
        private List<string[]> _rows = new List<string[]>();
        private List<Color> _colors = new List<Color>();
        private Dictionary<long, Dictionary<int, Color>> _cellColors = new Dictionary<long, Dictionary<int, Color>>();
        private Dictionary<int, Color> _columnColors = new Dictionary<int, Color>();
        private Dictionary<long, Color> _rowColors = new Dictionary<long, Color>();

        #endregion

        #region Methods

        public void AddColumns(List<string> Columns)
        {
            this._columns.AddRange(Columns);
        }

        /// <summary>
        /// Adds an empty row with one value per column added so far.
        /// </summary>
        public void AddRow()
        {
            this._rows.Add(new string[this._columns.Count]);
        }

        /// <summary>
        /// Column is the sheet column: grid column - 1.
        /// </summary>
        public void SetRowValue(long Row, int Column, string Value)
        {
            this._rows[(int)Row][Column] = Value;
        }

        /// <summary>
        /// Adds the style of one background colour; a colour that was not added colours nothing.
        /// </summary>
        public void AddColor(Color Color)
        {
            this._colors.Add(Color);
        }

        /// <summary>
        /// Colors maps grid row to grid column to colour.
        /// </summary>
        public void SetCellBackgroundColors(Dictionary<long, Dictionary<int, Color>> Colors)
        {
            foreach (KeyValuePair<long, Dictionary<int, Color>> _row in Colors)
            {
                this._cellColors[_row.Key] = _row.Value.ToDictionary(item => item.Key - 1, item => item.Value);
            }
        }

        /// <summary>
        /// Colors maps grid column to colour.
        /// </summary>
        public void SetColumnBackgroundColors(Dictionary<int, Color> Colors)
        {
            this._columnColors = Colors.ToDictionary(item => item.Key - 1, item => item.Value);
        }

        /// <summary>
        /// Colors maps grid row to colour.
        /// </summary>
        public void SetRowBackgroundColors(Dictionary<long, Color> Colors)
        {
            this._rowColors = new Dictionary<long, Color>(Colors);
        }

        /// <summary>
        /// Returns the SpreadsheetML document.
        /// </summary>
        public override string ToString()
        {
            XElement _workbook = new XElement(SpreadObject._ss + "Workbook",
                new XAttribute(XNamespace.Xmlns + "ss", SpreadObject._ss),
                new XAttribute("xmlns", SpreadObject._ss),
                new XElement(SpreadObject._ss + "Styles",
                    this._colors.Select((item, index) => new XElement(SpreadObject._ss + "Style",
                        new XAttribute(SpreadObject._ss + "ID", "c" + index),
                        new XElement(SpreadObject._ss + "Interior",
                            new XAttribute(SpreadObject._ss + "Color", SpreadObject.ToExcelColor(item)),
                            new XAttribute(SpreadObject._ss + "Pattern", "Solid"))))),
                new XElement(SpreadObject._ss + "Worksheet",
                    new XAttribute(SpreadObject._ss + "Name", "Sheet1"),
                    new XElement(SpreadObject._ss + "Table",
                        new XElement(SpreadObject._ss + "Row", this._columns.Select(item => SpreadObject.CreateCell(item, null))),
                        this._rows.Select((row, rowIndex) => new XElement(SpreadObject._ss + "Row",
                            row.Select((value, column) => SpreadObject.CreateCell(value, this.GetStyleID(rowIndex, column))))))));

            return "<?xml version=\"1.0\"?>\r\n<?mso-application progid=\"Excel.Sheet\"?>\r\n" + _workbook.ToString();
        }

        public void Dispose()
        {
            this._columns.Clear();
            this._rows.Clear();
            this._colors.Clear();
            this._cellColors.Clear();
            this._columnColors.Clear();
            this._rowColors.Clear();
        }

        private static XElement CreateCell(string Value, string StyleID)
        {
            return new XElement(SpreadObject._ss + "Cell",
                (StyleID == null) ? null : new XAttribute(SpreadObject._ss + "StyleID", StyleID),
                new XElement(SpreadObject._ss + "Data", new XAttribute(SpreadObject._ss + "Type", "String"), Value ?? ""));
        }

        /// <summary>
        /// Returns the style of the cell's background (cell, else row, else column colour), or
        /// null when it has none.
        /// </summary>
        private string GetStyleID(long Row, int Column)
        {
            Dictionary<int, Color> _cells = null;
            Color _color = Color.Empty;
            int _index = -1;

            if ((this._cellColors.TryGetValue(Row, out _cells) && _cells.TryGetValue(Column, out _color))
                || this._rowColors.TryGetValue(Row, out _color)
                || this._columnColors.TryGetValue(Column, out _color))
            {
                _index = this._colors.FindIndex(item => item.ToArgb() == _color.ToArgb());
            }

            return (_index == -1) ? null : "c" + _index;
        }

        /// <summary>
        /// Excel has no transparency: a colour is written as it shows over white.
        /// </summary>
        private static string ToExcelColor(Color Value)
        {
            return String.Format("#{0:X2}{1:X2}{2:X2}",
                                 255 - (255 - Value.R) * Value.A / 255,
                                 255 - (255 - Value.G) * Value.A / 255,
                                 255 - (255 - Value.B) * Value.A / 255);
        }

        #endregion
    }
}
