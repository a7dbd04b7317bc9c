/*
 * Resolves every on-disk location the app uses from a single base folder and creates the folders
 * on request. The file and folder paths are recomputed from BaseDirectory on each read, so
 * reassigning it redirects all of them.
 */
using System;
using System.IO;

namespace OtterClip.Core
{
    public static class AppPaths
    {
        /// <summary>Mutable base directory; defaults to the user's application data folder.</summary>
        public static string BaseDirectory { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "OtterClip");
        // %AppData%/OtterClip
        public static string DatabaseFile   => Path.Combine(BaseDirectory, "history.db");
        public static string KeyFile        => Path.Combine(BaseDirectory, "key.bin");
        public static string SettingsFile   => Path.Combine(BaseDirectory, "settings.json");
        public static string ImagesDirectory => Path.Combine(BaseDirectory, "images");

        /// <summary>
        /// Can run on every start, because CreateDirectory leaves folders that already exist as
        /// they are.
        /// </summary>
        public static void EnsureCreated()
        {
            Directory.CreateDirectory(BaseDirectory);
            Directory.CreateDirectory(ImagesDirectory);
        }
    }
}
