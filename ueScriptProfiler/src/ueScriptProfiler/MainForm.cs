using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ueScriptProfilerControls;

namespace ueScriptProfiler
{
    /** Main window: the call tree and the function list of a raw script profile */
    public class MainForm : Form
    {
        public TreeView CallTreeView;
        public ListView FunctionListView;
        public UEStatusBar StatusBar;

        /**
         * Constructor, builds the window and its File menu
         */
        public MainForm()
        {
            Text = "Script Profiler";
            ClientSize = new Size(900, 600);
            Menu = new MainMenu(new MenuItem[] { new MenuItem("&File", new MenuItem[] { new MenuItem("&Open...", OnOpen) }) });

            CallTreeView = new TreeView();
            CallTreeView.Dock = DockStyle.Fill;
            CallTreeView.TreeViewNodeSorter = new NodeTextDescendingComparer();

            FunctionListView = new ListView();
            FunctionListView.Dock = DockStyle.Right;
            FunctionListView.Width = 420;
            FunctionListView.View = View.Details;
            FunctionListView.Columns.Add("Function", 120);
            FunctionListView.Columns.Add("Calls", 60);
            FunctionListView.Columns.Add("Incl. cycles", 110);
            FunctionListView.Columns.Add("Excl. cycles", 110);

            StatusBar = new UEStatusBar();
            StatusBar.Panels.Add(new StatusBarPanel());
            StatusBar.Panels.Add(new StatusBarPanel());
            StatusBar.Panels[0].Width = 300;
            StatusBar.Panels[1].Width = 300;

            // The last control added docks first: the status bar, then the list, then the tree fills the rest
            Controls.Add(CallTreeView);
            Controls.Add(FunctionListView);
            Controls.Add(StatusBar);
        }

        /** File > Open */
        private void OnOpen(object Sender, EventArgs Args)
        {
            using (OpenFileDialog Dialog = new OpenFileDialog())
            {
                if (Dialog.ShowDialog(this) == DialogResult.OK)
                {
                    LoadFile(Dialog.FileName);
                }
            }
        }

        /**
         * Reads a raw profile file into the call tree and the function list. A file that can't be
         * read is reported and leaves the window as it was.
         * FileName - Path of the raw profile file
         */
        public void LoadFile(string FileName)
        {
            byte[] Data;
            try
            {
                Data = File.ReadAllBytes(FileName);
            }
            catch (Exception Ex)
            {
                MessageBox.Show(this, Ex.Message, "Can't read " + FileName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            int NumTokens = Data.Length / 4;
            StatusBar.Panels[0].Text = Path.GetFileName(FileName);
            StatusBar.LoadingProgressBar.Maximum = NumTokens;
            StatusBar.LoadingProgressBar.Value = 0;
            StatusBar.ShowProgress(true);

            TreeNode Root = new TreeNode(Path.GetFileName(FileName));
            TreeNode Current = Root;
            for (int Index = 0; Index < NumTokens; ++Index)
            {
                StatusBar.LoadingProgressBar.PerformStep();
                RawToken Token = new RawToken(BitConverter.ToUInt32(Data, Index * 4));
                if (Token.IsEndMarker())
                {
                    break;
                }
                else if (Token.IsFunction())
                {
                    Current = GetChildNode(Current, Token.GetValue());
                }
                else if (Token.IsCycleCount() && Current != Root)
                {
                    // Closes the current call
                    NodePayload Payload = (NodePayload)Current.Tag;
                    double Cycles = Token.GetValue() >> 2;
                    Payload.Cycles += Cycles;
                    Payload.MaxCycles = Math.Max(Payload.MaxCycles, Cycles);
                    Payload.Calls++;
                    Current = Current.Parent;
                }
                else if (Token.IsFrameEndMarker())
                {
                    Current = Root;
                }
            }

            Dictionary<uint, FunctionInfo> Functions = new Dictionary<uint, FunctionInfo>();
            SumNodes(Root, Functions);

            CallTreeView.BeginUpdate();
            CallTreeView.Nodes.Clear();
            CallTreeView.Nodes.Add(Root);
            CallTreeView.Sort();
            Root.Expand();
            CallTreeView.EndUpdate();

            FunctionListView.BeginUpdate();
            FunctionListView.Items.Clear();
            foreach (FunctionInfo Info in Functions.Values)
            {
                ListViewItem Item = new ListViewItem(new string[] { Info.Name, Info.Calls.ToString(), Info.InclCycles.ToString(), Info.ExclCycles.ToString() });
                Item.Tag = Info;
                FunctionListView.Items.Add(Item);
            }
            FunctionListView.EndUpdate();

            StatusBar.ShowProgress(false);
        }

        /**
         * Returns the node's child for a function, made on first sight
         * Parent - The calling node
         * FunctionPointer - The called function
         */
        private static TreeNode GetChildNode(TreeNode Parent, uint FunctionPointer)
        {
            foreach (TreeNode Child in Parent.Nodes)
            {
                if (((NodePayload)Child.Tag).FunctionPointer == FunctionPointer)
                {
                    return Child;
                }
            }
            TreeNode NewChild = new TreeNode();
            NewChild.Tag = new NodePayload(Parent, FunctionPointer);
            Parent.Nodes.Add(NewChild);
            return NewChild;
        }

        /**
         * Names the nodes below a node and sums their calls into one FunctionInfo per function.
         * Nothing in the file names a function, so its pointer in hex is its name.
         * Parent - The node whose children are summed
         * Functions - The function list, by function pointer
         */
        private static void SumNodes(TreeNode Parent, Dictionary<uint, FunctionInfo> Functions)
        {
            foreach (TreeNode Node in Parent.Nodes)
            {
                NodePayload Payload = (NodePayload)Node.Tag;
                string Name = String.Format("0x{0:X8}", Payload.FunctionPointer);
                Node.Text = String.Format("{0} ({1} cycles, {2} calls)", Name, Payload.Cycles, Payload.Calls);

                FunctionInfo Info;
                if (!Functions.TryGetValue(Payload.FunctionPointer, out Info))
                {
                    Info = new FunctionInfo(Name);
                    Functions.Add(Payload.FunctionPointer, Info);
                }
                Info.Calls += Payload.Calls;
                Info.InclCycles += Payload.Cycles;
                Info.ExclCycles += Payload.Cycles;
                foreach (TreeNode Child in Node.Nodes)
                {
                    Info.ExclCycles -= ((NodePayload)Child.Tag).Cycles;
                }

                SumNodes(Node, Functions);
            }
        }
    }
}
