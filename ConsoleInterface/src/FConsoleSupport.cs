using System;
using System.Runtime.InteropServices;

namespace ConsoleInterface
{
	/// <summary>
	/// The console support function table that a platform's tools library hands out: one native
	/// function pointer for each call the platform and its targets make.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FConsoleSupport
	{
		public IntPtr EnumerateAvailableTargets;
		public IntPtr GetTargetName;
		public IntPtr IsDefaultTarget;
		public IntPtr MakeDirectory;
		public IntPtr NeedsToCopyFile;
		public IntPtr CopyFileToTarget;
	}

	/// <summary>
	/// The tools library's one exported entry point: returns its FConsoleSupport table.
	/// </summary>
	public delegate IntPtr GetConsoleSupportDelegate();

	/// <summary>
	/// Called with null and 0, scans for the available targets again and returns how many there are.
	/// Otherwise fills up to MaxTargets handles from the last scan and returns how many it filled.
	/// </summary>
	public delegate int EnumerateAvailableTargetsDelegate([Out] TargetHandle[] Targets, int MaxTargets);

	/// <summary>
	/// Returns the target's name as a UTF-16 string owned by the library.
	/// </summary>
	public delegate IntPtr GetTargetNameDelegate(TargetHandle Handle);

	[return: MarshalAs(UnmanagedType.U1)]
	public delegate bool IsDefaultTargetDelegate(TargetHandle Handle);

	/// <summary>
	/// Makes a folder, with its parents, on the target.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public delegate bool MakeDirectoryDelegate(TargetHandle Handle, [MarshalAs(UnmanagedType.LPWStr)] string RemotePath);

	/// <summary>
	/// True when the target's file is missing, of another size or older than the PC file;
	/// bReverse compares the other way round.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public delegate bool NeedsToCopyFileDelegate(TargetHandle Handle, [MarshalAs(UnmanagedType.LPWStr)] string PCFile, [MarshalAs(UnmanagedType.LPWStr)] string RemoteFile, [MarshalAs(UnmanagedType.U1)] bool bReverse);

	[return: MarshalAs(UnmanagedType.U1)]
	public delegate bool CopyFileToTargetDelegate(TargetHandle Handle, [MarshalAs(UnmanagedType.LPWStr)] string PCFile, [MarshalAs(UnmanagedType.LPWStr)] string RemoteFile);
}
