/*
 * Plain data holder for one point transaction, with public fields and no logic.
 */
namespace valtavex
{

    internal class TblPointTrs
    {
        public string id;
        public int point;
        public string create_datetime;
        public string description;
        public string row_id;
        public int amount;

        public TblPointTrs()
        {
        }
    }
}
