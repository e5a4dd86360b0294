/*
 * Logs in to the recorder, then asks the setup CGI whether this session may enter setup mode. If
 * it may not, the method logs out again and returns a reload-class error code. DLoginSetup builds
 * on the inherited DLogin and Logout. The uid it fills is the session that later setting writes
 * use.
 */
using System.Net;
using Lorvolin.Bus.AdminConsole.AcCommon;

namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    /// <summary>
    /// レコーダ EU100 系管理クラス(EUEHL 系の基底)。
    /// 設定の書き込みは設定モードでログイン(DLoginSetup)してから行う。
    /// </summary>
    public class RecCtrlEU100 : RecCtrlNX400
    {
        /// <summary>
        /// 設定モードでログインする(ログイン後 /cgi-bin/setup.cgi?UID= の SETUPSTAT が 0 であること)。
        /// 設定モードに入れなければログアウトする。
        /// </summary>
        /// <param name="uid">[O] セッションUID</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        protected int DLoginSetup(IPAddress ipAddr, int httpPortNo, string userName, string password, ref string uid, bool bHttps)
        {
            int ret = DLogin(ipAddr, httpPortNo, userName, password, ref uid, bHttps);
            if (!IsSuccess(ret))
            {
                return ret;
            }
            AcProtocol.ProtocolHttp http = new AcProtocol.ProtocolHttp(ipAddr, httpPortNo, userName, password);
            if (bHttps)
            {
                // For HTTPS the host address is set from the raw IP bytes before the request is
                // made.
                http.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
            }
            AcProtocol.WebResult res = http.HttpGet("/cgi-bin/setup.cgi?UID=" + uid);
            // A failed HTTP request gives -1 instead of a parsed value. Only SETUPSTAT equal to
            // eSetupStat.OK keeps the session.
            int stat = IsSuccess(res.StatusCode) ? GetKeywordValue("SETUPSTAT", res.ResponseString) : -1;
            if ((int)eSetupStat.OK == stat)
            {
                return ret;
            }
            // DLogin already opened the session, so it is closed before the failure code is
            // returned.
            Logout(ipAddr, httpPortNo, uid, bHttps);
            // The two recognised refusal states map to their own details. Any other value,
            // including -1 from a failed request, becomes UnknownReason.
            return MakeDllRetCode((int)RetValErr.eErrClasses.NX400_RELOAD,
                (int)eSetupStat.LoginedAnotherUser == stat ? (int)RetValErr.eErrDetailNX400reload.LoginedAnotherUser
                : (int)eSetupStat.NoPermit == stat ? (int)RetValErr.eErrDetailNX400reload.NoPermission
                : (int)RetValErr.eErrDetailNX400reload.UnknownReason);
        }
    }
}
