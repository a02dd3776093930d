using System;
using System.Windows.Forms;
using System.Windows;
using System.Net.Sockets;

namespace ConsoleInterface
{
	/// <summary>
	/// One file entry for the TOC and sync list. Size, CompressedSize and StartSector are 32-bit,
	/// so sizes and offsets above int.MaxValue do not fit.
	/// </summary>
	public class TOCInfo
	{
		public string FileName;

		public string CRC;

		public DateTime LastWriteTime;

		public int Size;

		public int CompressedSize;

		public int StartSector;

		public bool bIsForSync;

		public bool bIsForTOC;

		/// <summary>
		/// Constructs an entry in the TOC that includes all information required to write out the toc information
		/// </summary>
		/// <param name="InFileName">
		/// Full file path name that is stored
		/// </param>
		/// <param name="Hash">
		/// Checksum for the file for syncing purposes
		/// </param>
		/// <param name="LastWrite">
		/// Last time the file was written
		/// </param>
		/// <param name="SizeInBytes">
		/// Size of the file in bytes
		/// </param>
		/// <param name="CompressedSizeInBytes">
		/// Compressed size of the file in bytes
		/// </param>
		/// <param name="StartingSector">
		/// 32 bit offset, should amount to a few hundred MB's
		/// </param>
		/// <param name="bIsForSync">
		/// Whether this should be synced between cooker and game
		/// </param>
		/// <param name="ForTOC">
		/// Whether this should take up space in the TOC or be ignored by DVD checks
		/// </param>
		public TOCInfo(string InFileName, string Hash, DateTime LastWrite, int SizeInBytes, int CompressedSizeInBytes, int StartingSector, bool bIsForSync, bool ForTOC)
		{
			FileName = InFileName;
			CRC = Hash;
			LastWriteTime = LastWrite;
			Size = SizeInBytes;
			CompressedSize = CompressedSizeInBytes;
			StartSector = StartingSector;
			// The parameter shares the field's name, so "this." is required or the field would
			// stay false.
			this.bIsForSync = bIsForSync;
			bIsForTOC = ForTOC;
		}
	}
}
