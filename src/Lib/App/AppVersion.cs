/*
 * Compares two dotted version strings numerically to decide whether the target version is newer
 * than the current one.
 */
using System;

namespace Lib.App
{
    class AppVersion
    {
        /// <summary>
        /// 自身のバージョンと、対象バージョンを比較する
        /// </summary>
        /// <param name="currentVersion"></param>
        /// <param name="targetVersion"></param>
        /// <returns></returns>
        public static bool IsNewer(string currentVersion, string targetVersion)
        {
            // Each string needs at least three dot-separated integers; extra parts are ignored,
            // and fewer parts throw IndexOutOfRangeException.
            string[] cv = currentVersion.Split('.');
            string[] tv = targetVersion.Split('.');

            int a1 = int.Parse(cv[0]);
            int a2 = int.Parse(cv[1]);
            int a3 = int.Parse(cv[2]);

            int b1 = int.Parse(tv[0]);
            int b2 = int.Parse(tv[1]);
            int b3 = int.Parse(tv[2]);

            // Major, minor and patch decide in turn: "1.2.10" against "1.3.0" is true at the minor
            // step, and equal versions return false.
            if(a1 < b1)
            {
                return true;
            }else if(a1>b1)
            {
                return false;
            }

            if (a2 < b2)
            {
                return true;
            }else if(a2 > b2)
            {
                return false;
            }

            if (a3 < b3)
            {
                return true;
            }
            return false;
        }
    }
}
