using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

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
            char padingCharacter = '0';
            if (parameters.Count > 1)
            {
                // Only a one-character string is accepted, so a number such as 7 must be quoted to
                // be used as the pad character.
                if (!(parameters[1] is string) || parameters[1].ToString().Length != 1)
                    throw new ApplicationException("The pad filter second parameter should be a single character string.");
                padingCharacter = (char)(parameters[1].ToString()[0]);
            }
            // PadLeft never truncates: with "Lor", width 10 gives "0000000Lor" (7 pad characters),
            // while width 2 or 3 returns "Lor" unchanged. A negative width makes PadLeft throw.
            return variable.ToString().PadLeft(padWidth, padingCharacter);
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
	}
}
