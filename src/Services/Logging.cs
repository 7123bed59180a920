/*
 * Maps ILogging onto the engine log: Info to Standard, Verbose to Verbose, and Error to Error with
 * any exception chain appended.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    internal class Logging : ILogging
    {
        private readonly IBootstrapperEngine m_Engine;

        public Logging(IBootstrapperEngine engine)
        {
            m_Engine = engine;
        }

        public void Info(string message)
        {
            m_Engine.Log(LogLevel.Standard, message);
        }

        public void Verbose(string message)
        {
            m_Engine.Log(LogLevel.Verbose, message);
        }

        public void Error(string message, Exception exc = null)
        {
            // A null message still logs, as an empty first line.
            var outputMessage = message ?? "";

            // Each exception in the InnerException chain adds one line. For example, "Load failed"
            // with an outer and one inner exception gives the message, then "\t-> outer text",
            // then "\t-> inner text".
            while (exc != null)
            {
                outputMessage += Environment.NewLine + "\t-> " + exc.Message;
                exc = exc.InnerException;
            }

            m_Engine.Log(LogLevel.Error, outputMessage);
        }
    }
}
