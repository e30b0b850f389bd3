/*
 * Marker attribute, allowed only on interfaces, with no members.
 */
using System;

namespace Daldevel.Ipc.Attributes
{
    [AttributeUsage(AttributeTargets.Interface)]
    public class GenerateProxyAttribute : Attribute
    {
    }
}
