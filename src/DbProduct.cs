/*
 * Looks up a product by id, mainly by scanning the Shift_JIS CSV at MmDef.MM_PATH_PRODUCT_CSV and
 * mapping the first matching line into a TblProduct through readTable. An alternative lookup
 * queries the same data over ODBC through the con field, which close shuts. Any exception raised
 * during the scan makes the lookup return null instead of propagating.
 */
using System;

using System.Text;
using System.Data.Odbc;
using System.Data;
using System.IO;

namespace valtavex
{
    class DbProduct
    {
        OdbcConnection con;	//コネクション

        public DbProduct() { }
        public TblProduct getDataById(string id)
        {
            MmDef cMMDef = new MmDef();
            TblProduct tbl = null;
            StreamReader sr = null;
            try
            {
                Encoding encoding = Encoding.GetEncoding("Shift_JIS");
                sr = new StreamReader(cMMDef.MM_PATH_PRODUCT_CSV, encoding);

                while (sr.Peek() != -1)
                {
                    String[] tmpbuf = sr.ReadLine().Split(',');
                    // Only the first column is compared, so the first matching line wins and an
                    // empty id never matches.
                    if (!tmpbuf[0].Equals("") && tmpbuf[0].Equals(id))
                    {
                        tbl = readTable(tmpbuf);
                        break;
                    }

                }
                sr.Close();
            }
            catch (Exception e3)
            {
                String exception_message = e3.Message;
                return null;
            }
            finally
            {
                // Closes the reader on both the success and the exception paths.
                if (sr != null)
                {
                    sr.Close();
                }
            }

            // Stays null when no line's first column equals id.
            return tbl;
        }
        public TblProduct _getDataById(string id)
        {
            MmDef cMMDef = new MmDef();
            String sql = "SELECT * FROM [" + cMMDef.MM_FILENAME_PRODUCT_CSV + "] WHERE id=?";
            OdbcDataAdapter oda = new OdbcDataAdapter(sql, con);
            // A null id is bound as DBNull to the ? placeholder.
            oda.SelectCommand.Parameters.AddWithValue("id", (object)id ?? DBNull.Value);
            DataTable dt = new DataTable();
            try
            {
                oda.Fill(dt);
            }
            catch (Exception e3)
            {
                String exception_message = e3.Message;
                return null;
            }
            DataRowCollection drc = dt.Rows;
            TblProduct tbl = new TblProduct();
            // Only the first row's first three columns are mapped; the other TblProduct fields
            // stay null.
            tbl.id = Convert.ToString(drc[0][0]);
            tbl.name = Convert.ToString(drc[0][1]);
            tbl.unit_price = Convert.ToString(drc[0][2]);
            return tbl;

        }

        //CSVの1行を読み取ってcolumnごとに格納
        public TblProduct readTable(String[] tmpbuf)
        {
            // A line needs at least 15 fields; fewer throw, which getDataById turns into null.
            TblProduct tbl = new TblProduct();
            tbl.id = tmpbuf[0];
            tbl.name = tmpbuf[1];
            tbl.unit_price = tmpbuf[2];
            tbl.siire_price = tmpbuf[3];
            tbl.stock_num = tmpbuf[4];
            tbl.maker = tmpbuf[5];
            tbl.style = tmpbuf[6];
            tbl.size = tmpbuf[7];
            tbl.color = tmpbuf[8];
            tbl.att1 = tmpbuf[9];
            tbl.att2 = tmpbuf[10];
            tbl.att3 = tmpbuf[11];
            tbl.att4 = tmpbuf[12];
            tbl.att5 = tmpbuf[13];
            tbl.create_datetime = tmpbuf[14];

            return tbl;
        }


        public void close()
        {
            con.Close();
        }
    }
}
