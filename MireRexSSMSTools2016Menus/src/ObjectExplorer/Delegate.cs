/*
 * Defines a void callback type taking server, database, schema, table and connection-string
 * strings.
 */
namespace MireRex.SSMSTools2016.Menus.ObjectExplorer
{
    public delegate void ObjectExplorerMenuClick(string Server, string Database, string Schema, string Table, string ConnectionString);
}
