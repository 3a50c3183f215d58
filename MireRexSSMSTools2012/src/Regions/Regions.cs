using System;
using System.Collections.Generic;
using System.Linq;
using EnvDTE80;
using EnvDTE;
using System.Threading;
using System.Reflection;
using System.Windows.Threading;
using System.Windows.Controls;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.PlatformUI.Shell;
using Microsoft.VisualStudio.Shell;

namespace MireRex.SSMSTools2012.Regions
{
    public partial class RegionController
    {
        #region members
        /// <summary>
        /// Exposed to callers as an IServiceProvider by ServiceProvider; GetTextManager and
        /// GetHiddenTextManager look services up through ServiceCache.ServiceProvider instead.
        /// </summary>
        private Package _package;
        private DTE2 _applicationObject = null;
        private DocumentEvents _documentEvents = null;
        private WindowEvents _windowEvents = null;
        /// <summary>
        /// Holds at most one entry per document name hash, added by CreateEvent on the UI side and
        /// read by TextChangedThread on the polling thread.
        /// </summary>
        private List<RegionText> _regionTexts = null;
        private System.Threading.Thread _eventThread = null;
        /// <summary>
        /// Window kind compared against Window.ObjectKind to choose which windows OnWindowCreated,
        /// OnTextChange and TextChangedThread handle.
        /// </summary>
        private string _windowTypeID = "{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}";
        /// <summary>
        /// Set once OnTextChange is attached to the static RegionText.TextChange, so registering a
        /// second document does not attach it again.
        /// </summary>
        private bool _threadEventMapped = false;
        #endregion

        #region constructors
        /// <summary>
        /// The polling thread starts before events are mapped, but it only acts on documents
        /// already in _regionTexts, which stays empty until a handler has run ApplyRegion.
        /// ApplicationObject is passed by ref but only read.
        /// </summary>
        public RegionController(ref DTE2 ApplicationObject, Package Package)
        {
            _applicationObject = ApplicationObject;
            _package = Package;
            _regionTexts = new List<RegionText>();
            _eventThread = new System.Threading.Thread(TextChangedThread);
            _eventThread.Name = "TextChangedThread";
            // Marked as a background thread so its endless loop does not keep the process alive on
            // shutdown.
            _eventThread.IsBackground = true;
            _eventThread.Start();
            MapEvents();
        }
        #endregion

        #region internal variables
        private System.IServiceProvider ServiceProvider
        {
            get
            {
                return _package;
            }
        }
        #endregion

        #region internal methods
        /// <summary>
        /// Keeps the document and window events objects in fields, so the handlers stay attached
        /// while the controller lives.
        /// </summary>
        private void MapEvents()
        {
            // Passing null asks for events from every document or window rather than one specific
            // object.
            _documentEvents = _applicationObject.Events.DocumentEvents[null];
            _documentEvents.DocumentOpened += OnDocumentOpened;
            _documentEvents.DocumentSaved += OnDocumentSaved;
            _windowEvents = _applicationObject.Events.WindowEvents[null];
            _windowEvents.WindowActivated += OnWindowActivated;
            _windowEvents.WindowCreated += OnWindowCreated;
        }

        /// <summary>
        /// Acts only when the opened document is the active one, because ApplyRegion writes to
        /// whichever view is active. OnDocumentSaved, OnDocumentLengthChanged and OnWindowActivated
        /// repeat the same read, split and apply steps.
        /// </summary>
        public void OnDocumentOpened(Document Document)
        {
            TextDocument lcl_textDocument = null;
            string lcl_documentAsString = null;
            string[] lcl_documentLines = null;
            try
            {
                // Documents are matched by the hash of their FullName strings. If there is no
                // active document object, the exception is swallowed by the empty catch and
                // nothing is applied.
                if (Document.FullName.GetHashCode() == _applicationObject.ActiveDocument.FullName.GetHashCode())
                {
                    lcl_textDocument = (TextDocument)Document.Object("TextDocument");
                    lcl_documentAsString = lcl_textDocument.StartPoint.CreateEditPoint().GetText(lcl_textDocument.EndPoint);
                    // CRLF is turned into LF before splitting, so array indexes equal editor line
                    // numbers and no '\r' stays at the end of a line; for example, "a\r\nb" gives
                    // ["a","b"]. The length passed on is the length of the unsplit text, '\r'
                    // included, which matches what TextChangedThread measures later.
                    lcl_documentLines = lcl_documentAsString.Replace("\r\n", "\n").Split('\n');
                    ApplyRegion(ref lcl_documentLines, Document.FullName.GetHashCode(), lcl_documentAsString.Length);
                }
            }
            catch (Exception)
            {

            }
        }

