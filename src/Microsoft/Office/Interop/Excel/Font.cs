/*
 * Declares the two Excel Font properties this code uses, Bold and Underline, reached late-bound
 * through IDispatch with values carried as VARIANTs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// The Guid and TypeIdentifier let the runtime treat this interface as Excel's own Font
    /// interface; each call is dispatched by its DispId.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("0002084D-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Font
    {
        /// <summary>
        /// Typed object because it is marshalled as a VARIANT, so callers box values they assign
        /// and cast values they read.
        /// </summary>
        [DispId(0x60)]
        object Bold
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x60)][return: MarshalAs(UnmanagedType.Struct)] get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x60)][param: In, MarshalAs(UnmanagedType.Struct)] set;
        }

        [DispId(0x6a)]
        object Underline
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x6a)][return: MarshalAs(UnmanagedType.Struct)] get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x6a)][param: In, MarshalAs(UnmanagedType.Struct)] set;
        }
    }
}
