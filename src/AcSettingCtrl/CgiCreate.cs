/*
 * Turns a key-to-value map into one setdata CGI per entry and appends them to a DevSettingData
 * send table. The map is copied when the object is built. CreateCgiSendTable appends without
 * clearing, so a second call queues every setting again.
 */
using System.Collections.Generic;
using System.Text;
using System.Web;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcSettingCtrl
{
    /// <summary>
    /// 一括設定のCGI生成。設定キーと値から "/cgi-bin/setdata?KEY=VALUE" のCGIを作る
    /// </summary>
    public class CgiCreate
    {
        /// <summary>設定CGI</summary>
        private const string CGI_SETDATA = "/cgi-bin/setdata";

        private readonly Dictionary<string, string> m_Setdata;

        /// <summary>
        /// 送信する設定 (設定キー → 値) を指定して作成する
        /// </summary>
        public CgiCreate(IDictionary<string, string> setdata)
        {
            // Copying keeps later changes to the caller's map out of the CGIs. A null map throws
            // here.
            m_Setdata = new Dictionary<string, string>(setdata);
        }

        /// <summary>
        /// 設定ごとに1つのCGIを camera.CgiSendTable に追加する。値はUTF-8でURLエンコードする
        /// </summary>
        /// <returns>結果コード (成功 5000/5000)</returns>
        public int CreateCgiSendTable(DevSettingData camera)
        {
            foreach (KeyValuePair<string, string> item in m_Setdata)
            {
                // Null values become empty strings. Only the value is URL-encoded and the key is
                // used as given; for example, TITLE and "a b" give "TITLE=a+b".
                camera.CgiSendTable.Add(new CGIText(CGI_SETDATA, item.Key + "=" + HttpUtility.UrlEncode(item.Value ?? string.Empty, Encoding.UTF8)));
            }
            // Always reports success; nothing is sent at this point.
            return DeviceCtrl.MakeDllRetCode(5000, 5000);
        }
    }
}
