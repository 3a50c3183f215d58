/*
 * Declares a void delegate type taking server, database, schema, table and connection-string
 * strings.
 */
using System;

namespace MireRex.SSMSTools2012.Menus.ObjectExplorer
{
    public delegate void ObjectExplorerMenuClick(String Server, String Database, String Schema, String Table, String ConnectionString);
}
