/*
 * Runs a launcher window that reads local settings from an ini file, downloads an update-info file
 * over HTTP, and then either fetches and starts a newer installer or starts the installed
 * application. FormMain_Load reads the settings and fades the window in, and the end of the
 * fade-in triggers the download and the version comparison. Each branch shows status messages with
 * short waits, fades out through tmrTimer, starts the chosen process and closes. Steps report
 * failure through the static Lib.Error.ErrorLib state, which callers check right after each step,
 * and pass values to later steps through static GlobalData fields, so they rely on running in this
 * order.
 */
using System;
using System.Diagnostics;
using System.IO;

using System.IO.Compression;

using System.Windows.Forms;
using System.Threading.Tasks;
using System.Drawing;



namespace BelviRen
{
    public partial class FormMain : Form
    {

        /// <summary>
        /// Cursor position, in client coordinates, where the left button went down;
        /// FormMain_MouseMove measures the drag distance from it. Both handlers are wired to the
        /// form and to picImage, which sits at the form's origin, so the coordinates agree.
        /// </summary>
        Point mousePoint;

        // --------------------

        // 定数

        /// <summary>
        /// 更新情報ファイル名
        /// </summary>
        public static string UPDATE_INFO_FILE { get; } = "UpdateInfo_V2022_02";


        /// <summary>
        /// エラーコード $ バージョン情報ファイル取得
        /// </summary>
        public static int ERROR_CODE_GET_UPDATE_INFO { get; } = 1000;

        /// <summary>
        /// エラーコード $ インストーラーファイル取得
        /// </summary>
        public static int ERROR_CODE_GET_NEW_INSTALLER { get; } = 1001;

        /// <summary>
        /// エラーコード $ 既存アプリケーション起動
        /// </summary>
        public static int ERROR_CODE_EXEC_CURRENT_APP { get; } = 1002;

        public FormMain()
        {
            InitializeComponent();
        }

        //--------------------------------------------------------------------

        #region フォームドラッグ対応

        /// <summary>
        /// クライアント領域がドラッグされた
        /// </summary>
        private void FormMain_MouseDown(object sender, MouseEventArgs e)
        {
            // The bitmask test accepts the left button even when other buttons are held at the
            // same time.
            if ((e.Button & MouseButtons.Left) ==
                    MouseButtons.Left)
            {
                //カーソルがある位置を記憶しておく
                mousePoint = new Point(e.X, e.Y);
            }
        }

        /// <summary>
        /// フォームがドラッグされている
        /// </summary>
        private void FormMain_MouseMove(object sender, MouseEventArgs e)
        {
            // The form moves with the cursor, so after each move the cursor is back at mousePoint
            // in client terms; a press at (100, 50) followed by a move event at (110, 55) shifts
            // the form 10 right and 5 down.
            if ((e.Button & MouseButtons.Left) ==
                    MouseButtons.Left)
            {
                //マウスが移動した分、フォームも移動させる
                this.Left += e.X - mousePoint.X;
                this.Top += e.Y - mousePoint.Y;
            }
        }

        #endregion

        //--------------------------------------------------------------------

        private void FormMain_Load(object sender, EventArgs e)
        {
            //フォームを画面中央に表示。
            this.Left = Screen.FromControl(this).Bounds.Width / 2 - this.Width / 2;
            // Centers on the full bounds of the screen holding the form, not its working area; on
            // a 1920×1080 screen the 800×586 form gets Left 960−400 = 560 and Top 540−293 = 247.
            this.Top = Screen.FromControl(this).Bounds.Height / 2 - this.Height / 2;


            // Logs the paths that getSettingInfo builds the ini file name from.
            Lib.Log.LogWriter.trace("Application.StartupPath = " + Application.StartupPath);
            Lib.Log.LogWriter.trace("Application.ExecutablePath = " + Application.ExecutablePath);
            Lib.Log.LogWriter.trace("Path.GetFileNameWithoutExtension = " + Path.GetFileNameWithoutExtension(Application.ExecutablePath));

            Lib.Log.LogWriter.trace("Environment.CurrentDirectory = " + Environment.CurrentDirectory);




            // プログレスバー停止
            progressBar.Value = 100;
            progressBar.Invalidate(true);


            // Must run before the error check below: it reads the ini into GlobalData, loads the
            // background image and creates the temp folder, leaving any failure in ErrorLib
            // instead of throwing.
            initApplication();

            // エラーが出てなければ画面を見せる。

            if (Lib.Error.ErrorLib.isExist)
            {
                // On failure the window stays opaque with the error text and both buttons, and no
                // update check starts.
                dispSystemErrorAndExit();
                return;
            }
            btnConfirm.Visible = false;
            btnExec.Visible = false;

            lblMessage.Text = "";

            // アプリケーション_プロダクトバージョン設定
            lblVersion.Text = "V" + Application.ProductVersion;

            // 開始フェードイン
            this.Opacity = 0.0;

            // Starts the fade-in: each 10 ms tick adds 0.05 opacity, so about 20 ticks reach full
            // opacity, and the last tick begins the update check.
            tmrTimer.Interval = 10;
            tmrTimer.Tick += new EventHandler(TmrTimer_Tick_StartApp);
            tmrTimer.Start();
        }

