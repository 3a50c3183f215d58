/*
 * Supplies an Object Explorer context-menu entry as a WinForms ToolStripMenuItem. Sub items are
 * registered first with AddSubMenu. GetMenuItems then builds either a single clickable item or a
 * parent whose drop-down holds those sub items. On click, the root or sub item reads server,
 * database, schema and table from the node context held in the root's Parent, builds a connection
 * string for that database, and passes all five values to the subscribed ObjectExplorerMenuClick
 * handlers. Hovering the root reloads each sub item's image from its stored icon path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;

namespace MireRex.SSMSTools2012.Menus.ObjectExplorer
{
  public class RootMenu : ToolsMenuItemBase, IWinformsMenuHandler
  {
    /// <summary>
    /// Matches a whole path of exactly three segments, Server[...]/Database[...]/Table[...], where
    /// each bracket holds any characters except ']'.
    /// </summary>
    internal const string _regexTemplate = @"^Server\[[^\]]*\]/Database\[[^\]]*\]/Table\[[^\]]*\]$";
    private string _name = null;
    private string _caption = null;
    private System.Drawing.Image _icon = null;
    private string _toolTip = null;
    private List<SubMenu> _subMenus = null;
    private ToolStripMenuItem _mainManu = null;
    public event ObjectExplorerMenuClick OnClickEvent = null;
    #region constructors
    public RootMenu()
      : base()
    {
      _subMenus = new List<SubMenu>();
    }
    #endregion
    #region public methods
    public string Name
    {
      get { return _name; }
      set { _name = value; }
    }
    public string Caption
    {
      get { return _caption; }
      set { _caption = value; }
    }
    public System.Drawing.Image Icon
    {
      get { return _icon; }
      set { _icon = value; }
    }
    public string ToolTip
    {
      get { return _toolTip; }
      set { _toolTip = value; }
    }
    /// <summary>
    /// Call before GetMenuItems, which reads the list when it builds the drop-down. Image.FromFile
    /// throws on a missing or unreadable file, and then the sub item is never added. The handler
    /// goes on the item just appended, the last in the list.
    /// </summary>
    public void AddSubMenu(string Name, string Caption, string IconPath, string ToolTip, ObjectExplorerMenuClick EventHandler)
    {
      ToolStripMenuItem subMenu = null;
      try
      {
        subMenu = new ToolStripMenuItem(Caption);
        subMenu.Name = Name;
        subMenu.Image = System.Drawing.Image.FromFile(IconPath);
        subMenu.ImageScaling = ToolStripItemImageScaling.SizeToFit;
        subMenu.ToolTipText = ToolTip;
        _subMenus.Add(new SubMenu(subMenu, this, IconPath));
        _subMenus[_subMenus.Count - 1].OnClickEvent += EventHandler;
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }
    #endregion
    #region inherited overwritten methods
    protected override void Invoke()
    {
    }
    public override object Clone()
    {
      return null;
    }
    #endregion
    #region IWinformsMenuHandler interface members
    /// <summary>
    /// Each call creates a fresh root item and replaces _mainManu, then adds the existing sub items
    /// to it. The root gets its own Click handler only when there are no sub items, so a root with
    /// sub items just opens its drop-down.
    /// </summary>
    public ToolStripItem[] GetMenuItems()
    {
      try
      {
        _mainManu = new ToolStripMenuItem(Caption);
        _mainManu.Name = Name;
        _mainManu.Image = Icon;
        _mainManu.ToolTipText = ToolTip;
        _mainManu.MouseHover += new System.EventHandler(OnMouseHover);
        if (_subMenus != null)
        {
          if (_subMenus.Count > 0)
          {
            foreach (SubMenu subMenu in _subMenus)
            {
              _mainManu.DropDownItems.Add(subMenu.MenuItem);
            }
          }
          else
          {
            _mainManu.Click += new System.EventHandler(OnMenuClick);
          }
        }
        else
        {
          _mainManu.Click += new System.EventHandler(OnMenuClick);
        }
      }
      catch (Exception ex)
      {
        throw ex;
      }
      return new ToolStripItem[] { _mainManu };
    }
    #endregion
    #region private methods
    private void OnMenuClick(object sender, System.EventArgs e)
    {
      string serverName = null;
      string databaseName = null;
      string schemaName = null;
      string tableName = null;
      try
      {
        // With no subscriber the click does nothing, and the node context is not read.
        if (OnClickEvent != null)
        {
          MireRex.SSMSTools2012.Support.DataServerFunctions.GetContextInformation(((INodeContext)Parent).Context, out serverName, out databaseName, out schemaName, out tableName);
          OnClickEvent(serverName, databaseName, schemaName, tableName,
                        MireRex.SSMSTools2012.Support.DataServerFunctions.GetConnectionString(((INodeContext)Parent).Connection, databaseName, true));
        }
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        if (serverName != null) GC.ReRegisterForFinalize(serverName);
        if (databaseName != null) GC.ReRegisterForFinalize(databaseName);
        if (schemaName != null) GC.ReRegisterForFinalize(schemaName);
        if (tableName != null) GC.ReRegisterForFinalize(tableName);
      }
    }
    void OnMouseHover(object sender, System.EventArgs e)
    {
      try
      {
        // Sub items are paired with their icon paths by Name, so duplicate names take the first
        // match's icon. A missing match or a bad file throws, and the empty catch then skips the
        // remaining items.
        foreach (ToolStripMenuItem item in _mainManu.DropDownItems)
        {
          item.Image = System.Drawing.Image.FromFile(_subMenus.Find(smItem => smItem.MenuItem.Name == item.Name).IconPath);
        }
      }
      catch (System.Exception)
      {
      }
    }
    #endregion
  }
  /// <summary>
  /// Wraps one drop-down ToolStripMenuItem together with its owning RootMenu and icon path; the
  /// constructor wires the item's Click to OnSubMenuClick.
  /// </summary>
  public class SubMenu
  {
    private ToolStripMenuItem _menuItem = null;
    private RootMenu _parent = null;
    private string _iconPath = null;

    public event ObjectExplorerMenuClick OnClickEvent = null;
    public SubMenu(ToolStripMenuItem MenuItem, RootMenu Parent, string IconPath)
    {
      _menuItem = MenuItem;
      _parent = Parent;
      _iconPath = IconPath;
      _menuItem.Click += new System.EventHandler(OnSubMenuClick);
    }
    public ToolStripMenuItem MenuItem
    {
      get { return _menuItem; }
      set { _menuItem = value; }
    }
    public string IconPath
    {
      get { return _iconPath; }
      set { _iconPath = value; }
    }
    private void OnSubMenuClick(object sender, System.EventArgs e)
    {
      string serverName = null;
      string databaseName = null;
      string schemaName = null;
      string tableName = null;
      try
      {
        if (OnClickEvent != null)
        {
          // Uses the root's Parent, so every sub item reports the same node context as its root
          // menu.
          MireRex.SSMSTools2012.Support.DataServerFunctions.GetContextInformation(((INodeContext)_parent.Parent).Context, out serverName, out databaseName, out schemaName, out tableName);
          OnClickEvent(serverName, databaseName, schemaName, tableName,
                       MireRex.SSMSTools2012.Support.DataServerFunctions.GetConnectionString(((INodeContext)_parent.Parent).Connection, databaseName, true));
        }
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        if (serverName != null) GC.ReRegisterForFinalize(serverName);
        if (databaseName != null) GC.ReRegisterForFinalize(databaseName);
        if (schemaName != null) GC.ReRegisterForFinalize(schemaName);
        if (tableName != null) GC.ReRegisterForFinalize(tableName);
      }
    }
  }
}
