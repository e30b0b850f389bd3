/*
 * Starts a named-pipe server for obj on the pipe name held in options, and returns it at once.
 */
namespace Daldevel.Ipc.Server
{
    public static class IpcServerFactory
    {
        public static ILocalIpcServer<T> CreateLocalOnly<T>(T obj, NamedPipeIpcServerOptions options)
        {
            return new NamedPipeIpcServer<T>(obj, options.PipeName);
        }
    }
}
