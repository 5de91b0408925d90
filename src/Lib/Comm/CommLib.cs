/*
 * Downloads a remote file either over SFTP with SSH.NET or over HTTPS with Basic authentication.
 * Both write into pathLocal plus ".filepart" and replace pathLocal only after the transfer
 * finishes. Each downloader blocks its caller in a loop that pumps Windows Forms messages, so the
 * UI stays responsive while percentages go to the caller's callback. Failures they catch are
 * stored in ErrorLib's static group, code and message instead of being rethrown.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;
using Lib.Error;
using Lib.Log;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;

namespace Lib.Comm
{
    class CommLib
    {
        public delegate void UpdateProgressMessage(int per);
        /// <summary>
        /// Applied only as the SFTP client's OperationTimeout.
        /// </summary>
        private static TimeSpan CONNECT_TIMEOUT = TimeSpan.FromSeconds(15);
        /// <summary>
        /// サーバー接続失敗エラーコード
        /// </summary>
        public static int ERROR_CODE_CONNECT_SERVER { get; } = 1000;

        /// <summary>
        /// Returns normally on every caught failure and leaves the error in ErrorLib; pathLocal
        /// only changes after a complete download.
        /// </summary>
        public static void downloadFile(string host, int port, string id, string pw
            , string pathRemote, string pathLocal, UpdateProgressMessage updateProgressMessage)
        {
            Lib.Log.LogWriter.trace("pathRemote = " + pathRemote);
            Lib.Log.LogWriter.trace("pathLocal = " + pathLocal);

            string pathLocal_tmp = pathLocal + ".filepart";

            try
            {
                // 接続先サーバー設定
                using (SftpClient sftp = new SftpClient(host, port, id, pw))
                {
                    sftp.OperationTimeout = CONNECT_TIMEOUT;
                    sftp.Connect();
                    // A failed connect records ERROR_CODE_CONNECT_SERVER in the connection group
                    // and returns before any local file exists.
                    if (!sftp.IsConnected)
                    {
                        // 失敗
                        Lib.Log.LogWriter.trace("SSH接続エラー");
                        ErrorLib.setSystemError(
                           ErrorLib.ERROR_GROUP_CONNECT_LIB
                            ,ERROR_CODE_CONNECT_SERVER
                            , "サーバーに接続できません"
                           );
                        return;
                    }
                    SftpFileAttributes ret = null;
                    if (sftp.Exists(pathRemote))
                    {
                        ret = sftp.GetAttributes(pathRemote);
                    }
                    // File.Create truncates any .filepart left from an earlier run.
                    using (Stream fileStream = System.IO.File.Create(pathLocal_tmp))
                    {
                        IAsyncResult asyncResult = sftp.BeginDownloadFile(pathRemote, fileStream);
                        SftpDownloadAsyncResult result = asyncResult as SftpDownloadAsyncResult;
                        int pro = 0;
                        // Busy-waits, calling DoEvents on each pass so the form repaints and the
                        // callback's updates show.
                        while (!result.IsCompleted)
                        {
                            // Example: 512 of 2048 bytes gives 51200 / 2048 = 25; Math.Max keeps
                            // an empty remote file from dividing by zero.
                            pro = (int)((long)(result.DownloadedBytes * 100) / Math.Max(ret.Size, 1));
                            Lib.Log.LogWriter.trace(string.Format("progress = {0}%  of {1}/{2}", pro, result.DownloadedBytes, ret.Size));
                            updateProgressMessage?.Invoke(pro);
                            Application.DoEvents();
                        }
                        // Reported again after the loop, because the loop can exit before its last
                        // pass sees the final byte count.
                        pro = (int)((long)(result.DownloadedBytes * 100) / Math.Max(ret.Size, 1));
                        Lib.Log.LogWriter.trace(string.Format("progress = {0}%  of {1}/{2}", pro, result.DownloadedBytes, ret.Size));
                        updateProgressMessage?.Invoke(pro);
                        // EndDownloadFile rethrows a transfer error, which sends it to the catch
                        // blocks before the rename.
                        sftp.EndDownloadFile(asyncResult);
                    }

                    // 完成品ファイル名に変更
                    System.IO.File.Delete(pathLocal);
                    // The delete comes first because File.Move fails when the destination exists;
                    // File.Delete does nothing when pathLocal is absent.
                    System.IO.File.Move(pathLocal_tmp, pathLocal);
                }
            }
            catch (NullReferenceException nre)
            {
                Lib.Log.LogWriter.trace(nre.Message);
                // The code is the exception's hash code, so it differs between failures of the
                // same kind.
                ErrorLib.setSystemError(
                    ErrorLib.ERROR_GROUP_CONNECT_LIB
                    , nre.GetHashCode()
                    ,"ファイルを取得できません"
                    );
            }
            catch (SocketException se)
            {
                Lib.Log.LogWriter.trace(se.Message);
                // Socket failures keep the socket error code.
                ErrorLib.setSystemError(
                    ErrorLib.ERROR_GROUP_CONNECT_LIB
                    , se.ErrorCode
                    , "サーバーに接続できません"
                    );
            }
            catch (Exception e)
            {
                Lib.Log.LogWriter.trace(e.Message);
                // SSH.NET connection and authentication exceptions are not SocketExceptions, so
                // they land here.
                ErrorLib.setSystemError(
                    ErrorLib.ERROR_GROUP_CONNECT_LIB
                    , e.GetHashCode()
                    , "サーバーに接続できません(その他)"
                    );
            }
        }
    }

    /// <summary>
    /// downloadFile stores the callback, paths and state in fields that the two WebClient handlers
    /// read later.
    /// </summary>
    class HttpLib
    {
        private UpdateProgressMessage _updateProgressMessage;
        public delegate void UpdateProgressMessage(int per);
        private string _pathLocalTemp;
        private string _pathLocal;
        private static TimeSpan CONNECT_TIMEOUT = TimeSpan.FromSeconds(15);
        /// <summary>
        /// サーバー接続失敗エラーコード
        /// </summary>
        public static int ERROR_CODE_CONNECT_SERVER { get; } = 1000;

        public void downloadFile(string host, int port, string id, string pw
            , string pathRemote, string pathLocal, UpdateProgressMessage updateProgressMessage)
        {
            Lib.Log.LogWriter.trace("pathRemote = " + pathRemote);
            Lib.Log.LogWriter.trace("pathLocal = " + pathLocal);
            _updateProgressMessage = updateProgressMessage;
            _pathLocal = pathLocal;
            _pathLocalTemp = pathLocal + ".filepart";
            // pathRemote must begin with a slash, since it is appended directly after the host.
            string url = "https://" + host + pathRemote;
            Lib.Log.LogWriter.trace("url = " + url);
            // Reset so that the first percentage of this download is not dropped by the duplicate
            // check.
            progress_pct = 0;

            try
            {

                Uri uri = new Uri(url);

                // ダウンロード
                System.Net.WebClient downloadClient = new System.Net.WebClient();

                // Basic認証用のデータをHeaderに設定
                string auth = string.Format("{0}:{1}", id, pw);
                // The credentials are id and pw joined by a colon, ASCII-encoded and then
                // Base64-encoded.
                string basicAuthInfo = System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(auth));
                downloadClient.Headers[System.Net.HttpRequestHeader.Authorization] = "Basic " + basicAuthInfo;
                downloadClient.DownloadProgressChanged += downloadClient_DownloadProgressChanged;
                downloadClient.DownloadFileCompleted += downloadClient_DownloadFileCompleted;
                // ダウンロード
                isCompleted = false;
                // isCompleted is cleared before the start; the completion handler sets it again.
                downloadClient.DownloadFileAsync(uri, _pathLocalTemp);
                Lib.Log.LogWriter.trace("downloadFile()::wait start");
                // Loops until WebClient is idle and the completion handler has run, pumping
                // messages meanwhile.
                while (downloadClient.IsBusy || !isCompleted)
                {
                    Application.DoEvents();
                }
                Lib.Log.LogWriter.trace("downloadFile()::wait end");
            }
            catch (Exception e)
            {
                // Synchronous failures, such as a malformed URL, land here with the exception's
                // HResult; transfer errors arrive through the completion handler instead.
                ErrorLib.setSystemError(
                    ErrorLib.ERROR_GROUP_CONNECT_LIB
                    , e.HResult
                    , "ファイルを取得できません"
                    );
                Lib.Log.LogWriter.trace(e.Message);
            }
        }
        private int progress_pct = 0;
        private bool isCompleted = false;
        /// <summary>
        /// 進捗状況
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void downloadClient_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            int p = e.ProgressPercentage;
            // Repeated percentages are dropped, so several events in a row at 42% call the
            // callback only once.
            if (progress_pct == p)
            {
                return;
            }
            progress_pct = p;

            Lib.Log.LogWriter.trace(string.Format("downloadClient_DownloadProgressChanged:: {0}%  of {1}/{2}", p, e.BytesReceived, e.TotalBytesToReceive));
            if (_updateProgressMessage != null)
            {
                _updateProgressMessage.Invoke(p);
            }
        }
        /// <summary>
        /// ダウンロードの完了時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void downloadClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            Lib.Log.LogWriter.trace("downloadClient_DownloadFileCompleted::in");
            // エラー表示
            if (e.Cancelled)
            {
                Lib.Log.LogWriter.trace("downloadClient_DownloadFileCompleted::キャンセルされました。");
                // Cancellation and errors both use the system group and the event args' hash code,
                // and they leave the .filepart file in place.
                ErrorLib.setSystemError(
                    ErrorLib.ERROR_GROUP_SYSTEM
                    , e.GetHashCode()
                    , "キャンセルされました"
                    );
            }
            else if (e.Error != null)
            {
                Lib.Log.LogWriter.trace("downloadClient_DownloadFileCompleted::エラー:{0}", e.Error.Message);
                ErrorLib.setSystemError(
                    ErrorLib.ERROR_GROUP_SYSTEM
                    , e.GetHashCode()
                    , "ファイルを取得できません"
                    );
            }
            else
            {
                Lib.Log.LogWriter.trace("downloadClient_DownloadFileCompleted::ダウンロードが完了しました。");
                // 完成品ファイル名に変更
                System.IO.File.Delete(_pathLocal);
                // Only a successful download reaches this replace-after-delete step.
                System.IO.File.Move(_pathLocalTemp, _pathLocal);
            }
            // Set in every branch after the rename or the error record, so the wait loop ends only
            // at that point.
            isCompleted = true;
        }
    }
}
