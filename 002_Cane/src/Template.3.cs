using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Text;
using System.Text.RegularExpressions;

namespace Cane
{
    public partial class Template
    {
        private object Matches(dynamic variable, List<object> parameters, RegexOptions options)
        {
            // Exactly one string parameter is required; the pattern is used as given, with the
            // options the caller picked.
            if (parameters.Count != 1 || !(parameters[0] is string))
            {
                throw new ApplicationException("matches filter requires one string parameter.");
            }

            string value = variable.ToString();
            return Regex.IsMatch(value, (string)parameters[0], options);
        }

        private object Contains(dynamic variable, List<object> parameters, StringComparison comparison)
        {
            if (parameters.Count != 1 || !(parameters[0] is string))
            {
                throw new ApplicationException("contains filter requires one string parameter.");
            }

            string value = variable.ToString();
            // An empty search string is found at index 0, so the filter then returns true.
            return value.IndexOf((string)parameters[0], comparison) != -1;
        }

        private object StartsWith(dynamic o, List<object> parameters, StringComparison comparison)
        {
            if (parameters.Count != 1 || !(parameters[0] is string))
            {
                throw new ApplicationException("starts_with filter requires one string parameter.");
            }

            // value stays dynamic, so StartsWith binds at run time to the string overload.
            var value = o.ToString();
            return value.StartsWith((string)parameters[0], comparison);
        }

        private object EndsWith(dynamic o, List<object> parameters, StringComparison comparison)
        {
            if (parameters.Count != 1 || !(parameters[0] is string))
            {
                throw new ApplicationException("ends_with filter requires one string parameter.");
            }

            var value = o.ToString();
            return value.EndsWith((string)parameters[0], comparison);
        }

        private object OnTitle(dynamic variable, List<object> parameter)
        {
            StringBuilder result = new StringBuilder();
            bool upper = true;

            // The cast lets foreach walk the characters of the dynamic result; the parameter list
            // is never read.
            foreach (char c in (IEnumerable)variable.ToString())
            {
                result.Append(upper ? char.ToUpper(c) : char.ToLower(c));
                // Whether the next character is upper-cased depends only on the current one, so
                // "hello  wORLD" becomes "Hello  World" and only the first character of each word
                // keeps upper case.
                upper = char.IsWhiteSpace(c);
            }

            return result.ToString();
        }

        private object OnTruncate(dynamic variable, List<object> parameters)
        {
            // Only a boxed int passes this check; a long or a numeric string is rejected.
            if (parameters.Count != 1 || !(parameters[0] is int))
            {
                throw new ApplicationException("truncate filter requires one integer parameter to specify the length.");
            }

            var value = variable.ToString();
            var length = (int)parameters[0];
            // Clamping keeps Substring in range: "abcdef" with 10 gives "abcdef", with 3 gives
            // "abc".
            if (length >= value.Length)
            {
                length = value.Length;
            }

            return value.Substring(0, length);
        }
    }
}