        public void OnDocumentSaved(Document Document)
        {
            TextDocument lcl_textDocument = null;
            string lcl_documentAsString = null;
            string[] lcl_documentLines = null;
            try
            {
                // Saving re-reads the whole text, so regions added or removed since the document
                // was opened are rebuilt.
                if (Document.FullName.GetHashCode() == _applicationObject.ActiveDocument.FullName.GetHashCode())
                {
                    lcl_textDocument = (TextDocument)Document.Object("TextDocument");
                    lcl_documentAsString = lcl_textDocument.StartPoint.CreateEditPoint().GetText(lcl_textDocument.EndPoint);
                    lcl_documentLines = lcl_documentAsString.Replace("\r\n", "\n").Split('\n');
                    ApplyRegion(ref lcl_documentLines, Document.FullName.GetHashCode(), lcl_documentAsString.Length);
                }
            }
            catch (Exception)
            {

            }
        }

        public void OnDocumentLengthChanged(int FileHash, Document Document)
        {
            TextDocument lcl_textDocument = null;
            string lcl_documentAsString = null;
            string[] lcl_documentLines = null;
            try
            {
                // Matching is done on Document.FullName, so the FileHash argument plays no part in
                // the decision.
                if (Document.FullName.GetHashCode() == _applicationObject.ActiveDocument.FullName.GetHashCode())
                {
                    lcl_textDocument = (TextDocument)Document.Object("TextDocument");
                    lcl_documentAsString = lcl_textDocument.StartPoint.CreateEditPoint().GetText(lcl_textDocument.EndPoint);
                    lcl_documentLines = lcl_documentAsString.Replace("\r\n", "\n").Split('\n');
                    ApplyRegion(ref lcl_documentLines, Document.FullName.GetHashCode(), lcl_documentAsString.Length);
                }
            }
            catch (Exception)
            {

            }
        }

        private void OnWindowActivated(Window GotFocus, Window LostFocus)
        {
            TextDocument lcl_textDocument = null;
            string lcl_documentAsString = null;
            string[] lcl_documentLines = null;
            try
            {
                // If the window that gained focus has no document, the exception is swallowed by
                // the catch.
                if (GotFocus.Document.FullName.GetHashCode() == _applicationObject.ActiveDocument.FullName.GetHashCode())
                {
                    lcl_textDocument = (TextDocument)GotFocus.Document.Object("TextDocument");
                    lcl_documentAsString = lcl_textDocument.StartPoint.CreateEditPoint().GetText(lcl_textDocument.EndPoint);
                    lcl_documentLines = lcl_documentAsString.Replace("\r\n", "\n").Split('\n');
                    ApplyRegion(ref lcl_documentLines, GotFocus.Document.FullName.GetHashCode(), lcl_documentAsString.Length);
                }
            }
            catch (Exception)
            {

            }
        }

