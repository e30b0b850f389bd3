/*
 * Casts the value to T; a mismatched type throws InvalidCastException.
 */
namespace Daldevel.Ipc.Proxy
{
    public static class ProxyTypeConverter
    {
        public static T ConvertType<T>(object value)
        {
            return (T)value;
        }
    }
}
