/*
 * Checks that the MDI children of the host form appear as documents of the docking manager while
 * MDI detection is on. OpenChild builds a child with a filling multiline TextBox, keeps that box
 * in its Tag, parents the child to the host form and shows it. DocumentOf finds the DocumentPane
 * whose MdiChild is a given form. The tests cover tab activation and typing, ActivateMdiChild and
 * its event, and closing from either side. They also check that the forms are given back to the
 * host when detection is turned off.
 */
using System.Drawing;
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
            TextBox box = new TextBox();
            box.Multiline = true;
            box.BackColor = Color.Yellow;
            box.Dock = DockStyle.Fill;
            child.Controls.Add(box);
            // Tag holds the TextBox so tests can reach it and check where it ends up.
            child.Tag = box;
            child.MdiParent = host.Form;
            child.Show();
            ScreenHost.Pump();
            return child;
        }

        /// <summary>
        /// Returns null when no document wraps the child.
        /// </summary>
        private static DocumentPane DocumentOf(ScreenHost host, Form child)
        {
            foreach (DocumentPane document in host.Manager.Documents)
            {
                if (document.MdiChild == child)
                {
                    return document;
                }
            }
            return null;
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
                // The child opened last is the active document.
                Assert.Equal("Child 2", host.Manager.ActiveDocument.Text);
                Assert.Same(host.Manager.ActiveDocument, DocumentOf(host, c2));
            }
        }

        [Fact]
        public void ClickedTabShowsItsChildsControlsWhichTakeInput()
        {
            using (ScreenHost host = new ScreenHost(true))
            {
                // Turns TdiContainerVisible on so the documents show next to the docked Tools
                // panel.
                host.Manager.TdiContainerVisible = true;
                host.Dock("Tools", DockPosition.Left);
                Form c1 = OpenChild(host, "Child 1");
                Form c2 = OpenChild(host, "Child 2");

                foreach (Form child in new[] { c1, c2 })
                {
                    DocumentPane document = DocumentOf(host, child);
                    ScreenHost.Click(document.DockableTab);
                    TextBox box = (TextBox)child.Tag;
                    Assert.True(box.Visible);
                    // The child's TextBox must lie within its document's screen bounds.
                    Assert.True(ScreenHost.ScreenBounds(document).Contains(ScreenHost.ScreenBounds(box)));
                    Assert.Same(child, host.Manager.ActiveMdiChild);

                    // Clicks into the box, then sends a key press and release that must reach it
                    // as the text "a".
                    ScreenHost.Click(ScreenHost.Center(ScreenHost.ScreenBounds(box)));
                    ScreenHost.Key('a', true);
                    ScreenHost.Key('a', false);
                    Assert.Equal("a", box.Text);
                }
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

                Assert.Same(DocumentOf(host, c1), host.Manager.ActiveDocument);
                Assert.Same(c1, host.Manager.ActiveMdiChild);
                // Only checks that the event fired at least once.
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

                // Closing a child form removes it from MdiChildren.
                c2.Close();
                ScreenHost.Pump();
                Assert.Equal(new[] { c1 }, host.Manager.MdiChildren);

                // Closing a document disposes its child form and leaves no documents.
                host.Manager.CloseDocument(DocumentOf(host, c1));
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

                // Turning detection off must return c1 to the host's MdiClient with a sizable
                // border and with its TextBox still inside it.
                host.Manager.AutoDetectMdiChildForms = false;
                ScreenHost.Pump();

                Assert.Equal(0, host.Manager.Documents.Count);
                Assert.IsType<MdiClient>(c1.Parent);
                Assert.Equal(new[] { c1 }, host.Form.MdiChildren);
                Assert.Equal(FormBorderStyle.Sizable, c1.FormBorderStyle);
                Assert.Same(c1, ((TextBox)c1.Tag).Parent);
            }
        }
    }
}
