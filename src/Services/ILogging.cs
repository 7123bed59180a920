/*
 * Logging facade with standard, verbose and error levels; errors may carry an exception chain.
 */
using System;

namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    public interface ILogging
    {
        void Info(string message);

        void Verbose(string message);

        void Error(string message, Exception exc = null);
    }
}
