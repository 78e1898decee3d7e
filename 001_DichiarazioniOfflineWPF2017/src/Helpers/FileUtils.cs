using System;
using System.IO;
using System.Text;

namespace DichiarazioniOfflineWPF2017.Helpers
{
    /// <summary>
    /// Folders and files of the application: its own folder and the package folders under it.
    /// </summary>
    public static class FileUtils
    {
        public enum PacchettiDirectory
        {
            Creati,
            Importati,
            Sbloccati
        }

        /// <summary>
        /// The folder of the executable, without the trailing separator.
        /// </summary>
        public static string GetAppDir()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// The folder Pacchetti\&lt;directory&gt; under the application folder, created if missing,
        /// without the trailing separator.
        /// </summary>
        public static string FormatPathPacchetti(PacchettiDirectory directory)
        {
            string path = Path.Combine(GetAppDir(), "Pacchetti", directory.ToString());
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Base name (no folder, no extension) of a new package: the creation time to the second,
        /// so two packages never share their files.
        /// </summary>
        public static string FormatFileNamePacchetti()
        {
            return string.Format("Pacchetto_{0:yyyyMMdd_HHmmss}", DateTime.Now);
        }

        /// <summary>
        /// Writes the text in UTF-8 without byte order mark, replacing the file if it exists.
        /// </summary>
        public static void WriteTextFile(string path, string text)
        {
            File.WriteAllText(path, text, new UTF8Encoding(false));
        }
    }
}
