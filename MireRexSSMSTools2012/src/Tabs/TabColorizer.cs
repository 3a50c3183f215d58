/*
 * Recolors or resets the document tab that belongs to one docked SSMS View. Colorize and Clean
 * share one path: GetFrameworkElement reads the view's inner content by reflection, GetGrid climbs
 * to the enclosing Grid, and GetTabItem picks the tab whose DataContext is the View. A background
 * step then paints the tab's Border, and a foreground step paints its DragUndockHeader text.
 * Colorize uses the brushes of the WindowCondition given to the constructor; Clean uses the fixed
 * WindowCondition.DefaultSQLBrush and BlackBrush. Every step catches its own exceptions and
 * reports failure as null, so a visual tree that differs from the expected shape leaves the tab
 * unchanged instead of throwing.
 */
using System;
using System.Linq;
using Microsoft.VisualStudio.PlatformUI.Shell;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Microsoft.VisualStudio.PlatformUI.Shell.Controls;
using System.Reflection;


using Microsoft.VisualStudio.Shell;
using EnvDTE;

using MireRex.SSMSTools2012.SaveFiles;

namespace MireRex.SSMSTools2012.Tabs
{
	/// <summary>
	/// Short-lived helper: TabController creates one per coloring pass, calls Colorize or Clean
	/// once, then Dispose.
	/// </summary>
	class TabColorizer
	{
		// Variables
		private View _view = null;
		/// <summary>
		/// Supplies BackgroundBrush and TextBrush for Colorize. It may be null when only Clean will
		/// be called, because the Clean path never reads it.
		/// </summary>
		private WindowCondition _windowRule = null;
		private Boolean _isDisposed = false;
		
		
		// Construtors
		internal TabColorizer(ref View View ,WindowCondition WindowRule)
		{	
			_view = View;
			_windowRule = WindowRule;
				
		}
		
		
		// AccessVariables
		internal View View{get {return _view;} set {_view = value;}}
		internal WindowCondition WindowRule{get {return _windowRule;} set {_windowRule = value;}}
		internal Boolean IsDisposed {get { return _isDisposed;} private set { _isDisposed = value;}}
		
		
		
		
		#region "For instantiated tabs and windows"
		
		/// <summary>
		/// Returns the tab's DragUndockHeader after both brushes are applied, or null if any lookup
		/// fails. The background may already be painted when null comes back from the foreground
		/// step.
		/// </summary>
		public UIElement Colorize()
		{
			UIElement _retVal = null;
			FrameworkElement _tabFwElement = null;
			TabItem _tabItem = null;
			
			
			
			
			try
			{
				
		
				_tabFwElement =  GetFrameworkElement();
				
			if (_tabFwElement != null)
			{
				_tabItem = GetTabItem(_tabFwElement);
				
				if (_tabItem != null)
				{
				_retVal = PrintRule(ref _tabItem);
			
				
				// Forces a layout pass on the content element after the tab has been repainted.
				_tabFwElement.UpdateLayout();
				}
			}
			
			
			}
			
			catch (Exception )
			{
				_retVal = null;
				
			
			}
				return _retVal;
		}
		
		
		/// <summary>
		/// Mirror of Colorize that restores the default tab brushes; TabController uses it when no
		/// rule matches the window.
		/// </summary>
		public UIElement Clean()
		{
			UIElement _retVal = null;
			FrameworkElement _tabFwElement = null;
			TabItem _tabItem = null;
						
									
			try
			{
				_tabFwElement =  GetFrameworkElement();
				
			if (_tabFwElement != null)
			{
				 _tabItem = GetTabItem(_tabFwElement);
				
				if (_tabItem != null)
				{
				_retVal = CleanRule(ref _tabItem);
				_tabFwElement.UpdateLayout();
				}
			}
			}
			catch (Exception )
			{
				_retVal = null;
			}
			
				
				
			return _retVal;
		}
				
		
				