        /// <summary>
        /// フェードインしたらアプリケーションの更新チェック処理を始める
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TmrTimer_Tick_StartApp(object sender, EventArgs e)
        {
            // Clamping at 1.0 makes the fade end at exactly full opacity even when floating-point
            // steps overshoot.
            double nowop = this.Opacity;
            nowop = nowop + 0.05;
            if (nowop >= 1.0)
            {
                nowop = 1.0;
            }

            this.Opacity = nowop;
            if (nowop >= 1.0)
            {
                // Stopping and detaching before the update work keeps this handler from firing
                // again, since the exit fades later attach their own handlers to the same timer;
                // removal by a new delegate works because delegates compare equal by target and
                // method.
                tmrTimer.Stop();
                // イベントの削除
                tmrTimer.Tick -= new EventHandler(TmrTimer_Tick_StartApp);

                // downloadUpdateInfo fills GlobalData.UpdateVersion and the installer names that
                // checkVersion compares and uses next.
                downloadUpdateInfo();
                if (Lib.Error.ErrorLib.isExist)
                {
                    dispSystemErrorAndExit();
                    return;
                }

                checkVersion();
            }
        }

        /// <summary>
        /// Runs the same download, error check and version comparison as the end of the fade-in.
        /// </summary>
        private void getUpdateInfo()
        {
            downloadUpdateInfo();

            if (Lib.Error.ErrorLib.isExist)
            {
                dispSystemErrorAndExit();
                return;
            }

            checkVersion();
        }




        //----------------------------------------------
        // アプリケーションの初期化・ローカル設定取得



        /// <summary>
        /// アプリケーションの初期状態取得
        /// </summary>
        public void initApplication()
        {

            // 設定情報取得
            getSettingInfo("BelviRen");


            // フォームの初期化
            initMainForm(this);
        }

        /// <summary>
        /// 設定情報取得ボタンクリック
        /// </summary>
        private void btnIniRead_Click(object sender, EventArgs e)
        {
            // Rereads the ini and reinitializes the form; errors land in ErrorLib just as at
            // startup.
            initApplication();
        }

        ///<summary>
        ///
        /// セクション内の項目名に対応した文字列を返す
        ///
        /// セクション内の項目名の値がない、見つからない場合は、
        ///
        /// 指定値が返される
        ///
        /// iniファイルのパスはプログラムの実行フォルダ内になる
        ///
        /// </summary>
        ///
        /// <param name="section">セクション名</param>
        ///
        private void getSettingInfo(string section)
        {
            // The settings file sits beside the executable and shares its base name, so App.exe
            // reads App.ini from the startup folder.
            string strSettingFile = Application.StartupPath + "\\" + Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".ini";
            if (File.Exists(strSettingFile) == false)
            {
                // A missing file records an error and leaves GlobalData untouched, so initMainForm
                // still runs with whatever values GlobalData already holds.
                Lib.Error.ErrorLib.setSystemError(Lib.Error.ErrorLib.ERROR_GROUP_LOCALSETTING_LIB, 0, "更新設定ファイルが見つかりません");
                return;
            }


            Lib.Setting.LocalSettingLib settingw = new Lib.Setting.LocalSettingLib(strSettingFile);

            // Application keys default to an empty string when absent; the section name is passed
            // in by initApplication.
            GlobalData.AppIdName = settingw.Read(section, "AppIdName", "");
            GlobalData.AppTitle = settingw.Read(section, "AppTitle", "");
            GlobalData.AppVersion = settingw.Read(section, "AppVersion", "");
            GlobalData.AppBackImage = settingw.Read(section, "AppBackImage", "");

            GlobalData.MainAppFileName = settingw.Read(section, "MainAppFileName", "");
            GlobalData.MainAppOption = settingw.Read(section, "MainAppOption", "");

            // Connection keys default to the values GlobalData already holds, so an ini without
            // them keeps those values; UpdatePort is parsed as an integer.
            GlobalData.UpdateServer = settingw.Read(section, "UpdateServer", GlobalData.UpdateServer);
            GlobalData.UpdatePort = int.Parse(settingw.Read(section, "UpdatePort", GlobalData.UpdatePort.ToString()));
            GlobalData.UpdateId = settingw.Read(section, "UpdateId", GlobalData.UpdateId);
            GlobalData.UpdatePw = settingw.Read(section, "UpdatePw", GlobalData.UpdatePw);
            GlobalData.UpdateInfoPath = settingw.Read(section, "UpdateInfoPath", "");
            GlobalData.UpdateInfoFile = settingw.Read(section, "UpdateInfoFile", "");
        }


