using System;
using System.Data.SqlClient;
using System.Text;
using Microsoft.SqlServer.Management.Common;
using System.Globalization;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.SqlServer.Management.Smo.RegSvrEnum;



namespace MireRex.SSMSTools2012.Support
{
    /// <summary>
    /// Provides functions necessary for the dataserver.
    /// </summary>
    internal static class DataServerFunctions
    {
        /// <summary>
        /// Gets the connection from an given script factory.
        /// </summary>
        /// <param name="scriptFactory">The script factory over SSMS.</param>
        /// <param name="database">An special database, default is null.</param>
        /// <param name="databaseOverScriptFactory">if set to <c>true</c> [database over script factory].</param>
        /// <returns>The generated connection.</returns>
        internal static SqlConnection GetConnection(ScriptFactory scriptFactory, string database = null, Boolean databaseOverScriptFactory = false)
        {
            SqlConnection result = null;
            string connectionString = null;

            try
            {
                connectionString = DataServerFunctions.GetConnectionString(scriptFactory, database, databaseOverScriptFactory);
                result = new SqlConnection(connectionString.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Gets the connection from an given connection info.
        /// </summary>
        /// <param name="ConnecitonInfo">The connecitonInfo over SSMS.</param>
        /// <param name="database">An special database, default is null.</param>
        /// <param name="databaseOverScriptFactory">if set to <c>true</c> [database over script factory].</param>
        /// <returns>The generated connection.</returns>
        internal static SqlConnection GetConnection(SqlOlapConnectionInfoBase ConnecitonInfo, string database = null, Boolean databaseOverScriptFactory = false)
        {
            SqlConnection result = null;
            String connectionString = null;

            try
            {
                connectionString = DataServerFunctions.GetConnectionString(ConnecitonInfo, database, databaseOverScriptFactory);
                result = new SqlConnection(connectionString.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Gets the connection string from an given script factory.
        /// </summary>
        /// <param name="scriptFactory">The script factory over SSMS.</param>
        /// <param name="database">An special database, default is null.</param>
        /// <param name="databaseOverScriptFactory">if set to <c>true</c> [database over script factory].</param>
        /// <returns>The generated connection string.</returns>
        internal static String GetConnectionString(ScriptFactory scriptFactory, string database = null, Boolean databaseOverScriptFactory = false)
        {
            UIConnectionInfo connecitonInfo = null;
            StringBuilder connectionString = null;

            try
            {
                connectionString = new StringBuilder();
                // The connection always comes from the active window, never from the scriptFactory
                // argument.
                connecitonInfo = ServiceCache.ScriptFactory.CurrentlyActiveWndConnectionInfo.UIConnectionInfo;

                // Unless the caller says the given database wins, the first advanced option of the
                // active window's connection replaces the database argument. An empty first option
                // keeps the argument.
                if (connecitonInfo.AdvancedOptions.Count > 0 && !databaseOverScriptFactory)
                {
                    if (!string.IsNullOrEmpty(connecitonInfo.AdvancedOptions[0]))
                    {
                        database = connecitonInfo.AdvancedOptions[0];
                    }
                }

                // Only authentication types 0 (integrated) and 1 (user and password) write
                // anything. Any other type returns an empty string.
                switch (connecitonInfo.AuthenticationType)
                {
                    case 0:
                        // Connection Timeout is int.MaxValue, so opening a connection waits as
                        // long as it takes instead of failing after a few seconds.
                        connectionString.AppendFormat(CultureInfo.CurrentCulture, "Server={0};Database={1};Trusted_Connection=True;Connection Timeout={2};", connecitonInfo.ServerName, database, int.MaxValue);
                        break;
                    case 1:
                        connectionString.AppendFormat("Server={0};Database={1};User Id={2};Password={3};Connection Timeout={4};", connecitonInfo.ServerName, database, connecitonInfo.UserName, connecitonInfo.Password, int.MaxValue);
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return connectionString.ToString();
        }


        /// <summary>
        /// Gets the connection string from an given connection info.
        /// </summary>
        /// <param name="ConnecitonInfo">The connecitonInfo over SSMS.</param>
        /// <param name="database">An special database, default is null.</param>
        /// <param name="databaseOverScriptFactory">if set to <c>true</c> [database over script factory].</param>
        /// <returns>The generated connection string.</returns>
        internal static String GetConnectionString(SqlOlapConnectionInfoBase ConnecitonInfo, string database = null, Boolean databaseOverScriptFactory = false)
        {
            StringBuilder connectionString = null;

            try
            {
                connectionString = new StringBuilder();

                // The info's database wins unless the caller asks for the argument and gives a
                // non-empty one. An empty DatabaseName keeps the argument, which may be null and
                // leave "Database=;".
                if ((!databaseOverScriptFactory) || (String.IsNullOrEmpty(database)))
                {
                    if (!String.IsNullOrEmpty(ConnecitonInfo.DatabaseName))
                    { 
                        database = ConnecitonInfo.DatabaseName;
                    }
                }

                if (ConnecitonInfo.UseIntegratedSecurity)
                {
                    connectionString.AppendFormat(CultureInfo.CurrentCulture, "Server={0};Database={1};Trusted_Connection=True;Connection Timeout={2};", ConnecitonInfo.ServerName, database, int.MaxValue);
                }
                else
                {
                    connectionString.AppendFormat("Server={0};Database={1};User Id={2};Password={3};Connection Timeout={4};", ConnecitonInfo.ServerName, database, ConnecitonInfo.UserName, ConnecitonInfo.Password, int.MaxValue);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return connectionString.ToString();
        }

        /// <summary>
        /// Gets the name of the database from an given caption of SSMS object explorer.
        /// </summary>
        /// <param name="Caption">The caption.</param>
        /// <returns>The database name.</returns>
        internal static string GetDatabaseNameFromCaption(String Caption)
        {
            string result = null;

            try
            {
                // Takes the text after the first " - ", then the part after its last dot before the
                // first "(", then cuts at the first "(". Example: "x - SRV.Shop (sa (55))" gives "Shop". Without a
                // "(" the call throws.
                Caption = Caption.Substring(Caption.IndexOf(" - ") + 3);
                result = Caption.Substring(Caption.LastIndexOf(".", Caption.IndexOf("(")) + 1);
                result = result.Substring(0, result.IndexOf("(")).Trim();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }


        /// <summary>
        /// Removes all left "FROM" values on an first piece of an given string.
        /// </summary>
        /// <param name="value">The value.</param>
        internal static void GetOnlyTheObject(ref string value)
        {
            try
            {
                // Each keyword cuts everything up to and including its first match, and the checks
                // run in this fixed order. Upper and lower case are separate cases, and mixed case
                // is not matched.
                if (value.Contains(" FROM "))
                {
                    // Contains looks for " FROM " with spaces, but the cut looks for "FROM " in
                    // the trimmed text, so a match inside a longer word can come earlier.
                    value = value.Trim().Substring(value.Trim().IndexOf("FROM ", 0) + 5);
                }
                if (value.Contains(" from "))
                {
                    value = value.Trim().Substring(value.Trim().IndexOf("from ", 0) + 5);
                }
                if (value.Contains("EXEC "))
                {
                    value = value.Trim().Substring(value.Trim().IndexOf("EXEC ", 0) + 5);
                }
                if (value.Contains("exec "))
                {
                    value = value.Trim().Substring(value.Trim().IndexOf("exec ", 0) + 5);
                }
                if (value.Contains("EXECUTE "))
                {
                    value = value.Trim().Substring(value.Trim().IndexOf("EXECUTE ", 0) + 8);
                }
                if (value.Contains("execute "))
                {
                    value = value.Trim().Substring(value.Trim().IndexOf("execute ", 0) + 8);
                }
                if (value.Contains("SELECT "))
                {
                    value = value.Trim().Substring(value.Trim().IndexOf("SELECT ", 0) + 7);
                }
                if (value.Contains("select "))
                {
                    value = value.Trim().Substring(value.Trim().IndexOf("select ", 0) + 7);
                }

                value = value.Replace(";", "").Replace("(", " ").Replace(")", " ").Trim();

                // Only the first word is kept. Example: "SELECT * FROM dbo.T WHERE x=1" gives
                // "dbo.T".
                if (value.Contains(" "))
                {
                    value = value.Substring(0, value.IndexOf(" "));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets the tab information from a given caption of SSMS objectexplorer.
        /// </summary>
        /// <param name="Caption">The caption.</param>
        /// <param name="Server">The on-out parameter server.</param>
        /// <param name="Database">The on-out parameter database.</param>
        /// <param name="User">The on-out parameter authentication.</param>
        internal static void GetTabInformation(String Caption, out String Server, out String Database, out String User)
        {
            Server = "";
            Database = "";
            User = "";


            try
            {
                // The caption is expected as "file.sql - SERVER.DB (user (id))". Example: "q.sql -
                // SRV.Shop (sa (55))" gives server "SRV", database "Shop", user "sa".
                Caption = Caption.Substring(Caption.IndexOf(".sql - ") + 7);
                // Every part is parsed in its own try, so one failure yields null for that part
                // only. Any other failure leaves the empty strings set above.
                if (!Caption.Contains("(local)"))
                {
                    try
                    {
                        User = Caption.Substring(Caption.IndexOf("(") + 1);
                        // The user name ends one character before the second "(", which drops the
                        // space in front of it.
                        User = User.Substring(0, User.IndexOf("(") - 1);
                    }
                    catch (Exception)
                    {
                        User = null;
                    }
                    try
                    {
                        Database = Caption.Substring(0, Caption.IndexOf("(") - 1).Trim();
                        if (Database.Contains("."))
                        {
                            Database = Database.Substring(Database.LastIndexOf(".") + 1);
                        }
                        else
                        {
                            Database = null;
                        }
                    }
                    catch (Exception)
                    {
                        Database = null;
                    }

                    try
                    {
                        Server = Caption.Substring(0, Caption.IndexOf("(") - 1).Trim();
                        if (Server.Contains("."))
                        {
                            // With more than one dot, the server keeps everything before the last
                            // dot, so "a.b.Shop" gives server "a.b".
                            Server = Server.Substring(0, Server.LastIndexOf("."));
                        }
                        else
                        {
                            Server = null;
                        }
                    }
                    catch (Exception)
                    {
                        Server = null;
                    }
                }
                else
                {
                    Server = "(local)";
                    // Skips "(local)" and the character after it, so the database part follows.
                    Caption = Caption.Substring(8);

                    try
                    {
                        Database = Caption.Substring(0, Caption.IndexOf("(") - 1).Trim();
                        if (Database.Contains("."))
                        {
                            // With "(local)" the dots are removed rather than split on, since the
                            // server is already known.
                            Database = Database.Replace(".", "");
                        }
                    }
                    catch (Exception)
                    {
                        Database = null;
                    }

                    try
                    {
                        User = Caption.Substring(Caption.IndexOf("(") + 1);
                        User = User.Substring(0, User.IndexOf("(") - 1);
                    }
                    catch (Exception)
                    {
                        User = null;
                    }
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Gets an information from information objectexplorer context.
        /// </summary>
        /// <param name="Context">The context.</param>
        /// <param name="Server">The on-out parameter server.</param>
        /// <param name="Database">The on-out parameter database.</param>
        /// <param name="Schema">The on-out parameter schemaname.</param>
        /// <param name="Table">The on-out parameter tablename.</param>
        internal static void GetContextInformation(String Context, out String Server, out String Database, out String Schema, out String Table)
        {
            Server = "";
            Database = "";
            Schema = "";
            Table = "";

            try
            {
                // The context is an object explorer path such as
                // "Server[@Name='S']/Database[@Name='D']/Table[@Name='T' and @Schema='dbo']". Each
                // value is read from its first occurrence up to the next "']".
                if (Context.Contains("Server[@Name='"))
                {
                    Server = Context.Substring(Context.IndexOf("Server[@Name='") + 14, Context.IndexOf("']", Context.IndexOf("Server[@Name='") + 14) - (Context.IndexOf("Server[@Name='") + 14)).Trim();
                }
                if (Context.Contains("Database[@Name='"))
                {
                    Database = Context.Substring(Context.IndexOf("Database[@Name='") + 16, Context.IndexOf("']", Context.IndexOf("Database[@Name='") + 16) - (Context.IndexOf("Database[@Name='") + 16)).Trim();
                }

                // When the schema is an attribute of the table, the table name ends at the first
                // quote rather than at "']".
                if (!Context.Contains("' and @Schema='"))
                {
                    if (Context.Contains("Schema[@Name='"))
                    {
                        Schema = Context.Substring(Context.IndexOf("Schema[@Name='") + 14, Context.IndexOf("']", Context.IndexOf("Schema[@Name='") + 14) - (Context.IndexOf("Schema[@Name='") + 14)).Trim();
                    }
                    if (Context.Contains("Table[@Name='"))
                    {
                        Table = Context.Substring(Context.IndexOf("Table[@Name='") + 13, Context.IndexOf("']", Context.IndexOf("Table[@Name='") + 13) - (Context.IndexOf("Table[@Name='") + 13)).Trim();
                    }
                }
                else
                {
                    if (Context.Contains("@Schema='"))
                    {
                        Schema = Context.Substring(Context.IndexOf("@Schema='") + 9, Context.IndexOf("'", Context.IndexOf("@Schema='") + 9) - (Context.IndexOf("@Schema='") + 9)).Trim();
                    }
                    if (Context.Contains("Table[@Name='"))
                    {
                        Table = Context.Substring(Context.IndexOf("Table[@Name='") + 13, Context.IndexOf("'", Context.IndexOf("Table[@Name='") + 13) - (Context.IndexOf("Table[@Name='") + 13)).Trim();
                    }
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Splits the given object by point on the on-out parameters database, schema and object.
        /// </summary>
        /// <param name="Value">The value.</param>
        /// <param name="Database">The on-out parameter database.</param>
        /// <param name="Schema">The on-out parameter schemaname.</param>
        /// <param name="SQLObject">The on-out parameter object.</param>
        internal static void SplitObject(String Value, out String Database, out String Schema, out String SQLObject)
        {
            String[] array = null;

            try
            {
                Database = "";
                Schema = "";
                SQLObject = "";

                array = Value.Split(new char[] { '.' });

                // One part means schema dbo. Two parts are schema.object. Three are
                // database.schema.object. Four or more parts also fall to the default and keep the
                // whole string as the object.
                switch (array.Length)
                {
                    case 2:
                        Database = "";
                        Schema = array[0];
                        SQLObject = array[1];
                        break;
                    case 3:
                        Database = array[0];
                        Schema = array[1];
                        SQLObject = array[2];
                        break;
                    case 1:
                    default:
                        Database = "";
                        Schema = "dbo";
                        SQLObject = array[0];
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
