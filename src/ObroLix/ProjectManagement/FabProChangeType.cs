/*
 * Kinds of change: Add, Remove or Update, with None as zero.
 */
namespace ObroLix.ProjectManagement
{
    public enum FabProChangeType
    {
        None,
        Add,
        Remove,
        Update
    }

}
