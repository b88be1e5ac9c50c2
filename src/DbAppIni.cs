/*
 * Reads and writes a Shift_JIS text file split into sections, where a line that is exactly "#name"
 * opens a section and the lines after it, up to the next line starting with "#", are its values.
 * loadAttr returns a section's lines, saveAttr rewrites the file with one value stored under a
 * section, and isExecutable scans the same kind of file for a marker string. Errors while reading
 * are caught in each method, so a missing file yields an empty list, true, or a new file holding
 * just the header and value.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;

namespace valtavex
{
    class DbAppIni
    {
        public DbAppIni()
        {
        }

        public List<String> loadAttr(String filename, String section)
        {
            StreamReader f;
            string s;
            bool flgStart;

            List<String> list = new List<string>();
            Encoding enc = Encoding.GetEncoding("Shift_JIS");


            try
            {
                //ファイルを開く
                f = new System.IO.StreamReader(filename, enc);
                flgStart = false;
                while (f.Peek() != -1)
                {
                    //一行毎に読み込む
                    s = f.ReadLine();

                    // The section name goes between "^#" and "$", so only a line holding nothing
                    // but the header starts the section.
                    if (Regex.IsMatch(s, "^#" + section + "$"))
                    {
                        flgStart = true;
                    }
                    else if(flgStart)
                    {
                        // Any later line starting with "#" ends the read, so only the first
                        // section with that name is returned; for "#A", "x", "y", "#B" and section
                        // A the result is x and y.
                        if(Regex.IsMatch(s,"^#"))
                        {
                            flgStart = false;
                            break;
                        }
                        list.Add(s);
                    }
                    else
                    {
                        continue;
                    }
                }
                f.Close();
            }
            catch (Exception ex)
            {
                String err = ex.Message;
            }
            return list;
        }
        public bool isExecutable(String filename)
        {
            StreamReader f;
            string s;

            Encoding enc = Encoding.GetEncoding("Shift_JIS");

            try
            {
                //ファイルを開く
                f = new System.IO.StreamReader(filename, enc);
                while (f.Peek() != -1)
                {
                    //一行毎に読み込む
                    s = f.ReadLine();

                    // The marker may sit anywhere in a line since the pattern is unanchored; the
                    // method gives true when the file has no marker and also when opening or
                    // reading it throws.
                    if (Regex.IsMatch(s, "@@@REPLACE@@@"))
                    {
                        f.Close();
                        return false;
                    }
                }
                f.Close();
            }
            catch (Exception ex)
            {
                String err = ex.Message;
            }
            return true;
        }

        public void saveAttr(String filename, String section, String value)
        {
            StreamReader f;
            StreamWriter fw;
            string s;
            bool flg;
            bool flg1 = false;
            int count = 0;
            string[] savebuf = new string[10000];

            flg = false;

            Encoding enc = Encoding.GetEncoding("Shift_JIS");

            try
            {
                //ファイルを開く
                f = new System.IO.StreamReader(filename, enc);
                while (f.Peek() != -1)
                {
                    //一行毎に読み込む
                    s = f.ReadLine();

                    if (Regex.IsMatch(s, "^#" + section + "$"))
                    {
                        flg1 = true;
                        flg = true;
                        savebuf[count] = s;
                        count++;
                    }
                    else
                    {
                        // Only the one line right after each matching header is replaced by value;
                        // for "#A", "old", "x" and section A the file becomes "#A", value, "x",
                        // keeping x.
                        if (flg1)
                        {
                            savebuf[count] = value;
                            count++;
                            flg1 = false;
                            continue;
                        }
                        savebuf[count] = s;
                        count++;
                    }
                }
                f.Close();
            }
            catch (Exception ex)
            {
                String err = ex.Message;
            }

            int max_count = count;

            // When no header matched, including when the file could not be read so nothing was
            // buffered, the header and value are added as two new lines at the end.
            if (!flg)
            {
                savebuf[count] = "#" + section;
                count++;
                savebuf[count] = value;
                count++;
                max_count = max_count + 2;
            }

            // Opening with append false truncates the file, which is then rebuilt entirely from
            // the buffered lines.
            fw = new System.IO.StreamWriter(filename, false, enc);
            count = 0;
            for (; count < max_count; count++)
            {
                fw.WriteLine(savebuf[count]);
            }
            fw.Close();
        }

    }
}
