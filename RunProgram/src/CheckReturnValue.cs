using System;
using System.ComponentModel;
using System.Globalization;

namespace RunProgram
{
    /// <summary>
    /// What Run Program does with the program's exit code.
    /// </summary>
    public enum CheckReturnValue
    {
        Continue,
        ThrowOnError,
        ThrowOnSuccess
    }

    /// <summary>
    /// Shows the values in the property grid as "Continue", "Throw on error" and "Throw on success".
    /// </summary>
    public class CheckReturnValueConverter : EnumConverter
    {
        private static readonly string[] Names = { "Continue", "Throw on error", "Throw on success" };

        public CheckReturnValueConverter() : base(typeof(CheckReturnValue))
        {
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var index = Array.IndexOf(Names, value as string);
            return index >= 0 ? (CheckReturnValue)index : base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is CheckReturnValue)
                return Names[(int)value];
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
