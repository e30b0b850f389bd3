using System.IO;

namespace Daldevel.Ipc
{
    /// <summary>
    /// The pipe's wire form, in BinaryWriter's length-prefixed UTF-8 strings.
    /// Call: method name, Int32 count, then each argument. Reply: Boolean ok, then the result, or the error's message.
    /// A nullable string is a Boolean (present) followed by the string when present.
    /// </summary>
    internal static class PipeWire
    {
        public static void WriteString(BinaryWriter writer, string value)
        {
            writer.Write(value != null);
            if (value != null)
            {
                writer.Write(value);
            }
        }

        public static string ReadString(BinaryReader reader)
        {
            return reader.ReadBoolean() ? reader.ReadString() : null;
        }
    }
}
