/*
 * Downloads a camera's settings over HTTP(S) and writes them to a PC folder as a PCS file, plus a
 * copy of the setting data in a ViewingData subfolder. The two download entry points validate the
 * folder and address, then call the camera steps in a fixed order: settings data, network info,
 * FTP server on/off, the FTP step, file renaming, extra data, PCS build, and cleanup. FTP is
 * switched on only when the network info reports it cannot be reached, and switched off again
 * right after the FTP step. Every step returns a MakeDllRetCode value that is checked with
 * DeviceCtrl.IsSuccess, and the first failure is returned unchanged. Several steps are virtual; in
 * this class, GetFTPInfo, GetSetdata_Mask and GetCamEvr return MakeDllRetCode(5006, 5008), so the
 * full download succeeds only when they are overridden.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Text;
using Lorvolin.Bus.AdminConsole.AcCommon;
using System.Security.Cryptography;

using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcFileIO;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    //-------------------------------------------------------------------------
    /// <summary>カメラ制御コンポーネント</summary>
    //-------------------------------------------------------------------------
    public partial class CamCtrl : DeviceCtrl
    {
        //---------------------------------------------------------------------
        /// <summary>設定ファイルダウンロード機能2 FTPポート設定機能付き(バージョン情報:2.0)</summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <param name="strWinSavePath">PC内PCSファイル保存先(フルパス)</param>
        /// <param name="strWinSaveFileName">保存ファイル名(拡張子なし)</param>
        /// <param name="bKeepOpenFtpPort">FTPポートを開放しないオプションあり</param>
        /// <returns>戻り値の見方については、MakeDllRetCode関数を参照のこと</returns>
        /// <remarks>
        /// <para>FTP関係はディレクトリを決め打ち</para>
        /// <para>システム設定以外をサポート</para>
        /// </remarks>
        //---------------------------------------------------------------------
        protected int DownloadSetupFile_FtpPort(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bKeepOpenFtpPort, int intSetVer, bool bHttps)
        {
            // Downloads one camera's settings into strWinSavePath and returns MakeDllRetCode(5000,
            // 5000) on success or the first failing step's code. setData is passed by ref through
            // GetSetdata, the two extra-data steps and the PCS builder, so each step sees what the
            // earlier ones left in it. bKeepOpenFtpPort is accepted but not read here.
            int result;
            int errCode;
            string strCreateFilePath;
            string strCreateFileFullPath;
            CamNetworkInfo camNwInfo = null;
            string strPcsXmlStringData;
            Byte[] setData = null;
            Byte[] addData;
            Byte[] sizeData;
            Byte[] numData = null;
            Byte[] resData = null;

            addData = null;
            sizeData = null;
            numData = null;

            // Validation failures are thrown as AdminConsoleException and turned into their code
            // by the first catch. Step failures inside the try skip the catch blocks and return
            // the step's own code directly.
            try
            {
                // ダウンロード保存先入力確認
                if (true == string.IsNullOrEmpty(strWinSavePath)) throw new AdminConsoleException(MakeDllRetCode(5006, 5001));

                // ディレクトリ存在確認
                if (false == Directory.Exists(strWinSavePath)) throw new AdminConsoleException(MakeDllRetCode(5006, 5001));

                // IPアドレスnullは、エラーとする。
                if (null == ipAddr) throw new AdminConsoleException(MakeDllRetCode(5006, 5001));

                // The AddressFamily test is checked first, so the legacy Address property is read
                // only for IPv4. That property throws for IPv6 addresses. A nonzero IpValid result
                // rejects the address.
                if ((AddressFamily.InterNetwork == ipAddr.AddressFamily) &&
                    (0 != CheckParam.IpValid((int)ipAddr.Address, 0, 0, 1)))
                {
                    throw new AdminConsoleException(MakeDllRetCode(5006, 5001));
                }
                else if ((AddressFamily.InterNetwork != ipAddr.AddressFamily) &&
                    (AddressFamily.InterNetworkV6 != ipAddr.AddressFamily))
                {
                    // Any family other than IPv4 or IPv6 is rejected with the same code as a bad
                    // folder or null address, so the caller cannot tell these cases apart.
                    throw new AdminConsoleException(MakeDllRetCode(5006, 5001));
                }

                // The address is stored in the shared field before any camera call, and it stays
                // set even if a later step fails.
                m_IPAddress = ipAddr;

                // 設定データ取得
                result = this.GetSetdata(ipAddr, ref setData, bHttps);
                // GetSetdata fills setData with the raw /cgi-bin/setdata response. It is left
                // untouched if the request fails.
                if (false == DeviceCtrl.IsSuccess(result))
                {
                    return result;
                }

                // FTP設定許可チェック
                result = this.CheckedFTPpermission(ipAddr, ref camNwInfo, bHttps);
                // On success, CheckedFTPpermission always hands back a non-null camNwInfo, so it
                // is safe to read CanAccessFtp below.
                if (false == DeviceCtrl.IsSuccess(result))
                {
                    return result;
                }

                // FTP is turned on only when the camera reports it is not reachable. CanAccessFtp
                // is not updated afterwards, so the same test later shows whether this method
                // changed the setting.
                if (false == camNwInfo.CanAccessFtp)
                {
                    // FTPサーバー使用する設定
                    result = this.SetFTPserver(ipAddr, 1, bHttps);
                    if (false == DeviceCtrl.IsSuccess(result))
                    {
                        return result;
                    }
                }

                // In this class GetFTPInfo returns MakeDllRetCode(5006, 5008), so without an
                // override the download always ends here.
                result = this.GetFTPInfo(ipAddr, strWinSavePath, strWinSaveFileName, camNwInfo, bHttps);
                if (false == DeviceCtrl.IsSuccess(result))
                {
                    // The result of switching FTP back off is ignored on this path. The caller
                    // receives GetFTPInfo's code, not the clean-up result.
                    if (false == camNwInfo.CanAccessFtp)
                    {
                        // FTPサーバー使用しない設定
                        this.SetFTPserver(ipAddr, 0, bHttps);
                    }
                    return result;
                }

                // Switching FTP back off happens only if this method switched it on; if GetFTPInfo
                // failed, it is switched off before the early return above.
                if (false == camNwInfo.CanAccessFtp)
                {
                    // FTPサーバー使用しない設定
                    result = this.SetFTPserver(ipAddr, 0, bHttps);
                    // A failure to turn FTP back off fails the whole download, even though the FTP
                    // step itself succeeded.
                    if (false == DeviceCtrl.IsSuccess(result))
                    {
                        return result;
                    }
                }

                // 指定されたファイル名にしないといけないので
                result = this.SDCardChangeCamera(ipAddr, strWinSavePath, strWinSaveFileName, bHttps);
                // This runs after the FTP step so the files it works on come out under
                // strWinSaveFileName.
                if (false == DeviceCtrl.IsSuccess(result))
                {
                    return result;
                }

                // 付加情報データ取得(マスク設定)
                result = this.GetSetdata_Mask(ipAddr, ref setData, bHttps);
                // In this class GetSetdata_Mask returns MakeDllRetCode(5006, 5008), so an override
                // is needed for this step to pass.
                if (false == DeviceCtrl.IsSuccess(result))
                {
                    return result;
                }

                // 付加情報データ取得(iVMDビットマップ)
                result = this.GetSetdata_iVMDBitmap(ipAddr, ref setData, bHttps);
                // In this class GetSetdata_iVMDBitmap returns success without touching setData, so
                // it adds nothing unless overridden.
                if (false == DeviceCtrl.IsSuccess(result))
                {
                    return result;
                }

                // 付加情報データ取得(カメラ登録)
                result = this.GetCamEvr(ipAddr, ref numData, ref addData, ref sizeData, ref resData, bHttps);
                // A single call fills the four ref arrays that the PCS builder takes; the
                // multi-site variant calls this in a loop instead.
                if (false == DeviceCtrl.IsSuccess(result))
                {
                    return result;
                }

                // PCS xmlファイル組み立て
                if (intSetVer != 2)
                {
                    // A failure building the PCS file is returned at once, before the diff copy.
                    result = this.CreatePCSFile(strWinSavePath, strWinSaveFileName, ref setData, ref numData, ref addData, ref sizeData, ref resData);
                }
                else
                {
                    // Only intSetVer == 2 selects the Ver2 builder. For example, 1, 0 and 3 all go
                    // to CreatePCSFile.
                    result = this.CreatePCSFileVer2(strWinSavePath, strWinSaveFileName, ref setData, ref numData, ref addData, ref sizeData, ref resData);
                }
                if (false == DeviceCtrl.IsSuccess(result))
                {
                    return result;
                }

                // diff見直し領域
                string diffWorkDir = Path.Combine(strWinSavePath, "ViewingData");
                // CreateDirectory would not fail on an existing folder; the check only skips the
                // call.
                if (!Directory.Exists(diffWorkDir))
                {
                    Directory.CreateDirectory(diffWorkDir);
                }

                // setdataをdiff領域に保存
                strPcsXmlStringData = Encoding.UTF8.GetString(setData);
                // setData is decoded as UTF-8 after the PCS builder has run, so the copy saved
                // here reflects any change the builder made through the ref parameter. A null
                // setData makes GetString throw, which ends in the generic 5006/5002 code.
                DiffControl diff = new DiffControl();
                diff.SaveCGIFile(strPcsXmlStringData, diffWorkDir, strWinSaveFileName);

                // ダウンロードしたcamNetwork.datファイル削除
                strCreateFilePath = string.Format("{0}.dat", strWinSaveFileName);
                // For a file name "cam01" this removes "<strWinSavePath>\cam01.dat". It runs only
                // after the PCS file and the diff copy have been written.
                strCreateFileFullPath = Path.Combine(strWinSavePath, strCreateFilePath);
                FileCtrl.RemoveFile(strCreateFileFullPath);

                // This is the same success pair that every method here returns, and it is the one
                // IsSuccess accepts.
                errCode = MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException adc_ex)
            {
                // The full exception text is logged, and the error code the exception carries is
                // returned as is.
                SharedInstance.AppLog.WriteOld(adc_ex.ToString());
                errCode = adc_ex.ErrorCode;
            }
            catch (Exception ex)
            {
                SharedInstance.AppLog.WriteOld(ex.ToString());
                // Any other exception, such as a file-system or decoding error, becomes this
                // generic code after the exception text is logged.
                errCode = MakeDllRetCode(5006, 5002);
            }

            return errCode;
        }

        //---------------------------------------------------------------------
        /// <summary>設定ファイルダウンロード機能2 FTPポート設定機能付き(バージョン情報:2.0)</summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <param name="strWinSavePath">PC内PCSファイル保存先(フルパス)</param>
        /// <param name="strWinSaveFileName">保存ファイル名(拡張子なし)</param>
        /// <param name="bKeepOpenFtpPort">FTPポートを開放しないオプションあり</param>
        /// <returns>戻り値の見方については、MakeDllRetCode関数を参照のこと</returns>
        /// <remarks>
        /// <para>FTP関係はディレクトリを決め打ち</para>
        /// <para>システム設定以外をサポート</para>
        /// </remarks>
        //---------------------------------------------------------------------
        protected int DownloadSetupFile_FtpPort(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bKeepOpenFtpPort, bool bHttps)
        {
            // This overload fixes intSetVer at 1, so it always uses the original PCS builders.
            return this.DownloadSetupFile_FtpPort(ipAddr, strWinSavePath, strWinSaveFileName, bKeepOpenFtpPort, 1, bHttps);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 複数拠点設定ファイルダウンロード機能2
        /// </summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <param name="strWinSavePath">PC内PCSファイル保存先(フルパス)</param>
        /// <param name="strWinSaveFileName">保存ファイル名(拡張子なし)</param>
        /// <param name="bKeepOpenFtpPort">設定後のFTPポートを開いたままにするか</param>
        //---------------------------------------------------------------------
        protected int DownloadSetupFile_Multi(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bKeepOpenFtpPort, int intSetVer, bool bHttps)
        {
            // This is the multi-site version of DownloadSetupFile_FtpPort. It follows the same
            // steps up to the mask data, then collects camera-registration data from repeated
            // GetCamEvr calls into lists and builds the PCS file with the _Multi builders. It has
            // no iVMD bitmap step. bKeepOpenFtpPort is not read.
            int result;
            int errCode;
            string strCreateFilePath;
            string strCreateFileFullPath;
            CamNetworkInfo camNwInfo = null;
            string strPcsXmlStringData;
            ArrayList NumDataList = null;
            ArrayList AddDataList = null;
            ArrayList SizeDataList = null;
            ArrayList ResDataList = null;
            string diffWorkDir;
            Byte[] setData = null;
            Byte[] addData = null;
            Byte[] sizeData = null;
            Byte[] numData = null;
            Byte[] resData = null;

            try
            {
                // The lists are created before validation, so they exist whichever path is taken.
                // They hold byte arrays in the order GetCamEvr returned them.
                NumDataList = new ArrayList();
                AddDataList = new ArrayList();
                SizeDataList = new ArrayList();
                ResDataList = new ArrayList();

                // ダウンロード保存先入力確認
                if (true == string.IsNullOrEmpty(strWinSavePath))
                {
                    throw new AdminConsoleException(MakeDllRetCode(5006, 5001));
                }

                // ディレクトリ存在確認
                if (false == Directory.Exists(strWinSavePath))
                {
                    throw new AdminConsoleException(MakeDllRetCode(5006, 5001));
                }

                // IPアドレスnullは、エラーとする。
                if (null == ipAddr) throw new AdminConsoleException(MakeDllRetCode(5006, 5001));

                // The order matters here as in the single version: IPv6 addresses never reach the
                // Address property, which would throw.
                if ((AddressFamily.InterNetwork == ipAddr.AddressFamily) &&
                    (0 != CheckParam.IpValid((int)ipAddr.Address, 0, 0, 1)))
                {
                    throw new AdminConsoleException(MakeDllRetCode(5006, 5001));
                }
                else if ((AddressFamily.InterNetwork != ipAddr.AddressFamily) &&
                    (AddressFamily.InterNetworkV6 != ipAddr.AddressFamily))
                {
                    throw new AdminConsoleException(MakeDllRetCode(5006, 5001));
                }

                // IPアドレスの設定
                m_IPAddress = ipAddr;

                //---------------------
                // ここからがCGIアクセス
                //---------------------

                // 設定データ取得
                result = this.GetSetdata(ipAddr, ref setData, bHttps);
                // From here on, each failing CGI step returns its own code directly instead of
                // throwing.
                if (false == DeviceCtrl.IsSuccess(result))
                {
                    return result;
                }

                // FTP設定許可チェック
                result = this.CheckedFTPpermission(ipAddr, ref camNwInfo, bHttps);
                if (false == DeviceCtrl.IsSuccess(result))
                {
                    return result;
                }

                // FTP is turned on only when it is unreachable. The unchanged CanAccessFtp flag
                // later decides whether to turn it back off.
                if (false == camNwInfo.CanAccessFtp)
                {
                    // FTPサーバー使用する設定
                    result = this.SetFTPserver(ipAddr, 1, bHttps);
                    if (false == DeviceCtrl.IsSuccess(result))
                    {
                        return result;
                    }
                }

                result = this.GetFTPInfo(ipAddr, strWinSavePath, strWinSaveFileName, camNwInfo, bHttps);
                if (false == DeviceCtrl.IsSuccess(result))
                {
                    // The clean-up call's result is discarded so that the GetFTPInfo failure code
                    // is what reaches the caller.
                    if (false == camNwInfo.CanAccessFtp)
                    {
                        // FTPサーバー使用しない設定
                        this.SetFTPserver(ipAddr, 0, bHttps);
                    }
                    return result;
                }

                // Turning FTP off again is itself a step that can fail the whole download.
                if (false == camNwInfo.CanAccessFtp)
                {
                    // FTPサーバー使用しない設定
                    result = this.SetFTPserver(ipAddr, 0, bHttps);
                    if (false == DeviceCtrl.IsSuccess(result))
                    {
                        return result;
                    }
                }

                // 指定されたファイル名にしないといけないので
                result = this.SDCardChangeCamera(ipAddr, strWinSavePath, strWinSaveFileName, bHttps);
                if (false == DeviceCtrl.IsSuccess(result))
                {
                    return result;
                }

                // 付加情報データ取得(マスク設定)
                result = this.GetSetdata_Mask(ipAddr, ref setData, bHttps);
                // The mask step writes into the same setData that the multi builder receives
                // later.
                if (false == DeviceCtrl.IsSuccess(result))
                {
                    return result;
                }

                // 付加情報データ取得(カメラ登録)
                for (int i = 0; i < UInt16.MaxValue; i++)
                {
                    // The loop index is published in m_GetCamEvrProcCnt and the flag is cleared
                    // before each call. The loop goes on only if GetCamEvr sets m_GetCamEvrProcFlg
                    // to true, and it is capped at 65535 calls (i from 0 to 65534).
                    m_GetCamEvrProcCnt = i;
                    m_GetCamEvrProcFlg = false;

                    result = this.GetCamEvr(ipAddr, ref numData, ref addData, ref sizeData, ref resData, bHttps);
                    if (false == DeviceCtrl.IsSuccess(result))
                    {
                        // On failure, both shared fields are reset to 0 and false so that a later
                        // call starts clean. After a normal break, the count keeps the last index.
                        m_GetCamEvrProcCnt = 0;
                        m_GetCamEvrProcFlg = false;
                        return result;
                    }

                    // Null outputs are skipped, so the four lists can end up with different
                    // lengths. For example, a call that returns only numData adds to NumDataList
                    // alone.
                    if (null != numData) NumDataList.Add(numData);
                    if (null != addData) AddDataList.Add(addData);
                    if (null != sizeData) SizeDataList.Add(sizeData);
                    if (null != resData) ResDataList.Add(resData);
                    // The locals are reset so that an array from this round is not added again if
                    // the next call leaves that output unset.
                    numData = null;
                    addData = null;
                    sizeData = null;
                    resData = null;

                    // If GetCamEvr left the flag false, this was the last round. For example, a
                    // flag set in rounds 0 and 1 but not in round 2 gives three rounds.
                    if (m_GetCamEvrProcFlg == false ) break;
                }

                // PCS xmlファイル組み立て
                if (intSetVer != 2)
                {
                    // Any intSetVer other than 2 selects CreatePCSFile_Multi. The lists are passed
                    // by ref and may be changed by the builder.
                    result = this.CreatePCSFile_Multi(strWinSavePath, strWinSaveFileName, ref setData, ref NumDataList, ref AddDataList, ref SizeDataList, ref ResDataList);
                }
                else
                {
                    result = this.CreatePCSFile_MultiVer2(strWinSavePath, strWinSaveFileName, ref setData, ref NumDataList, ref AddDataList, ref SizeDataList, ref ResDataList);
                }
                if (false == DeviceCtrl.IsSuccess(result))
                {
                    return result;
                }

                // diff見直し領域
                diffWorkDir = Path.Combine(strWinSavePath, "ViewingData");
                if (!Directory.Exists(diffWorkDir))
                {
                    Directory.CreateDirectory(diffWorkDir);
                }

                // setdataをdiff領域に保存
                strPcsXmlStringData = Encoding.UTF8.GetString(setData);
                // The saved copy is the UTF-8 text of setData after the multi builder has run. A
                // null array throws and ends in the generic error code.
                DiffControl diff = new DiffControl();
                diff.SaveCGIFile(strPcsXmlStringData, diffWorkDir, strWinSaveFileName);

                // ダウンロードしたcamNetwork.datファイル削除
                strCreateFilePath = string.Format("{0}.dat", strWinSaveFileName);
                strCreateFileFullPath = Path.Combine(strWinSavePath, strCreateFilePath);
                // The "<name>.dat" file in the save folder is removed only after everything else
                // has succeeded.
                FileCtrl.RemoveFile(strCreateFileFullPath);

                // Success is reported only after the PCS file, the diff copy and the .dat removal
                // have all completed without an exception.
                errCode = MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException adc_ex)
            {
                SharedInstance.AppLog.WriteOld(adc_ex.ToString());
                errCode = adc_ex.ErrorCode;
            }
            catch (Exception ex)
            {
                SharedInstance.AppLog.WriteOld(ex.ToString());
                errCode = MakeDllRetCode(5006, 5002);
            }

            return errCode;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 複数拠点設定ファイルダウンロード機能2
        /// </summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <param name="strWinSavePath">PC内PCSファイル保存先(フルパス)</param>
        /// <param name="strWinSaveFileName">保存ファイル名(拡張子なし)</param>
        /// <param name="bKeepOpenFtpPort">設定後のFTPポートを開いたままにするか</param>
        //---------------------------------------------------------------------
        protected int DownloadSetupFile_Multi(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bKeepOpenFtpPort, bool bHttps)
        {
            // This overload uses intSetVer = 1, which selects CreatePCSFile_Multi.
            return DownloadSetupFile_Multi(ipAddr, strWinSavePath, strWinSaveFileName, bKeepOpenFtpPort, 1, bHttps);
        }

        //---------------------------------------------------------------------
        /// <summary>FTP設定許可チェック</summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <returns>戻り値の見方については、MakeDllRetCode関数を参照のこと</returns>
        //---------------------------------------------------------------------
        protected int CheckedFTPpermission(IPAddress ipAddr, ref CamNetworkInfo camNwInfo, bool bHttps)
        {
            // Reads the camera's network information over HTTP or HTTPS with the stored admin
            // credentials and the stored HTTP port. The object is returned through camNwInfo, and
            // the result is success or the download's error code. The elapsed time is written to
            // debug output.
            int result = default(int);
            string strResultDiv;

            // 時間計測用
            DateTime dt1 = DateTime.Now;
            TimeSpan ts;
            try
            {
                string strAdminPassword;
                string strAdminUserName;
                int nPort;
                ProtocolHttp proHttp;

                strAdminPassword = this.m_strAdminPassword;
                strAdminUserName = this.m_strAdminUserName;
                nPort = this.m_nHttpPortNo;

                // The credentials and port come from the m_ fields, so they must be set on this
                // instance before any camera step runs.
                proHttp = new ProtocolHttp(ipAddr, nPort, strAdminUserName, strAdminPassword);
                if (true == bHttps)
                {
                    // For HTTPS, the host text is built by ConvertIp.ToString from the raw address
                    // bytes.
                    proHttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
                }

                CamNetworkInfo camNwInfoTmp;
                camNwInfoTmp = new CamNetworkInfo();
                // camNwInfo is assigned before the download, so the caller gets the object even
                // when DownloadNetworkInfo fails. It stays null only if an exception occurs before
                // this line.
                camNwInfo = camNwInfoTmp;

                // ネットワーク情報ダウンロード
                result = camNwInfoTmp.DownloadNetworkInfo(proHttp, bHttps);
                if (false == DeviceCtrl.IsSuccess(result))
                {
                    // The download's own code is thrown so the catch below logs it and returns it
                    // unchanged.
                    throw new AdminConsoleException(result);
                }

                result = MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException adc_ex)
            {
                WriteAppLog(adc_ex);
                result = adc_ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                result = MakeDllRetCode(5006, 5002);
                // This return still runs the finally block first, so the timing line is written
                // for unexpected exceptions too.
                return result;
            }
            finally
            {
                // The finally block runs on every path. Debug.WriteLine is compiled only into
                // DEBUG builds, so release builds skip the timing output.
                if (true == DeviceCtrl.IsSuccess(result))
                {
                    strResultDiv = "OK";
                }
                else
                {
                    strResultDiv = "NG";
                }
                
                ts = DateTime.Now - dt1;
                Debug.WriteLine(string.Format("【所要時間】FTP許可チェック: {0}秒 IPv4Address:{1} 結果:{2}",
                 ts.TotalSeconds, ConvertIp.ToString(ipAddr.GetAddressBytes()), strResultDiv));
            }

            return result;
        }

        //---------------------------------------------------------------------
        /// <summary>FTP設定許可チェック</summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <returns>戻り値の見方については、MakeDllRetCode関数を参照のこと</returns>
        //---------------------------------------------------------------------
        protected int CheckedFTPpermission(IPAddress ipAddr, ref CamNetworkInfo camNwInfo)
        {
            // This overload always uses plain HTTP.
            return this.CheckedFTPpermission(ipAddr, ref camNwInfo, false);
        }

        //---------------------------------------------------------------------
        /// <summary>FTP設定ネットワーク設定有効かどうか</summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <param name="setftpserver">0=FTPサーバー使用しない、1=FTPサーバー使用する</param>
        /// <returns>戻り値の見方については、MakeDllRetCode関数を参照のこと</returns>
        //---------------------------------------------------------------------
        protected int SetFTPserver(IPAddress ipAddr, int setftpserver, bool bHttps)
        {
            // Sends ftpserver=<value> to /cgi-bin/set_server with a POST. The downloads pass 1 to
            // turn the camera's FTP server on and 0 to turn it off. The HTTP outcome is mapped to
            // MakeDllRetCode(7002, errCode) on failure and to the success pair otherwise.
            int errCode = default(int);
            string strResultDiv;
            object[] args;
            ProtocolHttp proHttp = null;
            AdminConsoleException adcEx = null;
            string strAdminPassword = null;
            string strAdminUserName = null;
            int nPort = 0;
            Exception ex = null;
            string strHttpRes = null;
            int nCode = 0;

            // 時間計測用
            DateTime dt1 = DateTime.Now;
            TimeSpan ts;
            try
            {
                strAdminPassword = this.m_strAdminPassword;
                strAdminUserName = this.m_strAdminUserName;
                nPort = this.m_nHttpPortNo;

                proHttp = new ProtocolHttp(ipAddr, nPort, strAdminUserName, strAdminPassword);
                if (true == bHttps)
                {
                    proHttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
                }

                // -1 and the empty string are the values that get logged if HttpPost leaves the
                // status or the response unset.
                nCode = -1;
                strHttpRes = string.Empty;

                // カメラへ設定する
                // 正常なら ""
                // 異常なら エラー文字列がくる
                errCode = proHttp.HttpPost("/cgi-bin/set_server", string.Empty, string.Format("ftpserver={0}", setftpserver), ref nCode, ref strHttpRes, bHttps);
                if (false == proHttp.IsSuccess(errCode))
                {
                    // The failure log records the request URI, CGI path, parameters, HTTP status,
                    // response text and the last OS error text.
                    args = new object[] { proHttp.UriText, "/cgi-bin/set_server", string.Format("ftpserver={0}", setftpserver), nCode, strHttpRes, proHttp.LastOsError };
                    SharedInstance.AppLog.WriteOld((string.Format(null, "CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", args)));

                    // This returns from inside the try, but the finally block still writes the NG
                    // timing line.
                    return MakeDllRetCode(7002, errCode);
                }

                // 正常終了
                errCode = MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException adcEx2)
            {
                adcEx = adcEx2;
                WriteAppLog(adcEx);
                errCode = adcEx.ErrorCode;
            }
            catch (Exception ex3)
            {
                ex = ex3;
                WriteAppLog(ex);
                errCode = MakeDllRetCode(5006, 5002);
            }
            finally
            {
                // The status is judged from errCode as it stands on the path taken, so a direct
                // return above still reads NG here.
                if (true == DeviceCtrl.IsSuccess(errCode))
                {
                    strResultDiv = "OK";
                }
                else
                {
                    strResultDiv = "NG";
                }

                ts = DateTime.Now - dt1;

                Debug.WriteLine(string.Format("【所要時間】FTPサーバー設定: {0}秒 IPv4Address:{1} 結果:{2}",
                    ts.TotalSeconds, ConvertIp.ToString(ipAddr.GetAddressBytes()), strResultDiv));
            }

            return errCode;
        }

        //---------------------------------------------------------------------
        /// <summary>FTP情報取得(読みだしにいくもの)</summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <param name="strWinSavePath">PC内PCSファイル保存先(フルパス)</param>
        /// <param name="camNwInfo">カメラネットワーク情報</param>
        /// <returns>戻り値の見方については、MakeDllRetCode関数を参照のこと</returns>
        //---------------------------------------------------------------------
        protected virtual int GetFTPInfo(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, CamNetworkInfo camNwInfo, bool bHttps)
        {
            // This base version does no work and reports MakeDllRetCode(5006, 5008). Both download
            // methods depend on an override for their FTP step.
            return MakeDllRetCode(5006, 5008);
        }

        //---------------------------------------------------------------------
        /// <summary>設定データ取得</summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <returns>戻り値の見方については、MakeDllRetCode関数を参照のこと</returns>
        //---------------------------------------------------------------------
        // 共通部分
        protected int GetSetdata(IPAddress ipAddr, ref Byte[] resData, bool bHttps)
        {
            // GETs /cgi-bin/setdata as a byte array with the stored credentials and port. On
            // success, resData is set to the response bytes. An HTTP failure gives
            // MakeDllRetCode(7016, status), and any other exception gives 7016/5002.
            int result = default(int);
            string strResultDiv;

            // 時間計測用
            DateTime dt1 = DateTime.Now;
            TimeSpan ts;
            try
            {
                WebResult webResult = null;
                string strAdminPassword;
                string strAdminUserName;
                int nPort;
                ProtocolHttp proHttp;

                strAdminPassword = this.m_strAdminPassword;
                strAdminUserName = this.m_strAdminUserName;
                nPort = this.m_nHttpPortNo;

                proHttp = new ProtocolHttp(ipAddr, nPort, strAdminUserName, strAdminPassword);
                if (true == bHttps)
                {
                    proHttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
                }

                // 設定データダウンロード
                webResult = proHttp.HttpGet("/cgi-bin/setdata", ProtocolHttp.ResponseTypes.ByteArray, bHttps);
                // The status code is also used as the second part of the error code, so the caller
                // can see which HTTP status failed.
                if (false == proHttp.IsSuccess(webResult.StatusCode))
                {
                    throw new AdminConsoleException(MakeDllRetCode(7016, webResult.StatusCode));
                }

                // resData is assigned only here, so on any failure the caller's array keeps its
                // earlier value.
                resData = webResult.ResponseByteArray;

                result = MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException adc_ex)
            {
                WriteAppLog(adc_ex);
                result = adc_ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                // Unlike the download methods, an unexpected error here uses 7016, not 5006, as
                // the first code.
                result = MakeDllRetCode(7016, 5002);
                return result;
            }
            finally
            {
                if (true == DeviceCtrl.IsSuccess(result))
                {
                    strResultDiv = "OK";
                }
                else
                {
                    strResultDiv = "NG";
                }
                
                ts = DateTime.Now - dt1;
                Debug.WriteLine(string.Format("【所要時間】付加情報データ取得: {0}秒 IPv4Address:{1} 結果:{2}",
                 ts.TotalSeconds, ConvertIp.ToString(ipAddr.GetAddressBytes()), strResultDiv));
            }

            return result;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 設定データ取得(ファームアップ用)
        /// </summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <returns>戻り値の見方については、MakeDllRetCode関数を参照のこと</returns>
        /// <note>取得処理タイムアウトを設定</note>
        //---------------------------------------------------------------------
        protected int GetSetdataFirmUp(IPAddress ipAddr, ref Byte[] resData, bool bHttps)
        {
            // This is the same request as GetSetdata, but the HTTP protocol object gets the
            // DeviceCtrl.TimeoutGetSetdata timeout. It also records the server certificate's
            // expiry date in m_CertExpiratDate when certificate data is available.
            int errCode = default(int);
            string strResultDiv;

            // 時間計測用
            DateTime dt1 = DateTime.Now;
            TimeSpan ts;
            try
            {
                WebResult webResult = null;
                string strAdminPassword;
                string strAdminUserName;
                int nPort;
                ProtocolHttp proHttp;

                strAdminPassword = this.m_strAdminPassword;
                strAdminUserName = this.m_strAdminUserName;
                nPort = this.m_nHttpPortNo;

                // The extra constructor argument sets the request timeout to
                // DeviceCtrl.TimeoutGetSetdata.
                proHttp = new ProtocolHttp(ipAddr, nPort, strAdminUserName, strAdminPassword, DeviceCtrl.TimeoutGetSetdata);
                if (true == bHttps)
                {
                    proHttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
                }

                // 設定データダウンロード
                webResult = proHttp.HttpGet("/cgi-bin/setdata", ProtocolHttp.ResponseTypes.ByteArray, bHttps);

                // サーバ証明書の有効期限を保持
                if (null != proHttp.CertValidData)
                {
                    // The expiry date is read before the status check, so m_CertExpiratDate is
                    // updated even when the HTTP status is a failure. It is left unchanged when
                    // CertValidData is null.
                    DateTime serverExpirationDate = proHttp.CertValidData.ServerExpirationDate;

                    m_CertExpiratDate = serverExpirationDate;
                }

                if (false == proHttp.IsSuccess(webResult.StatusCode))
                {
                    throw new AdminConsoleException(MakeDllRetCode(7016, webResult.StatusCode));
                }

                resData = webResult.ResponseByteArray;

                errCode = MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException adc_ex)
            {
                WriteAppLog(adc_ex);
                errCode = adc_ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                errCode = MakeDllRetCode(7016, 5002);
                return errCode;
            }
            finally
            {
                if (true == DeviceCtrl.IsSuccess(errCode))
                {
                    strResultDiv = "OK";
                }
                else
                {
                    strResultDiv = "NG";
                }

                ts = DateTime.Now - dt1;
                Debug.WriteLine(string.Format("【所要時間】付加情報データ取得: {0}秒 IPv4Address:{1} 結果:{2}",
                 ts.TotalSeconds, ConvertIp.ToString(ipAddr.GetAddressBytes()), strResultDiv));
            }

            return errCode;
        }

        //---------------------------------------------------------------------
        /// <summary>付加情報データ取得(マスク設定)</summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <returns>戻り値の見方については、MakeDllRetCode関数を参照のこと</returns>
        //---------------------------------------------------------------------
        protected virtual int GetSetdata_Mask(IPAddress ipAddr, ref Byte[] resData, bool bHttps)
        {
            // This base version always fails with MakeDllRetCode(5006, 5008) and leaves resData
            // untouched.
            return MakeDllRetCode(5006, 5008);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 付加情報データ取得(iVMDビットマップ)
        /// </summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <param name="resData">返却データ</param>
        /// <returns>戻り値の見方については、MakeDllRetCode関数を参照のこと</returns>
        //---------------------------------------------------------------------
        protected virtual int GetSetdata_iVMDBitmap(IPAddress ipAddr, ref Byte[] resData, bool bHttps)
        {
            // This base version reports success and leaves resData untouched, so the single-camera
            // download moves on without bitmap data.
            return MakeDllRetCode(5000, 5000);
        }

        //---------------------------------------------------------------------
        /// <summary>付加情報データ取得(カメラ登録)</summary>
        /// <param name="ipAddr">対象カメラのIPアドレス</param>
        /// <returns>戻り値の見方については、MakeDllRetCode関数を参照のこと</returns>
        //---------------------------------------------------------------------
        protected virtual int GetCamEvr(IPAddress ipAddr, ref Byte[] numData, ref Byte[] addData, ref Byte[] sizeData, ref Byte[] resData, bool bHttps)
        {
            // This base version always fails with MakeDllRetCode(5006, 5008). It never sets
            // m_GetCamEvrProcFlg, so the multi-site loop ends on the first call.
            return MakeDllRetCode(5006, 5008);
        }
    }
}
