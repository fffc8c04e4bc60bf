/*
 * Plain data holders for a push button's name, id, tooltip, class directory, icon handles and
 * access level, with the split variant adding a split name.
 */
using System;
namespace BradeLia.Revit.Ribbon 
{
    internal class PushButtonDefinition
    {
        public string ButtonName { get; set; }
        public string ButtonId { get; set; }
        public string ToolTip { get; set; }
        public string ClassDirectory { get; set; }
        public IntPtr Icon { get; set; }
        public IntPtr SmallIcon { get; set; }
        public BtnAccess ButtonAccess { get; set; }
    }

    internal class SplitPushButtonDefinition : PushButtonDefinition
    {
        public string SplitName { get; set; }
    }
}
