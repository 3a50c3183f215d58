/*
 * Runs MenuController's private static click handlers by reflection over a Moq DTE2 whose active
 * document returns a given TextSelection, and calls its private QuoteSqlLiteral. Click writes the
 * DTE into the static _applicationObject field and then invokes the handler with null and false as
 * its two arguments. Flat collapses whitespace so that formatted output can be compared as one
 * line.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using EnvDTE;
using EnvDTE80;
using MireRex.SSMSTools2012.Menus;
using Moq;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// The editor commands of the menu controller, run through their click handlers over a DTE
    /// whose active document has the given selection.
    /// </summary>
    public class MenuControllerTests
    {
        private static void Click(string Handler, TextSelection Selection)
        {
            Mock<DTE2> applicationObject = new Mock<DTE2>();
            // Moq's recursive setup makes ActiveDocument return an object whose Selection is the
            // given one.
            applicationObject.Setup(d => d.ActiveDocument.Selection).Returns(Selection);
            typeof(MenuController).GetField("_applicationObject", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, applicationObject.Object);
            // Handlers are looked up by name; if a name is missing, GetMethod returns null and
            // Invoke then throws NullReferenceException.
            typeof(MenuController).GetMethod(Handler, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null, false });
        }

        private static string Flat(string Text)
        {
            // Every run of whitespace, newlines included, becomes one space, so line breaks and
            // indentation do not affect the comparison.
            return Regex.Replace(Text, @"\s+", " ").Trim();
        }

        [Fact]
        public void FormatSelection_ReplacesTheSelectionWithTheFormattedScript()
        {
            Mock<TextSelection> selection = new Mock<TextSelection>();
            string inserted = null;
            selection.SetupGet(s => s.Text).Returns("select a,b from t where x=1");
            // Only Insert with the collapse-to-end flag is captured; a call with any other flag
            // leaves inserted null and the assertion fails.
            selection.Setup(s => s.Insert(It.IsAny<string>(), (int)vsInsertFlags.vsInsertFlagsCollapseToEnd)).Callback((string Text, int Flags) => inserted = Text);

            Click("onClickFormatSelection", selection.Object);

            // The selection is deleted once, as Delete(1). The inserted text must have upper-case
            // keywords, spaces after commas and around "=", a closing semicolon and at least one
            // line break.
            selection.Verify(s => s.Delete(1), Times.Once());
            Assert.Equal("SELECT a, b FROM t WHERE x = 1;", Flat(inserted));
            Assert.Contains("\n", inserted);
        }

        [Fact]
        public void FormatAll_SelectsTheWholeScriptBeforeFormattingIt()
        {
            Mock<TextSelection> selection = new Mock<TextSelection>();
            string text = "select 1";
            string inserted = null;
            // SelectAll swaps the text that Text returns, so formatted output of both statements
            // shows that SelectAll ran before Text was read.
            selection.Setup(s => s.SelectAll()).Callback(() => text = "select a from t; select b from u");
            selection.SetupGet(s => s.Text).Returns(() => text);
            selection.Setup(s => s.Insert(It.IsAny<string>(), It.IsAny<int>())).Callback((string Text, int Flags) => inserted = Text);

            Click("onClickFormatAll", selection.Object);

            Assert.Equal("SELECT a FROM t; SELECT b FROM u;", Flat(inserted));
        }

        /// <summary>
        /// Single quotes inside the value are doubled and the whole value is wrapped in quotes;
        /// null becomes the empty literal ''.
        /// </summary>
        [Theory]
        [InlineData("O'Brien", "'O''Brien'")]
        [InlineData(null, "''")]
        public void QuoteSqlLiteral_QuotesTheNamesOfTheCallScriptQuery(string Value, string Expected)
        {
            object result = typeof(MenuController).GetMethod("QuoteSqlLiteral", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { Value });

            Assert.Equal(Expected, result);
        }
    }
}
