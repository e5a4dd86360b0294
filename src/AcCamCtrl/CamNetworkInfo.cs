using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// カメラのネットワーク設定のうち、FTP接続の可否
    /// </summary>
    public class CamNetworkInfo
    {
        /// <summary>FTPサーバー設定のgetdataキー(set_server の ftpserver に対応)</summary>
        private const string KEY_FTP_SERVER = "FTPSERVER";

        /// <summary>
        /// FTPサーバーが有効(FTPで接続できる)かどうか。キーに対応しない機器は常に接続できるものとする。
        /// </summary>
        public bool CanAccessFtp { get; private set; } = true;

        /// <summary>
        /// カメラからネットワーク設定を取得する。
        /// </summary>
        /// <param name="http">カメラ接続済みのHTTP制御</param>
        /// <param name="bHttps">HTTPS通信</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public int DownloadNetworkInfo(ProtocolHttp http, bool bHttps)
        {
            WebResult res = http.HttpGet(DeviceCtrl.CGI_BIN_GETDATA_REQ + KEY_FTP_SERVER, StdProtocolCommon.ResponseTypes.String, bHttps);
            if (!http.IsSuccess(res.StatusCode))
            {
                return DeviceCtrl.MakeDllRetCode(5006, res.StatusCode);
            }
            // Answer "FTPSERVER=0" or "FTPSERVER=1"; "not support" or no value keeps FTP reachable.
            string text = res.ResponseString ?? string.Empty;
            int pos = text.IndexOf(KEY_FTP_SERVER + "=");
            if (0 <= pos)
            {
                CanAccessFtp = !text.Substring(pos + KEY_FTP_SERVER.Length + 1).TrimStart().StartsWith("0");
            }
            return DeviceCtrl.MakeDllRetCode(5000, 5000);
        }
    }
}
