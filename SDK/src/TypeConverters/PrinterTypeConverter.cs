using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;

namespace SDK.TypeConverters
{
  /// <summary>
  /// Offers the installed printers as the standard values of a printer name; any other name may be typed.
  /// </summary>
  public class PrinterTypeConverter : StringConverter
  {
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
      return false;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      return new StandardValuesCollection(PrinterSettings.InstalledPrinters.Cast<string>().ToArray());
    }
  }
}
