/*
 * Builds a new map on each call from a day count to its display label, with six choices from 7 to
 * 90 days.
 */
using System.Collections.Generic;

namespace BradeLix.PInvokeRestAPI.Helpers
{
    public static class RMailHelper
    {
        public static Dictionary<int, string> GetLinkExpiryDays()
        {
            return new Dictionary<int, string>
            {
                { 7, "7 Days" },
                { 14, "14 Days" },
                { 30, "30 Days" },
                { 45, "45 Days" },
                { 60, "60 Days" },
                { 90, "90 Days" }
            };
        }
    }
}
