/*
 * Declares the three string-in, string-out calls that are exposed over IPC.
 */
using Daldevel.Ipc.Attributes;
using System;

namespace Daldevel.KeepassPlugin
{
    [GenerateProxy]
    public interface IRemoteDesktopManagerKeepassProxy
    {
        String GetItemData(String data);
        String GetItems();
        String SelectDatasource(String databaseID);
    }
}
