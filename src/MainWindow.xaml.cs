/*
 * The window stays hidden while it requests the latest version info. On success it reads the
 * install path from the current user's registry. With no path it shows the setup-location page.
 * Otherwise it compares the installed executable's file version with the latest and minimum
 * versions, then shows the update page with the result. Any request or parse failure shows a
 * message and closes the window.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;
using Newtonsoft.Json;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Updater
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Filled from the server reply before any page is built; IsNeedUpdate and both pages read
        /// it.
        /// </summary>
        private VersionInfo versionInfo;

        private class UpdateCompareInfo
        {
            public string setupPath;
            public int majorPart;
            public int minorPart;
        }

        public MainWindow()
        {
            InitializeComponent();

            frame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
            // The handler casts the frame content to ICancellablePage with no null check, so every
            // page placed in the frame must implement it.
            frame.Navigated += frame_Navigated;

            // Made visible only by the success branch of the version request.
            this.Visibility = Visibility.Hidden;
            BeginGetLatestVersion();
        }

        private void frame_Navigated(object sender, NavigationEventArgs e)
        {
            var page = frame.Content as ICancellablePage;
            this.imgClose.Visibility = page.IsShowCloseBtn() ? Visibility.Visible : Visibility.Hidden;
        }

        private void ShowSetupOrUpdatePage()
        {
            string setupPath = GetSetupPath();
            
            if (string.IsNullOrEmpty(setupPath))
            {
                var pageSetupLocation = new PageSetupLocation(versionInfo);
                frame.Content = pageSetupLocation;
            }
            else
            {
                // true means a required update, false means none and null means optional, as
                // returned by IsNeedUpdate.
                bool? needUpdate = IsNeedUpdate(setupPath);

                var pageUpdate = new PageUpdate(versionInfo, setupPath, needUpdate);
                frame.Content = pageUpdate;
            }
        }

        private string GetSetupPath()
        {
            var registry = new RegistryHelper();

            // GetRegistryData returns "" when the key or value is absent; that is mapped to null
            // so the caller takes the setup branch.
            var path = registry.GetRegistryData(Registry.CurrentUser, @"SOFTWARE\CZB\Install", "InstallPath");

            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            else
            {
                return path;
            }
        }

        /// <summary>
        /// 判断程序时候需要更新
        /// </summary>
        /// <returns>true - 需要,false - 不需要,null - 可选更新</returns>
        private bool? IsNeedUpdate(string setupPath)
        {
            // Only the major and minor parts are compared; build and revision are ignored. Example
            // with latest "3.2" and min "2.5": an installed 3.2 gives false; 2.4 or 1.9 gives
            // true; 2.5, 3.0 or 4.0 gives null. A missing executable, or a version string with
            // fewer than two numeric parts, throws and is treated as required.
            try
            {
                var file = Path.Combine(setupPath, "CZB.exe");

                var fvInfo = FileVersionInfo.GetVersionInfo(file);

                var latestVersionNumbers = versionInfo.latestVersion.Split('.');

                var minVersionNumbers = versionInfo.minVersion.Split('.');

                var latestVersionMajor = int.Parse(latestVersionNumbers[0]);

                var latestVersionMinor = int.Parse(latestVersionNumbers[1]);

                var minVersionMajor = int.Parse(minVersionNumbers[0]);

                var minVersionMinor = int.Parse(minVersionNumbers[1]);

                // Checked first, so an install matching the latest version is never reported as
                // required.
                if (latestVersionMajor == fvInfo.FileMajorPart && latestVersionMinor == fvInfo.FileMinorPart)
                {
                    return false;
                }

                if (fvInfo.FileMajorPart < minVersionMajor)
                    return true;

                if (fvInfo.FileMajorPart == minVersionMajor && fvInfo.FileMinorPart < minVersionMinor)
                    return true;
            }
            catch (Exception)
            {
                return true;
            }

            return null;
        }

        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Returning early keeps a click on the close image from starting a drag, so its own
            // click handler still runs.
            if (e.OriginalSource == imgClose)
            {
                return;
            }

            if (e.OriginalSource is Image || e.OriginalSource is Grid)
            {
                this.DragMove();
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var button = MessageBox.Show("确定要退出成长保安装程序吗？退出后安装将无法正常进行", "系统提示",
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (button == MessageBoxResult.Yes)
            {
                // The current page is cancelled before the window closes.
                var page = frame.Content as ICancellablePage;

                page.Cancel();

                this.Close();
            }
        }

        private void BeginGetLatestVersion()
        {
            var wtRequest = new WTRequest();

            wtRequest.api = "elrabex/api/getNewAppVersion?appName=windows";
            

            // The first callback is empty. The window is driven by the error callback and by the
            // last callback, which receives the response text.
            HttpRequest.sendRequestPost<string>(wtRequest, result =>
            {

            }, (errCode, errMsg) =>
            {
                MessageBox.Show(errMsg);
                this.Close();
            }, "GET", true, resultStr =>
            {
                try
                {
                    // The catch also covers an empty or null body, where result is null and
                    // reading code throws.
                    var result = JsonConvert.DeserializeObject<AppVersionResult>(resultStr);

                    if(result.code == 200)
                    {
                        this.Visibility = Visibility.Visible;

                        // Must be set before ShowSetupOrUpdatePage, which passes it to the pages
                        // and to IsNeedUpdate.
                        versionInfo = result.versionInfo;

                        ShowSetupOrUpdatePage();
                    }
                    else
                    {
                        MessageBox.Show("获取最新版本错误，请稍后再试或在官网下载最新版本，错误原因：" + result.msg);
                        this.Close();
                    }
                    
                }
                catch(Exception)
                {
                    MessageBox.Show("获取最新版本错误，请稍后再试或在官网下载最新版本，错误原因：解析最新的版本信息失败");
                    this.Close();
                }

            });
        }

    }
}
