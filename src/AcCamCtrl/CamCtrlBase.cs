/*
 * Camera controller for model number 288, built on Model207CamController, that uploads a settings
 * file to a camera and waits for the camera to come back. UploadPropertyS2 checks the file and,
 * for names holding "adamAppPref_", finds an install ID in the AIPropertyData supplied through
 * AISetProperty. It then reads the current setdata, picks an authentication mode from it and may
 * probe or raise rights through /cgi-bin/reg_user. Next it runs either the AI-VMD upload
 * (UpdateAIVMDSetdata) or the standard UpdateSetdataS2, and on the standard path resends the
 * settings it read first. UpdateAIVMDSetdata stores the camera's reply for GetAISetResult and
 * polls the device with one of two wait helpers, chosen by DeviceCtrl.ChkBoxPing.
 */
using Lorvolin.Bus.AdminConsole.AcCamCtrl;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// X1551L
    /// </summary>
    public class CamCtrlBase : Model207CamController
    {
        /// <summary>
        /// AI用パラメータ
        /// </summary>
        private AIPropertyData m_AIPropData = new AIPropertyData();

        /// <summary>
        /// カメラ機種番号
        /// </summary>
        public override int ModelNo
        {
            // Fixed model number reported by this controller, overriding the base value.
            get { return 288; }
        }

        /// <summary>
        /// AI用パラメータ
        /// </summary>
        public AIPropertyData AIPropData
        {
            get { return m_AIPropData; }
            // Replaces the whole parameter object; later uploads search the AppList of whatever
            // object is current and write their result into it.
            set { m_AIPropData = value; }
        }

        #region コンストラクタ

        public CamCtrlBase()
        {
        }

        #endregion

        /// <summary>
        /// AISetProperty
        /// </summary>
        /// <param name="aiPropData">AIPropertyData</param>
        public override void AISetProperty(AIPropertyData aiPropData)
        {
            // Same effect as the property setter; UploadPropertyS2 reads AppList from this object,
            // so it must be set before an AI preference file is uploaded or the upload is refused.
            m_AIPropData = aiPropData;
        }

        /// <summary>
        /// GetAISetResult
        /// </summary>
        /// <returns>AI設定画像更新結果</returns>
        public override string GetAISetResult()
        {
            // Holds the response text that UpdateAIVMDSetdata saved after its last successful
            // POST; before any such upload it is whatever the supplied object already contained.
            return m_AIPropData.AI_VMD_UL_Result;
        }

        /// <summary>
        /// アップデート終了完待
        /// </summary>
        protected override int WaitForEndofUpdateFirmware(IPAddress iPAddress, int httpPortNo, string userName, string password, bool bHttps)
        {
            // Waits a fixed 300000 ms (five minutes) before handing over to the base class wait.
            System.Threading.Thread.Sleep(300000);
            return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
        }

        /// <summary>
        /// リブート完了待
        /// </summary>
        /// <returns>本I/F定義のエラーコード</returns>
        protected override int WaitForReboot()
        {
            System.Threading.Thread.Sleep(120000);
            // No device check is made: after a fixed 120000 ms (two minutes) pause the success
            // code is always returned.
            return DeviceCtrl.MakeDllRetCode(5000, 5000);
        }

        /// <summary>
        /// 設定アップロード(共通PIC権限対応)
        /// </summary>
        /// <param name="iPAddr">IPアドレス</param>
        /// <param name="nHttpPortNo">HTTPポート番号</param>
        /// <param name="strUserName">ユーザーネーム</param>
        /// <param name="strPassword">パスワード</param>
        /// <param name="strExtentionFile">ファイルパス</param>
        /// <param name="modelName">機種名</param>
        /// <param name="bHttps">HTTPS通信を行うか否か(true:HTTPS通信 false:HTTP通信)</param>
        /// <returns>DLLのエラーコード</returns>
        protected override int UploadPropertyS2(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, string strExtentionFile, string modelName, bool bHttps)
        {
            //戻り値
            int nRet = 0;

            //認証方式取得用
            string strAuthType = "";

            //認証方法取得用
            string strAuthMethod = "";

            string strPostDataRes = null;
            string strPostDataResMessage = null;
            string strPostDataResLength = null;

            string strOption = null;

            // httpCtrl is only an alias for whichever login or logout instance was created last.
            ProtocolHttp httpCtrl = null;
            ProtocolHttp httpCtrlLogin = null;
            ProtocolHttp httpCtrlLogout = null;

            AdminConsoleException acoex = null;
            Exception ex = null;

            string cmd = null;

            byte[] retByte = null;

            // カメラ側にセットするユーザー名、パスワードの保存
            this.m_strAdminUserName = strUserName;
            this.m_strAdminPassword = strPassword;

            // ポート番号退避
            this.m_nHttpPortNo = nHttpPortNo;

            //ログイン／ログアウトと設定実行の部分を切る
            bool bAuthType = true;
            bool bAuthMethod = true;
            // nState starts at 2 and is lowered by the settings read below; it stays 2 only when
            // UAUTH is neither "0" nor "1" and UAUTHMTD is empty, and only then is the reg_user
            // probe sent.
            int nState = 2;
            bool bUploadSetData = false;

            //拡張子チェックを先に行う
            string extension = System.IO.Path.GetExtension(strExtentionFile);

            // The comparison ignores case, so "conf.DAT" passes, while "conf.txt" is refused
            // before any network traffic. Because this throw sits outside the try block, the
            // exception reaches the caller instead of becoming a return code.
            if (0 != string.Compare(extension, ".dat", true, System.Globalization.CultureInfo.CurrentCulture))
            {
                nRet = DeviceCtrl.MakeDllRetCode(7021, 5034);
                throw new AdminConsoleException(nRet);
            }

            //AIパラメータを設定
            bool isAIChanege = false;
            string UploadAIVMDInstallId = string.Empty;
            // File names containing "adamAppPref_" are treated as AI preference files. The text
            // between that marker and the next underscore picks the app kind; a name with no next
            // underscore is refused.
            if (-1 != strExtentionFile.IndexOf("adamAppPref_"))
            {
                // AI-VMDのexeを含んだ場合のみ、設定されているか確認した。
                string strKindExe = strExtentionFile.Substring(strExtentionFile.IndexOf("adamAppPref_") + "adamAppPref_".Length);
                int nKindEnd = strKindExe.IndexOf("_");
                if (-1 == nKindEnd)
                {
                    nRet = DeviceCtrl.MakeDllRetCode(7021, 5034);
                    throw new AdminConsoleException(nRet);
                }
                strKindExe = strKindExe.Substring(0, nKindEnd);
                // "ABC12345" has eight characters and no "X", so it is looked up as "XAE200"; a
                // kind of any other length is used unchanged.
                if (-1 == strKindExe.IndexOf("X") && 8 == strKindExe.Length)
                {
                    // Xを含まない8文字の種類はXAE200として扱う
                    strKindExe = "XAE200";
                }
                // The first entry whose kind matches wins; a matching entry with an empty install
                // ID is treated the same as no match.
                foreach (AIAppInfo AI in m_AIPropData.AppList)
                {
                    if (AI.AI_Ext_Kind == strKindExe)
                    {
                        // 設定されている種類に合致する場合だけ
                        UploadAIVMDInstallId = AI.AI_Ext_InstallID;
                        break;
                    }
                }
                if(false == string.IsNullOrEmpty(UploadAIVMDInstallId))
                {
                    isAIChanege = true;
                }
                else
                {
                    // AI系なのに、AIアプリがカメラにセットされていなければ終了
                    nRet = DeviceCtrl.MakeDllRetCode(7021, 5034);
                    // Also thrown outside the try block, so the caller gets the exception and no
                    // HTTP request has been sent.
                    throw new AdminConsoleException(nRet);
                }
            }

            // IPアドレス
            string strIPAddr = ConvertIp.ToString(iPAddr.GetAddressBytes());

            // 例外処理
            try
            {
                // 送信前の設定の取得
                retByte = null;
                // retByte keeps the camera's settings from before the upload; on the standard path
                // the same bytes are sent back after the upload.
                nRet = GetSetdata(iPAddr, ref retByte, bHttps);

                if (!DeviceCtrl.IsSuccess(nRet))
                {
                    // bAuthType is still true here, so the finally block sends nothing.
                    return nRet;
                }

                // 結果出力
                strPostDataRes = Encoding.UTF8.GetString(retByte);

                // 認証方式の取得
                strAuthType = string.Empty;
                strAuthMethod = string.Empty;

                cmd = AUTH_TYPE;
                // Example: UAUTH "0" gives basic login and nState 1; "1" gives nState 1 with
                // bAuthType kept true; any other value leaves nState at 2.
                strAuthType = GetKeywordString2(cmd, strPostDataRes);   //メソッド取得

                //認証方式判定
                if (strAuthType == "0")
                {
                    //基本認証指定
                    bAuthType = false;
                    nState = 1;
                }
                else if (strAuthType == "1")
                {
                    //ダイジェスト認証指定
                    nState = 1;
                }

                //認証方法の取得
                cmd = AUTH_METHOD;
                strAuthMethod = GetKeywordString2(cmd, strPostDataRes);   //メソッド取得

                //認証方法判定
                if (strAuthMethod == "2")
                {
                    //Admin認証指定
                    bAuthMethod = false;
                    // Example: UAUTH "1" with UAUTHMTD "2" gives nState 0 and no probe; UAUTH ""
                    // with UAUTHMTD "" keeps nState 2.
                    nState--;                    
                }
                else if (strAuthMethod == string.Empty)
                {
                    //値がなければ Admin認証指定と判定
                    bAuthMethod = false;
                }
                else
                {
                    //基本かダイジェストに設定されている。
                    nState--;
                }

                //ダイジェストのログイン処理実行
                if (nState == 2)
                {
                    httpCtrlLogin = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    httpCtrl = httpCtrlLogin;

                    if (true == bHttps)
                        httpCtrlLogin.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());

                    int iSize = -1;
                    strOption = string.Empty;
                    strPostDataRes = string.Empty;
                    // The probe sends an empty body, and the page text comes back in strOption,
                    // where the auth values are read from.
                    nRet = httpCtrl.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", strPostDataRes, ref iSize, ref strOption, bHttps);

                    if (false == httpCtrl.IsSuccess(nRet))
                    {
                        // A 404 means the camera has no reg_user page, so the code falls back to
                        // basic login, and the finally block will later send "user=0".
                        if (404 == nRet)
                        {
                            //存在しないバージョン。基本認証で通信させる。
                            bAuthType = false;
                            bAuthMethod = false;
                        }
                        else
                        {
                            // bAuthType cannot be false on this path, because UAUTH "0" would have
                            // set nState to 1, so no "user=0" is sent for this early return.
                            return nRet;
                        }
                    }
                    else
                    {
                        bAuthType = true;
                        bAuthMethod = true;

                        string result1 = string.Empty;
                        string result2 = string.Empty;

                        cmd = REGUSER_AUTH_TYPE;
                        result1 = GetKeywordString(cmd, strOption);
                        result1 = result1.Replace(" ", "");

                        // Spaces are removed before comparing, so "var iUser = 1" and "var
                        // iUser=1" both keep digest login.
                        if (result1 != "1")
                        {
                            bAuthType = false;
                        }

                        cmd = REGUSER_AUTH_METHOD;
                        result2 = GetKeywordString(cmd, strOption);
                        result2 = result2.Replace(" ", "");

                        // A giAuth value of "2", or no value at all, turns off the auth flag
                        // passed on to the upload methods.
                        if (result2 == "2" || result2 == string.Empty)
                        {
                            bAuthMethod = false;
                        }
                    }
                }

                // basic認証のログイン処理実行
                if (false == bAuthType)
                {
                    httpCtrlLogin = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    httpCtrl = httpCtrlLogin;

                    if (true == bHttps)
                        httpCtrlLogin.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());

                    int iSize = -1;
                    strPostDataRes = string.Empty;
                    strPostDataResMessage = "user=1";

                    // Basic path: posting "user=1" raises the account's rights; the matching
                    // "user=0" is posted in the finally block.
                    nRet = httpCtrl.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", strPostDataResMessage, ref iSize, ref strPostDataRes, bHttps);
                    nRet = DeviceCtrl.MakeDllRetCode(5000, 5000);

                    //宛先決定
                    DeviceCtrl.StGetInfo stInfo = null;

                    DeviceCtrl.GetInfo(iPAddr, nHttpPortNo, strUserName, strPassword, modelName, ref stInfo, bHttps);
                }

                // bAuthMethod is what the upload methods get as their authentication flag; the AI
                // path also needs the install ID found above.
                if (isAIChanege)
                {
                    // AI用パラメータを設定
                    nRet = UpdateAIVMDSetdata(iPAddr, nHttpPortNo, strUserName, strPassword, strExtentionFile, modelName, UploadAIVMDInstallId, bHttps, bAuthMethod);
                }
                else
                {
                    // SFV631Lの標準処理に倣う
                    nRet = UpdateSetdataS2(iPAddr, nHttpPortNo, strUserName, strPassword, strExtentionFile, modelName, bHttps, bAuthMethod);
                }

                if (DeviceCtrl.IsSuccess(nRet))
                {
                    // The finally block reads this flag to decide whether rights must be handed
                    // back.
                    bUploadSetData = true;
                }
                else
                {
                    return nRet;
                }

                if (false == isAIChanege)
                {
                    // 取得済みの設定を再送信する
                    CamNetworkInfo netInfo = null;
                    string strSetData = string.Empty;
                    strSetData = Encoding.UTF8.GetString(retByte);
                    // Resends the settings read at the start, with no network info and merge flag
                    // 1L; a failure here is returned as is.
                    nRet = UploadSetdata3(iPAddr, strSetData, netInfo, 1L, bHttps);
                    if (!DeviceCtrl.IsSuccess(nRet))
                    {
                        return nRet;
                    }
                }
            }
            catch (AdminConsoleException ace)
            {
                // Exceptions become return codes and are written to the debug output and the
                // application log; a caught AdminConsoleException keeps its own error code.
                acoex = ace;
                nRet = acoex.ErrorCode;
                Debug.WriteLine(string.Format("IP:{0} UpdateAISetdataPics:{1}", strIPAddr, acoex.ToString()));
                SharedInstance.AppLog.WriteOld(acoex.ToString());
            }
            catch (Exception e)
            {
                ex = e;
                nRet = DeviceCtrl.MakeDllRetCode(7021, 5002);
                Debug.WriteLine(string.Format("IP:{0} UpdateAISetdataPicsError:{1}", strIPAddr, ex.ToString()));
                SharedInstance.AppLog.WriteOld(ex.ToString());
            }
            finally
            {
                //基本認証になってたら、PIC権限を戻す
                if (false == bAuthType && (false == bUploadSetData || isAIChanege))
                {
                    httpCtrlLogout = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    httpCtrl = httpCtrlLogout;

                    if (true == bHttps)
                        httpCtrlLogout.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());

                    int iSize = -1;
                    strPostDataResLength = string.Empty;
                    strPostDataResMessage = "user=0";
                    
                    // The result of the logout POST is not checked.
                    httpCtrl.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", strPostDataResMessage, ref iSize, ref strPostDataResLength, bHttps);
                    // If the try block returned early, the return value was fixed before this
                    // block ran, so this assignment only changes the result when the try block ran
                    // to its end.
                    if (null == acoex && null == ex)
                        nRet = DeviceCtrl.MakeDllRetCode(5000, 5000);
                }
            }

            return nRet;
        }

        // AI-VMD設定のアップロード
        private int UpdateAIVMDSetdata(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, string strExtentionFile, string modelName, string installId,
            bool bHttps, bool bAuth)
        {
            // 戻り値
            int nRet = 0;
            // 送信データ
            List<HttpContent> dataContent = null;
            string uploadName = null;
            // HTTP通信 制御
            ProtocolHttp httpCtrl = null;
            // HTTP応答
            string strResponse = null;
            int nHttpState = -1;
            string strFullUri = null;
            //オブジェクトIPアドレス(エラーログ出力用)
            string strIPAddr = ConvertIp.ToString(iPAddr.GetAddressBytes());

            // 例外用
            AdminConsoleException acoex = null;
            Exception ex = null;

            // Sends the AI-VMD preference file to adam_restoreAppPref.cgi, keeps the reply and
            // then waits for the camera. Every failure, including the throw below, ends in this
            // method's catch blocks and comes back as a return code.
            try
            {
                //開始日時
                DateTime s_dt_start = DateTime.Now;

                httpCtrl = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                if (true == bHttps)
                    httpCtrl.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                nHttpState = -1;
                strResponse = string.Empty;

                // 送信先タイムアウト 容量依存
                int nUploadTimeOut = CalculateVersionUpSendTimeout(strExtentionFile);
                // 送信処理部分
                httpCtrl.TimeoutRecv = httpCtrl.TimeoutSend = nUploadTimeOut;
                dataContent = new List<HttpContent>();
                // ファイル名だけで引数を作る
                uploadName = System.IO.Path.GetFileName(strExtentionFile);
                Debug.WriteLine(string.Format("IP:{0} Now Sending... new AI-VMD setdata data! Send timeout:{1}", strIPAddr, nUploadTimeOut));
                // Only the file name goes into the form part; the full path is passed to
                // HttpPostOld on its own.
                dataContent.Add(new HttpContent(ProtocolHttp.ContentType.FILE, "preferenceInfo", uploadName));
                dataContent.Add(new HttpContent(ProtocolHttp.ContentType.STRING,
                        "installId", installId, ProtocolHttp.EncryptType.NONE));
                dataContent.Add(new HttpContent(ProtocolHttp.ContentType.STRING,
                        "methodName", "restoreApplicationPreference", ProtocolHttp.EncryptType.NONE));

                // The same values also go into the query string, without escaping. Example:
                // install ID "42" and file "a_adamAppPref_X1_b.dat" give
                // "...&installId=42&preferenceInfo=a_adamAppPref_X1_b.dat".
                strFullUri = string.Format("/cgi-bin/adam_restoreAppPref.cgi?methodName=restoreApplicationPreference&installId={0:s}&preferenceInfo={1:s}", installId, uploadName);
                nRet = httpCtrl.HttpPostOld(strFullUri, new ReadOnlyCollection<HttpContent>(dataContent), strExtentionFile, ref nHttpState, ref strResponse, bAuth, ProtocolHttp.PostType.MULTIPART_FORMDATA, 1);

                if (false == httpCtrl.IsSuccess(nRet))
                {
                    // The log line reads URI and error text from the httpCtrl instance created above.
                    SharedInstance.AppLog.WriteOld(string.Format("CGI Err: Uri:{0:s} cgi:{1:s} httpState:{2:d} httpRes:{3:s} .NetErrText{4:s}", httpCtrl.UriText, "upload", nHttpState, strResponse, httpCtrl.LastOsError));
                    // The HTTP status from the POST becomes the detail part of the error code.
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(7021, nHttpState));
                }

                // 結果を保持する
                m_AIPropData.AI_VMD_UL_Result = strResponse;

                TimeSpan s_span = DateTime.Now - s_dt_start;
                DateTime s_dt_end = DateTime.Now;
                Debug.WriteLine(string.Format("{0} IP:{1} ファイル送信所要時間:{2}   Now waiting for reboot...", s_dt_end.ToString(), strIPAddr, s_span.ToString()));
                DateTime s_ping_start = DateTime.Now;

                // ChkBoxPing chooses the wait: with it on, the camera is pinged before each model
                // query; with it off, the model query is sent directly.
                if (true == DeviceCtrl.ChkBoxPing)
                {
                    // PING成功ならば、カメラの反応終了を待機する。
                    nRet = WaitForEndofUpdateAIVMDSetdata(iPAddr, nHttpPortNo, strUserName, strPassword, bHttps);
                    if (false == DeviceCtrl.IsSuccess(nRet))
                    {
                        return nRet;
                    }
                }
                else
                {
                    // PINGダメならば、カメラの再起動部分を待機する。
                    nRet = WaitForRebootAIVMDSetdataNotPing(iPAddr, nHttpPortNo, strUserName, strPassword, bHttps);
                    if (false == DeviceCtrl.IsSuccess(nRet))
                    {
                        return nRet;
                    }
                }
                TimeSpan s_ping_span = DateTime.Now - s_ping_start;
                DateTime s_ping_emd = DateTime.Now;
                SharedInstance.AppLog.WriteOldDebug(string.Format("{0} IP:{1} 設定アップロードに伴う、カメラの自発的再起動待ち所要時間:{2}", s_ping_emd.ToString(), strIPAddr, s_ping_span.ToString()));

                // Success is reported only after the chosen wait has succeeded.
                nRet = DeviceCtrl.MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException exc)
            {
                acoex = exc;
                nRet = acoex.ErrorCode;
                Debug.WriteLine(string.Format("IP:{0} UpdateSetdataPics:{1}", strIPAddr, acoex.ToString()));
                SharedInstance.AppLog.WriteOld(acoex.ToString());
            }
            catch (Exception exce)
            {
                ex = exce;
                nRet = DeviceCtrl.MakeDllRetCode(7021, 5002);
                Debug.WriteLine(string.Format("IP:{0} UpdateSetdataPicsError:{1}", strIPAddr, ex.ToString()));
                SharedInstance.AppLog.WriteOld(ex.ToString());
            }

            return nRet;
        }

        // AI-VMD設定のアップロード後
        // PING成功の前提で カメラの反応状態終了を待機する。
        private int WaitForEndofUpdateAIVMDSetdata( IPAddress iPAddress, int httpPortNo, string userName, string password, bool bHttps)
        {
            int nRet = -1;
            // Sleeps one second before the first check. After that, each pass pings the camera
            // and, if the ping succeeds, asks for device info.
            System.Threading.Thread.Sleep( 1000);

            // 処理所要時間計算
            DateTime debug1 = DateTime.Now;
            ProtocolIcmp protICMp = new ProtocolIcmp();
            DeviceCtrl.StGetInfo stInfo = null;

            while (true)
            {
                // 現在状態確認をPING/HTTPの2段がまえの確認を行う。
                nRet = protICMp.Ping(iPAddress);

                if (true == protICMp.IsSuccess(nRet))
                {
                    // 型番取得を試みて反応確認
                    string modelName = string.Empty;
                    nRet = DeviceCtrl.GetInfo(DeviceType, iPAddress, httpPortNo, userName, password, modelName, ref stInfo, bHttps);

                    if (true == DeviceCtrl.IsSuccess(nRet))
                    {
                        // カメラ反応状態終了
                        nRet = DeviceCtrl.MakeDllRetCode(5000, 5000);	// 正常終了
                        break;
                    }
                    else if (403 != DeviceCtrl.GetDllErrDetail(nRet) && (422 / 100 == DeviceCtrl.GetDllErrDetail(nRet) / 100 ||
                                                                         500 / 100 == DeviceCtrl.GetDllErrDetail(nRet) / 100))
                    {
                        // 403以外の4xx / 5xx 応答はカメラが応答しているとみなし、反応状態終了待ち終了
                        nRet = DeviceCtrl.MakeDllRetCode(5000, 5000);
                        break;
                    }
                }

                // 処理が一定時間で終わらななければ異常終了とする
                TimeSpan s_span = DateTime.Now - debug1;
                // Elapsed seconds are cut to a whole number before scaling, so 60.9 s gives 60000
                // and the loop goes on, while 61 s ends it with the timeout code.
                if (60000 < (int)s_span.TotalSeconds * 1000)
                {
                    // 処理全体をタイムアウトにさせる
                    nRet = DeviceCtrl.MakeDllRetCode(5017, 2018);
                    break;
                }

                // Waits five seconds between tries; with the one-minute limit that is about a
                // dozen tries.
                System.Threading.Thread.Sleep(5000);
            }

            return nRet;
        }

        //カメラ正常状態になっているかの確認Pingなしようです
        private int WaitForRebootAIVMDSetdataNotPing( IPAddress ipAddr, int httpPort, string userName, string password, bool bHttps)
        {
            // Waits for the camera using device-info queries only. Each pass either ends the wait
            // or sleeps five seconds, and the result is always either success or the timeout code.
            int nRet = -1;
            bool bTimeout = false;
            DeviceCtrl.StGetInfo stInfo = null;

            System.Threading.Thread.Sleep(1000);
            // 処理所要時間計算
            DateTime debug1 = DateTime.Now;

            ProtocolIcmp protICMp = new ProtocolIcmp();
            stInfo = null;
            string modelName = string.Empty;
            
            //最初の1回はPingを飛ばさず型番取れるかを確認する
            nRet = DeviceCtrl.GetInfo(DeviceType, ipAddr, httpPort, userName, password, modelName, ref stInfo, bHttps);
            if (false == DeviceCtrl.IsSuccess(nRet))
            {
                while (true)
                {

                    int iRetCode = DeviceCtrl.GetDllErrDetail(nRet) / 100;
                    // Any 4xx or 5xx detail is taken as a live camera, so the wait ends and
                    // success is reported.
                    if (4 == iRetCode || 5 == iRetCode)
                    {
                        // 4xx : 再起動中 / 認証失敗 エラー
                        // 5xx : サーバエラー
                        break;
                    }

                    // 処理が一定時間で終わらななければ異常終了とする
                    TimeSpan s_span = DateTime.Now - debug1;
                    // Same one-minute limit and whole-second rounding as in the ping-based wait.
                    if (60000 < (int)s_span.TotalSeconds * 1000)
                    {
                        // 処理全体をタイムアウトにさせる
                        bTimeout = true;
                        break;
                    }
                    System.Threading.Thread.Sleep(5000);
                    modelName = string.Empty;
                    nRet = DeviceCtrl.GetInfo(DeviceType, ipAddr, httpPort, userName, password, modelName, ref stInfo, bHttps);
                    if (true == DeviceCtrl.IsSuccess(nRet))
                    {
                        break;
                    }
                }
            }

            // Error codes from the last query are dropped here: only the timeout flag decides the
            // result.
            if (true == bTimeout)
            {
                nRet = DeviceCtrl.MakeDllRetCode(5017, 2018);
            }
            else
            {
                nRet = DeviceCtrl.MakeDllRetCode(5000, 5000);
            }

            return nRet;
        }

        // 認証方式
        private static string AUTH_TYPE = "UAUTH";
        // 認証方法
        private static string AUTH_METHOD = "UAUTHMTD";

        // REGUSERコマンドの場合（認証方式）
        private static string REGUSER_AUTH_TYPE = "var iUser";
        // REGUSERコマンドの場合（認証方法）
        private static string REGUSER_AUTH_METHOD = "var giAuth";
    }
}
