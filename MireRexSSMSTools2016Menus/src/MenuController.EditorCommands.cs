/*
 * Handles editor menu commands in SQL Server Management Studio's query window. Each handler reads
 * the active document's selection through _applicationObject and then does one of two things: it
 * rewrites the selection (a generated call script, T-SQL formatting or a header), or it opens a
 * form. Object-based commands share one path. The selected text is reduced to an object name and
 * split into database, schema and name. The database is taken from the window caption unless the
 * selection names one, and a connection or connection string is built from
 * ServiceCache.ScriptFactory. The prepare-call command runs a resource query and hands its second
 * result set to one of three script builders, chosen by object type. Failures are shown in error
 * boxes instead of propagating to the caller.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Microsoft.VisualStudio.Shell;

using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell.ViewManager.Interop;
using Microsoft.VisualStudio.Text.UI;

using PoorMansTSqlFormatterLib.Interfaces;

using PoorMansTSqlFormatterLib.Formatters;

using PoorMansTSqlFormatterLib;

using SQLEditors;
using Microsoft.Win32;

using System.Data.SqlClient;

using System.Windows;

using MireRex.SSMSTools2016.Support;
using MireRex.SSMSTools2016.UI;

using EnvDTE;

using EnvDTE80;

using System.Data;

using Microsoft.SqlServer.Management.Common;


using Microsoft.VisualStudio.CommandBars;

using MireRex.SSMSTools2016.SaveFiles;


namespace MireRex.SSMSTools2016.Menus
{
    /// <summary>
    /// MenuController is a static class that sets all the personalization of the menus.
    /// </summary>
    public static partial class MenuController
    {
        /// <summary>
        /// OnClickPrepareFunctionsAndProcedures is a Comand Click event that reads the selected script name, build the command that calls the function adding
        /// declaration and prepare and copy those commands to the selected text to be replaced by the script.
        /// </summary>
        /// <param name="cntrl">Is the control object.</param>
        /// <param name="cancel">Is a boolean variable a flag to cancel the current operation.</param>
        private static void onClickPrepareFunctionsAndProcedures(CommandBarButton cntrl, ref bool cancel)
        {
            // These are declared before the try so the finally block can release the reader,
            // command and connection whichever step fails. Each stays null until it is created,
            // and the finally checks for null before disposing.
            SqlConnection SelectedSqlConnection = null;

            SqlCommand cmd = null;
            SqlDataReader DataReader = null;

            EnvDTE.TextSelection TSelection = null;
            string DatabaseName = null;
            string ObjectDatabaseName = null;
            string SchemaName = null;
            string ProgrammabilityName = null;
            string ProgrammabilityObject = null;
            // The starting ordinals 0, 1 and 2 are only placeholders. They are overwritten from
            // GetOrdinal once the reader has rows, so the column order of the query result does
            // not matter.
            int iObjectType = 0,
                iObjectName = 1,
                iObjectSchema = 2;
            string ObjectType = null;
            string FinalCode = null;

            try
            {
                // The cast expects the active document's selection to be an EnvDTE TextSelection.
                // If there is no active document or the cast fails, the exception falls to the
                // catch below and is shown as an error box.
                TSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;
                // A null, empty or whitespace-only selection ends in the same "There is no text
                // selected." message through the two else branches.
                if (!String.IsNullOrEmpty(TSelection.Text))
                {
                    if (TSelection.Text.Trim().Length > 0)
                    {
                        ProgrammabilityObject = TSelection.Text;
                        // GetOnlyTheObject rewrites ProgrammabilityObject in place through ref, so
                        // SplitObject works on the reduced text rather than on the raw selection.
                        DataServerFunctions.GetOnlyTheObject(ref ProgrammabilityObject);

                        DataServerFunctions.SplitObject(ProgrammabilityObject,
                                                out ObjectDatabaseName,
                                                out SchemaName,
                                                out ProgrammabilityName);

                        // The database defaults to the one read from the active window's caption.
                        // A non-blank database part from the selection overrides it below. For
                        // example, a selection split into database Sales, schema dbo and name
                        // GetTotal is looked up in Sales, whatever database the caption names.
                        DatabaseName = DataServerFunctions.GetDatabaseNameFromCaption(_applicationObject.ActiveWindow.Caption);

                        if (!String.IsNullOrEmpty(ObjectDatabaseName))
                        {
                            if (ObjectDatabaseName.Trim().Length > 0)
                            {
                                DatabaseName = ObjectDatabaseName;
                            }
                        }

                        // GetConnection returns a connection that still has to be opened here. It
                        // is assigned before Open, so the finally can dispose it even if opening
                        // fails.
                        SelectedSqlConnection = DataServerFunctions.GetConnection(ServiceCache.ScriptFactory as ScriptFactory, DatabaseName
                                                                                 , true);
                        try
                        {
                            SelectedSqlConnection.Open();
                        }
                        catch (Exception)
                        {
                            // Any open failure is replaced with this one fixed message, so the
                            // original exception's details do not reach the error box.
                            throw new Exception("Wasn't possible to establish a connection with the Server.");
                        }
                        // The resource text is a format string whose two placeholders receive the
                        // parameter names. The schema and object name then reach the server as
                        // bound values rather than being spliced into the SQL text.
                        cmd = new SqlCommand(string.Format(Properties.Resources.ProcedureAndFunctionInfo
                                                          , "@SchemaNameValue"
                                                          , "@ProgrammabilityNameValue"), SelectedSqlConnection);
                        // A null name from SplitObject is sent as an empty string, so each
                        // parameter carries a value when the command runs.
                        cmd.Parameters.AddWithValue("@SchemaNameValue", SchemaName ?? "");
                        cmd.Parameters.AddWithValue("@ProgrammabilityNameValue", ProgrammabilityName ?? "");

                        // The command yields two result sets read in order. The first describes
                        // the object (OBJECT_TYPE, OBJECT_NAME, OBJECT_SCHEMA), and the second,
                        // reached with NextResult, lists the parameters used by the call builders.
                        DataReader = cmd.ExecuteReader();

                        if (DataReader.HasRows)
                        {
                            iObjectType = DataReader.GetOrdinal("OBJECT_TYPE");
                            iObjectName = DataReader.GetOrdinal("OBJECT_NAME");
                            iObjectSchema = DataReader.GetOrdinal("OBJECT_SCHEMA");

                            // If several rows come back, the last row wins. A non-blank schema or
                            // name from the server replaces what the user typed, so the generated
                            // call uses the server's spelling. A blank type becomes an empty
                            // string, which is rejected below.
                            while (DataReader.Read())
                            {
                                SchemaName = (!String.IsNullOrEmpty(DataReader.GetString(iObjectSchema)) ? DataReader.GetString(iObjectSchema) : SchemaName);
                                ProgrammabilityName = (!String.IsNullOrEmpty(DataReader.GetString(iObjectName)) ? DataReader.GetString(iObjectName) : ProgrammabilityName);
                                ObjectType = (!String.IsNullOrEmpty(DataReader.GetString(iObjectType)) ? DataReader.GetString(iObjectType) : "");
                            }
                            // This moves the same reader to the parameter result set. The builders
                            // receive it by ref and start reading from its first row, so this call
                            // must come before the switch.
                            DataReader.NextResult();

                            if (!String.IsNullOrEmpty(ObjectType))
                            {
                                if (ObjectType.Trim().Length > 0)
                                {
                                    // Type codes are compared after trimming and lower-casing, so
                                    // "FN " matches "fn". Scalar functions, table functions and
                                    // procedures each have their own builder. Any other code
                                    // leaves FinalCode null, so the selection is left unchanged
                                    // and no message is shown.
                                    switch (ObjectType.Trim().ToLower())
                                    {
                                        case "fn":
                                            FinalCode = GetScalarFuncionCall(SchemaName, ProgrammabilityName, ref DataReader);
                                            break;
                                        case "tf":
                                            FinalCode = GetTableFuncionCall(SchemaName, ProgrammabilityName, ref DataReader);
                                            break;
                                        case "p":
                                            FinalCode = GetProcedureCall(SchemaName, ProgrammabilityName, ref DataReader);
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
                            // FinalCode is also null when a builder caught its own error and
                            // already showed it. The editor is therefore touched only when a
                            // script was actually built.
                            if (FinalCode != null)
                            {
                                // The selected object name is removed and the generated script is
                                // inserted in its place, so the script lands exactly where the
                                // name was.
                                TSelection.Delete(1);
                                TSelection.Insert(FinalCode, 1);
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
                // System.Windows is also imported and has its own MessageBox, hence the fully
                // qualified WinForms type. Every failure above ends here as an error box,
                // including the "doesn't exist" and "no text selected" exceptions thrown on
                // purpose, and the method then returns normally.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error"
                        , System.Windows.Forms.MessageBoxButtons.OK
                        , System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                // Resources are released in reverse order of creation: the reader first, then the
                // command, then the connection it ran on.
                if (DataReader != null)
                {
                    if (!DataReader.IsClosed)
                    {
                        DataReader.Close();
                    }
                    DataReader.Dispose();
                }

                if (cmd != null)
                {
                    cmd.Dispose();
                }

                if (SelectedSqlConnection != null)
                {
                    if ((SelectedSqlConnection.State != ConnectionState.Closed) || (SelectedSqlConnection.State != ConnectionState.Broken))
                        SelectedSqlConnection.Close();
                    SelectedSqlConnection.Dispose();
                }

                if (DatabaseName != null)
                {
                    GC.ReRegisterForFinalize(DatabaseName);
                }
                if (ObjectDatabaseName != null)
                {
                    GC.ReRegisterForFinalize(ObjectDatabaseName);
                }
                if (SchemaName != null)
                {
                    GC.ReRegisterForFinalize(SchemaName);
                }
                if (ProgrammabilityName != null)
                {
                    GC.ReRegisterForFinalize(ProgrammabilityName);
                }
                if (ObjectType != null)
                {
                    GC.ReRegisterForFinalize(ObjectType);
                }
                GC.ReRegisterForFinalize(iObjectType);
                GC.ReRegisterForFinalize(iObjectName);
                GC.ReRegisterForFinalize(iObjectSchema);
            }
        }

        /// <summary>
        /// GetScalarFuncionCall reads the Scalar Function information and create a command that calls the function adding
        /// declaration and prepare.
        /// </summary>
        /// <param name="SchemaName">Is schema properties value.</param>
        /// <param name="ProgrammabilityName">Is the Scalar Functions name.</param>
        /// <param name="Reader">Is the SqlDataReader object that contents the Scalar Function properties.</param>
        private static string GetScalarFuncionCall(string SchemaName, string ProgrammabilityName, ref SqlDataReader Reader)
        {
            // ReturnError holds the generated script, not an error. It stays null if anything
            // throws, and that null is what the caller tests before editing the document.
            string ReturnError = null;
            StringBuilder StrDeclares = null;
            StringBuilder StrSetNull = null;
            StringBuilder StrParametersFunction = null;
            // As in the caller, these starting values are placeholders replaced by GetOrdinal.
            // When the reader has no rows, no column is read at all.
            int iObjectType = 0,
                iObjectName = 1,
                iObjectSchema = 2,
                iParameterName = 3,
                iVariableName = 4,
                iDataType = 5,
                iParameterMode = 6,
                iOrdinalPosition = 7;

            try
            {
                StrDeclares = new StringBuilder();
                StrSetNull = new StringBuilder();
                StrParametersFunction = new StringBuilder();
                // With no parameter rows all three builders stay empty, and the result is only the
                // call with empty parentheses, e.g. "\r\n\r\nSELECT dbo.fnNow();".
                if (Reader.HasRows)
                {
                    iObjectType = Reader.GetOrdinal("OBJECT_TYPE");
                    iObjectName = Reader.GetOrdinal("OBJECT_NAME");
                    iObjectSchema = Reader.GetOrdinal("OBJECT_SCHEMA");
                    iParameterName = Reader.GetOrdinal("PARAMETER_NAME");
                    iVariableName = Reader.GetOrdinal("VARIABLE_NAME");
                    iDataType = Reader.GetOrdinal("DATA_TYPE");
                    iParameterMode = Reader.GetOrdinal("PARAMETER_MODE");
                    iOrdinalPosition = Reader.GetOrdinal("ORDINAL_POSITION");
                    // Each row of the parameter result set describes one parameter. GetString
                    // throws on a SQL NULL in any column it reads; the catch turns that into an
                    // error box and a null result.
                    while (Reader.Read())
                    {
                        // Rows whose PARAMETER_NAME is empty or whitespace are skipped entirely,
                        // adding no DECLARE, no SET and no argument.
                        if (!String.IsNullOrEmpty(Reader.GetString(iParameterName)))
                        {
                            if (Reader.GetString(iParameterName).Trim().Length > 0)
                            {
                                // Example: rows with VARIABLE_NAME @pId and DATA_TYPE int, and
                                // @pName with varchar(50), give "DECLARE @pId AS int;" and
                                // "DECLARE @pName AS varchar(50);". They also give two matching
                                // "SET ... = NULL;" lines and the argument list "@pId, @pName".
                                StrDeclares.AppendFormat("DECLARE {0} AS {1};\r\n", (!String.IsNullOrEmpty(Reader.GetString(iVariableName)) ? Reader.GetString(iVariableName) : "")
                                                                                  , (!String.IsNullOrEmpty(Reader.GetString(iDataType)) ? Reader.GetString(iDataType) : ""));
                                StrSetNull.AppendFormat("SET {0} = NULL;\r\n", (!String.IsNullOrEmpty(Reader.GetString(iVariableName)) ? Reader.GetString(iVariableName) : ""));
                                // The separator is written only once the list already holds text,
                                // so the first argument has no leading comma.
                                if (StrParametersFunction.ToString().Length > 0)
                                {
                                    StrParametersFunction.Append(", ");
                                }
                                StrParametersFunction.AppendFormat("{0}", (!String.IsNullOrEmpty(Reader.GetString(iVariableName)) ? Reader.GetString(iVariableName) : ""));

                            }
                        }
                    }
                }

                // The script is laid out as the DECLARE block, a line break, the SET block, a line
                // break, then the call. Each block already ends its own lines with CRLF. With the
                // example above and schema dbo, name fnLookup, the last line is "SELECT
                // dbo.fnLookup(@pId, @pName);".
                ReturnError = string.Format("{0}\r\n{1}\r\nSELECT {2}.{3}({4});"
                                        , (StrDeclares.ToString().Length > 0 ? StrDeclares.ToString() : "")
                                        , (StrSetNull.ToString().Length > 0 ? StrSetNull.ToString() : "")
                                        , (SchemaName)
                                        , (ProgrammabilityName)
                                        , (StrParametersFunction.ToString().Length > 0 ? StrParametersFunction.ToString() : ""));
            }
            catch (Exception ex)
            {
                // Errors are shown here and not rethrown. The caller can tell a failure only by
                // the null return, and it then skips the edit without showing a second message.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error"
                , System.Windows.Forms.MessageBoxButtons.OK
                , System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                if (StrDeclares != null)
                {
                    GC.ReRegisterForFinalize(StrDeclares);
                }
                if (StrParametersFunction != null)
                {
                    GC.ReRegisterForFinalize(StrParametersFunction);
                }
                GC.ReRegisterForFinalize(iObjectType);
                GC.ReRegisterForFinalize(iObjectName);
                GC.ReRegisterForFinalize(iObjectSchema);
                GC.ReRegisterForFinalize(iParameterName);
                GC.ReRegisterForFinalize(iVariableName);
                GC.ReRegisterForFinalize(iDataType);
                GC.ReRegisterForFinalize(iParameterMode);
                GC.ReRegisterForFinalize(iOrdinalPosition);
            }
            return ReturnError;
        }

        /// <summary>
        /// GetTableFuncionCall reads the Table Function information and create a command that calls the function adding
        /// declaration and prepare.
        /// </summary>
        /// <param name="SchemaName">Is schema properties value.</param>
        /// <param name="ProgrammabilityName">Is the Table Functions name.</param>
        /// <param name="Reader">Is the SqlDataReader object that contents the Table Function properties.</param>
        private static string GetTableFuncionCall(string SchemaName, string ProgrammabilityName, ref SqlDataReader Reader)
        {
            // This follows the same row handling as GetScalarFuncionCall. The only difference is
            // the last line, which queries the function with SELECT * FROM as a row source instead
            // of selecting its value.
            string ReturnError = null;
            StringBuilder StrDeclares = null;
            StringBuilder StrSetNull = null;
            StringBuilder StrParametersFunction = null;
            int iObjectType = 0,
                iObjectName = 1,
                iObjectSchema = 2,
                iParameterName = 3,
                iVariableName = 4,
                iDataType = 5,
                iParameterMode = 6,
                iOrdinalPosition = 7;

            try
            {
                StrDeclares = new StringBuilder();
                StrSetNull = new StringBuilder();
                StrParametersFunction = new StringBuilder();
                if (Reader.HasRows)
                {
                    iObjectType = Reader.GetOrdinal("OBJECT_TYPE");
                    iObjectName = Reader.GetOrdinal("OBJECT_NAME");
                    iObjectSchema = Reader.GetOrdinal("OBJECT_SCHEMA");
                    iParameterName = Reader.GetOrdinal("PARAMETER_NAME");
                    iVariableName = Reader.GetOrdinal("VARIABLE_NAME");
                    iDataType = Reader.GetOrdinal("DATA_TYPE");
                    iParameterMode = Reader.GetOrdinal("PARAMETER_MODE");
                    iOrdinalPosition = Reader.GetOrdinal("ORDINAL_POSITION");
                    // Rows with a blank PARAMETER_NAME are skipped. Every other row adds a DECLARE
                    // line, a "SET ... = NULL;" line and an argument, with arguments joined by ",
                    // ".
                    while (Reader.Read())
                    {
                        if (!String.IsNullOrEmpty(Reader.GetString(iParameterName)))
                        {
                            if (Reader.GetString(iParameterName).Trim().Length > 0)
                            {
                                StrDeclares.AppendFormat("DECLARE {0} AS {1};\r\n", (!String.IsNullOrEmpty(Reader.GetString(iVariableName)) ? Reader.GetString(iVariableName) : "")
                                                                                  , (!String.IsNullOrEmpty(Reader.GetString(iDataType)) ? Reader.GetString(iDataType) : ""));
                                StrSetNull.AppendFormat("SET {0} = NULL;\r\n", (!String.IsNullOrEmpty(Reader.GetString(iVariableName)) ? Reader.GetString(iVariableName) : ""));
                                if (StrParametersFunction.ToString().Length > 0)
                                {
                                    StrParametersFunction.Append(", ");
                                }
                                StrParametersFunction.AppendFormat("{0}", (!String.IsNullOrEmpty(Reader.GetString(iVariableName)) ? Reader.GetString(iVariableName) : ""));

                            }
                        }
                    }
                }

                // Example: variables @pFrom and @pTo, both of type date, give two DECLAREs, two
                // SETs and "SELECT * FROM dbo.fnRange(@pFrom, @pTo);". With no parameter rows the
                // last line is "SELECT * FROM dbo.fnRange();".
                ReturnError = string.Format("{0}\r\n{1}\r\nSELECT * FROM {2}.{3}({4});"
                                        , (StrDeclares.ToString().Length > 0 ? StrDeclares.ToString() : "")
                                        , (StrSetNull.ToString().Length > 0 ? StrSetNull.ToString() : "")
                                        , (SchemaName)
                                        , (ProgrammabilityName)
                                        , (StrParametersFunction.ToString().Length > 0 ? StrParametersFunction.ToString() : ""));
            }
            catch (Exception ex)
            {
                // A failure, including a SQL NULL met by GetString, shows this box and leaves the
                // result null. The caller then leaves the selection unchanged.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error"
                , System.Windows.Forms.MessageBoxButtons.OK
                , System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                if (StrDeclares != null)
                {
                    GC.ReRegisterForFinalize(StrDeclares);
                }
                if (StrParametersFunction != null)
                {
                    GC.ReRegisterForFinalize(StrParametersFunction);
                }
                GC.ReRegisterForFinalize(iObjectType);
                GC.ReRegisterForFinalize(iObjectName);
                GC.ReRegisterForFinalize(iObjectSchema);
                GC.ReRegisterForFinalize(iParameterName);
                GC.ReRegisterForFinalize(iVariableName);
                GC.ReRegisterForFinalize(iDataType);
                GC.ReRegisterForFinalize(iParameterMode);
                GC.ReRegisterForFinalize(iOrdinalPosition);
            }
            return ReturnError;
        }

        /// <summary>
        /// GetProcedureCall reads the Procedure information and create a command that calls the function adding
        /// declaration and prepare.
        /// </summary>
        /// <param name="SchemaName">Is schema properties value.</param>
        /// <param name="ProgrammabilityName">Is the Procedures name.</param>
        /// <param name="Reader">Is the SqlDataReader object that contents the Procedure properties.</param>
        private static string GetProcedureCall(string SchemaName, string ProgrammabilityName, ref SqlDataReader Reader)
        {
            // Builds a DECLARE/SET/EXECUTE script that calls a stored procedure with named
            // arguments. Variables of OUT and INOUT parameters are also listed in a trailing
            // SELECT. The result is null after an error box if reading fails.
            string ReturnError = null;
            StringBuilder StrDeclares = null;
            StringBuilder StrSetNull = null;
            StringBuilder StrParametersProcedure = null;
            StringBuilder StrSelectParameters = null;
            int iObjectType = 0,
                iObjectName = 1,
                iObjectSchema = 2,
                iParameterName = 3,
                iVariableName = 4,
                iDataType = 5,
                iParameterMode = 6,
                iOrdinalPosition = 7;

            try
            {
                StrDeclares = new StringBuilder();
                StrSetNull = new StringBuilder();
                StrParametersProcedure = new StringBuilder();
                StrSelectParameters = new StringBuilder();
                if (Reader.HasRows)
                {
                    iObjectType = Reader.GetOrdinal("OBJECT_TYPE");
                    iObjectName = Reader.GetOrdinal("OBJECT_NAME"); ;
                    iObjectSchema = Reader.GetOrdinal("OBJECT_SCHEMA");
                    iParameterName = Reader.GetOrdinal("PARAMETER_NAME");
                    iVariableName = Reader.GetOrdinal("VARIABLE_NAME");
                    iDataType = Reader.GetOrdinal("DATA_TYPE");
                    iParameterMode = Reader.GetOrdinal("PARAMETER_MODE");
                    iOrdinalPosition = Reader.GetOrdinal("ORDINAL_POSITION");

                    // Unlike the function builders, there is no blank-name filter here: every row
                    // adds a DECLARE, a SET and an argument line.
                    while (Reader.Read())
                    {
                        StrDeclares.AppendFormat("DECLARE {0} AS {1};\r\n", (!String.IsNullOrEmpty(Reader.GetString(iVariableName)) ? Reader.GetString(iVariableName) : "")
                                                                          , (!String.IsNullOrEmpty(Reader.GetString(iDataType)) ? Reader.GetString(iDataType) : ""));
                        StrSetNull.AppendFormat("SET {0} = NULL;\r\n", (!String.IsNullOrEmpty(Reader.GetString(iVariableName)) ? Reader.GetString(iVariableName) : ""));
                        // Arguments are written one per line, tab-indented as "\tparameter =
                        // variable", and joined by "," plus a line break. The separator is written
                        // only once the list already holds text.
                        if (StrParametersProcedure.ToString().Length > 0)
                        {
                            StrParametersProcedure.Append(", \r\n");
                        }
                        StrParametersProcedure.AppendFormat("\t{0} = {1}", (!String.IsNullOrEmpty(Reader.GetString(iParameterName)) ? Reader.GetString(iParameterName) : ""),
                                                                         (!String.IsNullOrEmpty(Reader.GetString(iVariableName)) ? Reader.GetString(iVariableName) : ""));
                        // The mode is compared case-sensitively against exactly "OUT" and "INOUT".
                        // Matching variables are gathered, one per line, for the SELECT placed
                        // after the EXECUTE.
                        if (!String.IsNullOrEmpty(Reader.GetString(iParameterMode)))
                        {
                            if (Reader.GetString(iParameterMode) == "OUT" || Reader.GetString(iParameterMode) == "INOUT")
                            {
                                if (StrSelectParameters.ToString().Length > 0)
                                {
                                    StrSelectParameters.Append(", \r\n");
                                }
                                StrSelectParameters.AppendFormat("\t{0}", (!String.IsNullOrEmpty(Reader.GetString(iVariableName)) ? Reader.GetString(iVariableName) : ""));
                            }
                        }
                    }
                    // The closing semicolon is added after the loop inside the HasRows branch. A
                    // procedure without parameter rows therefore gets no argument lines and no
                    // semicolon.
                    StrParametersProcedure.Append(";\r\n");
                    // The SELECT list is closed only when at least one OUT or INOUT variable was
                    // found. Otherwise it stays empty and the SELECT is left out of the script.
                    if (StrSelectParameters.ToString().Length > 0)
                    {
                        StrSelectParameters.Append(";\r\n");
                    }
                }
                // Example: take rows (@Id, @vId, int, IN) and (@Total, @vTotal, money, INOUT) for
                // dbo.uspCalc. They give two DECLAREs and two SETs, then "EXECUTE dbo.uspCalc ",
                // "\t@Id = @vId, " and "\t@Total = @vTotal;" on separate lines. After a blank line
                // come "SELECT " and "\t@vTotal;".
                ReturnError = string.Format("{0}\r\n{1}\r\nEXECUTE {2}.{3} \r\n{4}\r\n{5}"
                        , (StrDeclares.ToString().Length > 0 ? StrDeclares.ToString() : "")
                        , (StrSetNull.ToString().Length > 0 ? StrSetNull.ToString() : "")
                        , (SchemaName)
                        , (ProgrammabilityName)
                        , (StrParametersProcedure.ToString().Length > 0 ? StrParametersProcedure.ToString() : "")
                        , (StrSelectParameters.ToString().Length > 0 ? "SELECT \r\n" + StrSelectParameters.ToString() : ""));
            }
            catch (Exception ex)
            {
                // As in the function builders, the error is shown here and the caller sees only
                // the null return.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error"
                , System.Windows.Forms.MessageBoxButtons.OK
                , System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                if (StrDeclares != null)
                {
                    GC.ReRegisterForFinalize(StrDeclares);
                }
                if (StrParametersProcedure != null)
                {
                    GC.ReRegisterForFinalize(StrParametersProcedure);
                }
                if (StrSelectParameters != null)
                {
                    GC.ReRegisterForFinalize(StrSelectParameters);
                }
                GC.ReRegisterForFinalize(iObjectType);
                GC.ReRegisterForFinalize(iObjectName);
                GC.ReRegisterForFinalize(iObjectSchema);
                GC.ReRegisterForFinalize(iParameterName);
                GC.ReRegisterForFinalize(iVariableName);
                GC.ReRegisterForFinalize(iDataType);
                GC.ReRegisterForFinalize(iParameterMode);
                GC.ReRegisterForFinalize(iOrdinalPosition);
            }
            return ReturnError;
        }

        /// <summary>
        /// onClickFormatSelection is a Comand Click event that formats the selected text.
        /// </summary>
        /// <param name="cntrl">Is the control object.</param>
        /// <param name="cancel">Is a boolean variable a flag to cancel the current operation.</param>
        private static void onClickFormatSelection(CommandBarButton cntrl, ref bool cancel)
        {
            // Formats only the selected text with the PoorMansTSqlFormatterLib standard formatter
            // and writes the result back over the selection.
            EnvDTE.TextSelection TSelection = null;
            TSqlStandardFormatterOptions FormatOptions = null;
            TSqlStandardFormatter Formatter = null;
            SqlFormattingManager Manager = null;
            string SelectionText = null;
            try
            {
                TSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;
                SelectionText = TSelection.Text;
                // A whitespace-only selection stops with a warning and is never sent to the
                // formatter, so the editor text is unchanged.
                if (SelectionText.Trim().Length == 0)
                {
                    System.Windows.Forms.MessageBox.Show("You must select a text to be formatted.", "Warning"
                            , System.Windows.Forms.MessageBoxButtons.OK
                            , System.Windows.Forms.MessageBoxIcon.Warning);
                    return;
                }
                // A new options object is built on each click, with four options switched on and
                // the rest left at the library's defaults. onClickFormatAll sets the same four
                // options, so both places must be changed to keep the two commands formatting
                // alike.
                FormatOptions = new TSqlStandardFormatterOptions();
                FormatOptions.BreakJoinOnSections = true;
                FormatOptions.SpaceAfterExpandedComma = true;
                FormatOptions.TrailingCommas = true;
                FormatOptions.ExpandBooleanExpressions = true;
                Formatter = new TSqlStandardFormatter(FormatOptions);
                Manager = new SqlFormattingManager();
                // The manager formats with whatever formatter is assigned to it, so the assignment
                // must come before Format is called.
                Manager.Formatter = Formatter;

                SelectionText = Manager.Format(SelectionText);

                // The selection is replaced only after Format has returned. If formatting throws,
                // the catch runs first and the editor keeps its original text.
                TSelection.Delete(1);
                TSelection.Insert(SelectionText, 1);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error"
                        , System.Windows.Forms.MessageBoxButtons.OK
                        , System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// onClickFormatAll is a Comand Click event that formats all the code of the window.
        /// </summary>
        /// <param name="cntrl">Is the control object.</param>
        /// <param name="cancel">Is a boolean variable a flag to cancel the current operation.</param>
        private static void onClickFormatAll(CommandBarButton cntrl, ref bool cancel)
        {
            EnvDTE.TextSelection TSelection = null;
            TSqlStandardFormatterOptions FormatOptions = null;
            TSqlStandardFormatter Formatter = null;
            SqlFormattingManager Manager = null;
            string SelectionText = null;
            try
            {
                TSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;
                // Selecting all first makes the whole document both the formatter's input and the
                // text that gets replaced, reusing the same replace steps as
                // onClickFormatSelection. When the warning below returns early, the whole document
                // stays selected.
                TSelection.SelectAll();
                SelectionText = TSelection.Text;
                if (SelectionText.Trim().Length == 0)
                {
                    System.Windows.Forms.MessageBox.Show("There no text to be formatted.", "Warning"
                            , System.Windows.Forms.MessageBoxButtons.OK
                            , System.Windows.Forms.MessageBoxIcon.Warning);
                    return;
                }
                // These are the same four options as in onClickFormatSelection, built anew on each
                // click.
                FormatOptions = new TSqlStandardFormatterOptions();
                FormatOptions.BreakJoinOnSections = true;
                FormatOptions.SpaceAfterExpandedComma = true;
                FormatOptions.TrailingCommas = true;
                FormatOptions.ExpandBooleanExpressions = true;
                Formatter = new TSqlStandardFormatter(FormatOptions);
                Manager = new SqlFormattingManager();
                Manager.Formatter = Formatter;

                SelectionText = Manager.Format(SelectionText);

                // The entire document text is swapped for the formatted output in one delete and
                // insert.
                TSelection.Delete(1);
                TSelection.Insert(SelectionText, 1);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error"
                        , System.Windows.Forms.MessageBoxButtons.OK
                        , System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// onClickTableInformation is a Comand Click event that reads the information of the selected table name and shows that in the
        /// "Table Information window".
        /// </summary>
        /// <param name="cntrl">Is the control object.</param>
        /// <param name="cancel">Is a boolean variable a flag to cancel the current operation.</param>
        private static void onClickTableInformation(CommandBarButton cntrl, ref bool cancel)
        {
            // Resolves the selected table the same way as onClickPrepareFunctionsAndProcedures. It
            // passes a connection string rather than an open connection, so this method itself
            // opens nothing to release.
            frmTableInformation TableInformation = null;
            string ConnectionString = null;
            EnvDTE.TextSelection TSelection = null;
            string DatabaseName = null;
            string ObjectDatabaseName = null;
            string SchemaName = null;
            string TableName = null;
            string TableObject = null;

            try
            {
                TSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;
                if (!String.IsNullOrEmpty(TSelection.Text))
                {
                    if (TSelection.Text.Trim().Length > 0)
                    {
                        TableObject = TSelection.Text;
                        DataServerFunctions.GetOnlyTheObject(ref TableObject);
                        DataServerFunctions.SplitObject(TableObject,
                                                out ObjectDatabaseName,
                                                out SchemaName,
                                                out TableName);

                        // The caption's database is used unless the selection carried its own
                        // database part, checked just below.
                        DatabaseName = DataServerFunctions.GetDatabaseNameFromCaption(_applicationObject.ActiveWindow.Caption);

                        if (!String.IsNullOrEmpty(ObjectDatabaseName))
                        {
                            if (ObjectDatabaseName.Trim().Length > 0)
                            {
                                DatabaseName = ObjectDatabaseName;
                            }
                        }
                        // Only the connection string is built here; frmTableInformation receives
                        // it together with the split schema and table names.
                        ConnectionString = DataServerFunctions.GetConnectionString(ServiceCache.ScriptFactory as ScriptFactory, DatabaseName, true);

                        TableInformation = new frmTableInformation();
                        // The form receives the package, the icon, the connection string, the
                        // schema and table names, and one resource text for each section: main,
                        // columns, primary key, foreign keys, check constraints, indexes, index
                        // columns and triggers.
                        TableInformation.StartWindow(_package, Properties.Resources.MMIcon, ConnectionString, SchemaName, TableName, Properties.Resources.MainTableInformation
                                                    , Properties.Resources.TableInformationColumns, Properties.Resources.TableInformationPrimaryKey
                                                    , Properties.Resources.TableInformationForeignKeys, Properties.Resources.TableInformationCheckConstraints
                                                    , Properties.Resources.TableInformationIndexes, Properties.Resources.TableInformationIndexesColumns
                                                    , Properties.Resources.TableInformationTriggers);
                    }
                    else
                    {
                        // A whitespace-only selection is reported with the same message as an
                        // empty one.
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
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error"
                        , System.Windows.Forms.MessageBoxButtons.OK
                        , System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                if (DatabaseName != null)
                {
                    GC.ReRegisterForFinalize(DatabaseName);
                }
                if (ObjectDatabaseName != null)
                {
                    GC.ReRegisterForFinalize(ObjectDatabaseName);
                }
                if (SchemaName != null)
                {
                    GC.ReRegisterForFinalize(SchemaName);
                }

                if (TableName != null)
                {
                    GC.ReRegisterForFinalize(TableName);
                }

                if (TableObject != null)
                {
                    GC.ReRegisterForFinalize(TableObject);
                }
            }

        }

        /// <summary>
        /// onClickEncasulateInRegion is a Comand Click event that calls the "Ecapsulate code in region" form passing the current
        /// text selection.
        /// </summary>
        /// <param name="cntrl">Is the control object.</param>
        /// <param name="cancel">Is a boolean variable a flag to cancel the current operation.</param>
        private static void onClickEncasulateInRegion(CommandBarButton cntrl, ref bool cancel)
        {
            // Hands the current selection straight to frmEcapsulateCodeInRegion without checking
            // whether any text is selected. The form gets the editor's TextSelection object
            // itself, by ref, rather than a copy of its text.
            EnvDTE.TextSelection TSelection = null;
            frmEcapsulateCodeInRegion EcapsulateCode = null;
            try
            {
                TSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;

                EcapsulateCode = new frmEcapsulateCodeInRegion();
                EcapsulateCode.StartWindow(ref TSelection, _package, Properties.Resources.MMIcon);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error"
                        , System.Windows.Forms.MessageBoxButtons.OK
                        , System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// onClickInsertHeader is a Comand Click event that inserts an header at the current selection.
        /// </summary>
        /// <param name="cntrl">Is the control object.</param>
        /// <param name="cancel">Is a boolean variable a flag to cancel the current operation.</param>
        private static void onClickInsertHeader(CommandBarButton cntrl, ref bool cancel)
        {
            EnvDTE.TextSelection TSelection = null;
            try
            {
                // Inserts Support.Constants.DEFAULT_HEADER.CompleteHeader at the current
                // selection, with no check on what is selected. The same DEFAULT_HEADER field is
                // passed by ref to frmCRUDCreation in onClickGenerateCRUD.
                TSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;
                TSelection.Insert(Support.Constants.DEFAULT_HEADER.CompleteHeader, 1);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error"
                        , System.Windows.Forms.MessageBoxButtons.OK
                        , System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// onClickGenerateCRUD is a Comand Click event that reads the selected table name and calls
        /// the frmCRUDCreation form.
        /// </summary>
        /// <param name="cntrl">Is the control object.</param>
        /// <param name="cancel">Is a boolean variable a flag to cancel the current operation.</param>
        private static void onClickGenerateCRUD(CommandBarButton cntrl, ref bool cancel)
        {
            // Resolves the selected table like the other table commands, then opens
            // frmCRUDCreation with the connection string and several resource texts.
            frmCRUDCreation CRUDForm = null;
            string ConnectionString = null;
            EnvDTE.TextSelection TSelection = null;
            string DatabaseName = null;
            string ObjectDatabaseName = null;
            string SchemaName = null;
            string TableName = null;
            string TableObject = null;

            try
            {
                TSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;
                if (!String.IsNullOrEmpty(TSelection.Text))
                {
                    if (TSelection.Text.Trim().Length > 0)
                    {
                        TableObject = TSelection.Text;
                        DataServerFunctions.GetOnlyTheObject(ref TableObject);
                        DataServerFunctions.SplitObject(TableObject,
                                                out ObjectDatabaseName,
                                                out SchemaName,
                                                out TableName);

                        // The database from the caption is replaced below when the selection names
                        // its own database.
                        DatabaseName = DataServerFunctions.GetDatabaseNameFromCaption(_applicationObject.ActiveWindow.Caption);

                        if (!String.IsNullOrEmpty(ObjectDatabaseName))
                        {
                            if (ObjectDatabaseName.Trim().Length > 0)
                            {
                                DatabaseName = ObjectDatabaseName;
                            }
                        }

                        ConnectionString = DataServerFunctions.GetConnectionString(ServiceCache.ScriptFactory as ScriptFactory, DatabaseName
                                                                                 , true);


                        // _crudConditions and Support.Constants.DEFAULT_HEADER are passed by ref,
                        // so the form receives the shared static fields themselves rather than
                        // copies of their values.
                        CRUDForm = new frmCRUDCreation(ref _crudConditions, ref Support.Constants.DEFAULT_HEADER, ConnectionString, SchemaName, TableName,
                                                       Properties.Resources.CRUDColumns, Properties.Resources.Schemas, Properties.Resources.Types);

                        // The handler is attached before StartWindow, so files the form reports
                        // through FileGenerated are opened in the editor by OnCRUDGenerated.
                        CRUDForm.FileGenerated += new frmCRUDCreation.FileGeneratedEvent(OnCRUDGenerated);

                        CRUDForm.StartWindow(_package, Properties.Resources.MMIcon);
                    }
                    else
                    {
                        // A whitespace-only selection is rejected with the same message as an
                        // empty one, before any connection string is built.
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
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error"
                        , System.Windows.Forms.MessageBoxButtons.OK
                        , System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                if (DatabaseName != null)
                {
                    GC.ReRegisterForFinalize(DatabaseName);
                }
                if (ObjectDatabaseName != null)
                {
                    GC.ReRegisterForFinalize(ObjectDatabaseName);
                }
                if (SchemaName != null)
                {
                    GC.ReRegisterForFinalize(SchemaName);
                }

                if (TableName != null)
                {
                    GC.ReRegisterForFinalize(TableName);
                }

                if (TableObject != null)
                {
                    GC.ReRegisterForFinalize(TableObject);
                }
            }
        }

        /// <summary>
        /// OnCRUDGenerated function is an event that is raised when any CRUD file is generated on the database folder.
        /// </summary>
        /// <param name="FileList"> Is a list of filename path of the file generated.</param>
        private static void OnCRUDGenerated(string[] FileList)
        {
            // Opens each reported file in its primary view, in array order. If one open throws,
            // the remaining files are skipped and a single error box shows the message. A null
            // FileList also ends in this catch.
            try
            {
                foreach (string item in FileList)
                {
                    //If the file wasn't open before the OpenFile function doesn't complain, only open it.
                    _applicationObject.ItemOperations.OpenFile(item, EnvDTE.Constants.vsViewKindPrimary);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error"
                                , System.Windows.Forms.MessageBoxButtons.OK
                                , System.Windows.Forms.MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// onClickCopyPasteCopy is the event that is raised when the "Table and ALL Dependencies" menu is called.
        /// This event reads the current caption information and the selected table to show in the Copy Form where
        /// the information will be generates.
        /// </summary>
        /// <param name="cntrl">Is the pointer where the command is called.</param>
        /// <param name="cancel">Is used to cancel a operation.</param>
        private static void onClickCopyPasteCopy(CommandBarButton cntrl, ref bool cancel)
        {
            // Opens frmCopyData for the selected table, or for no table at all when nothing usable
            // is selected.
            frmCopyData CopyDataForm = null;
            string ConnectionString = null;
            EnvDTE.TextSelection TSelection = null;
            string DatabaseName = null;
            string ObjectDatabaseName = null;
            string SchemaName = null;
            string TableName = null;
            string TableObject = null;
            try
            {
                TSelection = (EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection;
                // Unlike the other table commands, a missing or blank selection is not an error
                // here. SchemaName, TableName and ObjectDatabaseName then stay null, and the form
                // opens for the database named in the caption.
                if (!String.IsNullOrEmpty(TSelection.Text))
                {
                    if (TSelection.Text.Trim().Length > 0)
                    {
                        TableObject = TSelection.Text;
                        DataServerFunctions.GetOnlyTheObject(ref TableObject);
                        DataServerFunctions.SplitObject(TableObject,
                                                out ObjectDatabaseName,
                                                out SchemaName,
                                                out TableName);
                    }
                }

                // The caption is read whether or not a table was selected, so the form always gets
                // a database name to work with.
                DatabaseName = DataServerFunctions.GetDatabaseNameFromCaption(_applicationObject.ActiveWindow.Caption);

                if (!String.IsNullOrEmpty(ObjectDatabaseName))
                {
                    if (ObjectDatabaseName.Trim().Length > 0)
                    {
                        DatabaseName = ObjectDatabaseName;
                    }
                }

                ConnectionString = DataServerFunctions.GetConnectionString(ServiceCache.ScriptFactory as ScriptFactory, DatabaseName
                                                                         , true);

                // The form receives both the connection string and the resolved database name,
                // plus the schema, table and a series of resource texts. The icon is passed to
                // both the constructor and StartWindow.
                CopyDataForm = new frmCopyData(Properties.Resources.MMIcon, ConnectionString, DatabaseName, SchemaName, TableName,
                                                Properties.Resources.Schemas,
                                                Properties.Resources.Types,
                                                Properties.Resources.CopyAssemblies,
                                                Properties.Resources.CopyDataTypeAssembly,
                                                Properties.Resources.CopyTables,
                                                Properties.Resources.CopyIndexes,
                                                Properties.Resources.CopyForeignKeys,
                                                Properties.Resources.CopyTablesColumns,
                                                Properties.Resources.CopyIndexesColumns,
                                                Properties.Resources.CopyForeignKeysColumns,
                                                Properties.Resources.CopyPrimaryKey,
                                                Properties.Resources.CopyTableFunctionDependencies,
                                                Properties.Resources.CopyCheckConstraints);

                CopyDataForm.StartWindow(_package, Properties.Resources.MMIcon);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error"
                        , System.Windows.Forms.MessageBoxButtons.OK
                        , System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                if (DatabaseName != null)
                {
                    GC.ReRegisterForFinalize(DatabaseName);
                }
                if (ObjectDatabaseName != null)
                {
                    GC.ReRegisterForFinalize(ObjectDatabaseName);
                }
                if (SchemaName != null)
                {
                    GC.ReRegisterForFinalize(SchemaName);
                }

                if (TableName != null)
                {
                    GC.ReRegisterForFinalize(TableName);
                }

                if (TableObject != null)
                {
                    GC.ReRegisterForFinalize(TableObject);
                }
            }
        }

    }
}
