/*
 * Holds the private keys the logged-in user can open and uses them to decrypt and encrypt secret
 * values. InitializeUserKeys opens the user's own key with the password, then uses it to open the
 * key in the user's read right on each of the user's roles; SetUserKeys installs a ready list
 * instead. The other methods need Keys set first. They fetch the rights on an item, pick one whose
 * holder has a key here, decrypt its right key, and use that data key on the value. Sealed rights
 * take a longer path: the seal is broken, the user's release is checked, and the seal key is
 * recovered from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PsrApi.Data;
using PsrApi.Data.Enums;
using PsrApi.Managers;

namespace PsrApi.Internals
{

    public class UserKeyManager {
        
        
        /// <summary>
        /// A private key and the id of the user or role that holds it; a right's LegitimateId is
        /// matched against Id.
        /// </summary>
        public class Key {
            internal Guid Id { get; set; }
            internal byte[] PrivateKey { get; set; }
        }

        /// <summary>
        /// Null until keys are initialized or set; DecryptDataRights returns null while it is null,
        /// and the other lookups need it set.
        /// </summary>
        internal List<Key> Keys { get; set; }
        private readonly PsrApi _psrApi;
        private readonly SealManager _sealManager;
        private readonly RightManager _rightManager;
        private readonly RoleManager _roleManager;

        internal UserKeyManager(PsrApi api, SealManager sealManager, RightManager rightManager, RoleManager roleManager)
        {
            _psrApi = api;
            _sealManager = sealManager;
            _rightManager = rightManager;
            _roleManager = roleManager;
        }

        /// <summary>
        /// ToArray hands out a copy, so callers can't change the stored bytes; null when no key is
        /// held for the current user.
        /// </summary>
        public byte[] GetUserPrivateKey()
        {
            var currentUserKey = GetCurrentUserKey();
            return currentUserKey?.PrivateKey?.ToArray();
        }

        internal async Task InitializeUserKeys(string password)
        {
            // Runs only once per manager and only with a logged-in user; a second call keeps the
            // existing keys even if the password differs. The keys are set only once all of them
            // are open, so a failed run leaves Keys null and a later call tries again.
            if (Keys == null && _psrApi.CurrentUser != null)
            {
                var keys = new List<Key>();
                var currentUserId = _psrApi.CurrentUser.Id;
                var roles = await _roleManager.GetUserRoles(currentUserId);

                // One read-right lookup per role, run together; WhenAll returns the results in
                // role order.
                var roleRightTasks = roles.Select(ur => _rightManager.GetLegitimateDataRight(ur.Id, currentUserId, PsrRights.RightRead));
                var roleRights = (await Task.WhenAll(roleRightTasks)).AsEnumerable();

                // The user's own private key arrives as Base64, encrypted under the password
                // bytes; the decrypted key is what opens every role key below.
                var currentUserRightKeyBase64 = await _psrApi.MultiFactorAuthServiceClient.GetCurrentUserRightKey();
                var privateKeyWithCurrentUserPassword = _psrApi.EncryptionManager.Decrypt(password.GetBytes(), Convert.FromBase64String(currentUserRightKeyBase64));

                keys.Add(new Key
                {
                    Id = currentUserId,
                    PrivateKey = privateKeyWithCurrentUserPassword
                });

                // Only rights that carry a key add an entry; a role whose right has none gets no
                // key in the list.
                roleRights = roleRights.Where(r => r.HasRightKey);
                foreach (var roleRight in roleRights) {
                    var rolePrivateKey = _psrApi.EncryptionManager.Decrypt(privateKeyWithCurrentUserPassword, roleRight.RightKey);

                    keys.Add(new Key
                    {
                        Id = roleRight.DataId,
                        PrivateKey = rolePrivateKey
                    });
                }

                Keys = keys;
            }
        }

        internal void SetUserKeys(List<Key> userKeys)
        {
            Keys = userKeys;
        }

        private Key GetCurrentUserKey()
        {
            return Keys.FirstOrDefault(x => x.Id == _psrApi.CurrentUser.Id);
        }

        /// <summary>
        /// Returns an empty string when the item is not encrypted, has no rights, or its secret
        /// value comes back null. A plain right is tried first, and sealed rights are tried only
        /// when that gives no key, stopping at the first seal whose release yields one.
        /// </summary>
        internal async Task<string> DecryptContainerItem(PsrContainerItem item, string reason = "")
        {
            var containerItemIsSealed = false;

            if (!item.IsEncrypted()) {
                return "";
            }

            var dataRights = (await _rightManager.GetLegitimateDataRights(item.Id, false, false)).ToList();

            if (!dataRights.Any())
            {
                return "";
            }
            
            var dataKey = DecryptDataRights(dataRights);

            if (dataKey == null)
            {
                // Seals are broken one at a time; an expired release throws at once, even if a
                // later seal could have opened the item.
                foreach (var dataRightWithSeal in dataRights.Where(r => r.SealId != null))
                {
                    var userId = _psrApi.CurrentUser.Id;
                    var seal = await _sealManager.BreakSeal(dataRightWithSeal.SealId.GetValueOrDefault());
                    if (seal != null)
                    {
                        var sealOpenType = await _sealManager.GetSealOpenType(seal, item.Id, userId, false);
                        // Decides which error is thrown below; each broken seal overwrites the
                        // flag with its own result.
                        containerItemIsSealed = sealOpenType != PsrSealOpenType.NotSealed;
                        if (sealOpenType == PsrSealOpenType.BrokenExpired)
                        {
                            throw new Exception("The seal release is expired");
                        }
                        
                        if (await _sealManager.HasRelease(seal, userId))
                        {
                            dataKey = DecryptDataRightWithSealKeyRelease(dataRights, seal, userId);
                            if (dataKey != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }


            if (dataKey == null)
            {
                // A sealed item gets its own error code, separate from the plain missing-key case.
                if (containerItemIsSealed)
                {
                    throw new PsrApiException(PsrApiExceptionCode.ContainerItemIsSealed);
                }

                throw new PsrApiException(PsrApiExceptionCode.RightNoKey);
            }
                       
            // The secret value is fetched only after a key is found, and the reason is passed
            // along; the value is Base64 text decrypted with the data key.
            var containerItem = await _psrApi.ServiceClient.GetContainerItemWithSecretValue(item.Id, reason);
            if (containerItem?.Value == null) return "";

            return _psrApi.EncryptionManager.Decrypt(dataKey, Convert.FromBase64String(containerItem.Value)).GetText();
        }

        /// <summary>
        /// Null plaintext stays null. Encryption is left to the encryption manager, which gets a
        /// callback for the existing data key. An item whose Id is still Guid.Empty gets null from
        /// it; otherwise the key is looked up through the item's rights, blocking until the lookup
        /// ends.
        /// </summary>
        internal byte[] EncryptContainerItem(PsrContainerItem containerItem, string plaintext)
        {
            var value = plaintext?.GetBytes();

            return _psrApi.EncryptionManager.EncryptContainerItem(containerItem, value,
                () =>
                {
                    if (containerItem.Id == Guid.Empty) return null;

                    return GetDecryptedRightKey(containerItem.Id).GetAwaiter().GetResult();
                });
        }

        internal async Task<byte[]> GetDecryptedRightKey(Guid dataId)
        {
            var dataRights = (await  _psrApi.RightManager.GetLegitimateDataRights(dataId, false, false)).ToList();
            return DecryptDataRights(dataRights);
        }

        /// <summary>
        /// Returns one (data id, holder id, encrypted key) triple for each right whose holder has a
        /// public key; other holders are skipped, and a null key gives null entries.
        /// </summary>
        internal async Task<List<Tuple<Guid, Guid, byte[]>>> EncryptRightKeysAndReturn(PsrData data, byte[] privateKey)
        {
            var keys = new List<Tuple<Guid, Guid, byte[]>>();
            var rights = await _rightManager.GetLegitimateDataRights(data.Id, false, false);

            foreach (var r in rights)
            {
                if (r.LegitimatePublicKey != null)
                {
                    var rightKeyEncrypted = EncryptDataRightKey(privateKey, r.LegitimatePublicKey);
                    keys.Add(new Tuple<Guid, Guid, byte[]>(data.Id, r.LegitimateId, rightKeyEncrypted));
                }
            }

            return keys;
        }

        /// <summary>
        /// Opens one right with its holder's key; null when the right has no key or no key is held
        /// for that holder.
        /// </summary>
        internal byte[] DecryptDataRight(PsrDataRight right)
        {
            if (right?.RightKey == null) return null;

            var userKey = Keys.FirstOrDefault(key => key.Id == right.LegitimateId);
            return userKey != null ? _psrApi.EncryptionManager.Decrypt(userKey.PrivateKey, right.RightKey) : null;
        }

        /// <summary>
        /// Unlike DecryptDataRight, this uses the current user's key whoever holds the right, and
        /// throws instead of returning null when that key is missing.
        /// </summary>
        internal byte[] DecryptRightKeyWithCurrentUserKey(byte[] encryptedRightKey)
        {
            var userKey = GetCurrentUserKey();
            if (userKey == null)
            {
                throw new Exception("Current user key not found. Please log out and login again.");
            }

            return _psrApi.EncryptionManager.Decrypt(userKey.PrivateKey, encryptedRightKey);
        }

        /// <summary>
        /// A null right key gives null, with no call to the encryption manager.
        /// </summary>
        internal byte[] EncryptDataRightKey(byte[] rightKey, byte[] publicKey)
        {
            return rightKey == null ? null : _psrApi.EncryptionManager.EncryptWithPublicKey(publicKey, rightKey);
        }

        /// <summary>
        /// Returns null when the seal can't be broken or the user has no release, and throws when
        /// the release has expired; otherwise the right is opened through the seal key.
        /// </summary>
        internal async Task<byte[]> DecryptDataRightWithSeal(PsrData data, PsrDataRight right)
        {
            var userId = _psrApi.CurrentUser.Id;
            // A right with no seal id sends Guid.Empty to BreakSeal.
            var seal = await _sealManager.BreakSeal(right.SealId ?? Guid.Empty);
            if (seal == null) return null;

            if (await _sealManager.GetSealOpenTypeBySealId(seal.Id, data.Id, userId, false) == PsrSealOpenType.BrokenExpired)
            {
                throw new Exception("The seal release expired");
            }
            
            if (!await _sealManager.HasRelease(seal, userId)) return null;

            return DecryptDataRightWithSealKeyRelease(new List<PsrDataRight> {right}, seal, userId);
        }

        /// <summary>
        /// Picks the first unsealed right that carries a key and whose holder has a key here, then
        /// decrypts it with that holder's key. Example: rights for role R (sealed), user U and role
        /// S, with Keys holding U and S, use U's right, the first in list order.
        /// </summary>
        private byte[] DecryptDataRights(IEnumerable<PsrDataRight> rights)
        {
            if (rights == null || Keys == null) return null;

            var firstRight = rights.FirstOrDefault(r => r.HasRightKey && r.SealId == null && Keys.Any(uk => uk.Id == r.LegitimateId));
            if (firstRight == null) return null;

            // The filter above already made sure such a key exists.
            var userKey = Keys.FirstOrDefault(uk => uk.Id == firstRight.LegitimateId);
            return userKey != null ? _psrApi.EncryptionManager.Decrypt(userKey.PrivateKey, firstRight.RightKey) : null;
        }

        /// <summary>
        /// Works in two steps. The user's private key opens the seal key held in the user's
        /// release, and that seal key opens the right key of a right under this same seal.
        /// </summary>
        private byte[] DecryptDataRightWithSealKeyRelease(List<PsrDataRight> rights, PsrSeal seal, Guid userId)
        {
            if (rights == null || seal == null) return null;

            // The release for the user personally, on whichever of the seal's keys it sits.
            var sealRelease = seal.Keys.SelectMany(k => k.KeyReleases).FirstOrDefault(r => r.LegitimateSealKey != null && r.LegitimateId == userId);
            if (sealRelease == null) return null;

            var userKey = Keys.FirstOrDefault(k => k.Id == sealRelease.LegitimateId);
            if (userKey == null) return null;

            // The right must be under this seal, carry a key, and name a holder that has a key in
            // the list.
            var rightToBeDecrypted = rights.FirstOrDefault(r => r.RightKey != null && r.SealId == seal.Id && Keys.Any(l => l.Id == r.LegitimateId));
            if (rightToBeDecrypted == null) return null;

            try
            {
                var sealKey = _psrApi.EncryptionManager.Decrypt(userKey.PrivateKey, sealRelease.LegitimateSealKey);
                return _psrApi.EncryptionManager.Decrypt(sealKey, rightToBeDecrypted.RightKey);
            } catch (Exception) { /*do not break, cause break seal has already been called*/ }

            return null;
        }
      
    }

}
