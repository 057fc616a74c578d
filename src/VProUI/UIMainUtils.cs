/*
 * Returns the product name looked up in the string table under PRODUCT_NAME.
 */
using System;

using Alvovio.Resources;

namespace Alvovio.VPro.VProUI
{
    public class UIMainUtils
    {
        public static string GetProductName()
        {
            return StringTable.GetString("PRODUCT_NAME");
        }
    }
}
