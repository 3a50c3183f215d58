// Replacement of the T-SQL formatter library's TSqlStandardFormatterOptions (not the product's
// code, not the original library): the options the add-in sets.
namespace PoorMansTSqlFormatterLib.Formatters
{
    /// <summary>
    /// The layout options of the standard formatter.
    /// </summary>
    public class TSqlStandardFormatterOptions
    {
        /// <summary>
        /// Gets or sets whether the ON of a JOIN goes on its own line.
        /// </summary>
        public bool BreakJoinOnSections { get; set; }

        /// <summary>
        /// Gets or sets whether a space follows a comma that starts a line (leading commas).
        /// </summary>
        public bool SpaceAfterExpandedComma { get; set; }

        /// <summary>
        /// Gets or sets whether the commas of a list written over several lines end the lines
        /// (otherwise they start them).
        /// </summary>
        public bool TrailingCommas { get; set; }

        /// <summary>
        /// Gets or sets whether each AND / OR condition of a WHERE or HAVING goes on its own line.
        /// </summary>
        public bool ExpandBooleanExpressions { get; set; }
    }
}
