/*
 * Declares the event handler signature that carries BradeLiaAuthArgs to subscribers.
 */
namespace BradeLia.Fab.Authentication
{
    public delegate void BradeLiaAuthEventHandler(object sender, BradeLiaAuthArgs e);
}
