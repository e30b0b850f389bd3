/*
 * Maps the type names that arrive in JSON type metadata to the client's own types while
 * Newtonsoft.Json deserializes. The serializer hands each type string to BindToType, which
 * compares it against a fixed table of names from the remote data layer, business layer,
 * synchronization and authentication libraries and returns the matching local type. The using
 * aliases pin several names to a single namespace, so each label below resolves to exactly one
 * local type. Any name not in the table goes to the default binder unchanged. No state is kept
 * between calls, so one instance can serve every deserialization that uses it.
 */
using System;
using Newtonsoft.Json.Serialization;
using PsrApi.Data;
using PsrApi.Data.Authentication;
using PsrApi.Data.Authentication.AdditionalObjects;
using PsrApi.Data.Authentication.AuthFields;
using PsrApi.Data.Authentication.AuthRequirement;
using PsrApi.Data.Authentication.AuthRequirement.AuthConfigRequirement;
using PsrApi.Data.Authentication.AuthRequirement.AuthCredentialRequirement;
using PsrApi.Data.Authentication.AuthResult;
using PsrApi.Data.Behaviours;
using PsrApi.Data.DataKeys;
using PsrApi.Data.Enums;
using PsrApi.Internals.InternalObjects;
using PsrApi.Synchronization;
using AuthenticationField = PsrApi.Internals.AuthFlow.Data.AuthenticationField;
using PsrContainerInfoField = PsrApi.Data.PsrContainerInfoField;
using PsrContainerInfo = PsrApi.Data.PsrContainerInfo;
using PsrContainerItem = PsrApi.Data.PsrContainerItem;
using PsrTransactionResultSuccessRequireResync =
    PsrApi.Synchronization.PsrTransactionResultSuccessRequireResync;
using PsrTransactionResultSuccess = PsrApi.Synchronization.PsrTransactionResultSuccess;
using PsrTransactionResultException = PsrApi.Synchronization.PsrTransactionResultException;
using PsrTransactionResultDependencyError =
    PsrApi.Synchronization.PsrTransactionResultDependencyError;
using PsrTransactionResultError = PsrApi.Synchronization.PsrTransactionResultError;
using PsrKeyType = PsrApi.Data.Enums.PsrEntityClass;
using PsrKey = PsrApi.Data.DataKeys.PsrKey;

