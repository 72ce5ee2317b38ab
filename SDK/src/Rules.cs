using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Cane;

namespace SDK
{
    /// <summary>
    /// Conditions on context values, each a variable, one of Cane's comparison filters and a value,
    /// joined so that all of them or any of them must hold. Test builds a Cane condition from them
    /// and merges it, so the engine does the comparing. With no conditions, Test is true.
    /// </summary>
    public class Rules
    {
        [XmlAttribute]
        public bool MatchAll { get; set; }

        [XmlElement("Rule")]
        public List<Rule> Conditions { get; set; }

        public Rules()
        {
            MatchAll = true;
            Conditions = new List<Rule>();
        }

        public bool Test(IContext context)
        {
            var condition = Conditions.Count == 0
                ? "true"
                : string.Join(MatchAll ? " and " : " or ", Conditions.Select(rule => "(" + rule.ToCondition() + ")"));
            return Template.Merge(context, "{% if " + condition + " %}true{% endif %}") == "true";
        }

        public Rules Clone()
        {
            return new Rules
            {
                MatchAll = MatchAll,
                Conditions = Conditions.Select(rule => new Rule { Variable = rule.Variable, Operator = rule.Operator, Value = rule.Value }).ToList()
            };
        }
    }

    /// <summary>
    /// One condition, for example path ends_with ".pdf".
    /// </summary>
    public class Rule
    {
        /// <summary>
        /// The Cane filters a rule can compare with.
        /// </summary>
        public static readonly string[] Operators =
        {
            "starts_with", "istarts_with", "ends_with", "iends_with", "contains", "icontains", "matches", "imatches"
        };

        [XmlAttribute]
        public string Variable { get; set; }

        [XmlAttribute]
        public string Operator { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        public Rule()
        {
            Operator = "contains";
        }

        /// <summary>
        /// The Cane expression for this rule, with the value as a quoted, escaped string.
        /// </summary>
        internal string ToCondition()
        {
            var value = (Value ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
            return Variable + " | " + Operator + " '" + value + "'";
        }
    }
}
