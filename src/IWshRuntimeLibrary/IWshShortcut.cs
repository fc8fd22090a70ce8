namespace IWshRuntimeLibrary
{
    using System.Runtime.InteropServices;
    using System.Reflection;

    #region IWshShortcut

    /// <summary>
    /// The shell link object allows you to create a new shortcut, modify an existing shortcut, and resolve a shortcut.
    /// 外壳链接对象允许您创建新的快捷键、修改现有的快捷键和解析快捷键。
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [DefaultMember("FullName")]
    public interface IWshShortcut
    {
        /// <summary>
        /// The description of the shortcut.
        /// 快捷方式的描述。
        /// </summary>
        string Description
        {
            // DispId values must match the WSH shell link dispatch interface; changing them breaks
            // late-bound calls.
            [DispId(1001)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(1001)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// The path of the file the shortcut points to.
        /// 快捷方式所指向的目标文件路径。
        /// </summary>
        string TargetPath
        {
            // TargetPath uses dispatch ID 1005 for both getter and setter, as COM property
            // accessors share one ID.
            [DispId(1005)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(1005)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// The Save method saves the Shell link object to disk.
        /// Save方法将Shell链接对象保存到磁盘。
        /// </summary>
        [DispId(2001)]
        void Save();
    }

    #endregion IWshShortcut
}
