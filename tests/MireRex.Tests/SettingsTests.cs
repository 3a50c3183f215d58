using System;
using System.IO;
using System.Linq;
using MireRex.SSMSTools2012.SaveFiles;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// Saves each setting as its window does and loads it back as the program does. The files
    /// live in the user's settings folder: each test puts back what it found there. WindowCondition
    /// and HighlightConfiguration hold WPF brushes and cannot load under Mono.
    /// </summary>
    [Collection("UserSettings")]
    public class SettingsTests
    {
        /// <summary>
        /// Keeps the user's copy of one settings file and restores it (or removes the test's file,
        /// and the folder when the test made it) on Dispose.
        /// </summary>
        private sealed class UserFile : IDisposable
        {
            /// <summary>
            /// The folder is shared with the installed add-in, so every test here runs against the
            /// user's real settings.
            /// </summary>
            private readonly string _folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MireRex.SSMSTools2012");
            private readonly string _path;
            private readonly byte[] _saved;
            private readonly bool _folderExisted;

            public UserFile(string fileName)
            {
                _path = Path.Combine(_folder, fileName);
                // Recorded before anything is written, so Dispose removes the folder only when the
                // test created it.
                _folderExisted = Directory.Exists(_folder);
                // A null here means there was no file. Dispose then deletes whatever the test
                // wrote instead of restoring anything.
                _saved = File.Exists(_path) ? File.ReadAllBytes(_path) : null;
                // Deleting the user's file means each test starts from the defaults and not from
                // the user's own values.
                if (_saved != null) { File.Delete(_path); }
            }

            public void Dispose()
            {
                // Writes back the exact bytes that were there, so the user's file is restored
                // unchanged.
                if (_saved != null) { File.WriteAllBytes(_path, _saved); }
                else if (File.Exists(_path)) { File.Delete(_path); }
                // The folder goes only when it is empty, so other settings files written meanwhile
                // are kept.
                if (!_folderExisted && Directory.Exists(_folder) && !Directory.EnumerateFileSystemEntries(_folder).Any()) { Directory.Delete(_folder); }
            }
        }

        [Fact]
        public void DefaultHeaderSavedAndLoadedGivesTheHeaderInARegionBlock()
        {
            using (new UserFile("DefaultHeader.json"))
            {
                var header = new DefaultHeader();
                header.HeaderRegionName = "Author";
                header.HeaderText = "/* by me */";
                header.Save();

                var loaded = new DefaultHeader();
                loaded.Load();

                // Load builds CompleteHeader as region line, text, endregion line, each ending in
                // CRLF, as here.
                Assert.Equal("/*region Author*/\r\n/* by me */\r\n/*endregion*/\r\n", loaded.CompleteHeader);
            }
        }

        [Fact]
        public void CRUDConfigurationSavedIsLoadedByANewInstance()
        {
            using (new UserFile("CRUDConfiguration.json"))
            {
                var configuration = new CRUDConfiguration();
                configuration.CreateName = "ins_{1}";
                configuration.ReadName = "sel_{1}";
                configuration.UpdateName = "upd_{1}";
                configuration.DeleteName = "del_{1}";
                configuration.Save();

                // No Load call is made: the constructor alone must read the saved file.
                var loaded = new CRUDConfiguration();

                Assert.Equal(new[] { "ins_{1}", "sel_{1}", "upd_{1}", "del_{1}" },
                             new[] { loaded.CreateName, loaded.ReadName, loaded.UpdateName, loaded.DeleteName });
            }
        }

        [Fact]
        public void GridSearchHistorySavedAndLoadedKeepsDistinctRecentTextsAndOptions()
        {
            using (new UserFile("GridSearchHistory.json"))
            {
                // The file was just removed, so this starts from the defaults.
                var history = GridSearchHistory.Load();
                history.AddSearchText("a");
                history.AddSearchText("b");
                // A repeated text leaves one entry. The loaded list is "a", "b".
                history.AddSearchText("a");
                history.SearchOn = GridSearchHistory.SEARCH_ON_COLUMN;
                history.SearchMode = GridSearchHistory.SEARCH_MODE_REGEX;
                history.IsMatchCase = true;
                history.IsWholeWord = true;
                history.Save();

                var loaded = GridSearchHistory.Load();

                Assert.Equal(new[] { "a", "b" }, loaded.SearchTexts);
                Assert.Equal(GridSearchHistory.SEARCH_ON_COLUMN, loaded.SearchOn);
                Assert.Equal(GridSearchHistory.SEARCH_MODE_REGEX, loaded.SearchMode);
                Assert.True(loaded.IsMatchCase && loaded.IsWholeWord);
            }
        }
    }
}
