/*
 * Exercises the configuration UI. It tests UndoManager with add, move and delete actions on a
 * TreeView. It also tests the copy, paste, delete and drag rules of ConfigurationForm, which keep
 * each node's child type and its minimum and maximum child counts. Private form methods are
 * reached through reflection, and a drag is simulated with DragEventArgs aimed at a node's screen
 * position. The last test runs LoggingThread and counts the error lines it writes to the log.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FolderAgentCore.UI;
using FolderAgentCore.UI.UndoableActions;
using SDK;
using SDK.Attributes;
using Xunit;

namespace FolderAgent.Tests
{
    // An action list that must keep one action, as no action of the program does yet.
    [MinimumChildCount(1)]
    public class OneOrMoreActions : ActionList.ActionList { }

    public class UiTests
    {
        /// <summary>
        /// P wraps a tree object in the ProxyTreeObject that Children lists hold.
        /// </summary>
        static ProxyTreeObject P(ITreeObject child) => new ProxyTreeObject(child);

        /// <summary>
        /// These are private instance methods, so they are looked up by name with the NonPublic and
        /// Instance flags.
        /// </summary>
        static object Call(ConfigurationForm form, string method, params object[] args) =>
            typeof(ConfigurationForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);

        // What the tree view hands the form when the dragged node is over the target.
        static DragEventArgs DragOnto(ConfigurationForm form, TreeNode dragged, TreeNode target)
        {
            // DragEventArgs carries screen coordinates, so a point two pixels inside the target's
            // bounds is converted from tree view coordinates.
            var point = form.treeView.PointToScreen(new Point(target.Bounds.X + 2, target.Bounds.Y + 2));
            return new DragEventArgs(new DataObject(dragged), 0, point.X, point.Y, DragDropEffects.All, DragDropEffects.None);
        }

        // Monitor [Copy, Mail [Files], If [Then, Else]]
        static ITreeObject Monitor() => new FolderMonitor.FolderMonitor
        {
            Title = "Monitor",
            Children =
            {
                P(new CopyFile.CopyFile { Title = "Copy" }),
                P(new SendMail.SendMail { Title = "Mail", Children = { P(new FolderAttachment.FolderAttachment { Title = "Files" }) } }),
                P(new If.If { Title = "If", Children = { P(new ActionList.ActionList { Title = "Then" }), P(new ActionList.ActionList { Title = "Else" }) } }),
            }
        };

        /// <summary>
        /// An add node shows as "+", so "Copy,Mail,If,+" means three children plus a place to add
        /// one more. A list at its maximum has no "+".
        /// </summary>
        static string Children(TreeNode node) => string.Join(",", node.Nodes.Cast<TreeNode>().Select(n => n.IsAddNode() ? "+" : n.Text));

        [Fact]
        public void UndoManagerDoesUndoesAndRedoesAddMoveAndDelete()
        {
            var treeView = new TreeView();
            treeView.Nodes.PopulateTreeNodes(Monitor());
            TreeNode root = treeView.Nodes[0];
            var undo = new UndoManager();

            // AddAction on the add node puts New before it, giving Copy,Mail,If,New,+. Moving
            // Nodes[3] to index 0 then gives New,Copy,Mail,If,+, and deleting Nodes[2] removes
            // Mail.
            undo.Do(new AddAction(new CopyFile.CopyFile { Title = "New" }, root.LastNode, treeView));
            undo.Do(new MoveAction(root.Nodes[3], root, 0, treeView));
            undo.Do(new DeleteAction(root.Nodes[2], treeView));
            Assert.Equal("New,Copy,If,+", Children(root));
            Assert.False(undo.CanRedo());

            // Undo runs in reverse order, so three undos restore the starting tree and leave
            // nothing more to undo.
            undo.Undo(); undo.Undo(); undo.Undo();
            Assert.Equal("Copy,Mail,If,+", Children(root));
            Assert.False(undo.CanUndo());

            undo.ReDo(); undo.ReDo(); undo.ReDo();
            Assert.Equal("New,Copy,If,+", Children(root));
            // The redone nodes also convert back to tree objects, without the add node.
            Assert.Equal(new[] { "New", "Copy", "If" }, root.ToTreeObject().Children.Select(c => c.Title));

            // Undoing the delete brings back New,Copy,Mail,If,+. The new Do then deletes New and
            // clears the redo history.
            undo.Undo();
            undo.Do(new DeleteAction(root.Nodes[0], treeView));
            Assert.False(undo.CanRedo());
            Assert.Equal("Copy,Mail,If,+", Children(root));

            TreeNode then = root.Nodes[2].Nodes[0];   // to the end of another parent
            // then.Nodes.Count includes the add node, so the moved Copy lands after "+".
            undo.Do(new MoveAction(root.Nodes[0], then, then.Nodes.Count, treeView));
            Assert.Equal("Mail,If,+", Children(root));
            Assert.Equal("+,Copy", Children(then));
        }

        [Fact]
        public void ConfigurationFormPastesOnlyWhereTheTypeFitsAndUndoesThePaste()
        {
            // Monitor() builds a new tree on each call, so each form edits its own objects.
            using (var form = new ConfigurationForm(Monitor()))
            {
                form.Show();
                ToolStripItemCollection toolbar = form.Controls.OfType<ToolStrip>().Single().Items;
                TreeNode root = form.treeView.Nodes[0], copy = root.Nodes[0], mail = root.Nodes[1], files = mail.Nodes[0];
                // Selecting a node updates the toolbar, so the Enabled state of Paste shows
                // whether the copied object fits at that node.
                bool PasteEnabledOn(TreeNode node) { form.treeView.SelectedNode = node; return toolbar["toolbarPaste"].Enabled; }

                form.treeView.SelectedNode = files;
                toolbar["toolbarCopy"].PerformClick();
                Assert.True(PasteEnabledOn(files));   // SendMail takes attachments
                Assert.False(PasteEnabledOn(copy));   // a monitor does not

                form.treeView.SelectedNode = copy;
                toolbar["toolbarCopy"].PerformClick();
                Assert.False(PasteEnabledOn(files));  // an action under SendMail: no
                Assert.False(PasteEnabledOn(root));   // an action where a monitor goes: no
                Assert.True(PasteEnabledOn(mail));    // an action under a monitor: yes

                // Pasting while Mail is selected puts the copied action in Mail's place. One undo
                // restores Mail together with its Files child.
                toolbar["toolbarPaste"].PerformClick();
                Assert.Equal("Copy,Copy,If,+", Children(root));
                toolbar["toolbarUndo"].PerformClick();
                Assert.Equal("Copy,Mail,If,+", Children(root));
                Assert.Equal("Files,+", Children(root.Nodes[1]));
            }
        }

        [Fact]
        public void IfKeepsExactlyTwoChildren()
        {
            using (var form = new ConfigurationForm(Monitor()))
            {
                form.Show();
                TreeNode root = form.treeView.Nodes[0], ifNode = root.Nodes[2];
                Assert.Equal("Then,Else", Children(ifNode));   // at its maximum: no add node
                form.treeView.SelectedNode = ifNode.Nodes[0];
                Assert.False(form.Controls.OfType<ToolStrip>().Single().Items["toolbarDelete"].Enabled);   // at its minimum
                // CanBeDeleted gives the same answer for Else. Copy, under a monitor that has no
                // minimum, can be deleted.
                Assert.False(ifNode.Nodes[1].CanBeDeleted());
                Assert.True(root.Nodes[0].CanBeDeleted());
            }
        }

        [Fact]
        public void ConfigurationFormDragKeepsChildCountsAndMarksTheChange()
        {
            var monitor = Monitor();
            // One must keep at least one action, so its only child, Log, can be neither deleted
            // nor dragged away.
            monitor.Children.Add(P(new OneOrMoreActions { Title = "One", Children = { P(new LogMessage.LogMessage { Title = "Log" }) } }));
            using (var form = new ConfigurationForm(monitor))
            {
                form.Show();
                TreeNode root = form.treeView.Nodes[0], copy = root.Nodes[0], ifNode = root.Nodes[2], log = root.Nodes[3].Nodes[0];
                bool CanDrop(TreeNode dragged, TreeNode target) => (bool)Call(form, "IsValidDropTarget", DragOnto(form, dragged, target));

                Assert.Equal("Log,+", Children(root.Nodes[3]));
                Assert.False(log.CanBeDeleted());             // its list keeps one action
                Assert.False(CanDrop(log, copy));
                Assert.False(CanDrop(copy, root));            // the top node holds monitors
                Assert.False(CanDrop(copy, ifNode.Nodes[0])); // If has its two children
                // Dropping onto the If node itself is accepted; the drop below shows where Copy
                // ends up.
                Assert.True(CanDrop(copy, ifNode));

                // OnTreeViewDragDrop takes the sender and the event. Copy moves from the front to
                // just before If, giving Mail,Copy,If,One,+.
                Call(form, "OnTreeViewDragDrop", form.treeView, DragOnto(form, copy, ifNode));
                Assert.Equal("Mail,Copy,If,One,+", Children(root));
                // The drop went through the undo history, so Undo becomes available.
                Assert.True(form.Controls.OfType<ToolStrip>().Single().Items["toolbarUndo"].Enabled);
            }
        }

        // Mono has no message-mode pipes, so here every pass of the logging thread fails.
        [Fact]
        public void LoggingThreadReportsAPipeFailureOnceAndWaitsBeforeRetrying()
        {
            // A new config folder keeps this run apart from others, and the test deletes it at the
            // end.
            Paths.ConfigDirectoryPath = Path.Combine(Path.GetTempPath(), "fa-log-" + Guid.NewGuid().ToString("N"));
            // LoggingThread is given null and starts working as soon as it is built, with no
            // separate start call.
            var thread = new LoggingThread(null);
            // The thread runs for 1.5 seconds before Stop. Single then requires the pipe error to
            // appear on exactly one log line, however many passes failed in that time.
            Thread.Sleep(1500);
            thread.Stop();

            Assert.Single(File.ReadAllLines(Logger.LogFilePath), line => line.Contains("Error: The log view can't receive log messages"));
            Directory.Delete(Paths.ConfigDirectoryPath, true);
        }
    }
}
