/*
 * Contract for carrying one call, given by method name and arguments, through to its result.
 */
namespace Daldevel.Ipc.Proxy
{
    public interface IRemoteProxyHandler
    {
        object InvokeMethod(string methodName, object[] args);
    }
}
