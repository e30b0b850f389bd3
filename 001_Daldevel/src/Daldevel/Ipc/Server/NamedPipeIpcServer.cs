/*
 * Server half of the pipe protocol. The constructor creates the first pipe instance and starts a
 * background thread. The thread loops without end: it waits for a client, answers that client's
 * calls in order by reflection on T's public methods, then replaces the pipe once the client
 * leaves. With a limit of one instance, only one client is connected at a time, and the background
 * thread does not keep the process alive.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;

namespace Daldevel.Ipc.Server
{
    /// <summary>
    /// Serves the calls of one client after another on a background thread.
    /// </summary>
    internal class NamedPipeIpcServer<T> : ILocalIpcServer<T>
    {
        private readonly T target;
        private readonly string pipeName;

        public NamedPipeIpcServer(T target, string pipeName)
        {
            this.target = target;
            this.pipeName = pipeName;

            // Because the first instance is created here, an error in creating it throws from the
            // constructor rather than on the thread.
            var pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1);
            new Thread(() => Run(pipe)) { IsBackground = true, Name = pipeName }.Start();
        }

        private void Run(NamedPipeServerStream pipe)
        {
            while (true)
            {
                // The instance is disposed however the wait or Serve ends; only IOException is
                // caught here.
                using (pipe)
                {
                    try
                    {
                        pipe.WaitForConnection();
                        Serve(new BinaryReader(pipe), new BinaryWriter(pipe));
                    }
                    catch (IOException)
                    {
                        // The client left (EndOfStreamException is one).
                    }
                }
                // A disposed stream cannot take another connection, so each new client needs a
                // fresh instance.
                pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1);
            }
        }

        private void Serve(BinaryReader reader, BinaryWriter writer)
        {
            while (true)
            {
                var methodName = reader.ReadString();
                // Arguments are read as nullable strings, in the same form the client writes them.
                var args = new object[reader.ReadInt32()];
                for (int i = 0; i < args.Length; i++)
                {
                    args[i] = PipeWire.ReadString(reader);
                }

                try
                {
                    // Methods are looked up by name alone. A missing name, an overloaded name or a
                    // wrong argument count all throw inside the try, and each goes back to the
                    // client as an error reply.
                    var method = typeof(T).GetMethod(methodName) ?? throw new MissingMethodException(typeof(T).Name, methodName);
                    // The result is cast to string. A void method gives null, and any other return
                    // type fails this cast and is reported like any other error.
                    var result = (string)method.Invoke(target, args);
                    writer.Write(true);
                    PipeWire.WriteString(writer, result);
                }
                catch (Exception ex)
                {
                    writer.Write(false);
                    // Invoke wraps the target's own exception in TargetInvocationException, so the
                    // inner message is sent instead, and the client sees the target's text.
                    writer.Write((ex is TargetInvocationException ? ex.InnerException : ex).Message);
                }
                // Flushing after each reply lets the client's blocking read complete before its
                // next call.
                writer.Flush();
            }
        }
    }
}
