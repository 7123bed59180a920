namespace Vellalia.eSankey.Installer.Bootstrap.ErrorHandling
{
    /// <summary>
    /// Win32 error codes that the setup tells apart.
    /// </summary>
    public enum Win32Error
    {
        ERROR_SUCCESS_REBOOT_INITIATED = 1641,
        ERROR_SUCCESS_REBOOT_REQUIRED = 3010
    }
}
