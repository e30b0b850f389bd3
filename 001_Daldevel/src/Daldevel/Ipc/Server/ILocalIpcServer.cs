/*
 * Generic server interface with no members; NamedPipeIpcServer implements it.
 */
namespace Daldevel.Ipc.Server
{
    public interface ILocalIpcServer<T>
    {
    }
}
