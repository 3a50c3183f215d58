/*
 * Keeps a shared list of menu controllers in step with the servers shown in Object Explorer.
 * StartController stores the caller's list and reads the tree control out of the service's
 * non-public objectExplorerTree field by reflection. It then starts a background thread that
 * compares the tree's root nodes with the list. A controller whose server and user match no root
 * node is removed from that same list, so the caller sees the removal. Dispose aborts the polling
 * thread and marks the instance disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;

namespace MireRex.SSMSTools2012.Menus.ObjectExplorer
{
  class ObjectExplorerTreeViewController
  {
    #region Properties and fields
    private bool _isDisposed = false;
    internal bool IsDisposed
    {
      get { return _isDisposed; }
      private set { _isDisposed = value; }
    }
    private TreeView _objectExplorerTreeView = null;
    private List<ObjectExplorerMenuController> _menuControler = null;
    private Thread _thrNodeControl = null;
    #endregion
    #region public methods
    internal void Dispose()
    {
      if (!IsDisposed)
      {
        try
        {
          if (_thrNodeControl != null) _thrNodeControl.Abort();
        }
        catch (System.Exception)
        { 
        }
        GC.ReRegisterForFinalize(this);
        this.IsDisposed = true;
      }
    }
    /// <summary>
    /// Only the first call does anything; while the tree view is set, later calls are ignored.
    /// GetTreeView must finish before the thread starts, because the loop reads the tree view from
    /// its first test.
    /// </summary>
    internal void StartController(ref IObjectExplorerService ObjectExplorerService, ref List<ObjectExplorerMenuController> MenuController)
    {
            if (_objectExplorerTreeView == null)
            {
                _menuControler = MenuController;
                GetTreeView(ref ObjectExplorerService);
                _thrNodeControl = new Thread(new ThreadStart(NodeRemovedEventController));
                _thrNodeControl.IsBackground = true;
                _thrNodeControl.Name = "NodeRemovedEventControllerThread";
                _thrNodeControl.Start();
            }
    }
    #endregion
    #region private methods
    private void GetTreeView(ref IObjectExplorerService ObjectExplorerService)
    {
      try
      {
        _objectExplorerTreeView = (TreeView)(ObjectExplorerService.GetType().GetField("objectExplorerTree", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(ObjectExplorerService));
      }
      catch (System.Exception ex)
      {
        throw ex;
      }
    }
    private void NodeRemovedEventController()
    {
      int i = 0;
      bool notFound = false;
      int j = 0;
      bool existNode = false;
      while (!_objectExplorerTreeView.IsDisposed)
      {
        _objectExplorerTreeView.Invoke((MethodInvoker)delegate
        {
        i = 0;
        notFound = false;
        // Runs only when there are more controllers than root nodes, and removes at most one per
        // pass. With 3 controllers and 2 nodes, the first controller without a node goes; the next
        // pass sees 2 against 2 and stops.
        if (_menuControler.Count > _objectExplorerTreeView.Nodes.Count)
        {
          while ((i < _menuControler.Count) && (!notFound))
          {
            j = 0;
            existNode = false;
            while ((j < _objectExplorerTreeView.Nodes.Count) && (!existNode))
            {
              // A node matches when its text starts with the server name plus a space and ends
              // with the user name plus ')', as in 'SRV1 (... - sa)' for server SRV1 and user sa.
              if (_objectExplorerTreeView.Nodes[j].Text.StartsWith(_menuControler[i].ServerName + " ") && _objectExplorerTreeView.Nodes[j].Text.EndsWith(_menuControler[i].UserName + ")")) existNode = true;
              j++;
            }
            if (!existNode)
            {
              notFound = true;
            }
            else
            {
              i++;
            }
          }
          if (notFound) _menuControler.RemoveAt(i);
        }
        });
        // Polls once a second on the tree's own thread; the loop ends when the tree is disposed
        // or the thread is aborted.
        Thread.Sleep(1000);
      }
    }
    #endregion
  }
}
