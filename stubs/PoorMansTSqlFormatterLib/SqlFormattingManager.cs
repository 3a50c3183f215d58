// Replacement of the T-SQL formatter library's SqlFormattingManager (not the product's code, not
// the original library): parses with ScriptDom's SQL Server 2012 parser, then lets the Formatter
// write the script.
using System.Collections.Generic;
using System.IO;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using PoorMansTSqlFormatterLib.Interfaces;

namespace PoorMansTSqlFormatterLib
{
    /// <summary>
    /// Formats T-SQL text with the given formatter.
    /// </summary>
    public class SqlFormattingManager
    {
        /// <summary>
        /// Gets or sets the formatter that writes the parsed script.
        /// </summary>
        public ISqlTreeFormatter Formatter { get; set; }

        /// <summary>
        /// Formats the given T-SQL text. Text that does not parse is given back as it came, so the
        /// caller never loses it.
        /// </summary>
        /// <param name="InputSQL">The T-SQL text.</param>
        /// <returns>The formatted text, or the given text when it does not parse.</returns>
        public string Format(string InputSQL)
        {
            TSqlFragment sqlTree = null;
            IList<ParseError> errors = null;

            using (StringReader reader = new StringReader(InputSQL))
            {
                sqlTree = new TSql110Parser(true).Parse(reader, out errors);
            }

            if (errors.Count > 0)
            {
                return InputSQL;
            }

            return Formatter.FormatSQLTree(sqlTree);
        }
    }
}
