// Stand-in for the platform's utilities (ValreNex.Utilities): connection strings come from the environment
// variables ConnectionStrings__<name> instead of the product's configuration.
using System;
using System.Text.RegularExpressions;

namespace ValreNex.Utilities
{
    public static class IdentifierNameNormalizer
    {
        /// <summary>
        /// Trims the name and turns each run of characters that are neither letters nor digits into one '_'.
        /// </summary>
        public static string Normalize(string name)
        {
            return Regex.Replace(name.Trim(), @"[^\p{L}\p{Nd}]+", "_");
        }
    }

    public static class Configurator
    {
        public static string GetConnectionString(string name)
        {
            return Environment.GetEnvironmentVariable("ConnectionStrings__" + name);
        }
    }
}
