using System;

namespace Daldevel.Utils
{
    public static class NamedPipeUtils
    {
        /// <summary>
        /// The pipe name for <paramref name="baseName"/> of the current user, so that two users' servers don't meet.
        /// </summary>
        public static string CreatePipeName(string baseName)
        {
            return baseName + "." + Environment.UserName;
        }
    }
}
