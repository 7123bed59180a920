/*
 * CreateEngine wraps this fake in a real WiX Engine, so tests can run code that takes an Engine
 * without starting Burn. Tests seed StringVariables directly and read back what SetVariableString
 * stored. Buffer results follow Burn's protocol: a buffer that is too small gets E_MOREDATA and
 * the length it needs, counting the terminator, while a call that succeeds reports the length
 * without the terminator. Every other engine call throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Vellalia.eSankey.Installer.Bootstrap.Tests
{
    /// <summary>
    /// Burn's side of WiX's Engine: string variables, and formatting that replaces [Name] with the
    /// variable's value, answered with Burn's result codes.
    /// </summary>
    internal class FakeBurnEngine : IBootstrapperEngine
    {
        /// <summary>
        /// Casting the hex through unchecked gives negative ints, so a check such as
        /// HResult.Succeeded sees both as failures: E_NOTFOUND for an unknown variable, E_MOREDATA
        /// for a buffer that is too small.
        /// </summary>
        private const int E_NOTFOUND = unchecked((int)0x80070490);
        private const int E_MOREDATA = unchecked((int)0x800700EA);

        /// <summary>
        /// One store serves the get, set and format calls; the default string comparer makes its
        /// keys case-sensitive.
        /// </summary>
        public readonly Dictionary<string, string> StringVariables = new Dictionary<string, string>();

        public static Engine CreateEngine(FakeBurnEngine burn)
        {
            // Only Engine's non-public instance constructors are searched, for one that takes this
            // fake; if none matches, CreateInstance throws MissingMethodException.
            return (Engine)Activator.CreateInstance(typeof(Engine), BindingFlags.Instance | BindingFlags.NonPublic,
                null, new object[] { burn }, null);
        }

        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
        {
            // An unknown name returns E_NOTFOUND and leaves pcchValue unchanged.
            if (!StringVariables.TryGetValue(wzVariable, out var value))
            {
                return E_NOTFOUND;
            }

            // A zero buffer pointer counts as no room at all. For value "abc", a call with
            // pcchValue 3 gets E_MOREDATA and pcchValue 4; a retry with 4 passes this test.
            if (wzValue == IntPtr.Zero || pcchValue <= value.Length)
            {
                pcchValue = value.Length + 1;
                return E_MOREDATA;
            }

            // Writes value.Length + 1 UTF-16 chars, terminator included, to raw memory, so the
            // caller's buffer must hold that many. For "abc" these are 'a', 'b', 'c', '\0', and
            // pcchValue then becomes 3.
            Marshal.Copy((value + '\0').ToCharArray(), 0, wzValue, value.Length + 1);
            pcchValue = value.Length;
            return 0;
        }

        public void SetVariableString(string wzVariable, IntPtr wzValue)
        {
            // Reads wzValue as a null-terminated UTF-16 string. Setting a name again overwrites
            // its earlier value.
            StringVariables[wzVariable] = Marshal.PtrToStringUni(wzValue);
        }

        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut)
        {
            // Each [Name] made of word characters is replaced by its variable, or removed if
            // undefined. With ProgramFilesFolder set to "C:\Program Files\",
            // "[ProgramFilesFolder]Vellalia" becomes "C:\Program Files\Vellalia". Brackets around
            // other text, such as "[a b]", stay as written.
            var formatted = Regex.Replace(wzIn, @"\[(\w+)\]",
                m => StringVariables.TryGetValue(m.Groups[1].Value, out var value) ? value : string.Empty);
            // Uses the same size rule as GetVariableString, with room needed for a terminator, but
            // there is no zero-pointer case because the buffer is a StringBuilder.
            if (pcchOut <= formatted.Length)
            {
                pcchOut = formatted.Length + 1;
                return E_MOREDATA;
            }

            // Appends, so any text already in wzOut stays in front.
            wzOut.Append(formatted);
            pcchOut = formatted.Length;
            return 0;
        }

        /// <summary>
        /// These throw, so a test that reaches one fails instead of running on a silent default.
        /// </summary>
        public void Apply(IntPtr hwndParent) => throw new NotSupportedException();
        public void CloseSplashScreen() => throw new NotSupportedException();
        public void Detect(IntPtr hwndParent) => throw new NotSupportedException();
        public int Elevate(IntPtr hwndParent) => throw new NotSupportedException();
        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) => throw new NotSupportedException();
        public void EvaluateCondition(string wzCondition, out bool pf) => throw new NotSupportedException();
        public void GetPackageCount(out int pcPackages) => throw new NotSupportedException();
        public int GetVariableNumeric(string wzVariable, out long pllValue) => throw new NotSupportedException();
        public int GetVariableVersion(string wzVariable, out long pqwValue) => throw new NotSupportedException();
        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) => throw new NotSupportedException();
        public void Log(LogLevel level, string wzMessage) => throw new NotSupportedException();
        public void Plan(LaunchAction action) => throw new NotSupportedException();
        public void Quit(int dwExitCode) => throw new NotSupportedException();
        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) => throw new NotSupportedException();
        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) => throw new NotSupportedException();
        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) => throw new NotSupportedException();
        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) => throw new NotSupportedException();
        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) => throw new NotSupportedException();
        public void SetVariableNumeric(string wzVariable, long llValue) => throw new NotSupportedException();
        public void SetVariableVersion(string wzVariable, long qwValue) => throw new NotSupportedException();
    }
}
