/*
 * Lists every token kind the tokeniser emits: literal text, the {{ }} and {% %} delimiters, names,
 * string and number literals, separators, comparison and logical operators, boolean keywords and
 * brackets.
 */
namespace Cane
{
    public enum TokenType
    {
        Text,
        StartVariable,
        EndVariable,
        StartTag,
        EndTag,
        Name,
        FilterSeparator,
        ParameterSeparator,
        String,
        Number,
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanEqual,
        LessThan,
        LessThanEqual,
        And,
        Or,
        Not,
        True,
        False,
        OpenBracket,
        CloseBracket
    }
}
