/*
 * Extension that turns a millisecond count from the 1970 epoch into a DateTime; for example,
 * 86400000 gives one day after the epoch start.
 */
using System;

namespace InvoiceOne.DI.ApiRest
{
    public static class ApiRestExtentions
    {
        public static DateTime ParseFromTimeStaump(this long timestump)
        {
            return new DateTime(1970, 1, 1).AddMilliseconds(timestump);
        }
    }
}
