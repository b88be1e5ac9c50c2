/*
 * Holds one coupon's fields as strings with no logic; each stays null until a caller assigns it.
 */
using System;

namespace valtavex
{
    public class TblCoupon
    {
        public String id;
        public String coupon_no;
        public String limit_date;
        public String use_date;
        public String title;
        public String description;
        public String row_id;

        public TblCoupon()
        {
        }
    }
}
