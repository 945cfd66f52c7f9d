using System.Windows.Forms;
using Xunit;

namespace Telerik.WinControls.Docking.Tests
{
    /// <summary>
    /// Issue 12 (MDI): with AutoDetectMdiChildForms the MDI children of the host form become documents.
    /// </summary>
    public class MdiTests
    {
        private static Form OpenChild(ScreenHost host, string text)
        {
            Form child = new Form();
            child.Text = text;
            child.MdiParent = host.Form;
            child.Show();
            ScreenHost.Pump();
            return child;
        }

        [Fact]
        public void OpenedChildrenBecomeDocumentTabs()
        {
            using (ScreenHost host = new ScreenHost(true))
            {
                Form c1 = OpenChild(host, "Child 1");
                Form c2 = OpenChild(host, "Child 2");

                Assert.Equal(2, host.Manager.MdiChildren.Length);
                Assert.Contains(c1, host.Manager.MdiChildren);
                Assert.Contains(c2, host.Manager.MdiChildren);
                Assert.Equal(2, host.Manager.Documents.Count);
                Assert.Equal("Child 2", host.Manager.ActiveDocument.Text);
                Assert.Same(host.Manager.ActiveDocument, c2.Parent);
            }
        }

        [Fact]
        public void ActivateMdiChildActivatesItsDocumentAndRaisesMdiChildActivate()
        {
            using (ScreenHost host = new ScreenHost(true))
            {
                Form c1 = OpenChild(host, "Child 1");
                OpenChild(host, "Child 2");
                int raised = 0;
                host.Manager.MdiChildActivate += delegate { raised++; };

                host.Manager.ActivateMdiChild(c1);
                ScreenHost.Pump();

                Assert.Same(c1.Parent, host.Manager.ActiveDocument);
                Assert.True(raised > 0);
            }
        }

        [Fact]
        public void ClosingAChildOrItsDocumentRemovesBoth()
        {
            using (ScreenHost host = new ScreenHost(true))
            {
                Form c1 = OpenChild(host, "Child 1");
                Form c2 = OpenChild(host, "Child 2");

                c2.Close();
                ScreenHost.Pump();
                Assert.Equal(new[] { c1 }, host.Manager.MdiChildren);

                host.Manager.CloseDocument((IDockable)c1.Parent);
                ScreenHost.Pump();
                Assert.True(c1.IsDisposed);
                Assert.Equal(0, host.Manager.Documents.Count);
            }
        }

        [Fact]
        public void TurningAutoDetectOffGivesTheFormsBackToTheHost()
        {
            using (ScreenHost host = new ScreenHost(true))
            {
                Form c1 = OpenChild(host, "Child 1");

                host.Manager.AutoDetectMdiChildForms = false;
                ScreenHost.Pump();

                Assert.Equal(0, host.Manager.Documents.Count);
                Assert.IsType<MdiClient>(c1.Parent);
                Assert.Equal(new[] { c1 }, host.Form.MdiChildren);
                Assert.Equal(FormBorderStyle.Sizable, c1.FormBorderStyle);
            }
        }
    }
}
