/*
 * Exposes only Add on Excel's Workbooks collection, returning the newly created Workbook.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [ComImport, Guid("000208DB-0000-0000-C000-000000000046"), TypeIdentifier, DefaultMember("_Default")]
    public interface Workbooks : IEnumerable
    {
        /// <summary>
        /// LCIDConversion(1) makes the runtime insert a locale ID as the second unmanaged argument;
        /// Template is optional and is passed as a VARIANT.
        /// </summary>
        [DispId(0xb5), LCIDConversion(1), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Workbook Add([Optional, MarshalAs(UnmanagedType.Struct), In] object Template);
    }
}
