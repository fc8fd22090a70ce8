using System;
using Microsoft.Win32;

namespace Updater
{
    /// <summary>
    /// Thin wrappers over Microsoft.Win32 registry keys; every method takes the hive root plus a
    /// subkey path relative to it.
    /// </summary>
    public class RegistryHelper
    {
        #region 获取注册表项的指定数据项的值

        /// <summary>

        /// 获取注册表项的指定数据项的值

        /// </summary>

        /// <param name="root">主键的根目录</param>

        /// <param name="subkey">要创建或打开的根目录中子键的名称或路径</param>

        /// <param name="name">数据项名称</param>

        /// <returns></returns>

        public string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string registData = "";

            // Opened writable even though only read; a missing subkey yields null and the method
            // returns an empty string rather than throwing.
            RegistryKey key = root.OpenSubKey(subkey, true);

            if (key != null)
            {
                // A missing value and a null value both collapse to an empty string, so callers
                // cannot tell them from a stored empty string.
                registData = key.GetValue(name)?.ToString() ?? "";
                key.Close();
            }

            return registData;
        }

        #endregion

        #region 在注册表指定项下创建新数据项

        /// <summary>

        /// 在注册表指定项下创建新数据项

        /// 如果该数据项已存在,则改写其值

        /// </summary>

        /// <param name="root">主键的根目录</param>

        /// <param name="subkey">要创建或打开的根目录中子键的名称或路径</param>

        /// <param name="name">数据项名称</param>

        /// <param name="value">数据项值</param>

        public void SetRegistryData(RegistryKey root, string subkey, string name, string value)
        {
            // CreateSubKey opens the key if it already exists, so an existing value of the same
            // name is overwritten.
            RegistryKey key = root.CreateSubKey(subkey);

            key.SetValue(name, value);
            key.Close();

        }

        #endregion

        #region 删除注册表数据项

        /// <summary>

        /// 删除注册表数据项

        /// </summary>

        /// <param name="root">主键的根目录</param>

        /// <param name="subkey">要创建或打开的根目录中子键的名称或路径</param>

        /// <param name="name">数据项名称</param>

        public void DeleteRegistryData(RegistryKey root, string subkey, string name)
        {

            RegistryKey key = root.OpenSubKey(subkey, true);

            // OpenSubKey returns null for a missing key, which leaves nothing to delete.
            if (key == null)
            {
                return;
            }

            string[] valueNames = key.GetValueNames();

            foreach (var item in valueNames)
            {

                if (string.Equals(item, name, StringComparison.OrdinalIgnoreCase))
                {

                    // Removes the value written by SetRegistryData.
                    key.DeleteValue(name);

                }

            }

            key.Close();

        }

        #endregion

        #region 判断数据项是否存在

        /// <summary>

        /// 判断数据项是否存在

        /// </summary>

        /// <param name="root">主键的根目录</param>

        /// <param name="subkey">要创建或打开的根目录中子键的名称或路径</param>

        /// <param name="name">数据项名称</param>

        public bool IsRegistryExist(RegistryKey root, string subkey, string name)
        {

            bool exists = false;

            RegistryKey key = root.OpenSubKey(subkey, true);

            // A missing subkey holds no value.
            if (key == null)
            {
                return exists;
            }

            // Checks value names, as stored with SetRegistryData.
            string[] valueNames = key.GetValueNames();
            key.Close();

            foreach (var item in valueNames)
            {
                // Registry value names are case-insensitive.
                if (string.Equals(item, name, StringComparison.OrdinalIgnoreCase))
                {
                    exists = true;

                    return exists;
                }
            }

            return exists;

        }

        #endregion
    }
}
