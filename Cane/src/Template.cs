#pragma warning disable 169 // warning CS0169: field is never used
#pragma warning disable 219 // warning CS0219: variable assigned but never used
#pragma warning disable 414 // warning CS0414: field assigned but not used
#pragma warning disable 168 // warning CS0168: variable declared but not used 

using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Cane
{
    /// <summary>
    /// This is the actual template to manipulate.
    /// Here filters are added and there are ways to merge it
    /// and give it various contexts that the template can pull strings from to
    /// insert into the template.
    /// </summary>
    public partial class Template
    {
        #region Private fields

        /// <summary>
        /// This is the compiled version of the original template. Filters are substituted
        /// and string literals inserted into the tree in the correct places.
        /// Each child in this structure is a function that accepts a context and
        /// returns a string.
        /// </summary>
        private readonly TreeNode _compiled;

        #endregion

        /// <summary>
        /// Builds the filter table per instance, so each template can add or replace filters
        /// without affecting others.
        /// </summary>
        public Template(string template)
        {
            // A null template is parsed as empty text rather than passed on to the parser.
            _compiled = Parser.Parse(template ?? string.Empty);

            // Filter names are matched with the default comparer, so lookups are case-sensitive
            // and a later assignment to the same name replaces the earlier one.
            Filters = new Dictionary<string, Func<dynamic, List<dynamic>, dynamic>>();
            Filters["trim"] = (variable, parameters) =>
            {
                // The value is dynamic, so Trim, ToLower and ToUpper bind at run time and fail
                // there if the value has no such method.
                return variable.Trim();
            };
            Filters["lower"] = (variable, parameters) =>
            {
                return variable.ToLower();
            };
            Filters["upper"] = (variable, parameters) =>
            {
                return variable.ToUpper();
            };
            Filters["substring"] = OnSubString;
            Filters["truncate"] = OnTruncate;
            Filters["title"] = OnTitle;
            // Returns the value unchanged, ignoring any parameters.
            Filters["null"] = (variable, parameter) => { return variable; };
            Filters["dateformat"] = OnDateFormat;
            Filters["pad"] = OnPad;
			
			// String filters
            Filters["starts_with"] = (variable, parameter) => { return StartsWith(variable, parameter, StringComparison.CurrentCulture); };
            // Each i-prefixed filter differs from its plain twin only in ignoring case; both
            // compare by the current culture.
            Filters["istarts_with"] = (variable, parameter) => { return StartsWith(variable, parameter, StringComparison.CurrentCultureIgnoreCase); };
            Filters["ends_with"] = (variable, parameter) => { return EndsWith(variable, parameter, StringComparison.CurrentCulture); };
            Filters["iends_with"] = (variable, parameter) => { return EndsWith(variable, parameter, StringComparison.CurrentCultureIgnoreCase); };
            Filters["contains"] = (variable, parameter) => { return Contains(variable, parameter, StringComparison.CurrentCulture); };
            Filters["icontains"] = (variable, parameter) => { return Contains(variable, parameter, StringComparison.CurrentCultureIgnoreCase); };
            // Only the regex options differ between matches and imatches.
            Filters["matches"] = (variable, parameter) => { return Matches(variable, parameter, RegexOptions.None); };
            Filters["imatches"] = (variable, parameter) => { return Matches(variable, parameter, RegexOptions.IgnoreCase); };
            
			// File Filters
            Filters["filename"] = (variable, parameters) => { return Path.GetFileName(variable); };
            Filters["filenamewithoutextension"] = (variable, parameters) => { return Path.GetFileNameWithoutExtension(variable); };
            Filters["extension"] = (variable, parameters) => { return Path.GetExtension(variable); };
            Filters["directory"] = (variable, parameters) => { return Path.GetDirectoryName(variable); };
            // The date filters read the file system, so the value must name a path on this
            // machine.
            Filters["modifieddate"] = (variable, parameters) => { return File.GetLastWriteTime(variable); };
            Filters["createddate"] = (variable, parameters) => { return File.GetCreationTime(variable); };
            Filters["getmimetype"] = (variable, parameters) => { return GetMimeType(variable); };
            Filters["sha256"] = (variable, parameters) => { return CalculateSHA256Hash(variable); };
            Filters["md5"] = (variable, parameters) => { return CalculateMD5Hash(variable); };
            // created and modified are aliases of createddate and modifieddate and return the same
            // values.
            Filters["created"] = (variable, parameters) => { return File.GetCreationTime(variable); };
            Filters["modified"] = (variable, parameters) => { return File.GetLastWriteTime(variable); };
            // Builds a FileInfo on each call, so the size is read fresh every time the filter
            // runs.
            Filters["size"] = (variable, parameters) => { return new FileInfo(variable).Length; };
			
			// DateTime Filters
            Filters["day"] = (variable, parameters) => { return CastTo<DateTime>(variable, "The variable passed to filter day must of type DateTime").Day; };
            // DayOfWeek is returned as a number starting with Sunday as 0, so Monday gives 1.
            Filters["dayofweek"] = (variable, parameters) => { return (int)CastTo<DateTime>(variable, "The variable passed to filter dayofweek must of type DateTime").DayOfWeek; };
            Filters["dayofyear"] = (variable, parameters) => { return CastTo<DateTime>(variable, "The variable passed to filter dayofyear must of type DateTime").DayOfYear; };
            Filters["millisecond"] = (variable, parameters) => { return CastTo<DateTime>(variable, "The variable passed to filter millisecond must of type DateTime").Millisecond; };
            Filters["minute"] = (variable, parameters) => { return CastTo<DateTime>(variable, "The variable passed to filter minute must of type DateTime").Minute; };
            Filters["hour"] = (variable, parameters) => { return CastTo<DateTime>(variable, "The variable passed to filter hour must of type DateTime").Hour; };
            Filters["month"] = (variable, parameters) => { return CastTo<DateTime>(variable, "The variable passed to filter month must of type DateTime").Month; };
            Filters["second"] = (variable, parameters) => { return CastTo<DateTime>(variable, "The variable passed to filter second must of type DateTime").Second; };
            // Ticks counts 100-nanosecond intervals, so one second adds 10,000,000.
            Filters["ticks"] = (variable, parameters) => { return CastTo<DateTime>(variable, "The variable passed to filter ticks must of type DateTime").Ticks; };
            Filters["year"] = (variable, parameters) => { return CastTo<DateTime>(variable, "The variable passed to filter year must of type DateTime").Year; };
        }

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

        private object StartsWith(dynamic variable, List<object> parameters, StringComparison comparison)
        {
            if (parameters.Count != 1 || !(parameters[0] is string))
            {
                throw new ApplicationException("starts_with filter requires one string parameter.");
            }

            // value stays dynamic, so StartsWith binds at run time to the string overload.
            var value = variable.ToString();
            return value.StartsWith((string)parameters[0], comparison);
        }

        private object EndsWith(dynamic variable, List<object> parameters, StringComparison comparison)
        {
            if (parameters.Count != 1 || !(parameters[0] is string))
            {
                throw new ApplicationException("ends_with filter requires one string parameter.");
            }

            var value = variable.ToString();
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

        #region Built-in filters

        /// <summary>
        /// This function is run as a builtin filter called "substr".
        /// Filter takes either one integer parameter and a variable,
        /// or two integer parameters and a variable.
        /// If only one integer is given, this is taken as the starting position.
        /// This will return the rest of the string from starting position.
        /// If two parameters are given, the first one is the starting position,
        /// and the second is how many characters to extract.
        /// </summary>
        /// <param name="variable">The variable to run the filter on.</param>
        /// <param name="parameters">Parameters to the filter function.</param>
        private dynamic OnSubString(dynamic variable, List<dynamic> parameters)
        {
            // If a non-int value is given to substr, we throw.
            if (parameters.Any(parameter => !(parameter is int)))
                throw new ApplicationException("substr filter requires integer parameters.");

            // Parameters are known to be ints here, so the comparisons and Substring calls below
            // bind to int overloads at run time. A negative start or length is not checked and
            // makes Substring throw.
            switch (parameters.Count)
            {
                // If only one parameter (the starting position) is given:
                case 1:
                    // First we check if the starting position lies within the string.
                    // (We check this because calling substring would cause an exception.)
                    if (parameters[0] < variable.ToString().Length)
                        return variable.ToString().Substring(parameters[0]);

                    // Else, we will just discard the string and return "".
                    return string.Empty;

                // If two parameters are given (first is starting position and second length):
                case 2:
                    // Same check for length as a above.
                    if (parameters[0] < variable.ToString().Length)
                        return variable.ToString().Substring(parameters[0], Math.Min(parameters[1], variable.ToString().Length - parameters[0]));

                    // A start at or past the end yields an empty string rather than an exception.
                    // The length is clamped to what remains: "Lorem" with 3 and 10 gives Min(10, 5
                    // - 3) = 2 characters, "em".
                    return string.Empty;

                default:
                    // Zero parameters also land here, since the int check above passes for an
                    // empty list.
                    throw new ApplicationException("substr filter requires one or two parameters.");
            }
        }

        /// <summary>
        /// This function is run as a builtin filter called "dateformat".
        /// Few examples:
        /// 
        /// {{ foo | dateformat yyyy:MM:dd }}   // 2013:05:21
        /// </summary>
        /// <param name="variable">The variable to run the filter on.</param>
        /// <param name="parameters">Parameters to the filter function.</param>
        private dynamic OnDateFormat(dynamic variable, List<dynamic> parameters)
        {
            // dateformat MUST be passed an argument.
            if (!parameters.Any())
                throw new ApplicationException(
                    "The dateformat filter requires a string parameter specifying the date format.");

            // The first parameter has to be a string and the rest can be anything.
            if (!(parameters.First() is string))
                throw new ApplicationException(
                    "The variable passed to a dateformat filter must be of type DateTime.");

            // The format string is the first parameter; any further parameters are ignored. The
            // variable is not type-checked here, so a value whose ToString has no format overload
            // fails only at run time through dynamic binding.
            return variable.ToString(parameters.First());
        }

        /// <summary>
        /// This function is run as a builtin filter called "pad".
        /// Pads the from left with a integer parameter specifying the length. 
        /// The string is left unchanged if the length is smaller compared to the given 
        /// string length. 
        /// In addition, if there is a second argument it is used as
        /// the padding character. Default padding character is zero (0).
        /// 
        /// Some examples:
        /// {{ foo | pad 2 }}      // Lor
        /// {{ foo | pad 3 }}      // Lor
        /// {{ foo | pad 10 }}     // 0000000Lor
        /// </summary>
        /// <param name="variable">The variable to run the filter on.</param>
        /// <param name="parameters">Parameters to the filter function.</param>
        private dynamic OnPad(dynamic variable, List<dynamic> parameters)
        {
            // pad MUST be passed an argument
            // An int value is required.
            if (!parameters.Any() || !(parameters.First() is int))
                throw new ApplicationException("The pad filter requires a integer parameter specifying padding width.");
            // padWidth stays dynamic but is known to hold an int, which selects PadLeft(int, char)
            // below.
            var padWidth = parameters.First();
            char paddingCharacter = '0';
            if (parameters.Count > 1)
            {
                // Only a one-character string is accepted, so a number such as 7 must be quoted to
                // be used as the pad character.
                if (!(parameters[1] is string) || parameters[1].ToString().Length != 1)
                    throw new ApplicationException("The pad filter second parameter should be a single character string.");
                paddingCharacter = (char)(parameters[1].ToString()[0]);
            }
            // PadLeft never truncates: with "Lor", width 10 gives "0000000Lor" (7 pad characters),
            // while width 2 or 3 returns "Lor" unchanged. A negative width makes PadLeft throw.
            return variable.ToString().PadLeft(padWidth, paddingCharacter);
        }

		#endregion

		/// <summary>
		/// Contains the current filters registered in this template.
		/// </summary>
		public Dictionary<string, Func<dynamic, List<dynamic>, dynamic>> Filters { get; private set; }

		/// <summary>
		/// Merges this template with the given context.
		/// </summary>
		/// <param name="context">The context to merge this template with.</param>
		/// <returns>The merged template and context as a new string.</returns>
		public string Merge(IContext context)
		{
			// One builder is shared by the whole recursive merge so each node appends in place
			// instead of returning strings to concatenate.
			var result = new StringBuilder();
			// Each call starts from the root of the compiled tree, so the same template can be
			// merged repeatedly with different contexts.
			Merge(context, result, _compiled);
			return result.ToString();
		}

        /// <summary>
        /// Comparing an int with a string, for example, throws here rather than giving a silent
        /// false.
        /// </summary>
        private void CheckChildrenSameType(TreeNode node, IContext context)
        {
            // Both operands are resolved here and again by the caller, so each side is evaluated
            // twice per comparison.
            if ((Resolve(node.Children[0], context).GetType() != Resolve(node.Children[1], context).GetType()))
            {
                throw new ApplicationException("Equality operands must be of the same type.");
            }
        }

        /// <summary>
        /// Literals return their stored value; all other results come from dynamic operators, so
        /// operand types are checked only at run time.
        /// </summary>
        private dynamic Resolve(TreeNode node, IContext context)
        {
            switch (node.NodeType)
            {
                case NodeType.Boolean:
                case NodeType.String:
                case NodeType.Number:
                    return node.Value;
                case NodeType.Or:
                    dynamic or_left_side_value = Resolve(node.Children[0], context);

                    // With dynamic operands, || and && still short-circuit: the right side is
                    // resolved only when the left does not already decide the result.
                    return or_left_side_value || Resolve(node.Children[1], context);
                case NodeType.And:
                    dynamic and_left_side_value = Resolve(node.Children[0], context);

                    return and_left_side_value && Resolve(node.Children[1], context);
                case NodeType.Equal:
                    CheckChildrenSameType(node, context);
                    return Resolve(node.Children[0], context) == Resolve(node.Children[1], context);
                case NodeType.NotEqual:
                    CheckChildrenSameType(node, context);
                    return Resolve(node.Children[0], context) != Resolve(node.Children[1], context);
                case NodeType.GreaterThan:
                    CheckChildrenSameType(node, context);
                    return Resolve(node.Children[0], context) > Resolve(node.Children[1], context);
                case NodeType.GreaterThanEqual:
                    CheckChildrenSameType(node, context);
                    return Resolve(node.Children[0], context) >= Resolve(node.Children[1], context);
                case NodeType.LessThan:
                    CheckChildrenSameType(node, context);
                    return Resolve(node.Children[0], context) < Resolve(node.Children[1], context);
                case NodeType.LessThanEqual:
                    CheckChildrenSameType(node, context);
                    return Resolve(node.Children[0], context) <= Resolve(node.Children[1], context);
                case NodeType.Not:
                    return !Resolve(node.Children[0], context);
                case NodeType.Variable:
                    return ResolveVariable(context, node);
                default:
                    throw new ApplicationException(String.Format("Unsupported node {0}", node.NodeType));
            }
        }

        /// <summary>
        /// Appends each child's output in tree order; any node kind other than text, variable, loop
        /// or condition throws.
        /// </summary>
        private void Merge(IContext context, StringBuilder result, TreeNode node)
        {
            foreach (var child in node.Children)
            {
                switch (child.NodeType)
                {
                    case NodeType.Text:
                        result.Append(child.Value);
                        break;
                    case NodeType.Variable:
                        MergeVariable(context, result, child);
                        break;
                    case NodeType.For:
                        MergeFor(context, result, child);
                        break;
                    case NodeType.If:
                        MergeIf(context, result, child);
                        break;
                    default:
                        throw new ApplicationException("Unknown node type " + child.NodeType);
                }
            }
        }

        private void MergeIf(IContext context, StringBuilder result, TreeNode child)
        {
            var if_condition = child.Children[0];
            // The condition must resolve to a bool; a non-bool value fails at run time on the
            // dynamic conversion.
            if (Resolve(if_condition, context))
            {
                Merge(context, result, child.Children[1]);
            }
            else
            {
                // The else branch is optional, so an If node with only two children writes nothing
                // when the condition is false.
                if (child.Children.Count >= 3)
                    Merge(context, result, child.Children[2]);
            }
        }

        private void MergeFor(IContext context, StringBuilder result, TreeNode child)
        {
            var variableName = child.Children[0].Value;
            // The named value must be enumerable, and a loop over an empty collection writes
            // nothing.
            var collection = context.GetValue(child.Children[1].Value);
            foreach (var item in collection)
            {
                // Each item gets a fresh scope over the outer one, so the loop variable never
                // leaks to later items or to text after the loop.
                var newContext = new Context(context);
                newContext.SetValue(variableName, item);
                Merge(newContext, result, child.Children[2]);
            }
        }

        private void MergeVariable(IContext context, StringBuilder result, TreeNode variableNode)
        {
            result.Append(ResolveVariable(context, variableNode));
        }

        private object ResolveVariable(IContext context, TreeNode variableNode)
        {
            // A missing variable becomes an empty string, so filters never receive null.
            dynamic contextValue = context.GetValue(variableNode.Value) ?? string.Empty;

            // The password is blanked after lookup but before filters, so every filter sees an
            // empty string and no filter chain can reveal the stored value.
            if (variableNode.Value.ToString().ToLower() == "smtppassword")
            {
                contextValue = string.Empty;
            }

            foreach (TreeNode variableFilter in variableNode.Children)
            {
                var forwardedArgs = variableFilter.Children.Select(x => x.Value).ToList();

                // Filter names are matched lowercased, so the Filters keys must be lowercase to be
                // found.
                if (Filters.ContainsKey(variableFilter.Value.ToLower()))
                {
                    contextValue = Filters[variableFilter.Value.ToLower()](contextValue, forwardedArgs);
                }
                else
                {
                    throw new ApplicationException("Filter " + variableFilter.Value + " not implemented.");
                }
            }

            return contextValue;
        }

        /// <summary>
        /// Throws rather than converting when the value is not already a T.
        /// </summary>
        private static T CastTo<T>(dynamic variable, string message)
        {
            if (variable is T)
            {
                return variable;
            }

            throw new ApplicationException(message);
        }

        private static object CalculateMD5Hash(dynamic input)
        {
            using (dynamic stream = File.OpenRead(input.ToString()))
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(stream);
                // Gives 32 uppercase hex digits, with the dashes BitConverter adds removed.
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }


        private static object CalculateSHA256Hash(dynamic input) {
            using (var stream = File.OpenRead(input.ToString()))
            using ( SHA256Managed sha = new SHA256Managed()) {
                // BitConverter gives "AB-CD-..."; dropping the dashes leaves 64 uppercase hex
                // characters.
                return  BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "");
            }
        }

        public static dynamic GetMimeType(dynamic path) {
            var extension = Path.GetExtension(path.ToString());
            if (string.IsNullOrWhiteSpace(extension)) return "application/octet-stream";
            // The list is read again on every call, and if the file is missing this throws.
            foreach (var line in File.ReadAllLines(MimeTypesPath)) {
                // Each line must split into exactly two fields, the extension without its dot and
                // then the type; other lines are skipped.
                string[] fields = line.Split(new Char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 2) {
                    // Substring(1) drops the leading dot that GetExtension keeps, and the match
                    // ignores case, so "file.TXT" matches a "txt" entry.
                    if (string.Equals(extension.Substring(1), fields[0], StringComparison.OrdinalIgnoreCase)) return fields[1];
                }
            }
            return "application/octet-stream";
        }

        private static string MimeTypesPath { get { return Path.Combine(AppDirectoryPath, "mimetypes.txt"); } }

        private static string AppDirectoryPath {
            get {
                string codeBase = new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath;
                return Path.GetDirectoryName(codeBase);
            }
        }

        public static string Merge(IContext scope, string template) {
            Template tpl = new Template(template);
            return tpl.Merge(scope);
        }
    }
}
