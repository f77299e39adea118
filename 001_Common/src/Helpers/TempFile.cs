using System.IO;

namespace Common.Helpers
{
    public static class TempFile
    {
        /// <summary>Copies the stream, from its start, into a new temporary file.</summary>
        /// <returns>The path of the file; the caller deletes it.</returns>
        public static string WriteFile(Stream stream)
        {
            string path = Path.GetTempFileName();
            using (FileStream file = File.Create(path))
            {
                if (stream.CanSeek)
                    stream.Position = 0;
                stream.CopyTo(file);
            }
            return path;
        }
    }
}
