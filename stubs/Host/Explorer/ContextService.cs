// Stand-in for the SSMS 2012 host class ContextService (not the product's code).
namespace Microsoft.SqlServer.Management.SqlStudio.Explorer
{
    /// <summary>
    /// The context service of the host: tells when the selection of the Object Explorer changes.
    /// </summary>
    public class ContextService : IContextService
    {
        private ActionContext _actionContext = new ActionContext();

        /// <summary>
        /// Gets the current action context.
        /// </summary>
        public ActionContext ActionContext
        {
            get { return _actionContext; }
        }
    }
}
