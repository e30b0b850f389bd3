/*
 * Holds the pipe name that IpcServerFactory hands to the server.
 */
namespace Daldevel.Ipc.Server
{
    public class NamedPipeIpcServerOptions
    {
        public string PipeName { get; }

        public NamedPipeIpcServerOptions(string pipeName)
        {
            PipeName = pipeName;
        }
    }
}
