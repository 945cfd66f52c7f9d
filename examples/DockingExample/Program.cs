/*
 * Builds a window that holds a Telerik docking manager and runs it as the application's main form.
 * The manager fills the form and gets three document panes and four tool panels, each showing a
 * white label. The manager is added to the form inside its BeginInit/EndInit bracket, and only
 * then are panes placed in it. Solution must be docked before Properties, because Properties is
 * docked relative to it. With exactly one argument, a timer closes the form after that many
 * seconds, which ends the message loop and Main.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Docking;

namespace DockingExample
{
    /// <summary>
    /// DockingExample [SECONDS] : shows a form with a DockingManager: three documents, "Output" at the bottom,
    /// "Solution" and "Properties" tabbed together on the left and "Toolbox" on the right. With SECONDS it closes itself after that time.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Windows Forms needs its UI thread in a single-threaded apartment for features such as
        /// drag and drop and the clipboard.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Form form = new Form();
            form.Text = "Docking example";
            form.Size = new Size(900, 600);

            DockingManager manager = new DockingManager();
            manager.Dock = DockStyle.Fill;
            ((ISupportInitialize)manager).BeginInit();
            form.Controls.Add(manager);
            ((ISupportInitialize)manager).EndInit();

            manager.SetDocument(NewDocument("Program.cs", "static void Main() { }"));
            manager.SetDocument(NewDocument("MainForm.cs", "public class MainForm : Form { }"));
            manager.SetDocument(NewDocument("README.md", "# MyApp"));

            manager.SetDock(NewPanel("Output", "Build succeeded."), DockPosition.Bottom);
            DockPanel solution = NewPanel("Solution", "MyApp\n  Program.cs\n  MainForm.cs");
            manager.SetDock(solution, DockPosition.Left);
            DockPanel properties = NewPanel("Properties", "Text: Docking example\nSize: 900; 600");
            // Properties is docked with Fill relative to the Solution panel instead of a side of
            // the window, so the two share one place. This is why Solution is kept in a variable
            // and docked first.
            manager.SetDock(properties, solution, DockPosition.Fill);
            manager.SetDock(NewPanel("Toolbox", "Button\nLabel\nTextBox"), DockPosition.Right);

            // Any other argument count runs without a timer. A non-numeric argument makes
            // int.Parse throw before the form appears, and so does 0, because the Interval setter
            // rejects values below 1. For example, "5" gives 5000 ms.
            if (args.Length == 1)
            {
                Timer timer = new Timer();
                timer.Interval = int.Parse(args[0]) * 1000;
                // A Windows Forms timer raises Tick on the UI thread, so closing the form from the
                // handler is done on the thread that owns it. It only ticks once Application.Run
                // has started the message loop.
                timer.Tick += delegate { form.Close(); };
                timer.Start();
            }
            Application.Run(form);
        }

        private static DockPanel NewPanel(string text, string content)
        {
            DockPanel panel = new DockPanel();
            panel.Text = text;
            panel.Controls.Add(NewLabel(content));
            return panel;
        }

        private static DocumentPane NewDocument(string text, string content)
        {
            DocumentPane document = new DocumentPane();
            document.Text = text;
            document.Controls.Add(NewLabel(content));
            return document;
        }

        private static Label NewLabel(string text)
        {
            Label label = new Label();
            label.Text = text;
            // Filling the pane makes the label, and so its white background, cover the whole panel
            // or document.
            label.Dock = DockStyle.Fill;
            label.BackColor = Color.White;
            return label;
        }
    }
}
