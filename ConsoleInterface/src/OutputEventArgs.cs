/*
 * Carries one colored log message to an output handler, with both values fixed at construction and
 * read-only afterward.
 */
using System;
using System.Drawing;

namespace ConsoleInterface
{
	/// <summary>
	/// Event args for message logging
	/// </summary>
	public class OutputEventArgs : EventArgs
	{
		private string mMessage;
		private Color mTxtColor;

		public string Message
		{
			get
			{
				return mMessage;
			}
		}

		public Color TextColor
		{
			get
			{
				return mTxtColor;
			}
		}

		public OutputEventArgs(Color TxtColor, string Msg)
		{
			// Rejecting null here means handlers can always read Message without checking it.
			if (Msg == null)
			{
				throw new ArgumentNullException("Msg");
			}
			mMessage = Msg;
			mTxtColor = TxtColor;
		}
	}
}
