/*
 * Reads and writes string values under the product registry key. Per-user values go through
 * ReadAppData and WriteAppData; machine-wide values are read with ReadProductRegistryString, which
 * turns any exception into null. ReadString gives null when the key or the value is absent and
 * otherwise the value's ToString text. GetProductIcon turns a 32-pixel image from ImageService
 * into an icon.
 */
using System;
using System.Drawing;
using Microsoft.Win32;

using Alvovio.Resources;

namespace Alvovio.VPro.VProUI
{
    /// <summary>
    /// The product's registry values (under Software\Alvovio\VPro) and its icon.
    /// </summary>
    public class VProUtils
    {
        private const string PRODUCT_KEY = @"Software\Alvovio\VPro";

        public static string ReadAppData(string name)
        {
            return ReadString(Registry.CurrentUser, name);
        }

        public static void WriteAppData(string name, string value)
        {
            // CreateSubKey opens the key or creates it, so the first write also makes the key.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(PRODUCT_KEY))
                key.SetValue(name, value);
        }

        public static string ReadProductRegistryString(string name)
        {
            try
            {
                return ReadString(Registry.LocalMachine, name);
            }
            catch (Exception)
            {
                return null;
            }
        }

        // The product art is missing: a plain grey placeholder.
        public static Icon GetProductIcon()
        {
            return Icon.FromHandle(ImageService.CreatePlaceholder(32).GetHicon());
        }

        private static string ReadString(RegistryKey root, string name)
        {
            using (RegistryKey key = root.OpenSubKey(PRODUCT_KEY))
            {
                object value = key == null ? null : key.GetValue(name);
                return value == null ? null : value.ToString();
            }
        }
    }
}
