/*
 * Hooks assembly resolution at startup so that assemblies the runtime cannot find are loaded from
 * memory. The handler turns the requested name into a key and looks up a byte[] of that name in
 * the executing assembly's Properties.Resources.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows;

namespace Updater
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        /// <summary>
        /// The name is reduced to its simple name and dots become underscores. For example,
        /// "Newtonsoft.Json, Version=..." becomes "Newtonsoft_Json", the embedded resource key.
        /// Returning null lets the load fail as usual.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(Object sender, ResolveEventArgs args)
        {
            // 取程序集名称
            String assemblyName = args.Name.Contains(",") ? args.Name.Substring(0, args.Name.IndexOf(',')) : args.Name.Replace(".dll", "");

            // 替换.号，VS中不允许资源名称中出现点号
            assemblyName = assemblyName.Replace(".", "_");

            // 针对resources（本地化程序集名.resources）
            if (assemblyName.EndsWith("_resources"))
                return null;

            ResourceManager rm = new ResourceManager(GetType().Namespace + ".Properties.Resources", Assembly.GetExecutingAssembly());

            // 资源文件加载均为byte[]类型
            byte[] bytes = (byte[])rm.GetObject(assemblyName);

            // 返回程序集
            return bytes == null ? null : Assembly.Load(bytes);
        }

    }
}
