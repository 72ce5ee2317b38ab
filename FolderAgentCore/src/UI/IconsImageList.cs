/*
 * Builds one shared 32x32 image list the first time the class is used. It holds an "Add" icon,
 * then one icon for each type in the object discovery table, keyed by the type's full name, which
 * is the ImageKey that tree nodes use.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FolderAgentCore.Properties;
using SDK;

namespace FolderAgentCore.UI
{
  public static class IconsImageList
  {
    public static ImageList ImageList { get; private set; }

    static IconsImageList()
    {
      ImageList = new ImageList
      {
        ImageSize = new Size(32, 32),
        ColorDepth = ColorDepth.Depth32Bit, 
        TransparentColor = Color.Transparent
      };
      ImageList.Images.Add("Add", Resources.Add);
      var items =
        from t in ObjectDiscovery.TypeLookupDictionary
        where !ImageList.Images.ContainsKey(t.ToString())
        select t;
      foreach (var item in items)
      {
        // An instance is created with Activator.CreateInstance only to read its Icon, so each type
        // needs a parameterless constructor. A null Icon falls back to the Unknown image.
        var treeObject = (ITreeObject)Activator.CreateInstance(item.Value);
        ImageList.Images.Add(item.Value.ToString(), treeObject.Icon ?? Resources.Unknown);
      }
    }
  }
}
