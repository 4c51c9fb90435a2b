/*
 * Ring buffer without locks that relies on only one thread enqueuing and only one thread
 * dequeuing. Each side moves only its own index, and a memory barrier orders the slot access
 * before the index update that publishes it. The size must be a power of two so that indices wrap
 * with a mask.
 */
using System;
using System.Threading;

public class LocklessQueue<T> where T : class
{
    private int bufferSize;
    private int bufferMask;
    private T[] buffer;

    private int readIndex;
    private int writeIndex;

    public LocklessQueue(int size)
    {
        // size & (size - 1) clears the lowest set bit, so it is zero for powers of two. For
        // example, 8 & 7 = 0 but 6 & 5 = 4.
        if ((size & size - 1) != 0)
            throw new ArgumentOutOfRangeException("LocklessQueue length must be a power of two");

        bufferSize = size;
        bufferMask = bufferSize - 1;
        buffer = new T[bufferSize];

        readIndex = 0;
        writeIndex = 0;
    }

    public int ReadAvailable
    {
        get
        {
            Thread.MemoryBarrier();
            // Masking keeps the difference in range after the indices wrap. For example, with size
            // 8, write 1 and read 6 give (1 - 6) & 7 = 3.
            return (writeIndex - readIndex) & bufferMask;
        }
    }

    public int WriteAvailable
    {
        get
        {
            // One slot always stays empty so that a full queue can be told apart from an empty
            // one; a queue of size 8 holds at most 7 items.
            return (bufferSize - 1 - ReadAvailable);
        }
    }

    public void Enqueue(T val)
    {
        if (WriteAvailable == 0)
            throw new InvalidOperationException("Enqueuing to full LocklessQueue");

        buffer[writeIndex] = val;
        Thread.MemoryBarrier();
        writeIndex = (writeIndex + 1) & bufferMask;
    }

    public T Dequeue()
    {
        if (ReadAvailable == 0)
            throw new InvalidOperationException("Dequeuing from empty LocklessQueue");

        T toReturn = buffer[readIndex];
        Thread.MemoryBarrier();
        readIndex = (readIndex + 1) & bufferMask;

        return toReturn;
    }
}
