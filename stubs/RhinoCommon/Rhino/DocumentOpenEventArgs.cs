// Part of the stand-in for the Rhino host.
namespace Rhino
{
    public class DocumentOpenEventArgs : DocumentEventArgs
    {
    }
}
