/*
 * Attribute that pairs a Ghostscript parameter name with a settable boolean Flag, which defaults
 * to false.
 */
using System;

namespace GhostScript
{
    class GhostscriptParameterAttribute : Attribute
    {
        public GhostscriptParameterAttribute(string parameterName, bool flag = false)
        {
            this.ParameterName = parameterName;
            this.Flag = flag;
        }

        public string ParameterName { get; set; }

        public bool Flag { get; set; }
    }
}
