/*
 * Handles the add-in's menu clicks and builds its Object Explorer context menus inside SQL Server
 * Management Studio. The paste command works out the active query window's database, connection
 * string and server, then opens the paste-data form. The marker commands look up the highlight
 * controller for the active document in the shared _highlightControllers list and apply or remove
 * one of ten marker positions; OnWindowClosed disposes and drops that controller when its window
 * closes. The two menu builders store their root menus in static fields and attach submenus wired
 * to four handlers that receive server, database, schema, table and connection string. Every
 * handler catches any exception and shows its message in an error dialog instead of letting it
 * propagate.
 */
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell;
using MireRex.SSMSTools2012.Highlights;
using MireRex.SSMSTools2012.Support;
using MireRex.SSMSTools2012.UI;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace MireRex.SSMSTools2012.Menus
{
    public static partial class MenuController
    {
        #region Copy/Paste Data - Copy/Paste Menu Clicks
        /// <summary>
        /// Command bar handler for Paste in a query editor window. Unlike
        /// onObjectExplorerPasteDataClick, it has no Object Explorer node to read from, so it
        /// derives database, connection string and server from the active window before building
        /// the same paste form. The cntrl and cancel parameters are not used.
        /// </summary>
        private static void onClickCopyPastePaste(CommandBarButton cntrl, ref bool cancel)
        {
            frmPasteData winMain = null;
            // These locals are declared before the try block so the finally block can still reach
            // them when an exception is thrown partway through.
            String connectionString = null, databaseName = null, valueDatabaseName = null, serverName = null;
            try
            {
                #region Initial Configuration, get database name, connection string, server name, etc.
                // Discover database name from window caption or URL.
                databaseName = Support.DataServerFunctions.GetDatabaseNameFromCaption(_applicationObject.ActiveWindow.Caption);
                if (!string.IsNullOrEmpty(valueDatabaseName))
                {
                    if (valueDatabaseName.Trim().Length > 0)
                    {
                        databaseName = valueDatabaseName;
                    }
                }
                // Connection String based in database name.
                // Using SSMS API to get the connection string, bacause of password were changing after the 
                // database working in Azure.
                connectionString = Support.DataServerFunctions.GetConnectionString((ScriptFactory)ServiceCache.ScriptFactory, databaseName, true);
                // Discover server name from connection string.
                serverName = connectionString.Substring(connectionString.IndexOf("Server=") + 7,
                                                        (connectionString.IndexOf(";", connectionString.IndexOf("Server=") + 7) - (connectionString.IndexOf("Server=") + 7)));
                #endregion

                #region Building Store Procedures and table definitions.
                // serverName was taken from the connection string as the text after "Server=" up
                // to the next semicolon: for "Server=sql01;Initial Catalog=Sales;" the start is 0
                // + 7 = 7, the semicolon is at 12, and the length 12 - 7 = 5 gives "sql01". If no
                // semicolon follows, Substring gets a negative length and throws, and the catch
                // below reports it. The nine resource scripts passed here are the same set, in the
                // same order, as in onObjectExplorerPasteDataClick.
                winMain = new frmPasteData(Properties.Resources.MMIcon, connectionString, serverName, databaseName,
                    Properties.Resources.PasteCollationDiscovery,
                    Properties.Resources.PasteCreatePrimaryKeyScript,
                    Properties.Resources.PasteCreateAssembly,
                    Properties.Resources.PasteTableOrderDiscovery,
                    Properties.Resources.PasteCreateForeignKeyScript,
                    Properties.Resources.PasteCreateIndexScript,
                    Properties.Resources.PasteCheckForeignKeyTables,
                    Properties.Resources.PasteCheckForeignKeyColumns,
                    Properties.Resources.PasteCreateCheckContraintScript);
                // The form is built first and only shown here, so a failure while it is being
                // built reaches the catch before any window appears.
                winMain.StartWindow(_package, Properties.Resources.MMIcon);

                #endregion
            }
            catch (Exception ex)
            {
                // Any failure lands here and ends the command after the dialog, including a
                // missing caption match, a failed connection string lookup, a malformed server
                // segment or a form constructor error. Nothing is rethrown.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (databaseName != null)
                {
                    GC.ReRegisterForFinalize(databaseName);
                }
                if (valueDatabaseName != null)
                {
                    GC.ReRegisterForFinalize(valueDatabaseName);
                }
                if (serverName != null)
                {
                    GC.ReRegisterForFinalize(serverName);
                }
            }
        }
        #endregion

        #region Cell Highlights - Apply Menu Clicks
        /// <summary>
        /// Each Apply handler differs from the others only in the marker position constant it
        /// passes. Adding a new marker means adding a handler like this one, plus its matching
        /// Remove handler further down.
        /// </summary>
        private static void onApplyStyleMarkerOne(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                // List.Find returns null when no controller is registered under the active
                // document's name. The chained call then throws NullReferenceException, which the
                // catch turns into an error dialog.
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_ONE_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                // Catching here keeps a marker failure from escaping into the host's command bar
                // event.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Same lookup and failure behaviour as marker one, for position two.
        /// </summary>
        private static void onApplyStyleMarkerTwo(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_TWO_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static void onApplyStyleMarkerThree(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_THREE_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static void onApplyStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_FOUR_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static void onApplyStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_FIVE_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static void onApplyStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_SIX_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Same pattern for position seven; only the constant changes.
        /// </summary>
        private static void onApplyStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_SEVEN_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static void onApplyStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_EIGHT_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static void onApplyStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_NINE_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static void onApplyStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_TEN_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Each Remove handler mirrors its Apply handler and must pass the same position constant,
        /// or it clears a different marker than the one that was applied.
        /// </summary>
        private static void onRemoveStyleMarkerOne(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                // As with apply, an unregistered active document makes Find return null, and the
                // call then fails into the error dialog.
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_ONE_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static void onRemoveStyleMarkerTwo(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_TWO_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static void onRemoveStyleMarkerThree(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_THREE_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static void onRemoveStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_FOUR_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static void onRemoveStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_FIVE_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static void onRemoveStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_SIX_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Position seven removal; it pairs with onApplyStyleMarkerSeven through the shared
        /// constant.
        /// </summary>
        private static void onRemoveStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_SEVEN_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static void onRemoveStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_EIGHT_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static void onRemoveStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_NINE_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static void onRemoveStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_TEN_ADORNMENT_POSITION);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Clears every marker position on the active document's controller in one call instead of
        /// going through the ten Remove handlers.
        /// </summary>
        private static void onRemoveAllStyleMarkers(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                // The same name lookup as the single-marker handlers, so the same null-result
                // behaviour applies.
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveAllStyleMarkers();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Dispose Window Highlights Controllers
        // This will clean the highlights controllers, when the window is closed.
        public static void OnWindowClosed(String WindowName)
        {
            // -1 matches the value FindIndex returns for "not found", so the guard below treats an
            // unmatched name as a no-op.
            int index = -1;
            try
            {
                // WindowName must equal the value the marker handlers compare against
                // ActiveDocumentFullName, otherwise the controller is never found and stays in the
                // list. Only the first match is removed.
                index = _highlightControllers.FindIndex(item => item.WindowName == WindowName);
                if (index > -1)
                {
                    // Dispose runs before RemoveAt so the controller releases its resources while
                    // it can still be reached. Removing it first would leave nothing left to
                    // dispose.
                    _highlightControllers[index].Dispose();
                    // Once it is removed, later lookups for this window name return null until a
                    // new controller is registered.
                    _highlightControllers.RemoveAt(index);
                }
            }
            catch (Exception ex)
            {
                // A failure in Dispose is shown to the user, and RemoveAt is skipped, leaving the
                // entry in the list.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Copy/Paste Data Convert - OEX Methods
        // OEX Root Menu for Copy/Paste Data.
        private static void CreateCopyPasteDataRootMenu(INodeInformation Node)
        {
            // The hierarchy object is fetched from the node's services after the menu is built.
            // The cast to HierarchyObject throws InvalidCastException if the service is another
            // type, and the catch reports it.
            HierarchyObject hierarchyObject = null;
            try
            {
                // Creating the root menu, text, icon, and tooltip.
                copyPasteDataRootMenu = new ObjectExplorer.RootMenu()
                {
                    Name = "RootMenuCopyPasteData",
                    Caption = "Copy/Paste Data",
                    ToolTip = "Copy and Paste data and table structure.",
                    Icon = Properties.Resources.MMIcon.ToBitmap()
                };

                // Adding Copy menu.
                copyPasteDataRootMenu.AddSubMenu("CopyDataMenu",
                                                 "Copy Data and Table Structure",
                                                 Path.Combine(Constants.TemporaryPath, "DBCopyIcon.png"),
                                                 "Copy data and table structure.",
                                                 onObjectExplorerCopyDataClick);
                // Adding Paste menu.
                copyPasteDataRootMenu.AddSubMenu("PasteDataMenu",
                                                 "Paste Data and Table Structure",
                                                 Path.Combine(Constants.TemporaryPath, "DBPasteIcon.png"),
                                                 "Paste Data and Table Structure.",
                                                 onObjectExplorerPasteDataClick);

                // Seting the new menu as a child item node.
                hierarchyObject = (HierarchyObject)Node.GetService(typeof(IMenuHandler));
                // The key passed here is the same string as the root menu's Name set above, and
                // the two should stay equal.
                hierarchyObject.AddChild("RootMenuCopyPasteData", copyPasteDataRootMenu);
            }
            catch (Exception ex)
            {
                // Any failure, such as a bad cast or a null service, leaves the node without this
                // menu and shows the message.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Full Root Menu - Copy/Paste Data, Create CRUD, Table Information - OEX Methods
        // OEX Root Menu for Full Root Menu.
        private static void CreateFullRootMenu(INodeInformation Node)
        {
            // Builds the combined root menu with four submenus. Its Copy and Paste entries use the
            // same names and handlers as the Copy/Paste-only menu, so both menus lead to the same
            // forms.
            HierarchyObject hierarchyObject = null;
            try
            {
                // Creating the root menu, text, icon, and tooltip.
                fullRootMenu = new ObjectExplorer.RootMenu()
                {
                    Name = "RootMenuMireRex",
                    Caption = "MireRex - SSMS Tools",
                    ToolTip = "MireRex - Tools for SQL Server Management Studio.",
                    Icon = Properties.Resources.MMIcon.ToBitmap()
                };

                // Adding the secondary menu with icon an tooltip.
                // Adding Table Information menu.
                fullRootMenu.AddSubMenu("TableInformationMenu",
                                                 "Table Information",
                                                 Path.Combine(Constants.TemporaryPath, "Button_Info_icon.png"),
                                                 "Get all information related to the table, based in the selected table\r\n i.e.: 'Person.Address'.",
                                                 onObjectExplorerGenerateTableInformationClick);
                // Adding Create CRUD menu.
                fullRootMenu.AddSubMenu("CRUDMenu",
                                                 "Generate CRUD",
                                                 Path.Combine(Constants.TemporaryPath, "ScriptIcon.png"),
                                                 "Generates CRUD of the table, based in the selected table\r\n i.e.: 'Person.Address'.",
                                                 onObjectExplorerGenerateCRUDClick);
                // Adding Copy menu.
                fullRootMenu.AddSubMenu("CopyDataMenu",
                                                 "Copy Data and Table Structure",
                                                 Path.Combine(Constants.TemporaryPath, "DBCopyIcon.png"),
                                                 "Copy data and table structure.",
                                                 onObjectExplorerCopyDataClick);
                // Adding Paste menu.
                fullRootMenu.AddSubMenu("PasteDataMenu",
                                                 "Paste Data and Table Structure",
                                                 Path.Combine(Constants.TemporaryPath, "DBPasteIcon.png"),
                                                 "Paste Data and Table Structure.",
                                                 onObjectExplorerPasteDataClick);

                // Seting the new menu as a child item node.
                hierarchyObject = (HierarchyObject)Node.GetService(typeof(IMenuHandler));
                // The child key "RootMenuMireRex" matches the root menu's Name property. Keep the
                // two in step if either one is renamed.
                hierarchyObject.AddChild("RootMenuMireRex", fullRootMenu);
            }
            catch (Exception ex)
            {
                // As with the smaller menu, a failure here leaves the node without the root menu
                // and shows an error dialog.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Full Root Menu - Child Menu Clicks - OEX Methods
        /// <summary>
        /// Receives the selected table's details from the Object Explorer submenu. Only
        /// ConnectionString, Schema and Table are used; Server and Database are part of the shared
        /// submenu callback signature.
        /// </summary>
        public static void onObjectExplorerGenerateTableInformationClick(string Server, string Database, string Schema, string Table, string ConnectionString)
        {
            frmTableInformation win = null;
            try
            {
                // Load a new window with the correct configuration data, to show the requested information.
                win = new frmTableInformation();
                // The eight resource scripts are passed in a fixed order that the form's
                // StartWindow parameters must match. Swapping two of them would run the wrong
                // query for a section.
                win.StartWindow(_package, Properties.Resources.MMIcon, ConnectionString, Schema, Table,
                                    Properties.Resources.MainTableInformation,
                                    Properties.Resources.TableInformationColumns,
                                    Properties.Resources.TableInformationPrimaryKey,
                                    Properties.Resources.TableInformationForeignKeys,
                                    Properties.Resources.TableInformationCheckConstraints,
                                    Properties.Resources.TableInformationIndexes,
                                    Properties.Resources.TableInformationIndexesColumns,
                                    Properties.Resources.TableInformationTriggers);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Opens the CRUD generator for the selected table.
        /// </summary>
        public static void onObjectExplorerGenerateCRUDClick(string Server, string Database, string Schema, string Table, string ConnectionString)
        {
            frmCRUDCreation win = null;
            try
            {
                // Load a new window with the correct configuration data, to create the CRUD scripts.
                win = new frmCRUDCreation(ref _crudConditions, ref Constants.DEFAULT_HEADER, ConnectionString, Schema, Table,
                    Properties.Resources.CRUDColumns, Properties.Resources.Schemas, Properties.Resources.Types);
                // The FileGenerated handler is subscribed before StartWindow, so a file the form
                // produces while it is open reaches OnCRUDGenerated. _crudConditions and
                // Constants.DEFAULT_HEADER were passed by ref above, so the form can replace the
                // shared values the next CRUD window will see.
                win.FileGenerated += OnCRUDGenerated;
                // If the constructor throws, the code never gets here and no event subscription is
                // left behind.
                win.StartWindow(_package, Properties.Resources.MMIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Uses Database, Schema and Table from the selected node plus the connection string;
        /// Server is not passed to the copy form.
        /// </summary>
        public static void onObjectExplorerCopyDataClick(String Server, String Database, String Schema, String Table, string ConnectionString)
        {
            frmCopyData winMain = null;
            try
            {
                // The thirteen resource scripts follow the constructor's parameter order. Schemas
                // and Types are the same resources the CRUD form receives.
                winMain = new frmCopyData(Properties.Resources.MMIcon, ConnectionString, Database, Schema, Table,
                    Properties.Resources.Schemas, Properties.Resources.Types,
                    Properties.Resources.CopyAssemblies, Properties.Resources.CopyDataTypeAssembly,
                    Properties.Resources.CopyTables, Properties.Resources.CopyIndexes, Properties.Resources.CopyForeignKeys,
                    Properties.Resources.CopyTablesColumns, Properties.Resources.CopyIndexesColumns, Properties.Resources.CopyForeignKeysColumns,
                    Properties.Resources.CopyPrimaryKey, Properties.Resources.CopyTableFunctionDependencies, Properties.Resources.CopyCheckConstraints);
                // The window is shown only after the constructor has taken all its scripts, so a
                // constructor failure shows only the error dialog.
                winMain.StartWindow(_package, Properties.Resources.MMIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Uses the Server and Database supplied by Object Explorer rather than parsing a window
        /// caption as onClickCopyPastePaste does. Schema and Table are not used, because pasting
        /// targets the database as a whole.
        /// </summary>
        public static void onObjectExplorerPasteDataClick(string Server, string Database, string Schema, string Table, string ConnectionString)
        {
            frmPasteData winMain = null;
            try
            {
                // The argument list matches the editor paste handler except that ConnectionString,
                // Server and Database come from the parameters.
                winMain = new frmPasteData(Properties.Resources.MMIcon, ConnectionString, Server, Database,
                    Properties.Resources.PasteCollationDiscovery,
                    Properties.Resources.PasteCreatePrimaryKeyScript,
                    Properties.Resources.PasteCreateAssembly,
                    Properties.Resources.PasteTableOrderDiscovery,
                    Properties.Resources.PasteCreateForeignKeyScript,
                    Properties.Resources.PasteCreateIndexScript,
                    Properties.Resources.PasteCheckForeignKeyTables,
                    Properties.Resources.PasteCheckForeignKeyColumns,
                    Properties.Resources.PasteCreateCheckContraintScript);
                // Any failure in building or starting the form falls to the catch below and is
                // reported the same way as in the other handlers.
                winMain.StartWindow(_package, Properties.Resources.MMIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion
    }
}
