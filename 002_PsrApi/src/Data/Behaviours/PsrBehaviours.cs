/*
 * Three empty classes, with no members and no declared base type.
 */
namespace PsrApi.Data.Behaviours
{
    public class PsrBehaviours
    {
    }

    public class PsrBehaviour
    {
    }

    public class PsrIncludeBehaviour
    {
    }
}
