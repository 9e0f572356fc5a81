/*
 * Checks whether a string is an eleven-digit number that begins with 1, using a single regular
 * expression.
 */
using System.Text.RegularExpressions;

namespace com.alrato.zalrilor.FrameWork
{
    /// <summary>
    /// 格式校验
    /// </summary>
    public class ValidateHelper
    {
        /// <summary>
        /// 大陆 11 位手机号
        /// </summary>
        public static bool IsMobile(string mobile)
        {
            // Null gives false; "13912345678" passes (1, then a digit 3–9, then nine digits,
            // nothing else), while "12912345678" fails.
            return mobile != null && Regex.IsMatch(mobile, @"^1[3-9]\d{9}$");
        }
    }
}
