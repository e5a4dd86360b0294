/*
 * Drives one camera model over HTTP CGI calls: it downloads the camera's setup data, scene file
 * and system log to disk, and uploads a setup data or scene file back to it. Before an upload, the
 * code reads the camera's setdata and, in one case, its reg_user page to learn the authentication
 * settings. Where needed it switches protection off with user=1, posts the file, waits for the
 * camera to restart, and posts user=0 from a finally block. The admin user name, password and HTTP
 * port live in inherited fields that the upload methods set and the download methods read, so they
 * must be filled before DownloadSetupFile runs. Steps report DeviceCtrl result codes, and most
 * exceptions are caught, logged and turned into such codes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// Reuses the base class's setdata download, setdata merging and reboot handling, and overrides
    /// the model number, the file transfer paths, the wait times and the list of CGI calls built
    /// from a setdata text.
    /// </summary>
    public class CamCtrlSetdataS2 : CamCtrlSetdata3
    {

    /// <summary>
    /// マルチキャスト アドレス テーブル ST3（ Config3 ）
    /// </summary>
    private static String[] SET_H264_MULTI_ADDR_ST3_TBL =
    {
        "H264MLADD_3",
        "H264MLPORT_3",
    };


    /// <summary>
    /// マルチキャスト アドレス テーブル ST4（ Config4 ）
    /// </summary>
    private static String[] SET_H264_MULTI_ADDR_ST4_TBL =
    {
        "H264MLADD_4",
        "H264MLPORT_4",
    };

    /// <summary>
    /// Key looked up in the camera's setdata text. A value of "0" means protection must be switched
    /// off before the upload, and "1" or "0" keeps the reg_user page from being queried.
    /// </summary>
    private static string AUTH_TYPE = "UAUTH";

    /// <summary>
    /// Second setdata key. A value of "2", or no value at all, makes the upload post without
    /// authentication (bNoauthL false); any non-empty value lowers uploadSetting by one.
    /// </summary>
    private static string AUTH_METHOD = "UAUTHMTD";

    /// <summary>
    /// Key passed to GetKeywordString to take a value out of the reg_user response. After spaces
    /// are removed, anything other than "1" marks protection as needing to be switched off.
    /// </summary>
    private static string REGUSER_AUTH_TYPE = "var iUser";

    /// <summary>
    /// Key for the reg_user response. After spaces are removed, a value of "2" or an empty value
    /// makes the upload post without authentication.
    /// </summary>
    private static string REGUSER_AUTH_METHOD = "var giAuth";

    /// <summary>
    /// カメラの型番
    /// </summary>
    public override int ModelNo
    {
        get
        {
            // Fixed model number reported for this class in place of the base class's value.
            return 132;
        }
    }

    public CamCtrlSetdataS2()
        : base()
    {
        // nop
    }         

    /// <summary>
    /// セットアップファイルの取得
    /// </summary>
    /// <param name="ipAddr">IPアドレス</param>
    /// <param name="strWinSavePath">PC側保存path</param>
    /// <param name="strWinSaveFileName">PC側保存ファイル名</param>
    /// <returns></returns>
    public override int DownloadSetupFile(IPAddress ipAddr, String strWinSavePath, String strWinSaveFileName, [MarshalAs(UnmanagedType.U1)] Boolean bHttps)
    {
        int ret;
        int httpPortNo;
        String setdatapicsuserName;
        String setdatapicspassword;
        Byte[] setdata;
        String substWinSavePath;
        String strSetData;

        // Copies the credentials from the instance fields, so the upload methods, or whatever sets
        // these fields, must have filled them first.
        httpPortNo = this.m_nHttpPortNo;
        setdatapicsuserName = this.m_strAdminUserName;
        setdatapicspassword = this.m_strAdminPassword;
        setdata = null;

        // setup_data.dat 取得
        ret = this.DownloadFile_S2(ipAddr, httpPortNo, setdatapicsuserName, setdatapicspassword, strWinSavePath, strWinSaveFileName, 0, bHttps);
        if (!DeviceCtrl.IsSuccess(ret))
        {
            return ret;
        }
        // sdcard?cmd=bkup_settings 実行
        ret = SDCardChangeCameraS2(ipAddr, strWinSavePath, strWinSaveFileName, bHttps);
        if (!DeviceCtrl.IsSuccess(ret))
        {
            return ret;
        }
        // set_dataファイル書き出し
        ret = this.GetSetdata(ipAddr, ref setdata, bHttps);
        if (!DeviceCtrl.IsSuccess(ret))
        {
            return ret;
        }

        // setdataファイルを保存
        substWinSavePath = Path.Combine(strWinSavePath, "ViewingData");
        if (!Directory.Exists(substWinSavePath))
        {
            Directory.CreateDirectory(substWinSavePath);
        }
        strSetData = Encoding.UTF8.GetString(setdata);
        DiffControl dc = new DiffControl();
        dc.SaveCGIFile(strSetData, substWinSavePath, strWinSaveFileName);

        return ret;
    }

    /// <summary>
    /// シーンファイルの取得
    /// </summary>
    /// <param name="ipAddr">IPアドレス</param>
    /// <param name="strWinSavePath">PC側保存path</param>
    /// <param name="strWinSaveFileName">PC側保存ファイル名</param>
    /// <returns></returns>
    public override int DownloadSceneFile(IPAddress ipAddr, String strWinSavePath, String strWinSaveFileName, [MarshalAs(UnmanagedType.U1)] Boolean bHttps)
    {
        int ret;
        int httpPortNo;
        String setdatapicsuserName;
        String setdatapicspassword;

        httpPortNo = this.m_nHttpPortNo;
        setdatapicsuserName = this.m_strAdminUserName;
        setdatapicspassword = this.m_strAdminPassword;

        // scene.txt 取得
        ret = this.DownloadFile_S2(ipAddr, httpPortNo, setdatapicsuserName, setdatapicspassword, strWinSavePath, strWinSaveFileName, 2, bHttps);
        DeviceCtrl.IsSuccess(ret);
        return ret;
    }

    /// <summary>
    /// ログファイルの取得
    /// </summary>
    /// <param name="iPAddr">IPアドレス</param>
    /// <param name="strSaveRootPath">PC側保存path</param>
    /// <returns></returns>
    public override int DownloadLog(IPAddress iPAddr, int nHttpPortNo, int nFtpPortNo, int telnetPortNo,
                                    String strUserName, String strPassword, String strSaveRootPath, String modelName,
                                    ref DeviceCtrl.StGetInfo getInfo, [MarshalAs(UnmanagedType.U1)] Boolean bHttps)
    {
        int ret;
        String strWinSavePath;               // ハードディスク上で、保存先のパス
        String strWinSaveFileName;
        DeviceCtrl.StGetInfo stGetInfo;

        try
        {
            // The struct is copied so the folder name is built from a local value. The file name
            // below still reads getInfo directly.
            stGetInfo = getInfo;
            // カレントフォルダに機種毎に保存する
            strWinSavePath = Path.Combine(strSaveRootPath, CreateSaveLogFolderName(stGetInfo.name, iPAddr, stGetInfo.ver));
            strWinSavePath = Path.Combine(strWinSavePath, "Logs");
            if (!Directory.Exists(strWinSavePath))
            {
                Directory.CreateDirectory(strWinSavePath);
            }

            // For name "X" and version "2.1", the base name is "X_<ip text>_v2.1". DownloadFile_S2
            // with type 1 appends ".tgz" and fetches kind=systemlog.
            strWinSaveFileName = String.Format(null, "{0:s}_{1:s}_v{2:s}", getInfo.name, ConvertIp.ToString(iPAddr.GetAddressBytes()), getInfo.ver);
            ret = DownloadFile_S2(iPAddr, nHttpPortNo, strUserName, strPassword, strWinSavePath, strWinSaveFileName, 1, bHttps);
        }
        catch (Exception ex)
        {
            SharedInstance.AppLog.WriteOld(ex.ToString());
            // Any exception, including a failure to create the folder, is returned as this one
            // fixed code instead of propagating.
            ret = DeviceCtrl.MakeDllRetCode(5007, 5015);
        }
        finally
        {
        }

        return ret;
    }

    /// <summary>
    /// シーンファイルの更新
    /// </summary>
    /// <param name="ipAddr">アドレス</param>
    /// <param name="httpPortNo">httpポート番号</param>
    /// <param name="userName">ユーザー名</param>
    /// <param name="password">パスワード</param>
    /// <returns></returns>
    public override int UploadPropertySceneFile(IPAddress ipAddr, int httpPortNo, String userName, String password, String uploadFileName, String modelName, [MarshalAs(UnmanagedType.U1)] Boolean bHttps)
    {
        Boolean bFlg = true;
        int ret = 0;
        int uploadSetting;
        Boolean bNoauthR;
        Boolean bNoauthL;
        AdminConsoleException exception = null;

        byte[] regUserData;
        String regUserDataStr;
        String strAuth;

        String regAuth;

        string modelNamePath = null;
        string extension;

        string strIpAddr;
        Boolean flag;

        // ------------------------------------------------------------
        // 認証設定取得用変数
        ProtocolHttp http = null;
        ProtocolHttp http2 = null;
        int iTemp;
        string strTemp = null;

        // ------------------------------------------------------------


        DeviceCtrl.StGetInfo stGetInfo = null;
        regUserData = null;
        regUserDataStr = null;
        strAuth = null;
        regAuth = null;
        extension = null;
        strIpAddr = null;

        // Stores the credentials in the instance fields that GetSetdata and the download helpers
        // read.
        this.m_strAdminUserName = userName;
        this.m_strAdminPassword = password;
        this.m_nHttpPortNo = httpPortNo;

        bNoauthR = true;
        bNoauthL = true;
        // uploadSetting starts at 2 and is lowered by the two setdata checks below. The reg_user
        // page is queried only if it is still 2 afterwards.
        uploadSetting = 2;

        flag = false;

        // ------------------------------------------------------------
        extension = Path.GetExtension(uploadFileName);
        // A file without a .txt extension (case-insensitive) is rejected. The exception is thrown
        // before the try, so it reaches the caller instead of being returned as a code.
        if (string.Compare(extension, ".txt", true, CultureInfo.CurrentCulture) != 0)
        {
            ret = DeviceCtrl.MakeDllRetCode((int)(DeviceCtrl.RG_SETTING_ERR.RG_SETTING_ERR_UPLOAD_SETDATAGET), (int)(DeviceCtrl.RAD_SETTING_ERR.RAD_SETTING_ERR_NONE_SD));
            throw new AdminConsoleException(ret);
        }

        strIpAddr = ConvertIp.ToString(ipAddr.GetAddressBytes());

        try
        {
            Int32 modelNo = -1;
            Int32 BRouter = -1;

            modelNamePath = Path.GetFileNameWithoutExtension(uploadFileName);

            // The file name without extension must map to a model through ChangeModelNo. Otherwise
            // the exception raised here is caught below and its code returned.
            if (!DeviceInfoBasic.ChangeModelNo(modelNamePath, ref modelNo, ref BRouter))
            {
                ret = DeviceCtrl.MakeDllRetCode((int)(DeviceCtrl.RG_SETTING_ERR.RG_SETTING_ERR_UPLOAD_SETDATAGET), (int)(DeviceCtrl.RAD_SETTING_ERR.RAD_SETTING_ERR_NONE_SD));
                throw new AdminConsoleException(ret);
            }

            regUserData = null;

            ret = this.GetSetdata(ipAddr, ref regUserData, bHttps);
            if (!DeviceCtrl.IsSuccess(ret))
            {
                // Returning here still runs the finally block. bNoauthR is still true at this
                // point, so no user=0 request is sent.
                return ret;
            }

            regUserDataStr = Encoding.UTF8.GetString(regUserData);

            strTemp = String.Empty;
            strAuth = String.Empty;

            regAuth = AUTH_TYPE;
            strTemp = GetKeywordString2(regAuth, regUserDataStr);

            // "0" means protection is on and must be switched off. Both "0" and "1" set
            // uploadSetting to 1; any other value leaves it at 2.
            if (strTemp == "0")
            {
                bNoauthR = false;
                uploadSetting = 1;
            }
            else
            {
                uploadSetting = strTemp == "1" ? 1 : uploadSetting;
            }

            regAuth = AUTH_METHOD;
            strAuth = GetKeywordString2(regAuth, regUserDataStr);

            // Worked cases: UAUTH "1" with UAUTHMTD "1" gives 1-1=0, so no reg_user query. UAUTH
            // empty with UAUTHMTD empty stays at 2, so the page is queried. UAUTH "0" with
            // UAUTHMTD "2" gives 0.
            if (strAuth == "2")
            {
                bNoauthL = false;
                uploadSetting = uploadSetting - 1;
            }
            else if (strAuth == string.Empty)
            {
                bNoauthL = false;
            }
            else
            {
                uploadSetting = uploadSetting - 1;
            }

            // Reached only when UAUTH is neither "0" nor "1" and UAUTHMTD is empty. The same
            // settings are then read from the reg_user page instead.
            if (uploadSetting == 2)
            {
                http2 = new ProtocolHttp(ipAddr, httpPortNo, userName, password);
                http = http2;
                if (bHttps == bFlg)
                {
                    http2.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
                }

                iTemp = -1;
                strAuth = string.Empty;
                regAuth = string.Empty;

                // An empty POST body reads the page without changing anything. The response text
                // comes back in strAuth.
                ret = http.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", regAuth, ref iTemp, ref strAuth, bHttps);
                if (!http.IsSuccess(ret))
                {
                    // A 404 means the page is missing. Both flags are then cleared, so protection
                    // is switched off and the upload posts without authentication. Any other
                    // failure returns the HTTP result at once.
                    if (404 == ret)
                    {
                        bNoauthR = false;
                        bNoauthL = false;
                    }
                    else
                    {
                        return ret;
                    }
                }
                else
                {
                    // The flags are reset to true so that only the values parsed from the response
                    // decide them, not the setdata checks above.
                    bNoauthR = true;
                    bNoauthL = true;
                    iTemp = -1;
                    regAuth = string.Empty;

                    regAuth = REGUSER_AUTH_TYPE;
                    regAuth = GetKeywordString(regAuth, strAuth);
                    regAuth = regAuth.Replace(" ", "");

                    if (regAuth != "1")
                    {
                        bNoauthR = false;
                    }

                    regAuth = REGUSER_AUTH_METHOD;
                    regUserDataStr = GetKeywordString(regAuth, strAuth);
                    regUserDataStr = regUserDataStr.Replace(" ", "");

                    if ((regUserDataStr == "2") || ((regUserDataStr == string.Empty)))
                    {
                        bNoauthL = false;
                    }
                }
            }

            // user=1 認証OFFに設定
            if (!bNoauthR)
            {
                http2 = new ProtocolHttp(ipAddr, httpPortNo, userName, password);
                http = http2;
                if (bHttps == bFlg)
                {
                    http2.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
                }
                iTemp = -1;
                strTemp = string.Empty;
                regAuth = "user=1";
                // The return value of this POST is not checked. ret is set to success in any case
                // before the upload.
                http.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", regAuth, ref iTemp, ref strTemp, bHttps);

                ret = DeviceCtrl.MakeDllRetCode(DeviceCtrl.RAD_NORMAL_ALL, DeviceCtrl.RAD_NORMAL_ALL);
                stGetInfo = null;
                // Queries the camera's information again after the change. Its return value and
                // the stGetInfo it fills are not used afterwards.
                DeviceCtrl.GetInfo(ipAddr, httpPortNo, userName, password, modelName, ref stGetInfo, bHttps);
            }

            // bNoauthL is passed as the bAuth argument of UpdateSceneFileS2, so false means the
            // scene file is posted without authentication.
            ret = UpdateSceneFileS2(ipAddr, httpPortNo, userName, password, uploadFileName, modelName, bHttps, bNoauthL);
            // update失敗
            if (!DeviceCtrl.IsSuccess(ret))
            {
                return ret;
            }
        }
        catch (AdminConsoleException appException)
        {
            // Exceptions carrying a code, such as the ChangeModelNo failure, return that code.
            // Other exceptions return the RAD_SETTING_ERR_UNKNOWN code.
            exception = appException;
            ret = exception.ErrorCode;
            Debug.WriteLine(String.Format("IP:{0} UpdateSetdataPics:{1}", strIpAddr, exception.ToString()));
            SharedInstance.AppLog.WriteOld(exception.ToString());
        }
        catch (Exception ex)
        {
            ret = DeviceCtrl.MakeDllRetCode((int)(DeviceCtrl.RG_SETTING_ERR.RG_SETTING_ERR_UPLOAD_SETDATAGET), (int)(DeviceCtrl.RAD_SETTING_ERR.RAD_SETTING_ERR_UNKNOWN));
            Debug.WriteLine(String.Format("IP:{0} UpdateSetdataPicsError:{1}", strIpAddr, ex.ToString()));
            SharedInstance.AppLog.WriteOld(ex.ToString());
        }
        finally
        {
            // flag is never set to true in this method, so user=0 is posted whenever protection
            // was switched off, whether the upload worked or not. The result of that POST is not
            // checked.
            if (!bNoauthR && !flag)
            {
                http2 = new ProtocolHttp(ipAddr, httpPortNo, userName, password);
                http = http2;
                if (bHttps == bFlg)
                {
                    http2.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
                }
                iTemp = -1;
                strAuth = string.Empty;
                regAuth = "user=0";
                http.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", regAuth, ref iTemp, ref strAuth, bHttps);

                // The restore sets ret to success unless an error code was caught.
                if (DeviceCtrl.IsSuccess(ret))
                    ret = DeviceCtrl.MakeDllRetCode(DeviceCtrl.RAD_NORMAL_ALL, DeviceCtrl.RAD_NORMAL_ALL);
            }
        }

        return ret;
    }
    
    /// <summary>
    /// ファーム更新待機.
    /// </summary>
    /// <param name="iPAddress">IPアドレス</param>
    /// <param name="httpPortNo">ポート番号</param>
    /// <param name="userName">ログイン名</param>
    /// <param name="password">ログインパスワード</param>
    /// <returns></returns>
    protected override int WaitForEndofUpdateFirmware(IPAddress iPAddress, int httpPortNo, String userName, String password, [MarshalAs(UnmanagedType.U1)] Boolean bHttps)
    {
        // Waits a fixed 90 seconds before the base class's check for the end of the update.
        Thread.Sleep(90 * 1000);

        return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
    }

    /// <summary>
    /// ファーム更新時の再起動待機.
    /// </summary>
    /// <returns></returns>
    protected override int WaitForReboot()
    {
        // Only sleeps 90 seconds and always reports success; the camera is not contacted.
        Thread.Sleep(90 * 1000);

        return DeviceCtrl.MakeDllRetCode(DeviceCtrl.RAD_NORMAL_ALL, DeviceCtrl.RAD_NORMAL_ALL);
    }

    #region 共通関数
    /// <summary>
    /// プロパティのアップロード.
    /// </summary>
    /// <param name="iPAddr">IPアドレス</param>
    /// <param name="nHttpPortNo">httpポート番号</param>
    /// <param name="strUserName">httpログイン名</param>
    /// <param name="strPassword">httpログインパスワード</param>
    /// <param name="strExtentionFile">dlファイルパス</param>
    /// <param name="modelName">機種名</param>
    /// <returns></returns>
    protected override int UploadPropertyS2(IPAddress iPAddr, int nHttpPortNo, String strUserName, String strPassword, String strExtentionFile, String modelName, [MarshalAs(UnmanagedType.U1)] Boolean bHttps)
    {
        bool bFlg = true;
        int ret = 0;
        int uploadSetting;
        Boolean bNoauthR;
        Boolean bNoauthL;
        AdminConsoleException exception = null;

        byte[] regUserData;
        String regUserDataStr;
        String strAuth;

        String regAuth;

        string modelNamePath = null;
        string extension;

        string strIpAddr;
        Boolean flag;

        // ------------------------------------------------------------
        // 認証設定取得用変数
        ProtocolHttp http = null;
        ProtocolHttp http2 = null;
        int iTemp;
        string strTemp = null;

        // ------------------------------------------------------------

        DeviceCtrl.StGetInfo stGetInfo = null;
        regUserData = null;
        regUserDataStr = null;
        strAuth = null;
        regAuth = null;
        extension = null;
        strIpAddr = null;

        // As in the scene upload, these fields are the credentials that GetSetdata and the later
        // helpers read.
        this.m_strAdminUserName = strUserName;
        this.m_strAdminPassword = strPassword;
        this.m_nHttpPortNo = nHttpPortNo;

        bNoauthR = true;
        bNoauthL = true;
        uploadSetting = 2;

        flag = false;

        // bugFlag holds the old UploadCam[1] value so the finally block can put it back.
        Boolean bugFlag = false;
        Int32 BRouter = -1;

        // ------------------------------------------------------------
        extension = Path.GetExtension(strExtentionFile);
        // Only files with a .dat extension (case-insensitive) are accepted. This throw happens
        // outside the try and reaches the caller.
        if (string.Compare(extension, ".dat", true, CultureInfo.CurrentCulture) != 0)
        {
            ret = DeviceCtrl.MakeDllRetCode((int)(DeviceCtrl.RG_SETTING_ERR.RG_SETTING_ERR_UPLOAD_SETDATAGET), (int)(DeviceCtrl.RAD_SETTING_ERR.RAD_SETTING_ERR_NONE_SD));
            throw new AdminConsoleException(ret);
        }

        strIpAddr = ConvertIp.ToString(iPAddr.GetAddressBytes());

        try
        {
            Int32 modelNo = -1;

            modelNamePath = Path.GetFileNameWithoutExtension(strExtentionFile);

            if (!DeviceInfoBasic.ChangeModelNo(modelNamePath, ref modelNo, ref BRouter))
            {
                ret = DeviceCtrl.MakeDllRetCode((int)(DeviceCtrl.RG_SETTING_ERR.RG_SETTING_ERR_UPLOAD_SETDATAGET), (int)(DeviceCtrl.RAD_SETTING_ERR.RAD_SETTING_ERR_NONE_SD));
                throw new AdminConsoleException(ret);
            }

            // When ChangeModelNo returns 193 in BRouter, UploadCam[1] is forced to true for the
            // rest of this call. That is the flag Setdata3ParamMergeFlgToUpload checks before
            // adding its four multicast CGI calls.
            if (BRouter == 193)
            {
                bugFlag = DeviceCtrl.UploadCam[1];
                DeviceCtrl.UploadCam[1] = true;
            }

            regUserData = null;

            // The setdata read here is used twice: to find the authentication settings, and after
            // the upload, as the text passed to UploadSetdata3.
            ret = GetSetdata(iPAddr, ref regUserData, bHttps);
            if (!DeviceCtrl.IsSuccess(ret))
            {
                return ret;
            }
            regUserDataStr = Encoding.UTF8.GetString(regUserData);

            strTemp = String.Empty;
            strAuth = String.Empty;

            regAuth = AUTH_TYPE;
            strTemp = GetKeywordString2(regAuth, regUserDataStr);

            if (strTemp == "0")
            {
                bNoauthR = false;
                uploadSetting = 1;
            }
            else
            {
                uploadSetting = strTemp == "1" ? 1 : uploadSetting;
            }

            regAuth = AUTH_METHOD;
            strAuth = GetKeywordString2(regAuth, regUserDataStr);

            if (strAuth == "2")
            {
                bNoauthL = false;
                uploadSetting = uploadSetting - 1;
            }
            else if (strAuth == string.Empty)
            {
                bNoauthL = false;
            }
            else
            {
                uploadSetting = uploadSetting - 1;
            }

            // Same decision as in the scene upload: the reg_user page is queried only if both
            // setdata checks left uploadSetting at 2.
            if (uploadSetting == 2)
            {
                http2 = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                http = http2;
                if (bHttps == bFlg)
                {
                    http2.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                }

                iTemp = -1;
                strAuth = string.Empty;
                regAuth = string.Empty;

                ret = http.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", regAuth, ref iTemp, ref strAuth, bHttps);
                if (!http.IsSuccess(ret))
                {
                    if (404 == ret)
                    {
                        bNoauthR = false;
                        bNoauthL = false;
                    }
                    else
                    {
                        return ret;
                    }
                }
                else
                {
                    bNoauthR = true;
                    bNoauthL = true;
                    iTemp = -1;
                    regAuth = string.Empty;

                    regAuth = REGUSER_AUTH_TYPE;
                    regAuth = GetKeywordString(regAuth, strAuth);
                    regAuth = regAuth.Replace(" ", "");

                    if (regAuth != "1")
                    {
                        bNoauthR = false;
                    }

                    regAuth = REGUSER_AUTH_METHOD;
                    regUserDataStr = GetKeywordString(regAuth, strAuth);
                    regUserDataStr = regUserDataStr.Replace(" ", "");

                    if ((regUserDataStr == "2") || ((regUserDataStr == string.Empty)))
                    {
                        bNoauthL = false;
                    }
                }
            }

            // user=1 認証OFFに設定
            if (!bNoauthR)
            {
                http2 = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                http = http2;
                if (bHttps == bFlg)
                {
                    http2.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                }

                iTemp = -1;
                strTemp = string.Empty;
                regAuth = "user=1";
                http.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", regAuth, ref iTemp, ref strTemp, bHttps);

                ret = DeviceCtrl.MakeDllRetCode(DeviceCtrl.RAD_NORMAL_ALL, DeviceCtrl.RAD_NORMAL_ALL);
                stGetInfo = null;
                DeviceCtrl.GetInfo(iPAddr, nHttpPortNo, strUserName, strPassword, modelName, ref stGetInfo, bHttps);
            }

            // Posts the .dat file and waits for the camera to restart. bNoauthL chooses whether
            // the post uses authentication.
            ret = UpdateSetdataS2(iPAddr, nHttpPortNo, strUserName, strPassword, strExtentionFile, modelName, bHttps, bNoauthL);
            // Setdata更新失敗
            if (!DeviceCtrl.IsSuccess(ret))
            {
                return ret;
            }
            // Setting flag stops the finally block from posting user=0 once the file upload has
            // succeeded.
            flag = true;
            CamNetworkInfo man = null;
            String strFullSetdata = string.Empty;
            // Decodes the original bytes again, because regUserDataStr may by now hold the value
            // parsed from the reg_user response. The setdata read before the upload goes to
            // UploadSetdata3 with no CamNetworkInfo and merge flag 1.
            strFullSetdata = Encoding.UTF8.GetString(regUserData);
            ret = UploadSetdata3(iPAddr, strFullSetdata, man, 1L, bHttps);
            if (!DeviceCtrl.IsSuccess(ret))
            {
                return ret;
            }
        }
        catch (AdminConsoleException ee)
        {
            // Codes carried by AdminConsoleException are kept. Other exceptions become the
            // RAD_SETTING_ERR_UNKNOWN code.
            exception = ee;
            ret = exception.ErrorCode;
            Debug.WriteLine(String.Format("IP:{0} UpdateSetdataPics:{1}", strIpAddr, exception.ToString()));
            SharedInstance.AppLog.WriteOld(exception.ToString());
        }
        catch (Exception ex)
        {
            ret = DeviceCtrl.MakeDllRetCode((int)(DeviceCtrl.RG_SETTING_ERR.RG_SETTING_ERR_UPLOAD_SETDATAGET), (int)(DeviceCtrl.RAD_SETTING_ERR.RAD_SETTING_ERR_UNKNOWN));
            Debug.WriteLine(String.Format("IP:{0} UpdateSetdataPicsError:{1}", strIpAddr, ex.ToString()));
            SharedInstance.AppLog.WriteOld(ex.ToString());
        }
        finally
        {
            if (BRouter == 193)
            {
                // The old UploadCam[1] is put back on every path, returns and exceptions included.
                DeviceCtrl.UploadCam[1] = bugFlag;
            }
            // Reached only when protection was switched off and the upload did not succeed.
            // A caught error code is kept in ret.
            if (!bNoauthR && !flag)
            {
                http2 = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                http = http2;
                if (bHttps == bFlg)
                {
                    http2.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                }
                iTemp = -1;
                strAuth = string.Empty;
                regAuth = "user=0";
                http.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", regAuth, ref iTemp, ref strAuth, bHttps);

                if (DeviceCtrl.IsSuccess(ret))
                    ret = DeviceCtrl.MakeDllRetCode(DeviceCtrl.RAD_NORMAL_ALL, DeviceCtrl.RAD_NORMAL_ALL);
            }
        }

        return ret;
    }

    /// <summary>
    /// プロパティのダウンロード.
    /// </summary>
    /// <param name="ipAddr">IPアドレス</param>
    /// <param name="nHttpPortNo">ポート番号</param>
    /// <param name="strUserName">ログイン名</param>
    /// <param name="strPassword">ログインパスワード</param>
    /// <param name="strWinSavePath">保存先パス</param>
    /// <param name="strWinSaveFileName">保存先ファイル名</param>
    /// <param name="nType">種類(0:プロパティ,1:ログ,2:シーン)</param>
    /// <returns></returns>
    protected virtual int DownloadFile_S2(IPAddress ipAddr, int nHttpPortNo, String strUserName, String strPassword, String strWinSavePath, String strWinSaveFileName, int nType, [MarshalAs(UnmanagedType.U1)] Boolean bHttps)
    {
        Boolean bFlg = true;
        String strLogFilePath = null;
        ProtocolHttp http;
        WebResult httpRes = null;
        int ret;
        AdminConsoleException exception = null;
        FileCtrl fileCtrl = null;
        String strFilePath = null;

        // ------------------------------------------------------------
        http = new ProtocolHttp(ipAddr, nHttpPortNo, strUserName, strPassword);
        if (bHttps == bFlg)
        {
            http.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
        }
        httpRes = null;

        strLogFilePath = String.Empty;

        try
        {
            // An empty or missing save folder, or a null address, raises the same code
            // (RG_SCENE_ERR_DL with 5001).
            if (true == String.IsNullOrEmpty(strWinSavePath))
            {
                throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode((int)(DeviceCtrl.RG_SCENE_ERR.RG_SCENE_ERR_DL), 5001));
            }
            if (!Directory.Exists(strWinSavePath))
            {
                throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode((int)(DeviceCtrl.RG_SCENE_ERR.RG_SCENE_ERR_DL), 5001));
            }
            if (null == ipAddr)
            {
                throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode((int)(DeviceCtrl.RG_SCENE_ERR.RG_SCENE_ERR_DL), 5001));
            }
            // Records the address of the camera being contacted in the inherited field.
            this.m_IPAddress = ipAddr;

            fileCtrl = new FileCtrl();

            http.TimeoutSend = DeviceCtrl.HttpSendTimeout;
            http.TimeoutRecv = DeviceCtrl.HttpRecvTimeout;
            // Each GET is tried up to 3 times, 3,000 ms apart.
            http.RetryCnt = 3;
            http.RetryInterval = 3 * 1000;

            // nType chooses the kind and the extension: 0 gives setupdata and .dat, 1 gives
            // systemlog and .tgz, 2 gives scenefile and .txt. Any other value leaves httpRes null,
            // so the status check below throws and the general catch returns
            // RAD_SCENE_ERR_UNKNOWN.
            if (nType == 0) //プロパティ
            {
                httpRes = http.HttpGet("/cgi-bin/data_download?kind=setupdata", Lorvolin.Bus.AdminConsole.AcProtocol.StdProtocolCommon.ResponseTypes.ByteArray, bHttps);

                strFilePath = String.Format("{0}.dat", strWinSaveFileName);
                strFilePath = Path.Combine(strWinSavePath, strFilePath);
            }
            else if (nType == 1) //ログ
            {
                httpRes = http.HttpGet("/cgi-bin/data_download?kind=systemlog", Lorvolin.Bus.AdminConsole.AcProtocol.StdProtocolCommon.ResponseTypes.ByteArray, bHttps);

                strFilePath = String.Format("{0}.tgz", strWinSaveFileName);
                strFilePath = Path.Combine(strWinSavePath, strFilePath);
            }
            else if (nType == 2) //シーン
            {
                httpRes = http.HttpGet("/cgi-bin/data_download?kind=scenefile", Lorvolin.Bus.AdminConsole.AcProtocol.StdProtocolCommon.ResponseTypes.ByteArray, bHttps);

                strFilePath = String.Format("{0}.txt", strWinSaveFileName);
                strFilePath = Path.Combine(strWinSavePath, strFilePath);
            }

            // A failing HTTP status is put into the detail part of the code. A success with no
            // byte array writes no file but still returns success.
            if (!http.IsSuccess(httpRes.StatusCode))
            {
                throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode((int)(DeviceCtrl.RG_SCENE_ERR.RG_SCENE_ERR_DL), httpRes.StatusCode));
            }
            else if (null != httpRes.ResponseByteArray)
            {
                // A FileCtrl save error is turned into its detail code by GetDllErrDetail and
                // wrapped in the download error.
                ret = fileCtrl.Save(httpRes.ResponseByteArray, strFilePath);

                if (false == FileCtrl.IsSuccess(ret))
                {
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode((int)(DeviceCtrl.RG_SCENE_ERR.RG_SCENE_ERR_DL), FileCtrl.GetDllErrDetail(ret)));
                }
            }

            ret = DeviceCtrl.MakeDllRetCode(DeviceCtrl.RAD_NORMAL_ALL, DeviceCtrl.RAD_NORMAL_ALL);
        }
        catch (AdminConsoleException ee)
        {
            exception = ee;
            SharedInstance.AppLog.WriteOld(exception.ToString());
            ret = exception.ErrorCode;
        }
        catch (Exception e)
        {
            SharedInstance.AppLog.WriteOld(e.ToString());
            ret = DeviceCtrl.MakeDllRetCode((int)(DeviceCtrl.RG_SCENE_ERR.RG_SCENE_ERR_DL), (int)(DeviceCtrl.RAD_SCENE_ERR.RAD_SCENE_ERR_UNKNOWN));
        }

        return ret;
    }

    /// <summary>
    /// SDカードへの設定バックアップコマンド送信
    /// (cgi-bin/sdcard?cmd=bkup_settings)
    /// </summary>
    /// <param name="ipAddr"></param>
    /// <param name="strWinSavePath"></param>
    /// <param name="strWinSaveFileName"></param>
    /// <param name="bHttps"></param>
    /// <returns></returns>
    public virtual int SDCardChangeCameraS2(IPAddress ipAddr, String strWinSavePath, String strWinSaveFileName, [MarshalAs(UnmanagedType.U1)] Boolean bHttps)
    {
        int ret = default(int);
        Boolean bFlg = true;

        ProtocolHttp http = null;
        String strSDCardPath = null;
        String strSDCardFile = null;
        String strPath;
        WebResult httpRes = null;
        AdminConsoleException exception = null;
        Exception ex = null;

        String httpPwd;
        String httpUser;
        int httpPort;

        DateTime dtStart;
        TimeSpan tsSpan;

        // ------------------------------------------------------------


        strSDCardPath = Path.Combine(strWinSavePath, "SD", "SETTINGS");
        if (!Directory.Exists(strSDCardPath))
        {
            Directory.CreateDirectory(strSDCardPath);
        }
        int ss = -1;

        strSDCardFile = string.Empty;
        strPath = String.Format("{0}.dat", strWinSaveFileName);
        strPath = Path.Combine(strWinSavePath, strPath);

        // ChangeModelNoName gives a name from strWinSaveFileName. The .dat saved in strWinSavePath
        // is then copied, overwriting, to SD\SETTINGS\<that name in lower case>.dat. If no name
        // comes back, nothing is copied.
        if (bFlg == DeviceInfoBasic.ChangeModelNoName(SystemAdmin.eSaDeviceKinds.Camera, strWinSaveFileName, ref ss, ref strSDCardFile))
        {
            strSDCardFile = String.Format("{0}.dat", strSDCardFile.ToLower(CultureInfo.CurrentCulture));
            strSDCardFile = Path.Combine(strSDCardPath, strSDCardFile);

            if (!String.IsNullOrEmpty(strPath) && bFlg == File.Exists(strPath))
            {
                File.Copy(strPath, strSDCardFile, true);
            }
        }

        dtStart = DateTime.Now;

        try
        {
            httpRes = null;

            // The credentials come from the instance fields, not from parameters, so they must be
            // set before this call.
            httpPwd = this.m_strAdminPassword;
            httpUser = this.m_strAdminUserName;
            httpPort = this.m_nHttpPortNo;

            http = new ProtocolHttp(ipAddr, httpPort, httpUser, httpPwd);
            if (bHttps == bFlg)
            {
                http.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
            }
            // Uses the dedicated SD-card timeout for both send and receive instead of the usual
            // HTTP timeouts.
            http.TimeoutSend = DeviceCtrl.TimeoutDLSDCardSetting;
            http.TimeoutRecv = DeviceCtrl.TimeoutDLSDCardSetting;

            httpRes = http.HttpGet("/cgi-bin/sdcard?cmd=bkup_settings", Lorvolin.Bus.AdminConsole.AcProtocol.StdProtocolCommon.ResponseTypes.ByteArray, bHttps);
            // A failing HTTP status is only written to the debug log. ret is still set to success,
            // so only an exception makes this method fail.
            if (!http.IsSuccess(httpRes.StatusCode))
            {
                SharedInstance.AppLog.WriteOldDebug(String.Format("{0} {1}", "sdcard?cmd=bkup_settings", httpRes.StatusCode));
            }

            ret = DeviceCtrl.MakeDllRetCode(DeviceCtrl.RAD_NORMAL_ALL, DeviceCtrl.RAD_NORMAL_ALL);
        }
        catch (AdminConsoleException adminException)
        {
            exception = adminException;
            WriteAppLog(exception);
            ret = exception.ErrorCode;
        }
        catch (Exception eException)
        {
            ex = eException;
            WriteAppLog(ex);
            ret = DeviceCtrl.MakeDllRetCode(5006, (int)(DeviceCtrl.RAD_SETTING_ERR.RAD_SETTING_ERR_UNKNOWN));
        }
        finally
        {
            String resultTextType;

            // OK or NG is decided from the final ret, and the elapsed time since dtStart is
            // logged, on every path.
            if (bFlg == DeviceCtrl.IsSuccess(ret))
            {
                resultTextType = "OK";
            }
            else
            {
                resultTextType = "NG";
            }

            tsSpan = DateTime.Now - dtStart;
            Debug.WriteLine(String.Format("【所要時間】sdcard?cmd=bkup_settings: {0}秒 IPv4Address:{1} 結果:{2}", tsSpan.TotalSeconds, ConvertIp.ToString(ipAddr.GetAddressBytes()), resultTextType));
        }

        return ret;
    }

    /// <summary>
    /// アップロードするCGIとそのパラメータを設定ファイルから取得してリストに追加する.
    /// </summary>
    /// <param name="strSetData">設定データ</param>
    /// <returns>追加したCGIの数</returns>
    protected override int Setdata3ParamMergeFlgToUpload(String strSetData, List<int> iCGIhttpMethodList, List<String> strCGINameList, List<String> strCGIParmList, List<Boolean> brebootList, Int64 mergeFlg)
    {
        // Scratch list of "name=value" pairs for one CGI call. It is cleared after each call is
        // added so the next stream group starts empty.
        List<String> strCGIParms = new List<string>();

        int uploadCnt = 0;

        // The four lists grow in step, one entry per CGI call, and uploadCnt counts the calls
        // added. When UploadCam[0] is true, the camera title is skipped.
        if (!DeviceCtrl.UploadCam[0])
        {
            // カメラタイトル設定
            String strTag = "CAMTITLE";
            int addrStart = strSetData.IndexOf(strTag, 0);
            if (0 <= addrStart)
            {
                // Values sit two characters after the tag and end two characters before the
                // newline. For a line such as CAMTITLE,"Lobby" followed by \r\n at index 0, start
                // = 0+8+2 = 10, the newline is at 17, and length = 17-2-10 = 5, giving Lobby.
                int start = addrStart + strTag.Length + 2;
                int length = strSetData.IndexOf("\n", start) - 2 - start;

                String strValue = strSetData.Substring(start, length);

                // Assigned rather than added because this is the first possible entry, so the
                // count is 1 here.
                uploadCnt = 1;
                iCGIhttpMethodList.Add(0x01);
                strCGINameList.Add(String.Format("/cgi-bin/set_basic"));
                strCGIParmList.Add(String.Format("cam_title={0}", strValue));
                brebootList.Add(false);
            }
        }

        if (!DeviceCtrl.UploadCam[1])
        {
            // マルチキャストアドレス ① h264
            for (int i = 0; i < SET_H264_MULTI_ADDR_ST1_TBL.Length; i++)
            {
                int start;
                int addrPos = 0;

                // Accepts a match only if the next character is a comma. Otherwise the search
                // resumes one character later, so a key found as the front of a longer key is
                // skipped. The first accepted match ends the search for that key.
                while (addrPos <= strSetData.Length)
                {
                    addrPos = strSetData.IndexOf(SET_H264_MULTI_ADDR_ST1_TBL[i], addrPos);
                    if (0 > addrPos)
                    {
                        break;
                    }
                    if (strSetData.Substring(SET_H264_MULTI_ADDR_ST1_TBL[i].Length + addrPos, 1) == ",")
                    {
                        start = addrPos + SET_H264_MULTI_ADDR_ST1_TBL[i].Length + 2;
                        int length = strSetData.IndexOf("\n", start) - 2 - start;
                        String value = strSetData.Substring(start, length);
                        // Entry i of the source table maps to entry i of CGI_MULTI_ADDR_TBL, so
                        // every stream uses the same parameter names and only the CGI path tells
                        // them apart.
                        strCGIParms.Add(String.Format("{0}={1}", CGI_MULTI_ADDR_TBL[i], value));
                        break;
                    }
                    else
                    {
                        ++addrPos;
                    }
                }
            }

            if (strCGIParms.Count > 0)
            {
                uploadCnt += 1;
                iCGIhttpMethodList.Add(0x01);
                strCGINameList.Add(String.Format("/cgi-bin/set_h264"));
                // All pairs found for the stream are joined by CombainCGIParms into one parameter
                // string for a single set_h264 call.
                strCGIParmList.Add(CombainCGIParms(strCGIParms));
                strCGIParms.Clear();
                brebootList.Add(false);
            }

            // マルチキャストアドレス ② h264
            for (int i = 0; i < SET_H264_MULTI_ADDR_ST2_TBL.Length; i++)
            {
                int start;
                // Unlike stream 1, streams 2 to 4 take the first occurrence of each key without
                // checking for a comma.
                int addrStart = strSetData.IndexOf(SET_H264_MULTI_ADDR_ST2_TBL[i], 0);
                if (0 <= addrStart)
                {
                    start = addrStart + SET_H264_MULTI_ADDR_ST2_TBL[i].Length + 2;
                    int length = strSetData.IndexOf("\n", start) - 2 - start;
                    String value = strSetData.Substring(start, length);
                    strCGIParms.Add(String.Format("{0}={1}", CGI_MULTI_ADDR_TBL[i], value));
                }
            }

            // No call is added for a stream whose keys are all missing, so the count can stay
            // below five.
            if (strCGIParms.Count > 0)
            {
                uploadCnt += 1;
                iCGIhttpMethodList.Add(0x01);
                strCGINameList.Add(String.Format("/cgi-bin/set_h264_2"));
                strCGIParmList.Add(CombainCGIParms(strCGIParms));
                strCGIParms.Clear();
                brebootList.Add(false);
            }

            // マルチキャストアドレス ③ h264
            for (int i = 0; i < SET_H264_MULTI_ADDR_ST3_TBL.Length; i++)
            {
                int start;
                int addrStart = strSetData.IndexOf(SET_H264_MULTI_ADDR_ST3_TBL[i], 0);
                if (0 <= addrStart)
                {
                    start = addrStart + SET_H264_MULTI_ADDR_ST3_TBL[i].Length + 2;
                    int length = strSetData.IndexOf("\n", start) - 2 - start;
                    String value = strSetData.Substring(start, length);
                    strCGIParms.Add(String.Format("{0}={1}", CGI_MULTI_ADDR_TBL[i], value));
                }
            }

            if (strCGIParms.Count > 0)
            {
                uploadCnt += 1;
                iCGIhttpMethodList.Add(0x01);
                strCGINameList.Add(String.Format("/cgi-bin/set_h264_3"));
                strCGIParmList.Add(CombainCGIParms(strCGIParms));
                strCGIParms.Clear();
                brebootList.Add(false);
            }

            // マルチキャストアドレス ④ h264
            for (int i = 0; i < SET_H264_MULTI_ADDR_ST4_TBL.Length; i++)
            {
                int start;
                int addrStart = strSetData.IndexOf(SET_H264_MULTI_ADDR_ST4_TBL[i], 0);
                if (0 <= addrStart)
                {
                    start = addrStart + SET_H264_MULTI_ADDR_ST4_TBL[i].Length + 2;
                    int length = strSetData.IndexOf("\n", start) - 2 - start;
                    String value = strSetData.Substring(start, length);
                    strCGIParms.Add(String.Format("{0}={1}", CGI_MULTI_ADDR_TBL[i], value));
                }
            }

            if (strCGIParms.Count > 0)
            {
                uploadCnt += 1;
                iCGIhttpMethodList.Add(0x01);
                strCGINameList.Add(String.Format("/cgi-bin/set_h264_4"));
                strCGIParmList.Add(CombainCGIParms(strCGIParms));
                strCGIParms.Clear();
                brebootList.Add(false);
            }
        }

        // Ranges from 0 to 5: the title plus one call per stream that had at least one key.
        return uploadCnt;
    }

    /// <summary>
    /// 設定情報アップロード
    /// </summary>
    /// <param name="iPAddr"></param>
    /// <param name="nHttpPortNo"></param>
    /// <param name="strUserName"></param>
    /// <param name="strPassword"></param>
    /// <param name="strExtentionFile"></param>
    /// <param name="modelName"></param>
    /// <param name="bHttps"></param>
    /// <param name="bAuth">認証の有無</param>
    /// <returns></returns>
    protected int UpdateSetdataS2(IPAddress iPAddr, int nHttpPortNo, String strUserName, String strPassword, String strExtentionFile, String modelName, [MarshalAs(UnmanagedType.U1)] Boolean bHttps, [MarshalAs(UnmanagedType.U1)] Boolean bAuth)
    {
        Boolean bFlg = true;
        int ret;
        List<HttpContent> contentList = null;
        AdminConsoleException exception = null;
        Object[] objArray;
        DateTime dtChangeTime;

        int postHttpStatus;
        DateTime dtReboot;

        String postResult = null;

        ProtocolHttp http;
        String tempIP;

        http = null;

        // ------------------------------------------------------------
        tempIP = ConvertIp.ToString(iPAddr.GetAddressBytes());

        try
        {
            dtChangeTime = DateTime.Now;

            http = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
            if (bHttps == bFlg)
            {
                http.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
            }
            postHttpStatus = -1;
            postResult = String.Empty;

            // Send and receive both use a timeout that CalculateVersionUpSendTimeout derives from
            // the file being uploaded.
            int TimeOut = CalculateVersionUpSendTimeout(strExtentionFile);
            http.TimeoutSend = TimeOut;
            http.TimeoutRecv = http.TimeoutSend;

            contentList = new List<HttpContent>();
            Debug.WriteLine(String.Format("IP:{0} Now Sending... new setdata data! Send timeout:{1}", tempIP, TimeOut));
            // Multipart form: the file goes in field setdata_pics under its own name, with
            // datascorp set to 0 and kind set to setupdata.
            contentList.Add(new HttpContent(ProtocolHttp.ContentType.FILE, "setdata_pics", Path.GetFileName(strExtentionFile), ProtocolHttp.EncryptType.NONE));
            contentList.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "datascorp", 0, ProtocolHttp.EncryptType.NONE));
            contentList.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "kind", "setupdata", ProtocolHttp.EncryptType.NONE));

            // bAuth comes from the caller's bNoauthL and is passed to HttpPostOld along with the
            // local path of the file to send.
            ret = http.HttpPostOld("/cgi-bin/data_upload", new ReadOnlyCollection<HttpContent>(contentList), strExtentionFile, ref postHttpStatus, ref postResult, bAuth, ProtocolHttp.PostType.MULTIPART_FORMDATA, 1);
                                          
            if (!http.IsSuccess(ret))
            {
                objArray = new Object[] { HttpCtrl.UriText, "upload", postHttpStatus, postResult, HttpCtrl.LastOsError };
                SharedInstance.AppLog.WriteOld(String.Format(null, "CGI Err: Uri:{0:s} cgi:{1:s} httpState:{2:d} httpRes:{3:s} .NetErrText{4:s}", objArray));
                // The HTTP status from the post becomes the detail part of the upload error code
                // after the CGI failure is logged.
                throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode((int)(DeviceCtrl.RG_SETTING_ERR.RG_SETTING_ERR_UPLOAD_SETDATAGET), postHttpStatus));
            }

            DateTime tempTime;
            TimeSpan tsChangeSend;
            tsChangeSend = DateTime.Now - dtChangeTime;
            tempTime = DateTime.Now;
            Debug.WriteLine(String.Format("{0} IP:{1} ファイル送信所要時間:{2}   Now waiting for reboot...", tempTime.ToString(), tempIP, tsChangeSend.ToString()));

            dtReboot = DateTime.Now;

            // With the ping option on, the override above sleeps 90 s before the base check.
            // Otherwise WaitForRebootNotPing gets 1,200,000 ms and 60,000 ms as its two time
            // arguments.
            if (true == DeviceCtrl.ChkBoxPing)
            {
                ret = WaitForEndofUpdateFirmware(iPAddr, nHttpPortNo, strUserName, strPassword, bHttps);
                if (false == DeviceCtrl.IsSuccess(ret))
                {
                    // A failed wait returns at once, so the reboot time log below is skipped.
                    return ret;
                }
            }
            else
            {
                ret = WaitForRebootNotPing(iPAddr, nHttpPortNo, strUserName, strPassword, 20 * 60 * 1000, 1 * 60 * 1000, bHttps);
                if (false == DeviceCtrl.IsSuccess(ret))
                {
                    return ret;
                }
            }

            DateTime tempTime2;
            TimeSpan tsReboot;
            tsReboot = DateTime.Now - dtReboot;
            tempTime2 = DateTime.Now;
            SharedInstance.AppLog.WriteOldDebug(String.Format("{0} IP:{1} 設定アップロードに伴う、カメラの自発的再起動待ち所要時間:{2}", tempTime2.ToString(), tempIP, tsReboot.ToString()));

            // Success is reported only after both the post and the reboot wait have succeeded.
            ret = DeviceCtrl.MakeDllRetCode(DeviceCtrl.RAD_NORMAL_ALL, DeviceCtrl.RAD_NORMAL_ALL);
           
        }
        catch (AdminConsoleException appException)
        {
            exception = appException;
            // Caught codes, including the post failure thrown above, are returned. Other
            // exceptions give the RAD_SETTING_ERR_UNKNOWN code.
            ret = exception.ErrorCode;
            Debug.WriteLine(String.Format("IP:{0} UpdateSetdataPics:{1}", tempIP, exception.ToString()));
            SharedInstance.AppLog.WriteOld(exception.ToString());
        }
        catch (Exception ex1)
        {
            ret = DeviceCtrl.MakeDllRetCode((int)(DeviceCtrl.RG_SETTING_ERR.RG_SETTING_ERR_UPLOAD_SETDATAGET), (int)(DeviceCtrl.RAD_SETTING_ERR.RAD_SETTING_ERR_UNKNOWN));
            Debug.WriteLine(String.Format("IP:{0} UpdateSetdataPicsError:{1}", tempIP, ex1.ToString()));
            SharedInstance.AppLog.WriteOld(ex1.ToString());
        }
        finally
        {
            
        }

        return ret;
    }

    #endregion

    }
}
