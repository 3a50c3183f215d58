using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.ComponentModelHost;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Threading;
using Thread = System.Threading.Thread;
using Microsoft.VisualStudio.PlatformUI.Shell.Controls;
using Microsoft.VisualStudio.PlatformUI.Shell;


using MireRex.SSMSTools2012.Tabs;
using MireRex.SSMSTools2012.Menus;


using DataSet = System.Data.DataSet;
using DataTable = System.Data.DataTable;
using MireRex.SSMSTools2012.Regions;
using MireRex.SSMSTools2012.SaveFiles;
using MireRex.SSMSTools2012.Support;


namespace MireRex.SSMSTools2012
{
	// This attribute tells the registration utility (regpkg.exe) that this class needs
	// to be registered as package.
	[PackageRegistration(UseManagedResourcesOnly = true)]
	// This attribute is used to register the informations needed to show the this package
	// in the Help/About dialog of Visual Studio.
	[InstalledProductRegistration("#110", "#112", "2.0", IconResourceID = 400)]
	// In order be loaded inside SSMS, the package must be marked as load package at start up
	[Guid(PackageGuidString)]
    [ProvideAutoLoad("{E80EF1CB-6D64-4609-8FAA-FEACFD3BC89F}")]
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
    [ProvideAutoLoad("{F1536EF8-92EC-443C-9ED7-FDADF150DA82}")]
    [ProvideAutoLoad("{93694FA0-0397-11D1-9F4E-00A0C911004F}")]
    [ProvideAutoLoad("{ADFC4E66-0397-11D1-9F4E-00A0C911004F}")]
	
	public sealed class MireRexPackage : Package
	{
		/// <summary>
		/// MireRexPackage GUID string.
		/// </summary>
		public const string PackageGuidString = "e5fe41df-f6bb-43ee-9edf-9d89b383f6b9";

		// Variables
		private DTE2 _applicationObject = null;
		private static WindowConditions _windowConditions = null;
		private Tabs.TabController _tabController = null;
		private RegionController _regionController = null;
        private static Thread _controlSkipLoadingThread = null;
		
		/// <summary>
		/// Default constructor of the package.
		/// Inside this method you can place any initialization code that does not require 
		/// any Visual Studio service because at this point the package object is created but 
		/// not sited yet inside Visual Studio environment. The place to do all the other 
		/// initialization is the Initialize method.
		/// </summary>
			
        public MireRexPackage()
		{
			
		}

        private System.IServiceProvider ServiceProvider
        {
            get
            {
                return this;
          }
        }
      
		/////////////////////////////////////////////////////////////////////////////
		// Overridden Package Implementation

		/// <summary>
		/// Initialization of the package; this method is called right after the package is sited, so this is the place
		/// where you can put all the initialization code that rely on services provided by VisualStudio.
		/// </summary>
        protected override void Initialize()
        {
            base.Initialize();
			
			// The registry work runs on its own background thread so Initialize is not held up by
			// its two-second polling, and the thread does not keep the studio process alive on
			// exit.
			_controlSkipLoadingThread = new Thread(new ThreadStart(ControlSkipLoading));
			_controlSkipLoadingThread.IsBackground = true;
			_controlSkipLoadingThread.Name = "ControlSkipLoadingThread";
			_controlSkipLoadingThread.Start();


            // The package is its own service provider, so the DTE comes from the shell that sited
            // this package.
            this._applicationObject = (DTE2)ServiceProvider.GetService(typeof(DTE));

            // Rules, menus, tab colouring and regions are only set up when the host passes the
            // name and version check; otherwise the package only runs the registry thread.
            if (IsForThisSSMSVersion())
            {
			_windowConditions = new WindowConditions();
				// A failure to load the saved rules is swallowed, and the controllers below are
				// still created with this WindowConditions instance.
				try
				{
		  _windowConditions.Load();
				}
				catch (Exception)
				{
				}
			
		  MenuController.Initialize(ref _applicationObject,ref _windowConditions, this);
		  
		  _tabController = new TabController(ref _applicationObject, ref _windowConditions, this);
		  
		   _regionController = new RegionController(ref _applicationObject, this);
            }
		
			
			}

