/*
 * Registers a pair of ids with a kcode by calling a web API and reading its XML reply, leaving the
 * outcome in the public code and message fields for getCode and getMessage.
 */
using System;
using System.IO;
using System.Xml;

namespace valtavex
{
    class NetPutIdm
    {
        public int code = 0;
        public String message = "";

        public void putIdm(String baridm, String fidm, string kcode)
        {
            MmUtil mmUtil = new MmUtil();

            XmlDocument doc = new XmlDocument();
            // With no resolver and DtdProcessing.Ignore, any DTD in the reply is skipped rather
            // than fetched or processed.
            doc.XmlResolver = null;

            try
            {
                string url = mmUtil.getUrlWithLogin("http://www.service.example/api/stapo/stapo_reg_idm.php?baridm=" + baridm+ "&fidm=" + fidm + "&kcode=" + kcode);

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Ignore;
                using (XmlReader reader = XmlReader.Create(url, settings))
                {
                    doc.Load(reader);
                }

                //HTTPリクエストのURL要求成功true

                String rs_code = doc.DocumentElement.SelectSingleNode("/body/item/sts_code").InnerText;
                message = doc.DocumentElement.SelectSingleNode("/body/item/message").InnerText;
                // An empty status gives 999; a missing node, a non-numeric status or any load
                // error also ends in 999 through the catch, with the exception message kept.
                if (rs_code == null || rs_code.Equals(""))
                {
                    //nullまたはからの場合は、リクエスト失敗
                    code = 999; //失敗
                }
                else
                {
                    code = int.Parse(rs_code);
                }
            }
            catch (Exception ex)
            {
                code = 999;
                message = ex.Message;
                //ロード失敗：要求失敗
            }

        }
        public int getCode()
        {
            return code;
        }

        public String getMessage()
        {
            return message;
        }

    }
}