		private UIElement CleanRule(ref TabItem tiWindow)
		{
			UIElement _retVal = null;
			Border _tabBorder = null;
			
			
			
			try
			{
				_tabBorder = CleanBackground(ref tiWindow);
			if (_tabBorder != null)
			{
				_retVal = CleanForeground(ref _tabBorder);
			}
			}
			catch (Exception )
			{
				_retVal = null;
			}
			
			return _retVal;
		}
		
		
		/// <summary>
		/// Same descent as PrintBackground, but paints WindowCondition.DefaultSQLBrush instead of
		/// the rule's brush.
		/// </summary>
		private Border CleanBackground (ref TabItem tiWindow)
		{
			Border _retVal = null;
			Object _childWorking = null;
			int _childCounter =0;
			Boolean _continueSearch = true;
			
			
			
			
			try
			{
				
				// Same Border search as PrintBackground: it steps into first children until it
				// reaches a Border whose own first child is not a Border, for at most 3 steps.
				_childWorking = tiWindow;
				
				//Go through the hierarchy in the issue that a child is a duplicate of its parent to make shure the right one is found 
				while (_childWorking.GetType().FullName != typeof(System.Windows.Controls.Border).FullName | _continueSearch && _childCounter < 3) 
				{
			
				_childWorking = VisualTreeHelper.GetChild((FrameworkElement)_childWorking,0); 
				
				
				
				if (VisualTreeHelper.GetChild((FrameworkElement)_childWorking,0).GetType().FullName != typeof(System.Windows.Controls.Border).FullName)
				{
					_continueSearch = false;
				}
				
				_childCounter++;
						
				}
				if (_childWorking != null)
				{
				
				_retVal = (Border)_childWorking;
				
				_retVal.Background = WindowCondition.DefaultSQLBrush;
				_retVal.UpdateLayout();
				
				
				}
				
				
			}
			catch (Exception )
			{
				
			}
			
			return _retVal;
		}
		