		/// <summary>
		/// Makes sure SkipLoading is a DWORD of 1 under this package's key in HKCU for the 11.0
		/// studio. It checks every two seconds until the flag is set, and any exception ends the
		/// thread silently.
		/// </summary>
		void ControlSkipLoading()
		{
			bool _registryKeySet = false;
			string _basicKey = null;
			RegistryKey _regKey = null;

		
			try
			{
				_basicKey = "Software\\Microsoft\\SQL Server Management Studio\\11.0\\Packages\\{e5fe41df-f6bb-43ee-9edf-9d89b383f6b9}"; 

				
				while (!_registryKeySet)
				{
				
						// The Packages key is opened writable because a subkey may be created
						// under it.
						_regKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\SQL Server Management Studio\\11.0\\Packages",true);
						
						if (_regKey != null)
						{
							
							
																
							if  (Registry.CurrentUser.OpenSubKey(_basicKey)== null)
							{
								
								

								
								_regKey = _regKey.CreateSubKey("{e5fe41df-f6bb-43ee-9edf-9d89b383f6b9}",RegistryKeyPermissionCheck.ReadWriteSubTree);
							_regKey.SetValue("SkipLoading", 1,RegistryValueKind.DWord);
							_registryKeySet = true;
							
						
							}
							else
							{
								// The key already exists, so only the value is checked. When it
								// already reads 1, the flag stays false and the check repeats
								// after the sleep.
								_regKey = Registry.CurrentUser.OpenSubKey(_basicKey,true);
									
								if (GetKeyValue(ref _regKey,"SkipLoading") == null || GetKeyValue(ref _regKey,"SkipLoading")!=1)
						{
							_regKey.SetValue("SkipLoading", 1,RegistryValueKind.DWord);
							_registryKeySet = true;
						}
							}
						}
						else
						{
							// When Packages is missing, it is created under the 11.0 key. The flag
							// is set even when the 11.0 key itself is absent, so the loop ends
							// either way.
							_regKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\SQL Server Management Studio\\11.0",true);
														
							if (_regKey != null)
							{
								_regKey = _regKey.CreateSubKey("Packages",RegistryKeyPermissionCheck.ReadWriteSubTree);
								_regKey = _regKey.CreateSubKey("{e5fe41df-f6bb-43ee-9edf-9d89b383f6b9}",RegistryKeyPermissionCheck.ReadWriteSubTree);
							_regKey.SetValue("SkipLoading","00000001",RegistryValueKind.DWord);
							}
							_registryKeySet = true;
						}
						

					_regKey = null;
					Thread.Sleep(2000);
					
				
				}
				
			}
			catch (Exception)
		   {
			  
		   }
		  
		}
		
		
		
		//Helper to read an integer value from a RegistryKey
        private int? GetKeyValue(ref RegistryKey Key, string ValueName)
		{
			// Returns null when the value is absent or is not a boxed int, because the cast then
			// throws.
			int? _retVal = null;
			
			try
			 {
				_retVal =(int)Key.GetValue(ValueName);
			 }
		   catch (Exception)
		   {
			   _retVal = null;
		   }
			
			return _retVal; 
		}

		
		
	
		
		private Boolean IsForThisSSMSVersion()
		{
			
			Boolean RT;
			decimal SSMSVersion = 0.0m;
				
				RT = false;

				try
				{
				if (_applicationObject.Name.Equals("Microsoft SQL Server Management Studio",StringComparison.InvariantCultureIgnoreCase))
				{
					// en-US is used so that '.' is read as the decimal separator whatever the
					// user's locale is. A parse failure leaves RT false.
					SSMSVersion = Convert.ToDecimal(_applicationObject.Version,new CultureInfo("en-US"));
					
					// Accepts versions from 2011.0110 inclusive up to, but not including, 2014.
					if (SSMSVersion >= 2011.0110m && SSMSVersion < 2014m)
				{
					RT = true;
				}
					
				}
				}
				catch(Exception)
				{
				}
				finally
				{
					GC.ReRegisterForFinalize(SSMSVersion);
				}
				return RT;
		}
		
		

		
		
	}
}
