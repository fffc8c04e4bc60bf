/*
 * Holds three shared string constants, each enclosed in angle brackets.
 */
namespace BradeLia.Common.Constants
{
	public static class Constants
	{
		public const string CreateNew = "<Create new>";
        public const string UnAssignedPackage = "<No Package Assigned>";
        public const string DefaultPrintSetting = "<Default>";
    }
}
