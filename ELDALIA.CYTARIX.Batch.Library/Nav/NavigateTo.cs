/*
 * Switches the page shown in the main window's ContentFrame.
 */
using System.Windows;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.Library.Nav
{
    public class NavigateTo
    {
        private Window MainWindow { get; }

        public NavigateTo(Window mainWindow) => MainWindow = mainWindow;

        public void Page(Page fromPage, Page toPage)
        {
            // Pages are compared by Name, so a target whose Name equals the current page's Name is
            // not shown.
            if (fromPage.Name != toPage.Name) ((Frame)MainWindow.FindName("ContentFrame")).Content = toPage;
        }
    }
}
