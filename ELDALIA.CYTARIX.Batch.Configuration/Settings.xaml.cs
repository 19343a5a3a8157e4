using System;
using System.Windows;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.Configuration
{
    /// <summary>
    /// The settings tabs. A tab with unsaved changes marks the form dirty with the action that
    /// puts its saved values back; leaving that tab asks whether to discard the changes.
    /// </summary>
    public partial class Settings : Page
    {
        private static Action revertChanges;
        private int currentTab;

        public Settings()
        {
            InitializeComponent();
            SetFormClean();
        }

        public static void SetFormDirty(Action revert) => revertChanges = revert;

        public static void SetFormClean() => revertChanges = null;

        private void SettingsTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes of the lists inside the tabs bubble up to here too.
            if (e.Source != SettingsTabs || SettingsTabs.SelectedIndex == currentTab)
                return;

            if (revertChanges != null)
            {
                if (MessageBox.Show("This tab has unsaved changes. Discard them?", "Unsaved Changes", MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    SettingsTabs.SelectedIndex = currentTab;
                    return;
                }
                revertChanges();
                SetFormClean();
            }
            currentTab = SettingsTabs.SelectedIndex;
        }
    }
}
