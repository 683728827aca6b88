/*
 * A registry-style key tree: subkeys are created or opened by name, subkey names can be listed,
 * and values are read or written by name.
 */
namespace DM
{
    public interface IRegistryKey
    {
        IRegistryKey CreateSubKey(string _name);
        IRegistryKey OpenSubKey(string _name);
        string[] GetSubKeyNames();
        object GetValue(string _name);
        void SetValue(string _value_name, object _value); 
    }
}
