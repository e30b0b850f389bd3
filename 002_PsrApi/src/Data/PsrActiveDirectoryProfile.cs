/*
 * Describes a directory connection profile entity with its name and description, domain and extra
 * domains, account name, password bytes, CN filter, authentication types, search mode, and last
 * config and run time. Master-key mode links the profile to an optional server key and an optional
 * master-key user, each held as an id plus a loaded object. The overrides give the base class its
 * entity type, use Name as the display name, and build a LINQ predicate over Name for content
 * search.
 */
using System;
using System.Linq.Expressions;
using PsrApi.Data.Enums;

namespace PsrApi.Data
{
    public class PsrActiveDirectoryProfile : PsrData
    {
        public string __type { get; set; } = "JalrotorActiveDirectoryProfile"; //Serialize for TS Typescript, do not remove! Always Return!

        public string Name { get; set; }
        public string Description { get; set; }
        public bool MasterKeyModus { get; set; }
        /// <summary>
        /// Nullable, so a profile can exist with no server key assigned.
        /// </summary>
        public Guid? ServerKeyId { get; set; }
        public PsrServerKey ServerKey { get; set; }
        public Guid? MasterKeyUserId { get; set; }
        public PsrOrganisationUnitUser MasterKeyUser { get; set; }
        public string UserDomain { get; set; }
        public string AdditionalUserDomains { get; set; }
        public string UserName { get; set; }
        public byte[] UserPassword { get; set; }
        public string CnFilter { get; set; }

        [Obsolete("Please use AuthenticationTypes with Enumerator JalrotorActiveDirectoryAuthenticationTypes.SecureSocketsLayer instead")]
        public bool UseSsl { get; set; }
        public PsrActiveDirectoryAuthenticationTypes AuthenticationTypes { get; set; }

        public bool DirectSearch { get; set; }
        public string LastConfig { get; set; }
        public DateTime? LastRunUtc { get; set; }

        public override PsrEntityObjectType DataType()
        {
            return PsrEntityObjectType.EntityObjectTypeActiveDirectoryProfile;
        }

        public override string DataName()
        {
            return Name;
        }
        
        /// <summary>
        /// Each element is cast to this type with as before Name is read. Exact mode needs
        /// equality, while the other mode matches substrings: search "office" matches a profile
        /// named "Main office" only when exactSearch is false.
        /// </summary>
        public override Expression<Func<T, bool>> ContentSearchExpression<T>(string search, bool exactSearch)
        {
            if (exactSearch)
            {
                return d => (d as PsrActiveDirectoryProfile).Name == search;
            }
            return d => (d as PsrActiveDirectoryProfile).Name.Contains(search);
        }
    }
}
