/*
 * Serves KeePass data to a remote caller as newline-separated text. GetItems lists every entry as
 * "uuid|path", a caller passes one of those hex uuids back to GetItemData to read that entry's
 * credentials, and SelectDatasource focuses or opens a database file. UI work is pushed onto the
 * main window with Invoke.
 */
using Daldevel.KeepassPlugin;
using KeePass.Plugins;
using KeePassLib;
using KeePassLib.Collections;
using KeePassLib.Security;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace VelvoFen
{
    public class RemoteDesktopManagerKeepassProxy : IRemoteDesktopManagerKeepassProxy
    {
        public IPluginHost Host { get; }

        public RemoteDesktopManagerKeepassProxy(IPluginHost host)
        {
            Host = host;
        }

        public string GetItemData(string data)
        {
            // A closed database yields an empty string here, while GetItems shows a message and
            // returns null.
            if (!Host.Database.IsOpen) return "";

            // The true argument makes the search include entries in all nested subgroups.
            var entries = Host.Database.RootGroup.GetEntries(true);

            StringBuilder sb = new StringBuilder();

            foreach (var item in entries)
            {
                // Entries are matched by the same hex uuid that GetItems emits, so callers must
                // pass that exact form.
                if (item.Uuid.ToHexString() == data)
                {
                    // The reply is user name, then password, then domain when present, one per
                    // line.
                    sb.AppendLine(item.Strings.GetSafe("UserName").ReadString());
                    sb.AppendLine(item.Strings.GetSafe("Password").ReadString());

                    var domain = item.Strings.GetSafe("Domain");
                    // With a null domain the search stops and only two lines are returned.
                    if (domain == null) break;
                    sb.AppendLine(domain.ReadString());
                    break;
                }
            }
            // If no uuid matches, the builder is still empty and "" is returned.
            return sb.ToString();
        }

        public string GetItems()
        {
            if (!Host.Database.IsOpen)
            {
                MessageBox.Show("You first need to open a database!", "Remote Desktop Manager");
                return null;
            }

            PwObjectList<PwEntry> entries = Host.Database.RootGroup.GetEntries(true);

            StringBuilder sb = new StringBuilder();

            foreach (PwEntry entry in entries)
            {
                // Example: group path "Root%%--%%Servers" and title "Web\01" become "Root\Servers"
                // and "Web@@||@@01", giving "uuid|Root\Servers\Web@@||@@01".
                sb.AppendLine(
                    entry.Uuid.ToHexString()
                    + "|"
                    + Combine(Normalize(entry.ParentGroup.GetFullPath("%%--%%", true)),
                              Normalize(entry.Strings.GetSafe("Title").ReadString())));
            }

            return sb.ToString();
        }

        public string SelectDatasource(string databaseID)
        { 
            // An already-open database is only brought to the front; otherwise it is opened from
            // the given path.
            if (!MakeActiveIfOpened(databaseID))
            {
                var connInfo = new KeePassLib.Serialization.IOConnectionInfo
                {
                    Path = databaseID
                };

                // Invoke runs the open on the main window's thread and waits for it to finish.
                Host.MainWindow.Invoke(new MethodInvoker(() =>
                {
                    Host.MainWindow.OpenDatabase(connInfo, null, true);
                }));
            }

            // The input is echoed back whatever happened above.
            return databaseID;
        }

        private bool MakeActiveIfOpened(string databasePath)
        {
            if (string.IsNullOrEmpty(databasePath))
                return false;

            foreach (var document in Host.MainWindow.DocumentManager.Documents)
            {
                // Documents with a locked file path set are skipped, so only unlocked databases
                // can match.
                if (document.LockedIoc == null || document.LockedIoc.Path.Length == 0)
                {
                    // Paths are compared trimmed and lower-cased, so "C:\A.kdbx " matches
                    // "c:\a.kdbx".
                    if (document.Database.IOConnectionInfo.Path.Trim().ToLower() == databasePath.Trim().ToLower())
                    {
                        Host.MainWindow.Invoke(new MethodInvoker(() =>
                        {
                            Host.MainWindow.MakeDocumentActive(document);
                        }));
                        return true;
                    }
                }
            }

            return false;
        }
        private static string Combine(string path, string entry)
        {
            if (string.IsNullOrEmpty(path))
                return entry;
            if (string.IsNullOrEmpty(entry))
                return path;

            // A trailing backslash is reused so the result never contains a doubled separator.
            return path.EndsWith(@"\")
                ? path + entry
                : path + @"\" + entry;
        }
        private static string Normalize(string value)
        {
            // Real backslashes are escaped first, then the group separator becomes a backslash;
            // reversing the order would escape the separators too.
            return string.IsNullOrEmpty(value)
                ? value
                : value.Replace(@"\", "@@||@@").Replace("%%--%%", @"\");
        }

    }
}
