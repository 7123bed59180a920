namespace Vellalia.eSankey.Installer.Bootstrap.ErrorHandling
{
    public static class HResult
    {
        /// <summary>
        /// An HRESULT succeeds when its severity bit is clear, that is when it is not negative.
        /// </summary>
        public static bool Succeeded(int status)
        {
            return status >= 0;
        }
    }
}
