/*
 * Sets the Xceed DataGrid licence key, installed by Program at startup.
 */
using Xceed.Wpf.DataGrid;

internal static class XceedDataGridLicense
{
    public static void Install()
    {
        Licenser.LicenseKey = "YOUR-XCEED-LICENSE-KEY";
    }
}
