/*
 * Carries a status code and a ready flag to status-change event handlers.
 */
namespace GraphMail
{
    internal sealed class StatusChangedEventArgs : System.EventArgs
    {
        public int StatusCode;

        public bool IsReady;
    }
}
