/*
 * Declares synchronization types with no members; the five PsrTransactionResult subclasses let a
 * base-typed value carry the kind of outcome, as when LibraryTests reads a server
 * TransactionResultSuccess as a PsrTransactionResultSuccess.
 */
namespace PsrApi.Synchronization
{
    public class PsrIdMap
    {
    }

    public class PsrSyncProtocol
    {
    }

    public class PsrSyncServerChanges
    {
    }

    public class PsrSyncToServerArgs
    {
    }

    public class PsrSyncToServerResult
    {
    }

    public class PsrTransactionResult
    {
    }

    public class PsrTransactionResultError : PsrTransactionResult
    {
    }

    public class PsrTransactionResultDependencyError : PsrTransactionResult
    {
    }

    public class PsrTransactionResultException : PsrTransactionResult
    {
    }

    public class PsrTransactionResultSuccess : PsrTransactionResult
    {
    }

    public class PsrTransactionResultSuccessRequireResync : PsrTransactionResult
    {
    }
}
