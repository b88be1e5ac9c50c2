// FeliCaリーダー（felicalibのFelicaLib.Felica）の代替。実機がないため、
// 環境変数FELICA_CARDが示すテキストファイルの内容（IDmの16進文字列）をリーダーに置かれたカードとする。
// 環境変数なし＝リーダーなし（コンストラクタで例外）、ファイルなし・空＝カードなし（Pollingで例外）。
using System;
using System.IO;

namespace FelicaLib
{
    class Felica : IDisposable
    {
        private string cardFile;
        private byte[] idm;

        public Felica()
        {
            cardFile = Environment.GetEnvironmentVariable("FELICA_CARD");
            if (cardFile == null || cardFile == "")
            {
                throw new Exception("FeliCaリーダーが接続されていません");
            }
        }

        /// <summary>
        /// systemcode is ignored in this stub; felicalib passes it to the reader's polling, so only
        /// cards of that system answer.
        /// </summary>
        public void Polling(int systemcode)
        {
            string hex = File.Exists(cardFile) ? File.ReadAllText(cardFile).Trim() : "";
            if (hex == "")
            {
                throw new Exception("カードが見つかりません");
            }
            idm = new byte[hex.Length / 2];
            for (int i = 0; i < idm.Length; i++)
            {
                idm[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
        }

        public byte[] IDm()
        {
            if (idm == null)
            {
                throw new Exception("カードが読み込まれていません");
            }
            return idm;
        }

        public void Dispose()
        {
        }
    }
}
