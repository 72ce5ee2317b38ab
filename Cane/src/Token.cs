/*
 * Holds one lexed token: its kind, an untyped value, and the line and column numbers it carries.
 */
namespace Cane
{
    public class Token
    {
        public Token(TokenType tokenType, object value, int line, int column)
        {
            TokenType = tokenType;
            Value = value;
            Line = line;
            Column = column;
        }

        public TokenType TokenType { get; set; }

        public object Value { get; set; }

        public int Line { get; set; }

        public int Column { get; set; }
    }
}
