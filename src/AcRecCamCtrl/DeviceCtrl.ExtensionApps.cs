/*
 * Sends form-encoded method calls over HTTP or HTTPS to a camera's CGI endpoints and turns each
 * reply into an eDevCtrlResult code, passing reply text back through ref parameters. Every public
 * call builds its own ProtocolHttp through CreateHttpCtrl and posts a single request. On a
 * non-success status it maps the low 16 bits of the returned status, plus any faultCode in the
 * reply, to a specific failure. Registration-key and application-preference replies are split into
 * dictionaries by plain text scanning. StartApplication consults IsInstalledMaxAppNumber before
 * posting, and the friend-firmware checks only read the shared m_FriendFirmwareTypes table, with
 * no network access.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Lorvolin.Bus.AdminConsole.AcCommon;
using static Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using System.Net;
using System.Security.Cryptography;
using MsgObj = Lorvolin.Bus.AdminConsole.AcSettingCtrl.XmlMsgManager;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl {
    public partial class DeviceCtrl {

        #region Public API
        // Registration Key List取得
        public static int GetRegKeyListDetail(
            IPAddress ipAddr,
            int nHttpPortNo,
            string strUser,
            string strPass,
            ref int nRegCount,
            ref Dictionary<string, List<string>> dicRegKey,
            bool bHttps)
        {
            bool isChange = true;
            int result;
            ProtocolHttp comHttp = null;
            string errCode;

            // プロトコル設定
            comHttp = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            // The request is sent once, with 60000 for both the send and receive timeouts and with
            // the retry count and interval at zero. A lost or slow reply therefore comes back
            // directly as a failing status.
            comHttp.TimeoutSend = 60000;
            comHttp.TimeoutRecv = 60000;
            comHttp.RetryCnt = 0;
            comHttp.RetryInterval = 0;

            DeviceCtrl devCtrl = new DeviceCtrl();
            string requestData;
            requestData = "methodName=getRegistrationKeyList";
            string sendResultsdRes = null;
            int errInfo = -1;
            int hRes;
            int nSta;
            int nFaultStringCnt;
            sendResultsdRes = string.Empty;
            hRes = comHttp.HttpPost("/cgi-bin/adam.cgi", "application/x-www-form-urlencoded", requestData, ref errInfo, ref sendResultsdRes);
            if (!comHttp.IsSuccess(hRes))
            {
                // Only the low 16 bits of the combined result carry the HTTP status. For example,
                // 401 in those bits maps to an authentication failure whatever the upper bits
                // hold.
                nSta = hRes & 0xffff;
                if (nSta == 401)
                {
                    result = (int)eDevCtrlResult.ServDevAuthenticationFailed;
                }
                else if (nSta == 500)
                {
                    result = (int)eDevCtrlResult.ServDevInternalServerError;
                    // On 500 the reply body is searched for a quoted faultCode. Codes 14, 15, 16
                    // and 18 each refine the result, and a missing or different code leaves
                    // ServDevInternalServerError.
                    errCode = get_Item(sendResultsdRes, "\"faultCode\":\"");
                    if (!string.IsNullOrEmpty(errCode))
                    {
                        if (errCode == "14")
                        {
                            result = (int)eDevCtrlResult.ServDevMaxSoftCountReached;
                        }
                        else if (errCode == "15")
                        {
                            result = (int)eDevCtrlResult.ServDevLicenseAlreadyExist;
                        }
                        else if (errCode == "16")
                        {
                            result = (int)eDevCtrlResult.ServDevLicenseNotSupport;
                        }
                        else if (errCode == "18")
                        {
                            result = (int)eDevCtrlResult.ServDevRegKeyUnmatch;
                        }
                    }
                }
                else if (nSta == 400)
                {
                    // A 400 reply is reported as ServDevInternalServerError unless its quoted
                    // faultCode is 20, which maps to ServDevMaxRegKeyReached.
                    result = (int)eDevCtrlResult.ServDevInternalServerError;
                    errCode = get_Item(sendResultsdRes, "\"faultCode\":\"");
                    if (!string.IsNullOrEmpty(errCode))
                    {
                        if (errCode == "20")
                        {
                            result = (int)eDevCtrlResult.ServDevMaxRegKeyReached;
                        }
                    }
                }
                else
                {
                    // Every other failing status yields ServDevComFailedMethodType, whatever its
                    // hundreds digit.
                    nFaultStringCnt = nSta / 100;

                    if (4 == nFaultStringCnt || 5 == nFaultStringCnt)
                    {
                        result = (int)eDevCtrlResult.ServDevComFailedMethodType;
                    }
                    else
                    {
                        result = (int)eDevCtrlResult.ServDevComFailedMethodType;
                    }
                }
                return result;
            }
            string regCount;
            // regCount must be present before the list is parsed. An empty or missing value
            // returns ServDevGetParameter and leaves both ref outputs untouched.
            regCount = get_Item(sendResultsdRes, "\"regCount\":\"");
            if (string.IsNullOrEmpty(regCount) == isChange)
            {
                return (int)eDevCtrlResult.ServDevGetParameter;
            }
            // int.Parse throws FormatException or OverflowException if the quoted value is not a
            // whole number within int range, and that exception reaches the caller.
            nRegCount = int.Parse(regCount);

            // The dictionary built from the same success body replaces whatever the caller passed
            // in.
            dicRegKey = AnalyzeRegKeyList(sendResultsdRes);

            return (int)eDevCtrlResult.Success;
        }

        /// <summary>
        /// Walks the reply text, pairs each funcId with the next regInfo key after it, and groups
        /// the keys by funcId in a new dictionary. For example,
        /// "funcId":"F1","regInfo":{"key":"K1", followed later by
        /// "funcId":"F1","regInfo":{"key":"K2", gives F1 → [K1, K2].
        /// </summary>
        public static Dictionary<string, List<string>> AnalyzeRegKeyList(string sRegKeyList)
        {
            bool isChange = true;
            int startIndex;
            int nextIndex;
            string strFuncId = string.Empty;
            string strRegKey = string.Empty;

            Dictionary<string, List<string>> dicRegKey = new Dictionary<string, List<string>>();

            // A null input returns an empty dictionary rather than null, and an empty string also
            // skips the loop and returns one.
            if (sRegKeyList == null)
            {
                return dicRegKey;
            }
            if (sRegKeyList.Length > 0)
            {
                // startIndex is the search cursor. Each pass moves it past the value just read, so
                // the next funcId search starts after the previous key.
                startIndex = 0;
                do
                {

                    #region FuncID取得

                    // A missing funcId marker ends the scan; everything already collected is kept.
                    nextIndex = sRegKeyList.IndexOf("\"funcId\":\"", startIndex);
                    if (nextIndex < 0)
                    {
                        break;
                    }
                    // A value ends at the next comma. If no comma follows the marker, scanning
                    // stops.
                    startIndex = sRegKeyList.IndexOf(",", nextIndex);
                    if (startIndex < 0)
                    {
                        break;
                    }
                    // A carriage return immediately before the comma is kept out of the value.
                    if (sRegKeyList[startIndex - 1] == '\r')
                    {
                        startIndex = startIndex - 1;
                    }
                    // nextIndex moves from the start of the marker to the first character of the
                    // value, just past the marker's opening quote.
                    nextIndex = ("\"funcId\":\"").Length + nextIndex;
                    strFuncId = sRegKeyList.Substring(nextIndex, startIndex - nextIndex);
                    // The cursor now sits at the end of the raw value, which is either the comma
                    // or the carriage return before it.
                    startIndex = strFuncId.Length + nextIndex;
                    if (!string.IsNullOrEmpty(strFuncId))
                    {
                        // The raw value still holds its closing quote, so it is cut at the first
                        // quote. For example, F1" becomes F1.
                        int cutIndex = strFuncId.IndexOf("\"", 0);
                        if (cutIndex > 0)
                        {
                            strFuncId = strFuncId.Remove(cutIndex);
                        }
                    }

                    #endregion

                    #region RegistrationKey取得

                    // The key is searched from the cursor, so it pairs with the nearest regInfo
                    // after this funcId. If none follows, the funcId just read is dropped and the
                    // loop ends.
                    nextIndex = sRegKeyList.IndexOf("\"regInfo\":{\"key\":\"", startIndex);
                    if (nextIndex < 0)
                    {
                        break;
                    }
                    startIndex = sRegKeyList.IndexOf(",", nextIndex);
                    if (startIndex < 0)
                    {
                        break;
                    }
                    if (sRegKeyList[startIndex - 1] == '\r')
                    {
                        startIndex = startIndex - 1;
                    }
                    // As with funcId, nextIndex steps past the whole regInfo key marker, including
                    // the quote that opens the key value.
                    nextIndex = ("\"regInfo\":{\"key\":\"").Length + nextIndex;
                    strRegKey = sRegKeyList.Substring(nextIndex, startIndex - nextIndex);
                    startIndex = strRegKey.Length + nextIndex;
                    if (!string.IsNullOrEmpty(strRegKey))
                    {
                        int cutIndex = strRegKey.IndexOf("\"", 0);
                        if (cutIndex > 0)
                        {
                            strRegKey = strRegKey.Remove(cutIndex);
                        }
                    }

                    #endregion

                    #region 辞書格納

                    // A pair with an empty funcId or an empty key is skipped. A funcId seen again
                    // gets its key appended to the existing list, so a key repeated under one
                    // funcId appears twice.
                    if (!string.IsNullOrEmpty(strFuncId) && !string.IsNullOrEmpty(strRegKey))
                    {
                        if (dicRegKey.ContainsKey(strFuncId) == isChange)
                        {
                            List<string> RegKeyList = dicRegKey[strFuncId];
                            RegKeyList.Add(strRegKey);
                            dicRegKey[strFuncId] = RegKeyList;
                        }
                        else
                        {
                            List<string> RegKeyList = new List<string>();
                            RegKeyList.Add(strRegKey);
                            dicRegKey.Add(strFuncId, RegKeyList);
                        }
                    }

                    #endregion

                } while (startIndex < sRegKeyList.Length);
            }

            return dicRegKey;
        }

        // CameraId取得
        public static int GetCameraIdDetail(
             IPAddress ipAddr,
             int nHttpPortNo,
             string strUser,
             string strPass,
             ref string cameraId,
             bool bHttps,
             bool isCadam)
        {

            // Follows the request pattern of GetRegKeyListDetail, but for getCameraId. isCadam
            // switches the endpoint to cadam.cgi, and on success the body is parsed through
            // AnalyzeCameraId on a DeviceCtrl instance.
            int result;
            ProtocolHttp comHttp = null;
            string errCode;

            // プロトコル設定
            comHttp = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            comHttp.TimeoutSend = 60000;
            comHttp.TimeoutRecv = 60000;
            comHttp.RetryCnt = 0;
            comHttp.RetryInterval = 0;

            int recvStatus;
            string recvData;
            DeviceCtrl deviceCtrl = new DeviceCtrl();
            int rcvError = -1;
            recvData = string.Empty;
            string apppath = "/cgi-bin/adam.cgi";
            // The method name stays the same on both endpoints; only the CGI path changes.
            if (isCadam)
            {
                apppath = "/cgi-bin/cadam.cgi";
            }
            recvStatus = comHttp.HttpPost(apppath, "application/x-www-form-urlencoded", "methodName=getCameraId", ref rcvError, ref recvData);
               
            if (!comHttp.IsSuccess(recvStatus))
            {
                int statusCode = recvStatus & 0xffff;
                int sCode = statusCode;
                if (sCode == 401)
                {
                    // 401 here returns ServDevAuthenticationFailed2, not the code the key-list
                    // call uses.
                    return (int)eDevCtrlResult.ServDevAuthenticationFailed2;
                }
                else if (sCode == 500)
                {
                    result = (int)eDevCtrlResult.ServDevInternalServerError;
                    errCode = get_Item(recvData, "\"faultCode\":\"");
                    if (!string.IsNullOrEmpty(errCode))
                    {
                        if (errCode == "14")
                        {
                            result = (int)eDevCtrlResult.ServDevMaxSoftCountReached;
                        }
                        else if (errCode == "15")
                        {
                            result = (int)eDevCtrlResult.ServDevLicenseAlreadyExist;
                        }
                        else if (errCode == "16")
                        {
                            result = (int)eDevCtrlResult.ServDevLicenseNotSupport;
                        }
                        else if (errCode == "18")
                        {
                            result = (int)eDevCtrlResult.ServDevRegKeyUnmatch;
                        }
                    }
                }
                else
                {
                    if (isCadam)
					{
						// For cadam.cgi the fault code is read from ErrResponce with a marker that
						// has no opening quote, which matches an unquoted number. Status 409 with
						// fault code 32 is treated as success, and the body is still parsed, with
						// cameraId reset to empty first.
						String fCode = comHttp.ErrResponce;
						fCode = get_Item(fCode, "\"faultCode\":");
						if(statusCode == 409 && fCode == "32")
						{
							cameraId = "";
							deviceCtrl.AnalyzeCameraId(recvData, ref cameraId);
							return (int)eDevCtrlResult.Success;
						}
					}
                    // Every other failing status returns ServDevGetCamInfoFailed.
                    int nFaultCode = statusCode / 100;

                    if (4 == nFaultCode || 5 == nFaultCode)
                    {
                        return (int)eDevCtrlResult.ServDevGetCamInfoFailed;
                    }
                    else
                    {
                        return (int)eDevCtrlResult.ServDevGetCamInfoFailed;
                    }
                }
                return result;
            }
            // On success the body goes to AnalyzeCameraId, which writes cameraId through its ref
            // argument.
            deviceCtrl.AnalyzeCameraId(recvData, ref cameraId);

            return (int)eDevCtrlResult.Success;
        }

        // Ap List取得
        public static int GetAppliListDetail(
             IPAddress ipAddr,
             int nHttpPortNo,
             string strUser,
             string strPass,
             ref string appliList,
             bool bHttps)
        {
            // Posts getApplicationList to adam.cgi and returns the reply text unparsed. 401 maps
            // to ServDevAuthenticationFailed3, 500 uses the shared faultCode mapping, and all
            // other failures give ServDevGetAppliListFailed.
            int result;
            ProtocolHttp comHttp = null;
            string errCode;

            // プロトコル設定
            comHttp = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            comHttp.TimeoutSend = 60000;
            comHttp.TimeoutRecv = 60000;
            comHttp.RetryCnt = 0;
            comHttp.RetryInterval = 0;

            int recvStatus;
            string recvData;
            DeviceCtrl deviceCtrl = new DeviceCtrl();
            int rcvError = -1;
            recvData = string.Empty;
            recvStatus = comHttp.HttpPost("/cgi-bin/adam.cgi", "application/x-www-form-urlencoded", "methodName=getApplicationList", ref rcvError, ref recvData);
            if (!comHttp.IsSuccess(recvStatus))
            {
                int statusCode = recvStatus & 0xffff;
                if (statusCode == 401)
                {
                    return (int)eDevCtrlResult.ServDevAuthenticationFailed3;
                }
                else if (statusCode == 500)
                {
                    result = (int)eDevCtrlResult.ServDevInternalServerError;
                    errCode = get_Item(recvData, "\"faultCode\":\"");
                    if (!string.IsNullOrEmpty(errCode))
                    {
                        if (errCode == "14")
                        {
                            result = (int)eDevCtrlResult.ServDevMaxSoftCountReached;
                        }
                        else if (errCode == "15")
                        {
                            result = (int)eDevCtrlResult.ServDevLicenseAlreadyExist;
                        }
                        else if (errCode == "16")
                        {
                            result = (int)eDevCtrlResult.ServDevLicenseNotSupport;
                        }
                        else if (errCode == "18")
                        {
                            result = (int)eDevCtrlResult.ServDevRegKeyUnmatch;
                        }
                    }
                }
                else
                {
                    int nFaultCode = statusCode / 100;

                    if (4 == nFaultCode || 5 == nFaultCode)
                    {
                        return (int)eDevCtrlResult.ServDevGetAppliListFailed;
                    }
                    else
                    {
                        return (int)eDevCtrlResult.ServDevGetAppliListFailed;
                    }
                }
                return result;
            }

            // appliList is written only on success; on failure it keeps the caller's value.
            appliList = recvData;

            return (int)eDevCtrlResult.Success;
        }

        // Ap Config取得
        private static Dictionary<string, List<string>> GetAppliConfigDetail(
            TargetDeviceInfo devInfo, string strInstallId)
        {
            // Fetches one application's preferences and reshapes them into a dictionary. Major and
            // minor versions go under STR_KmsAppInfoMajorVersion and STR_KmsAppInfoMinorVersion,
            // and each preference becomes prefName → [prefType, value]. An empty install ID
            // returns null before any request is made.
            if (strInstallId.Length <= 0)
            {
                return null;
            }
            // appliConfig starts empty, so a failed fetch still gives Split a non-null string.
            string appliConfig = string.Empty;

            // If the request fails, appliConfig stays empty. Split then returns a single empty
            // segment, and only the version entries are built from it.
            GetAppliConfigDetail(
                devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password,
                ref appliConfig, devInfo.Https, strInstallId);

            // Splitting on '}' leaves the version fields in segment 0 and the fields of one
            // preference object in each later segment.
            string[] AplliConfigs = appliConfig.Split('}');
            Dictionary<string, List<string>> dicAppConfigs = new Dictionary<string, List<string>>();
            int cnt = 0;

            if (0 < AplliConfigs.Length)
            {
                do
                {
                    // Segment 0 is the only one read for major and minor. Each is stored as a
                    // one-element list, overwriting any earlier entry under the same key.
                    if (cnt <= 0)
                    {
                        string strMajor = get_ItemApplicationPreference(AplliConfigs[cnt], "\"major\":\"");
                        string strMinor = get_ItemApplicationPreference(AplliConfigs[cnt], "\"minor\":\"");
                        List<string> KmsAppInfoMajorVersionList = new List<string>();
                        KmsAppInfoMajorVersionList.Add(strMajor);
                        if (dicAppConfigs.ContainsKey(STR_KmsAppInfoMajorVersion))
                        {
                            dicAppConfigs[STR_KmsAppInfoMajorVersion] = KmsAppInfoMajorVersionList;
                        }
                        else
                        {
                            dicAppConfigs.Add(STR_KmsAppInfoMajorVersion, KmsAppInfoMajorVersionList);
                        }

                        List<string> KmsAppInfoMinorVersionList = new List<string>();
                        KmsAppInfoMinorVersionList.Add(strMinor);
                        if (dicAppConfigs.ContainsKey(STR_KmsAppInfoMinorVersion.ToString()))
                        {
                            dicAppConfigs[STR_KmsAppInfoMinorVersion] = KmsAppInfoMinorVersionList;
                        }
                        else
                        {
                            dicAppConfigs.Add(STR_KmsAppInfoMinorVersion, KmsAppInfoMinorVersionList);
                        }
                    }
                    else
                    {
                        // For example, a segment whose prefName is fps, prefType is int and value
                        // is 15 is stored as fps → [int, 15]. A repeated prefName keeps only its
                        // last type and value.
                        string strPrefName = get_ItemApplicationPreference(AplliConfigs[cnt], "\"prefName\":\"");
                        string strType = get_ItemApplicationPreference(AplliConfigs[cnt], "\"prefType\":\"");
                        string strValue = get_ItemApplicationPreference(AplliConfigs[cnt], "\"value\":\"");

                        List<string> AppConfigList = new List<string>();

                        // A segment whose extracted prefName is empty adds nothing to the
                        // dictionary.
                        if (strPrefName.Length > 0)
                        {
                            AppConfigList.Add(strType);
                            AppConfigList.Add(strValue);
                            if (dicAppConfigs.ContainsKey(strPrefName))
                            {
                                dicAppConfigs[strPrefName] = AppConfigList;
                            }
                            else
                            {
                                dicAppConfigs.Add(strPrefName, AppConfigList);
                            }
                        }
                    }
                    cnt++;

                } while (cnt < AplliConfigs.Length);
            }

            return dicAppConfigs;
        }

        /// <summary>
        /// Posts getApplicationPreference for the given install ID to adam.cgi and, on success,
        /// returns the raw reply in appliConf. Failure mapping matches GetAppliListDetail:
        /// ServDevAuthenticationFailed3 for 401, the shared faultCode mapping for 500, and
        /// ServDevGetAppliListFailed for everything else.
        /// </summary>
        public static int GetAppliConfigDetail(
            IPAddress ipAddr,
            int nHttpPortNo,
            string strUser,
            string strPass,
            ref string appliConf,
            bool bHttps,
            string strInstId)
        {
            int result;
            ProtocolHttp comHttp = null;
            string errCode;

            // プロトコル設定
            comHttp = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            comHttp.TimeoutSend = 60000;
            comHttp.TimeoutRecv = 60000;
            comHttp.RetryCnt = 0;
            comHttp.RetryInterval = 0;

            int recvStatus;
            string recvData;
            DeviceCtrl deviceCtrl = new DeviceCtrl();
            int rcvError = -1;
            recvData = string.Empty;
            // The install ID is appended to the form body exactly as passed in.
            recvStatus = comHttp.HttpPost("/cgi-bin/adam.cgi", "application/x-www-form-urlencoded", "methodName=getApplicationPreference" + "&installId=" + strInstId, ref rcvError, ref recvData);
            if (!comHttp.IsSuccess(recvStatus))
            {
                int statusCode = recvStatus & 0xffff;
                if (statusCode == 401)
                {
                    return (int)eDevCtrlResult.ServDevAuthenticationFailed3;
                }
                else if (statusCode == 500)
                {
                    result = (int)eDevCtrlResult.ServDevInternalServerError;
                    errCode = get_Item(recvData, "\"faultCode\":\"");
                    if (!string.IsNullOrEmpty(errCode))
                    {
                        if (errCode == "14")
                        {
                            result = (int)eDevCtrlResult.ServDevMaxSoftCountReached;
                        }
                        else if (errCode == "15")
                        {
                            result = (int)eDevCtrlResult.ServDevLicenseAlreadyExist;
                        }
                        else if (errCode == "16")
                        {
                            result = (int)eDevCtrlResult.ServDevLicenseNotSupport;
                        }
                        else if (errCode == "18")
                        {
                            result = (int)eDevCtrlResult.ServDevRegKeyUnmatch;
                        }
                    }
                }
                else
                {
                    int nFaultCode = statusCode / 100;

                    if (4 == nFaultCode || 5 == nFaultCode)
                    {
                        return (int)eDevCtrlResult.ServDevGetAppliListFailed;
                    }
                    else
                    {
                        return (int)eDevCtrlResult.ServDevGetAppliListFailed;
                    }
                }
                return result;
            }

            appliConf = recvData;

            return (int)eDevCtrlResult.Success;
        }

        // Camera Info取得
        public static int GetCameraInfoDetail(
             IPAddress ipAddr,
             int nHttpPortNo,
             string strUser,
             string strPass,
             ref string cameraInfo,
             bool bHttps,
             bool isCadam)
        {
            // Mirrors GetCameraIdDetail for getCameraInfo, but returns the unparsed reply in
            // cameraInfo; 401 gives ServDevAuthenticationFailed4.
            int result;
            ProtocolHttp comHttp = null;
            string errCode;

            // プロトコル設定
            comHttp = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            comHttp.TimeoutSend = 60000;
            comHttp.TimeoutRecv = 60000;
            comHttp.RetryCnt = 0;
            comHttp.RetryInterval = 0;
            int recvStatus;
            string recvData;
            DeviceCtrl deviceCtrl = new DeviceCtrl();
            int rcvError = -1;
            recvData = string.Empty;
            string apppath = "/cgi-bin/adam.cgi";
            if (isCadam)
            {
                apppath = "/cgi-bin/cadam.cgi";
            }
            recvStatus = comHttp.HttpPost(apppath, "application/x-www-form-urlencoded", "methodName=getCameraInfo", ref rcvError, ref recvData);
            if (!comHttp.IsSuccess(recvStatus))
            {
                int statusCode = recvStatus & 0xffff;
                int sCode = statusCode;
                if (sCode == 401)
                {
                    return (int)eDevCtrlResult.ServDevAuthenticationFailed4;
                }
                else if (sCode == 500)
                {
                    result = (int)eDevCtrlResult.ServDevInternalServerError;
                    errCode = get_Item(recvData, "\"faultCode\":\"");
                    if (!string.IsNullOrEmpty(errCode))
                    {
                        if (errCode == "14")
                        {
                            result = (int)eDevCtrlResult.ServDevMaxSoftCountReached;
                        }
                        else if (errCode == "15")
                        {
                            result = (int)eDevCtrlResult.ServDevLicenseAlreadyExist;
                        }
                        else if (errCode == "16")
                        {
                            result = (int)eDevCtrlResult.ServDevLicenseNotSupport;
                        }
                        else if (errCode == "18")
                        {
                            result = (int)eDevCtrlResult.ServDevRegKeyUnmatch;
                        }
                    }
                }
                else
                {
					if (isCadam)
					{
						// On cadam.cgi, a 409 whose unquoted faultCode is 32 counts as success,
						// and the body received with it is returned as the camera info.
						String fCode = comHttp.ErrResponce;
						fCode = get_Item(fCode, "\"faultCode\":");
						if(statusCode == 409 && fCode == "32")
						{
							cameraInfo = recvData;
							return (int)eDevCtrlResult.Success;
						}
					}
                    int nFaultCode = statusCode / 100;

                    if (4 == nFaultCode || 5 == nFaultCode)
                    {
                        return (int)eDevCtrlResult.ServDevGetCamInfoFailed;
                    }
                    else
                    {
                        return (int)eDevCtrlResult.ServDevGetCamInfoFailed;
                    }
                }
                return result;
            }
            // cameraInfo is written only on success or on the 409 case above; other failures leave
            // the caller's value.
            cameraInfo = recvData;

            return (int)eDevCtrlResult.Success;
        }

        // Registration Key登録
        public static int AddRegKey(
            IPAddress ipAddr,
            int nHttpPortNo,
            string strUser,
            string strPass,
            string strRegKey,
            ref string addRegKeyRes,
            ref string faultCode,
            bool bHttps,
            bool isCadam)
        {
            // Registers one key through addRegistrationKey. The reply body is returned in
            // addRegKeyRes only on success.
            int result;
            ProtocolHttp comHttp = null;

            // プロトコル設定
            comHttp = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            comHttp.TimeoutSend = 60000;
            comHttp.TimeoutRecv = 60000;
            comHttp.RetryCnt = 0;
            comHttp.RetryInterval = 0;
            int sendStatus;
            string sendRequest;
            DeviceCtrl deviceCtrl = new DeviceCtrl();
            int sendErrinfo = -1;
            sendRequest = string.Empty;
            // faultCode is cleared up front, so callers see an empty string on success and on 401.
            faultCode = string.Empty;
            string apppath = "/cgi-bin/adam.cgi";
            string faultcodeParam="\"faultCode\":\"";

            if (isCadam)
            {
                apppath = "/cgi-bin/cadam.cgi";
                // The cadam marker drops the quote before the value, matching the unquoted
                // faultCode form also read in GetCameraIdDetail.
                faultcodeParam="\"faultCode\":";
            }
            sendStatus = comHttp.HttpPost(apppath, "application/x-www-form-urlencoded", "methodName=addRegistrationKey" + "&key=" + strRegKey, ref sendErrinfo, ref sendRequest);
            if (!comHttp.IsSuccess(sendStatus))
            {
                if ((sendStatus & 0xffff) == 401)
                {
                    result = (int)eDevCtrlResult.ServDevAuthenticationFailed5;
                }
                else
                {
                    // Every non-401 failure returns ServDevAddRegKeyFailed and passes the device's
                    // fault code back through faultCode, read from ErrResponce rather than from
                    // the body in sendRequest.
                    string sendResult = comHttp.ErrResponce;
                    faultCode = get_Item(sendResult, faultcodeParam);

                    result = (int)eDevCtrlResult.ServDevAddRegKeyFailed;
                }
                return result;
            }
            addRegKeyRes = sendRequest;

            return (int)eDevCtrlResult.Success;
        }

        // Registration Key削除
        public static int DelRegKey(
            IPAddress ipAddr,
            int nHttpPortNo,
            string strUser,
            string strPass,
            string strRegKey,
            ref string delRegKeyRes,
            ref string faultCode,
            bool bHttps)
        {
            // Follows the same flow as AddRegKey for removeRegistrationKey, always on adam.cgi
            // with the quoted faultCode marker. 401 gives ServDevAuthenticationFailed6, and other
            // failures give ServDevRemoveRegKeyFailed.
            int result;
            ProtocolHttp comHttp = null;
            string sendResult = null;

            // プロトコル設定
            comHttp = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            comHttp.TimeoutSend = 60000;
            comHttp.TimeoutRecv = 60000;
            comHttp.RetryCnt = 0;
            comHttp.RetryInterval = 0;
            int sendStatus;
            string sendRequest;
            DeviceCtrl deviceCtrl = new DeviceCtrl();
            int sendErrinfo = -1;
            sendRequest = string.Empty;
            faultCode = string.Empty;
            sendStatus = comHttp.HttpPost("/cgi-bin/adam.cgi", "application/x-www-form-urlencoded", "methodName=removeRegistrationKey" + "&key=" + strRegKey, ref sendErrinfo, ref sendRequest);
            if (!comHttp.IsSuccess(sendStatus))
            {
                if ((sendStatus & 0xffff) == 401)
                {
                    result = (int)eDevCtrlResult.ServDevAuthenticationFailed6;
                }
                else
                {
                    sendResult = comHttp.ErrResponce;
                    faultCode = get_Item(sendResult, "\"faultCode\":\"");

                    result = (int)eDevCtrlResult.ServDevRemoveRegKeyFailed;
                }
                return result;
            }
            delRegKeyRes = sendRequest;

            return (int)eDevCtrlResult.Success;
        }

        // Apリスタート
        public static int StartApplication(
             IPAddress ipAddr,
            int nHttpPortNo,
            string strUser,
            string strPass,
            string strInstId,
            bool bHttps)
        {
            bool isChange = true;
            int result;
            uint section;
            int statusCode;
            int nStatus;
            bool IsInstalledMax;

            IsInstalledMax = false;
            // IsInstalledMaxAppNumber reports the limit through the IsInstalledMax ref argument
            // and returns a packed status.
            nStatus = IsInstalledMaxAppNumber(ipAddr, nHttpPortNo, strUser, strPass, bHttps, ref IsInstalledMax);

            // The section code sits in the upper 16 bits. Casting to uint first makes the shift
            // logical, so even a negative status yields a value from 0 to 65535; for example,
            // 13107200 shifts down to 200.
            section = ((uint)nStatus >> 16);
            statusCode = (int)section;

            if (5000 != statusCode &&
                200 != statusCode &&
                3000 != statusCode &&
                13000 != statusCode &&
                18000 != statusCode &&
                19000 != statusCode &&
                25000 != statusCode &&
                28000 != statusCode)
            {
                // A section outside the accepted set returns the check's own status unchanged, so
                // the caller sees that code instead of a start failure.
                return nStatus;
            }

            if (5000 == statusCode ||
                200 == statusCode ||
                3000 == statusCode ||
                13000 == statusCode ||
                18000 == statusCode ||
                19000 == statusCode ||
                25000 == statusCode ||
                28000 == statusCode)
            {
                // When the section is accepted and IsInstalledMax is true,
                // ServDevApplicationNotStarted is returned and startApplication is never posted.
                if (IsInstalledMax == isChange)
                {
                    return (int)eDevCtrlResult.ServDevApplicationNotStarted;
                }
            }

            // プロトコル設定
            ProtocolHttp comHttp = null;
            comHttp = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            comHttp.TimeoutSend = 60000;
            comHttp.TimeoutRecv = 60000;
            comHttp.RetryCnt = 0;
            comHttp.RetryInterval = 0;
            int sendStatus;
            string sendResult = null;
            DeviceCtrl deviceCtrl = new DeviceCtrl();
            int sendErrinfo = -1;
            sendResult = string.Empty;
            // This call uses its own connection object. Any failing status maps to
            // ServDevStartApplicationFailed, and no fault code is extracted.
            sendStatus = comHttp.HttpPost("/cgi-bin/adam.cgi", "application/x-www-form-urlencoded", "methodName=startApplication" + "&installId=" + strInstId, ref sendErrinfo, ref sendResult);
            if (!comHttp.IsSuccess(sendStatus))
            {
                result = (int)eDevCtrlResult.ServDevStartApplicationFailed;
            }
            else
            {
                result = (int)eDevCtrlResult.Success;
            }
            return result;
        }

        // Ap停止
        public static int StopApplication(
             IPAddress ipAddr,
            int nHttpPortNo,
            string strUser,
            string strPass,
            string strInstId,
            bool bHttps)
        {
            // プロトコル設定
            ProtocolHttp comHttp = null;
            // Posts the install ID to addon_uninstall through HttpPostAddonUninstall with false as
            // its last argument. Success is always returned, whatever that call reports.
            comHttp = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            comHttp.TimeoutSend = 60000;
            comHttp.TimeoutRecv = 60000;
            comHttp.RetryCnt = 0;
            comHttp.RetryInterval = 0;
            string sendResult = null;
            DeviceCtrl deviceCtrl = new DeviceCtrl();
            int sendErrinfo = -1;
            sendResult = string.Empty;
            comHttp.HttpPost("/cgi-bin/addon_uninstall", "application/x-www-form-urlencoded", "installId=" + strInstId, ref sendErrinfo, ref sendResult, false);
            return (int)eDevCtrlResult.Success;
        }

        // APアンインストール
        public static int AppliUninstall(
             IPAddress ipAddr,
            int nHttpPortNo,
            string strUser,
            string strPass,
            string strInstId,
            ref string faultCode,
            bool bHttps)
        {
            // Posts uninstallApplication to adam.cgi. On any failure, 401 included, the quoted
            // faultCode from ErrResponce is written to faultCode and ServDevUninstallAppFailed is
            // returned. On success faultCode keeps the value the caller passed.
            int result;
            // プロトコル設定
            ProtocolHttp comHttp = null;
            comHttp = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            comHttp.TimeoutSend = 60000;
            comHttp.TimeoutRecv = 60000;
            comHttp.RetryCnt = 0;
            comHttp.RetryInterval = 0;
            int sendStatus;
            string sendResult = null;
            DeviceCtrl deviceCtrl = new DeviceCtrl();
            int sendErrinfo = -1;
            sendResult = string.Empty;
            sendStatus = comHttp.HttpPost("/cgi-bin/adam.cgi", "application/x-www-form-urlencoded", "methodName=uninstallApplication" + "&installId=" + strInstId, ref sendErrinfo, ref sendResult);
            if (!comHttp.IsSuccess(sendStatus))
            {
                sendResult = comHttp.ErrResponce;
                faultCode = get_Item(sendResult, "\"faultCode\":\"");

                result = (int)eDevCtrlResult.ServDevUninstallAppFailed;
                return result;
            }

            return (int)eDevCtrlResult.Success;
        }

        /// <summary>
        /// This base implementation returns a fixed result code without sending any request and
        /// leaves firmwareVersion unchanged. GetCurrentFirmwareExtendVersion returns the same code,
        /// and both are virtual, so a derived class can replace them.
        /// </summary>
        public virtual int GetCurrentFirmwareOSVersion(
            IPAddress ipAddr,
            int nHttpPortNo,
            string strUser,
            string strPass,
            ref string firmwareVersion
            )
        {
            return 327683026;
        }

        // WP以外は実装しない
        public virtual int GetCurrentFirmwareExtendVersion(
            IPAddress ipAddr,
            int nHttpPortNo,
            string strUser,
            string strPass,
            ref string[] firmwareVersions
            )
        {
            // Cam以外はNotifyできないので転送結果は「Internal Server Error」にする
            return 327683026;
        }
        // Firmwareファイル有効＆フレンドチェック
        public static bool IsFriendFirmwareType(eSaDeviceKinds devType, int nModelNo1, int nModelNo2, ref int nModelNo3)
        {
            // Looks up m_FriendFirmwareTypes by device kind and then by nModelNo1, and returns
            // false if either key is missing or nModelNo2 is not in that list. On a match,
            // nModelNo3 receives the list's first element; for example, list [10, 11, 12] with
            // nModelNo2 = 12 sets nModelNo3 to 10. On false, nModelNo3 is left unchanged.
            if (!m_FriendFirmwareTypes.ContainsKey(devType))
            {
                return false;
            }
            if(!m_FriendFirmwareTypes[devType].ContainsKey(nModelNo1))
            {
                return false;
            }
            List<int> FriendTypeList =  m_FriendFirmwareTypes[devType][nModelNo1];

            int nFriendCnt = FriendTypeList.Count;
            for(int cnt = 0; cnt < nFriendCnt; cnt++)
            {
                if(nModelNo2 == FriendTypeList[cnt])
                {
                    nModelNo3 = FriendTypeList[0];
                    return true;
                }
            }
            return false;
        }

        // Firmwareファイル有効＆フレンドチェック
        public static bool IsFriendFirmwareType(eSaDeviceKinds devType, int nModelNo1, int nModelNo2)
        {
            // Performs the same two-level lookup and linear scan without writing the list's first
            // element anywhere. An empty list for nModelNo1 also gives false.
            if (!m_FriendFirmwareTypes.ContainsKey(devType))
            {
                return false;
            }
            if (!m_FriendFirmwareTypes[devType].ContainsKey(nModelNo1))
            {
                return false;
            }
            List<int> FriendTypeList = m_FriendFirmwareTypes[devType][nModelNo1];

            int nFriendCnt = FriendTypeList.Count;
            for (int cnt = 0; cnt < nFriendCnt; cnt++)
            {
                if (nModelNo2 == FriendTypeList[cnt])
                {
                    return true;
                }
            }
            return false;
        }
	
        #endregion

	
    }
}
