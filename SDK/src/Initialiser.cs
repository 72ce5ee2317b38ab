/*
 * Copies attribute-declared defaults onto an object's writable properties, so a new object starts
 * with the values its class declares.
 */
using System.ComponentModel;
using System.Linq;
using SDK.Attributes;

namespace SDK
{
    public static class Initialiser
    {
        /// <summary>
        /// Sets each writable property that has a DefaultValue or DefaultInterval attribute to that
        /// value.
        /// </summary>
        public static void InitialisePropertiesFromDefaultValues(this object target)
        {
            // Only public properties with a setter are visited; properties without a setter are
            // skipped even when they carry a default.
            foreach (var property in target.GetType().GetProperties().Where(p => p.CanWrite))
            {
                var defaultValue = property.GetCustomAttributes(typeof(DefaultValueAttribute), true).OfType<DefaultValueAttribute>().FirstOrDefault();
                if (defaultValue != null)
                    property.SetValue(target, defaultValue.Value, null);
                var defaultInterval = property.GetCustomAttributes(typeof(DefaultIntervalAttribute), true).OfType<DefaultIntervalAttribute>().FirstOrDefault();
                // When a property has both attributes, it ends with the parsed interval because
                // that is set second; malformed interval text throws from Interval.Parse.
                if (defaultInterval != null)
                    property.SetValue(target, Interval.Parse(defaultInterval.Value), null);
            }
        }
    }
}
