/*
 * Checks Cane's template engine. Template.Merge renders templates against a Context built by
 * NewContext, and Tokeniser.GetTokens splits template text into typed tokens. Good templates are
 * compared with their exact output. Bad ones are compared with part of the ApplicationException
 * message, which names a 1-based line and column for syntax errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cane;
using Xunit;

namespace FolderAgent.Tests
{
    public class CaneTests
    {
        /// <summary>
        /// One value of each kind the templates use: text, a date, a string array for loops, an
        /// int, a bool, and a Lazy whose dictionary answers user.name.
        /// </summary>
        static Context NewContext()
        {
            var context = new Context();
            context.SetValue("path", "/in/report.pdf");
            context.SetValue("when", new DateTime(2024, 5, 21));
            context.SetValue("list", new[] { " a ", "b" });
            context.SetValue("s", "abc");
            context.SetValue("n", 3);
            context.SetValue("andy", true);
            context.SetValue("smtppassword", "secret");
            context.SetValue("user", new Lazy<object>(() => new Dictionary<string, object> { { "name", "Ann" } }));
            return context;
        }

        [Fact]
        public void Merge_FillsVariablesFiltersConditionsAndLoops()
        {
            // With path /in/report.pdf, filename then upper gives REPORT.PDF and the regex
            // matches. imatches finds no PNG, so -other follows. trim strips the spaces around a.
            var text = Template.Merge(NewContext(),
                "{{ path | filename | upper }} {{ when | dateformat 'yyyy-MM-dd' }} {{ path | getmimetype }} " +
                "{% if path | matches '^/in/.*pdf$' %}pdf{% else %}other{% endif %}" +
                "{% if path | imatches 'PNG$' %}png{% else %}-other{% endif %} " +
                "{% for x in list %}[{{ x | trim }}]{% endfor %}");

            Assert.Equal("REPORT.PDF 2024-05-21 application/pdf pdf-other [a][b]", text);
        }

        /// <summary>
        /// The rows show several rules. Comments vanish. Names ignore case, so S reads s. pad 5
        /// fills abc on the left to five characters with the quote. True and ! are accepted, and
        /// loops nest. A missing name and smtppassword both render as empty text. A missing file
        /// still gets a MIME type.
        /// </summary>
        [Theory]
        [InlineData("a{# note #}b", "ab")]
        [InlineData("{{ S | upper }}{{ s | pad 5, '\\'' }}", "ABC''abc")]
        [InlineData("{% if andy and True %}y{% endif %}", "y")]
        [InlineData("{% if !(n > 5) %}y{% endif %}", "y")]
        [InlineData("{% if n >= 3 and n <= 3 or false %}y{% endif %}", "y")]
        [InlineData("{% if n < 3 or n != 3 %}y{% else %}n{% endif %}", "n")]
        [InlineData("{% for x in list %}{% for y in list %}{{ x | trim }}{{ y | trim }},{% endfor %}{% endfor %}", "aa,ab,ba,bb,")]
        [InlineData("{{ user.name }}|{{ file | getmimetype }}", "Ann|application/octet-stream")]
        [InlineData("[{{ missing }}][{{ smtppassword }}]", "[][]")]
        public void Merge_ParsesTokensAndExpressions(string template, string expected)
        {
            Assert.Equal(expected, Template.Merge(NewContext(), template));
        }

        [Fact]
        public void GetTokens_GivesTheSameTokensEachTimeTheSequenceIsWalked()
        {
            var tokens = Tokeniser.GetTokens("a{{ b | upper }}c");
            // Walking the sequence twice, once for the types and once for Count, yields the same 7
            // tokens.
            Assert.Equal("Text StartVariable Name FilterSeparator Name EndVariable Text", string.Join(" ", tokens.Select(t => t.TokenType)));
            Assert.Equal(7, tokens.Count());
        }

        /// <summary>
        /// Positions are 1-based. In {% if %} the %} sits at column 7, and on the second line of
        /// x\n{{ s = 1 }} the = sits at column 6.
        /// </summary>
        [Theory]
        [InlineData("{{ s | nope }}", "Filter nope not implemented.")]
        [InlineData("{% endif %}", "endif tag without if tag")]
        [InlineData("{% endfor %}", "endfor tag without for tag")]
        [InlineData("{% else %}", "else tag without if tag")]
        [InlineData("{% for x on list %}", "was on when should be in")]
        [InlineData("{% foo %}", "was Name when should be EndTag")]
        [InlineData("{% if %}", "Unexpected token at line 1 column 7")]
        [InlineData("{{ 5 }}", "was Number when should be Name")]
        [InlineData("x\n{{ s = 1 }}", "Unexpected token in line 2 column 6")]
        [InlineData("{% if n == 'a' %}{% endif %}", "Equality operands must be of the same type.")]
        [InlineData("a{% if false %}unclosed", "if tag without endif tag")]
        [InlineData("{{ when | dateformat }}", "dateformat filter requires a string parameter")]
        public void Merge_RejectsBadTemplates(string template, string message)
        {
            // Every rejection, whether found while parsing or while merging, comes as an
            // ApplicationException.
            var error = Assert.Throws<ApplicationException>(() => Template.Merge(NewContext(), template));
            Assert.Contains(message, error.Message);
        }
    }
}
