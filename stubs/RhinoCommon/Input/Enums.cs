// Part of the stand-in for the Rhino host.
namespace Rhino.Input
{
    public enum GetResult
    {
        NoResult,
        Cancel,
        Nothing,
        Option,
        Number,
        Point,
        Object,
        String,
    }
}
