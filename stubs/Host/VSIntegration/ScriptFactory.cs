// Stand-in for the SSMS 2012 host class ScriptFactory (not the product's code): the host sets the
// connection of the active query window (here a test sets it up), the add-in reads it; it finds
// the editor control of the active document frame through the shell's selection service.
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.SqlServer.Management.UI.VSIntegration.Editors
{
    /// <summary>
    /// The host's script factory.
    /// </summary>
    public class ScriptFactory : IScriptFactory
    {
        /// <summary>
        /// Gets or sets the connection of the active query window.
        /// </summary>
        public CurrentlyActiveWndConnectionInfo CurrentlyActiveWndConnectionInfo { get; set; }

        /// <summary>
        /// Returns the document view (the SqlScriptEditorControl of a script window) of the active
        /// document frame, asking the shell's selection service for the frame. CheckDocView is
        /// not used here.
        /// </summary>
        private object GetCurrentlyActiveFrameDocView(IVsMonitorSelection MonitorSelection, bool CheckDocView, out IVsWindowFrame Frame)
        {
            // VSConstants.VSSELELEMID.SEID_DocumentFrame
            const uint SEID_DocumentFrame = 2;
            object frame = null;
            object docView = null;

            MonitorSelection.GetCurrentElementValue(SEID_DocumentFrame, out frame);
            Frame = frame as IVsWindowFrame;
            if (Frame != null)
            {
                Frame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out docView);
            }
            return docView;
        }
    }
}
