namespace Cane
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;

    public partial class Template
    {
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
            using (var x = MD5.Create())
            {
                var hash = x.ComputeHash(stream);
                // Gives 32 uppercase hex digits, with the dashes BitConverter adds removed.
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }
    }
}
