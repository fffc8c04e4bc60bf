/*
 * Excel horizontal alignment codes; the numbers must match Excel's type library, since they are
 * sent to Excel unchanged.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlHAlign")]
    public enum XlHAlign
    {
        /// <summary>
        /// Center shares -4108 with XlVAlign's center, and distributed (-4117) and justify (-4130)
        /// share codes with XlVAlign too.
        /// </summary>
        xlHAlignCenter = -4108,
        xlHAlignCenterAcrossSelection = 7,
        xlHAlignDistributed = -4117,
        xlHAlignFill = 5,
        xlHAlignGeneral = 1,
        xlHAlignJustify = -4130,
        xlHAlignLeft = -4131,
        xlHAlignRight = -4152
    }
}
