/*
 * Advice consists of a title plus rows, each pairing a CalviViaAdviceType with text.
 */
using TELSAZO.Grade;

namespace TELSAZO.Grade.Common
{
    interface IAdvice
    {
        string Title { get; }
        (CalviViaAdviceType type, string text)[] Rows { get; }
    }
}
