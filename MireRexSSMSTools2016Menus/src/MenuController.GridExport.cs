/*
 * Implements the query-result export and capture menu commands. It also registers per-window
 * controllers when a query window opens. Each export handler finds the grid result controller
 * whose WindowName matches the active document, then reads its headers, cells, colours or
 * screenshot. It writes them to a JSON file, an Excel XML file, a PNG file or the clipboard.
 * OnWindowCreated must have added that window's controller before any handler runs. The file
 * exports get their dialog from GetSaveFileDialog, and every handler reports success, cancellation
 * or any exception in a message box.
 */
using EnvDTE;
using EnvDTE80;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text.Editor;
using MireRex.SSMSTools2016.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2016.Support;
using Newtonsoft.Json.Linq;
using MireRex.SSMSTools2016.SaveFiles.Spreadsheet;
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Constants = MireRex.SSMSTools2016.Support.Constants;

namespace MireRex.SSMSTools2016.Menus
{
    //
    // Class: MenuController.cs
    // Description: Creates a menu items in menu bar and defines its according functionality
    //
    public static partial class MenuController
    {
        #region Events

        /// <summary>
        /// Activates the export to JSON feature
        /// </summary>
        /// <param name="cntrl">Pointer to the command bar</param>
        /// <param name="cancel">Provides the ability to cancel this query operation</param>
        private static void onClickExportToJSON(CommandBarButton cntrl, ref bool cancel)
        {
            // Declared outside the try so the finally block can dispose the dialog and reach these
            // values even when an exception leaves the export partway done.
            SaveFileDialog dialog = null;
            DialogResult resultDialog = DialogResult.Cancel;
            Int32 resultIndex = 0;
            Int32 columnCount = 0;
            Int64 rowCount = 0;
            dynamic json = null;

            try
            {
                #region Retrieve and Evaluate Data

                dialog = GetSaveFileDialog(new string[1] { "JSON File" }, new string[1] { "json" });
                resultDialog = dialog.ShowDialog();

                // Only OK or Yes proceeds to export; any other dialog result, such as Cancel,
                // falls to the cancellation message.
                if (resultDialog == DialogResult.OK || resultDialog == DialogResult.Yes)
                {
                    #region Add correct JSON file type

                    // The check is case-sensitive, so a name like "data.JSON" becomes
                    // "data.JSON.json".
                    if (!dialog.FileName.EndsWith(".json"))
                    {
                        dialog.FileName = dialog.FileName + ".json";
                    }

                    #endregion

                    #region Retrieve Active Query Result

                    // Pairs the active editor window with its grid result controller through the
                    // name stored when OnWindowCreated built that controller.
                    resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                    #endregion

                    #region Export to JSON String

                    // The output has two properties: "Columns" holds the header array, and "Rows"
                    // holds one inner array of cell values per grid row.
                    json = new JObject();
                    json["Columns"] = JArray.FromObject(_gridResultController[resultIndex].GetColumnHeaders());
                    
                    rowCount = _gridResultController[resultIndex].RowCount;
                    columnCount = _gridResultController[resultIndex].ColumnCount;

                    json["Rows"] = new JArray();

                    // The row counter is Int64, but each row array is looked up through
                    // Convert.ToInt32, which throws OverflowException above Int32.MaxValue; the
                    // catch block would then report it.
                    for (Int64 row = 0; row < rowCount; row++)
                    {
                        ((JArray)json["Rows"]).Add(new JArray());

                        // Column 0 is never written. With a ColumnCount of 4, only columns 1, 2
                        // and 3 go into each row array.
                        for (Int32 column = 1; column < columnCount; column++)
                        {
                            ((JArray)((JArray)json["Rows"])[Convert.ToInt32(row)]).Add(_gridResultController[resultIndex].GetCellValue(row, column));
                        }
                    }

                    // Serialises the whole object tree at once and overwrites any existing file at
                    // the chosen path.
                    File.WriteAllText(dialog.FileName, json.ToString());

                    #endregion

                    #region Prompt Window

                    MessageBox.Show("JSON File creation finished.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    #endregion
                }
                else
                {
                    #region Prompt Window

                    MessageBox.Show("JSON File creation cancelled.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    #endregion
                }

                #endregion
            }
            catch (Exception error)
            {
                #region Prompt Window

                MessageBox.Show(error.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                #endregion
            }
            finally
            {
                #region Dispose SaveFileDialog

                // The dialog is null if GetSaveFileDialog rejected its arguments or threw, so the
                // guard keeps the finally block from throwing.
                if (dialog != null)
                {
                    dialog.Dispose();
                }

                #endregion

                #region Re-register for GC Finalization

                GC.ReRegisterForFinalize(resultDialog);
                GC.ReRegisterForFinalize(resultIndex);
                GC.ReRegisterForFinalize(columnCount);
                GC.ReRegisterForFinalize(rowCount);

                if (json != null)
                {
                    GC.ReRegisterForFinalize(json);
                }
                
                #endregion
            }
        }

        /// <summary>
        /// Activates the export to Excel feature
        /// </summary>
        /// <param name="cntrl">Pointer to the command bar</param>
        /// <param name="cancel">Provides the ability to cancel this query operation</param>
        private static void onClickExportToExcel(CommandBarButton cntrl, ref bool cancel)
        {
            SpreadObject spreadsheet = null;
            SaveFileDialog dialog = null;
            DialogResult resultDialog = DialogResult.Cancel;
            Int32 resultIndex = 0;
            Int32 columnCount = 0;
            Int64 rowCount = 0;

            try
            {
                #region Retrieve and Evaluate Data

                // The Excel export is written as XML text, so the filter and default name use the
                // "xml" extension.
                dialog = GetSaveFileDialog(new string[1] { "Excel XML File" }, new string[1] { "xml" });
                resultDialog = dialog.ShowDialog();

                if (resultDialog == DialogResult.OK || resultDialog == DialogResult.Yes)
                {
                    #region Add correct Excel XML file type

                    if (!dialog.FileName.EndsWith(".xml"))
                    {
                        dialog.FileName = dialog.FileName + ".xml";
                    }

                    #endregion

                    #region Retrieve Active Query Result

                    resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                    #endregion

                    #region Export to Excel XML File

                    // The spreadsheet is filled in this order: headers, then one AddRow per grid
                    // row before that row's cells are set, then the colour list, then the
                    // background colour maps.
                    spreadsheet = new SpreadObject();

                    spreadsheet.AddColumns(_gridResultController[resultIndex].GetColumnHeaders());

                    rowCount = _gridResultController[resultIndex].RowCount;
                    columnCount = _gridResultController[resultIndex].ColumnCount;

                    for (Int64 row = 0; row < rowCount; row++)
                    {
                        spreadsheet.AddRow();

                        // Grid column 1 is stored at spreadsheet column 0 through the column - 1
                        // shift. With a ColumnCount of 4, grid columns 1 to 3 fill spreadsheet
                        // columns 0 to 2, and grid column 0 is left out.
                        for (Int32 column = 1; column < columnCount; column++)
                        {
                            spreadsheet.SetRowValue(row, column - 1, _gridResultController[resultIndex].GetCellValue(row, column));
                        }
                    }

                    // Eleven colours are registered, the selection highlight first and then style
                    // markers one to ten. All of them are added before the cell, column and row
                    // background colour maps are handed over.
                    spreadsheet.AddColor(Constants.HIGHLIGHT_CONFIGURATION.SelectionHighlightColor);
                    spreadsheet.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor);
                    spreadsheet.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor);
                    spreadsheet.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor);
                    spreadsheet.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor);
                    spreadsheet.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor);
                    spreadsheet.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor);
                    spreadsheet.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor);
                    spreadsheet.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor);
                    spreadsheet.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor);
                    spreadsheet.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor);

                    // Background colours are applied in three layers: per-cell first, then
                    // per-column, then per-row.
                    spreadsheet.SetCellBackgroundColors(_gridResultController[resultIndex].GetCellDefinedBackgroundColors());

                    spreadsheet.SetColumnBackgroundColors(_gridResultController[resultIndex].GetColumnDefinedBackgroundColors());

                    spreadsheet.SetRowBackgroundColors(_gridResultController[resultIndex].GetRowDefinedBackgroundColors());

                    // The spreadsheet's string form is the file content, and it replaces any
                    // existing file at that path.
                    File.WriteAllText(dialog.FileName, spreadsheet.ToString());

                    #endregion

                    #region Prompt Window

                    MessageBox.Show("Excel XML File creation finished.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    #endregion
                }
                else
                {
                    #region Prompt Window

                    MessageBox.Show("Excel XML File creation cancelled.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    #endregion
                }

                #endregion
            }
            catch (Exception error)
            {
                #region Prompt Window

                MessageBox.Show(error.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                #endregion
            }
            finally
            {
                #region Dispose SaveFileDialog

                if (dialog != null)
                {
                    dialog.Dispose();
                }

                #endregion

                #region Re-register for GC Finalization

                GC.ReRegisterForFinalize(resultDialog);
                GC.ReRegisterForFinalize(resultIndex);
                GC.ReRegisterForFinalize(columnCount);
                GC.ReRegisterForFinalize(rowCount);

                // The spreadsheet is disposed whether the export finished, was cancelled or
                // failed. It stays null when the user cancelled before it was created.
                if (spreadsheet != null)
                {
                    spreadsheet.Dispose();
                }
                
                #endregion
            }
        }

        /// <summary>
        /// Activates the capture query to file feature
        /// </summary>
        /// <param name="cntrl">Pointer to the command bar</param>
        /// <param name="cancel">Provides the ability to cancel this query operation</param>
        private static void onCaptureImageToFile(CommandBarButton cntrl, ref bool cancel)
        {
            SaveFileDialog dialog = null;
            DialogResult resultDialog = DialogResult.Cancel;
            Int32 resultIndex = 0;
            Bitmap imagePrintScreen = null;

            try
            {
                #region Retrieve and Evaluate Data

                #region Retrieve Active Query Result

                // The grid is looked up and captured before the save dialog opens, so the image
                // does not depend on anything the dialog shows.
                resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                #endregion

                // A null capture is not reported at once; the user still picks a path, and the
                // failure message appears only after they confirm.
                imagePrintScreen = _gridResultController[resultIndex].GetPrintScreen();
                dialog = GetSaveFileDialog(new string[1] { "PNG File" }, new string[1] { "png" });

                resultDialog = dialog.ShowDialog();

                // As in the other exports, only OK or Yes counts as confirmation.
                if (resultDialog == DialogResult.OK || resultDialog == DialogResult.Yes)
                {
                    #region Add correct PNG file type

                    // Ensures the saved name ends in ".png", because the image is always encoded
                    // as PNG whatever name the user typed.
                    if (!dialog.FileName.EndsWith(".png"))
                    {
                        dialog.FileName = dialog.FileName + ".png";
                    }

                    #endregion

                    #region Save file to destination

                    // The file is written only when a capture exists; otherwise the "failed"
                    // message is shown and nothing is saved.
                    if (imagePrintScreen != null)
                    {
                        imagePrintScreen.Save(dialog.FileName, System.Drawing.Imaging.ImageFormat.Png);
                        #region Prompt Window

                        MessageBox.Show("PNG File creation finished.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                        #endregion
                    }
                    else
                    {
                        #region Prompt Window

                        MessageBox.Show("PNG File creation failed.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                        #endregion
                    }

                    #endregion
                }
                else
                {
                    #region Prompt Window

                    MessageBox.Show("PNG File creation cancelled.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    #endregion
                }

                #endregion
            }
            catch (Exception error)
            {
                #region Prompt Window

                MessageBox.Show(error.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                #endregion
            }
            finally
            {
                #region Dispose SaveFileDialog

                if (dialog != null)
                {
                    dialog.Dispose();
                }

                #endregion

                #region Re-register for GC Finalization

                GC.ReRegisterForFinalize(resultDialog);
                GC.ReRegisterForFinalize(resultIndex);

                #endregion
            }
        }

        /// <summary>
        /// Activates the capture query to clipboard feature
        /// </summary>
        /// <param name="cntrl">Pointer to the command bar</param>
        /// <param name="cancel">Provides the ability to cancel this query operation</param>
        private static void onCaptureImageToClipboard(CommandBarButton cntrl, ref bool cancel)
        {
            Int32 resultIndex = 0;
            Bitmap imagePrintScreen = null;

            try
            {
                #region Retrieve and Evaluate Data

                #region Retrieve Active Query Result

                // This handler uses no save dialog; it copies straight to the clipboard from the
                // active window's grid controller.
                resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                #endregion

                #region Save to Clipboard

                imagePrintScreen = _gridResultController[resultIndex].GetPrintScreen();

                if (imagePrintScreen != null)
                {
                    // Replaces the current clipboard contents with the captured bitmap, cast to
                    // the Image type that Clipboard.SetImage takes.
                    Clipboard.SetImage((Image)imagePrintScreen);
                    #region Prompt Window

                    MessageBox.Show("Image Capture process finished.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    #endregion
                }
                else
                {
                    #region Prompt Window

                    MessageBox.Show("Image Capture process failed.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    #endregion
                }

                #endregion

                #endregion
            }
            catch (Exception error)
            {
                #region Prompt Window

                MessageBox.Show(error.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                #endregion
            }
            finally
            {
                #region Re-register for GC Finalization

                GC.ReRegisterForFinalize(resultIndex);

                #endregion
            }
        }
        #endregion

        #region Window Events

        /// <summary>
        /// Creates the HighlightController and GrideResultController in Window Arrays
        /// </summary>
        public static void OnWindowCreated(Window Window)
        {
            try
            {
                // Each new window gets a highlight controller and a grid result controller, both
                // keyed by the document's full name; the export handlers later match on that name.
                _highlightControllers.Add(new MireRex.SSMSTools2016.Highlights.HighlightController(_package, ref _applicationObject, Window.Document.FullName));
                // Count - 1 addresses the controller just added, so this subscription must come
                // straight after the Add above. When its window closes, the controller raises
                // WPFWindowClosed, which runs OnWindowClosed.
                _highlightControllers[_highlightControllers.Count - 1].WPFWindowClosed += new MireRex.SSMSTools2016.Highlights.HighlightController.WPFWindowClosedHandler(OnWindowClosed);
                // The grid controller is added after the highlight controller. If this constructor
                // throws, the empty catch discards the error and leaves a highlight controller
                // with no matching grid controller.
                _gridResultController.Add(new GridResultController(ref _applicationObject, Window.Document.FullName));
            }
            catch (Exception)
            {

            }
        }

        #endregion

        #region Private Methods(s)

        /// <summary>
        /// Generates the base save file dialog
        /// </summary>
        /// <param name="FileDescriptions">File Description string collection</param>
        /// <param name="FileExtensions">File Extension string collection</param>
        /// <returns>SaveFileDialog</returns>
        private static SaveFileDialog GetSaveFileDialog(string[] FileDescriptions, string[] FileExtensions)
        {
            SaveFileDialog dialog = null;
            StringBuilder fileTypes = null;

            try
            {
                #region Correctly generate file type string
                // A filter is built only when both arrays exist, are non-empty and have equal
                // length; otherwise the method returns null without creating a dialog.
                if ((FileDescriptions != null && FileExtensions != null) && (FileDescriptions.Length > 0 && FileExtensions.Length > 0) && (FileDescriptions.Length == FileExtensions.Length))
                {
                    fileTypes = new StringBuilder();

                    // Each description and extension pair becomes one filter entry. A "|"
                    // separator goes before every entry except the first, because a WinForms
                    // filter alternates display text and pattern.
                    for (int index = 0; index < FileDescriptions.Length; index++)
                    {
                        if (fileTypes.Length > 0)
                        {
                            fileTypes.Append("|");
                        }

                        // For "JSON File" and "json" this produces "JSON File (*.json)|*.json";
                        // the extension is lower-cased for the filter text.
                        fileTypes.AppendFormat("{0} (*.{1})|*.{1}", FileDescriptions[index], FileExtensions[index].ToLower());
                    }
                #endregion

                #region Generate Dialog
                    dialog = new SaveFileDialog();
                    dialog.Filter = fileTypes.ToString();
                    dialog.Title = "Select the Location";
                    // The dialog opens in Constants.DesktopPath with a default name of "File."
                    // plus the first extension, for example File.json, where the extension keeps
                    // its original case.
                    dialog.InitialDirectory = Constants.DesktopPath;
                    dialog.FileName = System.IO.Path.Combine(Constants.DesktopPath, string.Format("File.{0}", FileExtensions[0]));
                #endregion
                }
            }
            catch (Exception error)
            {
                // Exceptions from building the dialog go back to the calling handler, whose catch
                // block shows them in a message box.
                throw error;
            }
            finally
            {
                #region Re-register for Garbage Collection
                // Cleanup in the finally runs only when the StringBuilder was created, that is,
                // only when the argument check passed.
                if (fileTypes != null){GC.ReRegisterForFinalize(fileTypes);}
                #endregion
            }

            // Returns null when the argument check failed. A caller that then calls ShowDialog
            // gets an exception, which its catch block reports.
            return dialog;
        }

        #endregion
    }
}
