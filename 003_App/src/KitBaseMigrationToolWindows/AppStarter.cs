using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace App.Contracts
{
    /// <summary>
    /// Start-up helpers of the migration tool: whether it runs from a development build, and the
    /// registration of the old database files with this program.
    /// </summary>
    internal static class AppStarter
    {
        /// <summary>
        /// A development build runs from the output folder of the source project, whose name is in
        /// the program's path.
        /// </summary>
        public static bool IsDevelopmentMode
        {
            get { return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location).Contains("KitBaseMigrationToolWindows"); }
        }

        /// <summary>
        /// Opens files of the old database's type with this program, for the current user.
        /// </summary>
        public static void SetAssociation()
        {
            string extension = Path.GetExtension(KitImporter.FileFilterPattern);
            string programId = typeof(AppStarter).Assembly.GetName().Name;
            using (RegistryKey classes = Registry.CurrentUser.CreateSubKey(@"Software\Classes"))
            {
                using (RegistryKey extensionKey = classes.CreateSubKey(extension))
                {
                    extensionKey.SetValue("", programId);
                }
                using (RegistryKey command = classes.CreateSubKey(programId + @"\shell\open\command"))
                {
                    command.SetValue("", "\"" + System.Environment.ProcessPath + "\" \"%1\"");
                }
            }
        }
    }
}
