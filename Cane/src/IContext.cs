/*
 * Contract for reading and writing object values by string key.
 */
namespace Cane
{
    public interface IContext
    {
        object GetValue(string key);
        void SetValue(string key, object value);
    }
}