        // 作業用フォルダが必要な場合（ダウンロードフォルダがない際）は
        // ここで、インストーラーダウンロード用のフォルダを作成する。
        private void initMainForm(Form frm)
        {
            // 背景イメージ作成
            try
            {
                // AppBackImage is a path relative to the startup folder; a missing or unreadable
                // file is caught below.
                string imagePath = Path.Combine(Application.StartupPath, GlobalData.AppBackImage);
                picImage.Image = Image.FromFile(imagePath);
            }
            catch (Exception excp)
            {
                Lib.Log.LogWriter.trace(excp.Message);
                // The failure is recorded but the method goes on, so the temp folder is still
                // created.
                Lib.Error.ErrorLib.setSystemError(Lib.Error.ErrorLib.ERROR_GROUP_FILEIO, excp.GetHashCode(), "画像ファイルが見つかりません " + GlobalData.AppBackImage);
            }

            // Per-application working folder under the user's temp path; downloadUpdateInfo,
            // downloadNewInstaller and unzip all place their files here.
            GlobalData.localTempFolder = Path.GetTempPath() + "\\" + GlobalData.AppIdName;

            try
            {

                // CreateDirectory does nothing when the folder already exists, so later runs reuse
                // it.
                Directory.CreateDirectory(GlobalData.localTempFolder);
            }
            catch(NotSupportedException excp)
            {
                Lib.Log.LogWriter.trace(excp.Message);
                Lib.Error.ErrorLib.setSystemError(Lib.Error.ErrorLib.ERROR_GROUP_FILEIO, excp.GetHashCode(), "一時フォルダを作成できません");
            }
        }

        // ---------------------------------------------
        // 以下が所有しているバージョンの問い合わせ、それとサーバ最新バージョン比較して処理を行う。

        // 更新情報を取得する
        private void downloadUpdateInfo()
        {
            //　最新のアプリケーションのバージョン情報取得
            GlobalData.message = "システムの更新情報を問い合わせています";

            // バージョン情報ファイルをローカルに設置
            string localFile = GlobalData.localTempFolder + "\\" + GlobalData.UpdateInfoFile;

            Lib.Comm.HttpLib http = new Lib.Comm.HttpLib();
            // Fetches UpdateInfoPath/UpdateInfoFile from the configured server into the temp
            // folder, reporting percentages through updateProgressMessage.
            http.downloadFile(GlobalData.UpdateServer, GlobalData.UpdatePort, GlobalData.UpdateId, GlobalData.UpdatePw, GlobalData.UpdateInfoPath + "/" + GlobalData.UpdateInfoFile, localFile, updateProgressMessage);


            // エラーチェック
            if (Lib.Error.ErrorLib.isExist)
            {
                // Keeps the group and code left by the failed download but replaces the message
                // with one for this step.
                Lib.Error.ErrorLib.setSystemError(Lib.Error.ErrorLib.group, Lib.Error.ErrorLib.code, "システムの更新情報を取得できません");
                return;
            }

            // バージョン設定ファイル開く
            Lib.Setting.LocalSettingLib settingw = new Lib.Setting.LocalSettingLib(localFile);

            // Values come from the section named by UPDATE_INFO_FILE inside the downloaded file,
            // so the server file must carry that section.
            GlobalData.UpdateVersion = settingw.Read(FormMain.UPDATE_INFO_FILE, "AppVersion", "");
            GlobalData.RemoteFileName = settingw.Read(FormMain.UPDATE_INFO_FILE, "RemoteFileName", "");
            GlobalData.LocalFileName = settingw.Read(FormMain.UPDATE_INFO_FILE, "LocalFileName", "");
            GlobalData.InstallOption = settingw.Read(FormMain.UPDATE_INFO_FILE, "InstallOption", "");
            GlobalData.InstallerExeName = settingw.Read(FormMain.UPDATE_INFO_FILE, "InstallerExeName", "");

            // Every key except InstallOption is required; any empty one is reported as invalid
            // update info, reusing the current group and code.
            if (GlobalData.UpdateVersion == "" || GlobalData.RemoteFileName == "" || GlobalData.LocalFileName == "" || GlobalData.InstallerExeName == "")
            {
                Lib.Error.ErrorLib.setSystemError(Lib.Error.ErrorLib.group, Lib.Error.ErrorLib.code, "システムの更新情報が正しくありません");
                return;
            }
        }

