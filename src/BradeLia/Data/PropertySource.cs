/*
 * Lists where a property value is read from, numbered explicitly from 0 to 13 with display text,
 * None the default. Members pair a source with a kind: shared, family or built-in parameters,
 * custom data, a class or hanger property, or CalculatedValue for a value computed rather than
 * read.
 */
using System.ComponentModel;


namespace BradeLia.Data
{
    public enum PropertySource
    {
		/// <summary>
		/// Values are explicit, so reordering lines keeps stored numbers; an unnumbered member
		/// added after CalculatedValue would get 14.
		/// </summary>
		[Description("None")]										None = 0,
		[Description("BIMPro Shared Parameter")]					BIMProSharedParameter = 1,
		[Description("BIMPro Family Parameter")]					BIMProFamilyParameter = 2,
		[Description("BIMPro Hanger Property")]						BIMProHangerProperty = 3,
		[Description("HangerWorks Shared Parameter")]				HangerWorksSharedParameter = 4,
		[Description("HangerWorks Family Parameter")]				HangerWorksFamilyParameter = 5,
		[Description("Revit Shared Parameter")]						RevitSharedParameter = 6,
		[Description("Revit Built In Parameter")]					RevitBuiltInParameter = 7,
		[Description("Revit Family Parameter")]						RevitFamilyParameter = 8,
		[Description("Revit Custom Data")]							RevitCustomData = 9,
		[Description("Class Property")]								ClassProperty = 10,
		[Description("SysQue Shared Parameter")]					SysQueSharedParameter = 11,
		[Description("Victaulic Shared Parameter")]					VictaulicSharedParameter = 12,
		[Description("Calculated Value")]							CalculatedValue = 13
    }
}
