/*
 * Class attribute that keeps, in InterfaceType, the interface type given to its constructor.
 */
using System;

namespace Daldevel.Ipc.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ProxyImplementationAttribute : Attribute
    {
        public Type InterfaceType { get; }

        public ProxyImplementationAttribute(Type interfaceType)
        {
            InterfaceType = interfaceType;
        }
    }
}
