using System.Windows.Forms;

namespace BelviRen
{
    /// <summary>
    /// アプリケーション全体で共有するデータ
    /// </summary>
    static class GlobalData
    {
        // --------------------
        // 設定ファイルの情報

        /// <summary>
        /// アプリケーションID（一時フォルダ名）
        /// </summary>
        public static string AppIdName = "";

        /// <summary>
        /// アプリケーションタイトル
        /// </summary>
        public static string AppTitle = "";

        /// <summary>
        /// インストール済みアプリケーションのバージョン
        /// </summary>
        public static string AppVersion = "";

        /// <summary>
        /// 背景イメージファイル名
        /// </summary>
        public static string AppBackImage = "";

        /// <summary>
        /// 起動するアプリケーションのファイル名
        /// </summary>
        public static string MainAppFileName = "";

        /// <summary>
        /// 起動するアプリケーションのオプション
        /// </summary>
        public static string MainAppOption = "";

        /// <summary>
        /// 更新サーバー
        /// </summary>
        public static string UpdateServer = "";

        /// <summary>
        /// 更新サーバーのポート
        /// </summary>
        public static int UpdatePort = 443;

        /// <summary>
        /// 更新サーバーのID
        /// </summary>
        public static string UpdateId = "";

        /// <summary>
        /// 更新サーバーのパスワード
        /// </summary>
        public static string UpdatePw = "";

        /// <summary>
        /// 更新情報ファイルのパス
        /// </summary>
        public static string UpdateInfoPath = "";

        /// <summary>
        /// 更新情報ファイル名
        /// </summary>
        public static string UpdateInfoFile = "";

        // --------------------
        // 更新情報ファイルの情報

        /// <summary>
        /// 最新のバージョン
        /// </summary>
        public static string UpdateVersion = "";

        /// <summary>
        /// サーバー上のインストーラーファイル名
        /// </summary>
        public static string RemoteFileName = "";

        /// <summary>
        /// ダウンロードしたインストーラーのファイル名
        /// </summary>
        public static string LocalFileName = "";

        /// <summary>
        /// インストーラーのオプション
        /// </summary>
        public static string InstallOption = "";

        /// <summary>
        /// ZIPファイル内のインストーラー実行ファイル名
        /// </summary>
        public static string InstallerExeName = "";

        // --------------------
        // 実行時の情報

        /// <summary>
        /// 一時フォルダ
        /// </summary>
        public static string localTempFolder = "";

        /// <summary>
        /// 進捗表示の前に出すメッセージ
        /// </summary>
        public static string message = "";

        /// <summary>
        /// ログ出力先のテキストボックス（nullならコンソールとファイルのみ）
        /// </summary>
        public static TextBox targetLogMessage = null;
    }
}
