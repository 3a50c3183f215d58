/*
 * Draws highlight rectangles over text in the active editor view. One layer marks every occurrence
 * of the current selection, and ten more layers mark every occurrence of texts the user has pinned
 * to a numbered style marker. The controller finds the active IWpfTextView through the package
 * services, then uses reflection on the view's internal base layer to register its adornment
 * layers, and fetches them by name. Four parallel lists, indexed by the position constants, hold
 * each layer with its brush, pen and matched texts. Selection changes update slot 0,
 * ApplyStyleMarker and RemoveStyleMarker update slots 1 to 10, and every layout change redraws all
 * slots.
 */
namespace MireRex.SSMSTools2016.Highlights
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using EnvDTE;
    using EnvDTE80;
    using Microsoft.VisualStudio.ComponentModelHost;
    using Microsoft.VisualStudio.Editor;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Text;
    using Microsoft.VisualStudio.Text.Editor;
    using Microsoft.VisualStudio.TextManager.Interop;

    using MireRex.SSMSTools2016.Support;
    using Constants = MireRex.SSMSTools2016.Support.Constants;
    /// <summary>
    /// Owns the highlight state for one editor window. The constructor must run on a package that
    /// can supply the text manager and component model services, because it resolves the view at
    /// once and throws if it cannot.
    /// </summary>
    public class HighlightController : IDisposable
    {
        /// <summary>
        /// Indexes into _layers, _layersBruches, _layersPen and _selectedTexts. Slot 0 is the
        /// selection highlight and slots 1 to 10 are the style markers; GetBrushById matches these
        /// ids by literal value, so both must change together.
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

        /// <summary>
        /// Raised with this controller's window name when the watched editor view closes, so the
        /// owner can find and drop the controller by that name.
        /// </summary>
        public delegate void WPFWindowClosedHandler(string WindowName);
        public event WPFWindowClosedHandler WPFWindowClosed;

        /// <summary>
        /// Set once by Dispose; a second Dispose call sees it and does nothing.
        /// </summary>
        private bool _isDisposed = false;
        private string _windowName = null;
        /// <summary>
        /// The package also serves as the IServiceProvider used by GetWPFView.
        /// </summary>
        private Package _package = null;
        /// <summary>
        /// Automation root used to read the active window kind, the active document text and its
        /// selection.
        /// </summary>
        private DTE2 _applicationObject = null;
        /// <summary>
        /// The editor view being decorated. ReStartInstance can replace it, so handlers are always
        /// detached from the old value before it is overwritten.
        /// </summary>
        private IWpfTextView _wpfView = null;
        /// <summary>
        /// One adornment layer per position constant, filled in CreateAllAdornments in the same
        /// order as the constants.
        /// </summary>
        private List<IAdornmentLayer> _layers = null;
        /// <summary>
        /// Cached fill brush per slot; null until that slot is first drawn, then taken from the
        /// highlight configuration.
        /// </summary>
        private List<Brush> _layersBruches = null;
        /// <summary>
        /// Outline pen per slot, each a frozen transparent pen of width 0.5, so only the brush fill
        /// is visible.
        /// </summary>
        private List<Pen> _layersPen = null;
        /// <summary>
        /// Texts to highlight per slot. Slot 0 holds at most one entry, the latest selection; slots
        /// 1 to 10 hold every distinct text pinned to that marker.
        /// </summary>
        private List<List<string>> _selectedTexts = null;

        /// <summary>
        /// Order matters: the view must be resolved before the layers are created on it, and the
        /// lists must exist before the handlers are attached, because every handler indexes into
        /// them.
        /// </summary>
        public HighlightController(Package Package, ref DTE2 ApplicationObject, string WindowName)
        {
            _package = Package;
            _applicationObject = ApplicationObject;
            _windowName = WindowName;
            // Throws if no active view can be found, so a controller is never built without a
            // view.
            _wpfView = GetWPFView();
            CreateAllAdornments();
            // Handlers are attached only after CreateAllAdornments has filled every slot, so the
            // first event can index any slot.
            _wpfView.Selection.SelectionChanged += new EventHandler(OnSelectionChanged);
            _wpfView.LayoutChanged += new EventHandler<TextViewLayoutChangedEventArgs>(OnLayoutChanged);
            _wpfView.Closed += new EventHandler(OnWPFViewClosed);
        }

        public bool IsDisposed
        {
            get
            {
                return _isDisposed;
            }
            private set
            {
                _isDisposed = value;
            }
        }
        public string WindowName
        {
            get
            {
                return _windowName;
            }
        }

        /// <summary>
        /// Exposes the package as a service provider for GetWPFView.
        /// </summary>
        private IServiceProvider ServiceProvider
        {
            get
            {
                return _package;
            }
        }
        /// <summary>
        /// Returns the selected text of the active document, or an empty string when the active
        /// window's kind does not match the given GUID, when reading the selection throws, or when
        /// it returns null. Callers never receive null.
        /// </summary>
        private string WindowTextSelection
        {
            get
            {
                string t = null;

                // The selection is read only for this one window kind; any other window yields an
                // empty string.
                if (_applicationObject.ActiveWindow.ObjectKind == "{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}")
                {
                    try
                    {
                        // Errors here are swallowed, leaving t null, which the next check turns
                        // into an empty string.
                        t = ((TextSelection)_applicationObject.ActiveDocument.Selection).Text;
                    }
                    catch (Exception) { }
                }

                if (t == null)
                {
                    t = "";
                }

                return t;
            }
        }

        /// <summary>
        /// Pins the current selection to the given marker and redraws that marker. An empty
        /// selection adds nothing but still redraws, and a text already in the list is not added
        /// twice. Valid ids are 1 to 10: GetBrushById supplies no brush for other values, and ids
        /// past 10 throw from the list indexers.
        /// </summary>
        public void ApplyStyleMarker(int StyleMarkerID)
        {
            string currentSelection = null;

            try
            {
                currentSelection = WindowTextSelection;

                if (!string.IsNullOrEmpty(currentSelection))
                {
                    // Exact, case-sensitive string comparison, so "Name" and "name" are pinned as
                    // two separate entries.
                    if (!_selectedTexts[StyleMarkerID].Exists(item => item == currentSelection))
                    {
                        _selectedTexts[StyleMarkerID].Add(currentSelection);
                    }
                }

                // Redraws all texts of this marker, not just the one added, because
                // ApplyStyleMarkerInternal clears the layer first.
                ApplyStyleMarkerInternal(StyleMarkerID);
            }
            catch (Exception error)
            {
                throw error;
            }
        }
        /// <summary>
        /// Clears one marker's texts and drawn rectangles. With its list now empty,
        /// ApplyStyleMarkers skips this marker on later layout changes, so it stays cleared.
        /// </summary>
        public void RemoveStyleMarker(int StyleMarkerID)
        {
            try
            {
                _selectedTexts[StyleMarkerID].Clear();
                _layers[StyleMarkerID].RemoveAllAdornments();
            }
            catch (Exception error)
            {
                throw error;
            }
        }
        /// <summary>
        /// Clears slots 1 to 10 only; the selection highlight in slot 0 is left as it is.
        /// </summary>
        public void RemoveAllStyleMarkers()
        {
            try
            {
                for (int markerId = HighlightController.STYLE_MARKER_ONE_ADORNMENT_POSITION; markerId <= HighlightController.STYLE_MARKER_TEN_ADORNMENT_POSITION; markerId++)
                {
                    _selectedTexts[markerId].Clear();
                }

                // Each of the ten style layers is cleared one by one; the selection layer at
                // position 0 is not touched.
                _layers[HighlightController.STYLE_MARKER_ONE_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[HighlightController.STYLE_MARKER_TWO_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[HighlightController.STYLE_MARKER_THREE_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[HighlightController.STYLE_MARKER_FOUR_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[HighlightController.STYLE_MARKER_FIVE_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[HighlightController.STYLE_MARKER_SIX_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[HighlightController.STYLE_MARKER_SEVEN_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[HighlightController.STYLE_MARKER_EIGHT_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[HighlightController.STYLE_MARKER_NINE_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[HighlightController.STYLE_MARKER_TEN_ADORNMENT_POSITION].RemoveAllAdornments();
            }
            catch (Exception error)
            {
                throw error;
            }
        }

        /// <summary>
        /// Guarded by IsDisposed, so repeated calls do nothing after the first.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                if (_windowName != null)
                {
                    GC.ReRegisterForFinalize(_windowName);
                }
                if (_selectedTexts != null)
                {
                    GC.ReRegisterForFinalize(_selectedTexts);
                }

                GC.ReRegisterForFinalize(this);

                IsDisposed = true;
            }
        }

        /// <summary>
        /// Raised by the editor when the view closes; forwards the window name to subscribers of
        /// WPFWindowClosed, if there are any.
        /// </summary>
        private void OnWPFViewClosed(object sender, EventArgs e)
        {
            try
            {
                if (WPFWindowClosed != null)
                {
                    WPFWindowClosed(_windowName);
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }
        /// <summary>
        /// Adornments exist only for lines formatted at drawing time, so after every scroll, resize
        /// or edit both the selection slot and each non-empty marker slot are cleared and drawn
        /// again.
        /// </summary>
        private void OnLayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
        {
            try
            {
                // The selection highlight is redrawn first, then the style markers, each on its
                // own layer.
                ColorizeSelection();
                ApplyStyleMarkers();
            }
            catch (Exception error)
            {
                throw error;
            }
        }
        /// <summary>
        /// Keeps slot 0 holding exactly one entry, the current selection text, and redraws only
        /// when that text actually changes.
        /// </summary>
        private void OnSelectionChanged(object sender, object e)
        {
            string currentSelection = null;

            try
            {
                currentSelection = WindowTextSelection;

                // The first event only records the text. Nothing is drawn until the next layout
                // change or the next changed selection.
                if (_selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].Count == 0)
                {
                    _selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].Add(currentSelection);
                }
                else
                {
                    // A null entry is treated as a change and always triggers a redraw.
                    if (_selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0] == null)
                    {
                        _selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0] = currentSelection;
                        ColorizeSelection();
                    }
                    else
                    {
                        // Selecting the same text again, for example "Orders" then "Orders",
                        // causes no redraw. Selecting "Orders" and then nothing stores the empty
                        // string, and ColorizeSelection then clears the layer.
                        if (_selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0] != currentSelection)
                        {
                            _selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0] = currentSelection;
                            ColorizeSelection();
                        }
                    }
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }

        /// <summary>
        /// Registers a named adornment layer on the view by writing into the base layer's internal
        /// state through reflection. A name already present in the layer definitions is skipped, so
        /// calling this again for the same view and name does nothing. The new layer's UI element
        /// and its data record are inserted at the same index, keeping the Children collection and
        /// the _elements list in step.
        /// </summary>
        private void AddAdornmentLayer(ref IWpfTextView WPFView, string AdornmentLayerName)
        {
            object baseLayer = null;
            IList elementsField = null;
            Dictionary<string, int> orderedViewLayerDefinitionsField = null;
            UIElementCollection childrenProperty = null;
            int newAdornmentLayerID = -1;
            Type adornmentLayerType = null;
            Type uIElementDataType = null;
            UIElement adornmentLayer = null;
            object uIElementData = null;
            int elementLayerInsertIndex = 0;

            try
            {
                // The base layer and its three members are read before any change, so a missing
                // member throws before anything has been modified.
                baseLayer = GetBaseLayer(ref WPFView);
                elementsField = GetBaseLayerElementsField(ref baseLayer);
                orderedViewLayerDefinitionsField = GetBaseLayerOrderedViewLayerDefinitionsField(ref baseLayer);
                childrenProperty = GetBaseLayerChildrenProperty(ref baseLayer);

                // The name lookup is what makes repeat runs of CreateAllAdornments on the same
                // view harmless.
                if (!orderedViewLayerDefinitionsField.ContainsKey(AdornmentLayerName))
                {
                    newAdornmentLayerID = GetNewAdornmentLayerID(ref orderedViewLayerDefinitionsField);

                    // The name must be in the definitions before the layer is created, because
                    // GetAdornmentLayer later resolves the layer through this name.
                    orderedViewLayerDefinitionsField[AdornmentLayerName] = newAdornmentLayerID;
                    adornmentLayerType = GetAdornmentLayerType(ref baseLayer);
                    uIElementDataType = GetUIElementDataType(ref baseLayer);
                    // The layer is built with the view, its name and false as constructor
                    // arguments.
                    adornmentLayer = CreateAdornmentLayerInstance(adornmentLayerType, WPFView, AdornmentLayerName);
                    // The data record pairs the new element with its name and ordering id;
                    // GetAdornmentLayerInsertIndex later reads this id back through the record's
                    // Rank field.
                    uIElementData = CreateUIElementDataInstance(uIElementDataType, adornmentLayer, AdornmentLayerName, newAdornmentLayerID);
                    // The index is computed from the ranks already present in _elements, before
                    // the new record is added.
                    elementLayerInsertIndex = GetAdornmentLayerInsertIndex(uIElementDataType, ref elementsField, newAdornmentLayerID);

                    // Both collections receive their insertion at the same index, so the element
                    // at position i of Children matches the record at position i of _elements.
                    childrenProperty.Insert(elementLayerInsertIndex, adornmentLayer);
                    elementsField.Insert(elementLayerInsertIndex, uIElementData);
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }

        /// <summary>
        /// Builds the internal layer object through reflection and casts it to UIElement so it can
        /// be inserted into the base layer's Children.
        /// </summary>
        private UIElement CreateAdornmentLayerInstance(Type AdornmentLayerType, IWpfTextView View, string AdornmentLayerName)
        {
            UIElement adornmentLayer = null;

            try
            {
                adornmentLayer = (UIElement)CreateInternalObjectInstance(AdornmentLayerType, View, AdornmentLayerName, false);
            }
            catch (Exception error)
            {
                throw error;
            }

            return adornmentLayer;
        }
        /// <summary>
        /// Builds the four per-slot lists from scratch and registers eleven layers in position
        /// order 0 to 10, so list index and position constant always agree. Every slot starts with
        /// a null brush, a transparent pen and an empty text list. ReStartInstance calls this again
        /// for a new view; AddAdornmentLayer then skips any name that view already has, and
        /// GetAdornmentLayer still returns the layer for it.
        /// </summary>
        private void CreateAllAdornments()
        {
            try
            {
                // The lists are replaced rather than cleared, so any texts held in the old
                // _selectedTexts are lost unless the caller keeps its own reference.
                _layers = new List<IAdornmentLayer>();
                _layersBruches = new List<Brush>();
                _layersPen = new List<Pen>();
                _selectedTexts = new List<List<string>>();

                //0
                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2016_SelectionHighlight");
                // The layer is fetched by the name just registered; the two names must match
                // exactly.
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2016_SelectionHighlight"));
                // The brush is filled in on first draw, from the highlight configuration.
                _layersBruches.Add(null);
                // Frozen right after creation so the pen can be shared by every drawing made for
                // this slot.
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                //1
                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2016_StyleMarkerOne");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2016_StyleMarkerOne"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                //2
                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2016_StyleMarkerTwo");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2016_StyleMarkerTwo"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                //3
                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2016_StyleMarkerThree");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2016_StyleMarkerThree"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                //4
                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2016_StyleMarkerFour");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2016_StyleMarkerFour"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                //5
                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2016_StyleMarkerFive");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2016_StyleMarkerFive"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                //6
                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2016_StyleMarkerSix");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2016_StyleMarkerSix"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                //7
                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2016_StyleMarkerSeven");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2016_StyleMarkerSeven"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                //8
                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2016_StyleMarkerEight");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2016_StyleMarkerEight"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                //9
                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2016_StyleMarkerNine");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2016_StyleMarkerNine"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                //10
                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2016_StyleMarkerTen");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2016_StyleMarkerTen"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());
            }
            catch (Exception error)
            {
                throw error;
            }
        }
        /// <summary>
        /// Builds the internal record that the base layer keeps per element, from the layer, its
        /// name and its ordering id.
        /// </summary>
        private object CreateUIElementDataInstance(Type UIElementDataType, UIElement AdornmentLayer, string AdornmentLayerName, int AdornmentLayerID)
        {
            object uIElementData = null;

            try
            {
                uIElementData = CreateInternalObjectInstance(UIElementDataType, AdornmentLayer, AdornmentLayerName, AdornmentLayerID);
            }
            catch (Exception error)
            {
                throw error;
            }

            return uIElementData;
        }
        /// <summary>
        /// Calls the constructor of ObjectType that takes the three values in this order, using
        /// reflection so that internal types can be built.
        /// </summary>
        private object CreateInternalObjectInstance(Type ObjectType, object FirstValue, object SecondValue, object ThirdValue)
        {
            object objectInstance = null;

            try
            {
                // The member name passed is the type's own name; with BindingFlags.CreateInstance
                // the call runs a constructor and returns the new object.
                objectInstance = ObjectType.InvokeMember(ObjectType.Name, BindingFlags.CreateInstance, null, null, new object[] { FirstValue, SecondValue, ThirdValue });
            }
            catch (Exception error)
            {
                throw error;
            }

            return objectInstance;
        }

        /// <summary>
        /// Returns the index of the first element whose Rank is greater than AdornmentLayerID, or
        /// the list count if there is none. With ranks [0, 2, 5, 9] and id 6, index 3 is returned,
        /// so the new layer goes just before the rank 9 element. An equal rank does not stop the
        /// scan, so a new layer lands after elements of the same rank.
        /// </summary>
        private int GetAdornmentLayerInsertIndex(Type UIElementDataType, ref IList ElementsField, int AdornmentLayerID)
        {
            int counter = 0;
            int rank = -1;

            try
            {
                // An empty list returns 0, which places the layer first.
                while (counter < ElementsField.Count)
                {
                    rank = (int)UIElementDataType.GetField("Rank", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(ElementsField[counter]);

                    // Assumes the ranks are in ascending order, which is why the first larger rank
                    // marks the insert point.
                    if (rank > AdornmentLayerID)
                    {
                        break;
                    }

                    counter += 1;
                }
            }
            catch (Exception error)
            {
                throw error;
            }
            finally
            {
                GC.ReRegisterForFinalize(rank);
            }

            return counter;
        }
        /// <summary>
        /// Looks up the layer implementation type in the assembly that defines the base layer's
        /// type. Assembly.GetType returns null when no type has that name, and the later
        /// constructor call then fails.
        /// </summary>
        private Type GetAdornmentLayerType(ref object BaseLayer)
        {
            Type elementLayerType = null;

            try
            {
                // The type name must match the editor assembly exactly.
                elementLayerType = BaseLayer.GetType().Assembly.GetType("Microsoft.VisualStudio.Text.Editor.Implementation.AdornmentLayer");
            }
            catch (Exception error)
            {
                throw error;
            }

            return elementLayerType;
        }
        /// <summary>
        /// Reads the view's _baseLayer field, including non-public fields, because the view exposes
        /// no public way to add layers.
        /// </summary>
        private object GetBaseLayer(ref IWpfTextView WPFView)
        {
            object baseLayer = null;

            try
            {
                // Throws if the field is missing, because GetField then returns null before
                // GetValue is called.
                baseLayer = WPFView.GetType().GetField("_baseLayer", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(WPFView);
            }
            catch (Exception error)
            {
                throw error;
            }

            return baseLayer;
        }
        /// <summary>
        /// Returns the base layer's Children collection, the visual list into which
        /// AddAdornmentLayer inserts the new layer element.
        /// </summary>
        private UIElementCollection GetBaseLayerChildrenProperty(ref object BaseLayer)
        {
            UIElementCollection childrenProperty = null;

            try
            {
                childrenProperty = (UIElementCollection)BaseLayer.GetType().GetProperty("Children", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(BaseLayer);
            }
            catch (Exception error)
            {
                throw error;
            }

            return childrenProperty;
        }
        /// <summary>
        /// Returns the base layer's _elements list of per-element records. It must be kept parallel
        /// to Children.
        /// </summary>
        private IList GetBaseLayerElementsField(ref object BaseLayer)
        {
            IList elementsField = null;

            try
            {
                elementsField = (IList)BaseLayer.GetType().GetField("_elements", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(BaseLayer);
            }
            catch (Exception error)
            {
                throw error;
            }

            return elementsField;
        }
        /// <summary>
        /// Returns the live name-to-order map of the base layer. Changes made to the returned
        /// dictionary apply directly to the view.
        /// </summary>
        private Dictionary<string, int> GetBaseLayerOrderedViewLayerDefinitionsField(ref object BaseLayer)
        {
            Dictionary<string, int> orderedViewLayerDefinitionsField = null;

            try
            {
                orderedViewLayerDefinitionsField = (Dictionary<string, int>)BaseLayer.GetType().GetField("_orderedViewLayerDefinitions", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(BaseLayer);
            }
            catch (Exception error)
            {
                throw error;
            }

            return orderedViewLayerDefinitionsField;
        }
        /// <summary>
        /// Picks an ordering id for a new layer above the "SelectionAndProvisionHighlight" layer,
        /// preferring a free id no higher than the "Text" layer, and falling back to one above
        /// every id in use. With Text 5, SelectionAndProvisionHighlight 3 and ids 0 to 7 all taken,
        /// the loop stops at 6, and since 6 is taken the result is 7 + 1 = 8. If 4 were free, 4
        /// would be returned.
        /// </summary>
        private int GetNewAdornmentLayerID(ref Dictionary<string, int> OrderedViewLayerDefinitionsField)
        {
            int textLayerID = -1;
            int selectedLayerID = -1;

            try
            {
                // Both keys must already exist; a missing key throws KeyNotFoundException.
                textLayerID = OrderedViewLayerDefinitionsField["Text"];
                selectedLayerID = OrderedViewLayerDefinitionsField["SelectionAndProvisionHighlight"];

                // Steps up from the selection layer's id while that id is taken, stopping once it
                // passes the Text id.
                while (OrderedViewLayerDefinitionsField.ContainsValue(selectedLayerID) && (selectedLayerID <= textLayerID))
                {
                    selectedLayerID += 1;
                }

                // This branch is taken only when the walk went past Text and the candidate is
                // still below the highest id in use; a taken candidate is then moved above every
                // existing id.
                if ((selectedLayerID > textLayerID) && (selectedLayerID < OrderedViewLayerDefinitionsField.Aggregate((l, r) => (l.Value > r.Value) ? l : r).Value))
                {
                    if (OrderedViewLayerDefinitionsField.ContainsValue(selectedLayerID))
                    {
                        // Aggregate keeps the entry with the larger value, so this is one more
                        // than the highest id in the map.
                        selectedLayerID = OrderedViewLayerDefinitionsField.Aggregate((l, r) => (l.Value > r.Value) ? l : r).Value + 1;
                    }
                }
            }
            catch (Exception error)
            {
                throw error;
            }
            finally
            {
                GC.ReRegisterForFinalize(textLayerID);
            }

            return selectedLayerID;
        }
        /// <summary>
        /// Resolves the nested UIElementData type; the plus sign is the reflection form for a type
        /// nested in ViewStack. Returns null if it is not found.
        /// </summary>
        private Type GetUIElementDataType(ref object BaseLayer)
        {
            Type uiElementDataType = null;

            try
            {
                uiElementDataType = BaseLayer.GetType().Assembly.GetType("Microsoft.VisualStudio.Text.Editor.Implementation.ViewStack+UIElementData");
            }
            catch (Exception error)
            {
                throw error;
            }

            return uiElementDataType;
        }
        /// <summary>
        /// Resolves the active editor as an IWpfTextView by asking the text manager for the active
        /// legacy view and converting it through the editor adapters factory.
        /// </summary>
        private IWpfTextView GetWPFView()
        {
            IWpfTextView wPFView = null;
            IVsTextView vsTextView = null;
            IVsTextManager vsTextManager = null;
            IComponentModel iComponentModel = null;
            IVsEditorAdaptersFactoryService iVsEditorAdapter = null;

            try
            {
                // Both services come from the package. A null service leads to a
                // NullReferenceException on first use, which is rethrown.
                vsTextManager = (IVsTextManager)ServiceProvider.GetService(typeof(SVsTextManager));
                iComponentModel = (IComponentModel)ServiceProvider.GetService(typeof(SComponentModel));
                iVsEditorAdapter = iComponentModel.GetService<IVsEditorAdaptersFactoryService>();

                // The first argument of 1 asks only for a view that has focus.
                vsTextManager.GetActiveView(1, null, out vsTextView);
                // Converts the legacy view to the WPF editor view that carries the adornment
                // layers.
                wPFView = iVsEditorAdapter.GetWpfTextView(vsTextView);
            }
            catch (Exception error)
            {
                throw error;
            }

            return wPFView;
        }

        /// <summary>
        /// Reattaches to the active editor view when the given document text, trimmed, differs from
        /// the snapshot of the current view. This catches the case where the active document is no
        /// longer the one this view shows. Handlers are detached from the old view before the
        /// switch and attached to the new one after, so each view gets one subscription from here.
        /// The adornment layers are rebuilt for the new view, and the stored texts are kept.
        /// </summary>
        private void ReStartInstance(string CurrentText)
        {
            try
            {
                if (CurrentText.Trim() != _wpfView.TextSnapshot.GetText().Trim())
                {
                    _wpfView.Selection.SelectionChanged -= new EventHandler(OnSelectionChanged);
                    _wpfView.LayoutChanged -= new EventHandler<TextViewLayoutChangedEventArgs>(OnLayoutChanged);
                    _wpfView.Closed -= new EventHandler(OnWPFViewClosed);

                    // The stored texts are kept aside because CreateAllAdornments replaces
                    // _selectedTexts with empty lists.
                    List<List<string>> selectedTexts = _selectedTexts;

                    _wpfView = GetWPFView();
                    CreateAllAdornments();
                    // Brushes and pens are not restored; they start again as null and transparent
                    // and are refilled on the next draw.
                    _selectedTexts = selectedTexts;

                    _wpfView.Selection.SelectionChanged += new EventHandler(OnSelectionChanged);
                    _wpfView.LayoutChanged += new EventHandler<TextViewLayoutChangedEventArgs>(OnLayoutChanged);
                    _wpfView.Closed += new EventHandler(OnWPFViewClosed);
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }

        /// <summary>
        /// Redraws every occurrence of the text in slot 0. Nothing is drawn and the layer is
        /// cleared when the slot is empty, or when its text is empty, only whitespace, or a single
        /// character rejected by IsValidText. Before drawing, the full document text is read
        /// through automation and passed to ReStartInstance, so drawing always uses the view that
        /// currently shows that text.
        /// </summary>
        private void ColorizeSelection()
        {
            IWpfTextViewLineCollection textViewLines = null;
            TextSearcher textSearcher = null;
            List<SnapshotSpan> selectedSpan = null;
            TextDocument textDocument = null;

            try
            {
                if (_selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].Count > 0)
                {
                    // The null-or-empty test comes first, so IsValidText is never called with
                    // null.
                    if ((!string.IsNullOrEmpty(_selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0])) && (!string.IsNullOrWhiteSpace(_selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0])) && IsValidText(_selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0]))
                    {
                        // The whole document text is read here and again inside the FindAll call
                        // below.
                        textDocument = (TextDocument)_applicationObject.ActiveDocument.Object("TextDocument");

                        // Must run before the layer is cleared and the lines are read, because it
                        // may replace _wpfView and its layers.
                        ReStartInstance(textDocument.CreateEditPoint().GetText(textDocument.EndPoint));
                        // Old rectangles are removed before new ones are added, so moving the
                        // selection does not leave stale marks behind.
                        _layers[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].RemoveAllAdornments();

                        textViewLines = _wpfView.TextViewLines;
                        textSearcher = new TextSearcher();
                        // Searches the view snapshot for every match of the selected text; each
                        // match becomes a separate span.
                        selectedSpan = textSearcher.FindAll(_wpfView.TextSnapshot, textDocument.CreateEditPoint().GetText(textDocument.EndPoint), _selectedTexts[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0], false, false);

                        // The brush is fetched on first use and frozen, so the same instance can
                        // back every drawing in this pass.
                        if (_layersBruches[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION] == null)
                        {
                            _layersBruches[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION] = Constants.HIGHLIGHT_CONFIGURATION.SelectionHighlightBrush;
                            _layersBruches[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].Freeze();
                        }
                        else
                        {
                            // Reference comparison: a brush object from the configuration that
                            // differs from the cached one replaces it, even if both have the same
                            // colour.
                            if (_layersBruches[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION] != Constants.HIGHLIGHT_CONFIGURATION.SelectionHighlightBrush)
                            {
                                _layersBruches[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION] = Constants.HIGHLIGHT_CONFIGURATION.SelectionHighlightBrush;
                                _layersBruches[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].Freeze();
                            }
                        }

                        foreach (SnapshotSpan span in selectedSpan)
                        {
                            // A span outside the formatted lines yields null and is skipped, so
                            // only visible matches get a rectangle.
                            Geometry markerGeometry = textViewLines.GetMarkerGeometry(span);

                            // Matches off screen are drawn later, when a layout change formats
                            // their lines and triggers another redraw.
                            if (markerGeometry != null)
                            {
                                GeometryDrawing geometryDrawing = new GeometryDrawing(_layersBruches[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION], _layersPen[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION], markerGeometry);
                                geometryDrawing.Freeze();

                                DrawingImage drawingImage = new DrawingImage(geometryDrawing);
                                drawingImage.Freeze();

                                Image imageJsonMarker = new Image
                                {
                                    Source = drawingImage
                                };

                                // The image is placed at the top-left corner of the geometry's
                                // bounds, so it covers the matched text.
                                Canvas.SetLeft(imageJsonMarker, markerGeometry.Bounds.Left);
                                Canvas.SetTop(imageJsonMarker, markerGeometry.Bounds.Top);
                                // TextRelative positioning ties each rectangle to its span, and
                                // the layer removes it when that text changes.
                                _layers[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].AddAdornment(AdornmentPositioningBehavior.TextRelative, span, null, imageJsonMarker, null);
                            }
                        }
                    }
                    else
                    {
                        // Both else branches clear the layer, so an invalid or empty selection
                        // removes the old highlight instead of leaving it on screen.
                        _layers[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].RemoveAllAdornments();
                    }
                }
                else
                {
                    _layers[HighlightController.SELECTION_HIGHLIGHT_ADORNMENT_POSITION].RemoveAllAdornments();
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }

        /// <summary>
        /// Rejects text that trims to a single character found in the punctuation list, so
        /// selecting "." or ";" does not highlight every occurrence. A single letter such as "a"
        /// passes, as does any text longer than one character after trimming.
        /// </summary>
        private bool IsValidText(string Text)
        {
            bool success = true;

            try
            {
                // Only trimmed length 1 is checked; multi-character text is always accepted.
                if (Text.Trim().Length == 1)
                {
                    // The search uses the untrimmed text as a substring of the list, so ".", found
                    // in the list, gives false.
                    if (" |\r\n.,()[]=-+*/\\{}&#$@!:;<>?\"'`~´^¡¢£¤¥¦§¨©ª«»¬\u00AD®¯°±²³µ¶·¸¹º¼½¾¿÷".IndexOf(Text) > -1)
                    {
                        success = false;
                    }
                }
            }
            catch (Exception error)
            {
                throw error;
            }

            return success;
        }

        /// <summary>
        /// Redraws every occurrence of every non-empty text pinned to one marker, on that marker's
        /// own layer. A marker whose texts are all empty is left untouched, and its layer is not
        /// cleared.
        /// </summary>
        private void ApplyStyleMarkerInternal(int StyleMarkerID)
        {
            TextDocument textDocument = null;
            IWpfTextViewLineCollection textViewLines = null;
            TextSearcher textSearcher = null;
            List<SnapshotSpan> selectedSpan = null;

            IWpfTextView wPFView = GetWPFView();

            try
            {
                // Requires at least one non-empty entry; an empty string stored earlier would
                // otherwise leave nothing to search for.
                if ((_selectedTexts[StyleMarkerID].Count > 0) && (_selectedTexts[StyleMarkerID].Exists(item => !string.IsNullOrEmpty(item))))
                {
                    textDocument = (TextDocument)_applicationObject.ActiveDocument.Object("TextDocument");

                    // May swap the view and rebuild the layers, so _wpfView and _layers are read
                    // only after this call.
                    ReStartInstance(textDocument.CreateEditPoint().GetText(textDocument.EndPoint));
                    _layers[StyleMarkerID].RemoveAllAdornments();

                    textViewLines = _wpfView.TextViewLines;
                    textSearcher = new TextSearcher();
                    selectedSpan = new List<SnapshotSpan>();

                    // Matches for all texts of the marker are gathered into one list and drawn in
                    // one pass, so a marker with "Orders" and "Customers" marks both.
                    foreach (string selectedText in _selectedTexts[StyleMarkerID])
                    {
                        if (!string.IsNullOrEmpty(selectedText))
                        {
                            selectedSpan.AddRange(textSearcher.FindAll(_wpfView.TextSnapshot, textDocument.CreateEditPoint().GetText(textDocument.EndPoint), selectedText, false, false));
                        }
                    }

                    // The brush comes from GetBrushById and is refreshed whenever the
                    // configuration returns a different brush object.
                    if (_layersBruches[StyleMarkerID] == null)
                    {
                        _layersBruches[StyleMarkerID] = GetBrushById(StyleMarkerID);
                    }
                    else
                    {
                        if (_layersBruches[StyleMarkerID] != GetBrushById(StyleMarkerID))
                        {
                            _layersBruches[StyleMarkerID] = GetBrushById(StyleMarkerID);
                        }
                    }

                    // Freezing lets the one brush be used by every drawing created below.
                    _layersBruches[StyleMarkerID].Freeze();

                    foreach (SnapshotSpan span in selectedSpan)
                    {
                        Geometry markerGeometry = textViewLines.GetMarkerGeometry(span);

                        if (markerGeometry != null)
                        {
                            GeometryDrawing geometryDrawing = new GeometryDrawing(_layersBruches[StyleMarkerID], _layersPen[StyleMarkerID], markerGeometry);
                            geometryDrawing.Freeze();

                            DrawingImage drawingImage = new DrawingImage(geometryDrawing);
                            drawingImage.Freeze();

                            Image imageJsonMarker = new Image
                            {
                                Source = drawingImage
                            };

                            Canvas.SetLeft(imageJsonMarker, markerGeometry.Bounds.Left);
                            Canvas.SetTop(imageJsonMarker, markerGeometry.Bounds.Top);
                            // Each rectangle's stacking order inside its layer is set to the
                            // marker id.
                            Panel.SetZIndex(imageJsonMarker, StyleMarkerID);
                            // Same text-relative placement as the selection highlight, so a
                            // rectangle moves with its text until the next redraw replaces it.
                            _layers[StyleMarkerID].AddAdornment(AdornmentPositioningBehavior.TextRelative, span, null, imageJsonMarker, null);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }

        /// <summary>
        /// Redraws markers 1 to 10 in ascending order, skipping any marker with no stored texts.
        /// </summary>
        private void ApplyStyleMarkers()
        {
            try
            {
                for (int markerId = HighlightController.STYLE_MARKER_ONE_ADORNMENT_POSITION; markerId <= HighlightController.STYLE_MARKER_TEN_ADORNMENT_POSITION; markerId++)
                {
                    // The count check avoids calling ApplyStyleMarkerInternal, which would
                    // otherwise read the document text, for markers with no texts.
                    if (_selectedTexts[markerId].Count > 0)
                    {
                        ApplyStyleMarkerInternal(markerId);
                    }
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }

        /// <summary>
        /// Maps marker ids 1 to 10 to their configured brushes. Any other id, including 0, leaves
        /// brush null.
        /// </summary>
        private Brush GetBrushById(int StyleMarkerID)
        {
            Brush brush = null;

            try
            {
                // The cases use literal numbers that must stay equal to the STYLE_MARKER position
                // constants.
                switch (StyleMarkerID)
                {
                    case 1:
                        brush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneBrush;
                        break;
                    case 2:
                        brush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoBrush;
                        break;
                    case 3:
                        brush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeBrush;
                        break;
                    case 4:
                        brush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourBrush;
                        break;
                    case 5:
                        brush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveBrush;
                        break;
                    case 6:
                        brush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixBrush;
                        break;
                    case 7:
                        brush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenBrush;
                        break;
                    case 8:
                        brush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightBrush;
                        break;
                    case 9:
                        brush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineBrush;
                        break;
                    case 10:
                        brush = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenBrush;
                        break;
                }
            }
            catch (Exception error)
            {
                throw error;
            }

            return brush;
        }
    }
}
