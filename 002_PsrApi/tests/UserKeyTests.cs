/*
 * Checks UserKeyManager after a password sign-in. The tests cover opening items through a direct
 * right, a role or a released seal, and reloading keys after a failed load. They also cover the
 * errors for closed items and sealing a new value with right keys that open again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PsrApi;
using Xunit;

namespace PsrApiTests
{
    public class UserKeyTests : StandInTest
    {
        [Fact]
        public async Task ValuesOpenThroughUserRoleAndReleasedSeal()
        {
            var api = await SignIn("alice", "Alice-Pass1");

            // The server hands out an item only when the user holds a right on it, or a right on a
            // role that holds one.
            Assert.Equal("mail-secret", await api.UserKeyManager.DecryptContainerItem(Item(1)));
            Assert.Equal("router-secret", await api.UserKeyManager.DecryptContainerItem(Item(2)));
            Assert.Equal("vault-secret", await api.UserKeyManager.DecryptContainerItem(Item(3)));
            Assert.Equal("", await api.UserKeyManager.DecryptContainerItem(Item(7, false)));
            Assert.Equal("ledger-secret", await api.UserKeyManager.DecryptContainerItem(Item(8)));
        }

        [Fact]
        public async Task KeysLoadAfterAFailedLoad()
        {
            var api = await SignIn("alice", "Alice-Pass1");
            api.UserKeyManager.SetUserKeys(null);

            // ThrowsAnyAsync accepts any exception type for the wrong password; the next load must
            // still succeed.
            await Assert.ThrowsAnyAsync<Exception>(() => api.UserKeyManager.InitializeUserKeys("wrong"));
            await api.UserKeyManager.InitializeUserKeys("Alice-Pass1");

            Assert.Equal("router-secret", await api.UserKeyManager.DecryptContainerItem(Item(2)));
        }

        [Fact]
        public async Task ClosedValuesGiveTheirErrors()
        {
            var api = await SignIn("alice", "Alice-Pass1");

            var sealedError = await Assert.ThrowsAsync<PsrApiException>(() => api.UserKeyManager.DecryptContainerItem(Item(4)));
            Assert.Equal(PsrApiExceptionCode.ContainerItemIsSealed, sealedError.ExceptionCode);
            // ThrowsAsync<Exception> requires exactly Exception, not a derived type, for the
            // expired release.
            var expired = await Assert.ThrowsAsync<Exception>(() => api.UserKeyManager.DecryptContainerItem(Item(5)));
            Assert.Equal("The seal release is expired", expired.Message);
            // The server refuses an item to a user with no right on it, whether direct or through
            // a role; AuthenticationFlowTests opens item 6 as another user.
            var noKey = await Assert.ThrowsAsync<PsrApiException>(() => api.UserKeyManager.DecryptContainerItem(Item(6)));
            Assert.Equal(PsrApiExceptionCode.RightNoKey, noKey.ExceptionCode);
        }

        [Fact]
        public async Task EncryptedValueAndRightKeysOpenAgain()
        {
            var api = await SignIn("alice", "Alice-Pass1");
            var item = Item(2);

            var dataKey = api.UserKeyManager.EncryptContainerItem(item, "changed");

            Assert.Equal(dataKey, await api.UserKeyManager.GetDecryptedRightKey(item.Id));
            Assert.Equal("changed", System.Text.Encoding.UTF8.GetString(api.EncryptionManager.Decrypt(dataKey, Convert.FromBase64String(item.Value))));
            // Single expects exactly one right key; Item2 names the role whose private key opens
            // Item3.
            var rightKey = Assert.Single(await api.UserKeyManager.EncryptRightKeysAndReturn(item, dataKey));
            var roleKey = api.UserKeyManager.Keys.Single(k => k.Id == rightKey.Item2);
            Assert.Equal(dataKey, api.EncryptionManager.Decrypt(roleKey.PrivateKey, rightKey.Item3));
        }
    }
}
