using System.Collections.Generic;
using System.Linq;
using Support;

namespace IxbeFen
{
    /// <summary>
    /// The settings behind SettingsForm: one row per stored licence key, with free rows up to
    /// the three keys the licence manager weighs; saving activates the keys entered.
    /// </summary>
    internal class SettingsList
    {
        private const int RowCount = 3;

        private readonly List<SettingsItem> settings = new List<SettingsItem>();

        public SettingsList()
        {
            foreach (string key in LicenseManager.Instance.StoredKeys)
            {
                settings.Add(new SettingsItem { Path = key });
            }
            while (settings.Count < RowCount)
            {
                settings.Add(new SettingsItem { Path = string.Empty });
            }
        }

        public List<SettingsItem> Settings
        {
            get { return settings; }
        }

        public void SaveSettings(out string errorMessage)
        {
            var keys = settings.Select(s => (s.Path ?? string.Empty).Trim()).Where(s => s.Length > 0).ToList();
            LicenseManager.Instance.ActivateKeys(keys, out errorMessage);
        }
    }

    /// <summary>
    /// One row of SettingsList.
    /// </summary>
    internal class SettingsItem
    {
        public string Path { get; set; }

        public void SelectNewPath()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.SelectedPath = Path;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Path = dialog.SelectedPath;
                }
            }
        }
    }
}
