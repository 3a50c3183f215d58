/*
 * Keeps the tab color of each open SQL editor window in step with the connection shown in its
 * caption. Window activation and creation events call Colorize, which splits the caption into
 * server, database and user, picks the most specific WindowCondition and hands the window's View
 * to a TabColorizer, or cleans the tab when nothing matches. Colorize also registers the window in
 * _tabTitles. A background thread polls captions every 2 seconds and, on the UI dispatcher, raises
 * TabTitle.TextChange for changed ones, which recolors that window through OnTextChange. Handlers
 * swallow exceptions, so a failed lookup leaves a tab as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MireRex.SSMSTools2012.SaveFiles;
using System.Threading;
using Thread = System.Threading.Thread;
using Microsoft.VisualStudio.Shell;
using EnvDTE80;
using EnvDTE;
using MireRex.SSMSTools2012.Support;

namespace MireRex.SSMSTools2012.Tabs
{
    public partial class TabController
	{
		// Variables
		private DTE2 _applicationObject = null;
		private WindowEvents _windowEvents = null;
		private WindowConditions _windowConditions = null;
		private Package _package = null;
		/// <summary>
		/// One entry per file hash, added by CreateEvent; read and updated by the polling thread
		/// and by the UI-thread handlers.
		/// </summary>
		private List<TabTitle> _tabTitles = null;
		private Thread _eventThread = null;
        private string _windowTypeID =  "{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}";
		/// <summary>
		/// Ensures OnTextChange is attached to the static TabTitle.TextChange event only once, so
		/// one caption change does not recolor the window several times.
		/// </summary>
		private Boolean _threadEventMapped = false;

		

		
		
		// Construtors
		public TabController(ref DTE2 ApplicationObject, ref WindowConditions WindowConditions, Package Package)
		{
		   _applicationObject = ApplicationObject;
		   _package = Package;
		   _windowConditions = WindowConditions;
			_tabTitles = new List<TabTitle>();
			// Polling starts before MapEvents. A window has no TabTitle entry until it is colored
			// once, so until then the thread ignores it.
			_eventThread = new Thread(new ThreadStart(TextChangedThread));
			_eventThread.Name = "TextChangedThread";
			_eventThread.IsBackground = true;
			_eventThread.Start();
            MapEvents();
		   
		}
		
		
		private System.IServiceProvider ServiceProvider
        {
            get
            {
                return this._package;
          }
        }
      
	
		
		/// <summary>
		/// Keeps the window events object in a field, so the handlers stay attached while the
		/// controller lives.
		/// </summary>
		private void MapEvents()
		{
			_windowEvents = _applicationObject.Events.WindowEvents[null];
			_windowEvents.WindowActivated += OnWindowActivated;
			_windowEvents.WindowCreated += OnWindowCreated;
		}

		// Event Methods
		private void OnWindowActivated(Window GotFocus, Window LostFocus)
		{
			try
			{
				if (GotFocus.ObjectKind == _windowTypeID)
			   {
				   // The caption must contain ".sql" with at least five characters before its
				   // first occurrence. For example, "abcde.sql" (index 5) qualifies and "a.sql"
				   // (index 1) does not.
				   if (GotFocus.Caption.Contains(".sql"))
				   {
					   if(GotFocus.Caption.IndexOf(".sql") > 4)
					   {
						   Colorize(GotFocus);
						  
						   
					   }
				   }
			   }
			
			}
			catch (Exception)
			{
				
			}
			
			
			}
		
		private void OnWindowCreated(Window Window)
		{

			try
			{
				if (Window.ObjectKind == _windowTypeID)
			   {
				   
				   if (Window.Caption.Contains(".sql"))
				   {
					   if(Window.Caption.IndexOf(".sql") > 4)
					   {
						   
					   	   Colorize(Window);
					   }
				   }
			   }
			  
			}
			catch (Exception)
			{
				
			}
			
		}
		
		/// <summary>
		/// Runs on the UI thread via the polling thread's Dispatcher.Invoke. It finds the editor
		/// window whose document path hashes to FileHash and recolors it with IsByTextInput set, so
		/// no second TabTitle is registered; PreviousText and CurrentText are not used.
		/// </summary>
		private void OnTextChange(object Sender,int FileHash,string PreviousText, string CurrentText)
		{
			int _counter = 1;
			Window _sqlWindow = null;
			try
			{
				// EnvDTE collections are 1-based, so the counter starts at 1 and runs up to Count
				// inclusive; the scan stops at the first match.
				while (_counter <= _applicationObject.Windows.Count && _sqlWindow == null)
				{
					if (_applicationObject.Windows.Item(_counter).ObjectKind == _windowTypeID)
					{
						if (_applicationObject.Windows.Item(_counter).Document.FullName.GetHashCode() == FileHash)
						{
							_sqlWindow = _applicationObject.Windows.Item(_counter);
						}
					}
					_counter++;
				}

				
				if (_sqlWindow != null)
				{
			   if (_sqlWindow.ObjectKind == _windowTypeID)
			   {
				   if (_sqlWindow.Caption.Contains(".sql"))
				   {
					   if(_sqlWindow.Caption.IndexOf(".sql") > 4)
					   {
						   Colorize(_sqlWindow,true);
					   }
				   }
			   }
				}
			}
			catch (Exception)
			{
				
			}
			
			
			}

	   
		
		// Operation Methods
		private void Colorize(Window Window, Boolean IsByTextInput = false)
		{
			Microsoft.VisualStudio.PlatformUI.Shell.View _windowView = null;
			string _serverName = null;
			string _databaseName = null;
			string _userName = null;
			WindowCondition _windowCondition = null;
			TabColorizer _tColorizer = null;
			System.Windows.UIElement _retVRule = null;

			try
			{
			// Reads DockViewElement by reflection, as TabColorizer.GetBasicWindowView does, to
			// reach the docked View that owns the tab.
			_windowView = (Microsoft.VisualStudio.PlatformUI.Shell.View)Window.GetType().GetProperty("DockViewElement",System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetValue(Window,null);
				
				DataServerFunctions.GetTabInformation(Window.Caption, out _serverName, out _databaseName, out _userName);
				
				
				 _windowCondition = GetCondition(_serverName, _databaseName, _userName);


				// A null condition means no rule matched, so the tab is reset to the default
				// colors instead of keeping a color from an earlier connection.
				if (_windowCondition != null)
				{
					//Colorize
					_tColorizer = new TabColorizer(ref _windowView, _windowCondition);
					_retVRule = _tColorizer.Colorize();
					_tColorizer.Dispose();
				}
				else
				{
					//No Condition - Clean Up Coloring
					_tColorizer = new TabColorizer(ref _windowView, null);
					_retVRule = _tColorizer.Clean();
					_tColorizer.Dispose();


				}
			
			// Recoloring after a text change skips registration because the window's TabTitle
			// already exists.
			if (!IsByTextInput)
			{
				CreateEvent(ref Window);
			}
			
			}
			catch (Exception)
			{
				
			}
			finally
			{
				if (_serverName != null)
				{
					GC.ReRegisterForFinalize(_serverName);
				}

				if (_databaseName != null)
				{
					GC.ReRegisterForFinalize(_databaseName);
				}

				if (_userName != null)
				{
					GC.ReRegisterForFinalize(_userName);
				}
			}
			}
		
		/// <summary>
		/// Registers a window once, keyed by the hash of its document's full path. The caption seen
		/// now becomes the baseline the polling thread compares against.
		/// </summary>
		private void CreateEvent(ref Window Window)
		{
			int _fileHash = 0;
			
			try
			{
				
				
		  _fileHash = Window.Document.FullName.GetHashCode();
			if (!_tabTitles.Exists(item => item.FileHash == _fileHash) )
				{
				_tabTitles.Add(new TabTitle(_fileHash,Window.Caption));
				
					if (!_threadEventMapped)
					{
					TabTitle.TextChange += new TabTitle.TextChangeHandler(OnTextChange);
					_threadEventMapped = true;
					}
				}
		   
				
			
			}
			catch (Exception)
			{
				
			}
			
		}
		
		/// <summary>
		/// The most specific rule wins: an exact server+database+user match first, then any pair,
		/// then a single value. Example: for S1/D1/U1 with rules (S1,D1,"") and (S1,"",""),
		/// GetConditionThree finds nothing and GetConditionTwo returns (S1,D1,"").
		/// </summary>
		private WindowCondition GetCondition(string Server, string Database, string User)
		{
			WindowCondition _retVal = null;
			
			
			
					
			try	
				{
			
					_retVal = GetConditionThree(Server,Database,User); //find by server, database and user 
			
							if (_retVal == null)//so far not found
							{
							_retVal = GetConditionTwo(Server, Database, User); //find by 2 of them
							}

					
							if (_retVal == null)//so far not found
							{
							_retVal = GetConditionOne(Server, Database, User); //find by one of them
							}

				}
				
				catch (Exception )
				{
					_retVal = null;
				
				}
			
			return _retVal;
		}
		
		/// <summary>
		/// A single-value rule must have its other two fields equal to the empty string. Server is
		/// tried before database, and database before user, so with both (S1,"","") and ("",D1,"")
		/// defined the server rule is used.
		/// </summary>
		private WindowCondition GetConditionOne(string Server, string Database, string User)
		{
			WindowCondition _retVal = null;

			try
			{
				if (!string.IsNullOrEmpty(Server))
				{
					_retVal = (WindowCondition)_windowConditions.Conditions.Find(item => item.Server == Server && item.Database == "" && item.User == "");
				}

				if(!string.IsNullOrEmpty(Database) && _retVal == null)
				{
					_retVal = (WindowCondition)_windowConditions.Conditions.Find(item => item.Database == Database && item.Server == "" && item.User == "");
				}

				if (!string.IsNullOrEmpty(User) && _retVal == null)
				{
					_retVal = (WindowCondition)_windowConditions.Conditions.Find(item => item.User == User && item.Server == "" && item.Database == "");
				}



			}
			catch (Exception )
			{
				_retVal = null;

			}
			return _retVal;
		}

		private WindowCondition GetConditionTwo(string Server, string Database, string User)
		{
			WindowCondition _retVal = null;

			try
			{
				// Each branch applies when both of its values are known; the first branch that finds a rule wins.
				if (!string.IsNullOrEmpty(Server) && !string.IsNullOrEmpty(Database))
				{
					_retVal = (WindowCondition)_windowConditions.Conditions.Find(item => item.Server == Server && item.Database == Database && item.User == "");
				}

				if (!string.IsNullOrEmpty(Server) && !string.IsNullOrEmpty(User) && _retVal == null)
				{
					_retVal = (WindowCondition)_windowConditions.Conditions.Find(item => item.Server == Server && item.Database == "" && item.User == User);
				}

				if (!string.IsNullOrEmpty(Database) && !string.IsNullOrEmpty(User) && _retVal == null)
				{
					_retVal = (WindowCondition)_windowConditions.Conditions.Find(item => item.Server == "" && item.Database == Database && item.User == User);
				}


			}
			catch (Exception )
			{
				_retVal = null;

			}
			return _retVal;
		}

		/// <summary>
		/// Only tried when all three parts are non-empty; the rule must equal each of them exactly,
		/// using case-sensitive string comparison.
		/// </summary>
		private WindowCondition GetConditionThree(string Server, string Database, string User)
		{
			WindowCondition _retVal = null;

			try
			{
				if (!string.IsNullOrEmpty(Server) && !string.IsNullOrEmpty(Database) && !string.IsNullOrEmpty(User))
				{
					_retVal = (WindowCondition)_windowConditions.Conditions.Find(item => item.Server == Server && item.Database == Database && item.User == User);
				}
			}
			catch (Exception )
			{
				_retVal = null;

			}
			return _retVal;
		}
		
		
		/// <summary>
		/// Background loop that every 2 seconds compares each SQL editor's caption with its
		/// TabTitle baseline. On a difference it marshals to the window's Dispatcher, where
		/// LaunchEvent raises TextChange and stores the new caption, so each change fires once.
		/// </summary>
		private void TextChangedThread()
		{
			int _fileHash = 0;
			string _windowTitle = null;
			Microsoft.VisualStudio.PlatformUI.Shell.View _windowView = null;

			while (true)
			{
				try
				{
					_fileHash = 0;
					_windowTitle = null;
					_windowView = null;

					foreach (Window _window in _applicationObject.Windows)
					{
						if (_window.ObjectKind == _windowTypeID)
						{

							_fileHash = _window.Document.FullName.GetHashCode();
							_windowTitle = _window.Caption;
							_windowView = TabColorizer.GetBasicWindowView(_window);

							if (_tabTitles.Exists(item => item.FileHash == _fileHash && item.IsTitleUpdated(_windowTitle)))
							{

								// Invoke is synchronous, so the lambda reads _fileHash and
								// _windowTitle before the loop overwrites them for the next
								// window.
								_windowView.Dispatcher.Invoke(new Action(() =>
								{
									_tabTitles.Find(item => item.FileHash == _fileHash).LaunchEvent(_windowTitle);
								}));
							}
						}
					}

				}
				catch (Exception)
				{

				}

				
				Thread.Sleep(2000);
			}
		}

		
		
		
	}
	}
