/*
 * Wraps one fixed slice of a pool's shared byte array and exposes its array, offset, length and
 * indexed reads. It converts implicitly to ArraySegment<byte> so it can be handed straight to
 * async read and write calls. A reference count is kept with atomic increments and decrements, and
 * callers decide from the returned values when the buffer goes back to its pool.
 */
using System;
using System.Threading;

namespace ConsoleInterface
{
    /// <summary>
    /// Represents a buffer used for async reading and writing to a console.
    /// </summary>
    public class Buffer
    {
        private BufferPool mOwner;
        private ArraySegment<byte> mBuffer;
        /// <summary>
        /// Starts at zero. AddRef and Release return the value after the atomic change, so a caller
        /// that gets 0 from Release held the last reference.
        /// </summary>
        private int mRefCount;

        internal Buffer(BufferPool Owner, ArraySegment<byte> Buf)
        {
            // The owner must be given, but the segment is stored exactly as passed.
            if (Owner == null) { throw new ArgumentNullException("Owner"); }
            mOwner = Owner;
            mBuffer = Buf;
        }

        public byte[] Array
        {
            get
            {
                return mBuffer.Array;
            }
        }

        public int Offset
        {
            get
            {
                return mBuffer.Offset;
            }
        }

        public int Count
        {
            get
            {
                return mBuffer.Count;
            }
        }

        public byte this[int Index]
        {
            get
            {
                // Index is relative to the slice, so index 3 on a slice at offset 0x800 reads
                // Array[0x803].
                return mBuffer.Array[Index + mBuffer.Offset];
            }
        }

        public static implicit operator ArraySegment<byte>(Buffer Buf)
        {
            return Buf.mBuffer;
        }
        public int AddRef()
        {
            return Interlocked.Increment(ref mRefCount);
        }

        public int Release()
        {
            return Interlocked.Decrement(ref mRefCount);
        }
    }
}
