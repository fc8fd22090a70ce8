/*
 * Shows the available version's details and lets the user update, repair or skip. The three-state
 * isNeedUpdate picks the layout: null shows the skip button, true stresses that the installed
 * version is too old, and false relabels the page as a repair of the current version. Both update
 * and repair reinstall into the existing setupPath through PageProgress.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;
using System.IO;

namespace Updater
{
    /// <summary>
    /// PageUpdate.xaml 的交互逻辑
    /// </summary>
    public partial class PageUpdate : Page, ICancellablePage
    {
        private VersionInfo versionInfo;

        private string setupPath;

        public PageUpdate(VersionInfo versionInfo, string setupPath, bool? isNeedUpdate)
        {
            InitializeComponent();
            this.setupPath = setupPath;
            this.versionInfo = versionInfo;

            this.tbUpdateDetail.Text = versionInfo.content;
            this.lblVersionTitle.Content = versionInfo.latestVersion;

            //不发生任何报错的情况，是检测更新
            btnGiveup.Visibility = Visibility.Collapsed;
            // Only the null case offers skipping; true and false both leave btnGiveup collapsed.
            if ( !isNeedUpdate.HasValue )
            {
                btnGiveup.Visibility = Visibility.Visible;
            }
            else if ( isNeedUpdate == true )
            {
                this.lblUpdateSuggestion.HorizontalAlignment = HorizontalAlignment.Center;
                this.lblUpdateSuggestion.Margin = new Thickness(0, 442, 0, 0);

                this.lblUpdateSuggestion.Content = "您的版本过旧，本次更新对您很重要";
                
            }
            else
            {
                lblTitle.Content = "未发现更新的版本";
                this.lblUpdateSuggestion.Content = "如果您无法正常运行当前版本，则可以通过修复来重新安装";
                // The format string is cleared so the full sentence appears as written, without
                // any version format applied.
                this.lblVersionTitle.ContentStringFormat = null;
                this.lblVersionTitle.Content = "您的版本已经是最新的" + this.versionInfo.latestVersion;
                this.lblUpdateTitle.Visibility = Visibility.Hidden;
                this.tbUpdateDetail.Text = "如果遇到如下问题，您可以通过修复来重新安装：\n1、成长保程序始终无法正常打开\n2、快捷方式被误删了\n3、原先正常使用的功能现在出现高频率的崩溃情况";
                btnUpdate.Content = "修复";

            }

           
        }

        private void onClickSetup(object sender, RoutedEventArgs e)
        {
            // Update and repair never pick a new folder, so the existing installation folder must
            // still exist.
            if (!Directory.Exists(this.setupPath))
            {
                MessageBox.Show("找不到最近一次安装的路径，可能文件已被误删或其他破坏性软件删除，可前往成长保官网重新下载最新的Windows版本");
                return;
            }

            BeginSetup();
        }

        private void BeginSetup()
        {
            PageProgress pageProgress = new PageProgress(versionInfo, setupPath);
            this.NavigationService.Navigate(pageProgress);
        }

        public void Cancel()
        {

        }

        public bool IsShowCloseBtn()
        {
            return true;
        }

        /// <summary>
        /// Starts the installed executable with the argument "GiveupUpdate" and exits; a missing
        /// executable (Win32 error 2 or FileNotFoundException) leads to an offer to repair through
        /// onClickSetup.
        /// </summary>
        private void onClickGiveup(object sender, RoutedEventArgs e)
        {
            //更新功能跳过
            try
            {
                Process.Start(setupPath + "\\CZB.exe", "GiveupUpdate");
                Application.Current.Shutdown();
            }
            catch(System.ComponentModel.Win32Exception ex) when (ex.NativeErrorCode == 2)
            {
                var result = MessageBox.Show("安装目录中找不到您的成长保应用程序，是否利用本次更新尽心修复？", "系统提示", MessageBoxButton.YesNo);
                // onClickSetup reads neither argument, so null is passed for both.
                if (result == MessageBoxResult.Yes)
                    onClickSetup(null, null);
            }
            catch(FileNotFoundException)
            {
                var result = MessageBox.Show("安装目录中找不到您的成长保应用程序，是否利用本次更新尽心修复？", "系统提示", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                    onClickSetup(null, null);
            }
            catch(Exception ex)
            {
                // Any other launch error is only reported, and the updater stays open.
                MessageBox.Show("打开成长保应用失败，请手动打开。错误原因：\n"+ex.Message);
            }
            
        }
    }
}
