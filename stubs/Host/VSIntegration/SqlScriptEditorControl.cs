// Stand-in of the SSMS 2012 host: the script window's editor control and the controls between it
// and the results grids (SQLEditors.dll, not the product's code). Add-ins reach each one through
// the private field of the one before, so these hold only those fields. Their constructors are
// where the host builds the chain; here a test does.
using System.Collections;
using Microsoft.SqlServer.Management.UI.Grid;

namespace Microsoft.SqlServer.Management.UI.VSIntegration.Editors
{
    /// <summary>
    /// The document view of a script window: the editor and its results.
    /// </summary>
    public class SqlScriptEditorControl
    {
        private SQLResultsControl m_sqlResultsControl;

        public SqlScriptEditorControl(SQLResultsControl ResultsControl)
        {
            this.m_sqlResultsControl = ResultsControl;
        }
    }

    /// <summary>
    /// The results pane of a script window.
    /// </summary>
    public class SQLResultsControl
    {
        private GridResultsTabPageControl m_gridResultsPage;

        public SQLResultsControl(GridResultsTabPageControl GridResultsPage)
        {
            this.m_gridResultsPage = GridResultsPage;
        }
    }

    /// <summary>
    /// The Results tab: one container for each result set.
    /// </summary>
    public class GridResultsTabPageControl
    {
        private ArrayList m_gridContainers;

        public GridResultsTabPageControl(params ResultSetAndGridContainer[] GridContainers)
        {
            this.m_gridContainers = new ArrayList(GridContainers);
        }
    }

    /// <summary>
    /// The grid of one result set.
    /// </summary>
    public class ResultSetAndGridContainer
    {
        private GridControl m_grid;

        public ResultSetAndGridContainer(GridControl Grid)
        {
            this.m_grid = Grid;
        }
    }
}