		/// <summary>
		/// Same search as PrintForeground, but resets the header text to
		/// WindowCondition.BlackBrush.
		/// </summary>
		private UIElement CleanForeground (ref Border tabBorder)
		{
			UIElement _retVal = null;
			int _maxChildCounter = 0;
			int _childCounter =0;
			
			
			
			
			try
			{
				
			//The Forground  is the letter on the TabItem
				_retVal = (UIElement)VisualTreeHelper.GetChild(tabBorder,0);
			
					while (_retVal.GetType().FullName != typeof(System.Windows.Controls.DockPanel).FullName  && _childCounter < 3)
				{
					_retVal =(UIElement)VisualTreeHelper.GetChild(_retVal,0);
				
					_childCounter++;
				}
				
							if (_retVal.GetType().FullName == typeof(System.Windows.Controls.DockPanel).FullName)
				{
					_childCounter = 0;

					_maxChildCounter = VisualTreeHelper.GetChildrenCount(_retVal);
					while (_retVal.GetType().FullName != typeof(System.Windows.Controls.ContentPresenter).FullName  && _childCounter < _maxChildCounter)
					{
						
						if (VisualTreeHelper.GetChild(_retVal,_childCounter).GetType().FullName == typeof(System.Windows.Controls.ContentPresenter).FullName)
						{
							_retVal =(UIElement)VisualTreeHelper.GetChild(_retVal,_childCounter);
						}
						_childCounter++;
				
					}
					
					
					if (_retVal.GetType().FullName == typeof(System.Windows.Controls.ContentPresenter).FullName)
					{
				
						
						_maxChildCounter = VisualTreeHelper.GetChildrenCount(_retVal);
						
						_childCounter = 0;
						while (_retVal.GetType().FullName != typeof(Microsoft.VisualStudio.PlatformUI.Shell.Controls.DragUndockHeader).FullName  && _childCounter < _maxChildCounter)
						{
							_retVal = (UIElement)VisualTreeHelper.GetChild(_retVal,_childCounter);
	
							_childCounter++;
					
						}
				
					
						if (_retVal.GetType().FullName == typeof(Microsoft.VisualStudio.PlatformUI.Shell.Controls.DragUndockHeader).FullName)
						{
							((Microsoft.VisualStudio.PlatformUI.Shell.Controls.DragUndockHeader)_retVal).Foreground = WindowCondition.BlackBrush;
							_retVal.UpdateLayout();
						}
						else
						{
						_retVal = null;
						}
					}
					else
					{
						_retVal = null;
				
					}
				}
				
				
				
			}
			catch (Exception )
			{
				_retVal = null;
				
			
			}
				return _retVal;
		}

		
		/// <summary>
		/// Reads the public or non-public Content property of View.Content by reflection. The
		/// result is null if View or its content is null, if the property is absent, or if the
		/// value is not a FrameworkElement, because each of these failures is caught.
		/// </summary>
		private FrameworkElement GetFrameworkElement()
		{
			FrameworkElement _retVal = null;
			
			
			
			try
			{
				_retVal = (FrameworkElement)View.Content.GetType().GetProperty("Content",BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(View.Content,null);
			}
			catch (Exception )
			{
				
			}
			
			return _retVal;
		}
		
		
		/// <summary>
		/// Climbs parents from the tab content to the nearest Grid, at most 7 levels. It returns
		/// null when 7 steps find none or when the parent chain ends first, since a null parent
		/// ends in the catch.
		/// </summary>
		private Grid GetGrid (FrameworkElement TabFrameworkElement)
		{
			Grid _retVal = null;
			object _childWorking = null;
			int _childCounter =0;
			
			
			
			try
			{
				_childWorking = TabFrameworkElement;
				
			//Go through the hierarchy in the issue that a child is a duplicate of its parent to make shure the right one is found 
				while (_childWorking.GetType().FullName != typeof(System.Windows.Controls.Grid).FullName && _childCounter < 7)
				{
					_childWorking = VisualTreeHelper.GetParent((FrameworkElement)_childWorking);
					_childCounter++;
				}

				if (_childWorking.GetType().FullName == typeof(System.Windows.Controls.Grid).FullName)
				{
					_retVal = (Grid)_childWorking;
				
				}
			}
			catch (Exception )
			{
				_retVal = null;
			}
			
			return _retVal;
		}
		
		
		
		/// <summary>
		/// Expects the Grid's first child to be a DockTarget hosting a ReorderTabPanel, and returns
		/// the first GroupControlTabItem whose DataContext is this View. Any other layout makes a
		/// cast throw and yields null; an empty panel or no matching tab also yields null.
		/// </summary>
		private TabItem GetTabItem(FrameworkElement TabFrameworkElement)
		{
			TabItem _retVal = null;
			ReorderTabPanel _tabPanel = null;
			Grid _gridinspection = null;
			int _currentTab = 0;
			
			
			try
			{
				
				_gridinspection = GetGrid(TabFrameworkElement);
				
				if (_gridinspection != null)
				{
					_tabPanel = (ReorderTabPanel)((DockTarget)_gridinspection.Children[0]).Child;
					
					if (_tabPanel != null)
					{
						while (_retVal == null && _currentTab < _tabPanel.Children.Count)
						{
							// Reference comparison: the tab whose data context is this very View
							// object is the one to paint.
							if (((GroupControlTabItem)_tabPanel.Children[_currentTab]).DataContext == View)
							{
								_retVal = (GroupControlTabItem)_tabPanel.Children[_currentTab];
							}
						_currentTab++;
					
				
				}
				}
			}
			}
			catch (Exception)
			{
				_retVal = null;
			}
			
			return _retVal;
		}
		
		
		/// <summary>
		/// Background comes first because the Border it returns is the starting point for the
		/// foreground search, so a failed background step skips the foreground.
		/// </summary>
		private UIElement PrintRule(ref TabItem tiWindow)
		{
			UIElement _retVal = null;
			Border _tabBorder = null;
			
			
			
			try
			{
				_tabBorder = PrintBackground(ref tiWindow);
				if (_tabBorder != null)
				{
				_retVal = PrintForeground(ref _tabBorder);
				}
			}
			catch (Exception )
			{
				_retVal = null;
			}
			
			return _retVal;
		}
		
		
		private Border PrintBackground (ref TabItem tiWindow)
		{
			Border _retVal = null;
			Object _childWorking = null;
			int _childCounter =0;
			Boolean _continueSearch = true;
			
			
			
			try
			{
				// Because | binds tighter than &&, the loop runs while (the current element is not
				// a Border, or its first child was still a Border) and fewer than 3 steps were
				// taken. Example: TabItem → Border whose first child is a Grid stops after one
				// step on that Border. A Border wrapping another Border goes one level further and
				// takes the inner one.
				_childWorking = tiWindow;
				
			//Go through the hierarchy in the issue that a child is a duplicate of its parent to make shure the right one is found 
				while (_childWorking.GetType().FullName != typeof(System.Windows.Controls.Border).FullName | _continueSearch && _childCounter < 3) 
				{
			
				_childWorking = VisualTreeHelper.GetChild((FrameworkElement)_childWorking,0); 
				
				
				
				// Once a level's first child is not a Border, _continueSearch stays false, and the
				// walk stops as soon as the current element is a Border. A leaf with no children
				// makes GetChild throw, which ends in a null result.
				if (VisualTreeHelper.GetChild((FrameworkElement)_childWorking,0).GetType().FullName != typeof(System.Windows.Controls.Border).FullName)
				{
					_continueSearch = false;
				}
				
				_childCounter++;
			
				
			

			}

				
				if (_childWorking != null)
				{
				
				// The cast throws if three steps ended on a non-Border, and the catch then returns
				// null without painting anything.
				_retVal = (Border)_childWorking;

				_retVal.Background = WindowRule.BackgroundBrush;
				_retVal.UpdateLayout();
				
				}
				
				
			}
			catch (Exception )
			{
				
			}
			
			return _retVal;
		}
		
		/// <summary>
		/// From the tab Border, follows first children down to a DockPanel (at most 3 steps), then
		/// takes the DockPanel child that is a ContentPresenter, then descends from it to a
		/// DragUndockHeader, bounded by the presenter's child count. The header's Foreground gets
		/// the rule's TextBrush. Returns the header, or null if any stage misses its type.
		/// </summary>
		private UIElement PrintForeground (ref Border tabBorder)
		{
			UIElement _retVal = null;
			int _maxChildCounter = 0;
			int _childCounter =0;
			
			
			
			
			try
			{
				
	
				//The Forground  is the letter on the TabItem
				_retVal = (UIElement)VisualTreeHelper.GetChild(tabBorder,0);
			
					while (_retVal.GetType().FullName != typeof(System.Windows.Controls.DockPanel).FullName && _childCounter < 3)
				{
					_retVal =(UIElement)VisualTreeHelper.GetChild(_retVal,0);
				
					_childCounter++;
				}
				
							if (_retVal.GetType().FullName == typeof(System.Windows.Controls.DockPanel).FullName)
				{
					_childCounter = 0;
					_maxChildCounter = VisualTreeHelper.GetChildrenCount(_retVal);
					// Stops as soon as a ContentPresenter child has been taken, because the loop
					// condition checks the element just assigned.
					while (_retVal.GetType().FullName != typeof(System.Windows.Controls.ContentPresenter).FullName && _childCounter < _maxChildCounter)
					{
					
						if (VisualTreeHelper.GetChild(_retVal,_childCounter).GetType().FullName == typeof(System.Windows.Controls.ContentPresenter).FullName)
						{
							_retVal =(UIElement)VisualTreeHelper.GetChild(_retVal,_childCounter);
						}
						_childCounter++;
				
					}
					

					if (_retVal.GetType().FullName == typeof(System.Windows.Controls.ContentPresenter).FullName)
					{	
						
						_maxChildCounter = VisualTreeHelper.GetChildrenCount(_retVal);
						
						_childCounter = 0;
						while (_retVal.GetType().FullName != typeof(Microsoft.VisualStudio.PlatformUI.Shell.Controls.DragUndockHeader).FullName && _childCounter < _maxChildCounter)
						{
							_retVal =(UIElement)VisualTreeHelper.GetChild(_retVal,_childCounter);
	
							_childCounter++;
					
						}
				
					
						if (_retVal.GetType().FullName == typeof(Microsoft.VisualStudio.PlatformUI.Shell.Controls.DragUndockHeader).FullName)
						{
							((Microsoft.VisualStudio.PlatformUI.Shell.Controls.DragUndockHeader)_retVal).Foreground = WindowRule.TextBrush;
							_retVal.UpdateLayout();
						}
						else
						{
						_retVal = null;
						}
					}
					else
					{
						_retVal = null;
				
					}
				}
				
				
				
			}
			catch (Exception )
			{
				_retVal = null;
				
			
			}
				return _retVal;
		}
		
		
		
		#endregion
				
        /// <summary>
        /// Guarded by IsDisposed, so repeated calls do nothing after the first.
        /// </summary>
        internal void Dispose()
		{
			if (!IsDisposed)
			{
				GC.ReRegisterForFinalize(this);
				
				IsDisposed = true;
			}
		}
        /// <summary>
        /// Reads the DockViewElement property of an EnvDTE window by reflection to get its docked
        /// View, and returns null on any failure. TabController's polling thread uses the result
        /// for its Dispatcher.
        /// </summary>
        internal static View GetBasicWindowView(EnvDTE.Window Window)
		{
			View _retVal = null;
			
			try {
		_retVal =  (View)Window.GetType().GetProperty("DockViewElement",BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(Window,null);
			}
			catch (Exception )
			{
				
			}
			
			
			return _retVal;
		}

		
		
	}
}
