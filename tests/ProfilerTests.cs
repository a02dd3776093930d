/*
 * Feeds the script profiler's MainForm a file of 32-bit words and checks the call tree, the
 * function list and the token kinds it reads. Load writes the words in the machine's byte order to
 * a temp file and calls LoadFile; Payload and Function pull out the NodePayload and FunctionInfo
 * that tree nodes and list items carry in their Tag.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ueScriptProfiler;
using Xunit;

public class ProfilerTests
{
	const uint FunctionA = 0x1000;
	const uint FunctionB = 0x2000;
	const uint FrameEnd = 0x3;

	/// <summary>
	/// Shifts the count left two bits and sets the low bit, the form these tests feed as a cycle
	/// count: Cycles(10) is 41, or 0x29.
	/// </summary>
	static uint Cycles(uint Count)
	{
		return (Count << 2) | 1;
	}

	static MainForm Load(params uint[] Values)
	{
		string FileName = Path.GetTempFileName();
		File.WriteAllBytes(FileName, Values.SelectMany(BitConverter.GetBytes).ToArray());
		MainForm Window = new MainForm();
		Window.LoadFile(FileName);
		return Window;
	}

	static NodePayload Payload(TreeNode Node)
	{
		return (NodePayload)Node.Tag;
	}

	/// <summary>
	/// List items are found by name, the pointer written as 0x and eight upper-case hex digits, so
	/// 0x1000 becomes 0x00001000.
	/// </summary>
	static FunctionInfo Function(MainForm Window, uint FunctionPointer)
	{
		string Name = String.Format("0x{0:X8}", FunctionPointer);
		return Window.FunctionListView.Items.Cast<ListViewItem>().Select(Item => (FunctionInfo)Item.Tag).Single(Info => Info.Name == Name);
	}

	[Fact]
	public void NestedCallsOverTwoFramesGiveTreeAndFunctionList()
	{
		// Frame 1: A(B(10) 30); frame 2: A(B(20) 50), then B(5) at the top
		MainForm Window = Load(
			FunctionA, FunctionB, Cycles(10), Cycles(30), FrameEnd,
			FunctionA, FunctionB, Cycles(20), Cycles(50), FrameEnd,
			FunctionB, Cycles(5), 0);

		// All calls hang under one root node, and calls to the same function at the same depth
		// merge, so both frames' A calls share one node.
		TreeNode Root = Window.CallTreeView.Nodes.Cast<TreeNode>().Single();
		Assert.Equal(2, Root.Nodes.Count);
		TreeNode A = Root.Nodes.Cast<TreeNode>().Single(Node => Payload(Node).FunctionPointer == FunctionA);
		TreeNode TopB = Root.Nodes.Cast<TreeNode>().Single(Node => Payload(Node).FunctionPointer == FunctionB);
		TreeNode InnerB = A.Nodes.Cast<TreeNode>().Single();
		// A sums 30 + 50 = 80 cycles, its max is the larger frame's 50, with 2 calls; inner B
		// likewise sums 10 + 20 = 30 with max 20.
		Assert.Equal(new double[] { 80, 50, 2 }, new double[] { Payload(A).Cycles, Payload(A).MaxCycles, Payload(A).Calls });
		Assert.Equal(new double[] { 30, 20, 2 }, new double[] { Payload(InnerB).Cycles, Payload(InnerB).MaxCycles, Payload(InnerB).Calls });
		Assert.Equal(new double[] { 5, 5, 1 }, new double[] { Payload(TopB).Cycles, Payload(TopB).MaxCycles, Payload(TopB).Calls });
		Assert.Contains("0x00001000", A.Text);

		Assert.Equal(2, Window.FunctionListView.Items.Count);
		FunctionInfo InfoA = Function(Window, FunctionA);
		FunctionInfo InfoB = Function(Window, FunctionB);
		// A's exclusive cycles are its 80 less inner B's 30, giving 50; B counts 3 calls, 10 + 20
		// + 5 = 35 cycles, and with no callees its inclusive and exclusive totals match.
		Assert.Equal(new double[] { 2, 80, 50 }, new double[] { InfoA.Calls, InfoA.InclCycles, InfoA.ExclCycles });
		Assert.Equal(new double[] { 3, 35, 35 }, new double[] { InfoB.Calls, InfoB.InclCycles, InfoB.ExclCycles });
		Assert.False(Window.StatusBar.LoadingProgressBar.Visible);
		// The progress bar's maximum is the word count, 13 here, and it is hidden once loading
		// ends.
		Assert.Equal(13, Window.StatusBar.LoadingProgressBar.Maximum);
	}

	[Fact]
	public void UnknownValuesAreSkippedAndTheEndMarkerStopsTheRead()
	{
		// The 0x6 is of no known kind and is skipped, so the cycle count still closes A; the 0
		// stops the read, and B with its 99 cycles never appears.
		MainForm Window = Load(FunctionA, 0x6, Cycles(10), 0, FunctionB, Cycles(99));

		TreeNode Root = Window.CallTreeView.Nodes.Cast<TreeNode>().Single();
		TreeNode A = Root.Nodes.Cast<TreeNode>().Single();
		Assert.Equal(FunctionA, Payload(A).FunctionPointer);
		Assert.Equal(10, Payload(A).Cycles);
		Assert.Empty(A.Nodes);
	}

	[Fact]
	public void RawTokenTellsItsKindsApart()
	{
		Func<uint, bool[]> Kinds = Value =>
		{
			RawToken Token = new RawToken(Value);
			return new bool[] { Token.IsEndMarker(), Token.IsFunction(), Token.IsCycleCount(), Token.IsFrameEndMarker() };
		};
		// Each value must be exactly one kind: 0 ends the stream, 0x1000 is a function, 0x29
		// (Cycles(10)) a cycle count, 0x7 a frame end, and 0x6 none of them.
		Assert.Equal(new bool[] { true, false, false, false }, Kinds(0));
		Assert.Equal(new bool[] { false, true, false, false }, Kinds(0x1000));
		Assert.Equal(new bool[] { false, false, true, false }, Kinds(0x29));
		Assert.Equal(new bool[] { false, false, false, true }, Kinds(0x7));
		Assert.Equal(new bool[] { false, false, false, false }, Kinds(0x6));
	}
}
