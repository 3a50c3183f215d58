using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.Text;
using MireRex.SSMSTools2012.UI;
using System.Text.RegularExpressions;

namespace MireRex.SSMSTools2012.Support
{
    /// <summary>
    /// A fast textsearcher.
    /// </summary>
    public class TextSearcher
    {
        /// <summary>
        /// Find all possibilities of the given textToSearch in the given searchWord.
        /// </summary>
        /// <param name="TextSnapshot">The text snapshot.</param>
        /// <param name="TextToSearch">The text to search.</param>
        /// <param name="SearchWord">The search word.</param>
        /// <param name="WholeWord">if set to <c>true</c> [whole word].</param>
        /// <param name="CaseSensitive">if set to <c>true</c> [case sensitive].</param>
        /// <returns>An list of the highlighted spans.</returns>
        public List<SnapshotSpan> FindAll(ITextSnapshot TextSnapshot, string TextToSearch, string SearchWord, bool WholeWord, bool CaseSensitive)
        {
            List<SnapshotSpan> result = null;
            RegexOptions options = RegexOptions.None;
            StringBuilder searchPattern = null;

            try
            {
                searchPattern = new StringBuilder();
                searchPattern.Append("(");
                // Each character becomes a one-character class of its code, "[\uXXXX-\uXXXX]{1}". Example: "ab" gives
                // "([\u0061-\u0061]{1}[\u0062-\u0062]{1})".
                // An empty word gives "()", which matches everywhere with zero length.
                foreach (char charItem in SearchWord.ToCharArray())
                {
                    searchPattern.AppendFormat("[\\u{0:X4}-\\u{0:X4}]", (int)charItem);
                    searchPattern.Append("{1}");
                }
                searchPattern.Append(")");

                if (!CaseSensitive)
                {
                    options = RegexOptions.IgnoreCase;
                }
           

                result = FindAllRegex(TextSnapshot, TextToSearch, searchPattern.ToString(), WholeWord, options);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Find all possibilities of the given textToSearch over the regex.
        /// </summary>
        /// <param name="TextSnapshot">The text snapshot.</param>
        /// <param name="TextToSearch">The text to search.</param>
        /// <param name="Pattern">The search pattern.</param>
        /// <param name="WholeWord">if set to <c>true</c> [whole word].</param>
        /// <param name="Options">The options.</param>
        /// <returns></returns>
        public List<SnapshotSpan> FindAllRegex(ITextSnapshot TextSnapshot, string TextToSearch, string Pattern, bool WholeWord, RegexOptions Options = RegexOptions.None)
        {
            List<SnapshotSpan> result = null;

            try
            {
                if (WholeWord)
                {
                    result = FindAllRegexWholeWord(TextSnapshot, TextToSearch, Pattern, Options);
                }
                else
                {
                    result = FindAllRegex(TextSnapshot, TextToSearch, Pattern, Options);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Find all possibilities of the given textToSearch over the regex.
        /// </summary>
        /// <param name="TextSnapshot">The text snapshot.</param>
        /// <param name="TextToSearch">The text to search.</param>
        /// <param name="Pattern">The search pattern.</param>
        /// <param name="Options">The options.</param>
        /// <returns></returns>
        private List<SnapshotSpan> FindAllRegex(ITextSnapshot TextSnapshot, string TextToSearch, string Pattern, RegexOptions Options = RegexOptions.None)
        {
            List<SnapshotSpan> result = null;
            Regex regex = null;
            Match regexMatch = null;
            Int32 index = 0;
            Boolean loop = false;

            result = new List<SnapshotSpan>();

            regex = new Regex(Pattern, Options);

            while (index < TextToSearch.Length && (!loop))
            {
                regexMatch = regex.Match(TextToSearch, index);

                if (regexMatch.Success)
                {
                    result.Add(new SnapshotSpan(TextSnapshot, new Span(regexMatch.Index, regexMatch.Length)));
                }
                else
                {
                    loop = true;
                }
                // Searching goes on after the end of the match. An empty match advances one
                // character so the loop ends. On failure, Index is 0 but the loop has already
                // stopped.
                index = regexMatch.Index + (regexMatch.Length != 0 ? regexMatch.Length : 1);
            }

            return result;

        }

        /// <summary>
        /// Find all possibilities of the given textToSearch over the regex only if they are whole words.
        /// </summary>
        /// <param name="TextSnapshot">The text snapshot.</param>
        /// <param name="TextToSearch">The text to search.</param>
        /// <param name="Pattern">The search pattern.</param>
        /// <param name="Options">The options.</param>
        /// <returns></returns>
        private List<SnapshotSpan> FindAllRegexWholeWord(ITextSnapshot TextSnapshot, string TextToSearch, string Pattern, RegexOptions Options = RegexOptions.None)
        {
            List<SnapshotSpan> result = null;
            Regex regex = null;
            Match regexMatch = null;
            int index = 0;
            bool loop = false;

            result = new List<SnapshotSpan>();
            regex = new Regex(Pattern, Options);

            while (index < TextToSearch.Length && (!loop))
            {
                regexMatch = regex.Match(TextToSearch, index);
                
                if (regexMatch.Success)
                {
                    if (IsMatchWholeWord(TextToSearch, ref regexMatch))
                    {
              
                        result.Add(new SnapshotSpan(TextSnapshot, new Span(regexMatch.Index, regexMatch.Length)));
                    }

                }
                else
                {
                    loop = true;
                }
                index = regexMatch.Index + (regexMatch.Length != 0 ? regexMatch.Length : 1);
            }

            return result;
        }


        /// <summary>
        /// Gets the start position of the span.
        /// </summary>
        /// <param name="TextToSearch">The text to search.</param>
        /// <param name="MatchIndex">Index of the match.</param>
        /// <returns></returns>
        private int GetSpanStartPosition(string TextToSearch, int MatchIndex)
        {
            Int32 Position = 0;
            String[] values = null;

            try
            {
                values = TextToSearch.Substring(0, MatchIndex + 1).Split(new char[] { '\n' });
               
                Position = values.Length;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (values != null)
                {
                    GC.ReRegisterForFinalize(values);
                }
            }

            return Position;
        }

        /// <summary>
        /// Determines whether [is match whole word] [the specified text to search].
        /// </summary>
        /// <param name="TextToSearch">The text to search.</param>
        /// <param name="RegexMatch">The regex match.</param>
        /// <returns>
        ///   <c>true</c> if [is match whole word] [the specified text to search]; otherwise, <c>false</c>.
        /// </returns>
        private Boolean IsMatchWholeWord(String TextToSearch, ref Match RegexMatch)
        {
            Boolean result = false;
            Boolean foundStart = false;
            Boolean foundEnd = false;

            Int32 start = 0;
            Int32 end = 0;
            Boolean setStart = false;
            Boolean setEnd = false;

            string Parameters = null;


            try
            {
                end = TextToSearch.Length;

                // Start is one character before the match, so its first character can be checked
                // as a separator. A match at index 0 counts as starting a word without a check.
                if ((RegexMatch.Index - 1) >= start)
                {
                    start = RegexMatch.Index - 1;
                }
                else
                {
                    setStart = true;
                }    

                // Takes the match plus one character on each side. When the match ends the text,
                // the rest is taken and the end counts as a word boundary.
                if ((RegexMatch.Index + RegexMatch.Length) < end)
                {
                    end = (RegexMatch.Index + RegexMatch.Length + 1) - start;
                }
                else
                {
                    end = (end - start);
                    setEnd = true;
                }

                Parameters = TextToSearch.Substring(start, end);

                // A side is a word boundary when its character is in this separator list. Letters,
                // digits and "_" are not in it.
                if ((" |\r\n.,()[]=-+*/\\{}&#$@!:;<>?\"'`~´^¡¢£¤¥¦§¨©ª«»¬\u00AD®¯°±²³µ¶·¸¹º¼½¾¿÷".IndexOf(Parameters.Substring(0, 1)) > -1) | setStart)
                {
                    foundStart = true;
                }
                
                if ((" |\r\n.,()[]=-+*/\\{}&#$@!:;<>?\"'`~´^¡¢£¤¥¦§¨©ª«»¬\u00AD®¯°±²³µ¶·¸¹º¼½¾¿÷".IndexOf(Parameters.Substring((Parameters.Length - 1), 1)) > -1) | setEnd)
                {
                    foundEnd = true;
                }

                if (foundStart && foundEnd)
                {
                    result = true;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                GC.ReRegisterForFinalize(foundStart);
                GC.ReRegisterForFinalize(foundEnd);
                GC.ReRegisterForFinalize(start);
                GC.ReRegisterForFinalize(end);
                GC.ReRegisterForFinalize(setStart);
                GC.ReRegisterForFinalize(setEnd);
                if (Parameters != null)
                {
                    GC.ReRegisterForFinalize(Parameters);
                }
            }
            return result;
        
        }


    }
}
