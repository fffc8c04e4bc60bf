/*
 * Declares the parts of Excel's Range interface this code uses: column width, font, and horizontal
 * and vertical alignment, all called through IDispatch by DispId.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// DefaultMember names _Default as the default member, and IEnumerable lets callers iterate the
    /// range with foreach.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), DefaultMember("_Default"), Guid("00020846-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Range : IEnumerable
    {
        /// <summary>
        /// Marshalled as a VARIANT, so a numeric width must be boxed when set and the value read
        /// back must be cast.
        /// </summary>
        [DispId(0xf2)]
        object ColumnWidth
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0xf2)][return: MarshalAs(UnmanagedType.Struct)] get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0xf2)][param: In, MarshalAs(UnmanagedType.Struct)] set;
        }

        /// <summary>
        /// Only a getter: formatting is changed by setting Bold or Underline on the returned Font,
        /// not by replacing it.
        /// </summary>
        [DispId(0x92)]
        Font Font
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x92)][return: MarshalAs(UnmanagedType.Interface)] get;
        }

        /// <summary>
        /// Takes an XlHAlign code as a VARIANT; for example, assigning xlHAlignCenter sends -4108.
        /// </summary>
        [DispId(0x88)]
        object HorizontalAlignment
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x88)][return: MarshalAs(UnmanagedType.Struct)] get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x88)][param: In, MarshalAs(UnmanagedType.Struct)] set;
        }
        
        /// <summary>
        /// Takes an XlVAlign code the same way; for example, xlVAlignTop sends -4160.
        /// </summary>
        [DispId(0x89)]
        object VerticalAlignment
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x89)][return: MarshalAs(UnmanagedType.Struct)] get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x89)][param: In, MarshalAs(UnmanagedType.Struct)] set;
        }
    }
}
