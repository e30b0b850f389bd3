/*
 * Tests for the KeePass plug-in. One test checks Initialize with a null host. The other is an
 * end-to-end test: it copies KeePass and the plug-in into a temporary directory, writes a small
 * database, starts KeePass under mono on that file, and queries it over the pipe through the same
 * handler and proxy the example uses. Polling, a one-minute bound on each call, and a finally
 * block that kills KeePass and deletes the directory stop a hung or failed run from blocking the
 * suite or leaving files behind.
 */
using Daldevel.Ipc.Client;
using Daldevel.KeepassPlugin;
using Daldevel.Utils;
using KeePassLib;
using KeePassLib.Keys;
using KeePassLib.Security;
using KeePassLib.Serialization;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace VelvoFen.Tests
{
    public class VelvoFenTests
    {
        [Fact]
        public void InitializeWithoutHostGivesFalse()
        {
            // A null host must make Initialize return false rather than throw.
            Assert.False(new VelvoFenExt().Initialize(null));
        }

        /// <summary>
        /// Runs a copy of KeePass with the plug-in on the display of DISPLAY (xvfb-run) and calls it as the caller does.
        /// </summary>
        [Fact]
        public void KeePassServesItsDatabaseOverThePipe()
        {
            // The GUID in "N" form is 32 hex digits, so each run gets its own directory.
            var dir = Path.Combine(Path.GetTempPath(), "velvofen-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Plugins"));
            foreach (var file in Directory.GetFiles("/usr/lib/keepass2"))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            // KeePass loads plug-ins from its Plugins folder; the test assembly's reference to
            // VelvoFenExt locates the plug-in file copied there.
            File.Copy(typeof(VelvoFenExt).Assembly.Location, Path.Combine(dir, "Plugins", "VelvoFen.dll"));

            var path = Path.Combine(dir, "test.kdbx");
            var key = new CompositeKey();
            key.AddUserKey(new KcpPassword("master"));
            var db = new PwDatabase();
            // The database is keyed with the password "master", the same one passed to KeePass
            // through -pw below.
            db.New(IOConnectionInfo.FromPath(path), key);
            db.RootGroup.Name = "Root";
            var web = new PwGroup(true, true, "Web", PwIcon.Folder);
            var servers = new PwGroup(true, true, "Servers", PwIcon.Folder);
            db.RootGroup.AddGroup(servers, true);
            servers.AddGroup(web, true);
            // The tree is Root, then Servers, then Web, with Site in Web and Mail directly in
            // Root; the expected item paths below follow it.
            var site = AddEntry(web, "Site", "alice", "s3cret");
            site.Strings.Set("Domain", new ProtectedString(false, "CORP"));
            var mail = AddEntry(db.RootGroup, "Mail", "bob", "pw");
            db.Save(null);
            db.Close();

            // Paths are quoted so a temporary directory containing spaces still reaches KeePass as
            // single arguments.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "KeePass.exe") + "\" \"" + path + "\" -pw:master")
            {
                UseShellExecute = false
            };
            start.EnvironmentVariables["HOME"] = dir;
            // With XDG_CONFIG_HOME removed, the XDG default of $HOME/.config applies, so KeePass's
            // configuration also falls under the temporary HOME.
            start.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            var keepass = Process.Start(start);
            NamedPipeProxyHandler handler = null;
            try
            {
                var name = NamedPipeUtils.CreatePipeName("RDM.KeepassCommunicator");
                // Allows up to a minute for KeePass to start and create the pipe.
                handler = new NamedPipeProxyHandler(name, 60000);
                var proxy = new IRemoteDesktopManagerKeepassProxy__Implementation(handler);
                var nl = Environment.NewLine;
                // Site's expected data is the user name, the password and its Domain string, each
                // followed by the newline.
                var siteData = "alice" + nl + "s3cret" + nl + "CORP" + nl;

                // Until KeePass has opened the file, the server throws and the caller gets the message.
                // While KeePass loads it, the entry is not there yet, and GetItems would show its box,
                // so wait for the last entry the file holds, then for the rest of the load.
                var deadline = DateTime.UtcNow.AddSeconds(60);
                string found = null;
                // Polls every 500 ms until the site's data matches or 60 seconds pass.
                // InvalidOperationException is how the handler surfaces a server error, so it only
                // means "not ready yet". If nothing ever matched, the assertion below shows the
                // last value, which may be null.
                while (found != siteData && DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(500);
                    try
                    {
                        found = Within("GetItemData", () => proxy.GetItemData(site.Uuid.ToHexString()));
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
                Assert.Equal(siteData, found);
                Thread.Sleep(2000);

                // RemoveEmptyEntries drops the empty piece after the final newline. Each remaining
                // line is the entry's hex UUID, a bar, and its group path joined with backslashes.
                var items = Within("GetItems", () => proxy.GetItems()).Split(new[] { nl }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(2, items.Length);
                Assert.Contains(site.Uuid.ToHexString() + @"|Root\Servers\Web\Site", items);
                Assert.Contains(mail.Uuid.ToHexString() + @"|Root\Mail", items);

                Assert.Equal("", Within("GetItemData", () => proxy.GetItemData("00000000000000000000000000000000")));
                Assert.Equal(path, Within("SelectDatasource", () => proxy.SelectDatasource(path)));
            }
            finally
            {
                // Runs even after a failed assertion. handler is still null if the connection
                // never succeeded, hence the null-conditional Dispose.
                if (!keepass.HasExited)
                {
                    keepass.Kill();
                }
                keepass.WaitForExit(10000);
                handler?.Dispose();
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Runs one call to the plug-in and fails the test if it has not come back within a minute.
        /// </summary>
        private static T Within<T>(string call, Func<T> body)
        {
            var task = Task.Run(body);
            // WaitAny returns -1 if the minute passes first. Assert.Fail then throws, so GetResult
            // is reached only after the task has finished.
            if (Task.WaitAny(new Task[] { task }, TimeSpan.FromMinutes(1)) < 0)
            {
                Assert.Fail(call + " did not come back within a minute");
            }
            // GetResult rethrows the body's own exception rather than an AggregateException, so
            // the polling loop's InvalidOperationException catch sees it directly.
            return task.GetAwaiter().GetResult();
        }

        private static PwEntry AddEntry(PwGroup group, string title, string user, string password)
        {
            var entry = new PwEntry(true, true);
            entry.Strings.Set("Title", new ProtectedString(false, title));
            entry.Strings.Set("UserName", new ProtectedString(false, user));
            // Only the password string is created with protection switched on.
            entry.Strings.Set("Password", new ProtectedString(true, password));
            group.AddEntry(entry, true);
            return entry;
        }
    }
}
