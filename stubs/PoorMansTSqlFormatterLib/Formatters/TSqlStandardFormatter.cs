// Replacement of the T-SQL formatter library's TSqlStandardFormatter (not the product's code, not
// the original library): hands the writing to ScriptDom's SQL Server 2012 script generator.
using Microsoft.SqlServer.TransactSql.ScriptDom;
using PoorMansTSqlFormatterLib.Interfaces;

namespace PoorMansTSqlFormatterLib.Formatters
{
    /// <summary>
    /// Writes a parsed script in the standard layout, with the given options.
    /// </summary>
    public class TSqlStandardFormatter : ISqlTreeFormatter
    {
        private Sql110ScriptGenerator _generator = null;

        /// <summary>
        /// Initializes a new instance with the given options.
        /// </summary>
        /// <param name="Options">The layout options.</param>
        public TSqlStandardFormatter(TSqlStandardFormatterOptions Options)
        {
            // Comments and a closing GO are the user's text: they are kept.
            _generator = new Sql110ScriptGenerator(new SqlScriptGeneratorOptions()
            {
                NewLineBeforeOnClause = Options.BreakJoinOnSections,
                LeadingCommaSpaceCount = Options.SpaceAfterExpandedComma ? 1 : 0,
                CommaPlacement = Options.TrailingCommas ? CommaPlacement.Trailing : CommaPlacement.Leading,
                MultilineWherePredicatesList = Options.ExpandBooleanExpressions,
                MultilineHavingPredicatesList = Options.ExpandBooleanExpressions,
                PreserveComments = true,
                PersistTrailingGo = true
            });
        }

        /// <summary>
        /// Writes the given parsed script as formatted text.
        /// </summary>
        /// <param name="SqlTree">The parsed script.</param>
        /// <returns>The formatted script.</returns>
        public string FormatSQLTree(TSqlFragment SqlTree)
        {
            string result = null;

            _generator.GenerateScript(SqlTree, out result);

            return result;
        }
    }
}
