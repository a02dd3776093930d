using System;
using System.Collections.Generic;

namespace ConsoleInterface
{
    public class BufferPool
    {
        private byte[] mBuffer;
        private Stack<Buffer> mBufferPool;

        public BufferPool()
        {
            // One 2 MiB backing array is carved into 0x800-byte (2048) slices, which gives 1024
            // buffers per pool.
            mBuffer = new byte[0x200000];

            mBufferPool = new Stack<Buffer>();
            for (int i = 0; i < 0x200000; i += 0x800)
            {
                ArraySegment<byte> Segment = new ArraySegment<byte>(mBuffer, i, 0x800);
                mBufferPool.Push(new Buffer(this, Segment));
            }
        }

        //  Try to get a buffer from the pool.
        //  TryGetBuffer will return true when a buffer is acquired.  Callers are responsible for calling ReturnBuffer
        //  after the buffer is done being asynchronously read or sent. After TryGetBuffer returns false the caller needs
        //  to get a buffer from another pool.
        public bool TryGetBuffer(ref Buffer OutBuffer)
        {
            bool Result = false;
            OutBuffer = null;
            // Pop and ReturnBuffer's Push run on different threads, so both take the same lock.
            lock (mBufferPool)
            {
                if (mBufferPool.Count > 0)
                {
                    OutBuffer = mBufferPool.Pop();
                    Result = true;
                }
            }
            return Result;
        }

        public void ReturnBuffer(Buffer Buf)
        {
            // A buffer is accepted only if it was carved from this pool's array. Anything else
            // throws.
            if (Buf.Array == mBuffer)
            {
                lock (mBufferPool)
                {
                    mBufferPool.Push(Buf);
                }
            }
            else
            {
                throw new ArgumentException("Buf");
            }
        }

        public bool OwnsBuffer(Buffer Buf)
        {
            // Ownership is decided by reference identity of the backing array.
            return Buf.Array == mBuffer;
        }
    }
}
