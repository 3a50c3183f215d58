/*
 * Keeps one ObjectExplorerMenuController per pair of server name and user name, each with its own
 * flags for whether the table, tables and database menus are done. GetControllerIndex looks up the
 * pair taken from an Object Explorer node's connection and appends a new entry when none matches,
 * so when nothing throws, callers get a valid index into the list they passed. Dispose runs its
 * body only once, guarded by IsDisposed.
 */
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using System;
using System.Collections.Generic;

namespace MireRex.SSMSTools2012.Menus.ObjectExplorer
{

	internal class ObjectExplorerMenuController
	{
		internal string UserName
		{
			get { return _userName; }
			set { _userName = value; }
		}

		internal string ServerName
		{
			get { return _serverName; }
			set { _serverName = value; }
		}

		internal bool IsTableMenuDone
		{
			get { return _isTableMenuDone; }
			set { _isTableMenuDone = value; }
		}

		internal bool IsTablesMenuDone
		{
			get { return _isTablesMenuDone; }
			set { _isTablesMenuDone = value; }
		}

		internal bool IsDatabaseMenuDone
		{
			get { return _isDatabaseMenuDone; }
			set { _isDatabaseMenuDone = value; }
		}

		internal bool IsDisposed
		{
			get { return _isDisposed; }
			private set { _isDisposed = value; }
		}

		internal void Dispose()
		{
			if (!IsDisposed)
			{
				if (_serverName != null)
					GC.ReRegisterForFinalize(_serverName);

				if (_userName != null)
					GC.ReRegisterForFinalize(_userName);

				GC.ReRegisterForFinalize(_isTableMenuDone);
				GC.ReRegisterForFinalize(_isTablesMenuDone);
				GC.ReRegisterForFinalize(_isDatabaseMenuDone);
				GC.ReRegisterForFinalize(this);
				IsDisposed = true;
			}
		}

		internal static int GetControllerIndex(ref List<ObjectExplorerMenuController> Controllers, INodeInformation Node)
		{
			int index = -1;
			try
			{
				// String equality here is ordinal and case-sensitive, so server names that differ
				// only in case get separate entries.
				index = Controllers.FindIndex(item => item.ServerName == Node.Connection.ServerName && item.UserName == Node.Connection.UserName);

				if (index == -1)
				{
					Controllers.Add(new ObjectExplorerMenuController()
					{
						ServerName = Node.Connection.ServerName,
						UserName = Node.Connection.UserName
					});
					// A new entry is always last: with two controllers already in the list, it
					// lands at index 2.
					index = Controllers.Count - 1;
				}
			}
			catch (Exception e)
			{
				throw e;
			}

			return index;
		}

		private bool _isDisposed = false;
		private string _userName = null;
		private string _serverName = null;
		private bool _isTableMenuDone = false;
		private bool _isTablesMenuDone = false;
		private bool _isDatabaseMenuDone = false;
	}
}
