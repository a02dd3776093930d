using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Windows;
using System.Net.Sockets;
using System.IO;
using System.Threading;

namespace ConsoleInterface
{
	/// <summary>
	/// One TCP connection to a target. The CRC table and buffer pool are static and shared by all
	/// instances.
	/// </summary>
	public class SyncFileSocket
	{
		/// <summary>
		/// Socket connected to the target
		/// </summary>
		private Socket mSocket;

		/// <summary>
		/// Set while no async send is in flight on this connection. One send at a time keeps the
		/// bytes on the wire in the order they are sent.
		/// </summary>
		private ManualResetEvent mSendIdle = new ManualResetEvent(true);

		/// <summary>
		/// CRC Constant table
		/// </summary>
		private static uint[] mCRCTable;

		/// <summary>
		/// Manager for our preallocated buffers
		/// </summary>
		private static BufferPoolMgr mBufferPoolMgr = new BufferPoolMgr();

		/// <summary>
		/// Completion callback for BeginSend. Runs on a thread-pool thread, and the buffer goes
		/// back to the pool only when the last pending send releases it.
		/// </summary>
		private void OnSend(IAsyncResult Result)
		{
			SocketError ErrorCode;
			Buffer WorkBuffer = (Buffer)Result.AsyncState;
			// The error code is read but not acted on. The buffer is released whether or not the
			// send succeeded.
			mSocket.EndSend(Result, out ErrorCode);
			// Send complete, return the buffer to our buffer pool if it is the last send
			if (WorkBuffer.Release() == 0)
			{
				mBufferPoolMgr.ReturnBuffer(WorkBuffer);
			}
			mSendIdle.Set();
		}

		/// <summary>
		/// Calculates the CRC of the buffer
		/// </summary>
		/// <param name="Bytes">
		/// Byte buffer to compute CRC off
		/// </param>
		/// <param name="NumBytes">
		/// Number of bytes to use
		/// </param>
		/// <param name="CRC">
		/// Stored CRC value, becomes updated to current with the value of the current buffer
		/// </param>
		protected static void CalcCRC(Buffer Bytes, int NumBytes, ref uint CRC)
		{
			// MSB-first table-driven CRC-32. Chaining calls with the returned CRC gives the same
			// result as a single call over the whole stream.
			int Index;

			// The value is inverted in and out, so the caller starts with 0 and receives a
			// finalized CRC after each chunk.
			CRC = ~CRC;
			for (Index = 0; Index < NumBytes; ++Index)
			{
				// The top byte of the running CRC, XORed with the next input byte, selects the
				// table entry.
				CRC = (CRC << 8) ^ mCRCTable[(CRC >> 24) ^ Bytes[Index]];
			}
			CRC = ~CRC;
		}

		/// <summary>
		/// Initializes the crc table from the same constants as found in the native code
		/// </summary>
		protected static void InitializeCRCTable()
		{
			// Builds the 256-entry MSB-first table for the polynomial below. The table is rebuilt
			// on every SyncFiles call, which gives the same contents each time.
			uint LocCRC;
			uint BitIndex;
			uint CurIndex;
			uint CRCPolynomial = 0x04c11db7;
			mCRCTable = new uint[256];
			for (CurIndex = 0; CurIndex < 256; ++CurIndex)
			{
				LocCRC = (CurIndex << 24);
				// Eight shifts consume one byte. The polynomial is XORed in whenever the bit
				// shifted out is set.
				for (BitIndex = 8; BitIndex > 0; --BitIndex)
				{
					if ((LocCRC & 0x80000000) != 0)
						LocCRC = (LocCRC << 1) ^ CRCPolynomial;
					else
						LocCRC = (LocCRC << 1);
				}
				mCRCTable[CurIndex] = LocCRC;
			}
		}

		/// <summary>
		/// Reconnects from scratch each time and drops any previous socket first. Failures are
		/// logged in red through BuildSettings and return false instead of throwing.
		/// </summary>
		public bool Connect(string Host, TOCSettings BuildSettings)
		{
			const int Port = 21408;
			bool bRetVal = true;
			if (Host == null)
			{
				throw new ArgumentNullException("Host");
			}
			try
			{
				if (mSocket != null)
				{
					if (mSocket.Connected)
					{
						mSocket.Close();
					}
					mSocket.Dispose();
					mSocket = null;
				}
				// IPv4 only, so a host that resolves only to IPv6 will fail to connect.
				mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				mSocket.Connect(Host, Port);
			}
			catch (Exception CaughtEx)
			{
				BuildSettings.WriteLine(Color.Red, CaughtEx.ToString());
				bRetVal = false;
			}
			return bRetVal;
		}

