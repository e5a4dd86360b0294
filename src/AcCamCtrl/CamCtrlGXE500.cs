/*
 * Drives one four-channel camera model for an admin console by overriding hooks of the
 * CamCtrlSetdata3 base class. It saves up to four channel snapshots as JPEG files. It moves setup
 * and .conf files to and from the camera over FTP, opening the camera's FTP port or enabling its
 * FTP server when needed and closing it again afterwards. It turns multicast address and port
 * entries in a settings text into CGI requests. The camera address, ports and credentials live in
 * fields such as m_nHttpPortNo, m_nFtpPortNo, m_strAdminUserName and m_strAdminPassword, and the
 * FTP methods read them. UploadPropertyConf sets those fields itself, so it can be called without
 * any earlier setup. Every method reports its result as a code built by DeviceCtrl.MakeDllRetCode
 * from an error rank and a detail value, and it turns exceptions into such codes instead of
 * throwing them.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Drawing;
using PluginDeviceCtrl = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;
using DeviceCtrl = Lorvolin.Bus.AdminConsole.AcRecCamCtrl.DeviceCtrl;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// Model-specific controller; most logic stays in the base classes, and this class changes the
    /// snapshot channel count, the FTP-based setup transfer, the wait times and the multicast
    /// upload mapping.
    /// </summary>
    public class CamCtrlGXE500 : CamCtrlSetdata3
    {
        #region 列挙型
        /// <summary>
        /// Millisecond limits used by the wait and timeout overrides below.
        /// WaitTimeRebootAndUpdateFirmware is 5*60*1000 = 300,000 ms. WaitTimeRebootDevice is
        /// 2*60*1000 + 30000 = 150,000 ms. TimeoutRecvResUploadCGI is 10,000 ms.
        /// </summary>
        protected enum eMaxValue
        {
            Dummy = 0,
            /// <summary>
            /// 最大ファームアップロケーション時間。[ms]
            /// </summary>
            WaitTimeRebootAndUpdateFirmware = (5 * 60 * 1000),
            /// <summary>
            /// デバイスが再起動するまでの最大時間。[ms]
            /// </summary>
            WaitTimeRebootDevice = (2 * 60 * 1000) + 30000,
            /// <summary>
            /// アップロードCGI実行時のレスポンス最大待ち時間
            /// </summary>
            TimeoutRecvResUploadCGI = 10000,
        }
        #endregion

        // マルチキャストアドレスのCGI情報
        protected static string[] SET_MPEG_MULTI_ADDR_ST1_TBL = new string[]
        {
            "MPEGMLADD",
            "MPEGMLADDCH2",
            "MPEGMLADDCH3",
            "MPEGMLADDCH4",
            "MPEGMLPORT",
            "MPEGMLPORTCH2",
            "MPEGMLPORTCH3",
            "MPEGMLPORTCH4"
        };
        /// <summary>
        /// The four setting-name tables and CGI_MULTI_ADDR_TBL are parallel arrays of eight
        /// entries, four addresses followed by four ports. Setdata3ParamMergeFlgToUpload pairs
        /// entry i of a setting table with entry i of CGI_MULTI_ADDR_TBL. Reordering or resizing
        /// one table without the others sends values to the wrong CGI parameter or indexes past the
        /// end.
        /// </summary>
        protected static string[] SET_MPEG_MULTI_ADDR_ST2_TBL = new string[]
        {
            "MPEGMLADD_2",
            "MPEGMLADDCH2_2",
            "MPEGMLADDCH3_2",
            "MPEGMLADDCH4_2",
            "MPEGMLPORT_2",
            "MPEGMLPORTCH2_2",
            "MPEGMLPORTCH3_2",
            "MPEGMLPORTCH4_2"
        };
        /// <summary>
        /// H.264 first-stream names, in the same order as the MPEG tables; sent to
        /// /cgi-bin/set_h264.
        /// </summary>
        protected static string[] SET_H264_MULTI_ADDR_ST1_TBL = new string[]
        {
            "H264MLADD",
            "H264MLADDCH2",
            "H264MLADDCH3",
            "H264MLADDCH4",
            "H264MLPORT",
            "H264MLPORTCH2",
            "H264MLPORTCH3",
            "H264MLPORTCH4"
        };
        /// <summary>
        /// H.264 second-stream names, matched without the comma check; sent to /cgi-bin/set_h264_2.
        /// </summary>
        protected static string[] SET_H264_MULTI_ADDR_ST2_TBL = new string[]
        {
            "H264MLADD_2",
            "H264MLADDCH2_2",
            "H264MLADDCH3_2",
            "H264MLADDCH4_2",
            "H264MLPORT_2",
            "H264MLPORTCH2_2",
            "H264MLPORTCH3_2",
            "H264MLPORTCH4_2"
        };
        // マルチキャストアドレス(ST1,ST2とも同じ)
        protected static string[] CGI_MULTI_ADDR_TBL = new string[]
        {
            "multicast_addr",
            "multicast_ch2_addr",
            "multicast_ch3_addr",
            "multicast_ch4_addr",
            "multicast_port",
            "multicast_ch2_port",
            "multicast_ch3_port",
            "multicast_ch4_port"
        };

        protected Dictionary<CamCtrl.eCGIKinds, int> m_cmnCGIText;

        #region プロパティ
        /// <summary>
        /// Identifies this controller as the GXE500 entry of PluginDeviceCtrl.ModelCamera.
        /// </summary>
        public override int ModelNo
        {
            get { return (int)PluginDeviceCtrl.ModelCamera.GXE500; }
        }
        #endregion

        #region パブリックメソッド
        public CamCtrlGXE500() : base()
        {
        }
        #endregion

        #region パブリックメソッド(継承)
        /// <summary>
        ///キャプチャ画像取得
        /// </summary>
        /// <param name="iPAddr">[I ] : カメラIPアドレス</param>
        /// <param name="nHttpPortNo">[I ] : HTTPポート No.</param>
        /// <param name="strUserName">[I ] : ユーザ名</param>
        /// <param name="strPassword">[I ] : パスワード</param>
        /// <param name="rootSavePath">[I ] : 画像保存フォルダ</param>
        /// <param name="getInfo">[I ]: 取得情報</param>
        /// <returns>結果</returns>
        public override int GetSnapshotCameraImage(System.Net.IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, string rootSavePath, ref DeviceCtrl.StGetInfo getInfo, bool bHttps)
        {
            // Each of the four channels gets its own path, "<name>_ChN_<ip>.jpg" under
            // rootSavePath. For example, the name "CamA" on channel 2 gives "CamA_Ch2_" followed
            // by the text ConvertIp produces for the address, then ".jpg". Any existing file with
            // that name is overwritten by the Save call below.
            string[] saveFilePath = new string[4];
            int iRet = 0;

            // GXE500は4ch分が取れる。
            Bitmap[] bmp = new Bitmap[4];
            int i;

            // 静止画ファイルの保存パスと名前
            saveFilePath[0] = string.Format("{0}_{1}.jpg"
                                    , getInfo.name + "_Ch1"
                                    , ConvertIp.ToString(iPAddr.GetAddressBytes()));
            saveFilePath[0] = Path.Combine(rootSavePath, saveFilePath[0]);
            saveFilePath[1] = string.Format("{0}_{1}.jpg"
                                    , getInfo.name + "_Ch2"
                                    , ConvertIp.ToString(iPAddr.GetAddressBytes()));
            saveFilePath[1] = Path.Combine(rootSavePath, saveFilePath[1]);
            saveFilePath[2] = string.Format("{0}_{1}.jpg"
                                    , getInfo.name + "_Ch3"
                                    , ConvertIp.ToString(iPAddr.GetAddressBytes()));
            saveFilePath[2] = Path.Combine(rootSavePath, saveFilePath[2]);
            saveFilePath[3] = string.Format("{0}_{1}.jpg"
                                    , getInfo.name + "_Ch4"
                                    , ConvertIp.ToString(iPAddr.GetAddressBytes()));
            saveFilePath[3] = Path.Combine(rootSavePath, saveFilePath[3]);

            try
            {
                // Channels are fetched in order 0 to 3; the loop index is passed to the base
                // method as the channel selector.
                for (i = 0; i < 4; i++)
                {
                    // The base method fills bmp[i] by ref; the bitmap is written to disk only
                    // after the returned code is checked.
                    iRet = base.GetSnapshotCameraImage(iPAddr, nHttpPortNo, strUserName, strPassword, 640
                                    , ref bmp[i], bHttps, i);
                    if (!DeviceCtrl.IsSuccess(iRet))
                    {
                        // A failure on the first channel returns the base error at once and saves
                        // nothing. A failure on a later channel is logged and ends the loop, and
                        // the method still reports success with the earlier channels already
                        // saved. For example, if channel 3 fails, Ch1 and Ch2 files exist, no Ch3
                        // or Ch4 file is written, and the result is success.
                        if (i != 0)
                        {
                            //2つ以降が失敗しても全体として成功として戻す
                            SharedInstance.AppLog.WriteOld((i + 1).ToString()
                                                          + "つめ以降のカメラ画像取得に失敗、ip:"
                                                          + ConvertIp.ToString(iPAddr.GetAddressBytes()));
                            break;
                        }
                        else
                        {
                            return iRet;
                        }
                    }

                    // Saves as JPEG, whatever format the camera returned.
                    bmp[i].Save(saveFilePath[i], System.Drawing.Imaging.ImageFormat.Jpeg);
                }

                // Reached only when the loop ends normally or through the break for a later
                // channel.
                iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_SUCCESS, (int)DeviceCtrl.eErrDetail.SUCCESS);
            }
            catch (ArgumentNullException ane)
            {
                SharedInstance.AppLog.WriteOld(ane.ToString());
                // Both catch blocks map any exception, including a failed Save, to rank 7007 with
                // detail OTHERS, after logging it.
                iRet = DeviceCtrl.MakeDllRetCode(7007, (int)DeviceCtrl.eErrDetail.OTHERS);
            }
            catch (Exception e)
            {
                SharedInstance.AppLog.WriteOld(e.ToString());
                iRet = DeviceCtrl.MakeDllRetCode(7007, (int)DeviceCtrl.eErrDetail.OTHERS);
            }
            finally
            {
                // Runs on every path, including the early return for a first-channel failure, so
                // any bitmaps already obtained are released.
                DisposeBitmaps(bmp);
            }

            // GXE500 4chしか撮らないよ。
            return iRet;
        }

        /// <summary>
        /// 設定データファイルダウンロード処理
        /// </summary>
        /// <param name="ipAddr">[I ] : カメラIPアドレス</param>
        /// <param name="strWinSavePath">[I ] : Windowsファイル保存場所</param>
        /// <param name="strWinSaveFileName">[I ] : Windowsファイル名</param>
        /// <param name="bHttps">[I ] : カメラアクセス：true=HTTPS通信 false=HTTP通信</param>
        /// <returns>結果</returns>
        public override int DownloadSetupFile(System.Net.IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bHttps)
        {
            // FTPを使ってSetupFileを取得する。
            return DownloadSetupFile_FtpPort(ipAddr, strWinSavePath, strWinSaveFileName, false, bHttps);
        }

        // HTTP API ではシーンデータを取得できない
        /// <summary>
        /// シーンファイルダウンロード処理
        /// </summary>
        /// <param name="ipAddr">[I ] : カメラIPアドレス</param>
        /// <param name="strWinSavePath">[I ] : Windowsファイル保存場所</param>
        /// <param name="strWinSaveFileName">[I ] : Windowsファイル名</param>
        /// <param name="bHttps">[I ] : カメラアクセス：true=HTTPS通信 false=HTTP通信</param>
        /// <returns>結果</returns>
        public override int DownloadSceneFile(System.Net.IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bHttps)
        {
            // Always reports the operation as unusable at a non-inhibiting rank, without
            // contacting the camera.
            return DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_NONINHIBIT, (int)DeviceCtrl.eErrDetail.UNUSABLE);
        }

        /// <summary>
        /// 設定ファイルアップロード処理-1
        /// </summary>
        /// <param name="ipAddr">[I ] : カメラIPアドレス</param>
        /// <param name="strSetData">[I ] : 設定データ文字列</param>
        /// <param name="bHttps">[I ] : カメラアクセス：true=HTTPS通信 false=HTTP通信</param>
        /// <returns></returns>
        public override int UploadSetdata1(System.Net.IPAddress ipAddr, string strSetData, bool bHttps)
        {
            // 引数は使われていない。
            return DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_SUCCESS, (int)DeviceCtrl.eErrDetail.SUCCESS);
        }

        /// <summary>
        /// 設定ファイルアップロード処理-1FTP
        /// </summary>
        /// <param name="ipAddr">[I ] : カメラIPアドレス</param>
        /// <param name="getsyscfgData">[I ] : getsyscfgファイルから取得</param>
        /// <param name="strFileDataAll">[I ] : アップロードファイルのフルパス</param>
        /// <param name="camNwInfo">[I ] : camNwInfo</param>
        /// <param name="bHttps">[I ] : カメラアクセス：true=HTTPS通信 false=HTTP通信</param>
        /// <returns></returns>
        public override int UploadFTPInfo(System.Net.IPAddress ipAddr
                                     , byte[] getsyscfgData
                                     , string[] strFileDataAll
                                     , CamNetworkInfo camNwInfo
                                     , bool bHttps)
        {
            int iRet = 0;
            // True only when this call itself read the network info and so owns the FTP port
            // state; the finally block closes the port only in that case.
            bool bOpenPortFtp = false;
            ProtocolFtpExt ftpCli = null;

            string uploadFilePath = null;
            string tmpFolderPath = null;
            AdminConsoleException acEx = null;
            Exception ex = null;

            // The HTTP client is used only for reading network info and for opening and closing
            // the FTP port. With HTTPS, its host is set to the dotted address text.
            ProtocolHttp http = new ProtocolHttp(ipAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword);
            if (bHttps == true)
            {
                http.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
            }

            uploadFilePath = string.Empty;
            tmpFolderPath = string.Empty;
            List<string> FileList = new List<string>();
            int[] exceptErrorCodes = null;
            // Start time for the closing debug log. It is reset when the reboot wait begins, so a
            // run that reaches the wait reports only the time from there on.
            DateTime rstart_t = DateTime.Now;

            try
            {
                //一時フォルダがなければ作成
                tmpFolderPath = string.Format(SharedInstance.AppDataPath
                                    + @"\" + ConvertIp.ToString(ipAddr.GetAddressBytes()));
                // The temporary folder is per camera address under the application data path, so
                // uploads to different cameras use different folders.
                if (!Directory.Exists(tmpFolderPath))
                {
                    Directory.CreateDirectory(tmpFolderPath);
                }

                uploadFilePath = tmpFolderPath + string.Format(@"\" + m_NewSetupFileName);
                // The setup file is written byte by byte from getsyscfgData, so its contents are
                // kept exactly with no text encoding step. A null array yields an empty file. If
                // the file already exists it is kept unchanged; the finally block deletes it after
                // each run.
                if (!File.Exists(uploadFilePath))
                {
                    FileStream fstream = new FileStream(uploadFilePath
                                            , FileMode.Create, FileAccess.ReadWrite);
                    //一列ずつ作ったファイルに書き込む(文字コードおかしいと文字化け起こす)
                    if (null != getsyscfgData)
                    {
                        for (int i = 0; i < getsyscfgData.Length; i++)
                        {
                            fstream.WriteByte(getsyscfgData[i]);
                        }
                    }
                    fstream.Close();
                }

                // Keeps only entries whose file-name part is non-empty, so paths ending in a
                // directory separator are dropped; a null strFileDataAll throws here and is
                // reported as INHIBIT/OTHERS.
                for (int i = 0; i < strFileDataAll.Length; i++)
                {
                    string fileName = Path.GetFileName(strFileDataAll[i]);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        FileList.Add(strFileDataAll[i]);
                    }
                }

                //28884 : FTPのポートが空いていない場合は、空ける
                //camNwInfoはCamCtrlに対する要求情報で、nullを渡すのはCamCtrl外部。
                //CamCtrl内部への書き込み要求時は正しい内容のcamNwInfoを渡すよ。
                if (null == camNwInfo)
                {
                    // A null camNwInfo means the caller has not prepared FTP access. This call
                    // reads the network settings over HTTP and opens the FTP port itself if the
                    // camera does not allow FTP yet. A failed read gives rank 7011, and a failed
                    // port open gives rank 5010.
                    bOpenPortFtp = true;
                    camNwInfo = new CamNetworkInfo();
                    iRet = camNwInfo.DownloadNetworkInfo(http, bHttps);
                    if (!DeviceCtrl.IsSuccess(iRet))
                    {
                        // カメラから取得できなかったカンジかな
                        throw new AdminConsoleException(
                            DeviceCtrl.MakeDllRetCode(7011, iRet));
                    }

                    if (!camNwInfo.CanAccessFtp)
                    {
                        iRet = OpenPort(DeviceCtrl.UriSchemes.Ftp, http, string.Empty, bHttps);
                        if (!DeviceCtrl.IsSuccess(iRet))
                        {
                            // カメラの許容するアクセス数がマックスだった。
                            throw new AdminConsoleException(
                                DeviceCtrl.MakeDllRetCode(5010, iRet));
                        }
                    }
                }

                // ここからFTP
                ftpCli = new ProtocolFtpExt(ipAddr, m_nFtpPortNo, m_strAdminUserName, m_strAdminPassword);
                // A failed connection is wrapped as rank 5008 with the FTP result as detail.
                iRet = ftpCli.Connect();
                if (!ftpCli.IsSuccess(iRet))
                {
                    throw new AdminConsoleException(
                        DeviceCtrl.MakeDllRetCode(5008, iRet));
                }

                exceptErrorCodes = new int[1];
                exceptErrorCodes[0] = (int)System.Net.FtpStatusCode.ActionNotTakenFileUnavailable; //ファイルが見つからない

                // Moves into the folder set by SetFTPInfo. A "file unavailable" reply is handled
                // separately; any other failure code becomes rank 5012.
                iRet = ftpCli.ChangeDirectory(m_SetupFolerName);
                if (!ftpCli.IsSuccess(iRet))
                {
                    if ((int)System.Net.FtpStatusCode.ActionNotTakenFileUnavailable != iRet)
                    {
                        throw new AdminConsoleException(
                            DeviceCtrl.MakeDllRetCode(5012, iRet));
                    }
                    else
                    {
                        ftpCli.Disconnect();
                    }
                }

                // The temporary setup file is stored on the camera under m_NewSetupFileName. On
                // failure the method logs the error, disconnects, closes the port and returns rank
                // 7010. The finally block still runs after that return.
                iRet = ftpCli.UploadFile(uploadFilePath, m_NewSetupFileName);
                if (!ftpCli.IsSuccess(iRet))
                {
                    SharedInstance.AppLog.WriteOld(string.Format("Err: Upload the setup file. IP:{0:s} ret:={1:d}"
                                                       , ConvertIp.ToString(ipAddr.GetAddressBytes())
                                                       , iRet));
                    ftpCli.Disconnect();
                    ClosePort(DeviceCtrl.UriSchemes.Ftp, http, string.Empty, bHttps);
                    return DeviceCtrl.MakeDllRetCode(7010, iRet);
                }

                // Only files with a .conf extension are sent, in list order; the first failure
                // stops the loop with the same rank 7010 exit as the setup file.
                for (int i = 0; i < FileList.Count; i++)
                {
                    string extensionName = Path.GetExtension(FileList[i]);
                    // The extension test ignores case, so ".CONF" and ".Conf" match as well.
                    if (0 == string.Compare(extensionName, ".conf", true, System.Globalization.CultureInfo.CurrentCulture))
                    {
                        // The loop indexes FileList and uploads from FileList as well.
                        iRet = ftpCli.UploadFile(FileList[i], FileList[i]);

                        if (!ftpCli.IsSuccess(iRet))
                        {
                            SharedInstance.AppLog.WriteOld(string.Format(
                                "Err: Upload the setup file. IP:{0:s} ret:={1:d}"
                                                       , ConvertIp.ToString(ipAddr.GetAddressBytes())
                                                       , iRet));
                            ftpCli.Disconnect();
                            ClosePort(DeviceCtrl.UriSchemes.Ftp, http, string.Empty, bHttps);
                            return DeviceCtrl.MakeDllRetCode(7010, iRet);
                        }
                    }
                }

                // The session is closed before waiting, because the camera restarts on its own
                // after receiving the setup data.
                ftpCli.Disconnect();

                //カメラの再起動待ち
                DateTime wstart_t = DateTime.Now;
                rstart_t = wstart_t;

                // With the ping option set, the wait goes through WaitForEndofUpdateFirmware,
                // which sleeps a fixed 300,000 ms before the base check runs. Otherwise
                // WaitForRebootNotPing is used. Either failure code is returned directly, and the
                // finally block still runs.
                if (DeviceCtrl.ChkBoxPing)
                {
                    iRet = WaitForEndofUpdateFirmware(ipAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword, bHttps);
                    if (!DeviceCtrl.IsSuccess(iRet))
                    {
                        return iRet;
                    }
                }
                else
                {
                    // The arguments are 20*60*1000 = 1,200,000 ms and 60000 ms.
                    iRet = WaitForRebootNotPing(ipAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword
                            , (20 * 60 * 1000), 60000, bHttps);
                    if (!DeviceCtrl.IsSuccess(iRet))
                    {
                        return iRet;
                    }
                }

                // Logs how long the camera took to come back, measured from the start of the wait.
                TimeSpan wspan = DateTime.Now - wstart_t;
                DateTime endTime = DateTime.Now;
                SharedInstance.AppLog.WriteOldDebug(string.Format("{0} IP:{1} 設定アップロードに伴う、カメラの自発的再起動待ち所要時間:{2}"
                                                                   , endTime.ToString()
                                                                   , ConvertIp.ToString(ipAddr.GetAddressBytes())
                                                                   , wspan.ToString()));

                iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_SUCCESS
                                               , (int)DeviceCtrl.eErrDetail.SUCCESS);
            }
            catch (AdminConsoleException ace)
            {
                // Errors raised on purpose above carry their final code in ErrorCode, which is
                // returned unchanged.
                acEx = ace;
                WriteAppLog(acEx);
                iRet = acEx.ErrorCode;
            }
            catch (Exception e)
            {
                ex = e;
                WriteAppLog(ex);
                // Any other exception, for example from file or directory access, becomes
                // INHIBIT/OTHERS.
                iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_INHIBIT,
                                                 (int)DeviceCtrl.eErrDetail.OTHERS);
            }
            finally
            {
                // 切断する前にポートが空いているなら閉じる。
                // 空いていない場合、カメラにとっては現在の接続は自分以外の接続。
                if (null != ftpCli && true == ftpCli.IsConnected)
                {
                    // Guards against a session left open by an exception between Connect and the
                    // normal Disconnect.
                    ftpCli.Disconnect();
                }

                // The port is closed only when all of these hold: this call opened it, the camera
                // did not allow FTP beforehand, and the port is still recorded as open. A port the
                // camera already allowed, or one opened by the caller, is left alone.
                if (true == bOpenPortFtp && null != camNwInfo
                    && false == camNwInfo.CanAccessFtp
                    && true == IsOpenedPort(DeviceCtrl.UriSchemes.Ftp))
                {
                    int retClosePort = ClosePort(DeviceCtrl.UriSchemes.Ftp, http, string.Empty, bHttps);
                    if (!DeviceCtrl.IsSuccess(retClosePort))
                    {
                        // A failed close replaces the result with an ALERT-rank code, even when
                        // the upload itself succeeded.
                        iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_ALERT, retClosePort);
                    }
                }

                // 一時ファイルと一時フォルダを削除
                if (!string.IsNullOrEmpty(uploadFilePath) && true == File.Exists(uploadFilePath))
                {
                    // The folder is removed only together with the temporary file, and only when
                    // the file still exists.
                    File.Delete(uploadFilePath);
                    if (true == Directory.Exists(tmpFolderPath))
                    {
                        Directory.Delete(tmpFolderPath);
                    }
                }

                String strTest;
                if (true == DeviceCtrl.IsSuccess(iRet))
                {
                    strTest = "OK";
                }
                else
                {
                    strTest = "NG";
                }
                // Debug-only timing line with an OK or NG verdict taken from the final iRet, after
                // any ALERT override.
                TimeSpan span = DateTime.Now - rstart_t;
                Debug.WriteLine(string.Format("【所要時間】FTPデータ設定アップロード: {0}秒 IPv4Address:{1} 結果:{2}",
                                                span.TotalSeconds, ConvertIp.ToString(ipAddr.GetAddressBytes()), strTest));
            }
            return iRet;
        }


        /// <summary>
        /// Fwフォルダのconfファイルアップロード処理
        /// </summary>
        /// <param name="ipAddr">[I ] : カメラIPアドレス</param>
        /// <param name="httpPortNo">[I ] : カメラHTTPポート No.</param>
        /// <param name="ftpPortNo">[I ] : カメラFTPポート No.</param>
        /// <param name="userName">[I ] : カメラ認証ユーザ名</param>
        /// <param name="password">[I ] : カメラ認証パスワード</param>
        /// <param name="uploadFileName">[I ] : パソコン上のファイルパス, もしくはフォルダのパス</param>
        /// <param name="getInfo">[I ]: カメラから取得した情報</param>
        /// <param name="bHttps">[I ] : カメラアクセス：true=HTTPS通信 false=HTTP通信</param>
        /// <returns>リターンコード</returns>
        public override int UploadPropertyConf(System.Net.IPAddress ipAddr, int httpPortNo, int ftpPortNo,
                                                string userName, string password, string uploadFileName,
                                                ref DeviceCtrl.StGetInfo getInfo, bool bHttps)
        {
            // Starts as -1; every path through the try or catch blocks replaces it before the
            // return.
            int iRet = -1;
            string[] confFileArray = null;
            string[] strFileDataAll = null;
            CamNetworkInfo camNwInfo = null;
            AdminConsoleException acEx = null;
            Exception ex = null;
            List<string> deviceProperty = new List<string>();

            try
            {
                // A null address is rejected early; the general catch turns this into
                // INHIBIT/OTHERS rather than throwing.
                if (null == ipAddr)
                {
                    throw new ArgumentNullException("ipAddr");
                }

                // These fields are read by UploadFTPInfoConf, CheckedFTPpermission and
                // SetFTPserver, so they must be stored before any of those calls.
                m_strAdminUserName = userName;
                m_strAdminPassword = password;
                m_nFtpPortNo = ftpPortNo;
                m_nHttpPortNo = httpPortNo;

                // ファイルの拡張子を取得
                string extensionName = Path.GetExtension(uploadFileName);

                // A path ending in .conf is refused with INVALID_FILE. Any other path is treated
                // as a folder, and Directory.GetFiles throws for a path that is not an existing
                // directory.
                if (0 != string.Compare(extensionName, ".conf",true,System.Globalization.CultureInfo.CurrentCulture))
                {
                    strFileDataAll = null;
                    // Only the top level of the folder is listed; subfolders are not searched.
                    strFileDataAll = Directory.GetFiles(uploadFileName);

                    for (int i = 0; i < strFileDataAll.Length; i++)
                    {
                        string extName = Path.GetExtension(strFileDataAll[i]);
                        // 拡張子が .conf だったらアップロードファイル名として保持
                        if (0 == string.Compare(extName, ".conf", true, System.Globalization.CultureInfo.CurrentCulture))
                        {
                            deviceProperty.Add(strFileDataAll[i]);
                        }
                    }
                    // When the folder has no .conf file, confFileArray stays null and is passed on
                    // as null.
                    if (deviceProperty.Count != 0)
                    {
                        confFileArray = deviceProperty.ToArray();
                    }

                    //28884:FTPのポートが空いているか確認し、空いていないなら空ける
                    iRet = CheckedFTPpermission(ipAddr, ref camNwInfo, bHttps);
                    // CheckedFTPpermission fills camNwInfo by ref, and the code after this check
                    // relies on it being non-null.
                    if (!DeviceCtrl.IsSuccess(iRet))
                    {
                        throw new AdminConsoleException(iRet);
                    }
                    else
                    {
                        if (!camNwInfo.CanAccessFtp)
                        {
                            // Turns the camera's FTP server on only when it was off, so the later
                            // calls with 0 restore the camera's earlier state.
                            iRet = SetFTPserver(ipAddr, 1, bHttps);
                            if (!DeviceCtrl.IsSuccess(iRet))
                            {
                                // If the upload fails, FTP is switched back off before the
                                // method throws.
                                throw new AdminConsoleException(iRet);
                            }
                        }
                        // Passes a non-null camNwInfo, so UploadFTPInfoConf neither reads network
                        // info nor opens or closes the FTP port itself; the server state is
                        // handled here instead.
                        iRet = UploadFTPInfoConf(ipAddr, null, confFileArray, camNwInfo, bHttps);
                        if (!DeviceCtrl.IsSuccess(iRet))
                        {
                            if (!camNwInfo.CanAccessFtp)
                            {
                                // On a failed upload the server is switched back off before the
                                // error is rethrown; the result of this restore call is ignored so
                                // the upload error code is kept.
                                SetFTPserver(ipAddr, 0, bHttps);
                            }
                            throw new AdminConsoleException(iRet);
                        }
                        else
                        {
                            if (!camNwInfo.CanAccessFtp)
                            {
                                // After a successful upload, a failure to switch the FTP server
                                // back off is reported as the method's error.
                                iRet = SetFTPserver(ipAddr, 0, bHttps);
                                if (!DeviceCtrl.IsSuccess(iRet))
                                {
                                    throw new AdminConsoleException(iRet);
                                }
                            }
                        }
                        iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_SUCCESS,
                                                        (int)DeviceCtrl.eErrDetail.SUCCESS);
                    }
                }
                else
                {
                    // エラー「Setup&Sceneファイルに入れてください。」
                    // この分岐はVFアップロードにて　UploadFileが、ファイルのパスだった時のみ。
                    iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_INHIBIT,
                                           (int)DeviceCtrl.eErrDetail.INVALID_FILE);
                    // 本来はデバイスのファイルパスしか渡さない仕様。
                    throw new AdminConsoleException(iRet);
                }
            }
            catch (AdminConsoleException ace)
            {
                acEx = ace;
                // Errors here go only to the debug output, not to the application log used by the
                // FTP methods.
                Debug.WriteLine(acEx.ToString());
                iRet = acEx.ErrorCode;
            }
            catch (Exception e)
            {
                ex = e;
                Debug.WriteLine(ex.ToString());
                iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_INHIBIT,
                                                 (int)DeviceCtrl.eErrDetail.OTHERS);
            }

            return iRet;
        }

        #endregion

        #region プロテクトメソッド

        /// <summary>
        /// カメラの自発的再起動待ち
        /// </summary>
        protected override int WaitForReboot()
        {
            // 単純に待つ。
            Thread.Sleep((int)eMaxValue.WaitTimeRebootAndUpdateFirmware);
            // Sleeps the fixed 300,000 ms on the calling thread and then reports success without
            // checking the camera.
            return DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_SUCCESS
                                           , (int)DeviceCtrl.eErrDetail.SUCCESS);
        }

        /// <summary>
        /// ファームアップロード終了待ち
        /// </summary>
        /// <param name="iPAddress">[I ] : カメラIPアドレス</param>
        /// <param name="httpPortNo">[I ] : HTTPポート No.</param>
        /// <param name="userName">[I ] : ユーザ名</param>
        /// <param name="password">[I ] : パスワード</param>
        /// <param name="bHttps">[I ] : カメラアクセス：true=HTTPS通信 false=HTTP通信</param>
        /// <returns>リターンコード</returns>
        protected override int WaitForEndofUpdateFirmware(System.Net.IPAddress iPAddress, int httpPortNo,
                                                string userName, string password, bool bHttps)
        {
            // カメラのファームアップロードは大変長い。
            Thread.Sleep((int)eMaxValue.WaitTimeRebootAndUpdateFirmware);
            // The 300,000 ms sleep comes first, so the base completion check always starts at
            // least five minutes after the call.
            return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
        }

        /// <summary>
        /// アップロードCGI実行後のレスポンス最大待ち時間を取得
        /// </summary>
        /// <param name="commType">通信種別</param>
        protected override int GetTimeoutUploadCgi(CamCtrl.eCommTyps commType)
        {
            // Only receive operations get the longer 10,000 ms limit; every other type falls
            // through to the base value.
            switch (commType)
            {
                // HTTP通信の「受信」の場合、通信する量が多いので待ち時間をCamCtrlの値より大きくする
                case CamCtrl.eCommTyps.Recv:
                    return (int)eMaxValue.TimeoutRecvResUploadCGI;
            }

            // それ以外は親クラスのデフォルト設定を利用する
            return base.GetTimeoutUploadCgi(commType);
        }

        /// <summary>
        /// ファームバージョンチェック
        /// </summary>
        /// <param name="iPAddr">カメラIPアドレス</param>
        /// <param name="nHttpPortNo">カメラHTTPポート No.</param>
        /// <param name="strUserName">認証ユーザ名</param>
        /// <param name="strPassword">認証パスワード</param>
        /// <param name="strCurFirmVer">現在ファームバージョン文字列</param>
        /// <param name="modelName">[I ] : カメラの型番　空文字OK</param>
        /// <param name="bHttps">[I ] : カメラアクセス：true=HTTPS通信 false=HTTP通信</param>
        /// <returns>リターンコード</returns>
        protected int CheckChangedFirmwareVersion(System.Net.IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, string strCurFirmVer, string modelName,
                                                    bool bHttps)
        {
            // ファームバージョン文字列
            string axing = null;
            string mainFirmVer = null;
            // ファームバージョン種類
            axing = string.Empty;
            mainFirmVer = string.Empty;
            // The overload with ref outputs is called with empty strings and None as starting
            // values. The values it writes back are discarded, so callers of this form get only
            // the return code.
            PluginDeviceCtrl.eFirewareKind fwVerKind = PluginDeviceCtrl.eFirewareKind.None;

            return CheckChangedFirmwareVersion(iPAddr, nHttpPortNo, strUserName, strPassword, strCurFirmVer, modelName, bHttps,
                ref axing, ref mainFirmVer, ref fwVerKind);
        }

        #region コマンドリスト

        /// <summary>
        /// m_cgiNameTable に保存するTableを作成
        /// </summary>
        protected override void CreateCgiNameTable()
        {
            // Adds nothing to the base table; kept as an override point for this model.
            base.CreateCgiNameTable();
        }
        #endregion

        /// <summary>
        /// ログ情報を作成
        /// </summary>
        protected override void CreateLogInformation()
        {
            // Adds nothing to the base log information; kept as an override point for this model.
            base.CreateLogInformation();
        }

        // ====== START Overrides

        /// <summary>
        /// FTP情報ファイルダウンロード
        /// </summary>
        /// <param name="ipAddr">カメラIPアドレス</param>
        /// <param name="strWinSavePath">Windowsファイル保存場所</param>
        /// <param name="strWinSaveFileName">Windowsファイル名</param>
        /// <param name="camNwInfo">[IO] : camNwInfo</param>
        /// <param name="bHttps">[I ] : カメラアクセス：true=HTTPS通信 false=HTTP通信</param>
        /// <returns>結果</returns>
        protected override int GetFTPInfo(System.Net.IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, CamNetworkInfo camNwInfo, bool bHttps)
        {
            // Downloads the camera's configuration over FTP: first a single file saved as
            // "<strWinSaveFileName>.dat", then the .conf files of a folder into the same save
            // path. Port ownership and cleanup follow the same rules as UploadFTPInfo.
            int iRet = 0;
            bool bOpenPortFtp = false;
            ProtocolFtpExt ftpCli = null;
            LogInfoFtp logInfoFile = null;
            LogInfoFtp logInfoFolder = null;

            string fstr = null;
            string filestr = null;
            int[] exceptErrorCodes = null;
            AdminConsoleException acEx = null;
            Exception ex = null;
            string savePath = null;

            ProtocolHttp http = new ProtocolHttp(ipAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword);
            if (bHttps == true)
            {
                http.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
            }
            DateTime startTime = DateTime.Now;

            try
            {
                // Two fixed descriptors, one for the single file "system.cfg" and one for the
                // folder pattern "*.conf". The calls below read their DriveName, FileName and
                // FolderName.
                logInfoFile = new LogInfoFtp(LogInfoFtp.UnitTypes.File,
                                                @"C:\",
                                                ".",
                                                "system.cfg",
                                                "C_Drive");
                logInfoFolder = new LogInfoFtp(LogInfoFtp.UnitTypes.Folder,
                                                @"C:\",
                                                ".",
                                                "*.conf",
                                                "C_Drive");
                savePath = strWinSavePath;

                // IP毎に保存先ディレクトリを作成
                if (!Directory.Exists(strWinSavePath))
                {
                    // The save folder is created when missing, so a new camera folder needs no
                    // separate setup.
                    Directory.CreateDirectory(strWinSavePath);
                }

                //28884 : FTPのポートが空いているか確認し、空いていないなら開ける
                if (null == camNwInfo)
                {
                    // As in UploadFTPInfo, a null camNwInfo makes this call responsible for
                    // reading network info and, if needed, opening the FTP port.
                    bOpenPortFtp = true;
                    camNwInfo = new CamNetworkInfo();
                    iRet = camNwInfo.DownloadNetworkInfo(http, bHttps);
                    if (!DeviceCtrl.IsSuccess(iRet))
                    {
                        // カメラから取得できなかったカンジかな
                        throw new AdminConsoleException(
                            DeviceCtrl.MakeDllRetCode(7011, iRet));
                    }

                    if (!camNwInfo.CanAccessFtp)
                    {
                        iRet = OpenPort(DeviceCtrl.UriSchemes.Ftp, http, string.Empty, bHttps);
                        if (!DeviceCtrl.IsSuccess(iRet))
                        {
                            // カメラの許容するアクセス数がマックスだった。
                            throw new AdminConsoleException(
                                DeviceCtrl.MakeDllRetCode(5010, iRet));
                        }
                    }
                }

                ftpCli = new ProtocolFtpExt(ipAddr, m_nFtpPortNo, m_strAdminUserName, m_strAdminPassword);
                // Connection failure becomes rank 5008, and the finally block still closes a port
                // opened above.
                iRet = ftpCli.Connect();
                if (!ftpCli.IsSuccess(iRet))
                {
                    throw new AdminConsoleException(
                        DeviceCtrl.MakeDllRetCode(5008, iRet));
                }

                exceptErrorCodes = new int[1];
                exceptErrorCodes[0] = (int)System.Net.FtpStatusCode.ActionNotTakenFileUnavailable; //ファイルが見つからない

                // FTPドライブネームの指定がある場合はカレントディレクトリ移動
                if (!string.IsNullOrEmpty(logInfoFile.DriveName) && "." != logInfoFile.DriveName)
                {

                    // FTPドライブ移動
                    iRet = ftpCli.ChangeDirectory(logInfoFile.DriveName);
                    // The change of directory happens only when DriveName is non-empty and not
                    // "."; a failure other than "file unavailable" becomes rank 5012.
                    if (!ftpCli.IsSuccess(iRet))
                    {
                        if ((int)System.Net.FtpStatusCode.ActionNotTakenFileUnavailable != iRet)
                        {
                            throw new AdminConsoleException(
                                DeviceCtrl.MakeDllRetCode(5012, iRet));
                        }
                        else
                        {
                            ftpCli.Disconnect();
                        }
                    }
                }

                fstr = string.Format("{0}", logInfoFile.FileName);
                filestr = string.Format("{0}.dat", strWinSaveFileName);
                // For example, strWinSaveFileName "cam01" saves the camera file as "cam01.dat"
                // under savePath, replacing any earlier copy.
                iRet = ftpCli.DownloadFile(fstr,
                    Path.Combine(savePath, filestr));

                //許容すべきエラーは、許容する。
                if (!ftpCli.IsSuccess(iRet))
                {
                    // A missing file on the camera, reported as the "file unavailable" detail, is
                    // accepted and the folder download still runs; any other failure stops the
                    // method.
                    if ((int)System.Net.FtpStatusCode.ActionNotTakenFileUnavailable != DeviceCtrl.GetDllErrDetail(iRet))
                    {
                        throw new AdminConsoleException(iRet);
                    }
                }

                // 拡張子.confでファイル取得
                iRet = DownloadFtpFolderToFile(ftpCli, logInfoFolder.FolderName, logInfoFolder.FileName, savePath, exceptErrorCodes);
                // The same rule applies to the folder download: only the "file unavailable" detail
                // is accepted, and the status codes passed in are handed to the helper as the
                // codes to tolerate.
                if (!DeviceCtrl.IsSuccess(iRet) && (int)System.Net.FtpStatusCode.ActionNotTakenFileUnavailable != DeviceCtrl.GetDllErrDetail(iRet))
                {
                    throw new AdminConsoleException(iRet);
                }
                // Normal disconnect; the finally block disconnects again only if an exception left
                // the session open.
                ftpCli.Disconnect();

                iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_SUCCESS,
                                               (int)DeviceCtrl.eErrDetail.SUCCESS);
            }
            catch (AdminConsoleException ace)
            {
                acEx = ace;
                WriteAppLog(acEx);
                iRet = acEx.ErrorCode;
            }
            catch (Exception e)
            {
                ex = e;
                WriteAppLog(ex);
                // Unexpected exceptions are NONINHIBIT here, a lower rank than the INHIBIT used by
                // the upload methods.
                iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_NONINHIBIT,
                                                (int)DeviceCtrl.eErrDetail.OTHERS);
            }
            finally
            {
                // 切断する前にポートが空いているなら閉じる。
                // 空いていない場合、カメラにとっては現在の接続は自分以外の接続。
                if (null != ftpCli && true == ftpCli.IsConnected)
                {
                    ftpCli.Disconnect();
                }

                // Closes the FTP port only when this call opened it, the camera did not allow FTP
                // before, and the port is still recorded as open.
                if (true == bOpenPortFtp && null != camNwInfo
                    && false == camNwInfo.CanAccessFtp
                    && true == IsOpenedPort(DeviceCtrl.UriSchemes.Ftp))
                {
                    int retClosePort = ClosePort(DeviceCtrl.UriSchemes.Ftp, http, string.Empty, bHttps);
                    if (!DeviceCtrl.IsSuccess(retClosePort))
                    {
                        // A failed close turns even a successful download into an ALERT-rank
                        // result.
                        iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_ALERT, retClosePort);
                    }
                }

                String strTest;
                if (true == DeviceCtrl.IsSuccess(iRet))
                {
                    strTest = "OK";
                }
                else
                {
                    strTest = "NG";
                }
                TimeSpan span = DateTime.Now - startTime;
                Debug.WriteLine(string.Format("【所要時間】FTPサーバー設定情報取得: {0}秒 IPv4Address:{1} 結果:{2}",
                                                span.TotalSeconds, ConvertIp.ToString(ipAddr.GetAddressBytes()), strTest));
            }

            return iRet;
        }

        /// <summary>
        /// 設定データ解析処理
        /// </summary>
        /// <param name="ipAddr">[I ] : カメラIPアドレス</param>
        /// <param name="resData">Windowsファイル名と保存場所</param>
        /// <param name="bHttps">[I ] : カメラアクセス：true=HTTPS通信 false=HTTP通信</param>
        /// <returns>結果</returns>
        protected override int GetSetdata_Mask(System.Net.IPAddress ipAddr, ref byte[] resData, bool bHttps)
        {
            // Does no device work: resData is returned as passed in, and the result is success.
            // The method exists only to supply a result and a timing log.
            int iRet = 0;

            AdminConsoleException acEx = null;
            Exception ex = null;
            string strTest;
            DateTime startTime = DateTime.Now;

            try
            {
                // データを渡す。
                resData = resData;
                iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_SUCCESS,
                                                (int)DeviceCtrl.eErrDetail.SUCCESS);
            }
            catch (AdminConsoleException ace)
            {
                acEx = ace;
                WriteAppLog(acEx);
                iRet = acEx.ErrorCode;
            }
            catch (Exception e)
            {
                ex = e;
                WriteAppLog(ex);
                iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_NONINHIBIT,
                                                 (int)DeviceCtrl.eErrDetail.OTHERS);
            }
            finally
            {
                // Verdict for the debug timing line only.
                if (true == DeviceCtrl.IsSuccess(iRet))
                {
                    strTest = "OK";
                }
                else
                {
                    strTest = "NG";
                }
                TimeSpan span = DateTime.Now - startTime;
                Debug.WriteLine(string.Format("【所要時間】付加情報設定2のマスク値データ取得: {0}秒 IPv4Address:{1} 結果:{2}",
                                                span.TotalSeconds, ConvertIp.ToString(ipAddr.GetAddressBytes()), strTest));
            }

            return iRet;
        }

        /// <summary>
        ///  カメラ部データ取得処理
        /// </summary>
        /// <param name="ipAddr">[I ] : カメラIPアドレス</param>
        /// <param name="numData">レコード番号</param>
        /// <param name="addData">アドレス数</param>
        /// <param name="sizeData">サイズ</param>
        /// <param name="resData">サーバーデータ本体</param>
        /// <param name="bHttps">[I ] : カメラアクセス：true=HTTPS通信 false=HTTP通信</param>
        /// <returns></returns>
        protected override int GetCamEvr(System.Net.IPAddress ipAddr, ref byte[] numData, ref byte[] addData
            , ref byte[] sizeData, ref byte[] resData, bool bHttps)
        {
            int iRet = 0;

            AdminConsoleException acEx = null;
            Exception ex = null;
            string strTest;
            DateTime startTime = DateTime.Now;

            try
            {

                //  NP502と同じ
                ushort nnum = (ushort)Int16.Parse(string.Format("00"), System.Globalization.NumberStyles.AllowHexSpecifier);
                // "00" parsed as hex gives 0, so numData becomes the two bytes of the 16-bit value
                // 0. addData, sizeData and resData are left as passed in.
                byte[] tmpNum = BitConverter.GetBytes(nnum);
                numData = tmpNum;

                iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_SUCCESS,
                                                (int)DeviceCtrl.eErrDetail.SUCCESS);
            }
            catch (AdminConsoleException ace)
            {
                acEx = ace;
                WriteAppLog(acEx);
                iRet = acEx.ErrorCode;
            }
            catch (Exception e)
            {
                ex = e;
                WriteAppLog(ex);
                iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_NONINHIBIT,
                                                 (int)DeviceCtrl.eErrDetail.OTHERS);
            }
            finally
            {
                if (true == DeviceCtrl.IsSuccess(iRet))
                {
                    strTest = "OK";
                }
                else
                {
                    strTest = "NG";
                }
                TimeSpan span = DateTime.Now - startTime;
                Debug.WriteLine(string.Format("【所要時間】カメラ部データ取得: {0}秒 IPv4Address:{1} 結果:{2}",
                                                span.TotalSeconds, ConvertIp.ToString(ipAddr.GetAddressBytes()), strTest));
            }

            return iRet;
        }

        /// <summary>
        /// アップロードマルチキャストアドレス設定対応
        /// </summary>
        /// <param name="iCGIhttpMethodList">[O]CGIアクセス方法　GET or POST</param>
        /// <param name="strCGINameList">[O]CGIアクセスアドレス</param>
        /// <param name="strCGIParmList">[O]CGIアクセスパラメーター</param>
        /// <param name="brebootList">[O]CGIアクセス後のRebootの有無</param>
        /// <param name="mergeFlg">[I]カメラ情報Merge時のフラグ</param>
        /// <returns>Uploadが必要なCGIコマンドの合計数</returns>
        protected override int Setdata3ParamMergeFlgToUpload(string strSetData
                                        , List<int> iCGIhttpMethodList, List<string> strCGINameList
                                        , List<string> strCGIParmList, List<bool> brebootList
                                        , long mergeFlg)
        {
            // Counts the CGI requests appended; each count step adds exactly one entry to each of
            // the four output lists, so their positions stay aligned.
            int ucount = 0;

            // When the H264ST upload flag is set, nothing is added and 0 is returned, so no
            // multicast settings are sent at all.
            if (DeviceCtrl.UploadCam[(int)DeviceCtrl.UploadCamParam.H264ST])
            {
                return ucount;
            }

            // ST1 グループ
            int i;
            int j;

            // First-stream MPEG names are found by scanning forward through strSetData until a
            // match is followed directly by a comma.
            for (i = 0; i < SET_MPEG_MULTI_ADDR_ST1_TBL.Length; i++)
            {
                j = 0;

                while (j <= strSetData.Length)
                {
                    // The comma test rejects longer names that begin with the searched one. For
                    // example, a hit for "MPEGMLADD" inside "MPEGMLADDCH2" or "MPEGMLADD_2" is
                    // skipped, and the scan resumes one character later.
                    j = strSetData.IndexOf(SET_MPEG_MULTI_ADDR_ST1_TBL[i], j);
                    if (j < 0)
                    {
                        break;
                    }

                    // 項目名の直後は","でなければならない
                    if (strSetData.Substring(SET_MPEG_MULTI_ADDR_ST1_TBL[i].Length + j, 1) == ",")
                    {
                        // The value starts two characters after the name: the comma and one more
                        // character are skipped. For example, a name of length 9 found at j = 10
                        // gives val_start = 10 + 9 + 2 = 21.
                        int val_start = j + SET_MPEG_MULTI_ADDR_ST1_TBL[i].Length + 2;
                        // The value ends two characters before the next newline. Continuing the
                        // example, a newline at 33 gives val_len = 33 - 2 - 21 = 10, so characters
                        // 21 to 30 form the value.
                        int val_len = strSetData.IndexOf("\n", val_start) - 2 - val_start;
                        string val = strSetData.Substring(val_start, val_len);

                        // MPEG>マルチキャストアドレス（または、IPv4 Multicast Address）
                        ucount++;
                        // Each match becomes a POST to /cgi-bin/set_mpeg with the parallel CGI
                        // parameter name, for example "multicast_ch2_addr=<value>" for index 1,
                        // and needs no reboot.
                        iCGIhttpMethodList.Add((int)CamCtrl.HttpMethods.Post);
                        strCGINameList.Add(string.Format("/cgi-bin/set_mpeg"));
                        strCGIParmList.Add(string.Format(CGI_MULTI_ADDR_TBL[i] + "={0}", val));
                        brebootList.Add(false);
                        // Only the first valid match per name is used, so a duplicate entry later
                        // in the text is ignored.
                        break;
                    }

                    // Moves past the rejected match so IndexOf does not find the same position
                    // again.
                    j++;
                }
            }

            // 対応するURLが違うのでまとめられないループ
            // ST2 グループ
            for (i = 0; i < SET_MPEG_MULTI_ADDR_ST2_TBL.Length; i++)
            {

                // Second-stream names are looked up once from the start, with no comma check, and
                // go to /cgi-bin/set_mpeg_2 using the same parameter names and value cut.
                int iip;
                // 常に1個しかないので捜すだけ あれば更新して抜ける
                if (0 <= (iip = strSetData.IndexOf(SET_MPEG_MULTI_ADDR_ST2_TBL[i], 0)))
                {
                    int val_start = iip + SET_MPEG_MULTI_ADDR_ST2_TBL[i].Length + 2;
                    int val_len = strSetData.IndexOf("\n", val_start) - 2 - val_start;
                    string val = strSetData.Substring(val_start, val_len);

                    // MPEG>マルチキャストアドレス（または、IPv4 Multicast Address）
                    ucount++;
                    iCGIhttpMethodList.Add((int)CamCtrl.HttpMethods.Post);
                    strCGINameList.Add(string.Format("/cgi-bin/set_mpeg_2"));
                    strCGIParmList.Add(string.Format(CGI_MULTI_ADDR_TBL[i] + "={0}", val));
                    brebootList.Add(false);
                }
            }

            //H264ｸﾞﾙｰﾌﾟ
            // ST1 グループ
            for (i = 0; i < SET_H264_MULTI_ADDR_ST1_TBL.Length; i++)
            {
                // H.264 first-stream names follow the same scan, comma check and value cut as the
                // MPEG first-stream loop, but go to /cgi-bin/set_h264.
                j = 0;

                while (j <= strSetData.Length)
                {
                    j = strSetData.IndexOf(SET_H264_MULTI_ADDR_ST1_TBL[i], j);
                    if (j < 0)
                    {
                        break;
                    }

                    // 項目名の直後は","でなければならない
                    if (strSetData.Substring(SET_H264_MULTI_ADDR_ST1_TBL[i].Length + j, 1) == ",")
                    {
                        int val_start = j + SET_H264_MULTI_ADDR_ST1_TBL[i].Length + 2;
                        int val_len = strSetData.IndexOf("\n", val_start) - 2 - val_start;
                        string val = strSetData.Substring(val_start, val_len);

                        // H.264>マルチキャストアドレス（または、IPv4 Multicast Address）
                        ucount++;
                        iCGIhttpMethodList.Add((int)CamCtrl.HttpMethods.Post);
                        strCGINameList.Add(string.Format("/cgi-bin/set_h264"));
                        strCGIParmList.Add(string.Format(CGI_MULTI_ADDR_TBL[i] + "={0}", val));
                        brebootList.Add(false);
                        break;
                    }

                    j++;
                }
            }

            // 対応するURLが違うのでまとめられないループ
            // ST2 グループ
            for (i = 0; i < SET_H264_MULTI_ADDR_ST2_TBL.Length; i++)
            {

                // H.264 second-stream names use a single lookup like the MPEG second-stream loop
                // and go to /cgi-bin/set_h264_2.
                int iip;
                // 常に1個しかないので捜すだけ あれば更新して抜ける
                if (0 <= (iip = strSetData.IndexOf(SET_H264_MULTI_ADDR_ST2_TBL[i], 0)))
                {
                    int val_start = iip + SET_H264_MULTI_ADDR_ST2_TBL[i].Length + 2;
                    int val_len = strSetData.IndexOf("\n", val_start) - 2 - val_start;
                    string val = strSetData.Substring(val_start, val_len);

                    // H.264>マルチキャストアドレス（または、IPv4 Multicast Address）
                    ucount++;
                    iCGIhttpMethodList.Add((int)CamCtrl.HttpMethods.Post);
                    strCGINameList.Add(string.Format("/cgi-bin/set_h264_2"));
                    strCGIParmList.Add(string.Format(CGI_MULTI_ADDR_TBL[i] + "={0}", val));
                    brebootList.Add(false);
                }
            }

            // At most 32 requests can be produced: eight names in each of four groups.
            return ucount;
        }


        /// <summary>
        /// アップロードファームファイル送信先指定処理
        /// </summary>
        protected override void SetFTPInfo()
        {
            // UploadFTPInfo and UploadFTPInfoConf read these two fields, for the remote folder to
            // change into and the name under which the setup data is stored, so they must be set
            // before either runs.
            m_NewSetupFileName = "gxe500setup.dat";
            m_SetupFolerName = "C:\\";
        }

        // ====== END Overrides

        #endregion

        #region プライベートメソッド

        /// <summary>
        /// FTP情報ファイルアップロード
        /// </summary>
        /// <param name="ipAddr">[I ] : カメラIPアドレス</param>
        /// <param name="getsyscfgData">[I ] : getsyscfgファイルから取得したbyte配列</param>
        /// <param name="strFileDataAll">[I ] : アップロードファイルのフルパス</param>
        /// <param name="camNwInfo">[I ] : camNwInfo</param>
        /// <param name="bHttps">[I ] : カメラアクセス：true=HTTPS通信 false=HTTP通信</param>
        /// <returns></returns>
        private int UploadFTPInfoConf(System.Net.IPAddress ipAddr, byte[] getsyscfgData
            , string[] strFileDataAll, CamNetworkInfo camNwInfo, bool bHttps)
        {
            // Uploads only the .conf files in strFileDataAll, with no setup data file, and waits
            // for a reboot only when the camera did not allow FTP beforehand. Connection, port and
            // error handling match UploadFTPInfo.
            int iRet = 0;
            bool bOpenPortFtp = false;
            ProtocolFtpExt ftpCli = null;

            AdminConsoleException acEx = null;
            Exception ex = null;

            ProtocolHttp http = new ProtocolHttp(ipAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword);
            if (bHttps == true)
            {
                http.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
            }
            List<string> FileList = new List<string>();
            DateTime rstart_t = DateTime.Now;
            try
            {
                // Paths whose file-name part is empty are dropped, as in UploadFTPInfo.
                for(int i = 0; i < strFileDataAll.Length; i++)
                {
                    string fileName = Path.GetFileName(strFileDataAll[i]);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        FileList.Add(strFileDataAll[i]);
                    }
                }

                //28884 : FTPのポートが空いていない場合は、空ける
                //camNwInfoはCamCtrlに対する要求情報で、nullを渡すのはCamCtrl外部。
                //CamCtrl内部への書き込み要求時は正しい内容のcamNwInfoを渡すよ。
                if (null == camNwInfo)
                {
                    // Taken only when no network info is passed in. UploadPropertyConf always
                    // passes it, so on that path this method never opens or closes the port
                    // itself.
                    bOpenPortFtp = true;
                    camNwInfo = new CamNetworkInfo();
                    iRet = camNwInfo.DownloadNetworkInfo(http, bHttps);
                    if (!DeviceCtrl.IsSuccess(iRet))
                    {
                        // カメラから取得できなかったカンジかな
                        throw new AdminConsoleException(
                            DeviceCtrl.MakeDllRetCode(7011, iRet));
                    }

                    if (!camNwInfo.CanAccessFtp)
                    {
                        iRet = OpenPort(DeviceCtrl.UriSchemes.Ftp, http, string.Empty, bHttps);
                        if (!DeviceCtrl.IsSuccess(iRet))
                        {
                            // カメラの許容するアクセス数がマックスだった。
                            throw new AdminConsoleException(
                                DeviceCtrl.MakeDllRetCode(5010, iRet));
                        }
                    }
                }

                // ここからFTP
                ftpCli = new ProtocolFtpExt(ipAddr, m_nFtpPortNo, m_strAdminUserName, m_strAdminPassword);
                iRet = ftpCli.Connect();
                if (!ftpCli.IsSuccess(iRet))
                {
                    throw new AdminConsoleException(
                        DeviceCtrl.MakeDllRetCode(5008, iRet));
                }

                int[] exceptErrorCodes = new int[1];
                exceptErrorCodes[0] = (int)System.Net.FtpStatusCode.ActionNotTakenFileUnavailable; //ファイルが見つからない

                // The same folder change and error mapping as UploadFTPInfo, using the folder set
                // by SetFTPInfo.
                iRet = ftpCli.ChangeDirectory(m_SetupFolerName);
                if (!ftpCli.IsSuccess(iRet))
                {
                    if ((int)System.Net.FtpStatusCode.ActionNotTakenFileUnavailable != iRet)
                    {
                        throw new AdminConsoleException(
                            DeviceCtrl.MakeDllRetCode(5012, iRet));
                    }
                    else
                    {
                        ftpCli.Disconnect();
                    }
                }

                // Each .conf file is sent in list order, and the first failure exits with rank
                // 7010 after disconnecting and closing the port.
                for (int i = 0; i < FileList.Count; i++ )
                {
                    string extensionName = Path.GetExtension(FileList[i]);
                    if (0 == string.Compare(extensionName, ".conf",true,System.Globalization.CultureInfo.CurrentCulture))
                    {
                        // As in UploadFTPInfo, the loop indexes FileList and uploads from FileList
                        // as well.
                        iRet = ftpCli.UploadFile(FileList[i], FileList[i]);

                        if (!ftpCli.IsSuccess(iRet))
                        {
                            SharedInstance.AppLog.WriteOld(string.Format(
                                "Err: Upload the setup file. IP:{0:s} ret:={1:d}"
                                                       , ConvertIp.ToString(ipAddr.GetAddressBytes())
                                                       , iRet));
                            ftpCli.Disconnect();
                            ClosePort(DeviceCtrl.UriSchemes.Ftp, http, string.Empty, bHttps);
                            return DeviceCtrl.MakeDllRetCode(7010, iRet);
                        }
                    }
                }

                ftpCli.Disconnect();

                // The reboot wait depends on the FTP flag held in camNwInfo. When the camera
                // already allowed FTP, the method returns success right after the uploads without
                // waiting.
                if (!camNwInfo.CanAccessFtp)
                {
                    //カメラの再起動待ち
                    DateTime wstart_t = DateTime.Now;
                    rstart_t = wstart_t;

                    if (DeviceCtrl.ChkBoxPing)
                    {
                        iRet = WaitForEndofUpdateFirmware(ipAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword, bHttps);
                        if (!DeviceCtrl.IsSuccess(iRet))
                        {
                            return iRet;
                        }
                    }
                    else
                    {
                        iRet = WaitForRebootNotPing(ipAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword
                                , (20 * 60 * 1000), 60000, bHttps);
                        if (!DeviceCtrl.IsSuccess(iRet))
                        {
                            return iRet;
                        }
                    }

                    TimeSpan wspan = DateTime.Now - wstart_t;
                    DateTime endTime = DateTime.Now;
                    SharedInstance.AppLog.WriteOldDebug(string.Format("{0} IP:{1} 設定アップロードに伴う、カメラの自発的再起動待ち所要時間:{2}"
                                                                       , endTime.ToString()
                                                                       , ConvertIp.ToString(ipAddr.GetAddressBytes())
                                                                       , wspan.ToString()));
                }
                iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_SUCCESS
                                               , (int)DeviceCtrl.eErrDetail.SUCCESS);
            }
            catch (AdminConsoleException ace)
            {
                acEx = ace;
                WriteAppLog(acEx);
                iRet = acEx.ErrorCode;
            }
            catch (Exception e)
            {
                ex = e;
                WriteAppLog(ex);
                iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_INHIBIT,
                                                 (int)DeviceCtrl.eErrDetail.OTHERS);
            }
            finally
            {
                // 切断する前にポートが空いているなら閉じる。
                // 空いていない場合、カメラにとっては現在の接続は自分以外の接続。
                if (null != ftpCli && true == ftpCli.IsConnected)
                {
                    ftpCli.Disconnect();
                }

                // The port is closed only when this call opened it, using the same three
                // conditions as the other FTP methods.
                if (true == bOpenPortFtp && null != camNwInfo
                    && false == camNwInfo.CanAccessFtp
                    && true == IsOpenedPort(DeviceCtrl.UriSchemes.Ftp))
                {
                    int retClosePort = ClosePort(DeviceCtrl.UriSchemes.Ftp, http, string.Empty, bHttps);
                    if (!DeviceCtrl.IsSuccess(retClosePort))
                    {
                        iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.eErrorRank.ERANK_ALERT, retClosePort);
                    }
                }

                String strTest;
                if (true == DeviceCtrl.IsSuccess(iRet))
                {
                    strTest = "OK";
                }
                else
                {
                    strTest = "NG";
                }
                TimeSpan span = DateTime.Now - rstart_t;
                Debug.WriteLine(string.Format("【所要時間】FTPデータ設定アップロード: {0}秒 IPv4Address:{1} 結果:{2}",
                                                span.TotalSeconds, ConvertIp.ToString(ipAddr.GetAddressBytes()), strTest));
            }
            // Returns the success code, a caught error code, or an ALERT code from a failed port
            // close.
            return iRet;
        }

        #endregion
    }
}
