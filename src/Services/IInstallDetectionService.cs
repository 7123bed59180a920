/*
 * Starts bundle detection and reports the detected installation state through an event.
 */
using System;

namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    public interface IInstallDetectionService
    {
        void Detect();
        event EventHandler<InstallationStateDetectedEventArgs> StateDetected;
    }
}
