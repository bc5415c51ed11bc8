/*
 * Gives a typed COM view of a Windows Script Host shortcut, reading its full name and reading or
 * writing its target path.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// TypeIdentifier and the Guid let this locally declared interface match the COM type, without
    /// a separate interop assembly.
    /// </summary>
    [TypeIdentifier]
    [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [ComImport]
    [DefaultMember("FullName")]
    public interface IWshShortcut
    {
        [DispId(0)]
        string FullName { [MethodImpl(MethodImplOptions.InternalCall)][DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(1005)]
        string TargetPath { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1005)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(1005)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

    }
}