        private void checkVersion()
        {
            // When Lib.App.AppVersion.IsNewer reports true for the installed AppVersion and the
            // server UpdateVersion, the installer branch runs; otherwise the installed application
            // is started.
            bool isNewer = Lib.App.AppVersion.IsNewer(GlobalData.AppVersion, GlobalData.UpdateVersion);
            Lib.Log.LogWriter.trace(string.Format("current/target {0} vs {1} ::isNewer = {2}", GlobalData.AppVersion, GlobalData.UpdateVersion, isNewer));

            // 現在のアプリがVer.A バージョン情報がVer.B　にバージョンアップしている場合は、
            // インストーラーをダウンロードして、再起動
            if (isNewer)
            {

                // インストーラーダウンロードをします。
                downloadNewInstaller();
                // downloadNewInstaller runs synchronously up to its first await, which comes after
                // the download and unzip, so errors from those steps are already visible here.
                if (Lib.Error.ErrorLib.isExist)
                {
                    dispSystemErrorAndExit();
                    return;
                }

                // 最新バージョンが既に存在する場合はそのまま起動

            }
            else
            {
                // currentAppAvailable returns at its first await, so its missing-file check runs
                // later and shows its own error.
                currentAppAvailable();
                if (Lib.Error.ErrorLib.isExist)
                {
                    dispSystemErrorAndExit();
                    return;
                }
            }
        }


        /// <summary>
        /// 最新のインストーラーをDLする
        /// </summary>
        private async void downloadNewInstaller()
        {
            Lib.Log.LogWriter.trace("Installer DL start");

            // Set before the download so that updateProgressMessage appends percentages to this
            // text.
            GlobalData.message = string.Format("新しいインストーラー Ver. {0} をダウンロードしています", GlobalData.UpdateVersion);

            // インストーラーダウンロード
            string localFile = GlobalData.localTempFolder + "\\" + GlobalData.LocalFileName;

            Lib.Comm.HttpLib http = new Lib.Comm.HttpLib();
            http.downloadFile(GlobalData.UpdateServer, GlobalData.UpdatePort, GlobalData.UpdateId, GlobalData.UpdatePw, GlobalData.UpdateInfoPath + "/" + GlobalData.RemoteFileName, localFile, updateProgressMessage);


            Lib.Log.LogWriter.trace("Installer DL end");

            if (Lib.Error.ErrorLib.isExist)
            {
                // Replaces the download's error with group ERROR_GROUP_SYSTEM and code
                // ERROR_CODE_GET_NEW_INSTALLER.
                Lib.Error.ErrorLib.setSystemError(Lib.Error.ErrorLib.ERROR_GROUP_SYSTEM, FormMain.ERROR_CODE_GET_NEW_INSTALLER, "更新インストーラーを取得できません");
                return;
            }


            GlobalData.message = string.Format("新しいインストーラー Ver. {0} をダウンロードしました", GlobalData.UpdateVersion);
            lblMessage.Text = GlobalData.message;

            // ダウンロードしたファイルが.zipファイルならば、解凍処理を行う。
            if (getStringRight(GlobalData.LocalFileName,4).ToUpper() == ".ZIP")
            {
                // The extension test is case-insensitive, so Setup.ZIP and setup.zip both match;
                // the archive is extracted into the same temp folder that holds it.
                unzip(localFile, GlobalData.localTempFolder);
            }

            // At this point only unzip can have set an error; the method then stops before the
            // delay, so the caller's check sees it.
            if (Lib.Error.ErrorLib.isExist)
            {
                return;
            }


            // 表示のための待機
            await Task.Delay(2000);

            // 新しいインストーラを実行します
            executeNewInstaller();
        }


