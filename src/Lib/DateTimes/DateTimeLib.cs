/*
 * Formats dates for display and maps a date to a business year and month whose boundary falls on
 * the 21st.
 */
using System;

namespace Lib.DateTimes
{
    class DateTimeLib
    {
        // 表示用日時取得
        public static string getDateTimeSimple(DateTime dt)
        {
            return dt.ToString("yyyy/MM/dd HH:mm:ss");
        }
        public static string getDateSimple(DateTime dt)
        {
            return dt.ToString("yyyy/MM/dd");
        }

        /// <summary>
        /// 給与君年度の年取得（12/21～1/20判定）
        /// </summary>
        /// <param name="dt">日付</param>
        /// <returns>給与君年度</returns>
        public static int getBizYear(DateTime dt)
        {
            int year = dt.Year;
            // Only December 21 to 31 moves into the next year; January 1 to 20 keeps the calendar
            // year.
            if ((dt.Month == 12) && (dt.Day >= 21))
            {
                year += 1;
            }

            return year;
        }

        /// <summary>
        /// 給与君年度の月取得（12/21～1/20判定）
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static int getBizMonth(DateTime dt)
        {
            int mon = dt.Month;
            // From the 21st on, a date counts toward the next month: March 21 gives 4, March 20
            // gives 3, and December 21 wraps to 1.
            if (dt.Day >= 21)
            {
                if (mon < 12)
                {
                    mon++;
                }
                else
                {
                    mon = 1;
                }
            }
            return mon;
        }
    }
}
