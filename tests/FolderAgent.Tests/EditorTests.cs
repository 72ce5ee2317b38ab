/*
 * Checks three editing pieces on their own: how Rules evaluates conditions against a Context, how
 * TemplateEditor inserts a filter through its private filter menu, and how Interval parses, prints
 * and converts values. Each test builds its objects directly, with no configuration folder or
 * running monitor.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cane;
using SDK;
using SDK.TypeEditors;
using Xunit;

namespace FolderAgent.Tests
{
    public class EditorTests
    {
        // Each condition is "variable operator value", several joined by ";".
        [Theory]
        [InlineData(true, "", true)]
        [InlineData(true, "path starts_with /in/", true)]
        [InlineData(true, "path starts_with /IN/", false)]
        [InlineData(true, "path istarts_with /IN/", true)]
        [InlineData(true, "path ends_with .pdf", false)]
        [InlineData(true, "path iends_with .pdf", true)]
        [InlineData(true, "path contains report", false)]
        [InlineData(true, "path icontains report", true)]
        [InlineData(true, "path matches ^/in/.*PDF$", true)]
        [InlineData(true, "path imatches \\.pdf$", true)]
        [InlineData(true, "name contains it's a \\ b", true)]
        [InlineData(true, "path contains Report;name contains nope", false)]
        [InlineData(false, "path contains nope;name contains it's", true)]
        [InlineData(false, "path contains nope;missing contains x", false)]
        public void Rules_Test_ComparesWithCaneFilters(bool matchAll, string conditions, bool expected)
        {
            // Every case reads these two variables. With path "/in/Report.PDF", "starts_with /IN/"
            // fails and "istarts_with /IN/" passes, so only the operators with an i prefix ignore
            // case.
            var context = new Context();
            context.SetValue("path", "/in/Report.PDF");
            context.SetValue("name", "it's a \\ b");
            var rules = new Rules { MatchAll = matchAll };
            // RemoveEmptyEntries turns an empty string into no conditions, and with MatchAll set
            // that still tests true. Splitting each condition into at most three parts keeps
            // spaces in the value, so "it's a \ b" stays whole.
            rules.Conditions.AddRange(conditions.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(c => c.Split(new[] { ' ' }, 3))
                .Select(p => new Rule { Variable = p[0], Operator = p[1], Value = p[2] }));

            // With MatchAll false, one true condition is enough. A variable that was never set,
            // such as missing, makes its condition false.
            Assert.Equal(expected, rules.Test(context));
        }

        [Fact]
        public void TemplateEditor_InsertsAFilterFromAFilterItemOnly()
        {
            using (var editor = new TemplateEditor())
            {
                editor.templateTextBox.Text = "{{ path }}";
                editor.templateTextBox.SelectionStart = 5;
                // filterMenu is private, so the test reads it from the instance through
                // reflection.
                var filterMenu = (ToolStripMenuItem)typeof(TemplateEditor).GetField("filterMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);

                // Clicking the menu itself, rather than one of its items, must leave the text as
                // it was.
                filterMenu.PerformClick();
                Assert.Equal("{{ path }}", editor.templateTextBox.Text);
                // The caret sits inside the word path, yet the filter is placed before the closing
                // braces.
                filterMenu.DropDownItems["lower"].PerformClick();
                Assert.Equal("{{ path  | lower }}", editor.templateTextBox.Text);
            }
        }

        [Theory]
        [InlineData("100 Milliseconds", "100 Milliseconds", 100)]
        [InlineData("5 seconds", "5 Seconds", 5000)]
        [InlineData(" 2  Minutes ", "2 Minutes", 120000)]
        [InlineData("1 Hours", "1 Hours", 3600000)]
        [InlineData("1 Days", "1 Days", 86400000)]
        public void Interval_ParsesPrintsAndConverts(string text, string printed, int milliseconds)
        {
            // Parsing trims the text, folds repeated spaces and ignores the case of the unit.
            // Printing always gives the capitalised unit, so " 2  Minutes " prints as "2 Minutes"
            // and waits 2 × 60000 = 120000 milliseconds.
            var interval = Interval.Parse(text);

            Assert.Equal(printed, interval.ToString());
            Assert.Equal(milliseconds, interval.MillisecondsToWait());
        }
    }
}