        public void unzip(string targetFile, string targetFolder)
        {
            
            Lib.Log.LogWriter.trace(string.Format("unzip()::targetFile={0}, folder={1}", targetFile, targetFolder));

            FileStream fs = null;
            try
            {
                // ZIPファイル
                fs = new FileStream(targetFile, FileMode.Open);

                // ZIP解凍する
                ZipArchive za = new ZipArchive(fs, ZipArchiveMode.Read);
                // The trailing separator makes the prefix test below match only real children:
                // with base C:\T\ an entry resolving to C:\TX\a.exe fails the test, whereas a bare
                // C:\T prefix would let it through.
                string baseFolder = Path.GetFullPath(targetFolder);
                if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseFolder += Path.DirectorySeparatorChar;
                }
                foreach (var ze in za.Entries)
                {
                    Lib.Log.LogWriter.trace(string.Format("unzip()::ze.FullName={0}", ze.FullName));
                    // GetFullPath resolves any ".." segments in the entry name before the
                    // comparison.
                    string destPath = Path.GetFullPath(targetFolder + "\\" + ze.FullName);
                    if (!destPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        // Throwing lands in the catch below, which records the failure as an unzip
                        // error.
                        throw new IOException("ZIP entry is outside the target folder: " + ze.FullName);
                    }
                    // Parent folders are created for every entry, including folder entries that
                    // are skipped next.
                    Directory.CreateDirectory(Path.GetDirectoryName(destPath));
                    // Folder entries have an empty Name; only their FullName, which ends in a
                    // separator, is set.
                    if (ze.Name == "")
                    {
                        // フォルダの項目
                        continue;
                    }
                    // ExtractToFile without the overwrite flag throws when the file exists, so any
                    // earlier copy is deleted first; File.Delete does not fail when the file is
                    // absent.
                    File.Delete(destPath);
                    ze.ExtractToFile(destPath);
                }

                // 閉じる
                za.Dispose();
                fs.Close();
            }
            catch (Exception e)
            {
                // fs is still null when opening the file failed, hence the null-conditional close.
                fs?.Close();
                Lib.Log.LogWriter.trace(string.Format("unzip()::erro e={0}", e.Message));

                Lib.Error.ErrorLib.setSystemError(Lib.Error.ErrorLib.ERROR_GROUP_SYSTEM, FormMain.ERROR_CODE_GET_NEW_INSTALLER, "ZIP解凍ができません");

            }
        }


        /// <summary>
        /// 指定した文字（Right文字）を返す
        /// </summary>
        /// <param name="str">対象となる文字列</param>
        /// <param name="len">右から取り出す文字数</param>
        /// <returns></returns>
        public string getStringRight(string str, int len)
        {
            // Returns the last len characters, or the whole string when it is no longer than len;
            // ("setup.msi", 4) gives ".msi" and ("ab", 4) gives "ab", while null or a negative len
            // gives an empty string.
            if (str == null)
            {
                return "";
            }
            else if (len < 0)
            {
                return "";
            }
            else if (str.Length <= len)
            {
                return str;
            }
            else
            {
                return str.Substring(str.Length - len, len);
            }
        }
        /// <summary>
        /// インストーラー を実行を行っている
        /// </summary>
        private async void executeNewInstaller()
        {
            // This two-second wait plus the two seconds already spent in downloadNewInstaller keep
            // each message readable before the fade-out.
            GlobalData.message = string.Format("インストーラー Ver. {0} を起動します", GlobalData.UpdateVersion);
            lblMessage.Text = GlobalData.message;

            //　起動表示のための待機
            await Task.Delay(2000);

            // 終了表示
            exitAppForInstaller();

        }


