/*
 * Runs FormMain and library code in-process, calling public helpers directly and private FormMain
 * methods by reflection, then reads the outcome from the static ErrorLib.isExist and
 * ErrorLib.message fields. xUnit builds a new instance per test, so the constructor clears those
 * statics before each test. GlobalData is static as well, so a test sets only the fields the
 * called method reads, and values can carry over to later tests.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Lib.App;
using Lib.Error;
using Xunit;

namespace BelviRen.Tests
{
    /// <summary>
    /// 各処理が頼っている規則・分岐・エラー処理
    /// </summary>
    public class RuleTests
    {
        readonly FormMain form = new FormMain();

        public RuleTests()
        {
            ErrorLib.isExist = false;
            ErrorLib.message = "";
        }

        /// <summary>
        /// Invokes a non-public, parameterless instance method by name; a wrong name makes
        /// GetMethod return null, and an exception inside the method arrives wrapped in
        /// TargetInvocationException.
        /// </summary>
        void call(string method)
        {
            typeof(FormMain).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null);
        }

        [Fact]
        public void IsNewer_EachPartDecides_EqualIsNotNewer()
        {
            // True when the second version is higher; a higher part decides before lower ones,
            // e.g. 1.2.9 against 1.3.0 is newer although 9 > 0, and equal versions give false.
            Assert.True(AppVersion.IsNewer("1.9.9", "2.0.0"));
            Assert.False(AppVersion.IsNewer("2.0.0", "1.9.9"));
            Assert.True(AppVersion.IsNewer("1.2.9", "1.3.0"));
            Assert.False(AppVersion.IsNewer("1.3.0", "1.2.9"));
            Assert.True(AppVersion.IsNewer("1.2.3", "1.2.4"));
            Assert.False(AppVersion.IsNewer("1.2.4", "1.2.3"));
            Assert.False(AppVersion.IsNewer("1.2.3", "1.2.3"));
        }

        [Fact]
        public void BizYear_OneBizMonthHasOneYear()
        {
            // The three dates show a year running from 21 December to 20 December, numbered by the
            // calendar year it ends in.
            Assert.Equal(2027, Lib.DateTimes.DateTimeLib.getBizYear(new DateTime(2026, 12, 21)));
            Assert.Equal(2027, Lib.DateTimes.DateTimeLib.getBizYear(new DateTime(2027, 1, 20)));
            Assert.Equal(2027, Lib.DateTimes.DateTimeLib.getBizYear(new DateTime(2027, 12, 20)));
        }

        [Fact]
        public void GetStringRight_Branches()
        {
            // Null or a negative length gives ""; a length equal to the string's gives the whole
            // string, otherwise the last 4 characters.
            Assert.Equal("", form.getStringRight(null, 4));
            Assert.Equal("", form.getStringRight("setup.zip", -1));
            Assert.Equal(".zip", form.getStringRight(".zip", 4));
            Assert.Equal(".zip", form.getStringRight("setup.zip", 4));
        }

        [Fact]
        public void Unzip_RefusesEntryOutsideTargetFolder()
        {
            // A GUID gives each run its own folder.
            string root = Path.Combine(Path.GetTempPath(), "unzip_" + Guid.NewGuid().ToString("N"));
            string target = Path.Combine(root, "target");
            Directory.CreateDirectory(target);
            string zipFile = Path.Combine(root, "evil.zip");
            using (ZipArchive zip = ZipFile.Open(zipFile, ZipArchiveMode.Create))
            {
                // Extracted as written, this entry would land in root, beside the target folder.
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("../outside.txt").Open())) w.Write("x");
            }

            form.unzip(zipFile, target);

            // unzip reports the failure through ErrorLib and writes nothing outside the target.
            Assert.True(ErrorLib.isExist);
            Assert.Equal("ZIP解凍ができません", ErrorLib.message);
            Assert.False(File.Exists(Path.Combine(root, "outside.txt")));
        }

        [Fact]
        public void UpdateInfoWithoutKey_IsNotCorrect()
        {
            string served = Path.Combine(Environment.GetEnvironmentVariable("BELVIREN_WWW"), "nokey");
            Directory.CreateDirectory(served);
            // InstallerExeName is left out of this file.
            File.WriteAllText(Path.Combine(served, "UpdateInfo.ini"),
                "[UpdateInfo_V2022_02]\nAppVersion=1.1.0\nRemoteFileName=a.zip\nLocalFileName=a.zip\nInstallOption=/quiet\n");
            // Server, ID and password come from the BelviRen section of the ini in the build
            // output.
            Lib.Setting.LocalSettingLib ini = new Lib.Setting.LocalSettingLib(Path.Combine(Path.GetDirectoryName(typeof(FormMain).Assembly.Location), "BelviRen.ini"));
            GlobalData.UpdateServer = ini.Read("BelviRen", "UpdateServer", "");
            GlobalData.UpdateId = ini.Read("BelviRen", "UpdateId", "");
            GlobalData.UpdatePw = ini.Read("BelviRen", "UpdatePw", "");
            GlobalData.UpdateInfoPath = "/nokey";
            GlobalData.UpdateInfoFile = "UpdateInfo.ini";
            // A separate local folder so the download does not write into the served folder.
            GlobalData.localTempFolder = served + "_local";
            Directory.CreateDirectory(GlobalData.localTempFolder);

            call("downloadUpdateInfo");

            Assert.Equal("システムの更新情報が正しくありません", ErrorLib.message);
        }

        [Fact]
        public void MissingInstalledApp_IsReported()
        {
            // Work passed back through this context only runs while messages are pumped, which the
            // loop below does with Application.DoEvents for up to 100 × 100 ms = 10 s.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            GlobalData.MainAppFileName = "missing_app.exe";

            call("currentAppAvailable");
            for (int i = 0; i < 100 && !ErrorLib.isExist; i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }

            Assert.Equal("既存のアプリケーションが見つかりません", ErrorLib.message);
        }
    }
}
