/*
 * Exports the query result grid of the active document window to a JSON file or an Excel XML file,
 * or captures it as a PNG image to a file or the clipboard, and registers per-window controllers
 * when a window opens. Each export handler finds its GridResultController in the shared
 * _gridResultController list by matching WindowName against ActiveDocumentFullName;
 * OnWindowCreated is what adds those entries, so a window must have been registered before its
 * grid can be exported. File exports get their dialog from GetSaveFileDialog. Any exception in a
 * handler is shown in an error message box instead of propagating.
 */
using EnvDTE;
using EnvDTE80;
using MireRex.SSMSTools2012.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2012.Highlights;
using MireRex.SSMSTools2012.SaveFiles.Spreadsheet;
using MireRex.SSMSTools2012.Support;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Constants = MireRex.SSMSTools2012.Support.Constants;

namespace MireRex.SSMSTools2012.Menus
{
    public static partial class MenuController
    {
        /// <summary>
        /// Writes a JSON object of the form {"Columns": [headers], "Rows": [[cells], [cells],
        /// ...]}, with one inner array per grid row.
        /// </summary>
        private static void onClickExportToJSON(CommandBarButton cntrl, ref bool cancel)
        {
            SaveFileDialog sfd = null;
            DialogResult sfdr = DialogResult.Cancel;
            int index = 0;
            int columns = 0;
            long rows = 0;
            dynamic jObj = null;

            try
            {
                sfd = GetSaveFileDialog(new string[] { ("JSON File") }, new string[] { ("json") });
                sfdr = sfd.ShowDialog();

                // Yes is accepted alongside OK; any other result shows the cancelled message and
                // writes nothing.
                if ((sfdr == DialogResult.OK) || (sfdr == DialogResult.Yes))
                {
                    // EndsWith here is case-sensitive, so a chosen name of out.JSON becomes
                    // out.JSON.json.
                    if (!sfd.FileName.EndsWith(".json")) { sfd.FileName += ".json"; }
                    // Selects the grid belonging to the window that is active when the command
                    // runs.
                    index = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                    jObj = new JObject();
                    jObj["Columns"] = JArray.FromObject(_gridResultController[index].GetColumnHeaders());
                    rows = _gridResultController[index].RowCount;
                    columns = _gridResultController[index].ColumnCount;
                    jObj["Rows"] = new JArray();
                    // Each pass appends an empty inner array and then fills it, so the array just
                    // added sits at position row; the long row is converted to Int32 to index
                    // Rows.
                    for (long row = 0; row < rows; row++)
                    {
                        ((JArray)jObj["Rows"]).Add(new JArray());
                        // Grid column 0 is never exported: with ColumnCount 4, only cells from
                        // columns 1, 2 and 3 are written for each row.
                        for (int column = 1; column < columns; column++)
                        {
                            ((JArray)((JArray)jObj["Rows"])[Convert.ToInt32(row)]).Add((JToken)_gridResultController[index].GetCellValue(row, column));
                        }
                    }
                    // JObject.ToString produces indented JSON, and WriteAllText replaces any
                    // existing file at that path.
                    File.WriteAllText(sfd.FileName, jObj.ToString());
                    MessageBox.Show("JSON File creation finished.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else { MessageBox.Show("JSON File creation cancelled.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information); }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            finally
            {
                // The dialog is disposed whether the export succeeded, was cancelled or failed.
                if (sfd != null) { sfd.Dispose(); }

                GC.ReRegisterForFinalize(sfdr);
                GC.ReRegisterForFinalize(index);
                GC.ReRegisterForFinalize(columns);
                GC.ReRegisterForFinalize(rows);

                if (jObj != null) { GC.ReRegisterForFinalize(jObj); }
            }
        }

        /// <summary>
        /// Builds a SpreadObject with headers, cell values, a palette of highlight colors and the
        /// grid's defined background colors, then writes its string form as an .xml file.
        /// </summary>
        private static void onClickExportToExcel(CommandBarButton cntrl, ref bool cancel)
        {
            SpreadObject so = null;
            SaveFileDialog sfd = null;
            DialogResult sfdr = DialogResult.Cancel;
            int index = 0;
            int columns = 0;
            long rows = 0;

            try
            {
                sfd = GetSaveFileDialog(new string[] { ("Excel XML File") }, new string[] { ("xml") });
                sfdr = sfd.ShowDialog();

                if ((sfdr == DialogResult.OK) || (sfdr == DialogResult.Yes))
                {
                    if (!sfd.FileName.EndsWith(".xml")) { sfd.FileName += ".xml"; }
                    index = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                    so = new SpreadObject();
                    so.AddColumns(_gridResultController[index].GetColumnHeaders());
                    rows = _gridResultController[index].RowCount;
                    columns = _gridResultController[index].ColumnCount;
                    for (long row = 0; row < rows; row++)
                    {
                        // A row has to be added before SetRowValue is called with its index, so
                        // the row count and row indices stay in step.
                        so.AddRow();
                        for (int column = 1; column < columns; column++)
                        {
                            // Grid columns are shifted down by one because column 0 is skipped:
                            // grid column 1 goes to spreadsheet column 0, grid column 3 to
                            // spreadsheet column 2.
                            so.SetRowValue(row, (column - 1), _gridResultController[index].GetCellValue(row, column));
                        }
                    }
                    // Eleven colors are registered in a fixed order, the selection highlight
                    // followed by style markers one to ten, and all of them before any background
                    // colors are applied.
                    so.AddColor(Constants.HIGHLIGHT_CONFIGURATION.SelectionHighlightColor);
                    so.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor);
                    so.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor);
                    so.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor);
                    so.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor);
                    so.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor);
                    so.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor);
                    so.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor);
                    so.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor);
                    so.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor);
                    so.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor);
                    // Background colors defined on individual cells, whole columns and whole rows
                    // are passed on as three separate sets.
                    so.SetCellBackgroundColors(_gridResultController[index].GetCellDefinedBackgroundColors());
                    so.SetColumnBackgroundColors(_gridResultController[index].GetColumnDefinedBackgroundColors());
                    so.SetRowBackgroundColors(_gridResultController[index].GetRowDefinedBackgroundColors());
                    File.WriteAllText(sfd.FileName, so.ToString());
                    MessageBox.Show("Excel XML File creation finished.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else { MessageBox.Show("Excel XML File creation cancelled.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information); }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            finally
            {
                if (sfd != null) { sfd.Dispose(); }

                GC.ReRegisterForFinalize(sfdr);
                GC.ReRegisterForFinalize(index);
                GC.ReRegisterForFinalize(columns);
                GC.ReRegisterForFinalize(rows);

                // Unlike the JSON handler, the built document object is disposed here as well as
                // the dialog.
                if (so != null) { so.Dispose(); }
            }
        }

        /// <summary>
        /// The bitmap is captured before the dialog opens, so the image shows the grid as it was
        /// when the command ran.
        /// </summary>
        private static void onCaptureImageToFile(CommandBarButton cntrl, ref bool cancel)
        {
            SaveFileDialog sfd = null;
            DialogResult sfdr = DialogResult.Cancel;
            int index = 0;
            Bitmap bmp = null;

            try
            {
                index = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                bmp = _gridResultController[index].GetPrintScreen();

                sfd = GetSaveFileDialog(new string[] { ("PNG File") }, new string[] { ("png") });
                sfdr = sfd.ShowDialog();

                if ((sfdr == DialogResult.OK) || (sfdr == DialogResult.Yes))
                {
                    if (!sfd.FileName.EndsWith(".png")) { sfd.FileName += ".png"; }
                    // A null capture is only reported after the user has chosen a file, and no
                    // file is written in that case.
                    if (bmp != null)
                    {
                        bmp.Save(sfd.FileName, ImageFormat.Png);
                        MessageBox.Show("PNG File creation finished.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else { MessageBox.Show("PNG File creation failed.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information); }
                }
                else { MessageBox.Show("PNG File creation cancelled.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information); }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            finally
            {
                if (sfd != null) { sfd.Dispose(); }

                GC.ReRegisterForFinalize(sfdr);
                GC.ReRegisterForFinalize(index);
            }
        }

        /// <summary>
        /// Same capture as the file version, but the bitmap goes straight to the clipboard with no
        /// dialog.
        /// </summary>
        private static void onCaptureImageToClipboard(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;
            Bitmap bmp = null;

            try
            {
                index = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                bmp = _gridResultController[index].GetPrintScreen();
                if (bmp != null)
                {
                    Clipboard.SetImage(bmp);
                    MessageBox.Show("Image Capture process finished.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else { MessageBox.Show("Image Capture process failed.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information); }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            finally
            {
                GC.ReRegisterForFinalize(index);
            }
        }

        /// <summary>
        /// Adds one HighlightController and one GridResultController for the new window, both
        /// created from the window's document full name.
        /// </summary>
        public static void OnWindowCreated(Window Window)
        {
            // Any exception here is discarded; entries added before the failing step remain in
            // their lists.
            try
            {
                _highlightControllers.Add(new HighlightController(_package, ref _applicationObject, Window.Document.FullName));
                // Count - 1 addresses the highlight controller added just above, so its close
                // event reaches OnWindowClosed.
                _highlightControllers[_highlightControllers.Count - 1].WPFWindowClosed += OnWindowClosed;
                _gridResultController.Add(new GridResultController(ref _applicationObject, Window.Document.FullName));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Builds a save dialog whose filter has one entry per description and extension pair,
        /// opening on the desktop.
        /// </summary>
        private static SaveFileDialog GetSaveFileDialog(String[] FileDescriptions, String[] FileExtensions)
        {
            SaveFileDialog sfd = null;
            StringBuilder sb = null;

            try
            {
                if ((FileDescriptions != null) && (FileExtensions != null))
                {
                    // Returns null unless both arrays are non-empty and of equal length.
                    if ((FileDescriptions.Length > 0) && (FileExtensions.Length > 0) && (FileDescriptions.Length == FileExtensions.Length))
                    {
                        sb = new StringBuilder();
                        for (int index = 0; index < FileDescriptions.Length; index++)
                        {
                            if (sb.Length > 0) { sb.Append("|"); }
                            // For "JSON File" and "json" this adds "JSON File (*.json)|*.json";
                            // further pairs are joined with a "|" separator.
                            sb.AppendFormat("{0} (*.{1})|*.{1}", FileDescriptions[index], FileExtensions[index].ToLower());
                        }

                        sfd = new SaveFileDialog();
                        sfd.Filter = sb.ToString();
                        sfd.Title = "Select the Location";
                        sfd.InitialDirectory = Constants.DesktopPath;
                        // The suggested name uses the first extension as given, not lower-cased,
                        // so extension "json" gives File.json on the desktop.
                        sfd.FileName = Path.Combine(Constants.DesktopPath, String.Format("File.{0}", FileExtensions[0]));
                    }
                }
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                if (sb != null) { GC.ReRegisterForFinalize(sb); }
            }

            return sfd;
        }
    }
}
