/*
 * Client half of the pipe protocol. The constructor connects once. Each InvokeMethod writes one
 * call, then blocks until it has read one reply, so replies are matched to calls only by their
 * order. Dispose closes the pipe that every later call would use.
 */
using Daldevel.Ipc.Proxy;
using System;
using System.IO;
using System.IO.Pipes;

namespace Daldevel.Ipc.Client
{
    /// <summary>
    /// Sends each call over the pipe of a <c>Daldevel.Ipc.Server</c> server and returns its result.
    /// </summary>
    public class NamedPipeProxyHandler : IRemoteProxyHandler, IDisposable
    {
        private readonly NamedPipeClientStream pipe;
        private readonly BinaryReader reader;
        private readonly BinaryWriter writer;

        public NamedPipeProxyHandler(string pipeName, int timeoutMilliseconds)
        {
            pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
            // Connect throws TimeoutException if no server accepts within the timeout; in that
            // case the constructor fails and no handler exists to dispose.
            pipe.Connect(timeoutMilliseconds);
            reader = new BinaryReader(pipe);
            writer = new BinaryWriter(pipe);
        }

        public object InvokeMethod(string methodName, object[] args)
        {
            // A null args array is sent as a call with a count of zero.
            args = args ?? new object[0];
            writer.Write(methodName);
            writer.Write(args.Length);
            foreach (var arg in args)
            {
                // Each argument must be a string or null; an argument of any other type makes this
                // cast throw.
                PipeWire.WriteString(writer, (string)arg);
            }
            writer.Flush();

            // A false flag means the server caught an exception, and its message is rethrown here
            // as InvalidOperationException. A true flag is followed by the result as a nullable
            // string, so a null result comes back as null.
            if (!reader.ReadBoolean())
            {
                throw new InvalidOperationException(reader.ReadString());
            }
            return PipeWire.ReadString(reader);
        }

        public void Dispose()
        {
            pipe.Dispose();
        }
    }
}
