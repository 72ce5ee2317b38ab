/*
 * Splits a template string into tokens, lazily as the sequence is enumerated. Outside markers it
 * gathers literal text; between {{ }} or {% %} it emits names, literals, operators and separators,
 * and it drops {# #} comments entirely. A single cursor _pos walks the string, _start marks where
 * pending text began, and _inTagOrVariable chooses whether ParseText or TagOrVariable takes the
 * next step. Each token records a 1-based line and column, found by rescanning the template up to
 * the cursor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Cane
{
    public class Tokeniser {
        readonly string _template;
        int _pos;
        /// <summary>
        /// Start of the pending text run; MatchName and MatchNumber also overwrite it, which is
        /// harmless because leaving a tag resets it.
        /// </summary>
        int _start;
        bool _inTagOrVariable;

        /// <summary>
        /// Private, so tokenising is only reached through the static GetTokens.
        /// </summary>
        Tokeniser(string template)
        {
            _template = template; 
        }

        /// <summary>
        /// Nothing is scanned until the result is enumerated, so tokenising errors surface during
        /// enumeration, not here.
        /// </summary>
        public static IEnumerable<Token> GetTokens(string template)
        {
            var tokeniser = new Tokeniser(template);
            return tokeniser.GetTokens();
        }

        IEnumerable<Token> GetTokens()
        {
            // Each enumeration scans from the start again, so the sequence can be walked twice.
            _start = _pos = 0;
            _inTagOrVariable = false;
            // Each pass makes one step in the current mode, and that step may yield zero or more
            // tokens.
            while (_pos < _template.Length)
            {
                if (_inTagOrVariable)
                {
                    foreach (var t in TagOrVariable())
                        yield return t;
                }
                else
                {
                    foreach (var t in ParseText())
                        yield return t;    
                }
            }
            // Flushes text after the last marker; for "Hi {{x}} there", _start is 8 after the
            // closer, so " there" is emitted.
            if (_pos > _start)
                yield return CreateToken(TokenType.Text, _template.Substring(_start, _pos - _start));
        }

        /// <summary>
        /// Either handles a marker at the cursor or absorbs one plain character into the pending
        /// text run.
        /// </summary>
        IEnumerable<Token> ParseText()
        {
            if (_template.Substring(_pos).StartsWith("{{"))
            {
                // Text before the marker is emitted first; _start is not reset here but when the
                // closer is reached.
                if (_pos > _start)
                    yield return CreateToken(TokenType.Text, _template.Substring(_start, _pos - _start));
                // The token is created before the cursor moves, so it carries the position of the
                // marker itself.
                yield return CreateToken(TokenType.StartVariable);
                _pos += 2;
                _inTagOrVariable = true;
            }
            else if (_template.Substring(_pos).StartsWith("{%"))
            {
                if (_pos > _start)
                    yield return CreateToken(TokenType.Text, _template.Substring(_start, _pos - _start));
                yield return CreateToken(TokenType.StartTag);
                _pos += 2;
                _inTagOrVariable = true;
            }
            else if (_template.Substring(_pos).StartsWith("{#"))
            {
                // Text before the comment is flushed, then _start jumps past the comment so its
                // content never becomes text.
                if (_pos > _start)
                    yield return CreateToken(TokenType.Text, _template.Substring(_start, _pos - _start));
                _pos += 2;
                MatchComment();
                _start = _pos;
            }
            else
            {
                // A plain character only extends the pending run; no token is produced.
                _pos++;
            }
        }

        IEnumerable<Token> TagOrVariable()
        {
            // Whitespace between tokens is discarded; there is no whitespace token.
            SkipWhiteSpace();

            switch (_template[_pos])
            {
                case '>':
                    // Bounds-checked lookahead: ">=" gives GreaterThanEqual, while ">" followed by
                    // anything else gives GreaterThan.
                    if (_pos+1 < _template.Length && _template[_pos + 1] == '=')
                    {
                        yield return CreateToken(TokenType.GreaterThanEqual);
                        _pos += 2;
                        break;
                    }
                    yield return CreateToken(TokenType.GreaterThan);
                    _pos++;
                    break;

                case '<':
                    if (_pos + 1 < _template.Length && _template[_pos + 1] == '=')
                    {
                        yield return CreateToken(TokenType.LessThanEqual);
                        _pos += 2;
                        break;
                    }
                    yield return CreateToken(TokenType.LessThan);
                    _pos++;
                    break;

                case '\'':
                    yield return MatchString('\'');
                    break;

                case '"':
                    yield return MatchString('"');
                    break;

                case '|':
                    yield return CreateToken(TokenType.FilterSeparator);
                    _pos++;
                    break;

                case ',':
                    yield return CreateToken(TokenType.ParameterSeparator);
                    _pos++;
                    break;

                case '(':
                    yield return CreateToken(TokenType.OpenBracket);
                    _pos++;
                    break;

                case ')':
                    yield return CreateToken(TokenType.CloseBracket);
                    _pos++;
                    break;

                // "!=" is NotEqual; a lone "!" is Not.
                case '!':
                    if (_pos + 1 < _template.Length && _template[_pos + 1] == '=')
                    {
                        yield return CreateToken(TokenType.NotEqual);
                        _pos += 2;
                        break;
                    }
                    yield return CreateToken(TokenType.Not);
                    _pos++;
                    break;

                // Order matters here: closers are tested before keywords, and keywords before
                // names, so "and" is never read as a Name.
                default:
                    var restOfTemplate = _template.Substring(_pos);
                    // Either closer leaves tag-or-variable mode, whichever opener began it.
                    if (restOfTemplate.StartsWith("}}"))
                    {
                        yield return CreateToken(TokenType.EndVariable);
                        _pos += 2;
                        // Text after the closer starts a fresh run.
                        _start = _pos;
                        _inTagOrVariable = false;
                    }
                    else if (restOfTemplate.StartsWith("%}"))
                    {
                        yield return CreateToken(TokenType.EndTag);
                        _pos += 2;
                        _start = _pos;
                        _inTagOrVariable = false;
                    }
                    else if (StartsWithKeyword(restOfTemplate, "and"))
                    {
                        yield return CreateToken(TokenType.And);
                        _pos += 3;
                    }
                    else if (StartsWithKeyword(restOfTemplate, "or"))
                    {
                        yield return CreateToken(TokenType.Or);
                        _pos += 2;
                    }
                    else if (StartsWithKeyword(restOfTemplate, "true"))
                    {
                        yield return CreateToken(TokenType.True);
                        _pos += 4;
                    }
                    else if (StartsWithKeyword(restOfTemplate, "false"))
                    {
                        yield return CreateToken(TokenType.False);
                        _pos += 5;
                    }
                    else if (char.IsLetter(_template[_pos]) || _template[_pos] == '_')
                    {
                        yield return MatchName();
                    }
                    else if (char.IsNumber(_template[_pos]))
                    {
                        yield return MatchNumber();
                    }
                    else if (restOfTemplate.StartsWith("=="))
                    {
                        yield return CreateToken(TokenType.Equal);
                        _pos += 2;
                    }
                    else
                    {
                        throw new ApplicationException(string.Format("Unexpected token in line {0} column {1}",
                                                                     GetLineNumber(), GetColumnNumber()));
                    }
                    break;
            }
        }

        /// <summary>
        /// True when text begins with the keyword followed by the end or a character that cannot
        /// continue a name; "or x" matches, "order" and "or.x" do not.
        /// </summary>
        static bool StartsWithKeyword(string text, string keyword)
        {
            if (!text.StartsWith(keyword, StringComparison.CurrentCultureIgnoreCase))
                return false;
            if (text.Length <= keyword.Length)
                return true;
            var next = text[keyword.Length];
            return !(char.IsLetterOrDigit(next) || next == '_' || next == '.');
        }

        /// <summary>
        /// Reads digits only, with no sign or decimal point; "3.5" yields Number 3, then the "."
        /// throws as unexpected.
        /// </summary>
        Token MatchNumber()
        {
            _start = _pos;
            while (_pos < _template.Length && char.IsNumber(_template[_pos]))
                _pos++;
            // Values outside the int range make int.Parse throw; the token's position is just
            // after the digits.
            return CreateToken(TokenType.Number, int.Parse(_template.Substring(_start, _pos - _start), CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Entered on the opening quote; a backslash makes the next character literal, so 'it\'s'
        /// gives it's and \n gives n.
        /// </summary>
        Token MatchString(char quote)
        {
            var sb = new StringBuilder();
            _pos++;
            while (_pos < _template.Length && _template[_pos] != quote)
            {
                if (_template[_pos] == '\\')
                {
                    // A backslash as the final character of the template throws.
                    if (++_pos >= _template.Length) 
                        throw new ApplicationException(string.Format("Unexpected token in line {0} column {1}", GetLineNumber(), GetColumnNumber()));    
                }
                sb.Append(_template[_pos]);
                _pos++;
            }
            // Steps over the closing quote.
            _pos++;
            return CreateToken(TokenType.String, sb.ToString());
        }

        void SkipWhiteSpace()
        {
            while (_pos < _template.Length && char.IsWhiteSpace(_template[_pos]))
                _pos++;
        }

        /// <summary>
        /// Dots are part of names, so "user.name" stays one Name token.
        /// </summary>
        Token MatchName()
        {
            _start = _pos;
            while (_pos < _template.Length && (char.IsLetterOrDigit(_template[_pos]) || _template[_pos] == '_' || _template[_pos] == '.'))
                _pos++;

            return CreateToken(TokenType.Name, _template.Substring(_start, _pos - _start));
        }

        /// <summary>
        /// Consumes up to and including "#}"; an unclosed comment swallows the rest of the
        /// template.
        /// </summary>
        void MatchComment()
        {
            while (_pos < _template.Length)
            {
                if (_template.Substring(_pos).StartsWith("#}", StringComparison.Ordinal))
                {
                    _pos += 2;
                    break;
                }
                _pos++;
            }
        }

        /// <summary>
        /// Position comes from the current cursor, so callers create tokens before or after
        /// advancing, which decides where a token appears to sit.
        /// </summary>
        Token CreateToken(TokenType tokenType, dynamic value = null)
        {
            return new Token(tokenType, value, GetLineNumber(), GetColumnNumber());
        }

        int GetLineNumber()
        {
            // 1-based count of '\n' characters before the cursor, so "\r\n" counts as one line
            // break.
            var count = 1;
            for (var i = 0; i < _template.Length && i < _pos; i++)
                if (_template[i] == '\n')
                    count++;
            return count;
        }

        /// <summary>
        /// Column restarts at 1 after each '\n'; for "ab\ncd" with _pos 4, the count runs 2, 3,
        /// reset to 1, then 2.
        /// </summary>
        int GetColumnNumber()
        {
            var count = 1;
            for (var i = 0; i < _template.Length && i < _pos; i++)
                if (_template[i] == '\n')
                    count = 1;
                else
                    count++;
            return count;
        }
    }
}
