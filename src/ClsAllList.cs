/*
 * Builds and shows an HTML usage table: each point record with a real id is joined to its
 * customer, loaded by that id, and written as one numbered row of id, member number, name and
 * points.
 */
using System;
using System.Collections.Generic;

namespace valtavex
{
    class ClsAllList
    {
        public ClsAllList()
        {
        }

        public void dispAllList()
        {
            System.DateTime currentTime = System.DateTime.Now;
            String strnow = currentTime.ToString("yyyy/MM/dd HH:mm:ss");
            String[] result = { "No", "ＩＤ", "　会員Ｎｏ　", "　　氏名　　", "ポイント" };
            String[] resultBuf = new String[5];
            DbPoint dbpoint = new DbPoint();
            List<TblPoint> olist = dbpoint.loadData();
            DbCustomer dbcustomer = new DbCustomer();
            int count = 1;
            TblCustomer c;

            MmHtml mmhtml = new MmHtml("利用状況一覧");

            mmhtml.openTable();
            mmhtml.setTableTitle(result);

            mmhtml.setTitle("利用状況一覧");
            mmhtml.setText("出力日時：" + strnow);

            // count only advances when a row is written, so skipped ids leave no gap in the No
            // column; records with ids ANONYMOUS, A and B give rows 1 and 2.
            foreach (TblPoint wk in olist)
            {
                if (wk.id == "" || wk.id == "ANONYMOUS")
                {
                    continue;
                }

                resultBuf[0] = count + "";
                resultBuf[1] = wk.id;
                c = dbcustomer.loadWithDecrypt(wk.id);
                resultBuf[2] = c.stapoid;
                resultBuf[3] = c.name;
                resultBuf[4] = wk.point + "";

                mmhtml.setTableData(resultBuf);

                count++;
            }

            mmhtml.closeTable();

            mmhtml.dispTable();


        }

    }
}
