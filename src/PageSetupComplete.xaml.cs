/*
 * Last page after a successful install: its start button launches the installed executable from
 * setupPath and shuts the updater down, and unlike the other pages it returns false from
 * IsShowCloseBtn.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace Updater
{
    /// <summary>
    /// PageSetupComplete.xaml 的交互逻辑
    /// </summary>
    public partial class PageSetupComplete : Page, ICancellablePage
    {
        private string setupPath;
        public PageSetupComplete(string setupPath)
        {
            InitializeComponent();
            this.setupPath = setupPath;
        }

        private void onClickStart(object sender, RoutedEventArgs e)
        {
            //启动
            Process.Start(setupPath + "\\CZB.exe");
            // Shutdown is reached only if Process.Start did not throw.
            Application.Current.Shutdown();

        }

        public void Cancel()
        {

        }

        public bool IsShowCloseBtn()
        {
            return false;
        }

        
    }
}
