namespace IWshRuntimeLibrary
{
    using System.Runtime.InteropServices;

    #region WshShell

    /// <summary>
    /// COM interop of the Windows Script Host shell object (IWshShell3); only the member that is called is declared.
    /// Windows Script Host 外壳对象的 COM 互操作声明，只声明被调用的成员。
    /// </summary>
    [ComImport]
    [Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [CoClass(typeof(WshShellClass))]
    public interface WshShell
    {
        /// <summary>
        /// Creates a new shortcut, or opens an existing one, at the given path.
        /// 在给定路径创建新的快捷方式，或打开已有的快捷方式。
        /// </summary>
        [DispId(1002)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([In][MarshalAs(UnmanagedType.BStr)] string PathLink);
    }

    /// <summary>
    /// The shell object's COM class, created by <c>new WshShell()</c>.
    /// 外壳对象的 COM 类，由 <c>new WshShell()</c> 创建。
    /// </summary>
    [ComImport]
    [Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")]
    [ClassInterface(ClassInterfaceType.None)]
    public class WshShellClass
    {
    }

    #endregion WshShell
}
