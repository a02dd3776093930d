using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows;

namespace ConsoleInterface
{
	/// <summary>
	/// Delegate definition for messages sent from the managed world to the native world
	/// </summary>
	/// <param name="Txt">
	/// Message to printout into the log
	/// </param>
	public delegate void TTYOutputDelegate(IntPtr Txt);

	/// <summary>
	/// Delegate definition for messages sent from the native world to the managed world via
	/// MarshalAs conversion
	/// </summary>
	/// <param name="TxtColor">
	/// RGBA color value, 0, 8, 16, 24
	/// </param>
	/// <param name="Message">
	/// Message string to pass from the native to the managed code, MarshalAs(LPWSTR)
	/// </param>
	public delegate void WriteLineNativeDelegate(
		UInt32 TxtColor,
		[MarshalAs(UnmanagedType.LPWStr)] string Message
	);

	/// <summary>
	/// Enumerated accessor for the bitwise platforms for the type dropdowns/fields
	/// </summary>
	[Flags()]
	public enum PlatformType
	{
		None = 0,
		PC = 1,
		PS3 = 2,
		Xbox360 = 4,
		PCServer = 8,
		All = 0xf
	}

	public delegate void OutputHandlerDelegate(object sender, OutputEventArgs e);
}
