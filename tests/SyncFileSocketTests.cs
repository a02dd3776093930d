/*
 * Tests SyncFileSocket against a TcpListener that plays the target's side, checking the stream
 * SyncFiles writes, ReceiveString's framing, a Connect with nobody listening and the buffer pools.
 * Read, ReadString and CRC32 rebuild on the listener's side what should be on the wire:
 * length-prefixed UTF-8 strings, raw bytes and a 32-bit CRC.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ConsoleInterface;
using Xunit;
using Buffer = ConsoleInterface.Buffer;

/// <summary>
/// A TcpListener on 127.0.0.1:21408, SyncFileSocket's port, is the target's side.
/// </summary>
public class SyncFileSocketTests
{
	static TOCSettings Settings(List<string> Messages)
	{
		// Each message is logged as its color's name, a colon and the text, so tests can check for
		// a Red prefix.
		return new TOCSettings(delegate(object Sender, OutputEventArgs E) { Messages.Add(E.TextColor.Name + ": " + E.Message); });
	}

	/// <summary>
	/// Loops because one Stream.Read may return fewer bytes than asked; a 0 means the peer closed
	/// early and fails the test.
	/// </summary>
	static byte[] Read(Stream Stream, int Count)
	{
		byte[] Bytes = new byte[Count];
		for (int Offset = 0; Offset < Count; )
		{
			int Read = Stream.Read(Bytes, Offset, Count - Offset);
			Assert.NotEqual(0, Read);
			Offset += Read;
		}
		return Bytes;
	}

	static string ReadString(Stream Stream)
	{
		// A string is a 4-byte length in the machine's byte order followed by that many UTF-8
		// bytes.
		return Encoding.UTF8.GetString(Read(Stream, BitConverter.ToInt32(Read(Stream, 4), 0)));
	}

	/// <summary>CRC-32 bit by bit: polynomial 0x04C11DB7, most significant bit first, inverted in and out.</summary>
	static uint CRC32(byte[] Bytes)
	{
		uint CRC = 0xFFFFFFFF;
		foreach (byte Byte in Bytes)
		{
			CRC ^= (uint)Byte << 24;
			for (int Bit = 0; Bit < 8; ++Bit)
			{
				CRC = (CRC & 0x80000000) != 0 ? (CRC << 1) ^ 0x04C11DB7 : CRC << 1;
			}
		}
		return ~CRC;
	}

	[Fact]
	public void SyncFilesSendsHeaderDataAndCRCInOrder()
	{
		// A fixed seed makes the file contents the same on every run.
		Random Random = new Random(5);
		List<TOCInfo> TOC = new List<TOCInfo>();
		List<byte[]> Contents = new List<byte[]>();
		// Sizes of zero, a million and half a million bytes cover an empty file as well as large
		// ones.
		foreach (int Size in new[] { 0, 1000000, 500000 })
		{
			byte[] Content = new byte[Size];
			Random.NextBytes(Content);
			string FileName = Path.GetTempFileName();
			File.WriteAllBytes(FileName, Content);
			Contents.Add(Content);
			TOC.Add(new TOCInfo(FileName, "0", DateTime.UtcNow, Size, 0, 0, true, true));
		}

		TcpListener Listener = new TcpListener(IPAddress.Loopback, 21408);
		Listener.Start();
		try
		{
			// Two connections, each with its own stream read in full while SyncFiles sends
			SyncFileSocket[] Connections = { new SyncFileSocket(), new SyncFileSocket() };
			TcpClient[] Targets = new TcpClient[Connections.Length];
			for (int Index = 0; Index < Connections.Length; ++Index)
			{
				// Each Connect is followed by its AcceptTcpClient before the next, so Targets
				// lines up with Connections index by index.
				Assert.True(Connections[Index].Connect("127.0.0.1", Settings(new List<string>())));
				Targets[Index] = Listener.AcceptTcpClient();
			}
			// The readers start before SyncFiles so both sockets are drained while it writes;
			// unread, large files could fill the socket buffers and block the send.
			Task[] Readers = Targets.Select(Target => Task.Run(() =>
			{
				using (Target)
				{
					Stream Stream = Target.GetStream();
					// A ten-second read timeout makes a short stream fail its task instead of
					// hanging.
					Stream.ReadTimeout = 10000;
					for (int Index = 0; Index < TOC.Count; ++Index)
					{
						// Per file, in TOC order: the string FILE, the file name, a 4-byte length,
						// the content, then its CRC-32.
						Assert.Equal("FILE", ReadString(Stream));
						Assert.Equal(TOC[Index].FileName, ReadString(Stream));
						Assert.Equal(Contents[Index].Length, BitConverter.ToInt32(Read(Stream, 4), 0));
						Assert.Equal(Contents[Index], Read(Stream, Contents[Index].Length));
						Assert.Equal(CRC32(Contents[Index]), BitConverter.ToUInt32(Read(Stream, 4), 0));
					}
				}
			})).ToArray();
			Assert.True(SyncFileSocket.SyncFiles(TOC, Connections));
			// WaitAll rethrows, inside an AggregateException, any assert that failed in a reader.
			Task.WaitAll(Readers);

			// A file that can't be read fails the sync
			Assert.False(SyncFileSocket.SyncFiles(new List<TOCInfo> { new TOCInfo(TOC[0].FileName + ".missing", "0", DateTime.UtcNow, 0, 0, 0, true, true) }, Connections));
		}
		finally
		{
			Listener.Stop();
			// The temp files go even when an assert failed; the missing-file entry was never made,
			// so it isn't in TOC.
			TOC.ForEach(Entry => File.Delete(Entry.FileName));
		}
	}

	[Fact]
	public void ReceiveStringGivesBackTheStringAsSent()
	{
		TcpListener Listener = new TcpListener(IPAddress.Loopback, 21408);
		Listener.Start();
		try
		{
			SyncFileSocket Connection = new SyncFileSocket();
			Assert.True(Connection.Connect("127.0.0.1", Settings(new List<string>())));
			using (TcpClient Peer = Listener.AcceptTcpClient())
			{
				// The ü takes two bytes in UTF-8, so the length sent is 7 against 6 characters,
				// checking that the prefix counts bytes.
				byte[] Bytes = Encoding.UTF8.GetBytes("FILE ü");
				Peer.GetStream().Write(BitConverter.GetBytes(Bytes.Length), 0, 4);
				Peer.GetStream().Write(Bytes, 0, Bytes.Length);

				string Received = null;
				Assert.True(Connection.ReceiveString(ref Received));
				Assert.Equal("FILE ü", Received);
			}
		}
		finally
		{
			Listener.Stop();
		}
	}

	[Fact]
	public void ConnectWithNobodyListeningFailsInRed()
	{
		List<string> Messages = new List<string>();

		// Nothing listens on the port in this test, so Connect fails and logs one message, in red.
		Assert.False(new SyncFileSocket().Connect("127.0.0.1", Settings(Messages)));
		Assert.StartsWith("Red: ", Messages.Single());
	}

	[Fact]
	public void BufferPoolsHandOutTheirOwnBuffers()
	{
		BufferPoolMgr Manager = new BufferPoolMgr();
		// Of 1025 buffers, the first 1024 share one array and the 1025th starts another, that one
		// spanning 2048 bytes.
		List<Buffer> Buffers = Enumerable.Range(0, 1025).Select(Index => Manager.GetBuffer()).ToList();
		Assert.Single(Buffers.Take(1024).Select(Buf => Buf.Array).Distinct());
		Assert.NotSame(Buffers[0].Array, Buffers[1024].Array);
		Assert.Equal(2048, Buffers[1024].Count);

		BufferPool Other = new BufferPool();
		Buffer Foreign = null;
		Assert.True(Other.TryGetBuffer(ref Foreign));
		// A pool rejects, with ArgumentException, a buffer that another pool handed out.
		Assert.Throws<ArgumentException>(() => new BufferPool().ReturnBuffer(Foreign));

		// The manager takes the foreign buffer without throwing, yet hands back the last one
		// returned, Buffers[5], first, and the next GetBuffer isn't the foreign one.
		Manager.ReturnBuffer(Foreign);
		Manager.ReturnBuffer(Buffers[5]);
		Assert.Same(Buffers[5], Manager.GetBuffer());
		Assert.NotSame(Foreign, Manager.GetBuffer());
	}
}
