/*
 * Writes timestamped log lines to the console, to an optional text control held in
 * BelviRen.GlobalData, and, once IsOutputToFile is set, to a per-session file under LogFilePath.
 * The trace overloads either add the caller's file name, member and line through caller-info
 * attributes or format a string with arguments. Every route ends in outputToFile, which creates
 * the log file on first use if initLogFile was not called.
 */
using Lib.DateTimes;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Lib.Log
{
    class LogWriter
    {
        /// <summary>
        /// Unlike trace, this also appends the line with a CRLF to the text control when one is
        /// registered.
        /// </summary>
        public static void message(string format, params object[] args)
        {
            string str = string.Format("({0}) {1}", DateTimeLib.getDateTimeSimple(DateTime.Now), string.Format(format, args));
            if (BelviRen.GlobalData.targetLogMessage == null)
            {
                Console.WriteLine("(message)" + str);
                outputToFile("(message)" + str + "\n");
            }
            else
            {
                BelviRen.GlobalData.targetLogMessage.AppendText(
                    str + "\r\n");
                Console.WriteLine("(message)" + str);
                outputToFile("(message)" + str + "\n");
            }
        }
        public static void trace(
            object obj
            , [CallerFilePath] string callerFilePath = ""
            , [CallerMemberName] string callerMemberName = ""
            , [CallerLineNumber] int callerLineNumber = 0
            )
        {
            // Forwards the caller information it received, so the logged location is the original
            // call site, not this method.
            trace(obj.ToString(), callerFilePath, callerMemberName, callerLineNumber);
        }
        public static void trace(
            string message
            , [CallerFilePath] string callerFilePath = ""
            , [CallerMemberName] string callerMemberName = ""
            , [CallerLineNumber] int callerLineNumber = 0
            )
        {
            string filePath = callerFilePath;
            // Keeps only the part after the last backslash, so a path ending in
            // \Lib\Comm\CommLib.cs logs CommLib.cs; a trailing backslash keeps the whole path.
            int lastSlash = callerFilePath.LastIndexOf("\\");
            if (lastSlash >= 0 && lastSlash != callerFilePath.Length - 1)
            {
                filePath = filePath.Substring(lastSlash + 1);
            }
            string str = string.Format("({0}) {1} {2} ({3}) {4}"
                , DateTimeLib.getDateTimeSimple(DateTime.Now)
                , filePath
                , callerMemberName
                , callerLineNumber
                , message + "\n");
            Console.Write(str);
            outputToFile(str);
        }
        /// <summary>
        /// A call with a single string argument binds to the caller-info overload instead, because
        /// that overload needs no params expansion.
        /// </summary>
        public static void trace(string format, params object[] args)
        {
            Console.Write("({0}) {1}", DateTimeLib.getDateTimeSimple(DateTime.Now),
                string.Format(format, args) + "\n");
            outputToFile(string.Format("({0}) {1}", DateTimeLib.getDateTimeSimple(DateTime.Now),
                string.Format(format, args) + "\n"));
        }
        /// <summary>
        /// ログファイル出力　出力するかどうか
        /// </summary>
        public static bool IsOutputToFile { get; set; } = false;
        public static string LogFilePath { get; set; } = "";
        public static string LogFileFullPath { get; set; } = "";

        public static DateTime? tm = null;
        public static bool initLogFile()
        {
            try
            {
                tm = DateTime.Now;
                // The file name is log_ plus the start time as yyyyMMdd_HHmmss, and writing empty
                // text creates or truncates the file.
                LogFileFullPath = LogFilePath + @"\log_" + tm.Value.ToString("yyyyMMdd_HHmmss") + ".txt";
                File.WriteAllText(LogFileFullPath, "");
                return true;
            }
            catch (Exception e2)
            {
                // On failure the user chooses whether to stop file logging; answering No leaves
                // IsOutputToFile unchanged.
                if(MessageBox.Show(
                    "ログファイルの新規作成ででエラーが生じました。\n継続するログ出力を停止しますか？",
                    "確認",
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    IsOutputToFile = false;
                }
                return false;
            }
        }
        private static void outputToFile(string log)
        {
            if (!IsOutputToFile)
            {
                return;
            }
            try
            {
                // Creates the file on the first write if initLogFile was not called.
                if (!tm.HasValue)
                {
                    tm = DateTime.Now;
                    LogFileFullPath = LogFilePath + @"\log_" + tm.Value.ToString("yyyyMMdd_HHmmss") + ".txt";
                    File.WriteAllText(LogFileFullPath, "");
                }
                File.AppendAllText(LogFileFullPath, log);
            }
            catch (Exception e2)
            {
                // Choosing No keeps file output on, so each later failing write asks again.
                if (MessageBox.Show(
                    "ログ出力でエラーが生じました。\n継続するログ出力を停止しますか？",
                    "確認",
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    IsOutputToFile = false;
                }
            }
        }
    }
}
