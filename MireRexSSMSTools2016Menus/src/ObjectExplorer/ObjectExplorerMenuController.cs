/*
 * Keeps one record per Object Explorer connection, keyed by server name and user name, each
 * holding three flags that start false. GetControllerIndex finds the record matching a node's
 * connection in a caller-owned list, appending a new record on a miss. It returns the record's
 * index so the caller can read and set that connection's flags in place.
 */
using System;
using System.Collections.Generic;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;

namespace MireRex.SSMSTools2016.Menus.ObjectExplorer
{
    internal class ObjectExplorerMenuController
    {
        private bool _isDisposed = false;
        private string _userName = null;
        private string _serverName = null;
        private bool _isTableMenuDone = false;
        private bool _isTablesMenuDone = false;
        private bool _isDatabaseMenuDone = false;

        #region Public Instance members

        /// <summary>
        /// Together with ServerName, this forms the key that GetControllerIndex matches on.
        /// </summary>
        internal string UserName
        {
            get
            {
                return ((this._userName));
            }
            set
            {
                this._userName = value;
            }
        }

        internal string ServerName
        {
            get
            {
                return ((this._serverName));
            }
            set
            {
                this._serverName = value;
            }
        }

        /// <summary>
        /// Nothing in this class sets these three flags. A record added by GetControllerIndex
        /// therefore has all three false until the caller changes them.
        /// </summary>
        internal bool IsTableMenuDone
        {
            get
            {
                return ((this._isTableMenuDone));
            }
            set
            {
                this._isTableMenuDone = value;
            }
        }

        internal bool IsTablesMenuDone
        {
            get
            {
                return ((this._isTablesMenuDone));
            }
            set
            {
                this._isTablesMenuDone = value;
            }
        }

        internal bool IsDatabaseMenuDone
        {
            get
            {
                return ((this._isDatabaseMenuDone));
            }
            set
            {
                this._isDatabaseMenuDone = value;
            }
        }

        internal bool IsDisposed
        {
            get { return ((this._isDisposed)); }
            private set
            {
                this._isDisposed = value;
            }
        }
        #endregion

        #region Public Instance Methods

        internal void Dispose()
        {
            // This guard makes the body run once. Later calls find IsDisposed true and return
            // without doing anything.
            if (!this.IsDisposed)
            {
                if (this._serverName != null)
                {
                    System.GC.ReRegisterForFinalize(this._serverName);
                }

                if (this._userName != null)
                {
                    System.GC.ReRegisterForFinalize(this._userName);
                }


                System.GC.ReRegisterForFinalize(this._isTableMenuDone);
                System.GC.ReRegisterForFinalize(this._isTablesMenuDone);
                System.GC.ReRegisterForFinalize(this._isDatabaseMenuDone);


                System.GC.ReRegisterForFinalize(this);

                this.IsDisposed = true;
            }
        }

        #endregion

        #region Public Static Methods
        internal static int GetControllerIndex(ref List<ObjectExplorerMenuController> Controllers, INodeInformation Node)
        {
            int returnValue = -1;
            try
            {
                returnValue = Controllers.FindIndex(
                    delegate (MireRex.SSMSTools2016.Menus.ObjectExplorer.ObjectExplorerMenuController item)
                    {
                        // Names are compared with string ==, which is ordinal and case-sensitive,
                        // so "Dev" and "dev" produce separate records. The cast throws
                        // InvalidCastException if the node is not an INodeContext.
                        return item.ServerName == ((INodeContext)Node).Connection.ServerName && item.UserName == ((INodeContext)Node).Connection.UserName;
                    }
                );

                // On a miss, a record is appended and its index is the last slot. For example, an
                // empty list gives -1, so a record is added and 0 is returned. A later call for
                // the same pair finds index 0, while another user on that server is appended at 1.
                if (returnValue == -1)
                {
                    Controllers.Add(new ObjectExplorerMenuController { ServerName = ((INodeContext)Node).Connection.ServerName, UserName = ((INodeContext)Node).Connection.UserName });
                    returnValue = Controllers.Count - 1;
                }
            }
            catch (Exception ex)
            {
                // Any failure is passed on to the caller. Since the Add arguments are evaluated
                // first, a failing cast adds no record.
                throw ex;
            }
            return returnValue;
        }
        #endregion
    }
}
