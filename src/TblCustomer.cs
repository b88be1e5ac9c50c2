/*
 * Holds one customer record as public string fields and turns age-band and rank labels into
 * integer indexes. Each dictionary maps display text to a position counted from zero, and maps the
 * empty label to -1. getIndexAge and getIndexRank look a label up in their dictionary and return
 * -1 for an unknown label or for any exception thrown during the lookup.
 */
using System;
using System.Collections.Generic;

namespace valtavex
{
    class TblCustomer
    {
        public string id;
        public string stapoid;
        public string name;
        public string zip;
        public string address;
        public string sex;
        public string birth;
        public string age;
        public string mail_address;
        public string tel;
        public string rank;
        public string memo1;
        public string memo2;
        public string memo3;
        public string create_datetime;
        public string company;
        public string division;
        public string kcode;
        public string initial_date;
        public string attr1;
        public string attr2;
        public string attr3;
        public string attr4;
        public string attr5;
        public string furigana;
        public string notifyMailFlg;

        /// <summary>
        /// Keys use full-width digits and must match exactly, so "２０歳代" gives 2 but a half-width
        /// "20歳代" is not found and yields -1.
        /// </summary>
        public Dictionary<string, int> comboAgeDic = new Dictionary<string, int>{
                                        {"", -1},
                                        {"１０歳未満", 0},
                                        {"１０歳代", 1},
                                        {"２０歳代", 2},
                                        {"３０歳代", 3},
                                        {"４０歳代", 4},
                                        {"５０歳代", 5},
                                        {"６０歳代", 6},
                                        {"７０歳以上", 7}};

        /// <summary>
        /// Ranks run from 0 for 一般顧客 up to 3 for 最優良顧客, and only these exact labels resolve.
        /// </summary>
        public Dictionary<string, int> comboRankDic = new Dictionary<string, int>{
                                        {"", -1},
                                        {"一般顧客", 0},
                                        {"リピータ", 1},
                                        {"優良顧客", 2},
                                        {"最優良顧客", 3}};

        public TblCustomer()
        {
        }

        /// <summary>
        /// A null str makes ContainsKey throw ArgumentNullException, and the catch turns it into
        /// -1.
        /// </summary>
        public int getIndexAge(string str)
        {
            try
            {
                if (comboAgeDic.ContainsKey(str) == true)
                {
                    return comboAgeDic[str];
                }
                else
                {
                    return -1;
                }
            }
            catch(Exception ex)
            {
                // Every failure returns -1, the same value as an empty or unknown label, so
                // callers cannot tell these cases apart.
                string exs = ex.Message;
                return -1;
            }
        }
        /// <summary>
        /// Works like getIndexAge but looks up comboRankDic, so "優良顧客" gives 2 and a null label
        /// gives -1 through the catch.
        /// </summary>
        public int getIndexRank(string str)
        {
            try
            {
                if (comboRankDic.ContainsKey(str) == true)
                {
                    return comboRankDic[str];
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception ex)
            {
                string exs = ex.Message;
                return -1;
            }
        }
    }
}
