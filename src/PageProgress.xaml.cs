/*
 * Carries out the installation: once the page loads, a worker thread downloads the package from
 * versionInfo.versionUrl to a zip in the Internet cache folder, extracts it into setupPath, writes
 * the install path to the current user's registry and creates desktop and Start menu shortcuts, in
 * that order. Download progress and status text go into an UpdateInfo set as the page's
 * DataContext. The shared isCancelled flag, raised by Cancel or by any failure, stops the download
 * loop and makes the later steps return early. A five-second timer alternates two wallpaper images
 * until the install succeeds or is cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Windows.Threading;
using IWshRuntimeLibrary;
using Microsoft.Win32;
using File = System.IO.File;

namespace Updater
{
    /// <summary>
    /// PageProgress.xaml 的交互逻辑
    /// </summary>
    public partial class PageProgress : Page,ICancellablePage
    {
        /// <summary>
        /// Install folder chosen on an earlier page; the package is merged into it, and the
        /// registry value and both shortcuts point at it.
        /// </summary>
        private string setupPath;
        /// <summary>
        /// Holds Progress and State, which the download loop and InstallSoftware write from the
        /// worker thread.
        /// </summary>
        private UpdateInfo updateInfo;

        //更新文件来源，当前目标地址
        private VersionInfo versionInfo;

        //是否退出
        private bool isCancelled;

        public PageProgress(VersionInfo versionInfo, string setupPath)
        {
            InitializeComponent();
            this.setupPath = setupPath;
            this.versionInfo = versionInfo;
            this.updateInfo = new UpdateInfo();
            this.DataContext = updateInfo;
            // Work starts from Loaded rather than the constructor, so the page is already hosted
            // when the worker later navigates forward or back.
            this.Loaded += PageProgress_Loaded;
        }

        private void PageProgress_Loaded(object sender, RoutedEventArgs e)
        {
            BeginUpdate();

            //轮播动图的计时器
            DispatcherTimer timer = new DispatcherTimer();
            timer.Tick += timer_Tick;
            // Ticks every 5 seconds; the handler stops the timer on the first tick after
            // wallPaperIndex becomes 0 or the install is cancelled.
            timer.Interval = new TimeSpan(0, 0, 0, 5);
            timer.Start();

        }

        /// <summary>
        /// Wallpaper number: 1 and 2 alternate, and 0, set when installation succeeds, stops the
        /// timer.
        /// </summary>
        Int32 wallPaperIndex = 1;

        void timer_Tick(object sender, EventArgs e)
        {
            if (wallPaperIndex == 0 || isCancelled)
            {
                DispatcherTimer timer = sender as DispatcherTimer;
                timer.Stop();
                return;
            }

            // Flips between the two images; e.g. a tick with index 1 shows wallpaper2.png and the
            // next one wallpaper1.png.
            if (wallPaperIndex == 1)
            {
                wallPaperIndex = 2;
            }
            else if (wallPaperIndex == 2)
            {
                wallPaperIndex = 1;
            }

            imgWallpaper.Source = new BitmapImage(new Uri("wallpaper" + wallPaperIndex + ".png", UriKind.Relative));

            
        }

        /// <summary>
        /// Runs every step in sequence on one worker thread; steps after the download check
        /// isCancelled themselves, and any exception skips the remaining steps.
        /// </summary>
        private void BeginUpdate()
        {
            Thread oThreadRequest = new Thread(delegate ()
            {
                try
                {
                    // The whitelist has to be filled before InstallSoftware, whose CopyDir step
                    // consults it.
                    InitialFileWhiteList();
                    BeginCheckUpdate();

                    //下载新的文件
                    HttpDownload(this.versionInfo.versionUrl, downloadFilePath);

                    //安装软件
                    InstallSoftware();

                    //修改注册表
                    WriteRegistry();

                    //生成快捷方式
                    CreateShortcut();

                }
                catch (Exception ex)
                {
                    // Raising the flag stops the wallpaper timer; the error box is shown from the
                    // worker thread before the page goes back on the UI thread.
                    isCancelled = true;
                    MessageBox.Show("安装过程发生错误：\n" + ex.Message + ex.StackTrace+"请检查一下可能情况：\n1、未被防火墙或电脑管家阻止\n2、如果您正打开成长保的老版本程序，请关闭\n3、检查您电脑的网络是否通畅\n如果多次尝试依然无法正确安装，请联系管理员");

                    //失败了就返回上一步
                    this.Dispatcher.Invoke(delegate
                    {
                        // Returns to the page that navigated here, where the user can start again
                        // with a new PageProgress.
                        this.NavigationService.GoBack();
                    });

                    return;
                }



            });

            //执行请求
            oThreadRequest.Start();
        }

        /// <summary>
        /// File names CopyDir treats leniently: copied only when missing at the target, with a
        /// failed copy ignored.
        /// </summary>
        private List<string> fileWhiteList = new List<string>();

        private void InitialFileWhiteList()
        {
            fileWhiteList.Add("d3dcompiler_47.dll");
            fileWhiteList.Add("libcef.dll");
            fileWhiteList.Add("Newtonsoft.Json.dll");
            fileWhiteList.Add("Updater.exe");


        }

        private void onClickUpdate(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Fixed zip location in the current user's Internet cache folder; HttpDownload writes it
        /// and InstallSoftware extracts and deletes it.
        /// </summary>
        private string downloadFilePath = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache) + "\\czb_temp.zip";

        private void CreateShortcut()
        {

            if (isCancelled)
            {
                return;
            }

            WshShell shell = new WshShell();

            // Two passes over the same shortcut: i = 0 writes it to the desktop, i = 1 to the
            // Start menu folder.
            for (int i = 0; i < 2; i++)
            {
                string pathPrefix;

                //桌面
                if (i == 0)
                {
                    pathPrefix = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                }
                else
                {
                    pathPrefix = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu);
                }

                string fname = "成长宝.lnk";
                string link = System.IO.Path.Combine(pathPrefix, fname);
                IWshShortcut createShortcut = (IWshShortcut)shell.CreateShortcut(link);

                createShortcut.Description = "启动成长保";
                // Both shortcuts start the main executable inside setupPath with no arguments.
                createShortcut.TargetPath = setupPath + "\\CZB.exe";
                createShortcut.Save();
            }

        }

        private void BeginCheckUpdate()
        {

        }

        /// <summary>
        /// Streams the response into a fixed .temp file in 1 KB reads while updating progress, then
        /// moves it to path, so path only receives a complete download.
        /// </summary>
        public void HttpDownload(string url, string path)
        {
            string temp = System.IO.Path.GetDirectoryName(path) + "\\temp";
            Directory.CreateDirectory(temp);
            string tempFilePath = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache) + "\\.temp";
            // A leftover .temp from an earlier run is removed first so the Append mode below
            // starts from an empty file.
            if (File.Exists(tempFilePath))
            {
                File.Delete(tempFilePath);
            }

            FileStream fileStream = new FileStream(tempFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);

            //创建下载文件的请求
            HttpWebRequest request = HttpWebRequest.Create(url) as HttpWebRequest;

            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            // The expected size from the response header serves as the denominator of the progress
            // percentage.
            long totalBytes = response.ContentLength;
            long recvBytes = 0;

            Stream responseStream = response.GetResponseStream();

            byte[] buffer = new byte[1024];
            int size = responseStream.Read(buffer, 0, buffer.Length);

            while (size > 0)
            {

                // Cancellation is checked between reads: both streams are closed, the partial file
                // is deleted and path is left untouched.
                if (isCancelled)
                {
                    try
                    {
                        fileStream.Close();
                        responseStream.Close();
                        File.Delete(tempFilePath);
                    }
                    catch (Exception)
                    {
                    }


                    return;
                }
                fileStream.Write(buffer, 0, size);
                recvBytes += size;
                size = responseStream.Read(buffer, 0, buffer.Length);

                // Percent of bytes received so far, e.g. 512000 of 2048000 bytes gives 25.0, shown
                // with two decimals as 25.00.
                double progress = 1.0 * recvBytes / totalBytes * 100;
                updateInfo.Progress = progress;
                updateInfo.State = string.Format("下载进度：{0:F2}%", progress);

            }

            updateInfo.State = "正在解压文件，请耐心等待...";
            fileStream.Close();
            responseStream.Close();

            // File.Move throws when the destination exists, so an older zip at path is deleted
            // first.
            if (File.Exists(path))
            {
                File.Delete(path);
            }


            File.Move(tempFilePath, path);

            if (File.Exists(tempFilePath))
            {
                File.Delete(tempFilePath);
            }

        }

        /// <summary>
        /// Extracts into a new GUID-named folder under the Internet cache so ExtractToDirectory,
        /// which does not overwrite, starts from an empty folder, then merges that folder into
        /// setupPath.
        /// </summary>
        private void InstallSoftware()
        {

            if (isCancelled)
            {
                return;
            }

            string tempPath = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache) + "\\" + Guid.NewGuid().ToString();

            ZipFile.ExtractToDirectory(downloadFilePath, tempPath);
            // The zip is deleted before the merge, so an attempt whose copy fails needs a fresh
            // download.
            File.Delete(downloadFilePath);
            MoveDir(tempPath, setupPath);

            updateInfo.State = "安装成功！";
            // Setting index 0 ends the wallpaper loop and the page moves to the completion screen;
            // WriteRegistry and CreateShortcut still run afterwards on the worker thread.
            this.Dispatcher.Invoke(delegate
            {
                wallPaperIndex = 0;
                PageSetupComplete pageSetupComplete = new PageSetupComplete(setupPath);
                this.NavigationService.Navigate(pageSetupComplete);
            });




        }

        /// <summary>
        /// Recursively copies files and subfolders with overwrite; a whitelisted name already
        /// present at the target is skipped, and a copy error is rethrown unless the name is
        /// whitelisted.
        /// </summary>
        public void CopyDir(string fromDir, string toDir)
        {
            if (!Directory.Exists(fromDir))
            {
                return;
            }

            if (!Directory.Exists(toDir))
            {
                Directory.CreateDirectory(toDir);
            }


            string[] files = Directory.GetFiles(fromDir);
            foreach (string file in files)
            {
                string fileName = System.IO.Path.GetFileName(file);
                string toFileName = System.IO.Path.Combine(toDir, fileName);
                // E.g. libcef.dll already in toDir is skipped; libcef.dll absent is copied and a
                // failure swallowed; any other name is copied with overwrite and its failure
                // aborts the install.
                if (!fileWhiteList.Contains(fileName) || !File.Exists(toFileName))
                {
                    try
                    {
                        File.Copy(file, toFileName, true);
                    }
                    catch (Exception ex)
                    {
                        if (!fileWhiteList.Contains(fileName))
                        {
                            throw ex;
                        }
                    }

                }



            }

            string[] childDirs = Directory.GetDirectories(fromDir);
            foreach (string childDir in childDirs)
            {
                string childDirName = System.IO.Path.GetFileName(childDir);
                string toDirName = System.IO.Path.Combine(toDir, childDirName);
                CopyDir(childDir, toDirName);
            }
        }

        /// <summary>
        /// Copy-then-delete merge; removing the source is best effort, so a leftover extraction
        /// folder does not fail the install.
        /// </summary>
        public void MoveDir(string fromDir, string toDir)
        {
            if (!Directory.Exists(fromDir))
            {
                return;
            }

            CopyDir(fromDir, toDir);

            try
            {
                Directory.Delete(fromDir, true);
            }
            catch (Exception)
            {

            }



        }

        private void WriteRegistry()
        {
            if (isCancelled)
            {
                return;
            }
            RegistryHelper registryHelper = new RegistryHelper();

            // Stores setupPath as the InstallPath value under the given key of HKEY_CURRENT_USER.
            registryHelper.SetRegistryData(Registry.CurrentUser, @"SOFTWARE\CZB\Install", "InstallPath", setupPath);


        }

        /// <summary>
        /// Only raises the flag; running work notices it at the next download read or step
        /// boundary.
        /// </summary>
        public void Cancel()
        {
            isCancelled = true;
        }

        /// <summary>
        /// Returns true here, while PageSetupComplete returns false.
        /// </summary>
        public bool IsShowCloseBtn()
        {
            return true;
        }
    }
}
