/*
 * Tests that opening a document makes RegionController fold each closed region block in its text.
 * Moq builds the DTE objects, the text and hidden text managers and a service provider, and
 * ServiceCache.ServiceProvider is set so the controller finds the managers through it. The
 * controller is created without running its constructor, given an application object and an empty
 * _regionTexts, and hooked to the document events by MapEvents. Raising DocumentOpened runs the
 * folding, and the regions passed to AddHiddenRegions are kept for the asserts. The ServiceCache
 * collection keeps this test from running in parallel with others that set the same static
 * provider.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using EnvDTE;
using EnvDTE80;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.VisualStudio.TextManager.Interop;
using MireRex.SSMSTools2012.Regions;
using Moq;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// Region folding: the controller's document events, the blocks found in the text and the
    /// hidden regions handed to the editor's hidden text session.
    /// </summary>
    [Collection("ServiceCache")]
    public class RegionsTests
    {
        [Fact]
        public void DocumentOpened_FoldsEveryClosedRegionBlock()
        {
            string text = "/*region Outer*/\r\nselect 1\r\n  /*region Inner*/\r\nselect 2\r\n  endregion*/\r\nendregion*/\r\n/*region Open";
            Mock<Document> document = new Mock<Document>();
            // Members that are not set up return mocks instead of null, so the controller's other
            // calls on these objects get a value back.
            Mock<TextDocument> textDocument = new Mock<TextDocument>() { DefaultValue = DefaultValue.Mock };
            Mock<DocumentEvents> documentEvents = new Mock<DocumentEvents>();
            Mock<DTE2> applicationObject = new Mock<DTE2>() { DefaultValue = DefaultValue.Mock };
            // The document's path equals the active document's path below, so the opened document
            // is also the active one.
            document.SetupGet(d => d.FullName).Returns("C:\\q.sql");
            document.Setup(d => d.Object("TextDocument")).Returns(textDocument.Object);
            // GetText returns the whole text for any argument.
            textDocument.Setup(t => t.StartPoint.CreateEditPoint().GetText(It.IsAny<object>())).Returns(text);
            applicationObject.SetupGet(d => d.ActiveDocument.FullName).Returns("C:\\q.sql");
            applicationObject.Setup(d => d.Events.get_DocumentEvents(null)).Returns(documentEvents.Object);

            IVsTextView view = new Mock<IVsTextView>().Object;
            IVsTextLines buffer = new Mock<IVsTextLines>().Object;
            IVsHiddenTextSession session = null;
            IVsHiddenTextSession terminatedSession = new Mock<IVsHiddenTextSession>().Object;
            NewHiddenRegion[] regions = null;
            Mock<IVsTextManager> textManager = new Mock<IVsTextManager>();
            Mock<IVsHiddenTextManager> hiddenTextManager = new Mock<IVsHiddenTextManager>();
            Mock<IVsHiddenTextSession> hiddenTextSession = new Mock<IVsHiddenTextSession>();
            Mock<IServiceProvider> serviceProvider = new Mock<IServiceProvider>();
            // Moq hands back an out argument with the value it had when the setup was made, so
            // GetActiveView yields this view and GetBuffer yields this buffer.
            textManager.Setup(m => m.GetActiveView(1, null, out view));
            Mock.Get(view).Setup(v => v.GetBuffer(out buffer));
            // Assigned before the CreateHiddenTextSession setup captures it as that call's out
            // value.
            session = hiddenTextSession.Object;
            // The session found is terminated to clear the old folds; the regions go to a new one.
            hiddenTextManager.Setup(m => m.GetHiddenTextSession(buffer, out terminatedSession));
            hiddenTextManager.Setup(m => m.CreateHiddenTextSession(0, buffer, null, out session));
            // Only calls with flags 0 are caught. The callback keeps the array passed, which the
            // asserts read.
            hiddenTextSession.Setup(s => s.AddHiddenRegions(0, It.IsAny<int>(), It.IsAny<NewHiddenRegion[]>(), It.IsAny<IVsEnumHiddenRegions[]>()))
                .Callback((uint Flags, int Count, NewHiddenRegion[] Regions, IVsEnumHiddenRegions[] Enums) => regions = Regions);
            // Each service key returns the mock of the interface it is paired with here.
            serviceProvider.Setup(p => p.GetService(typeof(VsTextManagerClass))).Returns(textManager.Object);
            serviceProvider.Setup(p => p.GetService(typeof(SVsTextManager))).Returns(hiddenTextManager.Object);
            // A static shared by all tests, which is why the class belongs to the ServiceCache
            // collection.
            ServiceCache.ServiceProvider = serviceProvider.Object;

            // The constructor's polling thread needs the shell's dispatcher; the controller is
            // built without it and its events are mapped as the constructor maps them.
            RegionController controller = (RegionController)FormatterServices.GetUninitializedObject(typeof(RegionController));
            typeof(RegionController).GetField("_applicationObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, applicationObject.Object);
            // Filled with a new instance of the field's declared type, created by its
            // parameterless constructor, whatever collection that type is.
            typeof(RegionController).GetField("_regionTexts", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, Activator.CreateInstance(typeof(RegionController).GetField("_regionTexts", BindingFlags.NonPublic | BindingFlags.Instance).FieldType));
            // MapEvents subscribes to the DocumentEvents it gets from the application object.
            // Raise then calls that handler with the document.
            typeof(RegionController).GetMethod("MapEvents", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controller, null);
            documentEvents.Raise(e => e.DocumentOpened += null, document.Object);

            // If regions is still null here, AddHiddenRegions was never called.
            Assert.Equal(2, regions.Length);
            Assert.All(regions, r => Assert.Equal((int)HIDDEN_REGION_TYPE.hrtCollapsible, r.iType));
            Assert.Equal(new object[] { "Outer", 0, 0, 5, 11, (IntPtr)0 }, new object[] { regions[0].pszBanner, regions[0].tsHiddenText.iStartLine, regions[0].tsHiddenText.iStartIndex, regions[0].tsHiddenText.iEndLine, regions[0].tsHiddenText.iEndIndex, regions[0].dwClient });
            Assert.Equal(new object[] { "Inner", 2, 2, 4, 13, (IntPtr)1 }, new object[] { regions[1].pszBanner, regions[1].tsHiddenText.iStartLine, regions[1].tsHiddenText.iStartIndex, regions[1].tsHiddenText.iEndLine, regions[1].tsHiddenText.iEndIndex, regions[1].dwClient });
        }
    }
}
