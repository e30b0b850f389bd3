/*
 * Named placeholders for the server's data objects, list filters and option kinds. Every class
 * here is empty, so these types differ only by their runtime type. They inherit Object's reference
 * equality, and a new instance carries no data. Only the option classes derive from PsrOption; all
 * other classes have no declared base.
 */
namespace PsrApi.Data
{
    /// <summary>
    /// Unlike PsrContainerItem, this class does not derive from PsrData, so it has no Id and cannot
    /// be used with ContentSearchExpression.
    /// </summary>
    public class PsrContainer
    {
    }

    public class PsrTag
    {
    }

    public class PsrDataBinding
    {
    }

    public class PsrLogbook
    {
    }

    public class PsrApplication
    {
    }

    public class PsrOrganisationUnit
    {
    }

    public class PsrOrganisationUnitGroup
    {
    }

    public class PsrServerKey
    {
    }

    public class PsrOrganisationUnitStructure
    {
    }

    public class PsrBatchRightItem
    {
    }

    public class PsrTemplateGroup
    {
    }

    public class PsrDataRightTemplate
    {
    }

    public class PsrDataTagTemplate
    {
    }

    public class PsrTagGlobalUsageInfo
    {
    }

    public class PsrDataTag
    {
    }

    public class PsrContainerInfo
    {
    }

    public class PsrContainerInfoField
    {
    }

    public class PsrDocumentData
    {
    }

    /// <summary>
    /// Not derived from PsrContainerItem or PsrContainer; a history object shares no members with
    /// either.
    /// </summary>
    public class PsrContainerItemHistory
    {
    }

    public class PsrContainerHistory
    {
    }

    public class PsrSealTemplate
    {
    }

    public class PsrSealTemplateLegitimate
    {
    }

    public class PsrNotifyTriggerAlert
    {
    }

    public class PsrNotifyTriggerAlertAdditionalData
    {
    }

    public class PsrNotifyTriggerConfig
    {
    }

    public class PsrNotifyTriggerConfigFilterObject
    {
    }

    public class PsrNotifyTrigger
    {
    }

    public class PsrForwardingRule
    {
    }

    public class PsrCredentialCheck
    {
    }

    public class PsrDataImage
    {
    }

    public class PsrContainerListFilter
    {
    }

    /// <summary>
    /// PsrListFilter is not a base of the filter-group or filter-object classes below, and none of
    /// them derives from another.
    /// </summary>
    public class PsrListFilter
    {
    }

    public class PendingDataRightTaskEncryptRightKey
    {
    }

    /// <summary>
    /// There are 22 filter-group classes. Each has a matching filter-object class, except
    /// RightTemplate.
    /// </summary>
    public class PsrListFilterGroupDataObject
    {
    }

    public class PsrListFilterGroupOrganisationUnit
    {
    }

    public class PsrListFilterGroupOrganisationUnitType
    {
    }

    public class PsrListFilterGroupForm
    {
    }

    public class PsrListFilterGroupRight
    {
    }

    /// <summary>
    /// This filter group has no matching filter-object class.
    /// </summary>
    public class PsrListFilterGroupRightTemplate
    {
    }

    public class PsrListFilterGroupContent
    {
    }

    public class PsrListFilterGroupDocumentExtension
    {
    }

    public class PsrListFilterGroupTag
    {
    }

    public class PsrListFilterGroupFavourite
    {
    }

    public class PsrListFilterGroupLogbook
    {
    }

    public class PsrListFilterGroupTrigger
    {
    }

    public class PsrListFilterGroupTriggerType
    {
    }

    public class PsrListFilterGroupTriggerRead
    {
    }

    public class PsrListFilterGroupLogbookEvent
    {
    }

    public class PsrListFilterGroupApplicationType
    {
    }

    public class PsrListFilterGroupDataBinding
    {
    }

    public class PsrListFilterGroupSeal
    {
    }

    public class PsrListFilterGroupDeactivated
    {
    }

    public class PsrListFilterGroupHasTag
    {
    }

    public class PsrListFilterGroupHasLock
    {
    }

    public class PsrListFilterGroupCredentialCheckResult
    {
    }

    /// <summary>
    /// There are 21 filter-object classes, named to pair with the filter groups above.
    /// </summary>
    public class PsrListFilterObjectDataObject
    {
    }

    public class PsrListFilterObjectOrganisationUnit
    {
    }

    public class PsrListFilterObjectOrganisationUnitType
    {
    }

    public class PsrListFilterObjectForm
    {
    }

    public class PsrListFilterObjectRight
    {
    }

    public class PsrListFilterObjectContent
    {
    }

    public class PsrListFilterObjectDocumentExtension
    {
    }

    public class PsrListFilterObjectTag
    {
    }

    public class PsrListFilterObjectFavourite
    {
    }

    public class PsrListFilterObjectLogbook
    {
    }

    public class PsrListFilterObjectTrigger
    {
    }

    public class PsrListFilterObjectTriggerType
    {
    }

    public class PsrListFilterObjectTriggerRead
    {
    }

    public class PsrListFilterObjectLogbookEvent
    {
    }

    public class PsrListFilterObjectApplicationType
    {
    }

    public class PsrListFilterObjectDataBinding
    {
    }

    public class PsrListFilterObjectSeal
    {
    }

    public class PsrListFilterObjectDeactivated
    {
    }

    public class PsrListFilterObjectHasTag
    {
    }

    public class PsrListFilterObjectHasLock
    {
    }

    public class PsrListFilterObjectCredentialCheckResult
    {
    }

    /// <summary>
    /// Thirteen option kinds derive from the empty PsrOption. Unlike PsrOptionList, none of them
    /// adds a member, so a selected value exists only on PsrOptionList.
    /// </summary>
    public class PsrOptionString : PsrOption
    {
    }

    public class PsrOptionPassword : PsrOption
    {
    }

    public class PsrOptionInteger : PsrOption
    {
    }

    public class PsrOptionDouble : PsrOption
    {
    }

    public class PsrOptionDateTime : PsrOption
    {
    }

    public class PsrOptionBoolean : PsrOption
    {
    }

    public class PsrOptionFile : PsrOption
    {
    }

    public class PsrOptionFolder : PsrOption
    {
    }

    public class PsrOptionTime : PsrOption
    {
    }

    public class PsrOptionIntegerExt : PsrOption
    {
    }

    public class PsrOptionDoubleExt : PsrOption
    {
    }

    /// <summary>
    /// The Ext, global-encrypted and signed variants are separate empty subclasses of PsrOption,
    /// not subclasses of the integer, double or string options.
    /// </summary>
    public class PsrOptionGlobalEncrypted : PsrOption
    {
    }

    public class PsrOptionSigned : PsrOption
    {
    }
}
