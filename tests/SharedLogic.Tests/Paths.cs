using System.IO;
using System.Runtime.CompilerServices;

namespace SharedLogic.Tests
{
    internal static class Paths
    {
        /// <summary>A path in the repository, found from this source file's place in it.</summary>
        public static string Repo(string relative, [CallerFilePath] string here = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", relative));
        }
    }
}
