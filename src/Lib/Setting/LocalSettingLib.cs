/*
 * Reads values from an INI-style settings file through the Win32 GetPrivateProfileString call and
 * logs each lookup, with credential keys masked.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Lib.Setting
{
    class LocalSettingLib
    {
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileStringW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint GetPrivateProfileString(
                string lpAppName,
                string lpKeyName,
                string lpDefault,
                StringBuilder lpReturnedString,
                uint nSize,
                string lpFileName);

        public string FullName { get; set; }
        /// <summary>
        /// One buffer per instance is cleared and reused on every Read; its capacity bounds the
        /// returned length, and longer values come back truncated.
        /// </summary>
        private readonly StringBuilder _builder = new StringBuilder(255);

        public LocalSettingLib(string filePath)
        {
            // Resolved to an absolute path against the current directory at construction.
            FullName = Path.GetFullPath(filePath);
            Lib.Log.LogWriter.trace(string.Format("LocalSettingLib::setting file=={0}", filePath));
        }

        public string Read(string section, string key, string defaultValue = null)
        {
            _builder.Clear();
            GetPrivateProfileString(section, key, defaultValue, _builder, Convert.ToUInt32(_builder.Capacity), FullName);
            string retValue = _builder.ToString();
            // Values of the four update-server connection keys are logged as asterisks; any other
            // value is written to the log in full.
            if (key == "UpdateServer" || key == "UpdatePort" || key == "UpdateId" || key == "UpdatePw")
            {
                Lib.Log.LogWriter.trace(string.Format("LocalSettingLib::Read() section/key/value={0}/{1}/{2}", section, key, "*****"));
            }else
            {
                Lib.Log.LogWriter.trace(string.Format("LocalSettingLib::Read() section/key/value={0}/{1}={2}", section, key, retValue));
            }
            return retValue;
        }
    }
}