		/// <summary>
		/// A blocking send, after any async send in flight. It returns true only when the full
		/// array was accepted, and false when not connected.
		/// </summary>
		public bool SendBytes(byte[] Bytes)
		{
			bool bRetVal;
			if ((mSocket == null) || (mSocket.Connected == false))
			{
				bRetVal = false;
			}
			else
			{
				mSendIdle.WaitOne();
				bRetVal = mSocket.Send(Bytes).Equals(Bytes.Length);
			}
			return bRetVal;
		}

		/// <summary>
		/// The caller must have called AddRef on Bytes before this call, because OnSend releases
		/// one reference. When not connected, no send is queued, that reference is released here
		/// and it returns false.
		/// </summary>
		public bool SendBytesAsync(Buffer Bytes, int NumBytes)
		{
			bool bRetVal;
			if ((mSocket == null) || (mSocket.Connected == false))
			{
				if (Bytes.Release() == 0)
				{
					mBufferPoolMgr.ReturnBuffer(Bytes);
				}
				bRetVal = false;
			}
			else
			{
				mSendIdle.WaitOne();
				mSendIdle.Reset();
				try
				{
					mSocket.BeginSend(Bytes.Array, Bytes.Offset, NumBytes, 0, new AsyncCallback(OnSend), Bytes);
				}
				catch (Exception)
				{
					// No OnSend will run, so later sends on this connection must not wait for it
					mSendIdle.Set();
					throw;
				}
				bRetVal = true;
			}
			return bRetVal;
		}

		public bool SendInt32(Int32 Value)
		{
			// BitConverter uses the machine's byte order, which is little-endian on Windows, and
			// the receiver must expect the same order.
			return SendBytes(BitConverter.GetBytes(Value));
		}

		public bool SendUInt32(UInt32 Value)
		{
			return SendBytes(BitConverter.GetBytes(Value));
		}

		public bool SendString(string Value)
		{
			if (Value == null)
			{
				throw new ArgumentNullException("Value");
			}
			bool bRetVal;
			// Wire format is a 4-byte length in bytes followed by the UTF-8 bytes, with no
			// terminator. Example: "FILE" is sent as 04 00 00 00 then the 4 bytes.
			byte[] StringBytes = Encoding.UTF8.GetBytes(Value);
			if (SendInt32(StringBytes.Length) == false)
			{
				bRetVal = false;
			}
			else
			{
				bRetVal = SendBytes(StringBytes);
			}
			return bRetVal;
		}

		/// <summary>
		/// Loops until exactly NumBytes have arrived. Returns false if the peer closes early, and
		/// the buffer then holds partial data.
		/// </summary>
		public bool ReceiveBytes(byte[] Bytes, int NumBytes)
		{
			int NumBytesRecvd;
			int NumBytesThisRead;
			bool bRetVal;
			if ((mSocket == null) || (mSocket.Connected == false))
			{
				bRetVal = false;
			}
			else
			{
				NumBytesRecvd = 0;
				while (NumBytesRecvd < NumBytes)
				{
					NumBytesThisRead = mSocket.Receive(Bytes, NumBytesRecvd, NumBytes - NumBytesRecvd, SocketFlags.None);
					NumBytesRecvd += NumBytesThisRead;
					if (mSocket.Connected == false || NumBytesThisRead == 0)
					{
						return false;
					}
				}
				bRetVal = true;
			}
			return bRetVal;
		}

		public bool ReceiveInt32(ref Int32 OutValue)
		{
			byte[] Bytes = new byte[4];
			bool bRetVal = ReceiveBytes(Bytes, Bytes.Length);
			if (bRetVal)
			{
				OutValue = BitConverter.ToInt32(Bytes, 0);
			}
			return bRetVal;
		}

