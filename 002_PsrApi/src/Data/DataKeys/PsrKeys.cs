/*
 * An empty PsrKey base and five empty subclasses, each usable wherever a PsrKey is expected.
 */
namespace PsrApi.Data.DataKeys
{
    public class PsrKey
    {
    }

    public class CredentialCheckKey : PsrKey
    {
    }

    public class DataBindingKey : PsrKey
    {
    }

    public class DataRightKey : PsrKey
    {
    }

    public class DataTagKey : PsrKey
    {
    }

    public class ObjectWithIdKey : PsrKey
    {
    }
}