        private void OnWindowCreated(Window Window)
        {
            TextDocument lcl_textDocument = null;
            string lcl_documentAsString = null;
            string[] lcl_documentLines = null;
            try
            {
                // Unlike activation, window creation is filtered on the window kind before the
                // document is compared.
                if (Window.ObjectKind == _windowTypeID)
                {
                    if (Window.Document.FullName.GetHashCode() == _applicationObject.ActiveDocument.FullName.GetHashCode())
                    {
                        lcl_textDocument = (TextDocument)Window.Document.Object("TextDocument");
                        lcl_documentAsString = lcl_textDocument.StartPoint.CreateEditPoint().GetText(lcl_textDocument.EndPoint);
                        lcl_documentLines = lcl_documentAsString.Replace("\r\n", "\n").Split('\n');
                        ApplyRegion(ref lcl_documentLines, Window.Document.FullName.GetHashCode(), lcl_documentAsString.Length);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Called on the UI thread by TextChangedThread through RegionText.LaunchEvent. It finds
        /// the first window of the handled kind whose document hash equals FileHash, then reapplies
        /// regions only if that document is also active.
        /// </summary>
        private void OnTextChange(object Sender, int FileHash, int PreviousLength, int CurrentLength)
        {
            int lcl_index = 1;
            Window lcl_window = null;
            TextDocument lcl_textDocument = null;
            string[] lcl_documentLines = null;
            try
            {
                // DTE's Windows collection is indexed from 1, so lcl_index starts at 1 and runs up
                // to Count inclusive; the loop stops at the first match.
                while (lcl_index <= _applicationObject.Windows.Count && lcl_window == null)
                {
                    if (_applicationObject.Windows.Item(lcl_index).ObjectKind == _windowTypeID)
                    {
                        if (_applicationObject.Windows.Item(lcl_index).Document.FullName.GetHashCode() == FileHash)
                        {
                            lcl_window = _applicationObject.Windows.Item(lcl_index);
                        }
                    }
                    lcl_index++;
                }
                if (lcl_window != null && FileHash == _applicationObject.ActiveDocument.FullName.GetHashCode())
                {
                    if (lcl_window.ObjectKind == _windowTypeID)
                    {
                        if (lcl_window.Caption.Contains(".sql"))
                        {
                            // Requires more than four characters before ".sql" in the caption. For
                            // example, "Query.sql" has ".sql" at index 5 and passes, while "a.sql"
                            // has it at index 1 and is skipped.
                            if (lcl_window.Caption.IndexOf(".sql") > 4)
                            {
                                lcl_textDocument = (TextDocument)lcl_window.Document.Object("TextDocument");
                                lcl_documentLines = lcl_textDocument.StartPoint.CreateEditPoint().GetText(lcl_textDocument.EndPoint).Replace("\r\n", "\n").Split('\n');
                                // true skips CreateEvent because the document is already
                                // registered; its stored length is updated by LaunchEvent after
                                // this handler returns.
                                ApplyRegion(ref lcl_documentLines, FileHash, CurrentLength, true);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// When MapRegions finds no regions, the editor is left untouched. Non-polling callers
        /// still register the document, so markers typed later are picked up by TextChangedThread.
        /// </summary>
        private void ApplyRegion(ref string[] documentLines, int FileHash, int TextLength, bool IsFromThreadEvent = false)
        {
            Microsoft.VisualStudio.TextManager.Interop.IVsTextView lcl_view;
            Microsoft.VisualStudio.TextManager.Interop.IVsTextLines lcl_buffer;
            IVsHiddenTextSession lcl_session;
            IVsEnumHiddenRegions[] lcl_enums;
            NewHiddenRegion[] lcl_regions;
            Microsoft.VisualStudio.TextManager.Interop.IVsTextManager lcl_textManager;
            Microsoft.VisualStudio.TextManager.Interop.IVsHiddenTextManager lcl_hiddenTextManager;
            try
            {
                lcl_regions = MapRegions(ref documentLines);
                if (lcl_regions.Length > 0)
                {
                    lcl_textManager = GetTextManager();
                    lcl_hiddenTextManager = GetHiddenTextManager();
                    // 1 asks for the view that has focus, and the null buffer puts no filter on
                    // which buffer it shows; this is why every caller first checks that the
                    // document is the active one.
                    lcl_textManager.GetActiveView(1, null, out lcl_view);
                    lcl_view.GetBuffer(out lcl_buffer);
                    lcl_hiddenTextManager.GetHiddenTextSession(lcl_buffer, out lcl_session);
                    // A session is created if the buffer has none, so the next line always has a
                    // session to terminate. Terminating it and creating a fresh one discards the
                    // previous regions, so each call replaces the whole set instead of adding
                    // duplicates.
                    if (lcl_session == null)
                    {
                        lcl_hiddenTextManager.CreateHiddenTextSession(0, lcl_buffer, null, out lcl_session);
                    }
                    lcl_session.Terminate();
                    lcl_hiddenTextManager.CreateHiddenTextSession(0, lcl_buffer, null, out lcl_session);
                    lcl_enums = new IVsEnumHiddenRegions[1];
                    lcl_session.EnumHiddenRegions(0, IntPtr.Zero, null, out lcl_enums[0]);
                    // All regions are added in one call, with the count taken from the array
                    // length.
                    lcl_session.AddHiddenRegions(0, lcl_regions.Length, lcl_regions, lcl_enums);
                }
                if (!IsFromThreadEvent)
                {
                    CreateEvent(FileHash, TextLength);
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Stores the length seen at first registration as the polling baseline. A hash that is
        /// already present keeps its existing entry, so reopening or saving does not reset the
        /// baseline.
        /// </summary>
        private void CreateEvent(int FileHash, int TextLength)
        {
            try
            {
                if (!_regionTexts.Exists(item => item.FileHash == FileHash))
                {
                    _regionTexts.Add(new RegionText(FileHash, TextLength));
                    if (!_threadEventMapped)
                    {
                        RegionText.TextChange += OnTextChange;
                        _threadEventMapped = true;
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Reads the non-public DockViewElement property by reflection and returns null if that
        /// fails. TextChangedThread uses the returned view's Dispatcher to reach the UI thread; a
        /// null view makes that call throw into its catch.
        /// </summary>
        internal static Microsoft.VisualStudio.PlatformUI.Shell.View GetBasicWindowView(Window Window)
        {
            Microsoft.VisualStudio.PlatformUI.Shell.View lcl_return = null;
            try
            {
                lcl_return = (Microsoft.VisualStudio.PlatformUI.Shell.View)Window.GetType().GetProperty("DockViewElement", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(Window, null);
            }
            catch (Exception)
            {

            }
            return lcl_return;
        }

        /// <summary>
        /// Returns null if the lookup or cast fails, and ApplyRegion then throws into its own
        /// catch.
        /// </summary>
        private Microsoft.VisualStudio.TextManager.Interop.IVsTextManager GetTextManager()
        {
            Microsoft.VisualStudio.TextManager.Interop.IVsTextManager lcl_return = null;
            
            try
            {
                lcl_return = (Microsoft.VisualStudio.TextManager.Interop.IVsTextManager)ServiceCache.ServiceProvider.GetService(typeof(Microsoft.VisualStudio.TextManager.Interop.VsTextManagerClass));
            }
            catch (Exception)
            {

            }
            return lcl_return;

        }

        private Microsoft.VisualStudio.TextManager.Interop.IVsHiddenTextManager GetHiddenTextManager()
        {
            Microsoft.VisualStudio.TextManager.Interop.IVsHiddenTextManager lcl_return = null;

            try
            {
                // The SVsTextManager service is cast to IVsHiddenTextManager, while GetTextManager
                // asks for VsTextManagerClass.
                lcl_return = (Microsoft.VisualStudio.TextManager.Interop.IVsHiddenTextManager)ServiceCache.ServiceProvider.GetService(typeof(Microsoft.VisualStudio.TextManager.Interop.SVsTextManager));
            }
            catch (Exception)
            {

            }
            return lcl_return;
        }

        private NewHiddenRegion[] MapRegions(ref string[] documentLines)
        {
            NewHiddenRegion[] lcl_return = null;
            List<RegionPosition> lcl_regions = null;
            int lcl_lastIndex = -1;
            int lcl_comparison = 0;
            try
            {
                lcl_regions = new List<RegionPosition>();
                for (int i = 0; i < documentLines.Length; i++)
                {
                    if (documentLines[i].Contains("/*region"))
                    {
                        lcl_regions.Add(new RegionPosition());
                        if (documentLines[i].Substring(documentLines[i].IndexOf("/*region") + 9).Contains("*/"))
                        {
                            lcl_comparison = documentLines[i].IndexOf("*/") - (documentLines[i].IndexOf("/*region") + 9);
                            lcl_regions[lcl_regions.Count - 1].Title =
                                    documentLines[i].Substring(documentLines[i].IndexOf("/*region") + 9, lcl_comparison);
                        }
                        else
                        {
                            lcl_comparison = documentLines[i].Length - (documentLines[i].IndexOf("/*region") + 9);
                            lcl_regions[lcl_regions.Count - 1].Title =
                                    documentLines[i].Substring(documentLines[i].IndexOf("/*region") + 9, lcl_comparison);
                        }
                        lcl_regions[lcl_regions.Count - 1].StartLine = i;
                        lcl_regions[lcl_regions.Count - 1].StartIndex = documentLines[i].IndexOf("/*region");
                        lcl_lastIndex++;
                    }
                    // Checked after the start test, so a line holding both markers opens a region
                    // and then closes it on the same line.
                    if (documentLines[i].Contains("endregion*/"))
                    {
                        lcl_lastIndex = lcl_regions.Count - 1;
                        while (lcl_lastIndex > -1 && lcl_regions[lcl_lastIndex].IsClosed)
                        {
                            lcl_lastIndex--;
                        }
                        if (lcl_lastIndex > -1)
                        {
                            lcl_regions[lcl_lastIndex].EndLine = i;
                            lcl_regions[lcl_lastIndex].EndIndex = documentLines[i].IndexOf("endregion*/") + 11;
                            lcl_regions[lcl_lastIndex].IsClosed = true;
                            lcl_lastIndex--;
                        }
                    }
                }
                if (lcl_regions.Count > 0)
                {
                    // Regions that never found an end marker are dropped before IDs are given. IDs
                    // run 0..n-1 in order of their start line.
                    lcl_regions.RemoveAll(item => item.IsClosed == false);
                    RegionPosition.SetIDs(ref lcl_regions);
                }
                lcl_return = lcl_regions.Select(x => (NewHiddenRegion)x).ToArray();
            }
            catch (Exception)
            {

            }
            finally
            {
                if (lcl_regions != null)
                {
                    GC.ReRegisterForFinalize(lcl_regions);
                }
                GC.ReRegisterForFinalize(lcl_lastIndex);
                GC.ReRegisterForFinalize(lcl_comparison);
            }
            return lcl_return;
        }

        /// <summary>
        /// Runs forever on the background thread. Each pass measures every window of the handled
        /// kind and asks whether its registered length differs. Only a change in character count is
        /// seen, so an edit that keeps the same length does not trigger a refresh.
        /// </summary>
        private void TextChangedThread()
        {
            int lcl_hash = 0;
            int lcl_textLength = 0;
            Microsoft.VisualStudio.PlatformUI.Shell.View myview = null;
            TextDocument lcl_document = null;
            while (true)
            {
                try
                {
                    lcl_hash = 0;
                    lcl_textLength = 0;
                    myview = null;
                    foreach (Window window in _applicationObject.Windows)
                    {
                        if (window.ObjectKind == _windowTypeID)
                        {
                            lcl_hash = window.Document.FullName.GetHashCode();
                            lcl_document = (TextDocument)window.Document.Object("TextDocument");
                            lcl_textLength = lcl_document.StartPoint.CreateEditPoint().GetText(lcl_document.EndPoint).Length;
                            myview = GetBasicWindowView(window);
                            if (_regionTexts.Exists(item => item.FileHash == lcl_hash && item.IsTextUpdated(lcl_textLength)))
                            { //if hash exist in the list of events, and the document is for sure the same (hash) and the text length is changed then raise the event...
                                //Has to be launched in the UI thread
                                myview.Dispatcher.Invoke(new Action(
                                    delegate
                                    {
                                        // Runs synchronously on the UI thread. Find returns the
                                        // entry for this hash, and LaunchEvent raises TextChange,
                                        // which leads to OnTextChange and ApplyRegion. It then
                                        // stores the new length, so the next poll does not fire
                                        // again for the same text.
                                        _regionTexts.Find(item => item.FileHash == lcl_hash).LaunchEvent(lcl_textLength);
                                    }));
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
                 // The sleep also follows a caught exception, so failures are retried every two
                 // seconds.
                 System.Threading.Thread.Sleep(2000);
            }
        }

        #endregion
    }

    /// <summary>
    /// Carries one marked block's title, start and end line and column, closed flag and ID between
    /// MapRegions and the NewHiddenRegion conversion.
    /// </summary>
    internal class RegionPosition
    {
        #region members
        private uint _id = 0;
        private string _title = null;
        private int _startLine = 0;
        private int _startIndex = 0;
        private int _endLine = 0;
        private int _endIndex = 0;
        private bool _isClosed = false;
        #endregion

        #region internal variables
        internal uint ID { get { return _id; } set { _id = value; } }
        internal string Title { get { return _title; } set { _title = value; } }
        internal int StartLine { get { return _startLine; } set { _startLine = value; } }
        internal int StartIndex { get { return _startIndex; } set { _startIndex = value; } }
        internal int EndLine { get { return _endLine; } set { _endLine = value; } }
        internal int EndIndex { get { return _endIndex; } set { _endIndex = value; } }
        internal bool IsClosed { get { return _isClosed; } set { _isClosed = value; } }
        #endregion

        #region internal operators
        /// <summary>
        /// dwBehavior 0 leaves the region controlled by the editor, and dwState 1 shows it
        /// expanded. The ID becomes dwClient, and the title is the banner shown when the region is
        /// collapsed.
        /// </summary>
        public static explicit operator Microsoft.VisualStudio.TextManager.Interop.NewHiddenRegion(RegionPosition RegionPosition)
        {
            Microsoft.VisualStudio.TextManager.Interop.NewHiddenRegion lcl_return = new Microsoft.VisualStudio.TextManager.Interop.NewHiddenRegion();
            try
            {
                lcl_return.dwBehavior = 0;
                lcl_return.dwClient = (IntPtr)RegionPosition.ID;
                lcl_return.dwState = 1;
                lcl_return.iType = (int)HIDDEN_REGION_TYPE.hrtCollapsible;
                lcl_return.pszBanner = RegionPosition.Title;
                lcl_return.tsHiddenText.iStartLine = RegionPosition.StartLine;
                lcl_return.tsHiddenText.iStartIndex = RegionPosition.StartIndex;
                lcl_return.tsHiddenText.iEndLine = RegionPosition.EndLine;
                lcl_return.tsHiddenText.iEndIndex = RegionPosition.EndIndex;
            }
            catch (Exception)
            {
            }
            return lcl_return;
        }
        #endregion

        #region internal methods
        /// <summary>
        /// Numbers the regions by their position in the list, starting at 0.
        /// </summary>
        internal static void SetIDs(ref List<RegionPosition> Regions)
        {
            try
            {
                for (int i = 0; i < Regions.Count; i++)
                {
                    Regions[i].ID = Convert.ToUInt32(i);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }

    /// <summary>
    /// Tracks one document's last known text length for the polling thread, keyed by the hash of
    /// the document's full name.
    /// </summary>
    internal class RegionText
    {
        internal RegionText(int FileHash, int TextLength)
        {
            this.FileHash = FileHash;
            this.TextLength = TextLength;
        }

        #region members
        private int _fileHash = 0;
        private int _textLength = 0;
        #endregion



        #region internal variables
        internal int FileHash { get { return _fileHash; } set { _fileHash = value; } }
        public int TextLength { get { return _textLength; } set { _textLength = value; } }
        #endregion

        #region internal methods
        /// <summary>
        /// True whenever the length differs in either direction; with a baseline of 120, a current
        /// length of 118 returns true and 120 returns false.
        /// </summary>
        internal bool IsTextUpdated(int CurrentLength)
        {
            int lcl_increment = 1;
            if (this.TextLength == CurrentLength)
            {
                lcl_increment = 0;
            }
            return (lcl_increment == 1);
        }

        /// <summary>
        /// The event is raised before the baseline is updated, so handlers receive the old length
        /// as PreviousLength.
        /// </summary>
        internal void LaunchEvent(int CurrentLength)
        {
            if (TextChange != null)
            {
                TextChange(this, this.FileHash, this.TextLength, CurrentLength);
            }
            this.TextLength = CurrentLength;
        }
        #endregion

        #region delegates
        internal delegate void TextChangeHandler(object Sender, int FileHash, int PreviousLength, int CurrentLength);
        #endregion

        #region events
        /// <summary>
        /// Static, so one subscription covers every RegionText; CreateEvent guards it with
        /// _threadEventMapped so OnTextChange is attached once.
        /// </summary>
        internal static event TextChangeHandler TextChange = null;
        #endregion
    }
}
