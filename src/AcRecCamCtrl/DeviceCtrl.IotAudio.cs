/*
 * Reads and writes message-audio and edge-application data on a camera, either by parsing a
 * capability text or by sending HTTP(S) requests to its CGI endpoints. Each HTTP method builds its
 * own ProtocolHttp through CreateHttpCtrl and sets the HTTPS host from the IP bytes when bHttps is
 * true. It then fixes 60000 ms send and receive timeouts and a retry count, posts or gets, and
 * folds a failing result into an int code. Results are stored on a DevSettingData through
 * SetItemValue. GetCameraEdgeContainer chains the application list, extension name, extension
 * status and registration-key calls in that order and throws AdminConsoleException on the first
 * failure, while callers judge codes by their upper 16 bits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Web.Script.Serialization;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using DevSettingData = Lorvolin.Bus.AdminConsole.AcSettingCtrl.DevSettingData;
using JavaScriptSerializer = System.Web.Script.Serialization.JavaScriptSerializer;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
        /// <summary>
        /// Parses three keys out of the capability text and reports support through the caller's
        /// pointer and SetItemValue. The support flag is stored first, so an unsupported device
        /// still gets SUPPORT_UPLOAD_MSGAUDIO set to false, and the method returns the same
        /// 327685000 as a full success. Only the exact value "yes" counts as supported. A size such
        /// as "65536" is stored as 65536, while a non-integer size returns 460592012 after the flag
        /// is written but before type and size are.
        /// </summary>
        public static unsafe int SetCapabilityInfo(string capability, DevSettingData camera, bool* supported)
        {
            *supported = false;
            string keyAudioSupport = "video_server.audiofile.supported";
            string keyAudioType = "video_server.audiofile.type";
            string keyAudioData = "video_server.audiofile.data";
            DeviceCtrl _DeviceCustomControl = new DeviceCtrl();

            string value = _DeviceCustomControl.GetKeywordString(keyAudioSupport, capability, true);
            *supported = value == "yes";
            //音声ファイル登録対応可否
            camera.SetItemValue(DevSettingData.DeviceProperty.SUPPORT_UPLOAD_MSGAUDIO, *supported);
            if (*supported == false)
            {
                return 327685000;
            }
            //音源の種類
            string type = _DeviceCustomControl.GetKeywordString(keyAudioType, capability, true);
            //音源ファイルの最大容量
            string dataStr = _DeviceCustomControl.GetKeywordString(keyAudioData, capability, true);
            int data;
            if (!int.TryParse(dataStr, out data))
            {
                return 460592012;
            }
            //音源の種類
            camera.SetItemValue(DevSettingData.DeviceProperty.MSGAUDIO_TYPE, type);
            //音源ファイルの最大容量
            camera.SetItemValue(DevSettingData.DeviceProperty.MSGAUDIO_BYTESIZE, data);

            return 327685000;
        }

        /// <summary>
        /// 録音ファイルの指定箇所を削除
        /// </summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <param name="nHttpPortNo">対象カメラのHTTPポート番号</param>
        /// <param name="strUser">対象カメラのアカウント</param>
        /// <param name="strPass">対象カメラのパスワード</param>
        /// <param name="bHttps">HTTPS通信かどうかを判定します。trueならHTTPS</param>
        /// <param name="no">削除する番地</param>
        /// <returns>エラーコード</returns>
        public static int DeleteAudioByNo(IPAddress ipAddr, int nHttpPortNo, string strUser, string strPass, [MarshalAs(UnmanagedType.U1)] bool bHttps, int no)
        {
            bool https = true;
            ProtocolHttp _ProtocolCtrl;
            int ret;
            string strPostData;
            string strResponce = null;

            // Each request gets a fresh ProtocolHttp, so the timeout and retry settings below
            // affect only this call. The HTTPS host is set only when bHttps is true; the HTTP path
            // uses the object as CreateHttpCtrl returned it.
            _ProtocolCtrl = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            if (bHttps == https)
            {
                _ProtocolCtrl.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes()); // SSLの時
            }
            _ProtocolCtrl.TimeoutSend = 60000; // 60秒で設定
            _ProtocolCtrl.TimeoutRecv = 60000; // 60秒で設定
            _ProtocolCtrl.RetryCnt = 0; // 0回で設定
            _ProtocolCtrl.RetryInterval = 0; // すぐにリトライする

            DeviceCtrl _DeviceCustomControl = new DeviceCtrl();

            // - response部分をMAXのサイズで取得しておく
            int outputSize = -1;

            strResponce = string.Empty;    // 応答文から記載

            // The slot number is sent as a plain "data=<no>" body, so no 3 posts "data=3". The
            // response text is received but not inspected, and IsSuccess alone decides the
            // outcome.
            strPostData = string.Format("data={0}", no);
            ret = _ProtocolCtrl.HttpPost("/cgi-bin/del_audiofile", "text/plain", strPostData, ref outputSize, ref strResponce);
            if (!_ProtocolCtrl.IsSuccess(ret))
            { // 通信エラー
                // A failing status is ORed with 589955072, which is 9002 << 16, so the transport
                // code's lower 16 bits are kept while those upper bits are added.
                return ret | 589955072;
            }

            return 327685000;
        }

        /// <summary>
        /// 録音ファイルアップロード
        /// </summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <param name="nHttpPortNo">対象カメラのHTTPポート番号</param>
        /// <param name="strUser">対象カメラのアカウント</param>
        /// <param name="strPass">対象カメラのパスワード</param>
        /// <param name="bHttps">HTTPS通信かどうかを判定します。trueならHTTPS</param>
        /// <param name="no">登録する番地</param>
        /// <param name="filePath">録音ファイルへのパス</param>
        /// <returns>エラーコード</returns>
        public static int UploadAudioFile(IPAddress ipAddr, int nHttpPortNo, string strUser, string strPass, [MarshalAs(UnmanagedType.U1)] bool bHttps, int no, string filePath)
        {
            bool https = true;
            ProtocolHttp _ProtocolCtrl;
            int ret;
            List<HttpContent> contents;
            int length;
            string data;
            int outputSize = -1;
            string strResponce = null;

            _ProtocolCtrl = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            if (bHttps == https)
            {
                _ProtocolCtrl.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes()); // SSLの時
            }
            // ファイル送信は時間がかかるので多めにタイムアウト値を設定する
            _ProtocolCtrl.TimeoutSend = 60000; // 60秒で設定
            _ProtocolCtrl.TimeoutRecv = 60000; // 60秒で設定
            _ProtocolCtrl.RetryCnt = 0; // 0回で設定
            _ProtocolCtrl.RetryInterval = 0; // すぐにリトライする

            DeviceCtrl _DeviceCustomControl = new DeviceCtrl();

            outputSize = -1;
            strResponce = string.Empty;    // 応答文から記載

            // 擬似乱数シード取得
            string randomNum = GetRandomValue(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            // The upload needs a seed from GetRandomValue first. A null or empty seed stops the
            // method before any field is built or the file is sent, returning 589960073.
            if (string.IsNullOrEmpty(randomNum))
            {
                return 589960073;
            }

            //---------------------------------------
            // ファイル送信情報生成
            //---------------------------------------
            contents = new List<HttpContent>();

            // HTTP送信パラメータ - filename
            contents.Add(new HttpContent(
                   ProtocolHttp.ContentType.STRING
                  , "filename"
                  , System.IO.Path.GetFileName(filePath)
                  , ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES));

            // HTTP送信パラメータ - data
            length = no;
            // The "data" field carries the slot number from no, copied through length and sent as
            // decimal text. Like the other hidden fields it is tagged CRYPT_ONEWAY_MD5, while only
            // the filename is tagged CRYPT_TWOWAY_3DES.
            contents.Add(new HttpContent(
                   ProtocolHttp.ContentType.STRING
                  , "data"
                  , length.ToString()
                  , ProtocolHttp.EncryptType.CRYPT_ONEWAY_MD5));

            // HTTP送信パラメータ - checksum
            data = CalculateByteSumByFile(filePath).ToString();
            // The checksum string comes from CalculateByteSumByFile over the same filePath that is
            // streamed in the post below, so the file must stay unchanged between this call and
            // the upload.
            contents.Add(new HttpContent(
                   ProtocolHttp.ContentType.STRING
                  , "checksum"
                  , data
                  , ProtocolHttp.EncryptType.CRYPT_ONEWAY_MD5));

            // HTTP送信パラメータ - agreement
            contents.Add(new HttpContent(
                   ProtocolHttp.ContentType.STRING
                  , "agreement"
                  , 1
                  , ProtocolHttp.EncryptType.CRYPT_ONEWAY_MD5));

            // HTTP送信パラメータ - Randomnum
            contents.Add(new HttpContent(
                   ProtocolHttp.ContentType.STRING
                  , "Randomnum"
                  , randomNum
                  , ProtocolHttp.EncryptType.CRYPT_ONEWAY_MD5));

            // The five fields and the file body go out as one multipart/form-data request encoded
            // in UTF-8, in the order they were added to the read-only collection.
            ret = _ProtocolCtrl.HttpPostFileDirect("/cgi-bin/upload_audiofile",
                new ReadOnlyCollection<HttpContent>(contents), filePath,
                ref outputSize, ref strResponce, false, ProtocolHttp.PostType.MULTIPART_FORMDATA, Encoding.UTF8);
            if (!_ProtocolCtrl.IsSuccess(ret))
            {
                return ret | 589955072;
            }

            return 327685000;
        }

        /// <summary>
        /// 録音ファイルの名前とコメントを設定
        /// </summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <param name="nHttpPortNo">対象カメラのHTTPポート番号</param>
        /// <param name="strUser">対象カメラのアカウント</param>
        /// <param name="strPass">対象カメラのパスワード</param>
        /// <param name="bHttps">HTTPS通信かどうかを判定します。trueならHTTPS</param>
        /// <param name="no">対象の番地</param>
        /// <param name="name">音声名</param>
        /// <param name="comment">コメント</param>
        /// <returns>エラーコード</returns>
        public static int SetAudioFile(IPAddress ipAddr, int nHttpPortNo, string strUser, string strPass, [MarshalAs(UnmanagedType.U1)] bool bHttps, int no, string name, string comment)
        {
            bool https = true;
            ProtocolHttp _ProtocolCtrl;
            int ret;
            string strPostData;
            string strResponce = null;

            _ProtocolCtrl = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            if (bHttps == https)
            {
                _ProtocolCtrl.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes()); // SSLの時
            }
            _ProtocolCtrl.TimeoutSend = 60000; // 60秒で設定
            _ProtocolCtrl.TimeoutRecv = 60000; // 60秒で設定
            // Unlike the delete, upload and IoT requests, this one is retried up to three times
            // with no wait between tries.
            _ProtocolCtrl.RetryCnt = 3; // 3回で設定
            _ProtocolCtrl.RetryInterval = 0; // すぐにリトライする

            DeviceCtrl _DeviceCustomControl = new DeviceCtrl();

            // - response部分をMAXのサイズで取得しておく
            int outputSize = -1;

            strResponce = string.Empty;    // 応答文から記載
            // Both field names are suffixed with the slot number, so no 2, name "Door" and comment
            // "Front" post "name2=Door&comment2=Front"; name and comment are inserted as given.
            strPostData = string.Format("name{0}={1}&comment{0}={2}", no, name, comment);
            ret = _ProtocolCtrl.HttpPost("/cgi-bin/set_audiofile", "text/plain", strPostData, ref outputSize, ref strResponce);
            if (!_ProtocolCtrl.IsSuccess(ret))
            { // 通信エラー
                return ret | 589955072;
            }

            return 327685000;
        }

        /// <summary>
        /// Lets camera work out Docker-extension support by handing it the two-string
        /// GetKeywordString overload of a new DeviceCtrl. Nothing is sent to the device, and the
        /// result is always 13107200, which is 200 &lt;&lt; 16.
        /// </summary>
        public static int GetIsSupportExtDocker(TargetDeviceInfo devInfo, DevSettingData camera)
        {
            Func<string, string, string> _GetKeywordFunc = new DeviceCtrl().GetKeywordString;
            camera.UpdateIsSupportExtDocker(_GetKeywordFunc);

            return 13107200;
        }

        /// <summary>
        /// Refreshes edge-container support. Only when it reads as on does it load the application
        /// list, extension name, extension status and registration keys in that order, throwing
        /// AdminConsoleException built from 28035 and the failing call's detail at the first
        /// failure. When support is off, extVersion and extStatus stay empty strings.
        /// UpdateEdgeContainer is called with them either way.
        /// </summary>
        public static int GetCameraEdgeContainer(TargetDeviceInfo devInfo, DevSettingData camera)
        {
            int retStatus;
            int retApplication;
            string extVersion     = null;
            string extStatus      = null;
            extVersion = null;
            extStatus = null;
            Func<string, string, string> _GetKeywordFunc = new DeviceCtrl().GetKeywordString;
            camera.UpdateIsSupportEdgeContainer(_GetKeywordFunc);

            extVersion = string.Empty;
            extStatus = string.Empty;

            if (camera.IsSupportEdgeContainerEqualsOn())
            {
                retApplication = GetIotApplicationList(camera, devInfo);
                // The application list passes when the upper 16 bits of its code are in the
                // accepted set. Its success value 1835036000 has 28000 there and passes, while its
                // mapped HTTP errors and parse failures have 28035 there and throw.
                var iResult = (retApplication >> 16) & 0xFFFF;
                if ((iResult != 5000) && 
                    (iResult != 200) &&
                    (iResult != 3000) &&
                    (iResult != 13000) &&
                    (iResult != 18000) &&
                    (iResult != 19000) &&
                    (iResult != 25000) &&
                    (iResult != 28000))
                {
                    throw new AdminConsoleException(MakeDllRetCode(28035, GetDllErrDetail(retApplication)));
                }
                // エクステンションバージョン取得
                retStatus = GetIotExtName(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, ref extVersion, devInfo.Https);
                if (!IsSuccess(retStatus))
                {
                    throw new AdminConsoleException(MakeDllRetCode(28035, GetDllErrDetail(retStatus)));
                }

                // enable,disable取得
                retStatus = GetIotExtStatus(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, ref extStatus, devInfo.Https);
                if (!IsSuccess(retStatus))
                {
                    throw new AdminConsoleException(MakeDllRetCode(28035, GetDllErrDetail(retStatus)));
                }
                // camera goes by ref, so any instance IotGetRegistrationKeyList assigns is the one
                // UpdateEdgeContainer updates next.
                retApplication = IotGetRegistrationKeyList(devInfo, ref camera);

                if (!IsSuccess(retApplication))
                {
                    throw new AdminConsoleException(MakeDllRetCode(28035, GetDllErrDetail(retApplication)));
                }
            }
            // EdgeContainer対応サポートの有無の情報は、機種判定を行った後でないと取得できないために、ここで取得する
            camera.UpdateEdgeContainer(extVersion, extStatus);

            return 13107200;
        }

        /// <summary>
        /// エクステンションのアプリケーションの名前を取得
        /// </summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <param name="nHttpPortNo">対象カメラのHTTPポート番号</param>
        /// <param name="strUser">対象カメラのアカウント</param>
        /// <param name="strPass">対象カメラのパスワード</param>
        /// <param name="strExtName">エクステンション名</param>
        /// <param name="bHttps">HTTPS通信かどうかを判定します。trueならHTTPS</param>
        /// <returns>エラーコード</returns>
        public static int GetIotExtName(IPAddress ipAddr, int nHttpPortNo, string strUser, string strPass, ref string strExtName, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            bool https = true;
            ProtocolHttp _ProtocolCtrl;
            int responsecode;
            string strResponce;
            int retErrCode, outputSize;
            string strErrResponce = null;

            _ProtocolCtrl = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            if (bHttps == https)
            {
                _ProtocolCtrl.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes()); // SSLの時
            }
            _ProtocolCtrl.TimeoutSend = 60000; // 60秒で設定
            _ProtocolCtrl.TimeoutRecv = 60000; // 60秒で設定
            _ProtocolCtrl.RetryCnt = 0; // 0回で設定
            _ProtocolCtrl.RetryInterval = 0; // すぐにリトライする

             DeviceCtrl _DeviceCustomControl = new DeviceCtrl();

            // - response部分をMAXのサイズで取得しておく
            outputSize = -1;

            string strResult;   // 応答文をチェックする
            strResponce = null;
            // The component info is fetched with a GET to cadam.cgi. On success the name is
            // whatever get_Item finds after the "versionText" key, with no further check.
            responsecode = _ProtocolCtrl.HttpGet("/cgi-bin/cadam.cgi?methodName=getIoTComponentInfo", out outputSize, out strResponce, bHttps);
            if (!_ProtocolCtrl.IsSuccess(responsecode))
            { 
                // - Http応答のエラーデータを取得
                strErrResponce = _ProtocolCtrl.ErrResponce;
                // - エラーデータから"faultCode"の要素を取得
                strErrResponce = get_Item(strErrResponce, "\"faultCode\":");

                //ダイジェスト認証に失敗した場合
                strExtName = String.Empty;
                // Only the lower 16 bits hold the HTTP status tested here. A 401 returns
                // 1837306806. A 409 whose error-body faultCode equals "32" sets the name to word
                // 13600014 and returns the success value 13107200. Every other failure returns
                // 1837329829 with an empty name.
                retErrCode = responsecode & 0xFFFF;
                if (retErrCode == 401)
                {
                    // 認証エラーだじぇ
                    retErrCode = 1837306806;

                }//カメラ側のfaultCodeが32の場合
                else if (retErrCode == 409 && strErrResponce == "32")
                {
                    strExtName = SharedInstance.Wording.GetWord(13600014);
                    retErrCode = 13107200;
                }
                //それ以外の場合
                else
                {
                    retErrCode = 1837329829;
                }
                return retErrCode;
            }

            strResult = get_Item(strResponce, "\"versionText\":\"");
            strExtName = strResult;
            return 13107200;
        }

        /// <summary>
        /// エクステンションのアプリケーションのステータスを取得する
        /// </summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <param name="nHttpPortNo">対象カメラのHTTPポート番号</param>
        /// <param name="strUser">対象カメラのアカウント</param>
        /// <param name="strPass">対象カメラのパスワード</param>
        /// <param name="strExtStatus">取得したステータスを格納する</param>
        /// <param name="bHttps">HTTPS通信かどうかを判定します。trueならHTTPS</param>
        /// <returns>エラーコード</returns>
        public static int GetIotExtStatus(IPAddress ipAddr, int nHttpPortNo, string strUser, string strPass, ref string strExtStatus, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            bool https = true;
            ProtocolHttp _ProtocolCtrl;
            int responsecode, outputSize, retStatus;
            string strResponce;
            string strErrResponce = null;

            _ProtocolCtrl = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            if (bHttps == https)
            {
                _ProtocolCtrl.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes()); // SSLの時
            }
            _ProtocolCtrl.TimeoutSend = 60000; // 60秒で設定
            _ProtocolCtrl.TimeoutRecv = 60000; // 60秒で設定
            _ProtocolCtrl.RetryCnt = 0; // 0回で設定
            _ProtocolCtrl.RetryInterval = 0; // すぐにリトライする

            DeviceCtrl _DeviceCustomControl = new DeviceCtrl();

            // - response部分をMAXのサイズで取得しておく
            outputSize = -1;

            string strResult;
            strResponce = null;
            responsecode = _ProtocolCtrl.HttpGet("/cgi-bin/cadam.cgi?methodName=getIoTComponentStatus", out outputSize, out strResponce, bHttps);

            // A failed status request is not passed on: the status becomes "0" and the same
            // 13107200 as a success is returned.
            if (!_ProtocolCtrl.IsSuccess(responsecode))
            {
                // - Http応答のエラーデータを取得
                strErrResponce = _ProtocolCtrl.ErrResponce;
                // - エラーデータから"faultCode"の要素を取得
                strErrResponce = get_Item(strErrResponce, "\"faultCode\":");

                retStatus = 0;
                strExtStatus = retStatus.ToString();

                return 13107200;
            }
            // On success the status is the get_Item value after the "status": key. Unlike the name
            // lookup, this key ends at the colon rather than at an opening quote.
            strResult = get_Item(strResponce, "\"status\":");
            strExtStatus = strResult;
            return 13107200;
        }

        /// <summary>
        /// EdgeContainerアプリケーションリストを取得
        /// </summary>
        /// <param name="camera">中身を増やすカメラ</param>
        /// <param name="devInfo">対象カメラのIPアドレス,ポート番号,ユーザ名,パスワード,カメラ機種が入っている</param>
        /// <returns>エラーコード</returns>
        public static int GetIotApplicationList(DevSettingData camera, TargetDeviceInfo devInfo)
        {
            int ret;
            CadamAppListDetailData appInfo;
            ExtensionAppInfo[] appInfos;
            int ii;
            ProtocolHttp _ProtocolCtrl;
            ExtensionAppInfo updateAppInfo;
            int retErrorResponce;
            string strPostData;
            string strResponce = null;
            object operand = null;
            List<CadamAppListDetailData> appList;
            CadamAppListData getAppData;
            string strErrResponce = null;

            strResponce = null;
            // No HTTPS host is set here, and the list is requested with a form-encoded POST body
            // rather than a GET.
            _ProtocolCtrl = CreateHttpCtrl(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, devInfo.Https);

            _ProtocolCtrl.TimeoutSend = 60000; // 60秒で設定
            _ProtocolCtrl.TimeoutRecv = 60000; // 60秒で設定
            _ProtocolCtrl.RetryCnt = 0; // 0回で設定
            _ProtocolCtrl.RetryInterval = 0; // すぐにリトライする

             DeviceCtrl _DeviceCustomControl = new DeviceCtrl();

            // - response部分をMAXのサイズで取得しておく
            int outputSize = -1;

            strResponce = string.Empty;    // 応答文から記載
            strPostData = "methodName=getApplicationList";

            ret = _ProtocolCtrl.HttpPost("/cgi-bin/cadam.cgi", "application/x-www-form-urlencoded",
                strPostData, ref outputSize, ref strResponce);
            if (!_ProtocolCtrl.IsSuccess(ret))
            {
                //-----------------------
                // IoTエラーチェック
                //-----------------------
                retErrorResponce = 0;
                // - httpエラーメッセージ<Header x-lorvolin-fault:データ>抽出

                // - エラーデータを取得
                strErrResponce = _ProtocolCtrl.ErrResponce;
                // - エラーデータから"faultCode"の要素を取得
                strErrResponce = get_Item(strErrResponce, "\"faultCode\":");

                //失敗によってerror codeを変更する
                var iErrorHttpCode = ret & 0xFFFF;
                // Maps the HTTP status in the lower 16 bits to a result. A 409 with faultCode "32"
                // maps to 13107200. 401, other 409s, 500 and every other status map to codes whose
                // upper half is 28035.
                switch (iErrorHttpCode)
                {
                    case 401:
                        retErrorResponce = 1837329764;
                        break;
                    case 409:
                        if (strErrResponce == "32")
                        {
                            retErrorResponce = 13107200;
                            break;
                        }
                        retErrorResponce = 1837329782;                        
                        break;
                    case 500:
                        retErrorResponce = 1837329782;
                        // For 500 the faultCode is read from strResponce, the normal response
                        // text, using a key that includes the opening quote; the 409 path reads
                        // ErrResponce instead. Fault codes "14", "15", "16" and "18" each pick
                        // their own code, and any other value keeps 1837329782.
                        string strFaultCode = get_Item(strResponce, "\"faultCode\":\"");
                        if (string.IsNullOrEmpty(strFaultCode))
                        {
                            break;
                        }
                        if (strFaultCode == "14")
                        {
                            retErrorResponce = 1837306835;
                            break;
                        }
                        if (strFaultCode == "15")
                        {
                            retErrorResponce = 1837306836;
                            break;
                        }
                        if (strFaultCode == "16")
                        {
                            retErrorResponce = 1837306837;
                            break;
                        }
                        if (strFaultCode == "18")
                        {
                            retErrorResponce = 1837306839;
                            break;
                        }
                        break;
                    default:
                        // Every remaining status, whether 4xx, 5xx or outside both, ends in
                        // 1837329782; the inner labels do not change the result.
                        int iErrorCode = iErrorHttpCode / 100;
                        switch (iErrorCode)
                        {
                            case 4: // 4xx
                            case 5: // 5xx
                            default:
                                retErrorResponce = 1837329782;
                                break;
                        }
                        break;
                }

                // Applies the same accepted-set test the callers use. Only 13107200 (200 << 16) is
                // in the set, so only a 409 with faultCode "32" falls through to parse
                // strResponce; every other failure returns here.
                var iResult = (retErrorResponce >> 16) & 0xFFFF;
                if ((iResult != 5000) &&
                    (iResult != 200) &&
                    (iResult != 3000) &&
                    (iResult != 13000) &&
                    (iResult != 18000) &&
                    (iResult != 19000) &&
                    (iResult != 25000) &&
                    (iResult != 28000))
                {
                    return retErrorResponce;    ///////////// exit
                }
            }

            // JSONを解析する
            var serializer = new JavaScriptSerializer();
            // Raises the length limit to Int32.MaxValue so a long application list does not exceed
            // the serializer's default maximum.
            serializer.MaxJsonLength = Int32.MaxValue;
            getAppData = serializer.Deserialize<CadamAppListData>(strResponce);

            if ((getAppData != null) && (getAppData.AppList != null))
            {
                operand = new object();
                // The stored EXTENSION_APPLICATIONS array is what gets updated. A null result
                // returns 1837329777 and leaves the camera unchanged.
                camera.GetItemValue(DevSettingData.DeviceProperty.StationIotExtSetting, ref operand);
                if (null == operand)
                {
                    return 1837329777;       ///////////// exit
                }

                appInfos = (ExtensionAppInfo[])operand;
                appList = getAppData.AppList;
                // Each list entry updates at most one stored entry. Entries lacking FuncId or
                // AppInfo are skipped, and so are entries whose FuncId matches nothing in
                // appInfos, so the stored array's length and members never change.
                for (int i = 0; i < appList.Count; ++i)
                {
                    appInfo = appList[i];
                    //機能ID
                    if ((appInfo == null) || String.IsNullOrEmpty(appInfo.FuncId) || (appInfo.AppInfo == null))
                    {
                        continue; // アプリケーション情報を取得できない
                    }

                    // 先頭の"0"を除去します。
                    char[] del = { '0' };
                    // FuncId arrives as hexadecimal text and is rewritten in decimal before
                    // matching. For example, "00A1" trims to "A1", parses to 161 and becomes
                    // "161".
                    int hexInt = Convert.ToInt32(appInfo.FuncId.TrimStart(del).PadLeft(1, '0'), 16);

                    // 16進数で保持していた「機能ID」を10進数で保持する形に直します。
                    appInfo.FuncId = hexInt.ToString();

                    //機能ID検索
                    updateAppInfo = null;
                    for (ii = 0; ii < appInfos.Length; ++ii)
                    {
                        // Matching is an exact string comparison and the first hit wins, so a
                        // stored ID is found only if it is decimal text with no leading zeros.
                        if (appInfos[ii].FuncId.Equals(appInfo.FuncId))
                        {
                            updateAppInfo = appInfos[ii];
                            break;
                        }
                    }
                    //未登録
                    if (updateAppInfo == null)
                    {
                        continue;
                    }
                    //更新
                    CadamAppInfoDetailData appData = appInfo.AppInfo;
                    updateAppInfo.FuncId                = appInfo.FuncId;
                    //カメラから取得した内容で書き換え
                    updateAppInfo.InstallId             = appData.InstallId;
                    updateAppInfo.AplVersion            = appData.Version;
                    // RemainTrialTime is converted with Int32.Parse, so the camera's value must be
                    // integer text.
                    updateAppInfo.RemainTraialTime = Int32.Parse(appData.RemainTrialTime);
                }

                // When _isUserInfo is true, MakeUserAppInfo runs on every stored entry, matched or
                // not, receiving each array element by ref together with 1 before the array is
                // written back.
                if (_isUserInfo == true)
                {
                    for (var i = 0; i < appInfos.Length; i++)
                    {
                        //機能ID検索して各ユーザ情報をセットする
                        MakeUserAppInfo(devInfo, ref appInfos[i], 1);
                    }
                }

                // ExtensionAppInfo配列を更新する
                camera.SetItemValue(DevSettingData.DeviceProperty.StationIotExtSetting, appInfos);

                // Success returns 1835036000, which is (28000 << 16) | 28000. A response that
                // deserializes to null or has no AppList returns 1837329762 instead.
                return 1835036000;///////////// exit
            }
            return 1837329762;
        }

        /// <summary>
        /// IoTアプリ情報取得
        /// </summary>
        /// <param name="camera">カメラ</param>
        /// <param name="devInfo">対象カメラのIPアドレス,ポート番号,ユーザ名,パスワード,カメラ機種が入っている</param>
        /// <returns>エラーコード</returns>
        public static int GetIotAppInfo(DevSettingData camera, TargetDeviceInfo devInfo)
        {
            int ret;
            int ret2;
            string cameraIdDetail = null;

            DeviceCtrl _DeviceCustomControl = new DeviceCtrl();

            // Cameras without edge-container support get the success value 1835036000 at once,
            // with no request sent.
            if (false == camera.IsSupportEdgeContainerEqualsOn())
            {
                return 1835036000;
            }

            //IoTアプリケーション対応カメラの場合のみカメラ識別ID配下HTTP情報を取得する
            cameraIdDetail = string.Empty;
            // Each helper result is judged by its upper 16 bits. On failure the result is rebuilt
            // with 28035 in the upper half and the helper's lower half, so a lower half of 401
            // returns (28035 << 16) | 401.
            ret = GetCameraIdDetail(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password,
                ref cameraIdDetail, devInfo.Https, true);
            var iResult = (ret >> 16) & 0xFFFF;
            if ((iResult != 5000) &&
                (iResult != 200) &&
                (iResult != 3000) &&
                (iResult != 13000) &&
                (iResult != 18000) &&
                (iResult != 19000) &&
                (iResult != 25000) &&
                (iResult != 28000))
            {
                return (28035 << 16) | (ret & 0xFFFF);
            }

            // The ID detail is stored as raw text. cameraIdDetail is then reset and reused, so the
            // parsing below reads only GetCameraInfoDetail's output.
            camera.SetItemValue(DevSettingData.DeviceProperty.EXTENSION_CAMERA_LIST, cameraIdDetail);

            //カメラに関する情報取得
            cameraIdDetail = string.Empty;
            ret2 = GetCameraInfoDetail(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password,
                ref cameraIdDetail, devInfo.Https, true);
            var iRet2 = (ret2 >> 16) & 0xFFFF;
            if ((iRet2 != 5000) &&
                (iRet2 != 200) &&
                (iRet2 != 3000) &&
                (iRet2 != 13000) &&
                (iRet2 != 18000) &&
                (iRet2 != 19000) &&
                (iRet2 != 25000) &&
                (iRet2 != 28000))
            {
                return (28035 << 16) | (ret2 & 0xFFFF);
            }

            string strRomRemainBytes = "";
            string strRamRemainBytes = "";
            string strVersion = strRomRemainBytes;
            
            // The remaining ROM size, RAM size and version are picked out by key with get_Item.
            // When the detail text is empty, all three stay empty strings.
            if (!string.IsNullOrEmpty(cameraIdDetail))
            {
                strRomRemainBytes = get_Item(cameraIdDetail, "\"romRemainSize\":\"");
                strRamRemainBytes = get_Item(cameraIdDetail, "\"ramRemainSize\":\"");
                strVersion = get_Item(cameraIdDetail, "\"adamVersion\":\"");
            }

            // Both sizes are converted with int.TryParse and stored as int values, while the version
            // is stored as text.
            int romRemainSize;
            int ramRemainSize;
            if (!int.TryParse(strRomRemainBytes, out romRemainSize) || !int.TryParse(strRamRemainBytes, out ramRemainSize))
            {
                return 1837329762;
            }
            camera.SetItemValue(DevSettingData.DeviceProperty.EXTENSION_CAMERA_ROMREMAINSIZE,
                romRemainSize);

            camera.SetItemValue(DevSettingData.DeviceProperty.EXTENSION_CAMERA_RAMREMAINSIZE,
                  ramRemainSize);

            camera.SetItemValue(DevSettingData.DeviceProperty.EXTENSION_CAMERA_VERSION, strVersion);


            return 1835036000;
        }
    }
}
