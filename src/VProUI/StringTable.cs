using System;
using System.Resources;

namespace Alvovio.Resources
{
    /// <summary>
    /// The product's strings, looked up in the current UI culture from Strings.resx.
    /// </summary>
    public class StringTable
    {
        private static ResourceManager m_Resources = new ResourceManager("Alvovio.Resources.Strings", typeof(StringTable).Assembly);

        public static string GetString(string key)
        {
            return m_Resources.GetString(key);
        }

        public static string Format(string key, params object[] args)
        {
            return string.Format(GetString(key), args);
        }
    }
}
