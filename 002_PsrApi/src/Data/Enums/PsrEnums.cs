/*
 * Enums for session state, multi-factor fields and authenticator types, rights, seal states,
 * policy category, entity types and directory authentication. None sets explicit values, so each
 * member's value is its zero-based position.
 */
namespace PsrApi.Data.Enums
{
    public enum PsrSessionState
    {
        /// <summary>
        /// Disconnected is 0, so an unset PsrSessionState reads as Disconnected.
        /// </summary>
        Disconnected,
        Connected
    }

    public enum PsrMultiFactorField
    {
        /// <summary>
        /// None is 0 here and in PsrMultiFactorAuthType, so a default value of either enum means no
        /// field or no authenticator.
        /// </summary>
        None,
        OneTimeToken,
        NextOneTimeToken,
        Pin,
        NewPinRequired,
        CertificateThumbPrint,
        SignedDataId
    }

    public enum PsrMultiFactorAuthType
    {
        None,
        GoogleAuthenticator,
        RsaSecurIdToken,
        SafeNetOtp,
        Pki,
        Yubico,
        Radius
    }

    public enum PsrRights
    {
        RightRead
    }

    public enum PsrSealOpenType
    {
        NotSealed,
        Broken,
        BrokenExpired
    }

    public enum PsrPolicyCategory
    {
        PolicyCategoryUser
    }

    public enum PsrEntityObjectType
    {
        EntityObjectTypeContainerItem,
        EntityObjectTypeActiveDirectoryProfile
    }

    public enum PsrActiveDirectoryAuthenticationTypes
    {
        SecureSocketsLayer
    }

    /// <summary>
    /// No members are declared, so values of this type exist only through casts or default, which
    /// is 0.
    /// </summary>
    public enum PsrEntityClass
    {
    }
}
