/*
 * Highlights text in the focused editor view. It marks every occurrence of the current selection,
 * plus up to ten user-built sets of marker texts, drawing each match as a colored image on that
 * slot's own adornment layer. The constructor resolves the active WPF view, injects eleven named
 * adornment layers into the view's private layer stack by reflection, and subscribes to the view's
 * selection, layout and close events. Four lists indexed by the position constants (layers,
 * brushes, pens, texts) stay aligned: slot 0 is the live selection and slots 1 to 10 are markers.
 * Every repaint first rebinds to the active view when the document text differs, then clears the
 * layer and redraws the matches found by TextSearcher.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EnvDTE80;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;
using MireRex.SSMSTools2012.Support;

#endregion

namespace MireRex.SSMSTools2012.Highlights
{
    /// <summary>
    /// One instance follows one editor view at a time. ReStartInstance swaps that view for the
    /// currently active one, moving the event handlers and rebuilding the layers there.
    /// </summary>
    public class HighlightController : IDisposable
    {
        #region Events

        /// <summary>
        /// Handlers receive the window name given to the constructor, so a listener tracking
        /// several controllers can tell whose view closed.
        /// </summary>
        public delegate void WPFWindowClosedHandler(string WindowName);

        /// <summary>
        /// Raised only from OnWPFViewClosed, and only when at least one handler is attached.
        /// </summary>
        public event WPFWindowClosedHandler WPFWindowClosed;

        #endregion

        #region Variables

        /// <summary>
        /// Guards Dispose so its body runs at most once per instance.
        /// </summary>
        private bool _isDisposed = false;
        /// <summary>
        /// Set once by the constructor; read by WindowName and sent as the argument of
        /// WPFWindowClosed.
        /// </summary>
        private string _windowName = null;
        /// <summary>
        /// Used only as the service provider through which GetWPFView obtains the text manager and
        /// the component model.
        /// </summary>
        private Package _package = null;
        /// <summary>
        /// Automation object used to read the active window kind, the active document's selection
        /// and the full text of the active document.
        /// </summary>
        private DTE2 _applicationObject = null;
        /// <summary>
        /// The view that the layers and event handlers belong to; ReStartInstance replaces it and
        /// moves the subscriptions along with it.
        /// </summary>
        private IWpfTextView _wpfView = null;
        /// <summary>
        /// Filled by CreateAllAdornments in position-constant order, so index 0 is the selection
        /// layer and 1 to 10 are the marker layers; the four slot lists must keep the same length
        /// and order.
        /// </summary>
        private List<IAdornmentLayer> _layers = null;
        /// <summary>
        /// Each entry starts as null and is filled with a frozen configuration brush the first time
        /// its slot is painted; later paints swap it when the configured brush object changes.
        /// </summary>
        private List<Brush> _layersBruches = null;
        /// <summary>
        /// One transparent pen of width 0.5 per slot, frozen at creation so every drawing of that
        /// slot can share it.
        /// </summary>
        private List<Pen> _layersPen = null;
        /// <summary>
        /// Per-slot lists of texts to search for. Slot 0 never holds more than one entry, while
        /// marker slots accumulate distinct selections until they are cleared.
        /// </summary>
        private List<List<string>> _selectedTexts = null;

        #endregion

        #region Constants

        /// <summary>
        /// These values are indexes into the four slot lists. ApplyStyleMarkers and
        /// RemoveAllStyleMarkers loop from ONE through TEN, so the marker positions must stay
        /// contiguous and in this order.
        /// </summary>
        internal static readonly int SELECTION_HIGHLIGHT_ADORNMENT_POSITION = 0;
        internal static readonly int STYLE_MARKER_ONE_ADORNMENT_POSITION = 1;
        internal static readonly int STYLE_MARKER_TWO_ADORNMENT_POSITION = 2;
        internal static readonly int STYLE_MARKER_THREE_ADORNMENT_POSITION = 3;
        internal static readonly int STYLE_MARKER_FOUR_ADORNMENT_POSITION = 4;
        internal static readonly int STYLE_MARKER_FIVE_ADORNMENT_POSITION = 5;
        internal static readonly int STYLE_MARKER_SIX_ADORNMENT_POSITION = 6;
        internal static readonly int STYLE_MARKER_SEVEN_ADORNMENT_POSITION = 7;
        internal static readonly int STYLE_MARKER_EIGHT_ADORNMENT_POSITION = 8;
        internal static readonly int STYLE_MARKER_NINE_ADORNMENT_POSITION = 9;
        internal static readonly int STYLE_MARKER_TEN_ADORNMENT_POSITION = 10;
        #endregion

        #region Constructors

        /// <summary>
        /// Order matters here. The view must be resolved before layers are injected, since
        /// AddAdornmentLayer reflects into it. The layers and text lists must exist before events
        /// are hooked, because every handler indexes them. ApplicationObject is passed by ref but
        /// only read.
        /// </summary>
        public HighlightController(Package Package, ref DTE2 ApplicationObject, string WindowName)
        {
            _package = Package;
            _applicationObject = ApplicationObject;
            _windowName = WindowName;

            _wpfView = GetWPFView();

            CreateAllAdornments();

            // Handlers are attached only here and in ReStartInstance, which detaches them from the
            // previous view before attaching them to the new one.
            _wpfView.Selection.SelectionChanged += new EventHandler(OnSelectionChanged);
            _wpfView.LayoutChanged += new EventHandler<TextViewLayoutChangedEventArgs>(OnLayoutChanged);
            _wpfView.Closed += new EventHandler(OnWPFViewClosed);
        }

        #endregion

        #region Implements IDisposable

        /// <summary>
        /// Becomes true after the first Dispose call; no method of this class besides Dispose
        /// checks it.
        /// </summary>
        public bool IsDisposed
        {
            get { return this._isDisposed; }
            private set { this._isDisposed = value; }
        }

        /// <summary>
        /// The body runs only on the first call; every later call finds IsDisposed true and does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (!this.IsDisposed)
            {
                if (this._windowName != null)
                {
                    GC.ReRegisterForFinalize(this._windowName);
                }

                if (this._selectedTexts != null)
                {
                    GC.ReRegisterForFinalize(this._selectedTexts);
                }

                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read-only; returns the name passed to the constructor.
        /// </summary>
        public string WindowName
        {
            get { return this._windowName; }
        }

        /// <summary>
        /// Returns the package itself, which serves as the IServiceProvider for GetWPFView's
        /// service lookups.
        /// </summary>
        private IServiceProvider ServiceProvider
        {
            get { return this._package; }
        }

        /// <summary>
        /// Returns the selected text of the active document, or an empty string when the active
        /// window is of another kind or reading the selection throws; it never returns null.
        /// </summary>
        private string WindowTextSelection
        {
            get
            {
                string selectedText = null;

                // The active window's kind is compared with this fixed GUID string; any other kind
                // leaves selectedText null, which becomes an empty string below.
                if (_applicationObject.ActiveWindow.ObjectKind == "{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}")
                {
                    try
                    { selectedText = ((EnvDTE.TextSelection)_applicationObject.ActiveDocument.Selection).Text; }
                    catch (Exception)
                    {
                        // If there is no doc, it cannot get the selection, so '' isnt necessary to stop the process
                    }
                }

                // Normalizes null to an empty string so callers such as OnSelectionChanged can
                // compare and store the result without null checks.
                if (selectedText == null)
                { selectedText = ""; }

                return selectedText;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the current selection to the marker's text list when it is non-empty and not
        /// already present, then repaints that marker. For example, selecting "foo" twice and
        /// applying marker 3 both times leaves a single "foo" in slot 3. An ID outside 0 to 10
        /// makes the list indexer throw.
        /// </summary>
        public void ApplyStyleMarker(int StyleMarkerID)
        {
            string currentSelection = null;

            try
            {
                currentSelection = this.WindowTextSelection;

                if (!string.IsNullOrEmpty(currentSelection))
                {
                    // Exists with == compares string contents exactly and case-sensitively, so
                    // "Foo" and "foo" become separate entries.
                    if (!this._selectedTexts[StyleMarkerID].Exists(item => item == currentSelection))
                    {
                        this._selectedTexts[StyleMarkerID].Add(currentSelection);
                    }
                }

                // Runs even when nothing was added, so applying a marker with an empty selection
                // still repaints the texts already stored in that slot.
                ApplyStyleMarkerInternal(StyleMarkerID);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Empties one slot's texts and adornments; the cached brush is kept. Because the text list
        /// is now empty, ApplyStyleMarkers skips this slot on later layout changes.
        /// </summary>
        public void RemoveStyleMarker(int StyleMarkerID)
        {
            try
            {
                this._selectedTexts[StyleMarkerID].Clear();
                this._layers[StyleMarkerID].RemoveAllAdornments();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Clears slots 1 to 10 only; the selection slot 0 and its layer are left untouched, so the
        /// selection highlight survives.
        /// </summary>
        public void RemoveAllStyleMarkers()
        {
            try
            {

                for (int i = STYLE_MARKER_ONE_ADORNMENT_POSITION; i <= STYLE_MARKER_TEN_ADORNMENT_POSITION; i++)
                {
                    this._selectedTexts[i].Clear();
                }

                // Each marker layer is emptied explicitly over the same range the loop above used
                // for the text lists.
                this._layers[STYLE_MARKER_ONE_ADORNMENT_POSITION].RemoveAllAdornments();
                this._layers[STYLE_MARKER_TWO_ADORNMENT_POSITION].RemoveAllAdornments();
                this._layers[STYLE_MARKER_THREE_ADORNMENT_POSITION].RemoveAllAdornments();
                this._layers[STYLE_MARKER_FOUR_ADORNMENT_POSITION].RemoveAllAdornments();
                this._layers[STYLE_MARKER_FIVE_ADORNMENT_POSITION].RemoveAllAdornments();
                this._layers[STYLE_MARKER_SIX_ADORNMENT_POSITION].RemoveAllAdornments();
                this._layers[STYLE_MARKER_SEVEN_ADORNMENT_POSITION].RemoveAllAdornments();
                this._layers[STYLE_MARKER_EIGHT_ADORNMENT_POSITION].RemoveAllAdornments();
                this._layers[STYLE_MARKER_NINE_ADORNMENT_POSITION].RemoveAllAdornments();
                this._layers[STYLE_MARKER_TEN_ADORNMENT_POSITION].RemoveAllAdornments();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Forwards the view's Closed event as WPFWindowClosed, passing the stored window name.
        /// </summary>
        private void OnWPFViewClosed(object sender, EventArgs e)
        {
            try
            {
                if (this.WPFWindowClosed != null)
                {
                    this.WPFWindowClosed(this._windowName);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Repaints the selection and every marker on each layout change. GetMarkerGeometry only
        /// yields geometry for formatted lines, so text that scrolls or is edited into view needs
        /// fresh drawing.
        /// </summary>
        private void OnLayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
        {
            try
            {
                ColorizeSelection();
                ApplyStyleMarkers();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Slot 0 holds at most one string. The first event only stores the text and does not paint
        /// it; later events repaint only when the text changes, which saves a redraw for every
        /// caret move inside the same selection. Because WindowTextSelection never returns null, the
        /// null branch can only be reached if slot 0 was set elsewhere.
        /// </summary>
        private void OnSelectionChanged(object sender, object e)
        {
            string wTextSelection = null;

            try
            {
                wTextSelection = this.WindowTextSelection;

                // On the first event slot 0 is still empty, so its single entry is created here.
                if (this._selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].Count == 0)
                {
                    this._selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].Add(wTextSelection);
                }
                else
                {
                    if (this._selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0] == null)
                    {
                        this._selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0] = wTextSelection;

                        ColorizeSelection();
                    }
                    else
                    {
                        // The == test compares contents, so re-selecting identical text skips the
                        // repaint.
                        if (this._selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0] != wTextSelection)
                        {
                            this._selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0] = wTextSelection;

                            ColorizeSelection();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Registers a new adornment layer in the view's private layer stack using reflection. It
        /// appends the name to the ranked-name list, so the layer's rank equals its position there.
        /// It then builds the internal layer element and its UIElementData and inserts both at the
        /// same index of the children collection and the elements list. A name that is already
        /// registered causes no change.
        /// </summary>
        private void AddAdornmentLayer(ref IWpfTextView WPFView, string AdornmentLayerName)
        {
            object wBaseLayer = null;
            IList wElementsField = null;
            IList<string> wOrderedViewLayerDefinitionsField = null;
            UIElementCollection wChildren = null;
            int wAdornmentLayerID = -1;
            Type wAdornmentLayerType = null;
            Type wUIElementDataType = null;
            UIElement wAdornmentLayer = null;
            object wUIElementData = null;
            int wAdornmentLayerInsertIndex = 0;

            try
            {
                wBaseLayer = GetBaseLayer(ref WPFView);
                wElementsField = GetBaseLayerElementsField(ref wBaseLayer);
                wOrderedViewLayerDefinitionsField = GetBaseLayerOrderedViewLayerDefinitionsField(ref wBaseLayer);
                wChildren = GetBaseLayerChildrenProperty(ref wBaseLayer);

                if (!wOrderedViewLayerDefinitionsField.Contains(AdornmentLayerName))
                {
                    // The new ID is the index after the append; with 12 names already ranked, the
                    // ID is 12, which ranks the layer above all existing ones.
                    wAdornmentLayerID = GetNewAdornmentLayerID(ref wOrderedViewLayerDefinitionsField, AdornmentLayerName);
                    wAdornmentLayerType = GetAdornmentLayerType(ref wBaseLayer);
                    wUIElementDataType = GetUIElementDataType(ref wBaseLayer);
                    wAdornmentLayer = CreateAdornmentLayerInstance(wAdornmentLayerType, WPFView);
                    wUIElementData = CreateUIElementDataInstance(wUIElementDataType, wAdornmentLayer, AdornmentLayerName, wAdornmentLayerID);
                    // The index is computed from the elements list before anything is inserted, so
                    // both inserts below use the same position.
                    wAdornmentLayerInsertIndex = GetAdornmentLayerInsertIndex(wUIElementDataType, ref wElementsField, wAdornmentLayerID);

                    // Inserting at one index into both collections keeps each child element
                    // aligned with its data entry.
                    wChildren.Insert(wAdornmentLayerInsertIndex, wAdornmentLayer);
                    wElementsField.Insert(wAdornmentLayerInsertIndex, wUIElementData);
                }
            }
            catch (Exception exA)
            {
                throw exA;
            }
        }

        /// <summary>
        /// Constructs the internal adornment layer type through its constructor that takes the
        /// view.
        /// </summary>
        private UIElement CreateAdornmentLayerInstance(Type AdornmentLayerType, IWpfTextView View)
        {
            UIElement wObj = null;

            try
            {
                wObj = (UIElement)CreateInternalObjectInstance(AdornmentLayerType, View);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return wObj;
        }

        /// <summary>
        /// Rebuilds all four slot lists from scratch, adding one entry per slot in
        /// position-constant order. It is called from the constructor and from ReStartInstance.
        /// Because the lists are replaced, earlier cached brushes are dropped, and ReStartInstance
        /// must restore _selectedTexts itself afterwards.
        /// </summary>
        private void CreateAllAdornments()
        {
            try
            {
                // Cria todas as camadas de decoração
                this._layers = new List<IAdornmentLayer>();
                this._layersBruches = new List<Brush>();
                this._layersPen = new List<Pen>();
                this._selectedTexts = new List<List<string>>();

                // Highlight text selection
                AddAdornmentLayer(ref this._wpfView, "MireRex_SSMSTools2012_SelectionHighlight");
                // After the private registration, the layer is fetched through the public API by
                // the same name, giving an IAdornmentLayer for adding and removing adornments.
                this._layers.Add(this._wpfView.GetAdornmentLayer("MireRex_SSMSTools2012_SelectionHighlight"));
                // A null brush placeholder that ColorizeSelection fills on first paint.
                this._layersBruches.Add(null);
                this._layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                // Freezing makes the pen read-only so it can be shared by every GeometryDrawing of
                // the slot.
                this._layersPen[this._layersPen.Count - 1].Freeze();
                // Starts empty; OnSelectionChanged creates slot 0's single entry on its first
                // event.
                this._selectedTexts.Add(new List<string>());

                // StyleMarkers
                // Level One
                AddAdornmentLayer(ref this._wpfView, "MireRex_SSMSTools2012_StyleMarkerOne");
                this._layers.Add(this._wpfView.GetAdornmentLayer("MireRex_SSMSTools2012_StyleMarkerOne"));
                this._layersBruches.Add(null);
                this._layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                this._layersPen[this._layersPen.Count - 1].Freeze();
                this._selectedTexts.Add(new List<string>());

                // Level Two
                AddAdornmentLayer(ref this._wpfView, "MireRex_SSMSTools2012_StyleMarkerTwo");
                this._layers.Add(this._wpfView.GetAdornmentLayer("MireRex_SSMSTools2012_StyleMarkerTwo"));
                this._layersBruches.Add(null);
                this._layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                this._layersPen[this._layersPen.Count - 1].Freeze();
                this._selectedTexts.Add(new List<string>());

                // Level Three
                AddAdornmentLayer(ref this._wpfView, "MireRex_SSMSTools2012_StyleMarkerThree");
                this._layers.Add(this._wpfView.GetAdornmentLayer("MireRex_SSMSTools2012_StyleMarkerThree"));
                this._layersBruches.Add(null);
                this._layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                this._layersPen[this._layersPen.Count - 1].Freeze();
                this._selectedTexts.Add(new List<string>());

                // Level Four
                AddAdornmentLayer(ref this._wpfView, "MireRex_SSMSTools2012_StyleMarkerFour");
                this._layers.Add(this._wpfView.GetAdornmentLayer("MireRex_SSMSTools2012_StyleMarkerFour"));
                this._layersBruches.Add(null);
                this._layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                this._layersPen[this._layersPen.Count - 1].Freeze();
                this._selectedTexts.Add(new List<string>());

                // Level Five
                AddAdornmentLayer(ref this._wpfView, "MireRex_SSMSTools2012_StyleMarkerFive");
                this._layers.Add(this._wpfView.GetAdornmentLayer("MireRex_SSMSTools2012_StyleMarkerFive"));
                this._layersBruches.Add(null);
                this._layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                this._layersPen[this._layersPen.Count - 1].Freeze();
                this._selectedTexts.Add(new List<string>());

                // Level Six
                AddAdornmentLayer(ref this._wpfView, "MireRex_SSMSTools2012_StyleMarkerSix");
                this._layers.Add(this._wpfView.GetAdornmentLayer("MireRex_SSMSTools2012_StyleMarkerSix"));
                this._layersBruches.Add(null);
                this._layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                this._layersPen[this._layersPen.Count - 1].Freeze();
                this._selectedTexts.Add(new List<string>());

                // Level Seven
                AddAdornmentLayer(ref this._wpfView, "MireRex_SSMSTools2012_StyleMarkerSeven");
                this._layers.Add(this._wpfView.GetAdornmentLayer("MireRex_SSMSTools2012_StyleMarkerSeven"));
                this._layersBruches.Add(null);
                this._layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                this._layersPen[this._layersPen.Count - 1].Freeze();
                this._selectedTexts.Add(new List<string>());

                // Level Eight
                AddAdornmentLayer(ref this._wpfView, "MireRex_SSMSTools2012_StyleMarkerEight");
                this._layers.Add(this._wpfView.GetAdornmentLayer("MireRex_SSMSTools2012_StyleMarkerEight"));
                this._layersBruches.Add(null);
                this._layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                this._layersPen[this._layersPen.Count - 1].Freeze();
                this._selectedTexts.Add(new List<string>());

                // Level Nine
                AddAdornmentLayer(ref this._wpfView, "MireRex_SSMSTools2012_StyleMarkerNine");
                this._layers.Add(this._wpfView.GetAdornmentLayer("MireRex_SSMSTools2012_StyleMarkerNine"));
                this._layersBruches.Add(null);
                this._layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                this._layersPen[this._layersPen.Count - 1].Freeze();
                this._selectedTexts.Add(new List<string>());

                // Level Ten
                AddAdornmentLayer(ref this._wpfView, "MireRex_SSMSTools2012_StyleMarkerTen");
                this._layers.Add(this._wpfView.GetAdornmentLayer("MireRex_SSMSTools2012_StyleMarkerTen"));
                this._layersBruches.Add(null);
                this._layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                this._layersPen[this._layersPen.Count - 1].Freeze();
                this._selectedTexts.Add(new List<string>());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Constructs the internal UIElementData from the layer element, its name and its rank,
        /// matching the entry format of the base layer's elements list.
        /// </summary>
        private object CreateUIElementDataInstance(Type UIElementDataType, UIElement AdornmentLayer, string AdornmentLayerName, int AdornmentLayerID)
        {
            object wObj = null;

            try
            {
                wObj = CreateInternalObjectInstance(UIElementDataType, AdornmentLayer, AdornmentLayerName, AdornmentLayerID);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return wObj;
        }

        /// <summary>
        /// Uses InvokeMember with CreateInstance to run a constructor of ObjectType that matches
        /// the supplied argument list, letting the code build types it can only reach by
        /// reflection.
        /// </summary>
        private object CreateInternalObjectInstance(Type ObjectType, params object[] Values)
        {
            object wObj = null;

            try
            {
                wObj = ObjectType.InvokeMember(ObjectType.Name, System.Reflection.BindingFlags.CreateInstance, null, null, Values);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return wObj;
        }

        /// <summary>
        /// Walks the elements list and returns the index of the first entry whose Rank exceeds the
        /// new ID, or Count when none does. For example, ranks [0, 3, 5] with ID 4 give index 2,
        /// and ID 12 gives 3, which appends. Correct placement relies on the list already being
        /// ordered by rank.
        /// </summary>
        private int GetAdornmentLayerInsertIndex(Type UIElementDataType, ref IList ElementsField, int AdornmentLayerID)
        {
            int wIndex = 0;
            int wTempRank = -1;

            try
            {
                while (wIndex < ElementsField.Count)
                {
                    // Reads the Rank field of each element through reflection, using the
                    // UIElementData type.
                    wTempRank = (int)UIElementDataType.GetField("Rank", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(ElementsField[wIndex]);

                    if (wTempRank > AdornmentLayerID)
                    { break; }

                    wIndex++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                GC.ReRegisterForFinalize(wTempRank);
            }

            return wIndex;
        }

        /// <summary>
        /// Looks the type up by full name in the assembly that defines the base layer's class;
        /// Assembly.GetType returns null when the name is not found there.
        /// </summary>
        private Type GetAdornmentLayerType(ref object BaseLayer)
        {
            Type wObj = null;

            try
            {
                wObj = BaseLayer.GetType().Assembly.GetType("Microsoft.VisualStudio.Text.Editor.Implementation.AdornmentLayer");
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return wObj;
        }

        /// <summary>
        /// Reads the private _baseLayer field of the concrete view object; the result is the
        /// starting point for every other reflection helper.
        /// </summary>
        private object GetBaseLayer(ref IWpfTextView WPFView)
        {
            object wObj = null;

            try
            {
                wObj = WPFView.GetType().GetField("_baseLayer", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(WPFView);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return wObj;
        }

        /// <summary>
        /// Returns the base layer's Children collection, into which the new layer element is
        /// inserted.
        /// </summary>
        private UIElementCollection GetBaseLayerChildrenProperty(ref object BaseLayer)
        {
            UIElementCollection wObj = null;

            try
            {
                wObj = (UIElementCollection)BaseLayer.GetType().GetProperty("Children", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(BaseLayer, null);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return wObj;
        }

        /// <summary>
        /// Returns the base layer's _elements list, which runs parallel to Children and holds one
        /// UIElementData per layer.
        /// </summary>
        private IList GetBaseLayerElementsField(ref object BaseLayer)
        {
            IList wObj = null;

            try
            {
                wObj = (IList)BaseLayer.GetType().GetField("_elements", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(BaseLayer);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return wObj;
        }

        /// <summary>
        /// Reaches the ranked-name list two levels down, through _layerRanker and then
        /// _rankedNames. The returned list is live, so adding to it in GetNewAdornmentLayerID
        /// changes the view's own layer order.
        /// </summary>
        private IList<string> GetBaseLayerOrderedViewLayerDefinitionsField(ref object BaseLayer)
        {
            IList<string> wObj = null;
            object wLayerRanker = null;

            try
            {
                wLayerRanker = BaseLayer.GetType().GetField("_layerRanker", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(BaseLayer);
                wObj = (IList<string>)wLayerRanker.GetType().GetField("_rankedNames", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(wLayerRanker);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return wObj;
        }

        /// <summary>
        /// Appends the name to the live ranked list and returns its new index, which serves as the
        /// layer's rank.
        /// </summary>
        private int GetNewAdornmentLayerID(ref IList<string> OrderedViewLayerDefinitionsField, string AdornmentName)
        {
            int wIndex = -1;

            try
            {
                OrderedViewLayerDefinitionsField.Add(AdornmentName);

                wIndex = OrderedViewLayerDefinitionsField.Count - 1;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return wIndex;
        }

        /// <summary>
        /// The '+' in the name is how the runtime spells a nested type, here UIElementData inside
        /// ViewStack.
        /// </summary>
        private Type GetUIElementDataType(ref object BaseLayer)
        {
            Type wObj = null;

            try
            {
                wObj = BaseLayer.GetType().Assembly.GetType("Microsoft.VisualStudio.Text.Editor.Implementation.ViewStack+UIElementData");
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return wObj;
        }

        /// <summary>
        /// Resolves the focused editor view. It asks the text manager for the active IVsTextView,
        /// then converts that view to an IWpfTextView with the adapters factory taken from the
        /// component model. It is used by the constructor, by ReStartInstance and at the start of
        /// ApplyStyleMarkerInternal.
        /// </summary>
        private IWpfTextView GetWPFView()
        {
            IWpfTextView wObj = null;
            IVsTextView wCurrentView = null;
            IVsTextManager wTextManager = null;
            IComponentModel wComponentModel = null;
            IVsEditorAdaptersFactoryService wVSEditorAdaptersFactory = null;

            try
            {
                wTextManager = (IVsTextManager)this.ServiceProvider.GetService(typeof(SVsTextManager));
                wComponentModel = (IComponentModel)this.ServiceProvider.GetService(typeof(SComponentModel));
                wVSEditorAdaptersFactory = wComponentModel.GetService<IVsEditorAdaptersFactoryService>();

                // The first argument 1 asks for the view that has focus; the null buffer argument
                // places no restriction on which buffer it shows.
                wTextManager.GetActiveView(1, null, out wCurrentView);

                wObj = wVSEditorAdaptersFactory.GetWpfTextView(wCurrentView);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return wObj;
        }

        /// <summary>
        /// Compares the trimmed full text of the active document with the trimmed snapshot of
        /// _wpfView. When they differ, it moves the handlers to the newly resolved active view and
        /// builds fresh layers there, keeping the stored texts. For example, switching to another
        /// window with different content triggers a rebind, while two documents with identical text
        /// keep the old view.
        /// </summary>
        private void ReStartInstance(string CurrentText)
        {
            try
            {
                if (CurrentText.Trim() != (this._wpfView.TextSnapshot.GetText()).Trim())
                {
                    // Removing a newly created delegate works because delegate equality compares
                    // target and method, so it matches the one added earlier.
                    this._wpfView.Selection.SelectionChanged -= new EventHandler(OnSelectionChanged);
                    this._wpfView.LayoutChanged -= new EventHandler<TextViewLayoutChangedEventArgs>(OnLayoutChanged);
                    this._wpfView.Closed -= new EventHandler(OnWPFViewClosed);

                    // Saved because CreateAllAdornments replaces _selectedTexts with empty lists;
                    // it is put back once the layers exist.
                    List<List<string>> selectedTexts = this._selectedTexts;

                    this._wpfView = GetWPFView();
                    // This builds the layers again for the new view; the marker texts and the
                    // stored selection are kept.
                    CreateAllAdornments();
                    this._selectedTexts = selectedTexts;

                    this._wpfView.Selection.SelectionChanged += new EventHandler(OnSelectionChanged);
                    this._wpfView.LayoutChanged += new EventHandler<TextViewLayoutChangedEventArgs>(OnLayoutChanged);
                    this._wpfView.Closed += new EventHandler(OnWPFViewClosed);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Redraws slot 0. When the stored selection is not blank and passes IsValidText, it
        /// rebinds if needed, clears the layer and draws every occurrence; otherwise it only clears
        /// the layer. With no entry yet, the layer is cleared as well.
        /// </summary>
        private void ColorizeSelection()
        {
            IWpfTextViewLineCollection wTextViewLines = null;
            TextSearcher wFinder = null;
            List<SnapshotSpan> wResults = null;
            EnvDTE.TextDocument wActiveDocument = null;

            try
            {
                if (this._selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].Count > 0)
                {
                    if (!string.IsNullOrEmpty(this._selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0]) &&
                        !string.IsNullOrWhiteSpace(this._selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0]) &&
                        IsValidText(this._selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0]))
                    {
                        wActiveDocument = (EnvDTE.TextDocument)_applicationObject.ActiveDocument.Object("TextDocument");

                        // The rebind has to happen before _wpfView is read below, so the layer,
                        // lines and snapshot all come from the currently active view.
                        ReStartInstance(wActiveDocument.CreateEditPoint().GetText(wActiveDocument.EndPoint));

                        _layers[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].RemoveAllAdornments();

                        wTextViewLines = _wpfView.TextViewLines;
                        wFinder = new TextSearcher();
                        // Finds all occurrences of the stored selection in the current snapshot,
                        // passing the document text alongside it.
                        wResults = wFinder.FindAll(this._wpfView.TextSnapshot, wActiveDocument.CreateEditPoint().GetText(wActiveDocument.EndPoint), this._selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0], false, false);

                        // The brush is cached per slot and replaced only when the configuration
                        // returns a different brush object (reference comparison), so
                        // configuration changes take effect on the next paint.
                        if (this._layersBruches[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION] == null)
                        {
                            this._layersBruches[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION] = Constants.HIGHLIGHT_CONFIGURATION.SelectionHighlightBrush;
                            this._layersBruches[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].Freeze();
                        }
                        else
                        {
                            if (this._layersBruches[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION] != Constants.HIGHLIGHT_CONFIGURATION.SelectionHighlightBrush)
                            {
                                this._layersBruches[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION] = Constants.HIGHLIGHT_CONFIGURATION.SelectionHighlightBrush;
                                this._layersBruches[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].Freeze();
                            }
                        }

                        foreach (SnapshotSpan wResultado in wResults)
                        {
                            // Returns null for a span outside the formatted lines; such matches
                            // are skipped until a layout change brings them into view.
                            Geometry wGeometry = wTextViewLines.GetMarkerGeometry(wResultado);

                            if (wGeometry != null)
                            {
                                // Each match becomes a frozen GeometryDrawing wrapped in a frozen
                                // DrawingImage, which is shown in an Image placed at the
                                // geometry's bounds.
                                GeometryDrawing wDrawing = new GeometryDrawing(this._layersBruches[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION], this._layersPen[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION], wGeometry);
                                wDrawing.Freeze();

                                DrawingImage wDrawingImage = new System.Windows.Media.DrawingImage(wDrawing);
                                wDrawingImage.Freeze();

                                System.Windows.Controls.Image wImage = new System.Windows.Controls.Image
                                {
                                    Source = wDrawingImage
                                };

                                // Align the image with the top of the bounds of the text geometry
                                Canvas.SetLeft(wImage, wGeometry.Bounds.Left);
                                Canvas.SetTop(wImage, wGeometry.Bounds.Top);

                                // TextRelative positioning ties the image to its span, so the
                                // editor moves or drops it together with that text; no tag and no
                                // removal callback are given.
                                this._layers[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].AddAdornment(AdornmentPositioningBehavior.TextRelative, wResultado, null, wImage, null);
                            }
                        }
                    }
                    else
                    {
                        // Reached when the selection is blank or is a single listed character, so
                        // no stale highlight remains.
                        _layers[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].RemoveAllAdornments();
                    }
                }
                else
                {
                    _layers[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].RemoveAllAdornments();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Rejects only text whose trimmed length is 1 and that appears in the fixed character
        /// list; any longer text passes. For example, "." is rejected while "a" and "ab" are
        /// accepted. ColorizeSelection calls this only after its null checks.
        /// </summary>
        private bool IsValidText(string Text)
        {
            bool wIsValid = true;

            try
            {
                // Stop on especial single char, dont mark text selection
                if (Text.Trim().Length == 1)
                {
                    if (" |\r\n.,()[]=-+*/\\{}&#$@!:;<>?\"'`~´^¡¢£¤¥¦§¨©ª«»¬\u00AD®¯°±²³µ¶·¸¹º¼½¾¿÷".IndexOf(Text) > -1)
                    {
                        wIsValid = false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return wIsValid;
        }

        /// <summary>
        /// Repaints one marker slot when it holds at least one non-empty text. It rebinds if
        /// needed, clears the layer, collects the matches of every stored text into one list,
        /// refreshes the cached brush from GetBrushById and draws each match. With no usable text,
        /// the layer is left as it is.
        /// </summary>
        private void ApplyStyleMarkerInternal(int StyleMarkerID)
        {
            EnvDTE.TextDocument wActiveDocument = null;
            IWpfTextViewLineCollection wTextViewLines = null;
            TextSearcher wFinder = null;
            List<SnapshotSpan> wResults = null;
            IWpfTextView wWpfTextView = GetWPFView();

            try
            {
                if (this._selectedTexts[StyleMarkerID].Count > 0 && this._selectedTexts[StyleMarkerID].Exists(item => !string.IsNullOrEmpty(item)))
                {
                    wActiveDocument = (EnvDTE.TextDocument)_applicationObject.ActiveDocument.Object("TextDocument");

                    ReStartInstance(wActiveDocument.CreateEditPoint().GetText(wActiveDocument.EndPoint));

                    this._layers[StyleMarkerID].RemoveAllAdornments();

                    wTextViewLines = _wpfView.TextViewLines;
                    wFinder = new TextSearcher();
                    wResults = new List<SnapshotSpan>();

                    // Matches of different stored texts are gathered separately, so overlapping
                    // occurrences are each drawn as their own image.
                    foreach (string wItem in this._selectedTexts[StyleMarkerID])
                    {
                        if (!string.IsNullOrEmpty(wItem))
                        {
                            wResults.AddRange(wFinder.FindAll(this._wpfView.TextSnapshot, wActiveDocument.CreateEditPoint().GetText(wActiveDocument.EndPoint), wItem, false, false));
                        }
                    }

                    // Adiciona todas as ocurrências
                    if (this._layersBruches[StyleMarkerID] == null)
                    {
                        // GetBrushById returns null for IDs outside 1 to 10, so the Freeze call
                        // below assumes a marker slot.
                        this._layersBruches[StyleMarkerID] = GetBrushById(StyleMarkerID);
                    }
                    else
                    {
                        if (this._layersBruches[StyleMarkerID] != GetBrushById(StyleMarkerID))
                        {
                            this._layersBruches[StyleMarkerID] = GetBrushById(StyleMarkerID);
                        }
                    }

                    this._layersBruches[StyleMarkerID].Freeze();

                    foreach (SnapshotSpan wResultado in wResults)
                    {
                        Geometry wGeometry = wTextViewLines.GetMarkerGeometry(wResultado);

                        if (wGeometry != null)
                        {
                            GeometryDrawing wDrawing = new GeometryDrawing(this._layersBruches[StyleMarkerID], this._layersPen[StyleMarkerID], wGeometry);
                            wDrawing.Freeze();

                            DrawingImage wDrawingImage = new System.Windows.Media.DrawingImage(wDrawing);
                            wDrawingImage.Freeze();

                            System.Windows.Controls.Image wImage = new System.Windows.Controls.Image
                            {
                                Source = wDrawingImage
                            };

                            // Align the image with the top of the bounds of the text geometry
                            Canvas.SetLeft(wImage, wGeometry.Bounds.Left);
                            Canvas.SetTop(wImage, wGeometry.Bounds.Top);
                            // Every image in this layer gets the same z-index, equal to the slot
                            // number.
                            Panel.SetZIndex(wImage, StyleMarkerID);

                            this._layers[StyleMarkerID].AddAdornment(AdornmentPositioningBehavior.TextRelative, wResultado, null, wImage, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Repaints slots 1 to 10, skipping those with no stored texts; their layers were already
        /// emptied by RemoveStyleMarker or RemoveAllStyleMarkers.
        /// </summary>
        private void ApplyStyleMarkers()
        {
            try
            {
                for (int i = STYLE_MARKER_ONE_ADORNMENT_POSITION; i <= STYLE_MARKER_TEN_ADORNMENT_POSITION; i++)
                {
                    if (this._selectedTexts[i].Count > 0)
                    {
                        ApplyStyleMarkerInternal(i);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Maps marker slots 1 to 10 to the matching configuration brush; any other ID, including
        /// 0, returns null.
        /// </summary>
        private Brush GetBrushById(int StyleMarkerID)
        {
            Brush wBrush = null;

            try
            {
                switch (StyleMarkerID)
                {
                    case 1:
                        wBrush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneBrush;
                        break;
                    case 2:
                        wBrush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoBrush;
                        break;
                    case 3:
                        wBrush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeBrush;
                        break;
                    case 4:
                        wBrush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourBrush;
                        break;
                    case 5:
                        wBrush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveBrush;
                        break;
                    case 6:
                        wBrush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixBrush;
                        break;
                    case 7:
                        wBrush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenBrush;
                        break;
                    case 8:
                        wBrush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightBrush;
                        break;
                    case 9:
                        wBrush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineBrush;
                        break;
                    case 10:
                        wBrush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenBrush;
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return wBrush;
        }

        #endregion
    }
}
