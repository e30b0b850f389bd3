/*
 * KeePass plugin entry point that wraps the host in the proxy implementation and publishes it
 * through a local-only named-pipe IPC server.
 */
using Daldevel.Ipc.Server;
using Daldevel.KeepassPlugin;
using Daldevel.Utils;
using KeePass.Plugins;

namespace VelvoFen
{
    public class VelvoFenExt : Plugin
    {
        private ILocalIpcServer<IRemoteDesktopManagerKeepassProxy> server;

        /// <summary>
        /// See <c>Plugin.Initialize</c>.
        /// </summary>
        /// <returns>See <c>Plugin.Initialize</c>.</returns>
        public override bool Initialize(IPluginHost host)
        {
            // Returning false tells KeePass not to load the plugin.
            if (host == null) { return false; }

            var obj = new RemoteDesktopManagerKeepassProxy(host);

            var name = NamedPipeUtils.CreatePipeName("RDM.KeepassCommunicator");

            server = IpcServerFactory.CreateLocalOnly<IRemoteDesktopManagerKeepassProxy>(obj, new NamedPipeIpcServerOptions(name));

            // Loading succeeds only if the factory returned a server.
            return server != null;
        }

        public override void Terminate()
        {
            // Only the field is cleared here.
            server = null;
        }

    }
}
