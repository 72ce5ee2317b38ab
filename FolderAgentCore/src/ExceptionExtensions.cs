/*
 * Joins an exception's message with those of its inner exceptions, outermost first, one per line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FolderAgentCore
{
    public static class ExceptionExtensions
    {
        public static String Messages(this Exception e) =>
            string.Join(Environment.NewLine, InnerMessages(e));

        static IEnumerable<string> InnerMessages(Exception e)
        {
            // Follows InnerException links until null, so a null exception gives an empty string.
            while (e != null)
            {
                yield return e.Message;
                e = e.InnerException;
            }
        }
    }
}
