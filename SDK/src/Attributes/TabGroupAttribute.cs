/*
 * Marks a property with a tab group name, held in TabGroup, for grouping properties in a
 * properties dialog.
 */
using System;

namespace SDK.Attributes
{
  public class TabGroupAttribute : Attribute
  {
    public string TabGroup { get; set; }
    /// <summary>
    /// Sets the tab group for properties drawn in a properties dialog box.
    /// </summary>
    /// <param name="tabGroup"></param>
    public TabGroupAttribute(string tabGroup)
    {
      TabGroup = tabGroup;
    }
  }
}
