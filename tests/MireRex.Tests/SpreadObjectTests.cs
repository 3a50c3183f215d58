using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using MireRex.SSMSTools2012.SaveFiles.Spreadsheet;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// Fills a SpreadObject as the Excel export does (values at grid column - 1, colour maps in
    /// grid numbering) and reads the SpreadsheetML back.
    /// </summary>
    public class SpreadObjectTests
    {
        private static readonly XNamespace Ss = "urn:schemas-microsoft-com:office:spreadsheet";

        [Fact]
        public void ExportPutsEachValueAndColourAtItsRowAndColumn()
        {
            Color red = Color.FromArgb(255, 255, 0, 0), green = Color.FromArgb(255, 0, 128, 0), blue = Color.FromArgb(255, 0, 0, 255);
            string[][] grid = { new[] { "a<&>", "b" }, new[] { "c", null }, new[] { "e", "f" } };
            XDocument document;

            using (var sheet = new SpreadObject())
            {
                sheet.AddColumns(new List<string> { "First", "Second" });
                for (long row = 0; row < grid.Length; row++)
                {
                    sheet.AddRow();
                    // Values take a zero-based column, hence column - 1.
                    for (int column = 1; column <= 2; column++) { sheet.SetRowValue(row, column - 1, grid[row][column - 1]); }
                }
                sheet.AddColor(red);
                sheet.AddColor(green);
                sheet.AddColor(blue);
                // Cell (0, 2) red; row 1 green, but its cell (1, 1) red; grid column 1 blue.
                sheet.SetCellBackgroundColors(new Dictionary<long, Dictionary<int, Color>> { { 0, new Dictionary<int, Color> { { 2, red } } }, { 1, new Dictionary<int, Color> { { 1, red } } } });
                sheet.SetColumnBackgroundColors(new Dictionary<int, Color> { { 1, blue } });
                sheet.SetRowBackgroundColors(new Dictionary<long, Color> { { 1, green } });
                // ToString is read before Dispose.
                document = XDocument.Parse(sheet.ToString());
            }

            Dictionary<string, string> styles = document.Descendants(Ss + "Style")
                .ToDictionary(item => (string)item.Attribute(Ss + "ID"), item => (string)item.Element(Ss + "Interior").Attribute(Ss + "Color"));
            List<XElement[]> rows = document.Descendants(Ss + "Row").Select(item => item.Elements(Ss + "Cell").ToArray()).ToList();
            // A null value is exported as an empty Data element.
            string[][] values = rows.Select(row => row.Select(cell => cell.Element(Ss + "Data").Value).ToArray()).ToArray();
            // The header row is skipped because it carries no colours.
            string[][] colours = rows.Skip(1).Select(row => row.Select(cell => (string)cell.Attribute(Ss + "StyleID"))
                                                                .Select(id => id == null ? null : styles[id]).ToArray()).ToArray();

            // "a<&>" coming back intact shows the markup characters are escaped.
            Assert.Equal(new[] { new[] { "First", "Second" }, new[] { "a<&>", "b" }, new[] { "c", "" }, new[] { "e", "f" } }, values);
            // Cell beats row, and row beats column. Row 1 gives red, then green. Row 2 has no
            // colour in its second cell.
            Assert.Equal(new[] { new[] { "#0000FF", "#FF0000" }, new[] { "#FF0000", "#008000" }, new[] { "#0000FF", null } }, colours);
        }
    }
}
