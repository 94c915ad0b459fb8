/*
 * Reports whether a DataTable exists and has any rows.
 */
using System.Data;

namespace B2Sell.Common
{
    public class Utility
    {
        public static bool ValidateDataTable(DataTable dt)
        {
            return dt != null && dt.Rows.Count > 0;
        }
    }
}
