using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Support;

namespace App.Contracts
{
    /// <summary>
    /// Start-up helpers of the migration tool: whether it runs from a development build, and the
    /// registration of the new database files with the product that opens them.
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
        /// Database files (the extension DatabaseCreation gives them) open in the product installed
        /// beside this program, with the arguments the main window starts it with, for the current
        /// user.
        /// </summary>
        public static void SetAssociation()
        {
            string product = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "KitBaseConsoleForGrid.exe");
            using (RegistryKey command = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + StringTable.GetString(84731) + @"\shell\open\command"))
            {
                command.SetValue("", "\"" + product + "\" open \"%1\"");
            }
        }
    }
}
