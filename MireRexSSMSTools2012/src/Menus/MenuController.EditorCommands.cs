using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell;
using PoorMansTSqlFormatterLib;
using PoorMansTSqlFormatterLib.Formatters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using EnvDTE80;
using MireRex.SSMSTools2012.SaveFiles;
using MireRex.SSMSTools2012.Support;
using MireRex.SSMSTools2012.UI;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace MireRex.SSMSTools2012.Menus
{
    /// <summary>
    /// Controller for logic and index operations of the extension, triggered by clicking menus and buttons in SSMS
    /// </summary>
    public static partial class MenuController
    {
        #region Private Methods
        /// <summary>
        /// Method triggered for the prepare function/sp call 
        /// </summary>
        /// <param name="cntrl">Command Bar button</param>
        /// <param name="cancel">Hides the command bar</param>
        private static void onClickPrepareFunctionsAndProcedures(CommandBarButton cntrl, ref bool cancel)
        {
            // Every variable is declared up front so the finally block can release whatever was
            // created before a failure.
            SqlConnection connection = null;
            SqlCommand command = null;
            SqlDataReader reader = null;
            EnvDTE.TextSelection docTextSelection = null;
            string databaseName = null;
            string schemaName = null;
            string selectedDatabaseName = null;
            string returnTxt = null;
            // These are only starting values. Once the query returns rows they are replaced by the
            // real positions, looked up by column name.
            int OBJECT_TYPE = 0;
            int OBJECT_NAME = 1;
            int OBJECT_SCHEMA = 2;
            string type = null;
            string findText = null;

            try
            {
                //Analysis
                docTextSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;
                if (!string.IsNullOrEmpty(docTextSelection.Text))
                {
                    if (docTextSelection.Text.Trim().Length > 0)
                    {

                        //Get objectName Clean
                        findText = docTextSelection.Text;
                        // The selection is cleaned first and split second. SplitObject overwrites
                        // findText with just the object name, so swapping these two calls would
                        // split the raw text.
                        DataServerFunctions.GetOnlyTheObject(ref findText);
                        // For a three-part name such as Sales.dbo.GetTotal, this yields database
                        // "Sales", schema "dbo" and name "GetTotal". Any part the user left out
                        // stays empty.
                        DataServerFunctions.SplitObject(findText, out selectedDatabaseName, out schemaName, out findText);

                        //Get the database
                        databaseName = DataServerFunctions.GetDatabaseNameFromCaption(_applicationObject.ActiveWindow.Caption);

                        //Check if user has specified a database to use
                        if (!string.IsNullOrEmpty(selectedDatabaseName))
                        {
                            if (selectedDatabaseName.Trim().Length > 0)
                            {
                                // A database named in the selection overrides the window's
                                // database. This lets a call be generated for an object in another
                                // database on the same server.
                                databaseName = selectedDatabaseName;
                            }
                        }

                        //Get the connection
                        connection = DataServerFunctions.GetConnection(ServiceCache.ScriptFactory as ScriptFactory, databaseName, true);

                        //Open Connection
                        try
                        {
                            // The driver's own exception is replaced with a short message, because
                            // the outer catch shows only ex.Message to the user.
                            connection.Open();
                        }
                        catch (Exception)
                        {
                            throw new Exception("Wasn't possible to establish a connection with the Server.");
                        }

                        //With the connection opened, get the information about the Table
                        command = new SqlCommand(
                            string.Format(Properties.Resources.ProcedureAndFunctionInfo, QuoteSqlLiteral(schemaName), QuoteSqlLiteral(findText)),
                            connection
                            );

                        // The query returns two result sets. The first describes the object and
                        // the second lists its parameters.
                        reader = command.ExecuteReader();
                        // No rows in the first set means the object is not visible with this
                        // connection. That case ends in the error message below instead of
                        // generating any text.
                        if (reader.HasRows)
                        {
                            OBJECT_TYPE = reader.GetOrdinal("OBJECT_TYPE");
                            OBJECT_NAME = reader.GetOrdinal("OBJECT_NAME");
                            OBJECT_SCHEMA = reader.GetOrdinal("OBJECT_SCHEMA");
                            // If several rows come back, the values from the last row are kept.
                            // The schema and name from the catalog replace what was typed, so the
                            // generated call uses the stored spelling and casing. Empty values
                            // keep the typed text.
                            while (reader.Read())
                            {
                                schemaName = !string.IsNullOrEmpty(reader.GetString(OBJECT_SCHEMA)) ? reader.GetString(OBJECT_SCHEMA) : schemaName;
                                findText = !string.IsNullOrEmpty(reader.GetString(OBJECT_NAME)) ? reader.GetString(OBJECT_NAME) : findText;
                                type = !string.IsNullOrEmpty(reader.GetString(OBJECT_TYPE)) ? reader.GetString(OBJECT_TYPE) : "";
                            }
                            // This moves the reader to the parameter result set. The Get*Call
                            // methods read from the current position, so this step must come
                            // before the dispatch below.
                            reader.NextResult();
                            if (!string.IsNullOrEmpty(type))
                            {
                                if (type.Trim().Length > 0)
                                {
                                    // Only the type codes fn, tf and p produce call text. These
                                    // stand for scalar function, table-valued function and
                                    // procedure.
                                    switch (type.Trim().ToLower())
                                    {
                                        case ("fn"):
                                            // Return (Scalar) Functions
                                            returnTxt = GetScalarFuncionCall(schemaName, findText, ref reader);
                                            break;
                                        case ("tf"):
                                            // Return (Table) Functions
                                            returnTxt = GetTableFuncionCall(schemaName, findText, ref reader);
                                            break;
                                        case ("p"):
                                            // Procedures
                                            returnTxt = GetProcedureCall(schemaName, findText, ref reader);
                                            break;
                                    }
                                }
                                else
                                {
                                    throw new Exception("Programmability Object doesn’t exist or you don’t have rights to read it.");
                                }
                            }
                            else
                            {
                                throw new Exception("Programmability Object doesn’t exist or you don’t have rights to read it.");
                            }

                            //Insert the entire text
                            // No text (the builder failed and showed its error) leaves the
                            // selection as it is.
                            if (returnTxt != null)
                            {
                                docTextSelection.Delete(1);
                                // Delete followed by Insert replaces the selection with the generated
                                // script. Collapsing to the end leaves the caret after the inserted
                                // text.
                                docTextSelection.Insert(returnTxt, (int)EnvDTE.vsInsertFlags.vsInsertFlagsCollapseToEnd);
                            }
                        }
                        else
                        {
                            throw new Exception("Programmability Object doesn’t exist or you don’t have rights to read it.");
                        }
                    }
                    else
                    {
                        throw new Exception("There is no text selected.");
                    }
                }
                else
                {
                    throw new Exception("There is no text selected.");
                }
            }
            catch (Exception ex)
            {
                // All failures, including the "not found" and "no selection" cases above, end here
                // as one error dialog. The editor text is left unchanged in those cases.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The reader is closed before the command and connection are disposed, because it
                // depends on both.
                if (reader != null)
                {
                    if (!reader.IsClosed)
                    {
                        reader.Close();
                    }
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
                if (connection != null)
                {
                    if (connection.State != ConnectionState.Closed || !(connection.State == ConnectionState.Broken))
                    {
                        connection.Close();
                    }
                    connection.Dispose();
                }
                if (databaseName != null)
                {
                    GC.ReRegisterForFinalize(databaseName);
                }
                if (selectedDatabaseName != null)
                {
                    GC.ReRegisterForFinalize(selectedDatabaseName);
                }
                if (schemaName != null)
                {
                    GC.ReRegisterForFinalize(schemaName);
                }
                if (findText != null)
                {
                    GC.ReRegisterForFinalize(findText);
                }
                if (type != null)
                {
                    GC.ReRegisterForFinalize(type);
                }
                GC.ReRegisterForFinalize(OBJECT_TYPE);
                GC.ReRegisterForFinalize(OBJECT_NAME);
                GC.ReRegisterForFinalize(OBJECT_SCHEMA);
            }
        }

        /// <summary>
        /// Method to write a text as a quoted SQL literal
        /// </summary>
        /// <param name="value">Text to quote</param>
        private static string QuoteSqlLiteral(string value)
        {
            // Embedded single quotes are doubled and the whole value is wrapped in quotes. For
            // example, O'Brien becomes 'O''Brien'. A null value becomes ''.
            return "'" + (value ?? "").Replace("'", "''") + "'";
        }

        /// <summary>
        /// Method to create the code to call the scalar function accordingly to its definition parameters
        /// </summary>
        /// <param name="SchemaName">Schema Name</param>
        /// <param name="ProgrammabilityName">Programmability Name</param>
        /// <param name="Reader">Reader with the parameters information</param>
        private static string GetScalarFuncionCall(string SchemaName, string ProgrammabilityName, ref SqlDataReader Reader)
        {
            // Builds a DECLARE, SET and SELECT script for a scalar function from the parameter
            // result set the reader is already positioned on.
            string result = null;
            System.Text.StringBuilder DeclareInformation = null;
            System.Text.StringBuilder SetInformation = null;
            System.Text.StringBuilder VariableCall = null;
            int OBJECT_TYPE = 0;
            int OBJECT_NAME = 1;
            int OBJECT_SCHEMA = 2;
            int PARAMETER_NAME = 3;
            int VARIABLE_NAME = 4;
            int DATA_TYPE = 5;
            int PARAMETER_MODE = 6;
            int ORDINAL_POSITION = 7;

            try
            {
                //Init
                DeclareInformation = new System.Text.StringBuilder();
                SetInformation = new System.Text.StringBuilder();
                VariableCall = new System.Text.StringBuilder();

                if (Reader.HasRows)
                {
                    // Ordinals are resolved by column name, so the column order in the resource
                    // query can change without breaking this method.
                    OBJECT_TYPE = Reader.GetOrdinal("OBJECT_TYPE");
                    OBJECT_NAME = Reader.GetOrdinal("OBJECT_NAME");
                    OBJECT_SCHEMA = Reader.GetOrdinal("OBJECT_SCHEMA");
                    PARAMETER_NAME = Reader.GetOrdinal("PARAMETER_NAME");
                    VARIABLE_NAME = Reader.GetOrdinal("VARIABLE_NAME");
                    DATA_TYPE = Reader.GetOrdinal("DATA_TYPE");
                    PARAMETER_MODE = Reader.GetOrdinal("PARAMETER_MODE");
                    ORDINAL_POSITION = Reader.GetOrdinal("ORDINAL_POSITION");
                    while (Reader.Read())
                    {
                        // Rows with an empty or blank PARAMETER_NAME are skipped. Only named
                        // parameters get a declared variable and a place in the argument list.
                        if (!string.IsNullOrEmpty(Reader.GetString(PARAMETER_NAME)))
                        {
                            if (Reader.GetString(PARAMETER_NAME).Trim().Length > 0)
                            {
                                // Each parameter becomes one declaration, using the variable name
                                // and data type exactly as the query returns them.
                                DeclareInformation.AppendFormat(
                                    "DECLARE {0} AS {1};\r\n",
                                    !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME)) ? Reader.GetString(VARIABLE_NAME) : "",
                                    !string.IsNullOrEmpty(Reader.GetString(DATA_TYPE)) ? Reader.GetString(DATA_TYPE) : ""
                                    );

                                // Every variable starts as NULL, so the script runs as written and
                                // the user fills in real values.
                                SetInformation.AppendFormat(
                                    "SET {0} = NULL;\r\n",
                                    !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME)) ? Reader.GetString(VARIABLE_NAME) : ""
                                    );

                                // A comma goes in only before the second and later arguments, so
                                // the list never starts with a separator.
                                if (VariableCall.ToString().Length > 0)
                                {
                                    VariableCall.Append(", ");
                                }
                                VariableCall.AppendFormat(
                                    "{0}",
                                    !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME)) ? Reader.GetString(VARIABLE_NAME) : ""
                                    );
                            }
                        }
                    }
                }

                // With one parameter @a of type int, the result is "DECLARE @a AS int;", "SET @a =
                // NULL;" and then "SELECT dbo.f(@a);", each section separated by a blank line.
                // With no parameters it ends in "SELECT dbo.f();".
                result = string.Format(
                    "{0}\r\n{1}\r\nSELECT {2}.{3}({4});", //Information, Sets, View
                    DeclareInformation.ToString().Length > 0 ? DeclareInformation.ToString() : "",
                    SetInformation.ToString().Length > 0 ? SetInformation.ToString() : "",
                    SchemaName,
                    ProgrammabilityName,
                    VariableCall.ToString().Length > 0 ? VariableCall.ToString() : ""
                    );
            }
            catch (Exception ex)
            {
                // On failure a dialog is shown and null is returned. The caller then leaves the
                // selection as it is.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (DeclareInformation != null)
                {
                    GC.ReRegisterForFinalize(DeclareInformation);
                }
                if (VariableCall != null)
                {
                    GC.ReRegisterForFinalize(VariableCall);
                }
                GC.ReRegisterForFinalize(OBJECT_TYPE);
                GC.ReRegisterForFinalize(OBJECT_NAME);
                GC.ReRegisterForFinalize(OBJECT_SCHEMA);
                GC.ReRegisterForFinalize(PARAMETER_NAME);
                GC.ReRegisterForFinalize(VARIABLE_NAME);
                GC.ReRegisterForFinalize(DATA_TYPE);
                GC.ReRegisterForFinalize(PARAMETER_MODE);
                GC.ReRegisterForFinalize(ORDINAL_POSITION);
            }

            return result;
        }

        /// <summary>
        /// Method to create the code to call the table function accordingly to its definition parameters
        /// </summary>
        /// <param name="SchemaName">Schema Name</param>
        /// <param name="ProgrammabilityName">Programmability Name</param>
        /// <param name="Reader">Reader with the parameters information</param>
        private static string GetTableFuncionCall(string SchemaName, string ProgrammabilityName, ref SqlDataReader Reader)
        {
            // Same as the scalar version, except that the call is written as a row source: SELECT
            // * FROM schema.name(args).
            string result = null;
            System.Text.StringBuilder DeclareInformation = null;
            System.Text.StringBuilder SetInformation = null;
            System.Text.StringBuilder VariableCall = null;
            int OBJECT_TYPE = 0;
            int OBJECT_NAME = 1;
            int OBJECT_SCHEMA = 2;
            int PARAMETER_NAME = 3;
            int VARIABLE_NAME = 4;
            int DATA_TYPE = 5;
            int PARAMETER_MODE = 6;
            int ORDINAL_POSITION = 7;

            try
            {
                //Init
                DeclareInformation = new System.Text.StringBuilder();
                SetInformation = new System.Text.StringBuilder();
                VariableCall = new System.Text.StringBuilder();

                if (Reader.HasRows)
                {
                    OBJECT_TYPE = Reader.GetOrdinal("OBJECT_TYPE");
                    OBJECT_NAME = Reader.GetOrdinal("OBJECT_NAME");
                    OBJECT_SCHEMA = Reader.GetOrdinal("OBJECT_SCHEMA");
                    PARAMETER_NAME = Reader.GetOrdinal("PARAMETER_NAME");
                    VARIABLE_NAME = Reader.GetOrdinal("VARIABLE_NAME");
                    DATA_TYPE = Reader.GetOrdinal("DATA_TYPE");
                    PARAMETER_MODE = Reader.GetOrdinal("PARAMETER_MODE");
                    ORDINAL_POSITION = Reader.GetOrdinal("ORDINAL_POSITION");
                    while (Reader.Read())
                    {
                        // Only named parameters become variables and arguments.
                        if (!string.IsNullOrEmpty(Reader.GetString(PARAMETER_NAME)))
                        {
                            if (Reader.GetString(PARAMETER_NAME).Trim().Length > 0)
                            {
                                DeclareInformation.AppendFormat(
                                    "DECLARE {0} AS {1};\r\n",
                                    !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME)) ? Reader.GetString(VARIABLE_NAME) : "",
                                    !string.IsNullOrEmpty(Reader.GetString(DATA_TYPE)) ? Reader.GetString(DATA_TYPE) : ""
                                    );

                                SetInformation.AppendFormat(
                                    "SET {0} = NULL;\r\n",
                                    !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME)) ? Reader.GetString(VARIABLE_NAME) : ""
                                    );

                                // The arguments are positional and follow the row order of the
                                // result set.
                                if (VariableCall.ToString().Length > 0)
                                {
                                    VariableCall.Append(", ");
                                }
                                VariableCall.AppendFormat(
                                    "{0}",
                                    !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME)) ? Reader.GetString(VARIABLE_NAME) : ""
                                    );
                            }
                        }
                    }
                }

                // For example, "SELECT * FROM dbo.tf(@a, @b);" after the DECLARE and SET blocks.
                result = string.Format(
                    "{0}\r\n{1}\r\nSELECT * FROM {2}.{3}({4});", //Information, Sets, View
                    DeclareInformation.ToString().Length > 0 ? DeclareInformation.ToString() : "",
                    SetInformation.ToString().Length > 0 ? SetInformation.ToString() : "",
                    SchemaName,
                    ProgrammabilityName,
                    VariableCall.ToString().Length > 0 ? VariableCall.ToString() : ""
                    );
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (DeclareInformation != null)
                {
                    GC.ReRegisterForFinalize(DeclareInformation);
                }
                if (VariableCall != null)
                {
                    GC.ReRegisterForFinalize(VariableCall);
                }
                GC.ReRegisterForFinalize(OBJECT_TYPE);
                GC.ReRegisterForFinalize(OBJECT_NAME);
                GC.ReRegisterForFinalize(OBJECT_SCHEMA);
                GC.ReRegisterForFinalize(PARAMETER_NAME);
                GC.ReRegisterForFinalize(VARIABLE_NAME);
                GC.ReRegisterForFinalize(DATA_TYPE);
                GC.ReRegisterForFinalize(PARAMETER_MODE);
                GC.ReRegisterForFinalize(ORDINAL_POSITION);
            }

            return result;
        }

        /// <summary>
        /// Method to create the code to call the procedure accordingly to its definition parameters
        /// </summary>
        /// <param name="SchemaName">Schema Name</param>
        /// <param name="ProgrammabilityName">Programmability Name</param>
        /// <param name="Reader">Reader with the parameters information</param>
        private static string GetProcedureCall(string SchemaName, string ProgrammabilityName, ref SqlDataReader Reader)
        {
            // Builds a DECLARE, SET and EXECUTE script for a procedure, followed by a SELECT of
            // its output variables.
            string result = null;
            System.Text.StringBuilder DeclareInformation = null;
            System.Text.StringBuilder SetInformation = null;
            System.Text.StringBuilder EXECUTEInformation = null;
            System.Text.StringBuilder InformatioView = null;
            int OBJECT_TYPE = 0;
            int OBJECT_NAME = 1;
            int OBJECT_SCHEMA = 2;
            int PARAMETER_NAME = 3;
            int VARIABLE_NAME = 4;
            int DATA_TYPE = 5;
            int PARAMETER_MODE = 6;
            int ORDINAL_POSITION = 7;

            try
            {
                //Init
                DeclareInformation = new System.Text.StringBuilder();
                SetInformation = new System.Text.StringBuilder();
                EXECUTEInformation = new System.Text.StringBuilder();
                InformatioView = new System.Text.StringBuilder();

                if (Reader.HasRows)
                {
                    OBJECT_TYPE = Reader.GetOrdinal("OBJECT_TYPE");
                    OBJECT_NAME = Reader.GetOrdinal("OBJECT_NAME");
                    OBJECT_SCHEMA = Reader.GetOrdinal("OBJECT_SCHEMA");
                    PARAMETER_NAME = Reader.GetOrdinal("PARAMETER_NAME");
                    VARIABLE_NAME = Reader.GetOrdinal("VARIABLE_NAME");
                    DATA_TYPE = Reader.GetOrdinal("DATA_TYPE");
                    PARAMETER_MODE = Reader.GetOrdinal("PARAMETER_MODE");
                    ORDINAL_POSITION = Reader.GetOrdinal("ORDINAL_POSITION");
                    // Unlike the function builders, every row is used here, whether or not it has
                    // a parameter name.
                    while (Reader.Read())
                    {
                        DeclareInformation.AppendFormat(
                            "DECLARE {0} AS {1};\r\n",
                            !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME)) ? Reader.GetString(VARIABLE_NAME) : "",
                            !string.IsNullOrEmpty(Reader.GetString(DATA_TYPE)) ? Reader.GetString(DATA_TYPE) : ""
                            );

                        SetInformation.AppendFormat(
                            "SET {0} = NULL;\r\n",
                            !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME)) ? Reader.GetString(VARIABLE_NAME) : ""
                            );

                        if (EXECUTEInformation.ToString().Length > 0)
                        {
                            // Named arguments go one per line, each indented by a tab. The
                            // arguments are passed by name, so their order here does not matter to
                            // SQL Server.
                            EXECUTEInformation.Append(", \r\n");
                        }
                        EXECUTEInformation.AppendFormat(
                            "\t{0} = {1}",
                            !string.IsNullOrEmpty(Reader.GetString(PARAMETER_NAME)) ? Reader.GetString(PARAMETER_NAME) : "",
                            !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME)) ? Reader.GetString(VARIABLE_NAME) : ""
                            );

                        // Only OUT and INOUT parameters are collected for the trailing SELECT. The
                        // comparison is exact and case sensitive.
                        if (!string.IsNullOrEmpty(Reader.GetString(PARAMETER_MODE)))
                        {
                            if ((Reader.GetString(PARAMETER_MODE) == "OUT") ||
                                (Reader.GetString(PARAMETER_MODE) == "INOUT"))
                            {
                                if (InformatioView.ToString().Length > 0)
                                {
                                    InformatioView.Append(", \r\n");
                                }

                                InformatioView.AppendFormat(
                                    "\t{0}",
                                    !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME)) ? Reader.GetString(VARIABLE_NAME) : "");
                            }
                        }
                    }
                    // This semicolon ends the EXECUTE statement. It is added only when the
                    // parameter set has rows.
                    EXECUTEInformation.Append(";\r\n");
                    // The output SELECT is terminated only when at least one output parameter
                    // exists.
                    if (InformatioView.ToString().Length > 0)
                    {
                        InformatioView.Append(";\r\n");
                    }
                }

                // For a procedure with @id IN and @total OUT, the result declares and nulls both
                // variables, then "EXECUTE dbo.p" with "@id = @id" and "@total = @total" on
                // tab-indented lines, then "SELECT" followed by "@total;". With no parameters,
                // only "EXECUTE dbo.p" remains.
                result = string.Format(
                    "{0}\r\n{1}\r\nEXECUTE {2}.{3} \r\n{4}\r\n{5}", //Information, Sets, Call and View
                    DeclareInformation.ToString().Length > 0 ? DeclareInformation.ToString() : "",
                    SetInformation.ToString().Length > 0 ? SetInformation.ToString() : "",
                    SchemaName,
                    ProgrammabilityName,
                    EXECUTEInformation.ToString().Length > 0 ? EXECUTEInformation.ToString() : "",
                    InformatioView.ToString().Length > 0 ? "SELECT \r\n" + InformatioView.ToString() : ""
                    );
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (DeclareInformation != null)
                {
                    GC.ReRegisterForFinalize(DeclareInformation);
                }
                if (EXECUTEInformation != null)
                {
                    GC.ReRegisterForFinalize(EXECUTEInformation);
                }
                if (InformatioView != null)
                {
                    GC.ReRegisterForFinalize(InformatioView);
                }
                GC.ReRegisterForFinalize(OBJECT_TYPE);
                GC.ReRegisterForFinalize(OBJECT_NAME);
                GC.ReRegisterForFinalize(OBJECT_SCHEMA);
                GC.ReRegisterForFinalize(PARAMETER_NAME);
                GC.ReRegisterForFinalize(VARIABLE_NAME);
                GC.ReRegisterForFinalize(DATA_TYPE);
                GC.ReRegisterForFinalize(PARAMETER_MODE);
                GC.ReRegisterForFinalize(ORDINAL_POSITION);
            }

            return result;
        }




        /// <summary>
        /// Method triggered for the F2 menu for formatting selected text 
        /// </summary>
        /// <param name="cntrl">Command Bar button</param>
        /// <param name="cancel">Hides the command bar</param>
        private static void onClickFormatSelection(CommandBarButton cntrl, ref bool cancel)
        {
            EnvDTE.TextSelection docTextSelection = null;
            TSqlStandardFormatterOptions queryFormaterOptions = null;
            TSqlStandardFormatter queryFormater = null;
            SqlFormattingManager queryFormatingManager = null;
            string SQLText = null;

            try
            {
                //Get the text to be formated
                docTextSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;
                // Only the current selection is formatted. The rest of the document is left as it
                // is.
                SQLText = docTextSelection.Text;

                // Whitespace-only selections are rejected, so the formatter never receives an
                // empty batch.
                if (SQLText.Trim().Length == 0)
                {
                    MessageBox.Show("You must select a text to be formatted.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    //Format 
                    queryFormaterOptions = new TSqlStandardFormatterOptions();
                    // These options must match the ones set in onClickFormatAll so that both
                    // commands give the same layout.
                    queryFormaterOptions.BreakJoinOnSections = true;
                    queryFormaterOptions.SpaceAfterExpandedComma = true;
                    queryFormaterOptions.TrailingCommas = true;
                    queryFormaterOptions.ExpandBooleanExpressions = true;

                    queryFormater = new TSqlStandardFormatter(queryFormaterOptions);

                    queryFormatingManager = new SqlFormattingManager();
                    queryFormatingManager.Formatter = queryFormater;

                    // The formatter returns text instead of throwing on input it cannot parse.
                    // Whatever it returns replaces the selection.
                    SQLText = queryFormatingManager.Format(SQLText);

                    //Insert the entire text
                    docTextSelection.Delete(1);
                    docTextSelection.Insert(SQLText, (int)EnvDTE.vsInsertFlags.vsInsertFlagsCollapseToEnd);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Method triggered for the F3 menu for formatting the entire text 
        /// </summary>
        /// <param name="cntrl">Command Bar button</param>
        /// <param name="cancel">Hides the command bar</param>
        private static void onClickFormatAll(CommandBarButton cntrl, ref bool cancel)
        {
            EnvDTE.TextSelection docTextSelection = null;
            TSqlStandardFormatterOptions queryFormaterOptions = null;
            TSqlStandardFormatter queryFormater = null;
            SqlFormattingManager queryFormatingManager = null;
            string SQLText = null;

            try
            {
                //Get the text to be formated
                docTextSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;

                // The whole document is selected first, so the Delete and Insert below replace all
                // of the text, not just the previous selection.
                docTextSelection.SelectAll();

                SQLText = docTextSelection.Text;

                if (SQLText.Trim().Length == 0)
                {
                    // This covers an empty document or one that holds only whitespace.
                    MessageBox.Show("There no text to be formatted.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    //Format 
                    queryFormaterOptions = new TSqlStandardFormatterOptions();
                    queryFormaterOptions.BreakJoinOnSections = true;
                    queryFormaterOptions.SpaceAfterExpandedComma = true;
                    queryFormaterOptions.TrailingCommas = true;
                    queryFormaterOptions.ExpandBooleanExpressions = true;

                    queryFormater = new TSqlStandardFormatter(queryFormaterOptions);

                    queryFormatingManager = new SqlFormattingManager();
                    queryFormatingManager.Formatter = queryFormater;

                    SQLText = queryFormatingManager.Format(SQLText);

                    //Insert the entire text
                    docTextSelection.Delete(1);
                    docTextSelection.Insert(SQLText, (int)EnvDTE.vsInsertFlags.vsInsertFlagsCollapseToEnd);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }




        /// <summary>
        /// Method to show the table information window
        /// </summary>
        /// <param name="cntrl">Command Bar button</param>
        /// <param name="cancel">Hides the command bar</param>
        private static void onClickTableInformation(CommandBarButton cntrl, ref bool cancel)
        {
            frmTableInformation windowTableInfo = null;
            string ConnectionString = null;
            EnvDTE.TextSelection docTextSelection = null;
            string databaseName = null;
            string selectedDatabaseName = null;
            string schemaName = null;
            string tableName = null;
            string findText = null;

            try
            {
                //Analysis
                docTextSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;
                if (!string.IsNullOrEmpty(docTextSelection.Text))
                {
                    if (docTextSelection.Text.Trim().Length > 0)
                    {
                        //Get objectName Clean
                        findText = docTextSelection.Text;
                        DataServerFunctions.GetOnlyTheObject(ref findText);
                        // The table name comes from the last part of the selected name. The schema
                        // is dbo when the user typed only the table name.
                        DataServerFunctions.SplitObject(findText, out selectedDatabaseName, out schemaName, out tableName);

                        //Get the database
                        databaseName = DataServerFunctions.GetDatabaseNameFromCaption(_applicationObject.ActiveWindow.Caption);

                        //Check if user has specified a database to use
                        if (!string.IsNullOrEmpty(selectedDatabaseName))
                        {
                            if (selectedDatabaseName.Trim().Length > 0)
                            {
                                databaseName = selectedDatabaseName;
                            }
                        }

                        //Get the connection
                        ConnectionString = DataServerFunctions.GetConnectionString(ServiceCache.ScriptFactory as ScriptFactory, databaseName, true);

                        windowTableInfo = new frmTableInformation();
                        // The resource queries are passed in, in the order StartWindow expects
                        // them.
                        windowTableInfo.StartWindow(
                            _package,
                            Properties.Resources.MMIcon,
                            ConnectionString, // SQLConnection
                            schemaName, //SchemeName
                            tableName, //TableName
                            Properties.Resources.MainTableInformation,
                            Properties.Resources.TableInformationColumns,
                            Properties.Resources.TableInformationPrimaryKey,
                            Properties.Resources.TableInformationForeignKeys,
                            Properties.Resources.TableInformationCheckConstraints,
                            Properties.Resources.TableInformationIndexes,
                            Properties.Resources.TableInformationIndexesColumns,
                            Properties.Resources.TableInformationTriggers
                            );
                    }
                    else
                    {
                        throw new Exception("There is no text selected.");
                    }
                }
                else
                {
                    throw new Exception("There is no text selected.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (databaseName != null)
                {
                    GC.ReRegisterForFinalize(databaseName);
                }
                if (selectedDatabaseName != null)
                {
                    GC.ReRegisterForFinalize(selectedDatabaseName);
                }
                if (schemaName != null)
                {
                    GC.ReRegisterForFinalize(schemaName);
                }
                if (tableName != null)
                {
                    GC.ReRegisterForFinalize(tableName);
                }
            }
        }

        /// <summary>
        /// Method triggered for the F7 menu 
        /// </summary>
        /// <param name="cntrl">Command Bar button</param>
        /// <param name="cancel">Hides the command bar</param>
        private static void onClickEncasulateInRegion(CommandBarButton cntrl, ref bool cancel)
        {
            frmEcapsulateCodeInRegion ecapsulateDialog = null;
            EnvDTE.TextSelection docTextSelection = null;

            try
            {
                //Analysis
                docTextSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;

                ecapsulateDialog = new frmEcapsulateCodeInRegion();
                // The selection is passed by reference so the dialog can wrap the selected code
                // directly in the editor.
                ecapsulateDialog.StartWindow(ref docTextSelection, _package, Properties.Resources.MMIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }




        /// <summary>
        /// Method triggered for the FB menu (Insert Header)
        /// </summary>
        /// <param name="cntrl">Command Bar button</param>
        /// <param name="cancel">Hides the command bar</param>
        private static void onClickInsertHeader(CommandBarButton cntrl, ref bool cancel)
        {
            EnvDTE.TextSelection docTextSelection = null;

            try
            {
                //Analysis
                docTextSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;

                // The header goes at the caret. If text is selected, Insert replaces it.
                docTextSelection.Insert(Constants.DEFAULT_HEADER.CompleteHeader, (int)EnvDTE.vsInsertFlags.vsInsertFlagsCollapseToEnd);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Method to call the model dialog box to create the CRUD for tables
        /// </summary>
        /// <param name="cntrl">Command Bar button</param>
        /// <param name="cancel">Hides the command bar</param>
        private static void onClickGenerateCRUD(CommandBarButton cntrl, ref bool cancel)
        {
            frmCRUDCreation webCrudCreationDialog = null;
            string ConnectionString = null;
            EnvDTE.TextSelection docTextSelection = null;
            string databaseName = null;
            string selectedDatabaseName = null;
            string schemaName = null;
            string tableName = null;
            string findText = null;

            try
            {
                //Analysis
                docTextSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;
                if (!string.IsNullOrEmpty(docTextSelection.Text))
                {
                    if (docTextSelection.Text.Trim().Length > 0)
                    {
                        //Get objectName Clean
                        findText = docTextSelection.Text;
                        DataServerFunctions.GetOnlyTheObject(ref findText);
                        DataServerFunctions.SplitObject(findText, out selectedDatabaseName, out schemaName, out tableName);

                        //Get the database
                        databaseName = DataServerFunctions.GetDatabaseNameFromCaption(_applicationObject.ActiveWindow.Caption);

                        //Check if user has specified a database to use
                        if (!string.IsNullOrEmpty(selectedDatabaseName))
                        {
                            if (selectedDatabaseName.Trim().Length > 0)
                            {
                                databaseName = selectedDatabaseName;
                            }
                        }

                        //Get the connection
                        ConnectionString = DataServerFunctions.GetConnectionString(ServiceCache.ScriptFactory as ScriptFactory, databaseName, true);

                        // The CRUD conditions and the default header are passed by reference, so
                        // changes made in the dialog are kept for later calls.
                        webCrudCreationDialog = new frmCRUDCreation(
                            ref _crudConditions,
                            ref Constants.DEFAULT_HEADER,
                            ConnectionString, // SQLConnection
                            schemaName, //SchemeName
                            tableName, //TableName,
                            Properties.Resources.CRUDColumns,
                            Properties.Resources.Schemas,
                            Properties.Resources.Types);
                        // The handler is attached before the window starts, so files generated
                        // during the dialog are still opened.
                        webCrudCreationDialog.FileGenerated += new frmCRUDCreation.FileGeneratedEvent(OnCRUDGenerated);
                        webCrudCreationDialog.StartWindow(_package, Properties.Resources.MMIcon);
                    }
                    else
                    {
                        throw new Exception("There is no text selected.");
                    }
                }
                else
                {
                    throw new Exception("There is no text selected.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (databaseName != null)
                {
                    GC.ReRegisterForFinalize(databaseName);
                }
                if (selectedDatabaseName != null)
                {
                    GC.ReRegisterForFinalize(selectedDatabaseName);
                }
                if (schemaName != null)
                {
                    GC.ReRegisterForFinalize(schemaName);
                }
                if (tableName != null)
                {
                    GC.ReRegisterForFinalize(tableName);
                }
            }
        }

        /// <summary>
        /// Method to open the created files after the CRUD generated
        /// </summary>
        /// <param name="FileList">Files to open</param>
        private static void OnCRUDGenerated(string[] FileList)
        {
            try
            {
                // Each generated file opens in its own primary view. The first failure ends the
                // loop, and any remaining files are not opened.
                foreach (string filePath in FileList)
                {
                    _applicationObject.ItemOperations.OpenFile(filePath, EnvDTE.Constants.vsViewKindPrimary);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Method to call the model dialog box to create copy/paste commands
        /// </summary>
        /// <param name="cntrl">Command Bar button</param>
        /// <param name="cancel">Hides the command bar</param>
        private static void onClickCopyPasteCopy(CommandBarButton cntrl, ref bool cancel)
        {
            frmCopyData copyDataForm = null;
            string connectionString = null;
            EnvDTE.TextSelection docTextSelection = null;
            string databaseName = null;
            string selectedDatabaseName = null;
            string schemaName = null;
            string function = null;
            string findText = null;
            
            try
            {
                // A selection is optional here. Without one, schema and object name stay null and
                // only the window's database is used.
                docTextSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;
                if (!string.IsNullOrEmpty(docTextSelection.Text))
                {
                    if (docTextSelection.Text.Trim().Length > 0)
                    {
                        //Get objectName Clean
                        findText = docTextSelection.Text;
                        DataServerFunctions.GetOnlyTheObject(ref findText);
                        DataServerFunctions.SplitObject(findText, out selectedDatabaseName, out schemaName, out function);
                    }
                }


                //Get the database.
                databaseName = DataServerFunctions.GetDatabaseNameFromCaption(_applicationObject.ActiveWindow.Caption);

                //Check if user has specified a database to use
                if (!string.IsNullOrEmpty(selectedDatabaseName))
                {
                    if (selectedDatabaseName.Trim().Length > 0)
                    {
                        databaseName = selectedDatabaseName;
                    }
                }

                //Get the connection
                connectionString = DataServerFunctions.GetConnectionString(ServiceCache.ScriptFactory as ScriptFactory, databaseName, true);

                // The database name is passed along with the connection string, because the copy
                // form works with a source database.
                copyDataForm = new frmCopyData(
                    Properties.Resources.MMIcon, // Copy Icon
                    connectionString, // SQLConnection
                    databaseName, // Database Name
                    schemaName, //SchemeName
                    function,
                    Properties.Resources.Schemas,
                    Properties.Resources.Types,
                    Properties.Resources.CopyAssemblies, //Assemblies
                    Properties.Resources.CopyDataTypeAssembly, //TypeAssemblies
                    Properties.Resources.CopyTables, //Tables
                    Properties.Resources.CopyIndexes, //Indexes
                    Properties.Resources.CopyForeignKeys, //ForeignKeys
                    Properties.Resources.CopyTablesColumns, //TablesColumns
                    Properties.Resources.CopyIndexesColumns, //IndexesColumns
                    Properties.Resources.CopyForeignKeysColumns, //ForeignKeysColumns
                    Properties.Resources.CopyPrimaryKey, //PrimaryKeys
                    Properties.Resources.CopyTableFunctionDependencies,
                    Properties.Resources.CopyCheckConstraints
                );
                copyDataForm.StartWindow(_package, Properties.Resources.MMIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (databaseName != null)
                {
                    GC.ReRegisterForFinalize(databaseName);
                }
                if (selectedDatabaseName != null)
                {
                    GC.ReRegisterForFinalize(selectedDatabaseName);
                }
                if (schemaName != null)
                {
                    GC.ReRegisterForFinalize(schemaName);
                }
                if (function != null)
                {
                    GC.ReRegisterForFinalize(function);
                }
            }
        }
        #endregion
    }
}
