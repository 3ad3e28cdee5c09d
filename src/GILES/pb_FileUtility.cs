using System.IO;

namespace GILES
{
    /// <summary>
    /// Checks and writes the files the editor saves.
    /// </summary>
    public static class pb_FileUtility
    {
        /// <summary>
        /// Trims the path and writes its separators as '/'.
        /// </summary>
        public static string SanitizePath(string path)
        {
            return string.IsNullOrEmpty(path) ? "" : path.Trim().Replace('\\', '/');
        }

        /// <summary>
        /// True when the path names a file with the given extension, a name before it and no
        /// character a file name may not hold, in a folder that exists (or the working folder).
        /// </summary>
        public static bool IsValidPath(string path, string extension)
        {
            if (string.IsNullOrEmpty(path) || !path.ToLower().EndsWith(extension.ToLower()))
                return false;

            string fileName = Path.GetFileName(path);
            string directory = Path.GetDirectoryName(path);

            return fileName.Length > extension.Length
                && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && (string.IsNullOrEmpty(directory) || Directory.Exists(directory));
        }

        public static void SaveFile(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }
    }
}
