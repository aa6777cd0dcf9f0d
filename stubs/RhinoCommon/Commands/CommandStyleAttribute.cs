// Part of the stand-in for the Rhino host.
namespace Rhino.Commands
{
    public class CommandStyleAttribute : System.Attribute
    {
        public CommandStyleAttribute(Style p0) { }
    }
}
