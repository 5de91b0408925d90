namespace Lib.Error
{
    /// <summary>
    /// Holds a single global error slot; each setSystemError call overwrites the previous group,
    /// code and message.
    /// </summary>
    class ErrorLib
    {
        /// <summary>
        /// エラー情報が存在するかどうか
        /// </summary>
        public static bool isExist { get; set; } = false;

        /// <summary>
        ///  エラーグループ
        /// </summary>
        public static int group { get; set; } = 0;
        /// <summary>
        ///  エラーグループ　システム
        /// </summary>
        public static int ERROR_GROUP_SYSTEM = 1000;
        /// <summary>
        ///  エラーグループ　fileio
        /// </summary>
        public static int ERROR_GROUP_FILEIO = 1001;
        /// <summary>
        ///  エラーグループ　lib comm
        /// </summary>
        public static int ERROR_GROUP_CONNECT_LIB = 2001;
        /// <summary>
        ///  エラーグループ　localsetting lib
        /// </summary>
        public static int ERROR_GROUP_LOCALSETTING_LIB = 2002;

        /// <summary>
        /// エラーコード
        /// </summary>
        public static int code { get; set; } = 0;

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public static string message { get; set; } = "";

        /// <summary>
        /// エラーをセットする。
        /// </summary>
        /// <param name="groupError"></param>
        /// <param name="codeError"></param>
        /// <param name="messageError"></param>
        public static void setSystemError(int groupError, int codeError, string messageError)
        {
            group = groupError;
            code = codeError;
            message = messageError;
            // isExist is set last and stays true until some caller resets it; nothing in this
            // class clears it.
            isExist = true;
        }
    }
}
