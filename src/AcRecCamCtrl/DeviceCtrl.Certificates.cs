/*
 * Static helpers on DeviceCtrl that pick and instantiate the control subclass registered for a
 * device kind, model number and firmware version, and that pack or test 32-bit result codes whose
 * upper 16 bits hold a class and lower 16 bits a detail. Every other method builds a fresh
 * ProtocolHttp through CreateHttpCtrl from the caller's address, port, credentials and HTTPS flag.
 * It sends one or two requests to the device's CGI endpoints and reduces the reply to a bool,
 * code, string or DevSettingData. Apart from the static table m_SupportedCtrlClassTypes, nothing
 * is kept between calls. The certificate methods that change settings first call GetRandomValue
 * and pass its result as Randomnum in the next request, so each such operation takes two round
 * trips.
 */
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
        /// <summary>
        /// Picks a control class using only the version keys registered for the model, with no
        /// caller-supplied version. m_SupportedCtrlClassTypes is indexed by (int)deviceType and
        /// then by model number, and each entry maps version strings to Types. Unlike
        /// IsSupportedModel, the array length is not checked, so a deviceType past the end throws
        /// IndexOutOfRangeException instead of returning the error code.
        /// </summary>
        public static int CreateInstance(SystemAdmin.eSaDeviceKinds deviceType, int nModelNo, ref DeviceCtrl ctrl)
        {
            IDictionaryEnumerator enumerator = null;
            string text = null;
            string text2 = null;
            int num = 0;
            int num2 = 0;
            Dictionary<string, Type> dictionary = null;
            Type type = null;
            string key = string.Empty;
            DeviceCtrl deviceCtrl = new DeviceCtrl();
            // An unregistered model returns the fixed not-supported code, and ctrl is left
            // untouched.
            if (!DeviceCtrl.m_SupportedCtrlClassTypes[(int)deviceType].ContainsKey(nModelNo))
            {
                return 327814087;
            }
            dictionary = DeviceCtrl.m_SupportedCtrlClassTypes[(int)deviceType][nModelNo];
            text = string.Empty;
            text2 = string.Empty;
            type = null;
            key = string.Empty;
            deviceCtrl = null;
            VersionUpFile versionUpFile = new VersionUpFile();
            enumerator = dictionary.GetEnumerator();
            // Walks every version key. SplitVersion splits a key into major and minor text, and a
            // '*' in either part becomes '9', so a key written as "1.*" is compared as 1.9.
            if (enumerator.MoveNext())
            {
                do
                {
                    key = (string)enumerator.Key;
                    versionUpFile.SplitVersion(key, ref text, ref text2);
                    text = text.Replace("*", "9");
                    text2 = text2.Replace("*", "9");
                    // Convert.ToInt32 throws FormatException if a part is not numeric after the
                    // replacement, and the exception goes to the caller.
                    int num3 = Convert.ToInt32(text);
                    int num4 = Convert.ToInt32(text2);
                    // An entry replaces the current pick when its version is not lower than the
                    // kept one, comparing the major part first and then the minor part. Trace from
                    // 0.0 with keys "1.*" then "2.10": 1.9 is taken, then 2.10. A later "1.20" is
                    // not taken, because 1 < 2.
                    if (num < num3 || (num == num3 && num2 <= num4))
                    {
                        num = num3;
                        num2 = num4;
                        type = (Type)enumerator.Value;
                    }
                }
                while (enumerator.MoveNext());
            }
            // Only an empty version map leaves type null, because the first key always beats the
            // starting 0.0.
            if (null == type)
            {
                return 327814087;
            }
            // Activator.CreateInstance needs a public parameterless constructor on the registered
            // type. The cast throws if that type does not derive from DeviceCtrl.
            deviceCtrl = (DeviceCtrl)Activator.CreateInstance(type);
            ctrl = deviceCtrl;
            deviceCtrl.m_nModelNo = nModelNo;
            // The minor part is not padded here, so 2 and 5 give "2.5". The overload taking a
            // FindVersion pads the same values to "2.05".
            ctrl.Version = string.Format("{0}.{1}", num, num2);
            return 327685000;
        }

        /// <summary>
        /// Converts a version string to integers through the int overload of SplitVersion, then
        /// hands off to the overload that takes explicit major and minor numbers.
        /// </summary>
        public static int CreateInstance(SystemAdmin.eSaDeviceKinds deviceType, int modelNo, FindVersion findVer, string version, ref DeviceCtrl newCtrl)
        {
            int nMinorVer = 0;
            int nMajorVer = 0;
            new VersionUpFile().SplitVersion(version, ref nMajorVer, ref nMinorVer);
            return DeviceCtrl.CreateInstance(deviceType, modelNo, findVer, nMajorVer, nMinorVer, ref newCtrl);
        }

        /// <summary>
        /// Checks in two stages and reports each failure with its own code. An unknown model gets
        /// the same code as the other overloads. A known model that FindCtrlClass cannot match for
        /// findVer and the version gets a separate code. newCtrl is assigned only on success.
        /// </summary>
        public static int CreateInstance(SystemAdmin.eSaDeviceKinds deviceType, int modelNo, FindVersion findVer, int nMajorVer, int nMinorVer, ref DeviceCtrl newCtrl)
        {
            DeviceCtrl deviceCtrl = new DeviceCtrl();
            Type type = null;
            deviceCtrl = new DeviceCtrl();
            if (!IsSupportedModel(deviceType, modelNo))
            {
                return 327814087;
            }
            type = null;
            if (!FindCtrlClass(deviceType, modelNo, findVer, nMajorVer, nMinorVer, ref type))
            {
                return 327816078;
            }
            deviceCtrl = (DeviceCtrl)Activator.CreateInstance(type);
            newCtrl = deviceCtrl;
            deviceCtrl.m_nModelNo = modelNo;
            // The minor part is padded to two digits, so major 3 and minor 7 give "3.07".
            newCtrl.Version = string.Format("{0}.{1:d2}", nMajorVer, nMinorVer);
            return 327685000;
        }

        /// <summary>
        /// Packs a class into the upper 16 bits and a detail into the lower 16. Example: class 2
        /// and detail 5 give 2 &lt;&lt; 16 | 5 = 131077. The detail is not masked, so a detail
        /// above 65535 or a negative one spills into the class bits.
        /// </summary>
        public static int MakeDllRetCode(int nRetClass, int nRetDetail)
        {
            return nRetClass << 16 | nRetDetail;
        }

        /// <summary>
        /// Uses an unsigned shift, so a negative code still yields a class from 0 to 65535.
        /// Example: 131077 gives 2.
        /// </summary>
        public static int GetDllErrClass(int nRetCode)
        {
            return (int)((uint)nRetCode >> 16);
        }

        /// <summary>
        /// Keeps only the lower 16 bits. Example: 131077 gives 5.
        /// </summary>
        public static int GetDllErrDetail(int nRetCode)
        {
            return nRetCode & 65535;
        }

        /// <summary>
        /// Success is judged by the class half only, against a fixed set of accepted classes. The
        /// detail half is ignored.
        /// </summary>
        public static bool IsSuccess(int nRetCode)
        {
            int num = (int)((uint)nRetCode >> 16);
            return 5000 == num || 200 == num || 3000 == num || 13000 == num || 18000 == num || 19000 == num || 25000 == num || 28000 == num;
        }

        /// <summary>
        /// Accepts a narrower subset of the classes that IsSuccess allows, two values only.
        /// </summary>
        public static bool IsSuccessKMS(int nRetCode)
        {
            int num = (int)((uint)nRetCode >> 16);
            return 5000 == num || 28000 == num;
        }

        /// <summary>
        /// Unlike the success checks, this one tests the detail half, so any class paired with one
        /// of these two details counts.
        /// </summary>
        public static bool IsCertError(int nRetCode)
        {
            int num = nRetCode & 65535;
            return 28057 == num || 28058 == num;
        }

        public static bool IsSupportedModel(SystemAdmin.eSaDeviceKinds deviceType, int nModelNo)
        {
            // Checks the array bound before indexing, so an out-of-range device kind returns false
            // instead of throwing.
            return DeviceCtrl.m_SupportedCtrlClassTypes.Length > (int)deviceType && DeviceCtrl.m_SupportedCtrlClassTypes[(int)deviceType].ContainsKey(nModelNo);
        }

        public static bool SendDeviceLinkData(IPAddress ipAddr, int httpPortNo, string userName, string password, bool isHttps, string postData)
        {
            bool result = true;
            int num = -1;
            string text = null;
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
            // postData is put into the query string as-is, so the caller must already have
            // URL-encoded it. The string[] is passed as the params object[] through array
            // covariance, so {0} receives postData.
            string text2 = string.Format("/cgi-bin/setdata?{0}", new string[]
            {
                postData
            });
            // The HTTP status code and response text are discarded. Only the code returned by
            // HttpGet decides the result.
            int num2 = protocolHttp.HttpGet(text2, out num, out text, isHttps);
            result = protocolHttp.IsSuccess(num2);
            return result;
        }

        public static bool SendAiEncoderAdamData(IPAddress ipAddr, int httpPortNo, string userName, string password, bool isHttps, string postData, string installId, ref string strHttpRes)
        {
            bool result = true;
            int statusCode = -1;
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
            // The payload is encoded with Encoding.Default, the system's ANSI code page, then
            // Base64-encoded. Unlike SendAiOnsiteAdamData, the Base64 text is not URL-encoded, so
            // '+', '/' and '=' go into the form body as they are.
            string text = Convert.ToBase64String(Encoding.Default.GetBytes(postData));
            string strParam = string.Format("methodName=sendDataToAdamApplication&installId={0}&s_appDataType=0&s_appData={1}", installId, text);
            int num = protocolHttp.HttpPost("/cgi-bin/adam.cgi", "application/x-www-form-urlencoded", strParam, ref statusCode, ref strHttpRes, isHttps);
            result = protocolHttp.IsSuccess(num);
            return result;
        }

        public static bool SendAiOnsiteAdamData(IPAddress ipAddr, int httpPortNo, string userName, string password, bool isHttps, string postData, string installId, ref string strHttpRes)
        {
            bool result = true;
            int statusCode = -1;
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
            // Same request as SendAiEncoderAdamData, except the Base64 text is URL-encoded before
            // it goes into the form body.
            string text = HttpUtility.UrlEncode(Convert.ToBase64String(Encoding.Default.GetBytes(postData)));
            string strParam = string.Format("methodName=sendDataToAdamApplication&installId={0}&s_appDataType=0&s_appData={1}", installId, text);
            int num = protocolHttp.HttpPost("/cgi-bin/adam.cgi", "application/x-www-form-urlencoded", strParam, ref statusCode, ref strHttpRes, isHttps);
            result = protocolHttp.IsSuccess(num);
            return result;
        }

        /// <summary>
        /// This wrapper and the four below it only build a fresh ProtocolHttp and pass their
        /// arguments to the matching ProtocolHttp method against /cgi-bin/adam.cgi. Status and
        /// response come back through the ref parameters.
        /// </summary>
        public static bool HttpPostAiOnsiteFile(IPAddress ipAddr, int httpPortNo, string userName, string password, bool isHttps, string installId, string fullPath, string tempName, ref int nHttpState, ref string strResponse)
        {
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
            return protocolHttp.HttpPostAiOnsiteFile("/cgi-bin/adam.cgi", installId, fullPath, isHttps, tempName, ref nHttpState, ref strResponse);
        }

        public static bool HttpPostAiOnsiteFileStartOrStop(IPAddress ipAddr, int httpPortNo, string userName, string password, bool isHttps, string installId, bool isImport, bool isStart, ref int nHttpState, ref string strResponse)
        {
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
            return protocolHttp.HttpPostAiOnsiteFileStartOrStop("/cgi-bin/adam.cgi", installId, isHttps, isImport, isStart, ref nHttpState, ref strResponse);
        }

        public static bool HttpGetAiOnsiteData(IPAddress ipAddr, int httpPortNo, string userName, string password, bool isHttps, string installId, ref int nHttpState, ref string strResponse)
        {
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
            return protocolHttp.HttpGetAiOnsiteData("/cgi-bin/adam.cgi", installId, isHttps, ref nHttpState, ref strResponse);
        }

        public static bool HttpGetAiOnsiteListModelOrAll(IPAddress ipAddr, int httpPortNo, string userName, string password, bool isHttps, string installId, ref int nHttpState, ref string strResponse)
        {
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
            return protocolHttp.HttpGetAiOnsiteListModelOrAll("/cgi-bin/adam.cgi", installId, isHttps, ref nHttpState, ref strResponse);
        }

        /// <summary>
        /// The downloaded content is returned through the stream ref parameter. Closing it is up to
        /// the caller.
        /// </summary>
        public static bool GetAiOnsiteFiles(IPAddress ipAddr, int httpPortNo, string userName, string password, bool isHttps, string installId, ref int nHttpState, string fileId, ref string strResponse, ref Stream stream)
        {
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
            return protocolHttp.GetAiOnsiteFiles(fileId, "/cgi-bin/adam.cgi", installId, isHttps, ref nHttpState, ref strResponse, ref stream);
        }

        public static int StartExtApplication(IPAddress ipAddr, int nHttpPortNo, string strUser, string strPass, string strInstId, bool bHttps)
        {
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            // The timeouts are raised to 60000 and retries are turned off. Starting an application
            // is therefore tried exactly once, and a slow reply is waited on rather than repeated.
            protocolHttp.TimeoutSend = 60000;
            protocolHttp.TimeoutRecv = 60000;
            protocolHttp.RetryCnt = 0;
            protocolHttp.RetryInterval = 0;
            DeviceCtrl deviceCtrl = new DeviceCtrl();
            int statusCode = -1;
            string empty = string.Empty;
            // installId is appended without encoding, and the response text is discarded. Only the
            // HttpPost code is mapped to one of two fixed return codes.
            int num = protocolHttp.HttpPost("/cgi-bin/adam.cgi", "application/x-www-form-urlencoded", "methodName=startApplication&installId=" + strInstId, ref statusCode, ref empty);
            return (!protocolHttp.IsSuccess(num)) ? 1836084629 : 1835036000;
        }

        public static int StopExtApplication(IPAddress ipAddr, int nHttpPortNo, string strUser, string strPass, string strInstId, bool bHttps)
        {
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            // Same single-attempt, long-timeout setup as StartExtApplication, with only the method
            // name changed to stopApplication.
            protocolHttp.TimeoutSend = 60000;
            protocolHttp.TimeoutRecv = 60000;
            protocolHttp.RetryCnt = 0;
            protocolHttp.RetryInterval = 0;
            DeviceCtrl deviceCtrl = new DeviceCtrl();
            int statusCode = -1;
            string empty = string.Empty;
            int num = protocolHttp.HttpPost("/cgi-bin/adam.cgi", "application/x-www-form-urlencoded", "methodName=stopApplication&installId=" + strInstId, ref statusCode, ref empty);
            return (!protocolHttp.IsSuccess(num)) ? 1836084629 : 1835036000;
        }

        /// <summary>
        /// Asks the device to generate a new 2048-bit key, using a fresh Randomnum from
        /// GetRandomValue. An empty token means false with no second request.
        /// </summary>
        public static bool CreateHttpsCrtKeyByHttps(IPAddress ipAddr, int httpPortNo, string userName, string password, bool isHttps)
        {
            bool result = true;
            string randomValue = DeviceCtrl.GetRandomValue(ipAddr, httpPortNo, userName, password, isHttps);
            if (string.IsNullOrEmpty(randomValue))
            {
                result = false;
            }
            else
            {
                ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
                WebResult webResult = protocolHttp.HttpGet("/cgi-bin/https_change_crt_key?rsa_length=2048&Randomnum=" + randomValue, StdProtocolCommon.ResponseTypes.String, isHttps);
                // A failed request returns false only when the status is 404. Any other failure
                // status still returns true.
                if (!protocolHttp.IsSuccess(webResult.StatusCode))
                {
                    bool flag = 404 != webResult.StatusCode;
                    result = flag;
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes the signed certificate with no token request. It follows the same rule as the
        /// key creation: only a 404 reply gives false.
        /// </summary>
        public static bool CertificateMngDeleteCa(IPAddress ipAddr, int httpPortNo, string userName, string password, bool isHttps)
        {
            bool result = true;
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
            WebResult webResult = protocolHttp.HttpGet("/cgi-bin/https_signed?mode=delete", StdProtocolCommon.ResponseTypes.String, isHttps);
            if (!protocolHttp.IsSuccess(webResult.StatusCode))
            {
                bool flag = 404 != webResult.StatusCode;
                result = flag;
            }
            return result;
        }

        /// <summary>
        /// Returns null when get_info fails. Otherwise it returns a DevSettingData with the
        /// device's identity fields and the certificate details read from the reply. The validation
        /// status comes from a second page.
        /// </summary>
        public static DevSettingData CertificateMngConfirm(TargetDeviceInfo devInfo, string camTitle, bool isHttps)
        {
            DevSettingData result = null;
            string empty = string.Empty;
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, isHttps);
            WebResult webResult = protocolHttp.HttpGet("/cgi-bin/https_signed?mode=get_info", StdProtocolCommon.ResponseTypes.String, isHttps);
            if (protocolHttp.IsSuccess(webResult.StatusCode))
            {
                result = new DevSettingData();
                result.SetItemValue(DevSettingData.DeviceProperty.IPAddress, ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()));
                result.SetItemValue(DevSettingData.DeviceProperty.RecCamCtrl_ModelName, devInfo.ModelName);
                result.SetItemValue(DevSettingData.DeviceProperty.MacAddr, ConvertMAC.ToString(devInfo.MacAddr, "-"));
                result.SetItemValue(DevSettingData.DeviceProperty.CameraTitle, camTitle);
                result.SetItemValue(DevSettingData.DeviceProperty.SerialNO, devInfo.SerialNo);
                result.SetItemValue(DevSettingData.DeviceProperty.VUVer, devInfo.Version);
                // The reply is split on '\r' only, so every line after the first keeps a leading
                // '\n'. Contains still matches, because the keys are searched anywhere in the
                // line.
                string[] array = webResult.ResponseString.Split(new char[]
                {
                    '\r'
                });
                string text = string.Empty;
                // Counts down the eight expected fields and stops scanning once all are found. A
                // field that appears twice is counted twice, so a later field may then be skipped.
                int num = 8;
                for (int i = 0; i < array.Length; i++)
                {
                    string text2 = array[i];
                    if (num <= 0)
                    {
                        break;
                    }
                    string text3 = "var giRsaLength";
                    // Each line is tested against the keys in order and matches at most one. The
                    // RSA length gets a "bit" suffix, so "2048" is stored as "2048bit".
                    if (text2.Contains(text3))
                    {
                        string value = SaCamStdafx2.ParseHTMLByValue(text2, text3);
                        result.SetItemValue(DevSettingData.DeviceProperty.HttpsCrtKeyStrc, value + "bit");
                        num--;
                    }
                    else
                    {
                        text3 = "var gsCrtKeyTime";
                        if (text2.Contains(text3))
                        {
                            string value2 = SaCamStdafx2.ParseHTMLByValue(text2, text3);
                            result.SetItemValue(DevSettingData.DeviceProperty.HttpsCrtKeyTime, value2);
                            num--;
                        }
                        else
                        {
                            text3 = "var gsCommonName";
                            if (text2.Contains(text3))
                            {
                                string value3 = SaCamStdafx2.ParseHTMLByValue(text2, text3);
                                result.SetItemValue(DevSettingData.DeviceProperty.HttpsDomain, value3);
                                num--;
                            }
                            else
                            {
                                text3 = "var gsCountry";
                                if (text2.Contains(text3))
                                {
                                    string value4 = SaCamStdafx2.ParseHTMLByValue(text2, text3);
                                    result.SetItemValue(DevSettingData.DeviceProperty.HttpsCountry, value4);
                                    num--;
                                }
                                else
                                {
                                    text3 = "var gsState";
                                    if (text2.Contains(text3))
                                    {
                                        string value5 = SaCamStdafx2.ParseHTMLByValue(text2, text3);
                                        result.SetItemValue(DevSettingData.DeviceProperty.HttpsStateProv, value5);
                                        num--;
                                    }
                                    else
                                    {
                                        text3 = "var gsLocality";
                                        if (text2.Contains(text3))
                                        {
                                            string value6 = SaCamStdafx2.ParseHTMLByValue(text2, text3);
                                            result.SetItemValue(DevSettingData.DeviceProperty.HttpsLocality, value6);
                                            num--;
                                        }
                                        else
                                        {
                                            text3 = "var gsOrganization";
                                            if (text2.Contains(text3))
                                            {
                                                string value7 = SaCamStdafx2.ParseHTMLByValue(text2, text3);
                                                result.SetItemValue(DevSettingData.DeviceProperty.HttpsOrganization, value7);
                                                num--;
                                            }
                                            else
                                            {
                                                text3 = "var gsOrganUnit";
                                                if (text2.Contains(text3))
                                                {
                                                    string value8 = SaCamStdafx2.ParseHTMLByValue(text2, text3);
                                                    result.SetItemValue(DevSettingData.DeviceProperty.HttpsOrganUnit, value8);
                                                    num--;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The validation status comes from a separate page. If that request fails,
                // HttpsValidation stays unset, but the partly filled result is still returned.
                webResult = protocolHttp.HttpGet("/admin/setup_https.html", StdProtocolCommon.ResponseTypes.String, isHttps);
                if (protocolHttp.IsSuccess(webResult.StatusCode))
                {
                    string[] array2 = webResult.ResponseString.Split(new char[]
                    {
                        '\r'
                    });
                    for (int j = 0; j < array2.Length; j++)
                    {
                        string text2 = array2[j];
                        string text3 = "var iCaSigne";
                        string text4 = SaCamStdafx2.ParseHTMLByValue(text2, text3);
                        // Only the first line containing the key is used. The trimmed value "2"
                        // selects one wording, "0" or "1" another, and any other value a third.
                        if (text2.Contains(text3))
                        {
                            text4 = text4.Trim();
                            if (text4.Equals("2"))
                            {
                                text = SharedInstance.Wording.GetWord(13130062);
                            }
                            else if (text4.Equals("0") || text4.Equals("1"))
                            {
                                text = SharedInstance.Wording.GetWord(13130063);
                            }
                            else
                            {
                                text = SharedInstance.Wording.GetWord(13130064);
                            }
                            result.SetItemValue(DevSettingData.DeviceProperty.HttpsValidation, text);
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Needs a fresh token from GetRandomValue and returns false without posting when none
        /// comes back. postValue is appended directly after the token, so it must start with
        /// '&amp;' and already be form-encoded.
        /// </summary>
        public static bool CertificateMngSetHttps(IPAddress ipAddr, int httpPortNo, string userName, string password, bool isHttps, string postValue)
        {
            string randomValue = DeviceCtrl.GetRandomValue(ipAddr, httpPortNo, userName, password, isHttps);
            if (string.IsNullOrEmpty(randomValue))
            {
                return false;
            }
            int num = -1;
            string empty = string.Empty;
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
            // Returns true for any HttpPost result except 404.
            return 404 != protocolHttp.HttpPost("/cgi-bin/set_https", "application/x-www-form-urlencoded", "Language=1&Randomnum=" + randomValue + postValue, ref num, ref empty, isHttps);
        }

        /// <summary>
        /// Fetches the one-time value the setting CGIs expect as Randomnum. Only a 404 status gives
        /// an empty string. Other failures still fall through and use whatever response text came
        /// back.
        /// </summary>
        public static string GetRandomValue(IPAddress ipAddr, int httpPortNo, string userName, string password, bool isHttps)
        {
            string result = string.Empty;
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
            WebResult webResult = protocolHttp.HttpGet("/cgi-bin/get_randomnum", StdProtocolCommon.ResponseTypes.String, isHttps);
            if (!protocolHttp.IsSuccess(webResult.StatusCode) && 404 == webResult.StatusCode)
            {
                return result;
            }
            result = webResult.ResponseString;
            // If the reply contains '=', the text between the first and second '=' is taken.
            // "Randomnum=abc123" yields "abc123" and "a=b=c" yields "b". A reply with no '=' is
            // returned whole.
            if (!string.IsNullOrEmpty(result) && result.Contains("="))
            {
                char[] separator = new char[]
                {
                    '='
                };
                result = result.Split(separator)[1];
            }
            return result;
        }

        /// <summary>
        /// Returns true only when a successful reply has a line that, after removing spaces and
        /// lowercasing, contains "istate=2". For example, "var iState = 2;" becomes "varistate=2;"
        /// and matches. Every failure status, 404 or not, gives false.
        /// </summary>
        public static bool ConfirmationCrtKeyByHttps(IPAddress ipAddr, int httpPortNo, string userName, string password, bool isHttps)
        {
            bool result = false;
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
            WebResult webResult = protocolHttp.HttpGet("/cgi-bin/renewal?cgi_name=key_create", StdProtocolCommon.ResponseTypes.String, isHttps);
            if (protocolHttp.IsSuccess(webResult.StatusCode))
            {
                string[] array = webResult.ResponseString.Split(new char[]
                {
                    '\r'
                });
                for (int i = 0; i < array.Length; i++)
                {
                    string text = array[i];
                    string text2 = Regex.Replace(text, " ", "").ToLower();
                    if (text2.Contains("istate=2"))
                    {
                        result = true;
                        break;
                    }
                }
            }
            else if (404 == webResult.StatusCode)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Same token-then-post sequence as CertificateMngSetHttps, sent to the signed-certificate
        /// creation CGI. Any HttpPost result other than 404 gives true.
        /// </summary>
        public static bool CreateCaProcessByHttps(IPAddress ipAddr, int httpPortNo, string userName, string password, bool isHttps, string postValue)
        {
            string randomValue = DeviceCtrl.GetRandomValue(ipAddr, httpPortNo, userName, password, isHttps);
            if (string.IsNullOrEmpty(randomValue))
            {
                return false;
            }
            int num = -1;
            string empty = string.Empty;
            ProtocolHttp protocolHttp = DeviceCtrl.CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
            return 404 != protocolHttp.HttpPost("/cgi-bin/https_creat_signed", "application/x-www-form-urlencoded", "Language=1&Randomnum=" + randomValue + postValue, ref num, ref empty, isHttps);
        }
    }
}
