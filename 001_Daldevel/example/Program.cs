/*
 * Command-line client for the KeePass plug-in's pipe. It connects to the pipe for the current
 * user, makes one proxy call chosen by the first argument, and prints the result. It exits with 0
 * on success and with 2 on bad usage or an unknown command.
 */
using Daldevel.Ipc.Client;
using Daldevel.KeepassPlugin;
using Daldevel.Utils;
using System;

namespace Example
{
    /// <summary>
    /// The caller of the plug-in: Example.exe items | data &lt;uuid&gt; | select &lt;path&gt;
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Only "items" may come without a second argument. So "Example.exe items" passes this
            // check but "Example.exe data" does not. An unknown command that has an argument gets
            // past here and is refused in the switch.
            if (args.Length == 0 || (args[0] != "items" && args.Length < 2))
            {
                Console.Error.WriteLine("usage: Example.exe items | data <uuid> | select <path>");
                return 2;
            }

            // CreatePipeName appends the user name, so this reaches only a server started by the
            // same user.
            var name = NamedPipeUtils.CreatePipeName("RDM.KeepassCommunicator");
            // Connect waits up to 5000 ms for the server. Nothing here catches its exception, so
            // without a server Main ends with that exception rather than an exit code.
            using (var handler = new NamedPipeProxyHandler(name, 5000))
            {
                var proxy = new IRemoteDesktopManagerKeepassProxy__Implementation(handler);
                switch (args[0])
                {
                    case "items":
                        // Results of items and data are printed exactly as returned, with no
                        // newline added; only select's answer gets one.
                        Console.Write(proxy.GetItems());
                        break;
                    case "data":
                        Console.Write(proxy.GetItemData(args[1]));
                        break;
                    case "select":
                        Console.WriteLine(proxy.SelectDatasource(args[1]));
                        break;
                    default:
                        Console.Error.WriteLine("unknown command: " + args[0]);
                        return 2;
                }
            }
            return 0;
        }
    }
}
