/*
 * Checks that GetControllerIndex keeps one ObjectExplorerMenuController per connection in a list
 * passed by ref. A node whose connection matches an entry gets that entry's index; a different
 * connection adds a new controller at the end.
 */
using System.Collections.Generic;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using MireRex.SSMSTools2012.Menus.ObjectExplorer;
using Moq;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// The Object Explorer menu state kept per connection.
    /// </summary>
    public class ObjectExplorerTests
    {
        private static INodeInformation Node(string Server, string User)
        {
            Mock<INodeInformation> node = new Mock<INodeInformation>();
            // Each call builds a new SqlConnectionInfo, so a match cannot rest on both nodes
            // sharing one connection object.
            node.SetupGet(n => n.Connection).Returns(new SqlConnectionInfo(Server, User, "pw"));
            return node.Object;
        }

        [Fact]
        public void GetControllerIndex_FindsTheConnectionOrAddsIt()
        {
            List<ObjectExplorerMenuController> controllers = new List<ObjectExplorerMenuController>();

            int first = ObjectExplorerMenuController.GetControllerIndex(ref controllers, Node("SRV", "sa"));
            controllers[first].IsTableMenuDone = true;
            int again = ObjectExplorerMenuController.GetControllerIndex(ref controllers, Node("SRV", "sa"));
            int other = ObjectExplorerMenuController.GetControllerIndex(ref controllers, Node("SRV", "ann"));

            // The same server and user gives index 0 again, and the flag set through the first
            // index is still there. A different user on the same server gets a new controller at
            // index 1 with IsTableMenuDone false.
            Assert.Equal(new[] { 0, 0, 1 }, new[] { first, again, other });
            Assert.True(controllers[again].IsTableMenuDone);
            Assert.False(controllers[other].IsTableMenuDone);
        }
    }
}
