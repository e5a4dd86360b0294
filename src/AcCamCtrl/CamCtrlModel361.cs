/*
 * Controls one camera model over HTTP: it saves per-channel snapshots, turns camera-title and
 * multicast settings from setdata text into CGI calls, uploads .dat settings files (including
 * AI-VMD app preference files), and waits for the camera to come back after firmware or settings
 * uploads. UploadPropertyS2 is the main path. It reads the camera's setdata to learn its auth
 * state and may switch user auth through /cgi-bin/reg_user. It then sends the file either once per
 * AI-VMD install ID through UpdateAIVMDSetdata, or through UpdateSetdataS2 followed by
 * UploadSetdata3. The app list set by AISetProperty feeds that choice, and the upload response
 * stored in the same object is what GetAISetResult returns. Each HTTP step replaces the shared
 * HttpCtrl, so later calls use the most recently built connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

using Microsoft.Win32;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// 指定したIPアドレスでカメラを操作する機能を提供します。
    /// </summary>
    public class CamCtrlModel361 : Model207CamController
    {

        /// <summary>
        /// 機種番号
        /// </summary>
        public override int ModelNo
        {
            get { return 361; }
        }


        /// <summary>
        /// AIVMD関連
        /// </summary>
        public AIPropertyData AIPropData
        {
            set { m_AIPropData = value; }
            get { return m_AIPropData; }
        }
        /// <summary>
        /// Shared by the AI-VMD path: UploadPropertyS2 reads its AppList to find install IDs, and
        /// UpdateAIVMDSetdata writes the camera's upload response into it. AISetProperty swaps in a
        /// whole new object rather than copying fields.
        /// </summary>
        private AIPropertyData m_AIPropData = new AIPropertyData();
        /// <summary>
        /// Keys as they appear in the setdata text. Entries 0–3 are address keys and 4–7 are port
        /// keys. The trailing comma stops a key such as "H264MLADD," from also matching the start
        /// of "H264MLADD_CH2" or "H264MLADD_2".
        /// </summary>
        static private string[] SET_H264_MULTI_ADDR_CH_ST1_TBL = { "H264MLADD,", "H264MLADD_CH2,", "H264MLADD_CH3,", "H264MLADD_CH4,", "H264MLPORT,", "H264MLPORT_CH2,", "H264MLPORT_CH3,", "H264MLPORT_CH4," };
        static private string[] SET_H264_MULTI_ADDR_CH_ST2_TBL = { "H264MLADD_2,", "H264MLADD_2_CH2,", "H264MLADD_2_CH3,", "H264MLADD_2_CH4,", "H264MLPORT_2,", "H264MLPORT_2_CH2,", "H264MLPORT_2_CH3,", "H264MLPORT_2_CH4," };
        
        /// <summary>
        /// Parameter names for /cgi-bin/setdata, in the same order as the matching SET table. The
        /// same index links a setdata key to its CGI name, so the two tables must stay aligned.
        /// </summary>
        static private string[] CGI_MULTI_ADDR_CH_ST1_TBL = { "H264MLADD", "H264MLADD_CH2", "H264MLADD_CH3", "H264MLADD_CH4", "H264MLPORT", "H264MLPORT_CH2", "H264MLPORT_CH3", "H264MLPORT_CH4" };
        static private string[] CGI_MULTI_ADDR_CH_ST2_TBL = { "H264MLADD_2", "H264MLADD_2_CH2", "H264MLADD_2_CH3", "H264MLADD_2_CH4", "H264MLPORT_2", "H264MLPORT_2_CH2", "H264MLPORT_2_CH3", "H264MLPORT_2_CH4" };

        /// <summary>
        /// Looked up in the camera's setdata text with GetKeywordString2, while the REGUSER pair
        /// below is looked up in the /cgi-bin/reg_user response with GetKeywordString.
        /// </summary>
        static private string AUTH_TYPE = "UAUTH";
        static private string AUTH_METHOD = "UAUTHMTD";
        static private string REGUSER_AUTH_TYPE = "var iUser";
        static private string REGUSER_AUTH_METHOD = "var giAuth";

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CamCtrlModel361()
            : base()
        {
        }

        #endregion

        #region 静止画像取得

        // ------------------------------------------
        // 静止画像取得        
        public override int GetSnapshotCameraImage(IPAddress         iPAddr, 
                                                   int               nHttpPortNo, 
                                                   string            strUserName, 
                                                   string            strPassword, 
                                                   string            rootSavePath, 
                                                   ref DeviceCtrl.StGetInfo getInfo, 
                                                   bool              bHttps)
        {
            // Quad表示用
            string [] strCamSaveImagePath = new string[4]; 
            {
                {
                    // Each channel gets its own file named "<name>_ChN_<ip text>.jpg" under
                    // rootSavePath. An existing file with the same name is replaced by Save.
                    strCamSaveImagePath[0] = string.Format(null, "{0}_{1}.jpg", getInfo.name + "_Ch1", AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes()));
                    strCamSaveImagePath[0] = System.IO.Path.Combine(rootSavePath, strCamSaveImagePath[0]);

                    strCamSaveImagePath[1] = string.Format(null, "{0}_{1}.jpg", getInfo.name + "_Ch2", AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes()));
                    strCamSaveImagePath[1] = System.IO.Path.Combine(rootSavePath, strCamSaveImagePath[1]);

                    strCamSaveImagePath[2] = string.Format(null, "{0}_{1}.jpg", getInfo.name + "_Ch3", AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes()));
                    strCamSaveImagePath[2] = System.IO.Path.Combine(rootSavePath, strCamSaveImagePath[2]);

                    strCamSaveImagePath[3] = string.Format(null, "{0}_{1}.jpg", getInfo.name + "_Ch4", AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes()));
                    strCamSaveImagePath[3] = System.IO.Path.Combine(rootSavePath, strCamSaveImagePath[3]);

                }
            }
            // 単体表示用
            string strDevSaveImagePath = string.Format(null, "{0}_{1}.jpg", getInfo.name, AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes()));
            string strDevSaveImageFullPath = System.IO.Path.Combine(rootSavePath, strDevSaveImagePath);

            bool	                bFindImageError = false;
            int                     nRetcode;
            // Passed to the per-channel overload as the requested snapshot size.
            int                     nSnapShotSize = 640;                                    // SnapShotサイズ
            System.Drawing.Bitmap[] imageOrigin   = new System.Drawing.Bitmap[4]; 

            // Channel indexes 0–3 are fetched in order. The first failure stops the loop, and any
            // bitmaps already fetched are released by DisposeBitmaps in the finally block.
            for (int i = 0; i < 4; i++) 
            {
                nRetcode = GetSnapshotCameraImage(iPAddr, nHttpPortNo, strUserName, strPassword, nSnapShotSize, ref imageOrigin[i], bHttps, i);
                if (!DeviceCtrl.IsSuccess(nRetcode))
                {
                    bFindImageError = true;
                    break;
                }
            }

            int nDllRet;
            try
            {
                // Fallback: if any channel failed, one whole-camera image (channel -1) is fetched
                // and written as the picture for all four channels.
                if (bFindImageError)
                {
                    // Slot 0 is reused for the fallback image, so its earlier bitmap is disposed
                    // first. Any bitmaps left in other slots are disposed later in finally.
                    if (imageOrigin[0] != null)
                    {
                        imageOrigin[0].Dispose();
                    }
                    imageOrigin[0] = null;

                    // A failed fallback returns that failure code, and no files are written.
                    nRetcode = GetSnapshotCameraImage(iPAddr, nHttpPortNo, strUserName, strPassword, nSnapShotSize, ref imageOrigin[0], bHttps, -1);
                    if (!DeviceCtrl.IsSuccess(nRetcode))
                    {
                        nDllRet = nRetcode;
                        goto Exit;
                    }

                    // 取得した1枚の画像を各チャンネル分保存
                    for (int i = 0; i < 4; ++i)
                    {
                        int nCh = i + 1;
                        string strNo = nCh.ToString();
                        string strMsg = string.Format("Axis{0}を分割保存する。", strNo);
                        SharedInstance.AppLog.WriteOldDebug(strMsg);

                        // The same bitmap is saved four times, once to each channel path.
                        imageOrigin[0].Save(strCamSaveImagePath[i], System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                    nDllRet = DeviceCtrl.MakeDllRetCode(AcRecCamCtrl.DeviceCtrl.DLL_RET_COMMON, (int)AcRecCamCtrl.DeviceCtrl.DLL_SUCCESS_DETAIL.DLL_SUCCESS);
                    goto Exit;
                }
                else
                {
                    // チャンネルごとの画像を保存
                    for (int i = 0; i < 4; ++i)
                    {
                        int nCh = i + 1;
                        string strNo = nCh.ToString();
                        string strMsg = string.Format("Axis{0}を分割保存する。", strNo);
                        SharedInstance.AppLog.WriteOldDebug(strMsg);

                        // Normal case: each channel's own bitmap goes to its own path.
                        imageOrigin[i].Save(strCamSaveImagePath[i], System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                    nDllRet = DeviceCtrl.MakeDllRetCode(AcRecCamCtrl.DeviceCtrl.DLL_RET_COMMON, (int)AcRecCamCtrl.DeviceCtrl.DLL_SUCCESS_DETAIL.DLL_SUCCESS);
                }
            }
            catch (ArgumentNullException e)
            {
                SharedInstance.AppLog.WriteOld(e.ToString());
                // Any exception from fetching or saving, whether a null argument or something
                // else, becomes the same 7007/5002 code.
                nDllRet = DeviceCtrl.MakeDllRetCode(7007, 5002);
            }
            catch (Exception ex) // 汎用的な例外。
            {
                SharedInstance.AppLog.WriteOld(ex.ToString());
                nDllRet = DeviceCtrl.MakeDllRetCode(7007, 5002);
            }
            finally
            {
                // Runs on every route out of the try, including the goto Exit jumps, so all four
                // slots are always released.
                DisposeBitmaps(imageOrigin);
            }
        Exit:

            return nDllRet;
        }
        // 静止画像取得        
        // ------------------------------------------

        #endregion

        public override void AISetProperty(AIPropertyData aiPropData)
        {
            // Replaces the whole property object, including any upload result stored by an earlier
            // upload.
            this.m_AIPropData = aiPropData;
        }
        public override string GetAISetResult()
        {
            // Returns the response text stored by the last successful UpdateAIVMDSetdata upload on
            // this instance, or whatever the object set by AISetProperty already held.
            return this.m_AIPropData.AI_VMD_UL_Result;
        }
        
        #region Firmwareアップデート待ち
        protected override int WaitForEndofUpdateFirmware(IPAddress iPAddress,
                                                 int httpPortNo,
                                                 string userName,
                                                 string password,
                                                 bool bHttps)
        {
            //S8544だけ時間が足りないので個別対応
            System.Threading.Thread.Sleep(480000);

            // The base wait starts only after a fixed 480000 ms (8 minute) sleep, so this call
            // blocks for at least that long.
            return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
        }

        /// <summary>
        /// Waits a fixed 120000 ms (2 minutes) and then always returns success, without checking
        /// the camera.
        /// </summary>
        protected override int   WaitForReboot()
        { 
            //最長2分
            System.Threading.Thread.Sleep(120000);

            return DeviceCtrl.MakeDllRetCode(AcRecCamCtrl.DeviceCtrl.DLL_RET_COMMON, (int)AcRecCamCtrl.DeviceCtrl.DLL_SUCCESS_DETAIL.DLL_SUCCESS); 
        }
        #endregion

        #region Setdata3アップロード

        /// <summary>
        /// Parses strSetData and appends CGI calls to the four parallel lists. Each call adds one
        /// entry to every list, so they stay index-aligned. The return value is how many calls were
        /// added: 0, 1 or 2.
        /// </summary>
        protected override int Setdata3ParamMergeFlgToUpload(string                     strSetData,
                                                             List<int>                  iCGIhttpMethodList,
                                                             List<string>               strCGINameList,
                                                             List<string>               strCGIParmList,
                                                             List<bool>                 brebootList,
                                                             long                       mergeFlg)
        {
            int index;
            int cam_title_start;
            int cam_title_end;
            int h264_multi_addr_count;
            int h264_multi_port_count;
            string strCamTitle;
            const string Key_Cam_Title = "CAMTITLE";
            List<string> lstParams = new List<string>();
            int uploadCGICount = 0;		// アップロードするCGIの数

            lstParams.Clear();
            // DeviceCtrl.UploadCam[0] being false enables the camera-title upload; [1] does the
            // same for multicast.
            if (!DeviceCtrl.UploadCam[0])
            {
                // CAMTITLE
                cam_title_start = strSetData.IndexOf(Key_Cam_Title, 0);
                if (cam_title_start >= 0)
                {
                    // Skips the key and the two characters after it. For example, if CAMTITLE is
                    // found at 0, the value starts at 8+2=10.
                    cam_title_start += Key_Cam_Title.Length + 2;
                    // This is a length, not an end index: it stops two characters before the next
                    // "\n". Continuing the example, a "\n" at 17 gives 17-2-10=5, so characters
                    // 10–14 are taken. A value with no later "\n" gives a negative length, and
                    // Substring throws.
                    cam_title_end = (strSetData.IndexOf("\n", cam_title_start) - 2) - cam_title_start;
                    strCamTitle = strSetData.Substring(cam_title_start, cam_title_end);
                    // The title goes out as its own GET to /cgi-bin/set_basic, with no reboot
                    // flag.
                    uploadCGICount++;
                    iCGIhttpMethodList.Add((int)DeviceCtrl.HttpMethods.Get);
                    strCGINameList.Add(string.Format("/cgi-bin/set_basic"));
                    strCGIParmList.Add(string.Format("cam_title={0}", strCamTitle));
                    brebootList.Add(false);
                }
            }
            if (!DeviceCtrl.UploadCam[1])
            {
                {
                    //==============================
                    //ST1
                    //==============================
                    for (index = 0; index < SET_H264_MULTI_ADDR_CH_ST1_TBL.Length; index++)
                    {
                        // H264 Multicast address
                        h264_multi_addr_count = strSetData.IndexOf(SET_H264_MULTI_ADDR_CH_ST1_TBL[index], 0);
                        if (h264_multi_addr_count >= 0)
                        {
                            // Skips the key, which already ends in its comma, plus one more
                            // character. The value length is then worked out the same way as for
                            // CAMTITLE.
                            h264_multi_addr_count += SET_H264_MULTI_ADDR_CH_ST1_TBL[index].Length + 1;
                            h264_multi_port_count = (strSetData.IndexOf("\n", h264_multi_addr_count) - 2) - h264_multi_addr_count;
                            string strH264MultiAddr = strSetData.Substring(h264_multi_addr_count, h264_multi_port_count);
                            lstParams.Add(string.Format("{0}={1}", CGI_MULTI_ADDR_CH_ST1_TBL[index], strH264MultiAddr));
                        }
                    }
                    //==============================
                    //ST2
                    //==============================
                    for (index = 0; index < SET_H264_MULTI_ADDR_CH_ST2_TBL.Length; index++)
                    {
                        // H264 Multicast address
                        h264_multi_port_count = strSetData.IndexOf(SET_H264_MULTI_ADDR_CH_ST2_TBL[index], 0);
                        // In this loop, h264_multi_port_count first holds the key position and is
                        // then reused for the value length.
                        if (h264_multi_port_count >= 0)
                        {
                            h264_multi_addr_count = h264_multi_port_count + SET_H264_MULTI_ADDR_CH_ST2_TBL[index].Length + 1;
                            h264_multi_port_count = (strSetData.IndexOf("\n", h264_multi_addr_count) - 2) - h264_multi_addr_count;
                            string strMultiPort = strSetData.Substring(h264_multi_addr_count, h264_multi_port_count);
                            lstParams.Add(string.Format("{0}={1}", CGI_MULTI_ADDR_CH_ST2_TBL[index], strMultiPort));
                        }
                    }

                    // All multicast addresses and ports found for both streams are combined into
                    // one /cgi-bin/setdata call. No call is added if none of the 16 keys is
                    // present.
                    if (lstParams.Count > 0)
                    {
                        uploadCGICount++;
                        iCGIhttpMethodList.Add((int)DeviceCtrl.HttpMethods.Get);
                        strCGINameList.Add(string.Format("/cgi-bin/setdata"));
                        strCGIParmList.Add(CombainCGIParms(lstParams));
                        lstParams.Clear();
                        brebootList.Add(false);
                    }
                }
            }
            return uploadCGICount;
        }

        #endregion
        #region S2構成

        /// <summary>
        /// Uploads a .dat settings file to the camera. A bad extension, or an AI-VMD file with no
        /// usable install ID, throws AdminConsoleException before the try block, so these errors
        /// reach the caller instead of being returned as codes. Later errors are returned as DLL
        /// codes.
        /// </summary>
        protected override int          UploadPropertyS2(IPAddress  iPAddr,
                                                         int        nHttpPortNo,
                                                         string     strUserName,
                                                         string     strPassword,
                                                         string     strExtentionFile,
                                                         string     modelName,
                                                         bool       bHttps)
        {
            int     nDllRet;

            int     nHttpState;
            bool    bUserAuth = true;
            bool    bMethodAut = true;
            int     nAuthLevel = 2;
            bool    sw = false;
            int     nRetcode;
            string  strFileExt;
            string  find;

            // These base-class fields keep the admin credentials and port for later calls made on
            // this instance.
            m_strAdminUserName = strUserName;
            m_strAdminPassword = strPassword;
            m_nHttpPortNo = nHttpPortNo;

            // ファイル拡張子を確認
            strFileExt = System.IO.Path.GetExtension(strExtentionFile);
            // The extension check ignores case, so ".DAT" is accepted too.
            if (0 != string.Compare(strFileExt, ".dat", true, System.Globalization.CultureInfo.CurrentCulture))
            {
                nRetcode = DeviceCtrl.MakeDllRetCode(7021, 5034);

                throw new AdminConsoleException(nRetcode);
            }

            // -------------------------------------------
            // ファイル名からAI-VMD付属版かどうかを判定
            bool bAIVMD = false;
            List<string> installIDs = new List<string>();
            installIDs.Clear();
            // A file name containing "adamAppPref_" marks an AI-VMD add-on settings file.
            // Everything up to the next "_" after that prefix is read into strAppName; a name
            // with no next "_" is refused.
            if (strExtentionFile.IndexOf("adamAppPref_") != -1)
            {
                string strAppName = strExtentionFile.Substring(strExtentionFile.IndexOf("adamAppPref_") + "adamAppPref_".Length);
                int nAppNameEnd = strAppName.IndexOf("_");
                if (-1 == nAppNameEnd)
                {
                    nRetcode = DeviceCtrl.MakeDllRetCode(7021, 5034);
                    throw new AdminConsoleException(nRetcode);
                }
                strAppName = strAppName.Substring(0, nAppNameEnd);

                // マルチターゲットチャンネルのみアップロード
                foreach (AIAppInfo info in m_AIPropData.AppList)
                {
                    // Only apps installed on a channel listed in DeviceCtrl.MultiTargetCh are
                    // used. A channel listed twice adds the same install ID twice, and it is then
                    // uploaded twice.
                    foreach (int channel in DeviceCtrl.MultiTargetCh)
                    {
                        if (info.AI_Ext_InstalledCh == channel)
                        {
                            installIDs.Add(info.AI_Ext_InstallID);
                        }
                    }
                }
                // Every collected ID must be non-empty; a single empty one stops the whole upload
                // with 7021/5034.
                if (0 != installIDs.Count)
                {
                    foreach (string installCh in installIDs)
                    {
                        if (string.IsNullOrEmpty(installCh))
                        {
                            nRetcode = DeviceCtrl.MakeDllRetCode(7021, 5034);

                            throw new AdminConsoleException(nRetcode);
                        }
                        bAIVMD = true;
                    }
                }
                else
                {
                    // An AI-VMD file with no matching installed app gives its own detail code,
                    // 28052.
                    nRetcode = DeviceCtrl.MakeDllRetCode(7021, 28052);

                    throw new AdminConsoleException(nRetcode);
                }
            }
            // -------------------------------------------

            string ipAddress = AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes());

            try
            {
                byte[] recvData = null;

                // 設定データを取得する
                nRetcode = GetSetdata(iPAddr, ref recvData, bHttps);
                // recvData is kept, because the non-AI path later sends the same setdata text back
                // through UploadSetdata3.
                if (!DeviceCtrl.IsSuccess(nRetcode))
                {
                    nDllRet = nRetcode;
                    goto exit;
                }

                string webAuthStr = System.Text.Encoding.UTF8.GetString(recvData);
                string userPermission = string.Empty;
                string methodPermission = string.Empty;

                // var UAUTHMTD=1:Basic 2:Digest;

                // AUTHチェック'UAUTH'
                find = AUTH_TYPE;
                // nAuthLevel starts at 2. A UAUTH of "0" or "1" drops it to 1. A UAUTHMTD that is
                // empty leaves it unchanged, and any other value lowers it by one. For example,
                // UAUTH "1" with UAUTHMTD "1" gives 0. Level 2 is reached only when UAUTH is
                // neither "0" nor "1" and UAUTHMTD is empty.
                userPermission = GetKeywordString2(find, webAuthStr);
                if (userPermission == "0")
                {
                    bUserAuth = false;
                    nAuthLevel = 1;
                }
                else if (userPermission == "1")
                {
                    nAuthLevel = 1;
                }

                // AUTHメソッドチェック'UAUTHMTD'
                find = AUTH_METHOD;
                methodPermission = GetKeywordString2(find, webAuthStr);
                // A method value of "2" and a missing value both clear bMethodAut. Only the
                // missing value leaves the level unchanged.
                if (methodPermission == "2")
                {
                    bMethodAut = false;
                    nAuthLevel--;
                }
                else if (methodPermission == string.Empty)
                {
                    bMethodAut = false;
                }
                else
                {
                    nAuthLevel--;
                }

                // User権限、Method権限の確認
                if (nAuthLevel == 2)
                {
                    // User、MethodのON⇔OFFチェックのため、reg_userをチェック
                    // User Authチェック':iUser('var iUser'
                    // Method Authチェック':giAuth('var giAuth'
                    var protHttp = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    // Only at level 2 is /cgi-bin/reg_user asked for the actual settings. The new
                    // protocol object replaces the shared HttpCtrl.
                    HttpCtrl = protHttp;
                    if (bHttps == true)
                    {
                        HttpCtrl.HostAddressHttps = AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes());
                    }

                    nHttpState = -1;
                    string strResponseData = string.Empty;
                    string strRequestData = string.Empty;
                    {
                        // The empty-body POST is sent only to read the reg_user page, which holds
                        // the "var iUser" and "var giAuth" values.
                        nRetcode = HttpCtrl.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", strRequestData,
                                        ref nHttpState, ref strResponseData, bHttps);
                        var protocol = HttpCtrl;
                        if (!protocol.IsSuccess(nRetcode))
                        {
                            // A 404 means reg_user is not available. Both flags are then cleared,
                            // so the user=1 step at RebootCheck still runs.
                            if (404 == nRetcode)
                            {
                                // 権限関数が無いので無権限の旧機種と扱う
                                bUserAuth = false;
                                bMethodAut = false;
                                goto RebootCheck;
                            }
                            nDllRet = nRetcode;
                            goto exit;
                        }

                        // Both flags are reset here, because the UAUTH checks above may already
                        // have cleared them.
                        bUserAuth = true;
                        bMethodAut = true;

                        string strRegUserAuth = string.Empty;
                        string strRegMethodAuth = string.Empty;

                        find = REGUSER_AUTH_TYPE;
                        strRegUserAuth = GetKeywordString(find, strResponseData);
                        strRegUserAuth = strRegUserAuth.Replace(" ", ""); 

                        // After spaces are removed, user auth counts as on only when the value is
                        // exactly "1".
                        if (strRegUserAuth != "1")
                        {
                            bUserAuth = false;
                        }

                        find = REGUSER_AUTH_METHOD;
                        strRegMethodAuth = GetKeywordString(find, strResponseData);
                        strRegMethodAuth = strRegMethodAuth.Replace(" ", ""); 
                        // A giAuth of "2", or no value at all, turns off the method flag that is
                        // later passed to the upload calls.
                        if (strRegMethodAuth == "2" ||
                            strRegMethodAuth == string.Empty)
                        {
                            bMethodAut = false;
                        }

                    }
                }
            RebootCheck:
                // 権限情報が取得できてリブートが必要な場合は、リブート
                if (!bUserAuth) // bMethodAutはReboot不要
                {
                    // Posts user=1, the value the iUser check treats as on. The response is
                    // ignored. The finally block posts user=0 if the upload does not reach sw =
                    // true.
                    HttpCtrl = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    if (bHttps == true)
                    {
                        HttpCtrl.HostAddressHttps = AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes());
                    }
                    nHttpState = -1;
                    string strResponseData = string.Empty;
                    string strRequestData = "user=1";
                    nRetcode = HttpCtrl.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", strRequestData,
                                ref nHttpState, ref strResponseData,bHttps);
                    // カメラは自発的にリブートするので、結果は見ない
                    nRetcode = DeviceCtrl.MakeDllRetCode(DeviceCtrl.DLL_RET_COMMON, (int)DeviceCtrl.DLL_SUCCESS_DETAIL.DLL_SUCCESS);

                    // カメラ情報を更新
                    DeviceCtrl.StGetInfo camInfo = null;
                    // Refreshes the camera info after the user change. Its return code and camInfo
                    // are not used afterwards.
                    DeviceCtrl.GetInfo(iPAddr, nHttpPortNo, strUserName, strPassword, modelName, ref camInfo ,bHttps);
                }
 
                // ファイル内の基本設定部分が変更されないので、ここで実施
                // -------------------------------------------
                // AI-VMD付属版かどうかを判定し、AI-VMD付属版setdataの場合は、AI-VMD付属版専用のアップロード処理を行い終了する。
                if (bAIVMD)
                {
                    // Each install ID is uploaded in turn; the first failure stops the loop and
                    // is checked below.
                    foreach(string installID in installIDs)
                    {
                        nRetcode = UpdateAIVMDSetdata(iPAddr, nHttpPortNo, strUserName, strPassword, strExtentionFile, modelName, installID, bHttps, bMethodAut);                           
                        if (!DeviceCtrl.IsSuccess(nRetcode))
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // The non-AI path sends the file with UpdateSetdataS2 and passes bMethodAut as
                    // the auth flag.
                    nRetcode = UpdateSetdataS2(iPAddr, nHttpPortNo, strUserName, strPassword, strExtentionFile, modelName, bHttps, bMethodAut);
                }
                
                if (!DeviceCtrl.IsSuccess(nRetcode))
                {
                    nDllRet = nRetcode;
                    goto exit;
                }
                // From here on the upload counts as done, so the finally block will not post
                // user=0.
                sw = true;
                // -------------------------------------------
                if (!bAIVMD)
                {
                    // 共通部分を保存
                    CamNetworkInfo mergeCh = null;
                    string dataStr = string.Empty;
                    // The original setdata text is merged back with mergeFlg 1 and no network
                    // info. This restores the basic settings that the S2 file does not change.
                    long mergeFlg = 1;

                    dataStr = System.Text.Encoding.UTF8.GetString(recvData);

                    nRetcode = UploadSetdata3(iPAddr, dataStr, mergeCh, mergeFlg, bHttps);
                    if (!DeviceCtrl.IsSuccess(nRetcode))
                    {
                        nDllRet = nRetcode;
                        goto exit;
                    }
                }
            }
            catch (AdminConsoleException ae)
            {
                var ex = ae;

                // Errors thrown inside the try keep their own code. Any other exception becomes
                // 7021/5002. Both fall through to CheckResult.
                nRetcode = ex.ErrorCode;

                System.Diagnostics.Debug.WriteLine(string.Format("IP:{0} UpdateAISetdataPics:{1}", ipAddress, ex.ToString()));
                SharedInstance.AppLog.WriteOld(ex.ToString());
            }
            catch (Exception ae)
            {
                var ex = ae;

                nRetcode = DeviceCtrl.MakeDllRetCode(7021, 5002);

                System.Diagnostics.Debug.WriteLine(string.Format("IP:{0} UpdateAISetdataPicsError:{1}", ipAddress, ex.ToString()));
                SharedInstance.AppLog.WriteOld(ex.ToString());
            }
            finally
            {
                // Only when user auth was not on and the upload did not complete does it post
                // user=0 and ignore the result. This also runs after the goto exit jumps inside
                // the try.
                if (bUserAuth == false && sw == false)
                {
                    var protHttp = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    HttpCtrl = protHttp;
                    if (bHttps == true)
                    {
                        HttpCtrl.HostAddressHttps = AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes());
                    }
                    nHttpState = -1;
                    string strResponseData = string.Empty;
                    string strRequestData = "user=0";
                    HttpCtrl.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", strRequestData,
                                ref nHttpState, ref strResponseData,bHttps);
                    // カメラは自発的にリブートするので、結果は見ない
                }
            }

            // The two exits return different variables. The goto exit paths return nDllRet, while
            // normal completion and the catch blocks return nRetcode.
            goto CheckResult;

        exit:
            return nDllRet;

        CheckResult:
            return nRetcode;
        }
        #endregion

        #region AI-VMD対応版設定ファイルアップロード

        /// <summary>
        /// Uploads one AI-VMD preference file for one install ID as a multipart POST, stores the
        /// camera's response, and then waits for the camera to reboot and answer again. All
        /// failures inside the try are returned as codes, not thrown.
        /// </summary>
        private int UpdateAIVMDSetdata( IPAddress iPAddr,
            int nHttpPortNo,
            string strUserName,
            string strPassword,
            string strExtentionFile,
            string modelName,
            string installId,
            bool bHttps,
            bool bAuth )
        {
            int nDllRet;

            object[] objText;
            List<HttpContent> contents = null;
            string strResponseData = null;
            string strfilename = null;
            int recvState;
            string ipAddress = AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes());

            try
            {
                int nTimoutSec;
                DateTime preUpload = DateTime.Now;

                // Replaces the shared HttpCtrl with a new connection for this upload.
                var protocol = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                HttpCtrl = protocol;
                if (bHttps == true)
                {
                    HttpCtrl.HostAddressHttps = AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes());
                }
                recvState = -1;
                strResponseData = string.Empty;

                // --- アップロードタイムアウト時間を事前計算 ---
                nTimoutSec = CalculateVersionUpSendTimeout(strExtentionFile);

                // The send timeout is worked out from the file, and the receive timeout is set to
                // the same value.
                HttpCtrl.TimeoutSend = nTimoutSec;
                HttpCtrl.TimeoutRecv = HttpCtrl.TimeoutSend;

                // --- 本文と添付ファイルで設定ファイルを送口 ---
                contents = new List<HttpContent>();

                // HTTPリクエストに設定ファイル名を追加
                strfilename = Path.GetFileName(strExtentionFile);
                System.Diagnostics.Debug.WriteLine(string.Format("IP:{0} Now Sending... new AI-VMD setdata data! Send timeout:{1}", ipAddress, nTimoutSec));
                // This part carries only the file name. The file's contents are read from
                // strExtentionFile by HttpPostOld.
                contents.Add(new HttpContent(ProtocolHttp.ContentType.FILE, "preferenceInfo", strfilename));

                // HTTPリクエストにカメラの識別IDを追加
                contents.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "installId", installId, ProtocolHttp.EncryptType.NONE));

                // HTTPリクエストにアプリケーションバックアップ＆リストアの方法を追加
                contents.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "methodName", "restoreApplicationPreference", ProtocolHttp.EncryptType.NONE));

                // アップロード先のURLを作成
                objText = new object[] { installId, strfilename };
                // The install ID and file name go into the query string as well as the multipart
                // fields.
                string str = string.Format(null, "/cgi-bin/adam_restoreAppPref.cgi?methodName=restoreApplicationPreference&installId={0:s}&preferenceInfo={1:s}", objText);

                var protocol4 = HttpCtrl;
                {
                    // bAuth comes from the caller's method-auth flag. On success, the response
                    // body is kept in m_AIPropData.AI_VMD_UL_Result for GetAISetResult.
                    nDllRet = protocol4.HttpPostOld(str, new System.Collections.ObjectModel.ReadOnlyCollection<HttpContent>(contents), strExtentionFile,
                                ref recvState, ref strResponseData, bAuth, ProtocolHttp.PostType.MULTIPART_FORMDATA, 1);
                    var protocol3 = HttpCtrl;
                    if (!protocol3.IsSuccess(nDllRet))
                    {
                        objText = new object[] { HttpCtrl.UriText, "upload", recvState, strResponseData, HttpCtrl.LastOsError };
                        SharedInstance.AppLog.WriteOld(string.Format(null, "CGI Err: Uri:{0:s} cgi:{1:s} httpState:{2:d} httpRes:{3:s} .NetErrText{4:s}", objText));

                        // The HTTP state becomes the detail part of the error code. The catch
                        // below in this same method turns it into the return value.
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(7021, recvState));
                    }

                    // アップロード結果を保持しておく
                    m_AIPropData.AI_VMD_UL_Result = strResponseData;
                }

                // ------------------------------------------------------------
                // アップロード後、実際に再起動がかかるので待つ。
                // ------------------------------------------------------------
                TimeSpan preUploadSpan = DateTime.Now - preUpload;
                DateTime uploaded = DateTime.Now;
                System.Diagnostics.Debug.WriteLine(string.Format("{0} IP:{1} ファイル送信所要時間:{2}   Now waiting for reboot...",
                    uploaded.ToString(), ipAddress, preUploadSpan.ToString()));

                // 再起動して本番で使うパスで正しく疎通するまで待つ
                DateTime prevRebootWaitBegin = DateTime.Now;
                {

                    // 再起動したら導通しないことが想定されるので一旦ping実施
                    if (DeviceCtrl.ChkBoxPing == true) // ping使う
                    {
                        // DeviceCtrl.ChkBoxPing chooses between the ping-first wait and the
                        // HTTP-only wait. Both give up after about 60 seconds with 5017/2018.
                        nDllRet = WaitForEndofUpdateAIVMDSetdata(iPAddr, nHttpPortNo, strUserName, strPassword, bHttps);
                        if (!DeviceCtrl.IsSuccess(nDllRet))
                        {
                            goto exit;
                        }
                    }
                    else // ping使わない
                    {
                        nDllRet = WaitForRebootAIVMDSetdataNotPing(iPAddr, nHttpPortNo, strUserName, strPassword, bHttps);
                        if (!DeviceCtrl.IsSuccess(nDllRet))
                        {
                            goto exit;
                        }

                    }

                    // この時間はNVRのパフォーマンスには関係ないが、もし遅い場合はどこかにボトルネックがあるかも知れないので貴重な情報でもある。
                    TimeSpan preRebootWaitSpan = DateTime.Now - prevRebootWaitBegin;
                    var end = DateTime.Now;
                    SharedInstance.AppLog.WriteOldDebug(string.Format("{0} IP:{1} 設定アップロードに伴う、カメラの自発的再起動待ち所要時間:{2}",
                        end.ToString(), ipAddress, preRebootWaitSpan.ToString()));

                    // Both reboot waits return success themselves; this sets the code again after
                    // the timing log.
                    nDllRet = DeviceCtrl.MakeDllRetCode(DeviceCtrl.DLL_RET_COMMON, (int)DeviceCtrl.DLL_SUCCESS_DETAIL.DLL_SUCCESS);
                }
            }
            catch (AdminConsoleException ae)
            {
                var ex = ae;

                // nDllRet is set from the exception's own error code, or to 7021/5002 for any
                // other exception.
                nDllRet = ex.ErrorCode;

                System.Diagnostics.Debug.WriteLine(string.Format("IP:{0} UpdateSetdataPics:{1}", ipAddress, ex.ToString()));
                SharedInstance.AppLog.WriteOld(ex.ToString());
            }
            catch (Exception ae)
            {
                var ex = ae;

                nDllRet = DeviceCtrl.MakeDllRetCode(7021, 5002);

                System.Diagnostics.Debug.WriteLine(string.Format("IP:{0} UpdateSetdataPicsError:{1}", ipAddress, ex.ToString()));
                SharedInstance.AppLog.WriteOld(ex.ToString());
            }
            finally
            {

            }

        exit:
            return nDllRet;
        }
        #endregion

        #region AI-VMD対応版設定ファイル再起動待ち
        /// <summary>
        /// Waits for the camera to come back after an AI-VMD upload by pinging it and then calling
        /// GetInfo. It returns success once GetInfo succeeds or reports a non-403 error detail in
        /// the 400s or 500s, and 5017/2018 once more than 60 seconds have passed.
        /// </summary>
        private int WaitForEndofUpdateAIVMDSetdata(IPAddress iPAddress,
                                 int httpPortNo,
                                 string userName,
                                 string password,
                                 bool bHttps)
        {
            const bool	RUNNED_ON_STATUS = true;

            int retCode;
            DeviceCtrl.StGetInfo info = null;

            // A one-second pause comes before polling, and the 60-second limit is counted from
            // after this pause.
            System.Threading.Thread.Sleep(1000);
            DateTime checkBegin = DateTime.Now;

            var pingIcmp = new ProtocolIcmp();


            while (true)
            {
                retCode = pingIcmp.Ping(iPAddress);
                // GetInfo is tried only after a successful ping. A failed ping goes straight to
                // the timeout check and the 5-second sleep.
                if (RUNNED_ON_STATUS == pingIcmp.IsSuccess(retCode))
                {
                    string str = string.Empty;
                    retCode = DeviceCtrl.GetInfo(this.DeviceType, iPAddress, httpPortNo, userName, password, str, ref info, bHttps);
                    if (RUNNED_ON_STATUS == DeviceCtrl.IsSuccess(retCode))
                    {
                        // 起動完了
                        break;
                    }
                    else
                    {
                        // 認証エラー以外
                        if (403 != DeviceCtrl.GetDllErrDetail(retCode))
                        {
                            // A 403 means authentication failed, and polling continues. Any other
                            // detail from 400 to 599 counts as the camera answering: for example,
                            // 404/100 and 503/100 give 4 and 5. A detail such as 2018 gives 20 and
                            // keeps polling.
                            int errorCode = DeviceCtrl.GetDllErrDetail(retCode) / 100;
                            if ((4 == errorCode) ||
                                (5 == errorCode))
                            {
                                // 再起動完了
                                break;
                            }
                        }
                    }
                }

                TimeSpan spanSkippyPing = DateTime.Now - checkBegin;
                // Elapsed time is checked only after a failed attempt, so the wait ends with the
                // first failed attempt that finishes past 60 seconds.
                if ((int)spanSkippyPing.TotalSeconds > 60)
                {
                    // 一気過ぎたらとりあえずエラー扱い
                    goto NotSkippyError;
                }
                System.Threading.Thread.Sleep(5000);
            }

            retCode = DeviceCtrl.MakeDllRetCode(DeviceCtrl.DLL_RET_COMMON, (int)DeviceCtrl.DLL_SUCCESS_DETAIL.DLL_SUCCESS);
            goto Exit;

        // The timeout error uses the fixed code 5017/2018.
        NotSkippyError:
            retCode = DeviceCtrl.MakeDllRetCode(5017, 2018);
        Exit:

            return retCode;
        }
        #endregion

        #region AI-VMD対応版設定ファイル再起動を待つ(ping不使用時)
        /// <summary>
        /// Waits for the camera to come back by calling GetInfo only, without pinging. It returns
        /// success immediately if the first call succeeds.
        /// </summary>
        private int WaitForRebootAIVMDSetdataNotPing(IPAddress ipAddr, int httpPort, string userName, string password,
            bool bHttps)
        {
            const bool RUNNED_ON_STATUS = true;
            int nDllRet;

            DeviceCtrl.StGetInfo info = null;
            int NetError;

            System.Threading.Thread.Sleep(1000);
            var pingStartTime = DateTime.Now;

            var pingIcmp = new ProtocolIcmp();
            info = null;
     
            string Camin = string.Empty;
        
            // The first try follows the one-second pause with no extra delay. The 60-second limit
            // is counted from that pause.
            nDllRet = DeviceCtrl.GetInfo(this.DeviceType, ipAddr, httpPort, userName, password, Camin, ref info, bHttps);

            if (RUNNED_ON_STATUS != DeviceCtrl.IsSuccess(nDllRet))
            {
                while (RUNNED_ON_STATUS != DeviceCtrl.IsSuccess(nDllRet))
                {
                    // Here, unlike the ping-based wait, 403 also ends the wait as success, because
                    // 403/100 is 4.
                    NetError = DeviceCtrl.GetDllErrDetail(nDllRet) / 100;

                    if ((4 == NetError) || (5 == NetError))
                    {
                        // 再起動完了
                        goto SucsessEnd;
                    }
                    else
                    {
                        TimeSpan span = DateTime.Now - pingStartTime;
                        // After more than 60 seconds of failed attempts, the wait gives up with
                        // 5017/2018. Otherwise it sleeps 5 seconds before the next GetInfo.
                        if ((int)span.TotalSeconds > 60)
                        {
                            // 一気過ぎたらとりあえずエラー扱い
                            goto ErrorEnd;
                        }
                        System.Threading.Thread.Sleep(5000);
                    }
                    Camin = string.Empty;
                    // A successful retry ends the loop and falls through to the success code.
                    nDllRet = DeviceCtrl.GetInfo(this.DeviceType, ipAddr, httpPort, userName, password, Camin, ref info, bHttps);
                }
            }
            goto SucsessEnd;

        ErrorEnd:
            nDllRet = DeviceCtrl.MakeDllRetCode(5017, 2018);
            goto Exit;

        SucsessEnd:
            nDllRet = DeviceCtrl.MakeDllRetCode(DeviceCtrl.DLL_RET_COMMON, (int)DeviceCtrl.DLL_SUCCESS_DETAIL.DLL_SUCCESS);
        Exit:
            return nDllRet;
        }
        #endregion
    }
}
