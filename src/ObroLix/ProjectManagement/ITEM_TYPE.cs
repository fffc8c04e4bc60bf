/*
 * Item kinds with explicit values 0 to 6, PIPE first and OTHER last.
 */
namespace ObroLix.ProjectManagement
{
	public enum ITEM_TYPE
	{
		PIPE = 0
	   ,FAMILY_INSTANCE = 1
	   ,FAB_PART = 2
	   ,DUCTWORK = 3
	   ,BUILDING_MATERIAL = 4
	   ,SPOOL = 5
	   ,OTHER = 6
	}
}
