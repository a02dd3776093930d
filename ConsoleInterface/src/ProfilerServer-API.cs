using System;
using System.Runtime.InteropServices;

namespace ConsoleInterface
{
	/// <summary>
	/// Different profile data types
	/// </summary>
	public enum EProfileType
	{
		PT_Invalid = 0,
		PT_Script = 1,
		PT_GameTick = 2,
		PT_RenderTick = 3,
	};


	/// <summary>
	/// Callback delegate that is triggered whenever new profiler event data arrives.
	/// </summary>
	/// <param name="Data">Pointer to event data</param>
	/// <param name="Length">Length in bytes of event data</param>
	public delegate void ProfilerEventCallbackDelegate(IntPtr Data, int Length);

	/// <summary>
	/// Sets callback to be triggered when new profiler event data arrives.
	/// </summary>
	/// <param name="Callback">Callback to be triggered.</param>
	public delegate void SetProfilerEventCallbackDelegate([MarshalAs(UnmanagedType.FunctionPtr)] ProfilerEventCallbackDelegate Callback);

}
