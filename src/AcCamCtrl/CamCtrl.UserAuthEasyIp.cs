/*
 * Carries out the administrator and single-camera HTTP steps of the camera controller: registering
 * the first administrator through reg_admin, setting the camera title, reading the setdata text
 * and the capture mode, and draining received recognition results on a background thread. The
 * reg_admin, set_basic and capture-mode calls each build their own ProtocolHttp from the given
 * address, port and credentials. HTTPS is chosen by setting HostAddressHttps to the dotted
 * address. RealPswdMgr caches one connection built from the stored administrator fields. A
 * successful registration writes the new credentials back into the DevSettingData, so later logins
 * use them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// 管理者設定・Easy IP 詳細設定・識別結果取得の処理
    /// </summary>
    public partial class CamCtrl : DeviceCtrl
    {
        /// <summary>撮像モードを読む getdata のキー</summary>
        private const string KEY_IMAGE_CAPTURE_MODE = "IMAGE_CAPTURE_MODE";
        /// <summary>識別結果の解析スレッドが新しい受信データを待つ間隔(ミリ秒)</summary>
        private const int LPR_ANALYSIS_INTERVAL = 100;

        /// <summary>
        /// Cache behind RealPswdMgr; null means the next get rebuilds it from the current address,
        /// port and administrator fields.
        /// </summary>
        private ProtocolHttp m_RealPswdMgr;

        /// <summary>
        /// 現在有効な管理者ID・パスワードで接続する HTTP 制御。未設定なら m_IPAddress と管理者情報から作る
        /// </summary>
        protected ProtocolHttp RealPswdMgr
        {
            get
            {
                if (null == m_RealPswdMgr)
                {
                    // Built only on the first get, or after the setter stores null, so later
                    // changes to m_strAdminUserName or m_strAdminPassword do not reach an instance
                    // that is already cached.
                    m_RealPswdMgr = new ProtocolHttp(m_IPAddress, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword);
                }
                return m_RealPswdMgr;
            }
            set { m_RealPswdMgr = value; }
        }

        /// <summary>
        /// reg_admin の応答を判定する (応答に含まれる eUserAuthResult の名前)
        /// </summary>
        /// <returns>eUserAuthResult の値。該当なしは Unknown</returns>
        protected static int AnalyzeUserAuth(string response)
        {
            if (!string.IsNullOrEmpty(response))
            {
                // Enum names are tried in declaration order, from Complete up to but not including
                // Max, and the first name found anywhere in the text, ignoring case, wins. So if a
                // name contains an earlier-listed name, a response carrying the longer name is
                // reported as the earlier one.
                for (eUserAuthResult result = eUserAuthResult.Complete; result < eUserAuthResult.Max; result++)
                {
                    if (0 <= response.IndexOf(result.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        return (int)result;
                    }
                }
            }
            // Null text, empty text, or text containing none of the names all give Unknown.
            return (int)eUserAuthResult.Unknown;
        }

        /// <summary>
        /// 管理者初期設定。camera.UserAuth_User / UserAuth_Password を reg_admin に登録する。
        /// 登録できたら UserAuthState を 2 にし、ログイン用の eProp_UserId / eProp_Password を更新する
        /// </summary>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public int UserAuthConfiguration(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, DevSettingData camera, bool bHttps)
        {
            int iReturnCode;
            try
            {
                ProtocolHttp http = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                // Upload-CGI timeouts are used in both directions, and the connection
                // authenticates with the caller's credentials, not with the ones being registered.
                http.TimeoutSend = GetTimeoutUploadCgi(eCommTyps.Send);
                http.TimeoutRecv = GetTimeoutUploadCgi(eCommTyps.Recv);
                if (bHttps)
                {
                    http.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                }
                // A null user or password is sent as an empty field. UTF-8 URL encoding keeps
                // characters such as & or = from splitting the form body; for example, a&b is sent
                // as a%26b.
                string body = "user=" + HttpUtility.UrlEncode(camera.UserAuth_User ?? string.Empty, Encoding.UTF8)
                    + "&password=" + HttpUtility.UrlEncode(camera.UserAuth_Password ?? string.Empty, Encoding.UTF8);
                int httpStatus = 0;
                string response = string.Empty;
                int ret = http.HttpPost("/cgi-bin/reg_admin", "application/x-www-form-urlencoded", body, ref httpStatus, ref response, bHttps);
                if (!http.IsSuccess(ret))
                {
                    SharedInstance.AppLog.WriteOld(string.Format("CGI Err: Uri:{0:s} cgi:{1:s} httpState:{2:d} httpRes:{3:s} .NetErrText{4:s}", http.UriText, "/cgi-bin/reg_admin", ret, response, http.LastOsError));
                    // On a transport or HTTP failure, only the lower 16 bits of ret are kept as
                    // the detail.
                    iReturnCode = MakeDllRetCode(7007, ret & 0xFFFF);
                }
                else if ((int)eUserAuthResult.Complete != AnalyzeUserAuth(response))
                {
                    // 値・パラメータの誤りは機器の応答異常とする
                    iReturnCode = MakeDllRetCode(7007, 5048);
                }
                else
                {
                    // State and login ID/password are replaced only on a Complete answer; the
                    // failure branches leave camera untouched.
                    camera.UserAuthState = 2;
                    camera.SetItemValue(DevSettingData.DeviceProperty.eProp_UserId, camera.UserAuth_User);
                    camera.SetItemValue(DevSettingData.DeviceProperty.eProp_Password, camera.UserAuth_Password);
                    iReturnCode = MakeDllRetCode(5000, 5000);
                }
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                // Any exception inside the try is logged and returned as detail 5002 instead of
                // propagating.
                iReturnCode = MakeDllRetCode(7007, 5002);
            }
            return iReturnCode;
        }

        /// <summary>
        /// Easy IP の詳細設定。camera の CameraTitle を set_basic でカメラタイトルに設定する
        /// </summary>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public int SetEasyIpDetail(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, DevSettingData camera, bool bHttps)
        {
            object title = null;
            camera.GetItemValue(DevSettingData.DeviceProperty.CameraTitle, ref title);
            // A missing title returns before any connection is made. This method has no try/catch,
            // so exceptions from the HTTP layer reach the caller.
            if (null == title)
            {
                return MakeDllRetCode(5006, 5001);
            }
            ProtocolHttp http = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
            http.TimeoutSend = GetTimeoutUploadCgi(eCommTyps.Send);
            http.TimeoutRecv = GetTimeoutUploadCgi(eCommTyps.Recv);
            if (bHttps)
            {
                http.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
            }
            int httpStatus;
            string response;
            // Only transport/HTTP success is checked and the body is not parsed, so any accepted
            // request yields the (200, 0) code.
            int ret = http.HttpGet("/cgi-bin/set_basic?cam_title=" + HttpUtility.UrlEncode((string)title, Encoding.UTF8), out httpStatus, out response, bHttps);
            if (!http.IsSuccess(ret))
            {
                return MakeDllRetCode(7007, ret & 0xFFFF);
            }
            return MakeDllRetCode(200, 0);
        }

        /// <summary>
        /// カメラの設定データ (/cgi-bin/setdata の応答) を読み、camera.Setdata に入れる。
        /// 接続には m_nHttpPortNo と管理者情報 (m_strAdminUserName / m_strAdminPassword) を使う
        /// </summary>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public override int RefreshSetdata(IPAddress ipAddr, DevSettingData camera, bool bHttps)
        {
            byte[] setdata = null;
            int ret = GetSetdata(ipAddr, ref setdata, bHttps);
            // camera.Setdata is replaced only on success; on failure it keeps its previous text
            // and ret is returned as is.
            if (IsSuccess(ret))
            {
                camera.Setdata = Encoding.UTF8.GetString(setdata);
            }
            return ret;
        }

        /// <summary>
        /// カメラの撮像モード (getdata IMAGE_CAPTURE_MODE が "FDH" / "5M" / "4K") を返す
        /// </summary>
        /// <returns>SystemAdmin.eCameraResolutionKinds。取得できなければその既定値</returns>
        public Enum GetCameraResolutionKind(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, bool bHttps)
        {
            SystemAdmin.eCameraResolutionKinds kind = default(SystemAdmin.eCameraResolutionKinds);
            ProtocolHttp http = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
            if (bHttps)
            {
                http.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
            }
            int httpStatus;
            string response;
            int ret = http.HttpGet(CGI_BIN_GETDATA_REQ + KEY_IMAGE_CAPTURE_MODE, out httpStatus, out response, bHttps);
            // A failed request gives an empty mode, which falls through to the logging branch
            // below.
            string mode = http.IsSuccess(ret) ? GetKeywordStrValueForGetData(KEY_IMAGE_CAPTURE_MODE, response) : string.Empty;
            // Matching is exact and case-sensitive, so 5m or a mode with a trailing space is
            // logged and returns the default value.
            if ("5M" == mode)
            {
                kind = SystemAdmin.eCameraResolutionKinds._5M;
            }
            else if ("4K" == mode)
            {
                kind = SystemAdmin.eCameraResolutionKinds._4K;
            }
            else if ("FDH" == mode)
            {
                kind = SystemAdmin.eCameraResolutionKinds.FDH;
            }
            else
            {
                SharedInstance.AppLog.WriteOld(string.Format("撮像モード取得失敗: {0} ret:{1} mode:{2}", ConvertIp.ToString(iPAddr.GetAddressBytes()), ret, mode));
            }
            return kind;
        }

        /// <summary>
        /// 識別結果の解析スレッドを開始する。LprResultGet が m_ResultArrayByteList に追加した受信データを順に
        /// LprResultAnalysis で解析し、結果を設定データ ([2]) の ListLprResultInfo に、画像を保存先 ([6]) に入れる。
        /// m_LprIsCancel が立つと、受信済みのデータを解析してから終わる
        /// </summary>
        /// <param name="paramArray">識別結果取得スレッドのパラメータ</param>
        public void StartLprResultAnalysisThread(object[] paramArray)
        {
            // Only slot 2 (settings) and slot 6 (image save path) of the thread parameters are
            // read.
            DevSettingData devSetData = (DevSettingData)paramArray[2];
            string savePath = (string)paramArray[6];
            object obj = null;
            // The property index is shifted by 5 when the edge container is on, so the app list is
            // read from a different slot in that case.
            devSetData.GetItemValue(DevSettingData.DeviceProperty.ExtensionAppInfo + (devSetData.IsSupportEdgeContainerEqualsOn() ? 5 : 0), ref obj);
            // A null list is treated as empty, which gives no match and isFixHead false. The flag
            // is fixed once here, before the thread starts.
            ExtensionAppInfo numberCatch = Array.Find((ExtensionAppInfo[])obj ?? new ExtensionAppInfo[0], e => EXTKIND_XAE202.Equals(e.ExtKind));
            bool isFixHead = null != numberCatch && numberCatch.IsNumberCatch_Fix_MultiPtHttpHead;
            // The list is captured now, so if m_ResultArrayByteList is later replaced, this thread
            // keeps reading the old one. m_ResultArrayByteListIndex is a field and is not reset
            // here.
            List<byte[]> received = m_ResultArrayByteList;

            lprResultArrayAnalysisThread = new Thread(() =>
            {
                while (true)
                {
                    // The cancel flag is sampled before draining, so everything already queued
                    // when it is seen is still analysed before the loop exits.
                    bool isCancel = m_LprIsCancel;
                    while (m_ResultArrayByteListIndex < received.Count)
                    {
                        // The last recognition times for areas 1 and 2 are looked up again for
                        // each entry, so each analysis sees the results stored by the previous
                        // ones.
                        List<LprResultInfo> results = devSetData.ListLprResultInfo;
                        LprResultInfo last1 = results.FindLast(r => 1 == r.Area);
                        LprResultInfo last2 = results.FindLast(r => 2 == r.Area);
                        LprResultAnalysis(received[m_ResultArrayByteListIndex], results, savePath, null, 0.0,
                            null == last1 ? null : last1.RecogTime, null == last2 ? null : last2.RecogTime, false, isFixHead);
                        m_ResultArrayByteListIndex++;
                    }
                    if (isCancel)
                    {
                        break;
                    }
                    Thread.Sleep(LPR_ANALYSIS_INTERVAL);
                }
            });
            // As a background thread, it does not keep the process alive at exit.
            lprResultArrayAnalysisThread.IsBackground = true;
            lprResultArrayAnalysisThread.Start();
        }
    }
}
