/*
 * Holds a duration as a whole number and a unit, parses it from text such as "5 Seconds" and
 * writes it back, and converts it to milliseconds for waits; Value and Unit are serialised as XML
 * attributes.
 */
using System;
using System.Xml.Serialization;

namespace SDK
{
    /// <summary>
    /// A length of time as a number and a unit, written as text such as "5 Seconds".
    /// </summary>
    public class Interval
    {
        public enum UnitOfMeasure
        {
            Milliseconds,
            Seconds,
            Minutes,
            Hours,
            Days,
        }

        [XmlAttribute]
        public int Value { get; set; }

        [XmlAttribute]
        public UnitOfMeasure Unit { get; set; }

        public Interval()
        {
        }

        public Interval(int value, UnitOfMeasure unit)
        {
            Value = value;
            Unit = unit;
        }

        /// <summary>
        /// Reads the text form, for example "100 Milliseconds" or "5 Seconds".
        /// </summary>
        public static Interval Parse(string text)
        {
            // RemoveEmptyEntries drops extra spaces, so "5  seconds" parses. The unit is matched
            // ignoring case, and a non-number or unknown unit throws from int.Parse or Enum.Parse.
            var parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2)
                throw new FormatException("An interval is a number and a unit, such as \"5 Seconds\": " + text);
            return new Interval(int.Parse(parts[0]), (UnitOfMeasure)Enum.Parse(typeof(UnitOfMeasure), parts[1], true));
        }

        /// <summary>
        /// For example, 5 Seconds gives 5000 and 2 Minutes gives 120000; Milliseconds takes the
        /// default branch and returns Value unchanged.
        /// </summary>
        public int MillisecondsToWait()
        {
            switch (Unit)
            {
                case UnitOfMeasure.Seconds:
                    return (int)TimeSpan.FromSeconds(Value).TotalMilliseconds;
                case UnitOfMeasure.Minutes:
                    return (int)TimeSpan.FromMinutes(Value).TotalMilliseconds;
                case UnitOfMeasure.Hours:
                    return (int)TimeSpan.FromHours(Value).TotalMilliseconds;
                case UnitOfMeasure.Days:
                    return (int)TimeSpan.FromDays(Value).TotalMilliseconds;
                default:
                    return Value;
            }
        }

        public override string ToString()
        {
            // Writes the enum member name, so output such as "5 Seconds" parses back through
            // Parse.
            return Value + " " + Unit;
        }
    }
}
