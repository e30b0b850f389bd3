/*
 * Holds a session's user id, name, session id and key, and a key list. InitializeCurrentUserKeys
 * replaces that list with the user's own private key first, followed by one entry per dictionary
 * item. Each entry's id is the item's Guid, and its private key is the item's bytes decrypted with
 * the user private key.
 */
using System;
using System.Collections.Generic;
using JalrotorEncryptionLibV2.JalrotorEncryption;

namespace PsrApi.Internals.AuthFlow.Data
{
    public class AuthenticatedLoginData
    {
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        public string SessionId { get; set; }
        public string SessionKey { get; set; }
        public List<UserKeyManager.Key> Keys { get; set; }

        public void InitializeCurrentUserKeys(Guid userId, byte[] userPrivateKey, Dictionary<Guid, byte[]> encryptedRoleRightKeys)
        {
            var userKey = new UserKeyManager.Key() { Id = userId, PrivateKey = userPrivateKey };
            Keys = new List<UserKeyManager.Key>() { userKey };
            foreach (var item in encryptedRoleRightKeys)
            {
                var roleRightPrivateKey = JalrotorEncryption.Decrypt(userPrivateKey, item.Value);
                var key = new UserKeyManager.Key{Id = item.Key, PrivateKey = roleRightPrivateKey};
                Keys.Add(key);
            }
        }
    }
}
