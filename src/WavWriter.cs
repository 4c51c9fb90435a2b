/*
 * Records float sample buffers from a queue to a WAV file on a background thread. The constructor
 * opens the file and starts WriteWav, which reserves the header and converts each queued buffer to
 * 16-bit little-endian samples until Stop clears the recording flag and joins the thread. It then
 * seeks back and writes the real header for 2-channel 44100 Hz PCM. Status and errors go into a
 * bounded message queue that the caller drains with GetMessage.
 */
using UnityEngine;
using System;
using System.IO;
using System.Threading;

class WavWriter
{
    Thread thread;
    /// <summary>
    /// Set when a message did not fit; the next Log call that finds room first enqueues a notice.
    /// </summary>
    volatile bool messagesDropped;
    volatile bool recording = true;
    LocklessQueue<string> messages = new LocklessQueue<string>(1024);

    public WavWriter(string filename, LocklessQueue<float[]> input)
    {
        var output = File.Open(filename, FileMode.Create);
        Log(string.Format("openned '{0}'", filename));

        thread = new Thread(() => WriteWav(output, input));
        thread.Start();
    }

    public string GetMessage()
    {
        if (messages.ReadAvailable > 0)
            return messages.Dequeue();
        else
            return null;
    }

    public void Stop()
    {
        recording = false;
        thread.Join();
    }

    void Log(string message)
    {
        // The notice goes in first, so the reader sees where the gap was.
        if (messagesDropped && messages.WriteAvailable > 0)
        {
            messages.Enqueue("(some messages dropped)");
            messagesDropped = false;
        }

        if (!messagesDropped && messages.WriteAvailable > 0)
            messages.Enqueue(message);
        else
            messagesDropped = true;
    }

    void WriteId(Stream output, string id)
    {
        foreach (char c in id)
            output.WriteByte((byte)c);
    }

    void WriteShort(Stream output, short val)
    {
        output.WriteByte((byte)(val & 0xFF));
        output.WriteByte((byte)((val >> 8) & 0xFF));
    }

    void WriteInt(Stream output, int val)
    {
        output.WriteByte((byte)(val & 0xFF));
        output.WriteByte((byte)((val >> 8) & 0xFF));
        output.WriteByte((byte)((val >> 16) & 0xFF));
        output.WriteByte((byte)((val >> 24) & 0xFF));
    }

    void WriteWav(Stream output, LocklessQueue<float[]> input)
    {
        long length = 0;

        try
        {
            // Zeroed placeholder for the 44-byte header, since the sizes are unknown until the
            // end.
            output.Write(new byte[44], 0, 44);
            Log(string.Format("wrote dummy header\n"));

            // The flag is read before each pass, so the pass after Stop still writes what was queued before it.
            for (bool more = true; more; Thread.Sleep(1))
            {
                more = recording;
                while (input.ReadAvailable > 0)
                {
                    // The input queue is full at the moment of reading, so the producer may have
                    // failed to add buffers.
                    if (input.WriteAvailable == 0)
                        Log("possible buffer overrun\n");

                    float[] data = input.Dequeue();
                    var buffer = new byte[data.Length * sizeof(short)];

                    for (int i = 0; i < data.Length; ++i)
                    {
                        // Maps [-1, 1] onto [-32768, 32767]: x = 0 gives round(32767.5) = 32768
                        // (Mathf.Round rounds halves to even) minus 32768 = 0, x = 1 gives 32767
                        // and x = -1 gives -32768; out-of-range input is clamped.
                        short value = (short)(Mathf.Clamp(Mathf.Round((data[i] + 1.0f) / 2.0f * ushort.MaxValue) - short.MaxValue - 1, short.MinValue, short.MaxValue));
                        buffer[i * 2] = (byte)(value & 0xFF);
                        buffer[i * 2 + 1] = (byte)((value >> 8) & 0xFF);
                    }

                    output.Write(buffer, 0, buffer.Length);
                    length += buffer.Length;
                    
                    // The RIFF size field is 32-bit, so data stops at the point where 36 + length
                    // still fits in a uint, and clearing the flag ends the loop.
                    if (length >= uint.MaxValue - 36)
                    {
                        recording = false;
                        length = uint.MaxValue - 36;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Log("error: " + ex.Message + ex.StackTrace);
        }

        try
        {
            Log(string.Format("writing real header\n"));
            output.Position = 0;
            // The RIFF size covers everything after its own 8 bytes: 36 bytes of header plus the
            // data.
            WriteId(output, "RIFF"); WriteInt(output, (int)(36 + length));
            WriteId(output, "WAVE");
            WriteId(output, "fmt "); WriteInt(output, 16);
            // Format 1 is PCM, with 2 channels at 44100 Hz; the byte rate is 176400 = 44100 × 2
            // channels × 2 bytes, the block align is 4 and there are 16 bits per sample.
            WriteShort(output, 1); WriteShort(output, 2); WriteInt(output, 44100); WriteInt(output, 176400); WriteShort(output, 4); WriteShort(output, 16);
            WriteId(output, "data"); WriteInt(output, (int)length);
            Log(string.Format("done\n"));
        }
        catch (Exception ex)
        {
            Log("error: " + ex.Message + ex.StackTrace);
        }

        // Runs after both try blocks, so the file is closed even if writing failed.
        output.Close();
    }
}
