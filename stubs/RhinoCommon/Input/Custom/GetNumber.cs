// Part of the stand-in for the Rhino host: prompts for a number.
namespace Rhino.Input.Custom
{
    public class GetNumber : GetBaseClass
    {
        public GetNumber() { }

        public GetResult Get() => Read(token =>
        {
            if (!TryParseNumber(token, out var n)) return false;
            _number = n;
            _result = GetResult.Number;
            return true;
        });
    }

    /// <summary>Prompts for options only.</summary>
    public class GetOption : GetBaseClass
    {
        public GetOption() { }
        public GetResult Get() => Read(token => false);
    }

    /// <summary>Prompts for a string: the next token.</summary>
    public class GetString : GetBaseClass
    {
        public GetString() { }

        public GetResult Get() => Read(Take);
        public GetResult GetLiteralString() => Read(Take);

        bool Take(string token)
        {
            _string = token;
            _result = GetResult.String;
            return true;
        }
    }
}
