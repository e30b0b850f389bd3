/*
 * Client-side proxy that turns each interface call into a named remote invocation. Arguments are
 * packed into an object array, handed to the stored handler together with the method name as a
 * string, and the handler's reply is converted back to a string.
 */
using Daldevel.Ipc.Attributes;
using Daldevel.Ipc.Proxy;
using System;

namespace Daldevel.KeepassPlugin
{
    [ProxyImplementation(typeof(IRemoteDesktopManagerKeepassProxy))]
    public class IRemoteDesktopManagerKeepassProxy__Implementation : IRemoteDesktopManagerKeepassProxy
    {
        private readonly IRemoteProxyHandler proxyHandler;

        public IRemoteDesktopManagerKeepassProxy__Implementation(IRemoteProxyHandler proxyHandler)
        {
            this.proxyHandler = proxyHandler;
        }

        public String GetItemData(String data)
        {
            object[] __args = new object[] {
                data
            };
            return ProxyTypeConverter.ConvertType<String>(this.proxyHandler.InvokeMethod("GetItemData", __args));
        }

        public String GetItems()
        {
            // With no parameters, null is passed instead of an empty argument array.
            return ProxyTypeConverter.ConvertType<String>(this.proxyHandler.InvokeMethod("GetItems", null));
        }

        public String SelectDatasource(String databaseID)
        {
            object[] __args = new object[] {
                databaseID
            };
            return ProxyTypeConverter.ConvertType<String>(this.proxyHandler.InvokeMethod("SelectDatasource", __args));
        }
    }
}
