using System.IO;

namespace SharedLogic.Tests
{
    internal static class Paths
    {
        /// <summary>A path in the repository, found from the test's output folder upwards.</summary>
        public static string Repo(string relative)
        {
            var dir = new DirectoryInfo(System.AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "SharedLogic.slnx")))
            {
                dir = dir.Parent;
            }

            return Path.Combine(dir.FullName, relative);
        }
    }
}
