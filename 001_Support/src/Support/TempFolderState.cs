using System;

namespace Support {

/// <summary>
/// Keeps a development run apart from the regular data by moving the application's base path to a temporary folder.
/// </summary>
internal class TempFolderState
{
    private static bool currentDirectorySet;

    /// <summary>
    /// The check on the suffix keeps the path from being extended a second time on repeated calls.
    /// </summary>
    public static void EnsureTempFolder()
    {
        if (!AppContext.Instance.BasePath.Contains("_DEV__TEMP"))
        {
            AppContext.Instance.SetBasePath(AppContext.Instance.BasePath + "_DEV__TEMP");
            // Set only by this call; if the path already contained the suffix, the flag stays
            // false.
            currentDirectorySet = true;
        }
    }

    /// <summary>
    /// Whether the base path was moved to the temporary folder.
    /// </summary>
    public static bool IsTempFolderCreated => currentDirectorySet;

    /// <summary>
    /// The root directory of the log storage.
    /// </summary>
    public static string LogDirectory => AppContext.Instance.LogStorage.RootDirectory;

    /// <summary>
    /// The default location of the settings store.
    /// </summary>
    public static string DataDirectory => AppContext.Instance.SettingsStore.DefaultLocation;
}
}
