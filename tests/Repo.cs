using System.IO;

namespace Tests
{
    static class Repo
    {
        /// <summary>The repository's root: the folder above the test assembly's bin folder.</summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Repo).Assembly.Location), ".."));
    }
}
