/*
 * Checks how DataServerFunctions handles strings. It builds connection strings from the active
 * query window's connection or from an Object Explorer SqlConnectionInfo. It reads server,
 * database, schema, object and user names out of tab captions, Object Explorer paths and selected
 * script text. The query-window case goes through ServiceCache.ScriptFactory, a static field,
 * which is why the class joins the "ServiceCache" collection: xUnit does not run classes of one
 * collection in parallel with each other.
 */
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo.RegSvrEnum;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using MireRex.SSMSTools2012.Support;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// The connection strings and the parsing of tab captions, Object Explorer paths and selected
    /// object names that the menu commands, the Object Explorer menus and the tab colouring use.
    /// </summary>
    [Collection("ServiceCache")]
    public class DataServerFunctionsTests
    {
        /// <summary>
        /// Traced through the cases: when DatabaseOverScriptFactory is false the window's DATABASE
        /// option is used, unless that option is empty, in which case the passed "Sales" is used;
        /// when it is true "Sales" wins. Authentication type 0 gives Trusted_Connection, 1 gives
        /// User Id and Password, and 2 gives an empty string.
        /// </summary>
        [Theory]
        [InlineData(0, "Shop", false, "Server=SRV;Database=Shop;Trusted_Connection=True;Connection Timeout=2147483647;")]
        [InlineData(1, "Shop", true, "Server=SRV;Database=Sales;User Id=sa;Password=pw;Connection Timeout=2147483647;")]
        [InlineData(1, "", false, "Server=SRV;Database=Sales;User Id=sa;Password=pw;Connection Timeout=2147483647;")]
        [InlineData(2, "Shop", false, "")]
        public void GetConnectionString_OfTheActiveQueryWindow(int AuthenticationType, string WindowDatabase, bool DatabaseOverScriptFactory, string Expected)
        {
            UIConnectionInfo connection = new UIConnectionInfo() { ServerName = "SRV", UserName = "sa", Password = "pw", AuthenticationType = AuthenticationType };
            connection.AdvancedOptions.Add("DATABASE", WindowDatabase);
            // GetConnectionString reads the active window's connection through this ScriptFactory,
            // so the field is replaced before every case.
            ServiceCache.ScriptFactory = new ScriptFactory() { CurrentlyActiveWndConnectionInfo = new CurrentlyActiveWndConnectionInfo(connection) };

            Assert.Equal(Expected, DataServerFunctions.GetConnectionString(ServiceCache.ScriptFactory as ScriptFactory, "Sales", DatabaseOverScriptFactory));
        }

        /// <summary>
        /// The same choice, driven here by UseIntegratedSecurity: a non-empty Database overrides
        /// DatabaseName only when DatabaseOverScriptFactory is true, and an empty one falls back to
        /// the connection's own DatabaseName even then.
        /// </summary>
        [Theory]
        [InlineData(true, "Shop", "Sales", false, "Server=SRV;Database=Shop;Trusted_Connection=True;Connection Timeout=2147483647;")]
        [InlineData(false, "Shop", "Sales", true, "Server=SRV;Database=Sales;User Id=sa;Password=pw;Connection Timeout=2147483647;")]
        [InlineData(false, "Shop", "", true, "Server=SRV;Database=Shop;User Id=sa;Password=pw;Connection Timeout=2147483647;")]
        public void GetConnectionString_OfAnObjectExplorerConnection(bool Integrated, string ConnectionDatabase, string Database, bool DatabaseOverScriptFactory, string Expected)
        {
            SqlConnectionInfo connection = new SqlConnectionInfo("SRV", "sa", "pw") { DatabaseName = ConnectionDatabase, UseIntegratedSecurity = Integrated };

            Assert.Equal(Expected, DataServerFunctions.GetConnectionString(connection, Database, DatabaseOverScriptFactory));
        }

        /// <summary>
        /// Captions take the form "file - server.database (user (spid))". The server may itself
        /// contain parentheses, as "(local)" does. Without a dotted server.database part, server
        /// and database both come back null while the user is still read.
        /// </summary>
        [Theory]
        [InlineData("q.sql - SRV.Shop (sa (55))", "SRV", "Shop", "sa")]
        [InlineData("q.sql - (local).Shop (sa (55))", "(local)", "Shop", "sa")]
        [InlineData("q.sql - SRV (sa (55))", null, null, "sa")]
        public void GetTabInformation_ReadsServerDatabaseAndUserFromTheCaption(string Caption, string Server, string Database, string User)
        {
            string server, database, user;

            DataServerFunctions.GetTabInformation(Caption, out server, out database, out user);

            Assert.Equal(new[] { Server, Database, User }, new[] { server, database, user });
        }

        [Fact]
        public void GetDatabaseNameFromCaption_ReadsTheDatabaseOfTheQueryWindow()
        {
            Assert.Equal("Shop", DataServerFunctions.GetDatabaseNameFromCaption("SQLQuery1.sql - SRV.Shop (sa (55))"));
            // A user name holding a backslash and a dot does not disturb the database that is read
            // before it.
            Assert.Equal("Shop", DataServerFunctions.GetDatabaseNameFromCaption(@"SQLQuery1.sql - SRV.Shop (DOM\ann.lee (55))"));
        }

        /// <summary>
        /// Both path shapes give the same result: the schema can be an attribute of the Table step
        /// or a Schema step of its own. A path that ends at the database yields empty strings, not
        /// null, for schema and table.
        /// </summary>
        [Theory]
        [InlineData("Server[@Name='SRV']/Database[@Name='Shop']/Table[@Name='Orders' and @Schema='sales']", "Shop", "sales", "Orders")]
        [InlineData("Server[@Name='SRV']/Database[@Name='Shop']/Schema[@Name='sales']/Table[@Name='Orders']", "Shop", "sales", "Orders")]
        [InlineData("Server[@Name='SRV']/Database[@Name='Shop']", "Shop", "", "")]
        public void GetContextInformation_ReadsTheObjectExplorerPath(string Context, string Database, string Schema, string Table)
        {
            string server, database, schema, table;

            DataServerFunctions.GetContextInformation(Context, out server, out database, out schema, out table);

            Assert.Equal(new[] { "SRV", Database, Schema, Table }, new[] { server, database, schema, table });
        }

        /// <summary>
        /// GetOnlyTheObject cuts the selection down to the object name, dropping EXEC, SELECT *
        /// FROM, argument lists and a trailing semicolon. SplitObject then splits on dots: three
        /// parts give database, schema and name; two give schema and name with an empty database; a
        /// bare name gets schema "dbo".
        /// </summary>
        [Theory]
        [InlineData("EXEC Sales.dbo.GetTotal 1, 2;", "Sales", "dbo", "GetTotal")]
        [InlineData("SELECT * FROM sales.fnOrders(1)", "", "sales", "fnOrders")]
        [InlineData("select dbo.fnTotal(@id)", "", "dbo", "fnTotal")]
        [InlineData("Orders", "", "dbo", "Orders")]
        public void GetOnlyTheObjectAndSplitObject_ReadTheSelectedObjectName(string Selection, string Database, string Schema, string Name)
        {
            string database, schema, name;

            // Selection is passed by ref and rewritten in place, so SplitObject receives the
            // cut-down text.
            DataServerFunctions.GetOnlyTheObject(ref Selection);
            DataServerFunctions.SplitObject(Selection, out database, out schema, out name);

            Assert.Equal(new[] { Database, Schema, Name }, new[] { database, schema, name });
        }
    }
}
