// Stand-in for the product's registry settings (ValreNex.Configuration): there is no Windows registry here,
// so a value is read from the environment variable ProductRegistry__<valueName>
// (ProductRegistry__<subKeyName>__<valueName> with a sub key).
using System;
using System.Globalization;

namespace ValreNex.Configuration
{
    public class ProductRegistry
    {
        /// <summary>
        /// Gets the value converted to T, or defaultValue when it is not set.
        /// </summary>
        public T GetRegistryValue<T>(string subKeyName, string valueName, T defaultValue)
        {
            string variable = subKeyName == null
                ? "ProductRegistry__" + valueName
                : "ProductRegistry__" + subKeyName + "__" + valueName;
            string value = Environment.GetEnvironmentVariable(variable);
            return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
