/*
 * Streams float sample buffers from a queue to the native Encoder library on a background thread
 * to produce the named file. The constructor initializes the encoder and begins the file before
 * starting WriteWebm. WriteWebm passes each buffer to the encoder until Stop clears the recording
 * flag and joins the thread, then ends and uninitializes the encoder on that thread. Log messages
 * go into a bounded queue that the caller drains with GetMessage.
 */
using UnityEngine;
using System;
using System.Threading;
using System.Text;
using System.Runtime.InteropServices;

class WebmWriter
{
    delegate void log_callback(string message);
    [DllImport("Encoder")] private static extern void encoder_set_log_callback(log_callback callback);
    [DllImport("Encoder")] private static extern void encoder_init();
    [DllImport("Encoder")] private static extern void encoder_uninit();
    [DllImport("Encoder")] private static extern void encoder_begin(string filename);
    [DllImport("Encoder")] private static extern void encoder_add_audio_samples(int frames, IntPtr buffer);
    [DllImport("Encoder")] private static extern void encoder_end();

    Thread thread;
    volatile bool messagesDropped;
    volatile bool recording = true;
    LocklessQueue<string> messages = new LocklessQueue<string>(1024);

    public WebmWriter(string filename, LocklessQueue<float[]> input)
    {
        Log(string.Format("writing '{0}'", filename));
        encoder_init();
        encoder_begin(filename);

        thread = new Thread(() => WriteWebm(input));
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
        Log("encoding ended");
        recording = false;
        thread.Join();
    }

    void Log(string message)
    {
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

    void WriteWebm(LocklessQueue<float[]> input)
    {
        try
        {
            // The loop exits once it sees the flag cleared, so buffers still queued at that moment
            // are not passed to the encoder.
            while (recording)
            {
                while (input.ReadAvailable > 0)
                {
                    if (input.WriteAvailable == 0)
                        Log("possible buffer overrun\n");

                    float[] data = input.Dequeue();
                    // Pinning stops the garbage collector from moving the array while native code
                    // reads it through the pointer; the finally block frees it even if the call
                    // throws.
                    var pinnedBuffer = GCHandle.Alloc(data, GCHandleType.Pinned);

                    try
                    {
                        // The frame count is half the float count, so each buffer holds
                        // interleaved samples for two channels.
                        encoder_add_audio_samples(data.Length / 2, pinnedBuffer.AddrOfPinnedObject());
                    }
                    finally
                    {
                        pinnedBuffer.Free();
                    }
                }

                Thread.Sleep(1);
            }
        }
        catch (Exception ex)
        {
            Log("error: " + ex.Message + ex.StackTrace);
        }

        // Runs after the loop ends or after an error, so the encoder always finishes the file and
        // shuts down.
        encoder_end();
        encoder_uninit();
    }
}