        /// <summary>
        /// インストーラー を実行を行っている
        /// </summary>
        private void executeNewInstallerSub()
        {
            // インストーラ起動

            // 書庫ファイルの場合には、直接実行ファイルから実行で対応する
            if (GlobalData.InstallerExeName != "" && getStringRight(GlobalData.LocalFileName, 4).ToUpper() == ".ZIP"){
                // For an archive the installer is the named executable extracted into the temp
                // folder, and it receives InstallOption directly as its arguments.
                string installerFile = GlobalData.localTempFolder + "\\" + GlobalData.InstallerExeName;

                string execOption = GlobalData.InstallOption;
                Lib.Log.LogWriter.trace(string.Format("Process.Start = {0} {1}", installerFile, execOption));

                Process.Start(installerFile, execOption);
            }
            // インストーラ起動がmsiインストーラならば msixexe で起動する
            else
            {
                // Otherwise the downloaded file itself goes to msiexec: with LocalFileName app.msi
                // and InstallOption /qn the arguments become /i "<temp folder>\app.msi" /qn, with
                // the quotes keeping a path that contains spaces in one argument.
                string installerFile = GlobalData.localTempFolder + "\\" + GlobalData.LocalFileName;

                string execOption = "/i \"" + installerFile + "\" " + GlobalData.InstallOption;
                Lib.Log.LogWriter.trace(string.Format("Process.Start = {0} {1}", "msiexec.exe", execOption));

                Process.Start("msiexec.exe", execOption);

            }


        }

        //--------------------------------------------
        // 最新バージョンが既に存在する場合はそのまま起動を行っている。

        /// <summary>
        /// インストール済みのアプリケーションを実行を行っている
        /// </summary>
        private async void currentAppAvailable()
        {

            Lib.Log.LogWriter.trace("currentAppAvailable");

            // 表示のための待機
            await Task.Delay(1000);

            // Shown after a one-second pause, then held for two more seconds before the file
            // check.
            GlobalData.message = string.Format("最新のアプリがインストールされています Ver. {0} ", GlobalData.AppVersion);
            lblMessage.Text = GlobalData.message;

            // 表示のための待機
            await Task.Delay(2000);


            // The main application must sit in the launcher's startup folder; if it does not, the
            // error is shown from here because the caller's check has already run.
            if (File.Exists(Application.StartupPath + "\\" + GlobalData.MainAppFileName) == false)
            {
                Lib.Error.ErrorLib.setSystemError(Lib.Error.ErrorLib.ERROR_GROUP_SYSTEM, FormMain.ERROR_CODE_EXEC_CURRENT_APP, "既存のアプリケーションが見つかりません");
                dispSystemErrorAndExit();
                return;

            }

            executeCurrentApp();
        }


        /// <summary>
        /// 現在のアプリケーションを実行する
        /// </summary>
        private async void executeCurrentApp()
        {
            GlobalData.message = string.Format("アプリケーション Ver. {0} を起動します", GlobalData.AppVersion);
            lblMessage.Text = GlobalData.message;

            //　起動表示のための待機
            await Task.Delay(2000);

            // 終了表示
            exitAppForCurrentApp();
        }




        /// <summary>
        /// 現在のアプリケーションを実行を行っている
        /// </summary>
        private void executeCurrentAppSub()
        {
            // Started from the startup folder with MainAppOption as its argument string.
            string appFile = Application.StartupPath + "\\" + GlobalData.MainAppFileName;

            Lib.Log.LogWriter.trace(string.Format("Process.Start = {0} {1}", appFile, GlobalData.MainAppOption));

            Process.Start(appFile, GlobalData.MainAppOption);
        }


        // --------------------------------------------------------
        // 共通の各処理


        /// <summary>
        /// 進捗状況表示
        /// </summary>
        /// <param name="per"></param>
        private void updateProgressMessage(int per)
        {

            lblMessage.Text = $"{GlobalData.message}　－　{per}%";
            progressBar.Value = per;

        }
        //-------------------------------------------
        // プログラム終了前画面表示



        /// <summary>
        /// インストーラー起動前のウィンドウ表示消去終了
        /// </summary>
        private void exitAppForInstaller()
        {
            this.Opacity = 1.0;

            // Opacity is reset to full so the fade always starts at 1.0; 20 ms ticks of 0.05 take
            // about 20 ticks to reach zero.
            tmrTimer.Interval = 20;
            tmrTimer.Tick += new EventHandler(TmrTimer_Tick_ExitAppForInstaller);
            tmrTimer.Start();
        }


