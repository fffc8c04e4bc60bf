/*
 * Marks an object that carries a settable flag for being edited.
 */
namespace BradeLia.Common.Interfaces
{
    public interface IEditable
    {
        bool IsBeingEdited { get; set; }
    }
}
