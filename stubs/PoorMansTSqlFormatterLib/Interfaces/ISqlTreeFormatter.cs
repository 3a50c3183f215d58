// Replacement of the T-SQL formatter library's ISqlTreeFormatter (not the product's code, not the
// original library): written from the add-in's calls.
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace PoorMansTSqlFormatterLib.Interfaces
{
    /// <summary>
    /// Writes a parsed T-SQL script as formatted text.
    /// </summary>
    public interface ISqlTreeFormatter
    {
        /// <summary>
        /// Writes the given parsed script as formatted text.
        /// </summary>
        /// <param name="SqlTree">The parsed script.</param>
        /// <returns>The formatted script.</returns>
        string FormatSQLTree(TSqlFragment SqlTree);
    }
}
