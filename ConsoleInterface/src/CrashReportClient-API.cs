using System;

namespace ConsoleInterface
{
	/// <summary>
	/// Dump file format
	/// </summary>
	public enum DumpType
	{
		/// <summary>
		/// Write only stack memory into the dump
		/// </summary>
		Normal,
		/// <summary>
		/// Write entire memory into the dump
		/// </summary>
		WithFullMemory
	}

	/// <summary>
	/// Bit flags. All is 7, the union of the three build configurations.
	/// </summary>
	[Flags]
	public enum CrashReportFilter
	{
		None = 0,
		Debug = 1 << 0,
		Release = 1 << 1,
		ReleaseForShip = 1 << 2,
		All = Debug | Release | ReleaseForShip
	}

	/// <summary>
	/// The three pointers are native strings owned by the caller, and are valid only during the
	/// callback.
	/// </summary>
	public delegate void CrashCallbackDelegate(
		IntPtr GameNamePtr,
		IntPtr CallStackPtr,
		IntPtr MiniDumpLocationPtr
		);
}
