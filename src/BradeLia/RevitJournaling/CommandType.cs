/*
 * Journal command kinds; None is zero and the rest run from 1 to 4.
 */
namespace BradeLia.RevitJournaling
{
    public enum CommandType
    {
        None = 0,
        Close,
        Command,
        Data,
        Directive
    }
}