        /// <summary>
        /// 処理が完了したら画面フェードアウトして終了する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TmrTimer_Tick_ExitAppForInstaller(object sender, EventArgs e)
        {
            // Clamping at 0.0 makes the fade end at exactly zero even when floating-point steps
            // undershoot.
            double nowop = this.Opacity;
            nowop = nowop - 0.05;
            if (nowop <= 0.0)
            {
                nowop = 0.0;
            }

            this.Opacity = nowop;
            if (nowop <= 0.0)
            {
                tmrTimer.Stop();
                // イベントの削除
                tmrTimer.Tick -= new EventHandler(TmrTimer_Tick_ExitAppForInstaller);


                // The installer is started before Close; closing this main form ends
                // Application.Run and with it the launcher.
                executeNewInstallerSub();

                // フォームを閉じる
                this.Close();


            }
        }

        /// <summary>
        /// 現在のアプリケーション起動前のウィンドウ表示消去終了
        /// </summary>
        private void exitAppForCurrentApp()
        {


            this.Opacity = 1.0;

            tmrTimer.Interval = 20;
            tmrTimer.Tick += new EventHandler(TmrTimer_Tick_ExitAppForCurrentApp);
            tmrTimer.Start();

        }


        /// <summary>
        /// 処理が完了したら画面フェードアウトして終了する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TmrTimer_Tick_ExitAppForCurrentApp(object sender, EventArgs e)
        {
            double nowop = this.Opacity;
            nowop = nowop - 0.05;
            if (nowop <= 0.0)
            {
                nowop = 0.0;
            }

            this.Opacity = nowop;
            if (nowop <= 0.0)
            {
                tmrTimer.Stop();
                // イベントの削除
                tmrTimer.Tick -= new EventHandler(TmrTimer_Tick_ExitAppForCurrentApp);


                // The application is started first, then the form closes, which ends the
                // launcher's message loop.
                executeCurrentAppSub();

                // フォームを閉じる
                this.Close();


            }
        }

        /// <summary>
        /// 重大なエラーが発生したので、メッセージを表示して終了・起動ボタンを出す
        /// </summary>
        private async void dispSystemErrorAndExit()
        {
            // Shows ErrorLib's message with its group and code as "<message> Ver. <AppVersion>
            // (<group>:<code>)", or without the version part when the ini gave none. It does not
            // close the window; the buttons let the user close it (btnConfirm) or start the
            // installed application (btnExec).
            if (Lib.Error.ErrorLib.isExist)
            {
                if (GlobalData.AppVersion.Length > 0)
                {
                    lblMessage.Text = string.Format("{0} Ver. {3} ({1}:{2})", Lib.Error.ErrorLib.message, Lib.Error.ErrorLib.group, Lib.Error.ErrorLib.code, GlobalData.AppVersion);
                }
                else
                {
                    lblMessage.Text = string.Format("{0} ({1}:{2})", Lib.Error.ErrorLib.message, Lib.Error.ErrorLib.group, Lib.Error.ErrorLib.code);
                }

                lblMessage.ForeColor = System.Drawing.Color.Red;
                btnConfirm.Visible = true;
                btnExec.Visible = true;
            }
        }


        /// <summary>
        /// エラー発生時ウィンドウ表示消去終了
        /// </summary>
        private void exitAppForError()
        {


            this.Opacity = 1.0;

            // Uses faster 10 ms ticks than the other exit fades; this path starts no process and
            // only closes.
            tmrTimer.Interval = 10;
            tmrTimer.Tick += new EventHandler(TmrTimer_Tick_ExitAppForError);
            tmrTimer.Start();


        }


        /// <summary>
        /// 処理が完了したら画面フェードアウトして終了する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TmrTimer_Tick_ExitAppForError(object sender, EventArgs e)
        {
            double nowop = this.Opacity;
            nowop = nowop - 0.05;
            if (nowop <= 0.0)
            {
                nowop = 0.0;
            }

            this.Opacity = nowop;
            if (nowop <= 0.0)
            {
                tmrTimer.Stop();
                // イベントの削除
                tmrTimer.Tick -= new EventHandler(TmrTimer_Tick_ExitAppForError);

                // フォームを閉じる
                this.Close();


            }
        }



        //------------------------------------
        // ボタンイベント


        /// <summary>
        /// 終了ボタン
        /// </summary>
        private void btnConfirm_Click(object sender, EventArgs e)
        {
            // Fades out and closes without starting any process.
            exitAppForError();
        }

        /// <summary>
        /// 常用アプリ起動ボタン
        /// </summary>
        private void btnExec_Click(object sender, EventArgs e)
        {
            // Starts the installed application despite the error, skipping the update, through the
            // same fade-out as the normal path.
            exitAppForCurrentApp();
        }
    }
}
