using System;
using System.Runtime.InteropServices;

namespace ConsoleInterface
{
	public partial class DLLInterface
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr LoadLibrary(string FileName);

		[DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true)]
		private static extern IntPtr GetProcAddress(IntPtr Module, string ProcName);

		/// <summary>
		/// Loads a platform's tools library and asks its GetConsoleSupport entry point for the
		/// function table.
		/// </summary>
		/// <returns>
		/// The table, or null when the library or its entry point is missing
		/// </returns>
		private unsafe static FConsoleSupport* LoadPlatformDLL(string DllPath)
		{
			IntPtr Module = LoadLibrary(DllPath);
			if (Module == IntPtr.Zero)
			{
				return null;
			}
			IntPtr EntryPoint = GetProcAddress(Module, "GetConsoleSupport");
			if (EntryPoint == IntPtr.Zero)
			{
				return null;
			}
			GetConsoleSupportDelegate GetConsoleSupport = Marshal.GetDelegateForFunctionPointer<GetConsoleSupportDelegate>(EntryPoint);
			return (FConsoleSupport*)GetConsoleSupport().ToPointer();
		}
	}
}
