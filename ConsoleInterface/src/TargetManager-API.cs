using System;
using System.Runtime.InteropServices;

namespace ConsoleInterface
{
	/// <summary>
	/// Run state of a target
	/// </summary>
	public enum TargetState
	{
		NotRunning = 0,
		Rebooting = 1,
		Running = 2,
		Crashed = 3,
		Asserted = 4,
		RIP = 5,
	}

	/// <summary>
	/// Kind of hardware a target is
	/// </summary>
	public enum TargetType
	{
		Unknown = 0,
		TestKit = 1,
		DevKit = 2,
		ReviewerKit = 3,
	}

	/// <summary>
	/// Callback delegate that is triggered whenever new TTY data arrives.
	/// </summary>
	/// <param name="Data">Pointer to TTY data.</param>
	/// <param name="Length">Length of TTY data in bytes.</param>
	public delegate void TTYEventCallbackDelegate(IntPtr Data, int Length);

	/// <summary>
	/// Sets callback to be triggered when new TTY data arrives.
	/// </summary>
	/// <param name="Callback">Callback to be triggered.</param>
	public delegate void SetTTYEventCallbackDelegate([MarshalAs(UnmanagedType.FunctionPtr)] TTYEventCallbackDelegate Callback);
}
