/*
 * Holds a retry count and a delay Interval for Runner, with a default of zero retries 5 seconds
 * apart. RetryConverter shows it as an expandable property in a property grid. It also turns typed
 * text into a Retry by reading the first space-separated word as Count. For example, "3 times, …"
 * gives Count 3. The delay of the result is always the default.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;

namespace SDK
{
    /// <summary>
    /// How often Runner runs a failing action again, and how long it waits before each try. Typing
    /// a number into the empty property creates one.
    /// </summary>
    [TypeConverter(typeof(RetryConverter))]
    public class Retry
    {
        [XmlAttribute]
        [Description("Number of times to run the action again after it fails.")]
        public int Count { get; set; }

        [Description("Time to wait before each retry.")]
        [Editor("SDK.TypeEditors.IntervalTypeEditor, SDK", typeof(System.Drawing.Design.UITypeEditor))]
        public Interval Delay { get; set; }

        public Retry()
        {
            // Count is left at 0, so a new Retry means no extra runs until a count is set.
            Delay = new Interval(5, Interval.UnitOfMeasure.Seconds);
        }

        public override string ToString()
        {
            return Count + " times, " + Delay + " apart";
        }
    }

    public class RetryConverter : ExpandableObjectConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            // Only the count is read. "3 times, 10 Seconds apart" gives Count 3 with a 5-second
            // delay, and a first word that isn't a number throws FormatException.
            return new Retry { Count = int.Parse(text.Split(' ')[0], culture) };
        }
    }
}
