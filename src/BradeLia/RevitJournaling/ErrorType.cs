/*
 * Journal error kinds; None is zero and the others run from 1 to 5 implicitly.
 */
namespace BradeLia.RevitJournaling
{
    public enum ErrorType
    {
        None = 0,
        DBG_INFO,
        DBG_WARN,
        DBG_ERROR,
        Exception,
        QueueMinderStopped
    }
}
