/*
 * Lets the user choose the install folder, defaulting to a subfolder of the 32-bit Program Files
 * directory, then creates it if needed and navigates to PageProgress with that path and the
 * version info. A folder that cannot be created resets the path to the default and keeps the user
 * on this page.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Updater
{
    /// <summary>
    /// PageSetupLocation.xaml 的交互逻辑
    /// </summary>
    public partial class PageSetupLocation :Page,ICancellablePage
    {
        private VersionInfo versionInfo;
        public PageSetupLocation(VersionInfo versionInfo)
        {
            InitializeComponent();
            this.versionInfo = versionInfo;

            //x32的机器上还不存在Program Files
            txtPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\CZB";
        }

        private void onClickBrowser(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.Description = "请选择一个安装路径";
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // A fixed subfolder name is appended to whatever the dialog returns, so the chosen
                // folder itself is never the install root.
                txtPath.Text = folderBrowserDialog.SelectedPath+ "\\CZB";
            }
            
        }

        private void onClickSetup(object sender, RoutedEventArgs e)
        {
            // The folder must exist before installation begins; creating it can fail, e.g. on a
            // protected or invalid path, and then the default is restored.
            if (!Directory.Exists(txtPath.Text))
            {
                try
                {
                    Directory.CreateDirectory(txtPath.Text);
                }
                catch
                {
                    MessageBox.Show("安装的路径不存在，建议您安装到默认位置或再次手动选择路径");
                    txtPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\CZB";
                    return;
                }
            }

            BeginSetup();

        }

        private void BeginSetup()
        {
            // Whatever is in the text box at click time becomes setupPath for the whole install.
            PageProgress pageProgress = new PageProgress(versionInfo,txtPath.Text);
            this.NavigationService.Navigate(pageProgress);
        }

        public void Cancel()
        {

        }

        public bool IsShowCloseBtn()
        {
            return true;
        }
    }
}
