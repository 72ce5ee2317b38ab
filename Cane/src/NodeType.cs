/*
 * Lists node kinds in groups: content and control kinds, then logical and comparison operators,
 * negation, and finally literal and filter kinds.
 */
namespace Cane
{
    public enum NodeType
    {
        Text,
        Variable,
        Parameter,
        Indexed,
        For,
        Block,
        If,
        Boolean,

        And,
        Or,
        Equal,
        NotEqual,
        GreaterThan,
        LessThan,
        GreaterThanEqual,
        LessThanEqual,

        Not,

        String,
        Number,
        Filter
    }
}