namespace PsrApi.Internals.ServiceClients
{
    /// <summary>
    /// Only the name-to-type direction is overridden. When objects are serialized, BindToName is
    /// inherited from DefaultSerializationBinder, so outgoing type metadata carries the local names
    /// such as PsrApi.Data.PsrContainer, not the remote names listed below. The mapping is
    /// therefore one-way, and a payload this client writes is read back through the fallback path
    /// rather than through the table.
    /// </summary>
    internal class InheritanceSerializationBinder : DefaultSerializationBinder
    {
        /// <summary>
        /// Newtonsoft.Json calls this with the assembly part and the type part of a type name it
        /// found in the JSON. For every listed name, assemblyName is ignored and the result depends
        /// on typeName alone, so the same remote type arriving from any assembly binds to the same
        /// local type.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The comparison is an ordinal, case-sensitive match on the whole string, so a
            // difference in casing, namespace or spacing misses the table and falls to the base
            // binder. Each label must be unique because a duplicate label does not compile. A null
            // typeName matches no label and also reaches the fallback.
            switch (typeName)
            {
                // The remote data-layer names carry the Jalrotor prefix under
                // PsrDataLayer.Structure, and the local types use the Psr prefix instead. For
                // example, "PsrDataLayer.Structure.JalrotorContainer" returns PsrContainer, and
                // the remote namespace plays no further part.
                case "PsrDataLayer.Structure.JalrotorContainer":
                    return typeof(PsrContainer);
                case "PsrDataLayer.Structure.JalrotorContainerItem":
                    return typeof(PsrContainerItem);
                case "PsrDataLayer.Structure.JalrotorTag":
                    return typeof(PsrTag);
                case "PsrDataLayer.Structure.JalrotorPolicy":
                    return typeof(PsrPolicy);
                case "PsrDataLayer.Structure.JalrotorSeal":
                    return typeof(PsrSeal);
                case "PsrDataLayer.Structure.JalrotorSealKey":
                    return typeof(PsrSealKey);
                case "PsrDataLayer.Structure.JalrotorSealKeyRelease":
                    return typeof(PsrSealKeyRelease);
                case "PsrDataLayer.Structure.JalrotorDataRight":
                    return typeof(PsrDataRight);
                case "PsrDataLayer.Structure.JalrotorDataBinding":
                    return typeof(PsrDataBinding);
                case "PsrDataLayer.Structure.JalrotorLogbook":
                    return typeof(PsrLogbook);
                case "PsrDataLayer.Structure.JalrotorOption":
                    return typeof(PsrOption);
                // Each option variant has its own label. An option variant sent under a name that
                // is missing here would not become PsrOption. It would go to the base binder under
                // its remote name.
                case "PsrDataLayer.Structure.JalrotorOptionString":
                    return typeof(PsrOptionString);
                case "PsrDataLayer.Structure.JalrotorOptionPassword":
                    return typeof(PsrOptionPassword);
                case "PsrDataLayer.Structure.JalrotorOptionInteger":
                    return typeof(PsrOptionInteger);
                case "PsrDataLayer.Structure.JalrotorOptionDouble":
                    return typeof(PsrOptionDouble);
                case "PsrDataLayer.Structure.JalrotorOptionDateTime":
                    return typeof(PsrOptionDateTime);
                case "PsrDataLayer.Structure.JalrotorOptionBoolean":
                    return typeof(PsrOptionBoolean);
                case "PsrDataLayer.Structure.JalrotorOptionList":
                    return typeof(PsrOptionList);
                case "PsrDataLayer.Structure.JalrotorOptionFile":
                    return typeof(PsrOptionFile);
                case "PsrDataLayer.Structure.JalrotorOptionFolder":
                    return typeof(PsrOptionFolder);
                case "PsrDataLayer.Structure.JalrotorOptionTime":
                    return typeof(PsrOptionTime);
                case "PsrDataLayer.Structure.JalrotorOptionIntegerExt":
                    return typeof(PsrOptionIntegerExt);
                case "PsrDataLayer.Structure.JalrotorOptionDoubleExt":
                    return typeof(PsrOptionDoubleExt);
                case "PsrDataLayer.Structure.JalrotorOptionGlobalEncrypted":
                    return typeof(PsrOptionGlobalEncrypted);
                case "PsrDataLayer.Structure.JalrotorOptionSigned":
                    return typeof(PsrOptionSigned);
                case "PsrDataLayer.Structure.JalrotorActiveDirectoryProfile":
                    return typeof(PsrActiveDirectoryProfile);
                case "PsrDataLayer.Structure.JalrotorApplication":
                    return typeof(PsrApplication);
                case "PsrDataLayer.Structure.JalrotorOrganisationUnit":
                    return typeof(PsrOrganisationUnit);
                case "PsrDataLayer.Structure.JalrotorOrganisationUnitUser":
                    return typeof(PsrOrganisationUnitUser);
                case "PsrDataLayer.Structure.JalrotorOrganisationUnitGroup":
                    return typeof(PsrOrganisationUnitGroup);
                case "PsrDataLayer.Structure.JalrotorServerKey":
                    return typeof(PsrServerKey);

                // Names from the business layer bind into the same local types as the data-layer
                // names, so the first namespace segment does not decide where a type ends up.
                case "PsrBusinessLayer.DataObjects.OrganisationUnitStructure":
                    return typeof(PsrOrganisationUnitStructure);
                case "PsrBusinessLayer.DataObjects.BatchRightItem":
                    return typeof(PsrBatchRightItem);

                case "PsrDataLayer.Structure.JalrotorRole":
                    return typeof(PsrRole);
                case "PsrDataLayer.Structure.JalrotorTemplateGroup":
                    return typeof(PsrTemplateGroup);
                case "PsrDataLayer.Structure.JalrotorDataRightTemplate":
                    return typeof(PsrDataRightTemplate);
                case "PsrDataLayer.Structure.JalrotorDataTagTemplate":
                    return typeof(PsrDataTagTemplate);
                // This remote name has no Jalrotor prefix, yet it still maps to a Psr-prefixed
                // type. The table is matched entry by entry and does not apply any prefix rule
                // that could be used to derive a missing entry.
                case "PsrDataLayer.Structure.TagGlobalUsageInfo":
                    return typeof(PsrTagGlobalUsageInfo);
                case "PsrDataLayer.Structure.JalrotorDataTag":
                    return typeof(PsrDataTag);
                case "PsrDataLayer.Structure.JalrotorContainerInfo":
                    return typeof(PsrContainerInfo);
                case "PsrDataLayer.Structure.JalrotorContainerInfoField":
                    return typeof(PsrContainerInfoField);
                case "PsrDataLayer.Structure.JalrotorDocumentData":
                    return typeof(PsrDocumentData);
                // The remote name ends in Binding and the local type does not, so the names on the
                // two sides need not correspond beyond what each label states.
                case "PsrBusinessLayer.DataObjects.ContainerItemHistoryBinding":
                    return typeof(PsrContainerItemHistory);
                case "PsrBusinessLayer.DataObjects.ContainerHistory":
                    return typeof(PsrContainerHistory);
                case "PsrDataLayer.Structure.JalrotorSealTemplate":
                    return typeof(PsrSealTemplate);
                case "PsrDataLayer.Structure.JalrotorSealTemplateLegitimate":
                    return typeof(PsrSealTemplateLegitimate);
                case "PsrDataLayer.Structure.JalrotorNotifyTriggerAlert":
                    return typeof(PsrNotifyTriggerAlert);
                case "PsrDataLayer.Structure.JalrotorNotifyTriggerAlertAdditionalData":
                    return typeof(PsrNotifyTriggerAlertAdditionalData);
                case "PsrDataLayer.Structure.JalrotorNotifyTriggerConfig":
                    return typeof(PsrNotifyTriggerConfig);
                case "PsrDataLayer.Structure.NotifyTriggerConfigFilterObject":
                    return typeof(PsrNotifyTriggerConfigFilterObject);
                case "PsrDataLayer.Structure.JalrotorNotifyTrigger":
                    return typeof(PsrNotifyTrigger);
                case "PsrDataLayer.Structure.JalrotorForwardingRule":
                    return typeof(PsrForwardingRule);
                case "PsrDataLayer.Structure.JalrotorCredentialCheck":
                    return typeof(PsrCredentialCheck);
                case "PsrDataLayer.Structure.JalrotorDataImage":
                    return typeof(PsrDataImage);
                // These two filter types come from the FilterObjects namespace, not Structure. The
                // full path must appear exactly as sent for the label to match.
                case "PsrDataLayer.FilterObjects.ContainerListFilter":
                    return typeof(PsrContainerListFilter);
                case "PsrDataLayer.FilterObjects.ListFilter":
                    return typeof(PsrListFilter);

                // The synchronization targets resolve to PsrApi.Synchronization. For the
                // transaction result types, the aliases at the top of the file fix that namespace
                // explicitly.
                case "PsrDataLayer.Synchronization.JalrotorIdMap":
                    return typeof(PsrIdMap);
                case "PsrDataLayer.Synchronization.JalrotorSyncProtocol":
                    return typeof(PsrSyncProtocol);
                case "PsrDataLayer.Synchronization.SyncServerChanges":
                    return typeof(PsrSyncServerChanges);
                case "PsrDataLayer.Synchronization.SyncToServerArgs":
                    return typeof(PsrSyncToServerArgs);
                case "PsrDataLayer.Synchronization.SyncToServerResult":
                    return typeof(PsrSyncToServerResult);
                // The general TransactionResult and each of its named variants have separate
                // labels. A payload that names a specific variant therefore gets that variant's
                // local type, not PsrTransactionResult.
                case "PsrDataLayer.Synchronization.TransactionResultError":
                    return typeof(PsrTransactionResultError);
                case "PsrDataLayer.Synchronization.TransactionResult":
                    return typeof(PsrTransactionResult);
                case "PsrDataLayer.Synchronization.TransactionResultDependencyError":
                    return typeof(PsrTransactionResultDependencyError);
                case "PsrDataLayer.Synchronization.TransactionResultException":
                    return typeof(PsrTransactionResultException);
                case "PsrDataLayer.Synchronization.TransactionResultSuccess":
                    return typeof(PsrTransactionResultSuccess);
                case "PsrDataLayer.Synchronization.TransactionResultSuccessRequireResync":
                    return typeof(PsrTransactionResultSuccessRequireResync);

                // Generic types arrive with their type arguments inlined, each wrapped in brackets
                // with its assembly name after a comma and space. The arguments are separated by a
                // comma with no space, and the closing brackets follow. Every character has to
                // agree, including mscorlib and PsrDataLayer as the argument assembly names. Here,
                // the remote entity class key becomes PsrEntityClass, and the inner Guid to Guid
                // dictionary is kept as is.
                case "System.Collections.Generic.Dictionary`2[" +
                     "[PsrDataLayer.DataKeys.JalrotorEntityClass, PsrDataLayer]," +
                     "[System.Collections.Generic.Dictionary`2[" +
                     "[System.Guid, mscorlib]," +
                     "[System.Guid, mscorlib]], mscorlib]]":
                    return typeof(
                        global::System.Collections.Generic.Dictionary<PsrEntityClass, global::System.Collections.Generic.Dictionary<global::System.Guid, global::System.Guid>>);
                // This covers the serialized form of a Guid-keyed map of transaction results. The
                // value type binds to PsrTransactionResult through its alias, which is the same
                // target as the plain TransactionResult label above.
                case "System.Collections.Generic.Dictionary`2[" +
                     "[System.Guid, mscorlib]," +
                     "[PsrDataLayer.Synchronization.TransactionResult, PsrDataLayer]]":
                    return typeof(
                        global::System.Collections.Generic.Dictionary<global::System.Guid, PsrTransactionResult>);

                // This label uses the namespace segment DataKey, while the key labels that follow
                // use DataKeys. Each one matches only in the form written here.
                case "PsrDataLayer.DataKey.JalrotorKey":
                    return typeof(PsrKey);
                case "PsrDataLayer.DataKeys.CredentialCheckKey":
                    return typeof(CredentialCheckKey);
                case "PsrDataLayer.DataKeys.DataBindingKey":
                    return typeof(DataBindingKey);
                case "PsrDataLayer.DataKeys.DataRightKey":
                    return typeof(DataRightKey);
                case "PsrDataLayer.DataKeys.DataTagKey":
                    return typeof(DataTagKey);
                case "PsrDataLayer.DataKeys.ObjectWithIdKey":
                    return typeof(ObjectWithIdKey);
                // The PsrKeyType alias names PsrEntityClass, which is the same local type used as
                // the dictionary key at the Dictionary label above. A standalone entity class
                // value and a dictionary keyed by it therefore agree on one type.
                case "PsrDataLayer.DataKeys.JalrotorEntityClass":
                    return typeof(PsrKeyType);

                // The behaviour types keep the same simple names on both sides. Only the namespace
                // changes, from PsrDataLayer.Behaviours to PsrApi.Data.Behaviours.
                case "PsrDataLayer.Behaviours.PsrBehaviours":
                    return typeof(PsrBehaviours);
                case "PsrDataLayer.Behaviours.PsrBehaviour":
                    return typeof(PsrBehaviour);
                case "PsrDataLayer.Behaviours.PsrIncludeBehaviour":
                    return typeof(PsrIncludeBehaviour);

// FilterGroup
                case "PsrDataLayer.FilterObjects.ListFilterGroupDataObject":
                    // Each filter group name maps to a type with the same name plus the Psr
                    // prefix. Every group that can appear in a payload needs its own label, or it
                    // is looked up by its remote name.
                    return typeof(PsrListFilterGroupDataObject);
                case "PsrDataLayer.FilterObjects.ListFilterGroupOrganisationUnit":
                    return typeof(PsrListFilterGroupOrganisationUnit);
                case "PsrDataLayer.FilterObjects.ListFilterGroupOrganisationUnitType":
                    return typeof(PsrListFilterGroupOrganisationUnitType);
                case "PsrDataLayer.FilterObjects.ListFilterGroupForm":
                    return typeof(PsrListFilterGroupForm);
                case "PsrDataLayer.FilterObjects.ListFilterGroupRight":
                    return typeof(PsrListFilterGroupRight);
                case "PsrDataLayer.FilterObjects.ListFilterGroupRightTemplate":
                    return typeof(PsrListFilterGroupRightTemplate);
                case "PsrDataLayer.FilterObjects.ListFilterGroupContent":
                    return typeof(PsrListFilterGroupContent);
                case "PsrDataLayer.FilterObjects.ListFilterGroupDocumentExtension":
                    return typeof(PsrListFilterGroupDocumentExtension);
                case "PsrDataLayer.FilterObjects.ListFilterGroupTag":
                    return typeof(PsrListFilterGroupTag);
                case "PsrDataLayer.FilterObjects.ListFilterGroupFavourite":
                    return typeof(PsrListFilterGroupFavourite);
                case "PsrDataLayer.FilterObjects.ListFilterGroupLogbook":
                    return typeof(PsrListFilterGroupLogbook);
                case "PsrDataLayer.FilterObjects.ListFilterGroupTrigger":
                    return typeof(PsrListFilterGroupTrigger);
                case "PsrDataLayer.FilterObjects.ListFilterGroupTriggerType":
                    return typeof(PsrListFilterGroupTriggerType);
                case "PsrDataLayer.FilterObjects.ListFilterGroupTriggerRead":
                    return typeof(PsrListFilterGroupTriggerRead);
                case "PsrDataLayer.FilterObjects.ListFilterGroupLogbookEvent":
                    return typeof(PsrListFilterGroupLogbookEvent);
                case "PsrDataLayer.FilterObjects.ListFilterGroupApplicationType":
                    return typeof(PsrListFilterGroupApplicationType);
                case "PsrDataLayer.FilterObjects.ListFilterGroupDataBinding":
                    return typeof(PsrListFilterGroupDataBinding);
                case "PsrDataLayer.FilterObjects.ListFilterGroupSeal":
                    return typeof(PsrListFilterGroupSeal);
                case "PsrDataLayer.FilterObjects.ListFilterGroupDeactivated":
                    return typeof(PsrListFilterGroupDeactivated);
                case "PsrDataLayer.FilterObjects.ListFilterGroupHasTag":
                    return typeof(PsrListFilterGroupHasTag);
                case "PsrDataLayer.FilterObjects.ListFilterGroupHasLock":
                    return typeof(PsrListFilterGroupHasLock);
                case "PsrDataLayer.FilterObjects.ListFilterGroupCredentialCheckResult":
                    return typeof(PsrListFilterGroupCredentialCheckResult);

// FilterObjects
                case "PsrDataLayer.FilterObjects.ListFilterObjectDataObject":
                    // The filter object labels mirror the group labels above, but each kind is
                    // listed separately. Adding a group type without its matching object type, or
                    // the reverse, leaves one of them unbound.
                    return typeof(PsrListFilterObjectDataObject);
                case "PsrDataLayer.FilterObjects.ListFilterObjectOrganisationUnit":
                    return typeof(PsrListFilterObjectOrganisationUnit);
                case "PsrDataLayer.FilterObjects.ListFilterObjectOrganisationUnitType":
                    return typeof(PsrListFilterObjectOrganisationUnitType);
                case "PsrDataLayer.FilterObjects.ListFilterObjectForm":
                    return typeof(PsrListFilterObjectForm);
                case "PsrDataLayer.FilterObjects.ListFilterObjectRight":
                    return typeof(PsrListFilterObjectRight);
                case "PsrDataLayer.FilterObjects.ListFilterObjectContent":
                    return typeof(PsrListFilterObjectContent);
                case "PsrDataLayer.FilterObjects.ListFilterObjectDocumentExtension":
                    return typeof(PsrListFilterObjectDocumentExtension);
                case "PsrDataLayer.FilterObjects.ListFilterObjectTag":
                    return typeof(PsrListFilterObjectTag);
                case "PsrDataLayer.FilterObjects.ListFilterObjectFavourite":
                    return typeof(PsrListFilterObjectFavourite);
                case "PsrDataLayer.FilterObjects.ListFilterObjectLogbook":
                    return typeof(PsrListFilterObjectLogbook);
                case "PsrDataLayer.FilterObjects.ListFilterObjectTrigger":
                    return typeof(PsrListFilterObjectTrigger);
                case "PsrDataLayer.FilterObjects.ListFilterObjectTriggerType":
                    return typeof(PsrListFilterObjectTriggerType);
                case "PsrDataLayer.FilterObjects.ListFilterObjectLogbookEvent":
                    return typeof(PsrListFilterObjectLogbookEvent);
                case "PsrDataLayer.FilterObjects.ListFilterObjectTriggerRead":
                    return typeof(PsrListFilterObjectTriggerRead);
                case "PsrDataLayer.FilterObjects.ListFilterObjectApplicationType":
                    return typeof(PsrListFilterObjectApplicationType);
                case "PsrDataLayer.FilterObjects.ListFilterObjectDataBinding":
                    return typeof(PsrListFilterObjectDataBinding);
                case "PsrDataLayer.FilterObjects.ListFilterObjectSeal":
                    return typeof(PsrListFilterObjectSeal);
                case "PsrDataLayer.FilterObjects.ListFilterObjectDeactivated":
                    return typeof(PsrListFilterObjectDeactivated);
                case "PsrDataLayer.FilterObjects.ListFilterObjectHasTag":
                    return typeof(PsrListFilterObjectHasTag);
                case "PsrDataLayer.FilterObjects.ListFilterObjectHasLock":
                    return typeof(PsrListFilterObjectHasLock);
                case "PsrDataLayer.FilterObjects.ListFilterObjectCredentialCheckResult":
                    return typeof(PsrListFilterObjectCredentialCheckResult);

// others
                case "PsrBusinessLayer.DataObjects.PendingDataRightTaskEncryptRightKey":
                    // Unlike the surrounding entries, this target keeps the remote simple name
                    // without a Psr prefix.
                    return typeof(PendingDataRightTaskEncryptRightKey);


// Authentication
// InternalObject
                case "JalrotorAuthOptionsLib.AuthOption":
                    // This name comes from an authentication options library whose names have no
                    // namespace beyond the library name. Its assembly name still plays no part in
                    // the match.
                    return typeof(AuthOption);
                // The plus sign marks RequiredFieldsFlags as nested inside AuthOption in the
                // remote assembly. On this side, the key is the separate PsrMultiFactorField type,
                // and the string values are kept as they are.
                case "System.Collections.Generic.Dictionary`2[" +
                     "[JalrotorAuthOptionsLib.AuthOption+RequiredFieldsFlags, JalrotorAuthOptionsLib]," +
                     "[System.String, mscorlib]]":
                    return typeof(global::System.Collections.Generic.Dictionary<PsrMultiFactorField, global::System.String>);


// Result
                case "PsrAuthenticationObjectLib.Authentication.AuthResult.AuthenticationResultCompleted":
                    // These are the authentication result shapes the client can receive. Each one
                    // binds to a type with the same simple name under
                    // PsrApi.Data.Authentication.AuthResult.
                    return typeof(AuthenticationResultCompleted);
                case "PsrAuthenticationObjectLib.Authentication.AuthResult.AuthenticationUserKeySignatureRequirement":
                    return typeof(AuthenticationUserKeySignatureRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthResult.AuthenticationResultLoginFailed":
                    return typeof(AuthenticationResultLoginFailed);
                case "PsrAuthenticationObjectLib.Authentication.AuthResult.PossibleAuthConfigurationRequirements":
                    return typeof(PossibleAuthConfigurationRequirements);
                case "PsrAuthenticationObjectLib.Authentication.AuthResult.PossibleAuthCredentialRequirements":
                    return typeof(PossibleAuthCredentialRequirements);

// CredentialRequirement
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthCredentialRequirement.AdPasswordCredentialRequirement":
                    // The credential requirement names carry the full remote namespace path. Only
                    // the final segment matches the local type name, so a change anywhere in the
                    // path needs a new label.
                    return typeof(AdPasswordCredentialRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthCredentialRequirement.AppAuthCredentialRequirement":
                    return typeof(AppAuthCredentialRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthCredentialRequirement.GoogleAuthCredentialRequirement":
                    return typeof(GoogleAuthCredentialRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthCredentialRequirement.PasswordHashCredentialRequirement":
                    return typeof(PasswordHashCredentialRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthCredentialRequirement.PkiCredentialRequirement":
                    return typeof(PkiCredentialRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthCredentialRequirement.RsaSecurIdTokenCredentialRequirement":
                    return typeof(RsaSecurIdTokenCredentialRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthCredentialRequirement.SafeNetOneTimePasswordCredentialRequirement":
                    return typeof(SafeNetOneTimePasswordCredentialRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthCredentialRequirement.SmartCardCredentialRequirement":
                    return typeof(SmartCardCredentialRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthCredentialRequirement.WindowsAuthCredentialRequirement":
                    return typeof(WindowsAuthCredentialRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthCredentialRequirement.YubicoOneTimePasswordCredentialRequirement":
                    return typeof(YubicoOneTimePasswordCredentialRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthCredentialRequirement.RadiusTokenCredentialRequirement":
                    return typeof(RadiusTokenCredentialRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthCredentialRequirement.OidcCredentialRequirement":
                    return typeof(OidcCredentialRequirement);

// ConfigurationRequirement
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthConfigRequirement.AppAuthConfigurationRequirement":
                    // The configuration requirements are a separate set from the credential
                    // requirements above. A factor can have an entry in one list and none in the
                    // other.
                    return typeof(AppAuthConfigurationRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthConfigRequirement.GoogleAuthConfigurationRequirement":
                    return typeof(GoogleAuthConfigurationRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthConfigRequirement.PasswordHashAuthConfigurationRequirement":
                    return typeof(PasswordHashAuthConfigurationRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthConfigRequirement.PkiConfigurationRequirement":
                    return typeof(PkiConfigurationRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthConfigRequirement.RsaSecurIdTokenConfigurationRequirement":
                    return typeof(RsaSecurIdTokenConfigurationRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthConfigRequirement.SafeNetOneTimePasswordConfigurationRequirement":
                    return typeof(SafeNetOneTimePasswordConfigurationRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthConfigRequirement.YubicoOneTimePasswordConfigurationRequirement":
                    return typeof(YubicoOneTimePasswordConfigurationRequirement);
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthConfigRequirement.SmartCardConfigurationRequirement":
                    return typeof(SmartCardConfigurationRequirement);

                // This requirement sits apart from the per-factor configuration entries but binds
                // the same way, by exact full name.
                case "PsrAuthenticationObjectLib.Authentication.AuthRequirement.AuthConfigRequirement.DeleteFactorConfigurationRequirement":
                    return typeof(DeleteFactorConfigurationRequirement);


// AuthFields
                case "PsrAuthenticationObjectLib.Authentication.AuthFields.AuthenticationFieldCollection":
                    // The field collection binds to the type imported from
                    // PsrApi.Data.Authentication.AuthFields.
                    return typeof(AuthenticationFieldCollection);
                case "PsrAuthenticationObjectLib.Authentication.AuthFields.AuthenticationField":
                    // AuthenticationField resolves through the using alias to
                    // PsrApi.Internals.AuthFlow.Data.AuthenticationField. A using alias takes
                    // precedence over the namespace import, so the remote AuthFields name binds to
                    // the internal type even though the AuthFields namespace is imported.
                    return typeof(AuthenticationField);
                // The dictionary's value type also goes through the alias, so it holds the same
                // internal AuthenticationField type that the single-field label above returns.
                case "System.Collections.Generic.Dictionary`2[" +
                     "[System.String, mscorlib]," +
                     "[PsrAuthenticationObjectLib.Authentication.AuthFields.AuthenticationField, PsrAuthenticationObjectLib]]":
                    return typeof(
                        global::System.Collections.Generic.Dictionary<
                            global::System.String,
                            AuthenticationField>);

                // LoginLock binds to the type of the same name under the AdditionalObjects
                // namespace.
                case "PsrAuthenticationObjectLib.Authentication.AdditionalObjects.LoginLock":
                    return typeof(LoginLock);
            }
            // Every name the table does not list, including the local Psr names that this client
            // writes itself, reaches the default binder. That binder loads the type by its
            // assembly and type name and throws a JsonSerializationException when it cannot be
            // resolved.
            return base.BindToType(assemblyName, typeName);
        }
    }
}
