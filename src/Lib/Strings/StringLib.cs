/*
 * Re-encodes a string by getting its Shift_JIS bytes and decoding those bytes as UTF-8 text, then
 * returns the result.
 */
using System.Text;


namespace Lib.Strings
{
    class StringLib
    {
        /// <summary>
        /// 文字コード変更
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static string ConvertEncoding(string src)
        {
            byte[] bs_sjis = Encoding.GetEncoding("Shift_JIS").GetBytes(src);
            return Encoding.GetEncoding("UTF-8").GetString(bs_sjis);
        }

    }
}
