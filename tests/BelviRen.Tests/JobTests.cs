/*
 * Starts BelviRen.exe under mono in a fresh per-test folder, serves it an update-info file and
 * installer from a subfolder of BELVIREN_WWW, and checks what the program launched by reading the
 * log that the copied MainApp.exe appends its command line to. Each test calls prepare, then
 * start, then waitExit or waitErrorScreen, and these share the folder, stubLog, process and output
 * fields of one test instance. The error-screen tests also find and drive the window with xdotool.
 * The assembly attribute below runs every test in the assembly one at a time, since they share
 * temp paths, static state and one display.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelviRen.Tests
{
    /// <summary>
    /// 実行ファイルを mono で起動し、更新サーバー（スタブ）とアプリ・インストーラーの代わりで各処理を確かめる
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Root folder the update server serves; prepare writes each test's files to a subfolder
        /// named after the test, matching the "/name" it puts in UpdateInfoPath.
        /// </summary>
        static readonly string www = Environment.GetEnvironmentVariable("BELVIREN_WWW");
        /// <summary>
        /// Folder holding the built MainApp.exe, which is copied both as the installed application
        /// and as setup.exe inside the ZIP.
        /// </summary>
        static readonly string stubRun = Environment.GetEnvironmentVariable("BELVIREN_STUB_RUN");
        /// <summary>
        /// Build output of the tested assembly, source of the exe, image, SSH library and template
        /// ini.
        /// </summary>
        static readonly string bin = Path.GetDirectoryName(typeof(FormMain).Assembly.Location);

        string folder;
        string stubLog;
        Process process;
        /// <summary>
        /// Appended from the process's output thread and read from the test thread, so every access
        /// locks it.
        /// </summary>
        readonly StringBuilder output = new StringBuilder();

        /// <summary>
        /// 実行フォルダ（exe・設定ファイル・画像・アプリの代わり）と、サーバーが配るフォルダを用意する
        /// </summary>
        void prepare(string name, string updateVersion, string localFileName, string updatePw = null)
        {
            // Deleted and recreated so a log or files from an earlier run cannot reach waitExit.
            folder = Path.Combine(Path.GetTempPath(), "jobs", name);
            stubLog = Path.Combine(folder, "stub.log");
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            foreach (string file in new[] { "BelviRen.exe", "BelviRen.png", "Renci.SshNet.dll" })
            {
                File.Copy(Path.Combine(bin, file), Path.Combine(folder, file));
            }
            File.Copy(Path.Combine(stubRun, "MainApp.exe"), Path.Combine(folder, "MainApp.exe"));

            // Only lines starting with these keys are rewritten; (?m) makes ^ and $ match at each
            // line, and a key the template lacks leaves the text unchanged.
            string ini = File.ReadAllText(Path.Combine(bin, "BelviRen.ini"));
            // AppIdName also names the program's temp folder, which the tests look for under
            // Path.GetTempPath().
            ini = Regex.Replace(ini, "(?m)^AppIdName=.*$", "AppIdName=" + name);
            ini = Regex.Replace(ini, "(?m)^UpdateInfoPath=.*$", "UpdateInfoPath=/" + name);
            // The error-screen tests pass "wrong" here so the update download fails and the
            // program stops on its error screen.
            if (updatePw != null) ini = Regex.Replace(ini, "(?m)^UpdatePw=.*$", "UpdatePw=" + updatePw);
            File.WriteAllText(Path.Combine(folder, "BelviRen.ini"), ini);

            string served = Path.Combine(www, name);
            Directory.CreateDirectory(served);
            // RemoteFileName and LocalFileName get the same name, and InstallerExeName matches the
            // setup.exe entry written into the ZIP below.
            File.WriteAllText(Path.Combine(served, "UpdateInfo.ini"), "[UpdateInfo_V2022_02]\nAppVersion=" + updateVersion
                + "\nRemoteFileName=" + localFileName + "\nLocalFileName=" + localFileName
                + "\nInstallOption=/quiet\nInstallerExeName=setup.exe\n");
            // The ZIP holds an explicit folder entry and a nested file so NewerZip can check that
            // extraction recreates subfolders; the .msi content is never run, since NewerMsi only
            // checks the logged command line.
            if (localFileName.EndsWith(".zip"))
            {
                using (ZipArchive zip = ZipFile.Open(Path.Combine(served, localFileName), ZipArchiveMode.Create))
                {
                    zip.CreateEntryFromFile(Path.Combine(stubRun, "MainApp.exe"), "setup.exe");
                    zip.CreateEntry("data/");
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry("data/sub/readme.txt").Open())) w.Write("x");
                }
            }
            else
            {
                File.WriteAllText(Path.Combine(served, localFileName), "msi");
            }
        }

        void start()
        {
            // The working directory is the test folder, where prepare put the exe, ini and
            // MainApp.exe.
            ProcessStartInfo info = new ProcessStartInfo("mono", "BelviRen.exe")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            // Child processes inherit this environment by default, so each MainApp.exe the program
            // launches appends to this test's log.
            info.EnvironmentVariables["BELVIREN_STUB_LOG"] = stubLog;
            process = Process.Start(info);
            // e.Data is null once the stream ends, which adds an empty line.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
        }

        string outputText()
        {
            lock (output) return output.ToString();
        }

        /// <summary>
        /// プログラムの終了を待ち、アプリ・インストーラーの代わりが記録した呼び出しを返す
        /// </summary>
        string waitExit()
        {
            // Fails after 30 seconds and shows the captured output, which holds the program's
            // trace lines.
            Assert.True(process.WaitForExit(30000), "終了しません: " + outputText());
            // Gives a program launched just before exit time to write its log line.
            Thread.Sleep(1000);
            // Empty when nothing was launched; Trim drops the trailing newline, so one launch
            // gives one line.
            return File.Exists(stubLog) ? File.ReadAllText(stubLog).Trim() : "";
        }

        /// <summary>
        /// エラー画面が出るまで待ち、ウィンドウIDを返す
        /// </summary>
        string waitErrorScreen()
        {
            // Polls up to 300 × 100 ms = 30 s for the trace line printed when the download wait
            // ends, then carries on even if it never appears.
            for (int i = 0; i < 300 && !outputText().Contains("downloadFile()::wait end"); i++)
            {
                Thread.Sleep(100);
            }
            // Extra time for the error form to show after the trace line.
            Thread.Sleep(1500);
            Assert.False(process.HasExited);
            // Still running with nothing launched means the program is waiting for a button press.
            Assert.False(File.Exists(stubLog));
            // The anchored pattern matches only a window titled exactly "Form1"; xdotool prints
            // one ID per line, so several matches would give several lines.
            return xdotool("search --name ^Form1$");
        }

        static string xdotool(string args)
        {
            Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true });
            // Reads all output before WaitForExit so a full pipe cannot block the child.
            string result = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            return result;
        }

        /// <summary>
        /// デザイナー上の座標（800×586）をウィンドウの実際の大きさに合わせてクリックする
        /// </summary>
        static void click(string window, int x, int y)
        {
            Match size = Regex.Match(xdotool("getwindowgeometry " + window), @"Geometry: (\d+)x(\d+)");
            int w = int.Parse(size.Groups[1].Value);
            int h = int.Parse(size.Groups[2].Value);
            // Integer scaling, e.g. a 1000×732 window turns (759, 535) into 759×1000/800 = 948 and
            // 535×732/586 = 668, with fractions dropped.
            xdotool(string.Format("mousemove --window {0} {1} {2} click 1", window, x * w / 800, y * h / 586));
        }

        [Fact]
        public void UpToDate_StartsInstalledApp()
        {
            prepare("uptodate", "1.0.0", "BelviRen_setup.zip");
            start();
            // Backslashes become slashes so the comparison holds whatever separator the program
            // puts in the path.
            Assert.Equal(Path.Combine(folder, "MainApp.exe") + " /start", waitExit().Replace('\\', '/'));
        }

        [Fact]
        public void NewerZip_RunsSetupFromTempFolder()
        {
            prepare("newerzip", "1.1.0", "BelviRen_setup.zip");
            start();
            // The program joins the temp path and the AppIdName with literal backslashes, and this
            // pins that exact string followed by InstallOption.
            Assert.Equal(Path.GetTempPath() + "\\newerzip\\setup.exe /quiet", waitExit());
            // The nested ZIP entry must have been extracted into the program's temp folder.
            Assert.Equal("x", File.ReadAllText(Path.Combine(Path.GetTempPath(), "newerzip", "data", "sub", "readme.txt")));
        }

        [Fact]
        public void NewerMsi_CallsMsiexec()
        {
            prepare("newermsi", "1.1.0", "BelviRen_setup.msi");
            start();
            Assert.Equal("msiexec.exe /i " + Path.GetTempPath() + "\\newermsi\\BelviRen_setup.msi /quiet", waitExit());
        }

        [Fact]
        public void ErrorScreen_ExecButtonStartsInstalledApp()
        {
            prepare("errorexec", "1.0.0", "BelviRen_setup.zip", "wrong");
            start();
            // (759, 535) in designer coordinates is the button that starts the installed
            // application.
            click(waitErrorScreen(), 759, 535);
            Assert.Equal(Path.Combine(folder, "MainApp.exe") + " /start", waitExit().Replace('\\', '/'));
        }

        [Fact]
        public void ErrorScreen_CloseButtonExits()
        {
            prepare("errorclose", "1.0.0", "BelviRen_setup.zip", "wrong");
            // An UpdateInfo.ini left in the program's temp folder before it starts.
            string previous = Path.Combine(Path.GetTempPath(), "errorclose", "UpdateInfo.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(previous));
            File.WriteAllText(previous, "previous");
            start();
            // (682, 535) in designer coordinates is the close button.
            click(waitErrorScreen(), 682, 535);
            Assert.Equal("", waitExit());
            // The failed download must leave the earlier UpdateInfo.ini as it was.
            Assert.Equal("previous", File.ReadAllText(previous));
        }

        [Fact]
        public void DragByPicture_MovesWindow()
        {
            prepare("drag", "1.0.0", "BelviRen_setup.zip", "wrong");
            start();
            string window = waitErrorScreen();
            string before = xdotool("getwindowgeometry " + window);
            // Coordinates after --window are relative to the window; dragging from (100, 100) by
            // (50, 40) should move the window by the same amount.
            xdotool(string.Format("mousemove --window {0} 100 100 mousedown 1 mousemove_relative 50 40 mouseup 1", window));
            Thread.Sleep(500);
            string after = xdotool("getwindowgeometry " + window);
            // Killed before the assertions, since no button was pressed and the program would keep
            // waiting.
            process.Kill();
            Match b = Regex.Match(before, @"Position: (\d+),(\d+)");
            Match a = Regex.Match(after, @"Position: (\d+),(\d+)");
            Assert.Equal(int.Parse(b.Groups[1].Value) + 50, int.Parse(a.Groups[1].Value));
            Assert.Equal(int.Parse(b.Groups[2].Value) + 40, int.Parse(a.Groups[2].Value));
        }
    }
}
