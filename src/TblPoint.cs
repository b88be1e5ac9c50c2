/*
 * Plain data holder for one member's point record; the two-argument constructor sets only id and
 * point, leaving the other fields null or 0.
 */
namespace valtavex
{
    internal class TblPoint
    {
        public string id;
        public int point;
        public string create_datetime;
        public string name;
        public string mail_address;
        public string stapoid;
        public int kaisuken;
        public string initial_date;
        public int order_amount;
        public string kcode;
        public TblPoint()
        {}

        public TblPoint(string id, int point)
        {
            this.id = id;
            this.point = point;
        }
    }
}
