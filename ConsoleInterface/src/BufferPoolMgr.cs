/*
 * Hands out buffers from a growing list of pools. GetBuffer tries each pool in list order and adds
 * a new pool when every existing one is empty, so a request never waits or fails for lack of
 * space. ReturnBuffer finds the pool whose array the buffer slices and pushes it back there. One
 * lock on the list covers both paths, and each pool takes its own lock inside it.
 */
using System;
using System.Collections.Generic;

namespace ConsoleInterface
{
    public class BufferPoolMgr
    {
        private List<BufferPool> mBufferPools = new List<BufferPool>();

        public BufferPoolMgr()
        {
            mBufferPools.Add(new BufferPool());
        }

        public Buffer GetBuffer()
        {
            Buffer Ret = null;
            bool GotBuffer = false;
            lock (mBufferPools)
            {
                for (int i = 0; i < mBufferPools.Count; i++)
                {
                    // TryGetBuffer resets Ret to null when it fails, so Ret is non-null here only
                    // after a pool actually supplied a buffer.
                    if (mBufferPools[i].TryGetBuffer(ref Ret))
                    {
                        GotBuffer = true;
                        break;
                    }
                }

                if (!GotBuffer)
                {
                    //  None of the shared pools could service this request, allocate a new pool
                    BufferPool Pool = new BufferPool();
                    mBufferPools.Add(Pool);
                    // A new pool starts full, so this call always succeeds. Pools are never
                    // removed, so the list only grows.
                    Pool.TryGetBuffer(ref Ret);
                }
            }

            return Ret;
        }

        public void ReturnBuffer(Buffer Buf)
        {
            lock (mBufferPools)
            {
                // A buffer that no pool owns falls through the loop and is ignored here, whereas
                // BufferPool.ReturnBuffer itself throws for such a buffer.
                for(int i = 0; i < mBufferPools.Count; i++)
                {
                    if(mBufferPools[i].OwnsBuffer(Buf))
                    {
                        mBufferPools[i].ReturnBuffer(Buf);
                        break;
                    }
                }
            }
        }
    }
}
