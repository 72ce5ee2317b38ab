/*
 * Builds a monitor's tree file path: its Guid plus ".tree", inside the config directory.
 */
using System.IO;
using SDK;

namespace FolderAgentCore.UI
{
  static class TreeStateManager
  {
    public static string GetMonitorTreeStatePath(IHasID id)
    {
      return Path.Combine(Paths.ConfigDirectoryPath, id.Guid + ".tree");
    }
  }
}
