using Cane.Filters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Cane.Parselets;
using System.Security.Cryptography;

namespace Cane
{
    public partial class Template
    {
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
            Filters = new Dictionary<string, Func<dynamic, List<object>, dynamic>>();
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
    }
}
