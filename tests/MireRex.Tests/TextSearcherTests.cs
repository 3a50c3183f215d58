using System.Linq;
using Microsoft.VisualStudio.Text;
using MireRex.SSMSTools2012.Support;
using Moq;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// The text search behind the editor's selection highlight and style markers.
    /// </summary>
    public class TextSearcherTests
    {
        private static int[] Find(string Text, string Word, bool WholeWord, bool CaseSensitive)
        {
            Mock<ITextSnapshot> snapshot = new Mock<ITextSnapshot>();
            // Only Length is set up. The text itself is passed to FindAll separately.
            snapshot.SetupGet(s => s.Length).Returns(Text.Length);

            return new TextSearcher().FindAll(snapshot.Object, Text, Word, WholeWord, CaseSensitive).Select(s => s.Span.Start).ToArray();
        }

        [Theory]
        [InlineData(false, new[] { 0, 17 })]
        [InlineData(true, new[] { 17 })]
        public void FindAll_FindsEveryOccurrence(bool CaseSensitive, int[] Expected)
        {
            // "Select" at 0 and "select" at 17. Case-sensitive search keeps only 17.
            Assert.Equal(Expected, Find("Select x FROM t; select y", "select", false, CaseSensitive));
        }

        [Theory]
        [InlineData("abc def", new[] { 0 })]
        [InlineData("abcd e", new int[0])]
        [InlineData("xabc d", new int[0])]
        [InlineData("(abc),abc_x abc", new[] { 1, 12 })]
        public void FindAll_WholeWord_KeepsOnlyMatchesBetweenSeparators(string Text, int[] Expected)
        {
            // The underscore counts as a word character, so "abc_x" gives no match. Parentheses,
            // commas and spaces separate words.
            Assert.Equal(Expected, Find(Text, "abc", true, false));
        }

        [Fact]
        public void FindAll_TakesABackslashAsText()
        {
            // The backslash is matched literally, not as a pattern escape. "DOM\sa" starts at 9.
            Assert.Equal(new[] { 9 }, Find(@"EXEC p N'DOM\sa'", @"DOM\sa", false, false));
        }
    }
}
