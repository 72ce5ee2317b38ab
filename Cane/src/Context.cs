/*
 * Stores values under lower-cased keys and resolves dotted paths, falling back to the parent scope
 * when the local lookup yields null. For a path like "a.b", "a" is looked up here and unwrapped if
 * it is a Lazy. The rest, "b", is then resolved inside that value as a dictionary.
 */
using System;
using System.Collections.Generic;

namespace Cane
{
    public class Context : IContext
    {
        private readonly IContext _parentScope;
        readonly Dictionary<string, object> _dictionary = new Dictionary<string, object>();

        public Context()
        {
        }

        public Context(IContext parentScope)
        {
            _parentScope = parentScope;
        }

        public void SetValue(string path, object value)
        {
            _dictionary[path.ToLower()] = value;
        }

        public object GetValue(string path)
        {
            // A missing key and a stored null both count as absent locally, so either one defers
            // to the parent.
            dynamic result = GetLocalValue(path.ToLower(), _dictionary) ?? GetParentValue(path);
            return UnPeelLazy(result);
        }

        private object GetParentValue(string path)
        {
            if (_parentScope == null) return null;
            return _parentScope.GetValue(path);
        }

        private static object GetLocalValue(string path, IDictionary<string, object> dict)
        {
            // With a limit of two, "a.b.c" splits into "a" and "b.c", so each recursion peels one
            // segment.
            var pathParts = path.Split( new char[] {'.'}, 2);
            return pathParts.Length > 1 ? GetLocalChildValue(dict, pathParts) : dict.ContainsKey(path) ? dict[path] : null;
        }

        private static object GetLocalChildValue(IDictionary<string, object> dict, string[] pathParts)
        {
            // The unwrapped child is passed through dynamic dispatch, so it must be an
            // IDictionary<string, object> at runtime.
            return dict.ContainsKey(pathParts[0]) ? GetLocalValue(pathParts[1], UnPeelLazy((dynamic)dict[pathParts[0]]))  : null;
        }

        private static object UnPeelLazy(dynamic val)
        {
            if (val == null) return null;
            // Matching the type-name prefix unwraps any Lazy<T> without knowing T, and reading
            // Value runs its factory on first use.
            return val.GetType().FullName.StartsWith("System.Lazy") ? val.Value : val;
        }
    }
}
