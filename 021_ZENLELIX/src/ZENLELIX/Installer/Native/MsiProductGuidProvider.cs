/*
 * Finds the product code of an installed Windows Installer product by its name. It walks installed
 * products by index, reads each product's ProductName property, and returns the first code whose
 * name matches exactly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace ZENLELIX.Installer.Native;

/// <inheritdoc cref="IMsiProductGuidProvider"/>
internal class MsiProductGuidProvider : IMsiProductGuidProvider
{
    private const int MSI_GUID_LENGTH = 40;
    private const string MSI_PRODUCT_NAME_PROPERTY = "ProductName";

    /// <inheritdoc />
    public unsafe bool TryGetProductGuid(string productName, [NotNullWhen(true)] out string? productGuid)
    {
        uint index = 0;
        productGuid = null;

        while (true)
        {
            // A new zeroed buffer is pinned on each pass, and its unused trailing zero chars are
            // trimmed below.
            fixed (char* productCodeChars = new char[MSI_GUID_LENGTH])
            {
                var productCode = new PWSTR(productCodeChars);

                uint result = PInvoke.MsiEnumProducts(index, productCode);

                // Any nonzero result, including the end of the enumeration, ends the search with
                // no match.
                if (result != 0u)
                {
                    return false;
                }

                string currentProductCode = new string(productCodeChars).TrimEnd('\0');

                string? currentProductName = GetMsiProperty(currentProductCode, MSI_PRODUCT_NAME_PROPERTY);

                // The ordinal comparison is case-sensitive. A product whose name could not be read
                // gives null.
                if (string.Equals(currentProductName, productName, StringComparison.Ordinal))
                {
                    productGuid = currentProductCode;
                    return true;
                }

                index++;
            }
        }
    }

    private static unsafe string? GetMsiProperty(string productCode, string property)
    {
        uint size = 1024;
        char[] propertyChars = new char[size];

        fixed (char* propertyCharsPinned = propertyChars)
        {
            var propertyValue = new PWSTR(propertyCharsPinned);
            uint* sizePtr = &size;

            // On success, size holds the value's length in chars. A value that does not fit the
            // 1024-char buffer returns nonzero, giving null.
            if (PInvoke.MsiGetProductInfo(productCode, property, propertyValue, sizePtr) == 0)
            {
                return new string(propertyChars, 0, (int)size);
            }
        }

        return null;
    }
}
