/*
 * Declares the two worksheet members this code uses: the Columns range and the Range indexer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [ComImport, TypeIdentifier, Guid("000208D8-0000-0000-C000-000000000046")]
    public interface _Worksheet
    {
        /// <summary>
        /// Returns all columns as one Range; callers narrow it further or set ColumnWidth on it.
        /// </summary>
        [DispId(0xf1)]
        Range Columns
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0xf1)][return: MarshalAs(UnmanagedType.Interface)] get;
        }

        /// <summary>
        /// Exposed to COM as Range but called as an indexer in C#: sheet["A1", "C1"] gives cells A1
        /// through C1, and Cell2 is optional for a single address.
        /// </summary>
        [IndexerName("Range"), DispId(0xc5)]
        Range this[[In, MarshalAs(UnmanagedType.Struct)] object Cell1, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Cell2]
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0xc5)][return: MarshalAs(UnmanagedType.Interface)] get;
        }
    }
}
