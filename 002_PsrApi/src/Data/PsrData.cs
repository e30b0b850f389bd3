/*
 * Data types returned by and sent to the password server. PsrData is the base of searchable
 * objects: it has an Id, a type tag and a name, and builds a name filter as an expression tree
 * that can be compiled or passed to a queryable. The remaining classes hold rights, seals, users,
 * roles, options, password policy, validation results and multi-factor requests as plain
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PsrApi.Data.Enums;

namespace PsrApi.Data
{
    /// <summary>
    /// Subclasses must give their entity type and the name that searching compares.
    /// </summary>
    public abstract class PsrData
    {
        public Guid Id { get; set; }

        public abstract PsrEntityObjectType DataType();

        public abstract string DataName();

        /// <summary>
        /// Exact search compares the whole name with ==. Otherwise string.Contains makes an
        /// ordinal, case-sensitive substring match, so "web" matches "webmail" but not "Web". If
        /// DataName returns null, the Contains form throws when evaluated.
        /// </summary>
        public virtual Expression<Func<T, bool>> ContentSearchExpression<T>(string search, bool exactSearch) where T : PsrData
        {
            if (exactSearch)
            {
                return d => d.DataName() == search;
            }
            return d => d.DataName().Contains(search);
        }
    }

    public class PsrContainerItem : PsrData
    {
        public string Name { get; set; }
        public bool Encrypted { get; set; }

        /// <summary>
        /// Base64 of the value sealed with the item's data key; the server sends it only when asked
        /// for the secret value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Returns the Encrypted flag as it is.
        /// </summary>
        public bool IsEncrypted()
        {
            return Encrypted;
        }

        public override PsrEntityObjectType DataType()
        {
            return PsrEntityObjectType.EntityObjectTypeContainerItem;
        }

        public override string DataName()
        {
            return Name;
        }
    }

    public class PsrDataRight
    {
        public Guid DataId { get; set; }
        public Guid LegitimateId { get; set; }
        public byte[] LegitimatePublicKey { get; set; }
        public byte[] RightKey { get; set; }
        public Guid? SealId { get; set; }
        /// <summary>
        /// True for any non-null key, including an empty array.
        /// </summary>
        public bool HasRightKey => RightKey != null;
    }

    /// <summary>
    /// A seal holds keys, and each key lists its releases to individual legitimates.
    /// </summary>
    public class PsrSeal
    {
        public Guid Id { get; set; }
        public List<PsrSealKey> Keys { get; set; }
    }

    public class PsrSealKey
    {
        public List<PsrSealKeyRelease> KeyReleases { get; set; }
    }

    public class PsrSealKeyRelease
    {
        public Guid LegitimateId { get; set; }
        public byte[] LegitimateSealKey { get; set; }
    }

    public class PsrOrganisationUnitUser
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
    }

    public class PsrRole
    {
        public Guid Id { get; set; }
    }

    public class PsrOption
    {
    }

    public class PsrOptionList : PsrOption
    {
        public string ValueSelectedItem { get; set; }
    }

    public class PsrPolicy
    {
        public int MinPasswordLength { get; set; }
        public int MinUppercaseCharacters { get; set; }
        public int MinLowercaseCharacters { get; set; }
        public int MinDigits { get; set; }
        public int MinSpecialCharacters { get; set; }
    }

    public class PolicyPasswordValidationResult
    {
        public bool IsValid { get; set; }
        /// <summary>
        /// The list holds one PsrApiExceptionCode per rule the password broke.
        /// </summary>
        public List<PsrApiExceptionCode> Errors { get; set; }
    }

    public class PsrMultiFactorAuthenticationRequest
    {
        public Guid Id { get; set; }
        public PsrMultiFactorAuthType AuthenticatorType { get; set; }
        public bool Mandatory { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// The collection is read-only, but each field's Value can still be set. Filled fields are
        /// then passed back to Login.
        /// </summary>
        public IReadOnlyCollection<PsrMultiFactorAuthenticationField> RequiredFields { get; set; }
        public string DataToSign { get; set; }
    }

    public class PsrMultiFactorAuthenticationField
    {
        /// <summary>
        /// Type is fixed by the constructor, while Value stays writable.
        /// </summary>
        public PsrMultiFactorField Type { get; }
        public string Value { get; set; }

        public PsrMultiFactorAuthenticationField(PsrMultiFactorField type)
        {
            Type = type;
        }
    }
}
