/*
 * The signature for reporting an integer progress value together with a message.
 */
namespace TELSAZO.Grade.Extensions
{
    public delegate void ProgressCallback(int progress, string message);
}
