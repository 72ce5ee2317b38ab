/*
 * Builds, on first use, a map from full type name to each public, concrete ITreeObject class with
 * a parameterless constructor found in the .dll and .exe files of the program's base folder,
 * leaving out ProxyTreeObject. Discover passes each file through LoadAssembly, which returns null
 * for files that can't be read as assemblies, and GetTypes, which keeps whatever types do load
 * when some fail. ProxyTreeObject.ReadXml uses the map to turn a saved type name back into a type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace SDK
{
    /// <summary>
    /// Finds the tree object types in the assemblies beside the program, keyed by full type name.
    /// </summary>
    public static class ObjectDiscovery
    {
        /// <summary>
        /// The folder is scanned once, on the first read of TypeLookupDictionary, and the result is
        /// kept for the life of the process, so files added later are not seen.
        /// </summary>
        private static readonly Lazy<Dictionary<string, Type>> Types = new Lazy<Dictionary<string, Type>>(Discover);

        public static Dictionary<string, Type> TypeLookupDictionary
        {
            get { return Types.Value; }
        }

        private static Dictionary<string, Type> Discover()
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            var files = Directory.EnumerateFiles(directory, "*.dll").Concat(Directory.EnumerateFiles(directory, "*.exe"));
            var result = new Dictionary<string, Type>();
            // Two files with the same assembly full name resolve to one Assembly object, and
            // Distinct keeps it only once.
            foreach (var type in files.Select(LoadAssembly).Where(a => a != null).Distinct().SelectMany(GetTypes))
            {
                if (typeof(ITreeObject).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract && type.IsPublic
                    && type != typeof(ProxyTreeObject) && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    // Assigning by indexer means a repeated full name replaces the earlier entry
                    // instead of throwing.
                    result[type.FullName] = type;
                }
            }
            return result;
        }

        private static Assembly LoadAssembly(string path)
        {
            try
            {
                var name = AssemblyName.GetAssemblyName(path);
                // Reuses an assembly that is already loaded under the same full name rather than
                // loading it a second time.
                return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == name.FullName) ?? Assembly.Load(name);
            }
            catch (Exception)
            {
                // Not a .NET assembly, or one that can't be loaded here.
                return null;
            }
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // On a partial load, the array holds null where a type failed, so only the types
                // that loaded are kept.
                return e.Types.Where(t => t != null);
            }
            catch (Exception)
            {
                return Enumerable.Empty<Type>();
            }
        }
    }
}
