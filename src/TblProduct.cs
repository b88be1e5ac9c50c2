/*
 * Holds one product master record. Every field is a plain string, including prices and stock
 * count, which are not parsed into numbers here.
 */
namespace valtavex
{
    /// <summary>
    /// 商品マスタ
    /// </summary>
    class TblProduct
    {
        public string id;
        public string name;
        public string unit_price;
        public string siire_price;
        public string stock_num;
        public string maker;
        public string style;
        public string size;
        public string color;
        public string att1;
        public string att2;
        public string att3;
        public string att4;
        public string att5;
        public string create_datetime;

        public TblProduct()
        {
        }
    }
}