		public bool ReceiveString(ref string OutValue)
		{
			byte[] Bytes = null;
			bool bRetVal = false;
			int NumBytesInString = 0;
			OutValue = string.Empty;
			// A negative length is rejected, and OutValue stays empty.
			if (ReceiveInt32(ref NumBytesInString) && NumBytesInString >= 0)
			{
				// Grow the string buffer only as data actually arrives
				using (MemoryStream Received = new MemoryStream())
				{
					// Reads in chunks of at most 64 KiB, so a large claimed length does not
					// allocate up front. A length of 0 gives a zero-size chunk and a single no-op
					// read.
					byte[] Chunk = new byte[Math.Min(NumBytesInString, 65536)];
					int NumBytesLeft = NumBytesInString;
					do
					{
						int NumBytesThisChunk = Math.Min(NumBytesLeft, Chunk.Length);
						bRetVal = ReceiveBytes(Chunk, NumBytesThisChunk);
						if (bRetVal)
						{
							Received.Write(Chunk, 0, NumBytesThisChunk);
							NumBytesLeft -= NumBytesThisChunk;
						}
					}
					while (bRetVal && NumBytesLeft > 0);
					Bytes = Received.ToArray();
				}
				if (bRetVal)
				{
					OutValue = Encoding.UTF8.GetString(Bytes);
				}
			}
			return bRetVal;
		}

		/// <summary>
		/// Syncs a list of files
		/// </summary>
		/// <param name="TOC">
		/// The locations of files that will be synced
		/// </param>
		/// <param name="Connections">
		/// The targets that we are syncing with
		/// </param>
		/// <returns>
		/// False if a file could not be read in full or a send to any target failed
		/// </returns>
		public static bool SyncFiles(List<TOCInfo> TOC, SyncFileSocket[] Connections)
		{
			int NumBytesLeft;
			int NumBytesRead;
			FileStream ReadStream = null;
			Buffer WorkBuffer = null;
			bool bRetVal = true;
			// Don't do anything pointless
			if (Connections.Length == 0)
			{
				return bRetVal;
			}
			// Must run before any CalcCRC call, because the table is otherwise null.
			InitializeCRCTable();
			foreach (TOCInfo TOCEntry in TOC)
			{
				try
				{
					ReadStream = new FileStream(TOCEntry.FileName, FileMode.Open, FileAccess.Read);
					// The length is sent as 32 bits, so a file of 2 GiB or more fails here.
					NumBytesLeft = checked((int)ReadStream.Length);
					// The CRC starts at 0 for each file, so every file's checksum is independent.
					UInt32 CRC = 0;
					// Send the specified file information to the target
					foreach (SyncFileSocket Connection in Connections)
					{
						if (Connection.SendString("FILE") == false || Connection.SendString(TOCEntry.FileName) == false || Connection.SendInt32(NumBytesLeft) == false)
						{
							bRetVal = false;
						}
					}
					// If the file shrinks while being read, EOF stops the loop, fewer bytes are sent
					// than announced and the sync fails.
					while (NumBytesLeft > 0)
					{
						// A fresh pooled buffer is taken for each chunk, because earlier buffers
						// may still be in flight on async sends.
						WorkBuffer = mBufferPoolMgr.GetBuffer();
						NumBytesRead = ReadStream.Read(WorkBuffer.Array, WorkBuffer.Offset, WorkBuffer.Count);
						// Stop reading on EOF
						if (NumBytesRead == 0)
						{
							mBufferPoolMgr.ReturnBuffer(WorkBuffer);
							bRetVal = false;
							break;
						}
						NumBytesLeft -= NumBytesRead;
						CalcCRC(WorkBuffer, NumBytesRead, ref CRC);
						foreach (SyncFileSocket Connection in Connections)
						{
							// Update the number of references for this buffer by one
							// this ensures that we don't try to release it too early
							WorkBuffer.AddRef();
						}
						foreach (SyncFileSocket Connection in Connections)
						{
							if (Connection.SendBytesAsync(WorkBuffer, NumBytesRead) == false)
							{
								bRetVal = false;
							}
						}
					}
					foreach (SyncFileSocket Connection in Connections)
					{
						// The blocking send waits for the connection's async chunks, so the CRC
						// follows the data.
						if (Connection.SendUInt32(CRC) == false)
						{
							bRetVal = false;
						}
					}
				}
				catch (Exception)
				{
					// The file is skipped, and the sync is reported as failed
					bRetVal = false;
				}
				finally
				{
					if (ReadStream != null)
					{
						ReadStream.Close();
						ReadStream = null;
					}
				}
			}
			return bRetVal;
		}
	}
}
