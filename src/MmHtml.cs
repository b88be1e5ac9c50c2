/*
 * Builds a simple HTML page line by line in a list and shows it in the system's default viewer.
 * The constructor adds the head with inline styles. The other methods append fragments in call
 * order. closeTable ends both the table and the page, so it belongs last, before dispTable writes
 * the list to a temporary file and opens it.
 */
namespace valtavex
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Threading;

    class MmHtml
    {
        /// <summary>
        /// Page fragments in output order; each entry becomes one line of the file.
        /// </summary>
        private List<string> buf = new List<string>();

        public MmHtml(string title)
        {
            string work = "";

            work = "<html><head>" +
                   " <style type=\"text/css\">" +
                   " html{margin:20px;}" +
                   "table{border-collapse:collapse;}" +
                   "h1  {color:black;font-size:24px;}" +
                   "table tr.title{background-color:#aaa;size:16px;color:white;}" +
                   "table tr{}" +
                   "table td{padding:5 10 5 10;border:1px solid #333;}" +
                   "table td.title{text-align:center;padding:5 10 5 10;border:1px solid #333;}" +
                   "</style><title>" + title + "</title></head>";

            buf.Add(work);
        }

        public void setTitle(string title)
        {
            string work = "<h1>" + title + "</h1>";
            buf.Add(work);
        }

        public void openTable()
        {
            string work = "<table class=\"n1\">";
            buf.Add(work);
        }

        public void setTableTitle(string[] titles)
        {
            string work = "<tr class=\"title\">";
            // One header cell per entry; the values go into the markup exactly as given.
            foreach (string title in titles)
            {
                work += "<td class=\"title\">" + title + "</td>";
            }
            work += "</tr>";
            buf.Add(work);
        }

        public void setText(string text)
        {
            string work = text + "<br />";
            buf.Add(work);
        }

        public void setTableData(string[] datas)
        {
            string work = "<tr>";
            foreach (string data in datas)
            {
                work += "<td>" + data + "</td>";
            }
            work += "</tr>";
            buf.Add(work);
        }

        public void closeTable()
        {
            string work = "</table></html>";
            buf.Add(work);
        }

        public void dispTable()
        {
            MmDef mc = new MmDef();
            string path = mc.MM_PATH_HTML_TMP_FILE;
            Encoding enc = Encoding.GetEncoding("Shift_JIS");
            StreamWriter sw = new StreamWriter(path, false, enc);

            foreach (string work in buf)
            {
                sw.WriteLine(work);
            }
            sw.Close();

            Process.Start(mc.MM_PATH_HTML_TMP_FILE);
            // Blocks the calling thread for five seconds so the viewer can open the file before it
            // is deleted.
            Thread.Sleep(5000);
            File.Delete(mc.MM_PATH_HTML_TMP_FILE);

        }
    }
}
