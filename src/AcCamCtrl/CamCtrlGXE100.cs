/*
 * Supplies this camera model's variant of the inherited camera-control operations: its model code,
 * snapshot saving, setup-file transfer over FTP, and its own reboot waits. A snapshot is fetched
 * through an inherited overload and then saved as a JPEG file. The setup upload has several steps.
 * The setup data is written to a temporary file in a per-IP folder under the application data
 * path. If the caller passed no network info, it is fetched, and the FTP port is opened for this
 * call if needed. The setup file and any ".conf" files are then uploaded, and the camera's
 * self-restart is waited for. The finally block closes any port this call opened and deletes the
 * temporary file and folder. SetFTPInfo supplies the file name and FTP folder that the upload
 * uses.
 */
namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    using System.IO;
    using MySys = System;

    /// <summary>
    /// GXE100用カメラ制御機能クラス。
    /// </summary>
    /// <remarks>
    /// GXE100用カメラ制御IF機能群。
    /// </remarks>
    public class CamCtrlGXE100 : CamCtrlGXE500
    {
        /// <summary>
        /// DLLの機能に従って制御対象のモデルのモデル符号を返信.
        /// </summary>
        /// <value>モデル符号.</value>
        /// <remarks>
        /// DLLの制御対象のモデルのモデル符号を返す
        /// プロパティ。
        /// </remarks>
        public override int ModelNo
        {
            // The model code is the integer value of the GXE100 member of
            // ACAConstants.PrimaryModel.
            get { return (int)ACAConstants.PrimaryModel.GXE100; }
        }

        ///********************************************************************/
        /// <summary>
        /// 機能：コンストラクタ.
        /// </summary>
        /// <remarks>
        /// 必要な初期化。
        /// </remarks>
        /// <returns>なし。</returns>
        ///********************************************************************/
        public CamCtrlGXE100()
        {
        }

        /// <summary>
        /// カメラ画像を取得する。
        /// </summary>
        /// <param name="iPAddr">カメラのIPアドレス。</param>
        /// <param name="nHttpPortNo">カメラのhttpポート番号。</param>
        /// <param name="strUserName">カメラの認証ユーザ名。</param>
        /// <param name="strPassword">カメラの認証パスワード。</param>
        /// <param name="rootSavePath">カメラスナップショット画像保存先ディレクトリへのフルパス文字列。最後に\記号は付けない。</param>
        /// <param name="getInfo">DLL-I/FのGetDevList()で取得した必要情報。</param>
        /// <param name="bHttps">HTTPS通信を利用するかどうか</param>
        /// <returns>0:成功、１以上:エラー.</returns>
        public override int GetSnapshotCameraImage(System.Net.IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, string rootSavePath, ref AcRecCamCtrl.DeviceCtrl.StGetInfo getInfo, bool bHttps)
        {
            int nResult;
            string fileName;
            // This fixed size value is passed to the inner overload for every snapshot taken by
            // this class.
            const int nGetImageSize = 640;
            //画像データ格納用：
            System.Drawing.Bitmap receiveFile = null;

            // The file name is built from getInfo.name, an underscore, the IP text produced by
            // ConvertIp, and ".jpg". For example, a device named "Cam" gives "Cam_<ip text>.jpg".
            fileName = string.Format("{0}_{1}.jpg", getInfo.name, AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes()));
            // Path.Combine inserts the separator between folder and file name, which is why
            // rootSavePath is documented as having no trailing backslash.
            fileName = System.IO.Path.Combine(rootSavePath, fileName);
            // This inherited overload fills receiveFile by ref. It requests the size above and the
            // Original image type.
            nResult = this.GetSnapshotCameraImage(iPAddr, nHttpPortNo, strUserName, strPassword,
                                                  nGetImageSize, ref receiveFile, bHttps,
                                                  (int)ACAConstants.CameraImageType.Original);

            // On failure the bitmap may still have been created, so it is disposed here. The inner
            // result code is returned unchanged.
            if (!AcRecCamCtrl.DeviceCtrl.IsSuccess(nResult))
            {
                if (null != receiveFile)
                {
                    receiveFile.Dispose();
                }
                return nResult;
            }

            // From here on the finally block disposes the bitmap on every path, including success.
            // Because of that, no other code may keep a reference to receiveFile.
            try
            {
                //画像をファイルに保存(JPEG形式)
                receiveFile.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);

                // Success is reported as DLLRetCode.Success combined with 5000, the same pair this
                // class uses for success everywhere else.
                nResult = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode((int)ACAConstants.DLLRetCode.Success, 5000);
                return nResult;
            }
            catch (System.ArgumentNullException excp)
            {
                AcCommon.SharedInstance.AppLog.WriteOld(excp.ToString());
                // A null-argument failure while saving is logged and mapped to 7007/5002, the same
                // code the general catch below returns.
                nResult = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(7007, 5002);
                return nResult;
            }
            catch (MySys.Exception excp)
            {
                AcCommon.SharedInstance.AppLog.WriteOld(excp.ToString());
                nResult = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(7007, 5002);
                return nResult;
            }
            finally
            {
                if (null != receiveFile)
                {
                    receiveFile.Dispose();
                }
            }
        }

        /// <summary>
        /// セットアップファイルをダウンロードする。
        /// </summary>
        /// <param name="ipAddr">カメラのIPアドレス.</param>
        /// <param name="strWinSavePath">セットアップファイル保存先フォルダのパス。</param>
        /// <param name="strWinSaveFileName">ダウンロードするセットアップファイル名。</param>
        /// <param name="bHttps">HTTPS通信を利用するかどうか</param>
        /// <returns>成功：0, 失敗：0以外</returns>
        public override int DownloadSetupFile(System.Net.IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bHttps)
        {
            // The download is delegated to the inherited FTP-port routine, with false passed as
            // its fourth argument.
            return this.DownloadSetupFile_FtpPort(ipAddr, strWinSavePath, strWinSaveFileName, false, bHttps);
        }

        /// <summary>
        /// シーンファイルをダウンロードする。
        /// </summary>
        /// <param name="ipAddr">カメラのIPアドレス.</param>
        /// <param name="strWinSavePath">シーンファイル保存先フォルダのパス。</param>
        /// <param name="strWinSaveFileName">ダウンロードするシーンファイル名。</param>
        /// <param name="bHttps">HTTPS通信を利用するかどうか</param>
        /// <returns>成功：0,  失敗：0以外</returns>
        public override int DownloadSceneFile(System.Net.IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bHttps)
        {
            // Scene files are not supported for this model, so the undefined-extension-function
            // error is returned without contacting the camera.
            return AcRecCamCtrl.DeviceCtrl.MakeDllRetCode((int)ACAConstants.DLLRetCode.ErrExFunction,
                                                          (int)ACAConstants.SystemApplicationErrCode.ERR_EXTENSION_UNDEFFUNC);
        }

        /// <summary>
        /// FTPECG_INFO、FTP転送先設定の変更する。
        /// </summary>
        /// <param name="ipAddr">カメラのIPアドレス</param>
        /// <param name="getsyscfgData">FTPの「設定初期化」やFTP「設定ファイルアップロード」で不要になり、再利用しないバイナリ配列</param>
        /// <param name="strFileDataAll">カメラのFTP「設定ファイルアップロード」で不要になり、再利用しないドキュメントファイルの配列</param>
        /// <param name="camNwInfo">CamCtrl.DownloadNetworkInfo()が取得した情報</param>
        /// <param name="bHttps">HTTPS通信を利用するかどうか</param>
        /// <returns>0:成功、1以上: IProシリーズの戻り値 (WebResult.StatusCode)</returns>
        /// <remarks>
        /// カメラのネットワーク設定、ユーザ認証情報を元にしたHTTPS経由でのCGI値取得機能、
        /// カメラのFTP転送先設定を元にしたFTPプロトコル機能をFTPExtクラスに纏め、
        /// FTPECG_INFO、FTP転送先設定の変更する。
        /// setup.datを変更する。変数の追加削除を行うため、フォーマットが設定不要、自動的に変更する。
        /// </remarks>
        public override int UploadFTPInfo(System.Net.IPAddress ipAddr, byte[] getsyscfgData, string[] strFileDataAll, CamNetworkInfo camNwInfo, bool bHttps)
        {
            int nResult = default(int);

            Lorvolin.Bus.AdminConsole.AcProtocol.ProtocolFtpExt ftp = null;
            string setFilePath = null;
            MySys::Collections.Generic.List<string> strFileDataAllList = new MySys::Collections.Generic.List<string>();
            string fileName = null;
            System.IO.FileStream fs = null;
            // This flag is set only when this call fetched the network info itself. The finally
            // block uses it to decide whether the FTP port may be closed again.
            bool bTemporaryOpenning = false;
            string settingDir = null;
            AcCommon.AdminConsoleException excp = null;
            AcProtocol.ProtocolHttp http = null;
            int ret = default(int);
            string strResult = null;

            // This HTTP client, using the admin credentials, is used only to fetch the network
            // info and to open or close the FTP port.
            http = new AcProtocol.ProtocolHttp(ipAddr,
                                              this.m_nHttpPortNo,
                                              this.m_strAdminUserName, //管理者権限を持つユーザー名を設定(ユーザー名未登録時"anonymous"を設定)
                                              this.m_strAdminPassword);//管理者権限を持つパスワードを設定
            // For HTTPS the client also needs the host address as IP text.
            if (true == bHttps)
            {
                http.HostAddressHttps = AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes());
            }

            //##############################################################
            //# Start Elapsed time measurement
            //##############################################################
            MySys::DateTime checkTime = System.DateTime.Now;

            try
            {
                //カメラの情報保存用フォルデイング作る
                settingDir = string.Format(AcCommon.SharedInstance.AppDataPath + @"\" + AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes()));
                if (!Directory.Exists(settingDir))
                {
                    Directory.CreateDirectory(settingDir);
                }

                // The local temporary file has the same name as the remote file,
                // m_NewSetupFileName ("iprosetup.dat", as set in SetFTPInfo).
                setFilePath = settingDir + string.Format(@"\" + this.m_NewSetupFileName);

                // An existing file at this path is reused as it is, and getsyscfgData is written
                // only when the file is absent. With null getsyscfgData an empty file is created.
                if (!File.Exists(setFilePath))
                {
                    //GETSETUPD.CGIで取得したsetup.datをファイルに保存しておく
                    fs = new System.IO.FileStream(setFilePath, MySys::IO.FileMode.Create, MySys::IO.FileAccess.ReadWrite);
                    if (null != getsyscfgData)
                    {
                        for (int i = 0; i < getsyscfgData.Length; ++i)
                        {
                            fs.WriteByte(getsyscfgData[i]);
                        }
                    }
                    // The stream is closed before the upload so that the FTP client can read the
                    // finished file.
                    fs.Close();
                }

                //更新文書ファイルリストの整理
                for (int i = 0; i < strFileDataAll.Length; ++i)
                {
                    fileName = System.IO.Path.GetFileName(strFileDataAll[i]);

                    if (!string.IsNullOrEmpty(fileName))
                    {
                        strFileDataAllList.Add(strFileDataAll[i]);
                    }
                }

                //WapperAPIで呼び出される場合はnullが入る
                if (null == camNwInfo)
                {
                    bTemporaryOpenning = true;

                    camNwInfo = new CamNetworkInfo();

                    nResult = camNwInfo.DownloadNetworkInfo(http, bHttps);
                    if (false == AcRecCamCtrl.DeviceCtrl.IsSuccess(nResult))
                    {
                        throw new AcCommon.AdminConsoleException(
                                        AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(7011, nResult));
                    }

                    // If the info reports that FTP is not reachable, the FTP port is opened for
                    // the duration of this call. A failure to open it aborts with SetDataError.
                    if (!(camNwInfo.CanAccessFtp))
                    {
                        // ポート閉鎖中のサービスを閉鎖許可設定中の状態に設定する(FTPSサービスの一時開放処理）
                        nResult = this.OpenPort(AcRecCamCtrl.DeviceCtrl.UriSchemes.Ftp, http, string.Empty, bHttps);
                        if (!AcRecCamCtrl.DeviceCtrl.IsSuccess(nResult))
                        {
                            throw new AcCommon.AdminConsoleException(
                                            AcRecCamCtrl.DeviceCtrl.MakeDllRetCode((int)ACAConstants.DLLRetCode.SetDataError,
                                                                                   nResult));
                        }
                    }
                }

                // The FTP client uses the FTP port number from the base class fields and the same
                // admin credentials as the HTTP client.
                ftp = new AcProtocol.ProtocolFtpExt(ipAddr, this.m_nFtpPortNo, this.m_strAdminUserName, this.m_strAdminPassword);

                //FTP接続を行う
                nResult = ftp.Connect();
                // A failed connection aborts with 5008 combined with the FTP reply code.
                if (false == ftp.IsSuccess(nResult))
                {
                    throw new AcCommon.AdminConsoleException(
                                    AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(5008, nResult));
                }

                // The working directory is m_SetupFolerName. Reply 550 does not raise an error;
                // the client is disconnected instead, and every other failure aborts with 5012.
                nResult = ftp.ChangeDirectory(this.m_SetupFolerName);
                if (false == ftp.IsSuccess(nResult))
                {
                    if (550 != nResult)
                    {
                        //550: Requested action not taken. No such directory.
                        throw new AcCommon.AdminConsoleException(
                                        AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(5012, nResult));
                    }
                    else
                    {
                        ftp.Disconnect();
                    }
                }

                //ファイルアップロードを行う（FTPコマンド：STOR
                nResult = ftp.UploadFile(setFilePath, this.m_NewSetupFileName);

                // On a failed upload, the method logs the error, disconnects and closes the FTP
                // port, then returns ErrDataError with the reply code. The finally block still
                // runs afterwards and deletes the temporary file.
                if (false == ftp.IsSuccess(nResult))
                {
                    AcCommon.SharedInstance.AppLog.WriteOld(string.Format("Err: Upload the setup file. IP:{0:s} ret:={1:d}",
                                  AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes()),
                                  nResult));
                    ftp.Disconnect();
                    this.ClosePort(AcRecCamCtrl.DeviceCtrl.UriSchemes.Ftp, http, string.Empty, bHttps);
                    return AcRecCamCtrl.DeviceCtrl.MakeDllRetCode((int)ACAConstants.DLLRetCode.ErrDataError, nResult);
                }

                string fileext = string.Empty;

                int j = 0;

                //カメラのFTPウィンドウで「設定初期化」終点は「IP_ADD_INFO.conf」のファイルを必要時間でリセットしている
                //カメラのFTPウィンドウで「ファイルアップロード」終点は「IP_ADD_INFO.conf」と「PENDING_SERVICE.conf」のファイルを必要時間に始動させている
                for (j = 0; j < strFileDataAllList.Count; ++j)
                {
                    fileext = System.IO.Path.GetExtension(strFileDataAllList[j]);

                    // The extension comparison ignores case, so "x.CONF" is uploaded as well as
                    // "x.conf".
                    if (0 == string.Compare(fileext, ".conf", true, MySys::Globalization.CultureInfo.CurrentCulture))
                    {
                        //ファイルアップロードを行う（FTPコマンド：STOR
                        nResult = ftp.UploadFile(strFileDataAllList[j], strFileDataAllList[j]);

                        //アップロードに失敗した場合
                        if (false == ftp.IsSuccess(nResult))
                        {
                            AcCommon.SharedInstance.AppLog.WriteOld(string.Format("Err: Upload the setup file. IP:{0:s} ret:={1:d}",
                                          AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes()),
                                          nResult));
                            ftp.Disconnect();
                            this.ClosePort(AcRecCamCtrl.DeviceCtrl.UriSchemes.Ftp, http, string.Empty, bHttps);
                            return AcRecCamCtrl.DeviceCtrl.MakeDllRetCode((int)ACAConstants.DLLRetCode.ErrDataError, nResult);
                        }
                    }
                }

                // The session is closed before waiting, because the camera restarts on its own
                // after the upload.
                ftp.Disconnect();

                MySys::DateTime changeTime = MySys::DateTime.Now;
                //FTPアップロード設定、設定初期化を反映して、カメラの再起動が自発的に行われます。
                //自発再起動待ち処理開始時刻
                checkTime = changeTime;

                // The ChkBoxPing setting chooses the wait. When it is true, the firmware-end wait
                // is used; this class overrides it to sleep one minute first. Otherwise
                // WaitForRebootNotPing is used.
                if (AcRecCamCtrl.DeviceCtrl.ChkBoxPing == true)
                {
                    string passwd = this.m_strAdminPassword;
                    string userName = this.m_strAdminUserName;
                    int httpPortNo = this.m_nHttpPortNo;

                    //ファームウエア更新終了待ち
                    nResult = this.WaitForEndofUpdateFirmware(ipAddr, httpPortNo, userName, passwd, bHttps);
                    if (!AcRecCamCtrl.DeviceCtrl.IsSuccess(nResult))
                    {
                        // A failed wait is returned directly. The finally block still closes the
                        // port and removes the temporary files.
                        return nResult;
                    }
                }
                else
                {
                    string passwd = this.m_strAdminPassword;
                    string userName = this.m_strAdminUserName;
                    int httpPortNo = this.m_nHttpPortNo;

                    // The two numeric arguments are 20*60*1000 = 1,200,000 and 60,000.
                    nResult = this.WaitForRebootNotPing(ipAddr, httpPortNo, userName, passwd, 20 * 60 * 1000, 60000, bHttps);
                    if (!AcRecCamCtrl.DeviceCtrl.IsSuccess(nResult))
                    {
                        return nResult;
                    }
                }

                MySys::DateTime finish_reboot = MySys::DateTime.Now;
                //FTPアップロード設定によってカメラの再起動完成の時刻
                MySys::TimeSpan rebootEstimate = finish_reboot - changeTime;

                MySys::DateTime reboot_finish = MySys::DateTime.Now;
                string logText = string.Format("{0} IP:{1} 設定アップロードに伴う、カメラの自発的再起動待ち所要時間:{2}", reboot_finish.ToString(), AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes()), rebootEstimate.ToString());
                AcCommon.SharedInstance.AppLog.WriteOldDebug(logText);

                // Success is reported only after both the uploads and the restart wait have
                // succeeded.
                nResult = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode((int)ACAConstants.DLLRetCode.Success, 5000);
            }
            catch (AcCommon.AdminConsoleException excp2)
            {
                excp = excp2;
                this.WriteAppLog(excp);
                // AdminConsoleException already carries the combined result code that was built
                // when it was thrown.
                nResult = excp.ErrorCode;
            }
            catch (MySys.Exception excp2)
            {
                this.WriteAppLog(excp2);
                // Any other exception is mapped to 5005/5002.
                nResult = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(5005, 5002);
            }
            finally
            {
                // An early return or an exception can leave the session open, so it is closed here
                // if it is still connected.
                if ((null != ftp) && (true == ftp.IsConnected))
                {
                    ftp.Disconnect();
                }

                // The port is closed only when this call fetched the network info, that info
                // reports FTP as unreachable, and the port is currently open. A failed close
                // replaces even a successful result with ErrCriticalError.
                if (bTemporaryOpenning == true && (camNwInfo != null && !(camNwInfo.CanAccessFtp)) && (true == this.IsOpenedPort(AcRecCamCtrl.DeviceCtrl.UriSchemes.Ftp)))
                {
                    ret = this.ClosePort(AcRecCamCtrl.DeviceCtrl.UriSchemes.Ftp, http, string.Empty, bHttps);
                    if (false == AcRecCamCtrl.DeviceCtrl.IsSuccess(ret))
                    {
                        nResult = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(
                                                (int)ACAConstants.DLLRetCode.ErrCriticalError,
                                                ret);
                    }
                }

                // The temporary file and its per-IP folder are removed. The folder removal is
                // non-recursive, so it works only while the folder is otherwise empty.
                if (!string.IsNullOrEmpty(setFilePath) && true == File.Exists(setFilePath))
                {
                    File.Delete(setFilePath);
                    if (true == Directory.Exists(settingDir))
                    {
                        Directory.Delete(settingDir);
                    }
                }

                // The OK/NG label is used only in the debug timing line below.
                if (true == AcRecCamCtrl.DeviceCtrl.IsSuccess(nResult))
                {
                    strResult = "OK";
                }
                else
                {
                    strResult = "NG";
                }

                //##############################################################
                //# Elapsed time measurement 
                //##############################################################
                MySys::DateTime checkTime1 = MySys::DateTime.Now;
                // The elapsed time runs from checkTime: the method start if the wait was not
                // reached, otherwise the end of the uploads.
                MySys::TimeSpan ts1 = checkTime1 - checkTime;
                MySys::Diagnostics.Debug.WriteLine(string.Format("【所要時間】FTPデータ設定アップロード: {0}秒 IPv4Address:{1} 結果:{2}", ts1.TotalSeconds, AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes()), strResult));
            }
            return nResult;
        }

        /// <summary>
        /// 機能：機種依存部分の固有待ち処理.
        /// </summary>
        /// <remarks>
        /// -
        /// </remarks>
        /// <returns>処理結果</returns>
        protected override int WaitForReboot()
        {
            // For this model the reboot wait is a fixed 60,000 ms sleep followed by a success
            // code, with no check of the camera.
            System.Threading.Thread.Sleep(60 * 1000);
            return AcRecCamCtrl.DeviceCtrl.MakeDllRetCode((int)ACAConstants.DLLRetCode.Success, 5000);
        }

        /// <summary>
        /// ファームウェアの更新が完了した後の再起動する前の待ち。
        /// </summary>
        /// <param name="iPAddress">カメラのIPアドレス。</param>
        /// <param name="httpPortNo">カメラのHTTPポートNo。</param>
        /// <param name="userName">カメラ認証の管理者ユーザ名。</param>
        /// <param name="password">カメラ認証の管理者パスワード。</param>
        /// <param name="bHttps">HTTPS通信を利用するかどうか</param>
        /// <returns>カメラのWebIFが再度活性される時刻と転送終わりの時刻の差、単位:ms。</returns>
        protected override int WaitForEndofUpdateFirmware(System.Net.IPAddress iPAddress, int httpPortNo, string userName, string password, bool bHttps)
        {
            // One extra minute (60,000 ms) of sleep is added before the inherited wait runs, which
            // blocks the calling thread.
            System.Threading.Thread.Sleep(1 * 60 * 1000);
            return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
        }

        /// <summary>
        /// 更新する設定項目の配置する多様な条件にある配置時点にて、
        /// そのマージを確実にする処理。
        /// </summary>
        /// <param name="strSetData">「パラメータ=パラメータ値」如く組み立てたデータの配列</param>
        /// <param name="iCGIhttpMethodList">引数CGIのHTTPメソッド。GETとPOSTとの二回のみ、GETとPOSTの以外、DLL側に再確認する,現時点、未使用</param>
        /// <param name="strCGINameList">呼び出したCGI名評価します</param>
        /// <param name="strCGIParmList">CGIの引数を評価します</param>
        /// <param name="brebootList">再起動必要項目の状態</param>
        /// <param name="mergeFlg">マージ条件"0x00000001"のビットON：DDNSタブのカスタムドメイン名のキーがない場合に空文字を付加する。</param>
        /// <returns>処理結果
        /// 0:成功、
        /// 1～999: http（ PASS/NG,HTTP-ERRORCODE)
        /// 1001～: 各DLLの独自エラーコード（DLLRetCode）
        /// </returns>
        protected override int Setdata3ParamMergeFlgToUpload(
                            string strSetData,
                            System.Collections.Generic.List<int> iCGIhttpMethodList,
                            System.Collections.Generic.List<string> strCGINameList,
                            System.Collections.Generic.List<string> strCGIParmList,
                            System.Collections.Generic.List<bool> brebootList,
                            long mergeFlg)
        {
            // The arguments are passed unchanged to the base implementation, so this model uses
            // the inherited merge behaviour.
            return base.Setdata3ParamMergeFlgToUpload(strSetData, iCGIhttpMethodList, strCGINameList, strCGIParmList, brebootList, mergeFlg);
        }

        /// <summary>
        /// FTPサーバアップロードで必要なセットアップファイル名、フォルデイング名を設定
        /// </summary>
        protected override void SetFTPInfo()
        {
            // UploadFTPInfo reads these two values as the local and remote setup file name and as
            // the FTP directory it changes into.
            this.m_NewSetupFileName = "iprosetup.dat";
            this.m_SetupFolerName = "C:\\";
        }
    }
}
