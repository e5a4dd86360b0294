/*
 * Performs CGI operations on cameras and recorders and chooses firmware files for them.
 * IsPtzPositionRefreshRequired reads a device's capability list and reports whether a pan-tilt
 * position refresh is flagged; every failure becomes false. ThreadProAudioFileMgrSub is the thread
 * body for one device: it can ping first, then uploads or deletes one audio slot and reads that
 * slot back to confirm the change, reporting each state change through a callback. The firmware
 * helpers fill static per-model tables where the first file offered keeps a slot, map camera model
 * numbers onto the offset half of the camera table, compare versions to set update check boxes,
 * and pick the newest other matching firmware in a folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Lorvolin.Bus.AdminConsole.AcCommon;
using static Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    /// <summary>
    /// デバイス操作クラス
    /// cgi通信を行う
    /// </summary>
    public partial class DeviceCtrl
    {

        /// <summary>
        ///PTZ位置情報の再取得要否を返す
        /// </summary>
        ///  <param name="ipAddr">IPアドレス</param>
        ///  <param name="nHttpPortNo">HTTPポート番号</param>
        ///  <param name="strUser">ユーザー名</param>
        ///  <param name="strPass">パスワード</param>
        ///  <param name="bHttps">Https0:使用しない、1:使用する</param>
        /// <remarks>nothing</remarks>
        /// <returns>true:有り、false:無し</returns>                       
        public static bool IsPtzPositionRefreshRequired(IPAddress ipAddr, int nHttpPortNo, string strUser, string strPass, bool bHttps)
        {
            ProtocolHttp _protocolHttp;
            string strCgiParameter = null;
            string strUrlText = null;
            string strCgi;
            bool bIsPtzPositionRefreshRequired = false;
            int httpState;
            string[] resHeaders = null;
            AdminConsoleException _acException = null;
            Exception _exception = null;
            string strResKey = null;
            byte[] byteData;

            // Start time for the elapsed-seconds line written to the debug output in the finally
            // block, whatever the outcome.
            DateTime start = DateTime.Now;

            // Created outside the try so the finally block can reach it. Any exception after this
            // point is caught below and becomes false.
            _protocolHttp = new ProtocolHttp(ipAddr, nHttpPortNo, strUser, strPass);
            try
            {
                // Both timeouts are set to 60000 before the single request is sent.
                _protocolHttp.TimeoutSend = 60000;
                _protocolHttp.TimeoutRecv = 60000;
                if (bHttps)
                {
                    // For HTTPS the client is given the device address as text, built from the raw
                    // address bytes.
                    _protocolHttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
                }

                // Only the capability CGI is read. The refresh flag is one key=value line inside
                // its plain-text response.
                strCgi = "/cgi-bin/get_capability";
                // The body is requested as raw bytes and is decoded below only when the status
                // counts as a success.
                WebResult rslt = _protocolHttp.HttpGet(strCgi, StdProtocolCommon.ResponseTypes.ByteArray, bHttps);
                if (rslt.Headers != null)
                {
                    resHeaders = rslt.Headers.AllKeys;
                }
                byteData = rslt.ResponseByteArray;
                httpState = rslt.StatusCode;

                // On a failed status every branch returns false and differs only in the log text.
                // strUrlText is still null here because the body was never decoded, so the httpRes
                // field of the log line is empty.
                if (!_protocolHttp.IsSuccess(httpState))
                {
                    switch (httpState)
                    {
                        // Status values 2 and 14 share the timeout log line.
                        case 2:
                        case 14:
                            // タイムアウト
                            SharedInstance.AppLog.WriteOldDebug(String.Format("CGI TimeOut Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}",
                                                                               _protocolHttp.UriText, strCgi, strCgiParameter, httpState, strUrlText, _protocolHttp.LastOsError));
                            bIsPtzPositionRefreshRequired = false;
                            break;
                        // 403 is logged as a rejected user name or password.
                        case 403:
                            //ユーザ名、パスワードの不正
                            SharedInstance.AppLog.WriteOldDebug(String.Format("CGI Forbidden Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}",
                                                                              _protocolHttp.UriText, strCgi, strCgiParameter, httpState, strUrlText, _protocolHttp.LastOsError));
                            bIsPtzPositionRefreshRequired = false;
                            break;
                        default:
                            SharedInstance.AppLog.WriteOldDebug(String.Format("CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}",
                                                                 _protocolHttp.UriText, strCgi, strCgiParameter, httpState, strUrlText, _protocolHttp.LastOsError));
                            bIsPtzPositionRefreshRequired = false;
                            break;
                    }
                }
                else
                {

                    int numBytesInBuffer = byteData.Length;
                    strUrlText = string.Empty;
                    // The whole body is decoded as UTF-8 so the key can be found with a plain
                    // substring search.
                    strUrlText = System.Text.Encoding.UTF8.GetString(byteData, 0, numBytesInBuffer);
                    strResKey = "video_server.cam_ctrl.ptz.positionrefresh.required=";

                    // A missing key gives -1, and the method answers false without looking
                    // further.
                    int nIndex = strUrlText.IndexOf(strResKey);

                    if (0 <= nIndex)
                    {
                        // The value runs from just after the key to the first CRLF after it.
                        // Example: "...positionrefresh.required=yes\r\nnext=1" gives strRes
                        // starting at the key, nEnd at the CRLF and strValue "yes". If no CRLF
                        // follows, nEnd is -1, Substring throws, and the general catch below
                        // returns false.
                        String strRes = strUrlText.Substring(nIndex);
                        int nEnd = strRes.IndexOf("\r\n");

                        String strValue = strRes.Substring(strResKey.Length, nEnd - strResKey.Length);

                        // Only the exact lower-case text "yes" means a refresh is needed. "YES",
                        // "no" or an empty value all give false.
                        if (strValue.Equals("yes"))
                        {
                            bIsPtzPositionRefreshRequired = true;
                        }
                        else
                        {
                            bIsPtzPositionRefreshRequired = false;
                        }
                    }
                    else
                    {
                        bIsPtzPositionRefreshRequired = false;
                    }
                }
            }
            catch (AdminConsoleException _ex)
            {
                _acException = _ex;
                SharedInstance.AppLog.WriteOld(_acException.ToString());
                
                bIsPtzPositionRefreshRequired = false;
            }
            catch (Exception _ex)
            {

                _exception = _ex;
                SharedInstance.AppLog.WriteOld(_exception.ToString());
                bIsPtzPositionRefreshRequired = false;

            }
            finally
            {
                // Runs on every path and prints the elapsed seconds and an OK/NG label together
                // with the device address.
                string result;

                if (_protocolHttp.IsSuccess(bIsPtzPositionRefreshRequired ? 1 : 0))
                {
                    result = "OK";
                }
                else
                {
                    result = "NG";
                }

                TimeSpan ts = DateTime.Now - start;

                Debug.WriteLine(String.Format("【所要時間】識別結果取得: {0}秒 IPv4Address:{1} 結果:{2}", ts.TotalSeconds,ConvertIp.ToString(ipAddr.GetAddressBytes()), result));
            }

            // false is the answer for every failure, so callers cannot tell an error apart from a
            // device that reports no refresh need.
            return bIsPtzPositionRefreshRequired;
        }

        /// <summary>
        ///対象機器の操作スレッド(音声ファイル)
        /// </summary>
        ///  <param name="threadParameter">対象機器一覧</param>
        /// <remarks>nothing</remarks>
        /// <returns>nothing</returns>
        public static void ThreadProAudioFileMgrSub(object threadParameter)
        {
            TargetDeviceInfo _devInfo;
            int _nFileNo;
            bool _blCheckPing;
            DelegateCallbackChangedExecuteState _delChanged;
            CancellationTokenSource _cancel;
            string _strLocalPath, _strLocalPref, _strLocalComment;
            bool _blRes;
            object[] _prm;
            DevSettingData devSettingData;
            // The thread parameter must be an object[] of at least ten items in this fixed order:
            // device info, setting data, upload flag (true uploads, false deletes), slot number,
            // name, comment, local file path, state-change callback, ping flag and cancellation
            // source. A wrong type at any index throws an InvalidCastException on this thread.
            _prm = (Object[])threadParameter;   //引数
            _devInfo = (TargetDeviceInfo)_prm[0];
            devSettingData = (DevSettingData)_prm[1];
            _blRes = (bool)_prm[2];
            _nFileNo = (int)_prm[3];
            _strLocalPref = (string)_prm[4];
            _strLocalComment = (string)_prm[5];
            _strLocalPath = (string)_prm[6];
            _delChanged = (DelegateCallbackChangedExecuteState)_prm[7];
            _blCheckPing = (bool)_prm[8];
            _cancel = (CancellationTokenSource)_prm[9];

            // A null device entry ends the thread without reporting anything.
            if (null != _devInfo)
            {
                // The ping flag is also copied into the shared static m_ChkBoxPing, so the last
                // thread to start sets it for every reader of that field.
                m_ChkBoxPing = _blCheckPing;

                #region Interface再生
                //インジケーター（動作中の対象機器：アイコン非表示、LED表示）
                _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Processing;
                // Each state change is pushed to the caller through this callback. Every early
                // exit below sets DeviceState and Result first and then calls it once more before
                // returning.
                _delChanged(_devInfo);
                #endregion
                //IPv4Addressが設定されているもののみ実行する(Ping疎通チェック有なら実行、なければここでエラーとして設定。)
                _devInfo.ExistPingErr = false;
                if (_blCheckPing)
                {
                    // The PingControl in s_DevCtrl is shared by all calls and is created on first
                    // use.
                    if (null == s_DevCtrl)
                    {
                        PingControl _pingControl = new PingControl();
                        s_DevCtrl = _pingControl;
                    }
                    s_DevCtrl.PingDevices(_devInfo);
                    // A failed ping sets ExistPingErr, which was cleared just above, so the caller
                    // can tell a ping failure apart from later CGI failures.
                    if (false == PingControl.IsSuccess(_devInfo.Result))
                    {
                        _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        _devInfo.ExistPingErr = true;
                        _devInfo.Result = 131286612;
                        _delChanged(_devInfo);
                        return;
                    }
                }
                // キャンセル有
                if (IsCanceled(_cancel, _devInfo))
                {
                    _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    _devInfo.Result = 1179718596;
                    _delChanged(_devInfo);
                    return;
                }

                #region Headerチェック
                // 最大ファイル数でファイル番号チェック
                object pParamValue = null;
                // pParamValue is reused for several settings. The maximum audio file count is
                // unboxed as Int32, so that setting must hold an int. The test is '>', so a slot
                // number equal to the maximum is accepted: with a maximum of 10, slot 10 passes
                // and slot 11 fails.
                devSettingData.GetItemValue(DevSettingData.DeviceProperty.MAX_SIZE_AUDIO_FILE, ref pParamValue);
                if (_nFileNo > (Int32)pParamValue)
                {
                    _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    _devInfo.Result = 589960162;
                    _delChanged(_devInfo);
                    return;
                }

                DeviceCtrl _ctrl = new DeviceCtrl();

                string strAudio = null;

                //アップロードの場合
                if (_blRes)
                {
                    // The upload branch checks the local file before contacting the device: the
                    // file must exist and its extension must be allowed.
                    if (false == File.Exists(_strLocalPath))
                    {
                        _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        _devInfo.Result = 589960164;
                        _delChanged(_devInfo);
                        return;
                    }

                    //拡張子指定チェック
                    devSettingData.GetItemValue(DevSettingData.DeviceProperty.DIGOTAL_BROACAST_FILEFILTER, ref pParamValue);
                    // The extension, without its dot, is searched for as a substring of the filter
                    // text. For example, "clip.wav" passes if the filter contains "wav" anywhere.
                    if (false == ((string)pParamValue).Contains(Path.GetExtension(_strLocalPath).TrimStart('.')))
                    {
                        _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        _devInfo.Result = 589960163;
                        _delChanged(_devInfo);
                        return;
                    }
                    // A progress Result is reported before the capacity query. The query result
                    // overwrites it right after.
                    _devInfo.Result = 327685087;
                    _delChanged(_devInfo);

                    // The remaining capacity and the current size of slot _nFileNo are read in one
                    // request. The key suffix is the slot number, so slot 3 asks for
                    // AUDIOFILE_DATASIZE3.
                    string[] _cgiSizeKey = new string[]{"AUDIOFILE_REMAINING_CAPACITY",   //残量byte
                                                  "AUDIOFILE_DATASIZE" + _nFileNo};  //音声ファイルの情報

                    // KeyList値取得
                    _devInfo.Result = GetDataByKey(_devInfo, _cgiSizeKey, ref strAudio);
                    //取得処理結果
                    int nSizeResult = (int)((uint)_devInfo.Result >> 16);
                    //取得結果NG時
                    if ((nSizeResult != 5000)
                        && (nSizeResult != 200)
                        && (nSizeResult != 3000)
                        && (nSizeResult != 13000)
                        && (nSizeResult != 18000)
                        && (nSizeResult != 19000)
                        && (nSizeResult != 25000)
                        && (nSizeResult != 28000))
                    {
                        _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        _delChanged(_devInfo);
                        return;
                    }
                    //音声の残量の取得
                    int nAvailableByteSize;
                    int nDownloadByteSize;
                    // Both values must parse as Int32. Otherwise the thread reports an error
                    // without uploading anything.
                    if ((Int32.TryParse(GetValueForGetData(_cgiSizeKey[0], strAudio), out nAvailableByteSize)) &&
                        (Int32.TryParse(GetValueForGetData(_cgiSizeKey[1], strAudio), out nDownloadByteSize)))
                    {
                        //アップロードの場合は残量チェック
                        if (new FileInfo(_strLocalPath).Length * 1.0 / 1024.0 > nDownloadByteSize + nAvailableByteSize)
                        {
                            _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            _devInfo.Result = 589960165;
                            _delChanged(_devInfo);
                            return;
                        }

                        #region アップロード
                        // The file is sent first. The name and comment are then written for the
                        // same slot in a separate request.
                        _devInfo.Result = 327685088;
                        _delChanged(_devInfo);
                        _devInfo.Result = UploadAudioFile(_devInfo.IpAddress, _devInfo.HttpPort,
                            _devInfo.UserName, _devInfo.Password, _devInfo.Https,
                            _nFileNo, _strLocalPath);
                        // On a rejected status the returned Result is replaced by the
                        // upload-failure code, so the caller sees that code rather than the device
                        // status.
                        int _nRet2 = (int)((uint)_devInfo.Result >> 16);
                        if ((_nRet2 != 5000)
                            && (_nRet2 != 200)
                            && (_nRet2 != 3000)
                            && (_nRet2 != 13000)
                            && (_nRet2 != 18000)
                            && (_nRet2 != 19000)
                            && (_nRet2 != 25000)
                            && (_nRet2 != 28000))
                        {
                            _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            _devInfo.Result = 589960166;
                            _delChanged(_devInfo);
                            return;
                        }
                        #endregion

                        #region 情報設定
                        // Uri.EscapeDataString percent-encodes the name and comment for the
                        // request; for example, a space becomes %20. The later read-back compares
                        // against the unescaped originals.
                        _devInfo.Result = SetAudioFile(_devInfo.IpAddress, _devInfo.HttpPort,
                            _devInfo.UserName, _devInfo.Password, _devInfo.Https,
                            _nFileNo, Uri.EscapeDataString(_strLocalPref), Uri.EscapeDataString(_strLocalComment));
                        int _nRet3 = (int)((uint)_devInfo.Result >> 16);
                        if ((_nRet3 != 5000)
                            && (_nRet3 != 200)
                            && (_nRet3 != 3000)
                            && (_nRet3 != 13000)
                            && (_nRet3 != 18000)
                            && (_nRet3 != 19000)
                            && (_nRet3 != 25000)
                            && (_nRet3 != 28000))
                        {
                            _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            _devInfo.Result = 589960167;
                            _delChanged(_devInfo);
                            return;
                        }
                        #endregion
                    }
                    else
                    {
                        _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        _devInfo.Result = 589960076;
                        _delChanged(_devInfo);
                        return;
                    }
                }
                //削除の場合
                else
                {
                    #region 削除
                    // Delete needs no local checks; only the slot number is sent.
                    _devInfo.Result = 327685089;
                    _delChanged(_devInfo);
                    _devInfo.Result = DeleteAudioByNo(_devInfo.IpAddress, _devInfo.HttpPort,
                                      _devInfo.UserName, _devInfo.Password, _devInfo.Https, _nFileNo);
                    int _nRet = (int)((uint)_devInfo.Result >> 16);
                    if ((_nRet != 5000)
                        && (_nRet != 200)
                        && (_nRet != 3000)
                        && (_nRet != 13000)
                        && (_nRet != 18000)
                        && (_nRet != 19000)
                        && (_nRet != 25000)
                        && (_nRet != 28000))
                    {
                        _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        _devInfo.Result = 589960168;
                        _delChanged(_devInfo);
                        return;
                    }
                    #endregion
                }



                #endregion

                #region 表示情報の取得
                // After either branch the slot is read back. The checks below rely on this index
                // order: 0 is the name, 1 the comment and 2 the file name.
                string[] _cgiKey = new string[] {
                    "AUDIOFILE_NAME"+_nFileNo,      //音声設定の名前        
                    "AUDIOFILE_COMMENT"+_nFileNo,   //音声設定のコメント
                    "AUDIOFILE_FILENAME"+_nFileNo,  //音声ファイルの情報
                };
                // KeyList値取得
                _devInfo.Result = GetDataByKey(_devInfo, _cgiKey, ref strAudio);
                //取得結果NG時
                int nResult = (int)((uint)_devInfo.Result >> 16);
                if ((nResult != 5000)
                    && (nResult != 200)
                    && (nResult != 3000)
                    && (nResult != 13000)
                    && (nResult != 18000)
                    && (nResult != 19000)
                    && (nResult != 25000)
                    && (nResult != 28000))
                {
                    // A failed read-back reports an error but keeps the status from GetDataByKey
                    // as Result.
                    _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    _delChanged(_devInfo);
                }
                else
                {
                    //機器情報に格納
                    devSettingData.UpdateAudioFileInfo(strAudio, _nFileNo);

                    // アップロードの場合は設定内容が反映されているかチェック
                    if (_blRes)
                    {
                        //ファイル名が一致しない場合はエラー
                        if (false == String.Equals(GetValueForGetData(_cgiKey[2], strAudio), Path.GetFileName(_strLocalPath)))
                        {
                            _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            _devInfo.Result = 589960166;
                            _delChanged(_devInfo);
                            return;
                        }

                        //名前、コメントが一致しない場合はエラー
                        if (false == ((true == String.Equals(GetValueForGetData(_cgiKey[0], strAudio), _strLocalPref)) &&
                                      (true == String.Equals(GetValueForGetData(_cgiKey[1], strAudio), _strLocalComment))))
                        {
                            _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            _devInfo.Result = 589960167;
                            _delChanged(_devInfo);
                            return;
                        }

                    }
                    else
                    {
                        //名前、コメント、ファイル名のいずれかが残っている場合はエラー
                        if ((false == String.Equals(GetValueForGetData(_cgiKey[2], strAudio), String.Empty)) ||
                            (false == String.Equals(GetValueForGetData(_cgiKey[0], strAudio), String.Empty)) ||
                            (false == String.Equals(GetValueForGetData(_cgiKey[1], strAudio), String.Empty)))
                        {
                            _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            _devInfo.Result = 589960168;
                            _delChanged(_devInfo);
                            return;
                        }


                    }

                    _devInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    _delChanged(_devInfo);
                }
                #endregion
            }
        }


        /// <summary>
        /// カメラファームでのVer情報取り出し
        /// </summary>
        ///  <param name="modelNo">型式</param>
        /// <param name="firmVerUpKind">ファーム種別(eFirmVerUpKinds)</param>
        /// <remarks>nothing</remarks>
        /// <returns>変更した結果型式番号(BusesからBises対応の型式番号に変更して返す)</returns>                
        public static int GetCameraMaxFirmVerUpInfoByFirmVerUpKinds(int modelNo, SystemAdmin.eFirmVerUpKinds firmVerUpKind)
        {
            // バイセス対応　ファームウェアの場合
            if (firmVerUpKind == SystemAdmin.eFirmVerUpKinds.BISES)
            {
                // A Bises firmware kind always moves the model number into the upper half of the
                // camera table by adding 561. FindCamTypeMaxVersion uses the same offset when it
                // stores Bises files.
                modelNo += 561;
            }
            // Busesのみのファーム更新の場合でバイセス対応機器にNULLの場合
            else if ((firmVerUpKind == SystemAdmin.eFirmVerUpKinds.BUSES) &&
                     (m_CamTypeMaxVersion[modelNo] == null))
            {
                // バイセスの型番変更処理
                int nBisNo = modelNo + 561;
                // バイセスのものが存在する場合は型式を変更する
                if (m_CamTypeMaxVersion[nBisNo] != null)
                {
                    // For a Buses kind the number changes only when the plain slot is empty and
                    // the offset slot holds a firmware. Example: model 12 with
                    // m_CamTypeMaxVersion[12] null and [573] set returns 573. If [573] is also
                    // null, 12 is returned.
                    modelNo = nBisNo;
                }
            }
            // Any other firmware kind returns modelNo unchanged.
            return modelNo;
        }

        /// <summary>
        ///ギャラリー表示制御
        /// </summary>
        /// <param name="firmVerUpInfo">ファーム情報</param>
        /// <param name="devInfo">機器情報</param>
        /// <param name="isCheckboxControlled">ギャラリー表示（非表示）:false</param>
        /// <param name="strTmpValue">文字列</param>
        /// <remarks>nothing</remarks>
        /// <returns></returns>
        public static void ControlFirmwareTargetCheckBox(FirmVerUpInfo firmVerUpInfo, TargetDeviceInfo devInfo, bool isCheckboxControlled, ref string strTmpValue)
        {
            // A missing firmware entry always clears the check box and sets a Result code for the
            // device, whatever isCheckboxControlled says.
            if (firmVerUpInfo == null)
            {
                // 情報なしの機器でチェックボックスを無効
                devInfo.Result = 327945163;
                devInfo.CheckBox = false;
            }
            else
            {
                // When isCheckboxControlled is true, the check box and strTmpValue are left as
                // they were.
                if (false == isCheckboxControlled)    //カメラギャラリー以外の場合
                {
                    // チェック項目判定

                    // チェックボックス初期化する
                    int gallelyMajorVersion = 0;
                    int gallelyMinorVersion = 0;
                    int deviceMajorVersion = 0;
                    int deviceMinorVersion = 0;

                    // ギャラリー側の情報取得
                    strTmpValue = firmVerUpInfo.m_Version;
                    if (0 < strTmpValue.Length)    //バイナリにバージョンがふってある場合)
                    {
                        SplitVersion(strTmpValue, ref gallelyMajorVersion, ref gallelyMinorVersion);
                    }

                    // WEB側の情報取得
                    strTmpValue = devInfo.Version;
                    if (0 < strTmpValue.Length)    //WEB側情報
                    {
                        SplitVersion(strTmpValue, ref deviceMajorVersion, ref deviceMinorVersion);
                    }

                    //ギャラリーのバージョン情報がない場合はチェック
                    if (gallelyMajorVersion == 0 && gallelyMinorVersion == 0)
                    {
                        devInfo.CheckBox = true;
                    }
                    //バージョンのメジャーを比べる
                    else if (deviceMajorVersion < gallelyMajorVersion)
                    {
                        // ギャラリーの方が大きい場合はチェック
                        devInfo.CheckBox = true;
                    }
                    else if (deviceMajorVersion == gallelyMajorVersion)
                    {
                        if (deviceMinorVersion < gallelyMinorVersion)
                        {
                            devInfo.CheckBox = true;
                        }
                        else
                        {
                            devInfo.CheckBox = false;
                        }
                    }
                    else
                    {
                        // ギャラリーの方がバージョンが小さい場合はチェックをはずす
                        devInfo.CheckBox = false;
                    }
                }

            }

        }

        /// <summary>
        ///ファームアップデート最大Ver
        /// </summary>
        /// <param name="deviceType">デバイスタイプ</param>
        /// <param name="modelNo">機種</param>
        /// <param name="activeFileCount">アクティブファイル数</param>
        /// <param name="firmVerUpInfo">ファーム情報</param>
        /// <remarks>nothing</remarks>
        /// <returns></returns>
        public static unsafe void FindRecTypeMaxVersion(int deviceType, int modelNo, int* activeFileCount, FirmVerUpInfo firmVerUpInfo)
        {
            // Walks all 36 recorder slots, so one firmware file can fill its own model's slot and
            // every slot that IsFriendFirmwareType accepts as a friend. activeFileCount must point
            // to a live int, which the caller owns.
            for (int typeIndex = 0; typeIndex < 36; typeIndex++)
            {
                // フレンドファームかのチェック
                bool isFriend = IsFriendFirmwareType((SystemAdmin.eSaDeviceKinds)deviceType, modelNo, typeIndex);

                // Only an empty slot is filled. The first file offered for a slot keeps it and
                // later calls leave it alone, so the order in which the caller passes files
                // decides which file wins. activeFileCount rises once per slot filled, so one file
                // can add more than one.
                if ((modelNo == typeIndex || true == isFriend) && (null == m_RecTypeMaxVersion[typeIndex]))
                {
                    // 未設定
                    // 全て取り出したファイル内から適合するファームをセットする。
                    *activeFileCount += 1;
                    m_RecTypeMaxVersion[typeIndex] = firmVerUpInfo;
                }
            }

            return;
        }

        /// <summary>
        /// プレーンファームアップデート最大Ver
        /// </summary>
        /// <param name="deviceType">デバイスタイプ</param>
        /// <param name="modelNo">機種</param>
        /// <param name="activeFileCount">アクティブファイル数</param>
        /// <param name="firmVerUpInfo">ファーム情報</param>
        /// <remarks>nothing</remarks>
        /// <returns></returns>              
        public static unsafe void FindDecTypeMaxVersion(int deviceType, int modelNo, int* activeFileCount, FirmVerUpInfo firmVerUpInfo)
        {
            // フレンドファームかのチェック
            bool isFriend = IsFriendFirmwareType((SystemAdmin.eSaDeviceKinds)deviceType, modelNo, 0);

            // There is a single decoder slot, index 0. A file fits if its model is 0 or
            // IsFriendFirmwareType accepts it against type 0. As with the recorder table, only the
            // first fitting file is kept.
            if ((modelNo == 0 || true == isFriend) && (null == m_DecTypeMaxVersion[0]))
            {
                // 全て取り出したファイル内から適合するファームをセットする。
                *activeFileCount += 1;
                m_DecTypeMaxVersion[0] = firmVerUpInfo;
            }

            return;
        }

        /// <summary>
        /// カメラファームアップデート最大Ver
        /// フレンドファームの場合はBiseオフセットを追加して保持
        /// </summary>
        /// <param name="deviceType">デバイスタイプ</param>
        /// <param name="modelNo">機種</param>
        /// <param name="activeFileCount">アクティブファイル数</param>
        /// <param name="firmVerUpInfo">ファーム情報</param>
        /// <remarks>nothing</remarks>
        /// <returns></returns>
        public static unsafe void FindCamTypeMaxVersion(int deviceType, int modelNo, int* activeFileCount, FirmVerUpInfo firmVerUpInfo)
        {
            // friend_num starts at -1 and is passed by ref to every IsFriendFirmwareType call.
            // Whatever value it holds after the last of the 561 calls is stored in m_friendNo.
            int friend_num = -1;
            for (int typeIndex = 0; typeIndex < 561; typeIndex++)
            {
                bool isFriend = IsFriendFirmwareType((SystemAdmin.eSaDeviceKinds)deviceType, modelNo, typeIndex, ref friend_num);

                //同じか一致するフレンドファーム？
                if ((modelNo == typeIndex) || (true == isFriend))
                {
                    int index;

                    //ファームのファイル名にBisesを含む場合は型式に561を足したものをindexとする
                    if (firmVerUpInfo.m_FirewareName.Contains(SaCommonDefine.STR_BISES) == true)
                    {
                        // A file whose name contains STR_BISES goes to the upper half of the
                        // table, so type 12 goes to index 573. m_CamTypeMaxVersion must therefore
                        // hold at least 1122 entries, and
                        // GetCameraMaxFirmVerUpInfoByFirmVerUpKinds reads these offset slots back.
                        index = typeIndex + 561;
                    }
                    else
                    {
                        index = typeIndex;
                    }

                    // 未設定
                    if (null == m_CamTypeMaxVersion[index])
                    {
                        // 全て取り出したファイル内から適合するファームをセットする。
                        *activeFileCount += 1;
                        // As in the recorder table, the first file kept for a slot wins, and
                        // activeFileCount counts the slots filled.
                        m_CamTypeMaxVersion[index] = firmVerUpInfo;


                    }
                }
            }
            firmVerUpInfo.m_friendNo = friend_num;

            return;
        }

        /// <summary>
        ///ファーム情報の一番大きいバージョンを返す．
        /// </summary>
        ///  <param name="firmVerUpInfo">ファーム情報</param>
        ///  <param name="devInfo">機号情報</param>
        /// <remarks>nothing</remarks>
        /// <returns></returns>
        public static void MultiUploadOldPTZDeviceCtrlProc(FirmVerUpInfo firmVerUpInfo, TargetDeviceInfo devInfo)
        {
            int _index;
            FirmVerUpInfo[] _pFirmVerUpInfoList;

            String _lastVersionFirm;
            // FirmwarePath1 receives the selected file. FirmwarePath2 receives the best other
            // matching file from the same folder, if there is one.
            String _fullPath = firmVerUpInfo.m_fullPath;
            String _lastVersion = String.Empty;

            //フォルダ内のファイル
            string[] _dir = Directory.GetFiles(Path.GetDirectoryName(_fullPath), "*.bin");

            // 初期化
            devInfo.FirmwarePath1 = _fullPath;  //アップロードファームのセット
            // AfterVersion is the selected file's version with a two-digit minor. Major 3 and
            // minor 5 give "05" and "3.05". Minor 12 gives "012", cut to its last two characters,
            // "12".
            int nMajor = 0, nMinor = 0;
            SplitVersion(firmVerUpInfo.m_Version, ref nMajor, ref nMinor);
            string strMinor = "0" + nMinor;
            strMinor = strMinor.Substring(strMinor.Length - 2);
            devInfo.AfterVersion = nMajor + "." + strMinor; //ファームアップ後バージョン情報のセット

            //ファームリストの一番大きいバージョンのファームリストを取得
            if (null != _dir)
            {
                int nCnt = _dir.Length;
                if (0 < nCnt)
                {
                    // The array is sized for every .bin file in the folder and each entry is
                    // pre-created, but only the first jj entries get filled. The rest keep their
                    // default fields.
                    _pFirmVerUpInfoList = new FirmVerUpInfo[nCnt];
                    //初期化
                    for (int nIndex = 0; nIndex < _dir.Length; nIndex++)
                    {
                        _pFirmVerUpInfoList[nIndex] = new FirmVerUpInfo();
                    }

                    //フォルダ内のファイル数分チェック
                    int jj = 0;
                    for (int ii = 0; ii < _dir.Length; ii++)
                    {
                        String fullPathFromDir = _dir[ii];
                        String fileNameFromDir = Path.GetFileName(fullPathFromDir);
                        // The model is derived from each file name with ChangeModelNo. A file
                        // counts if it matches the device's model or is a friend of it. The
                        // selected file itself is skipped by comparing names.
                        int deviceType2 = DeviceInfoBasic.ChangeModelNo(SystemAdmin.eSaDeviceKinds.Camera, fileNameFromDir);
                        bool isFriend = IsFriendFirmwareType(SystemAdmin.eSaDeviceKinds.Camera, devInfo.ModelNo, deviceType2);
                        if (fileNameFromDir.CompareTo(Path.GetFileName(_fullPath)) != 0)  //対象バイナリを除く
                        {
                            if ((devInfo.ModelNo == deviceType2) || (true == isFriend))
                            {
                                //過去バージョンのファーム情報を取得
                                _pFirmVerUpInfoList[jj].m_fullPath = fullPathFromDir;
                                _pFirmVerUpInfoList[jj].m_fileName = Path.GetFileName(fullPathFromDir);
                                DateTime lastTime = File.GetLastWriteTime(_pFirmVerUpInfoList[jj].m_fullPath);
                                _pFirmVerUpInfoList[jj].m_update = lastTime; //発見日をlastupdateに持たす
                                // Each candidate is parsed as a PTZ camera audio version-up file.
                                // _acFileIOResult is filled by that call, and only its Version is
                                // kept.
                                VersionUpFile _VersionUpFile = new VersionUpFile(_pFirmVerUpInfoList[jj].m_fullPath);

                                ResultCheckFirmwareFileName _acFileIOResult = null;
                                _VersionUpFile.CheckValidFormatVersionUpFile(VersionUpFile.VersionUpFileType.PTZ_CAMERA_AUDIO, ref _acFileIOResult); //ファイル解析
                                _pFirmVerUpInfoList[jj].m_Version = _acFileIOResult.Version; //バージョンのみを抽出
                                jj++;
                            }
                        }
                    }

                    //現在存在している過去ファームのバージョンの中から一番大きいものを取得
                    if (!String.IsNullOrEmpty(_pFirmVerUpInfoList[0].m_fullPath))
                    {
                        //1点目のファームを格納しバージョンの文字列を退避
                        FirmVerUpInfo saveFirmVerUpInfo = _pFirmVerUpInfoList[0];
                        _lastVersionFirm = saveFirmVerUpInfo.m_fullPath;
                        _lastVersion = saveFirmVerUpInfo.m_Version;

                        //1点目以降のファイルのバージョンを比較し退避
                        for (_index = 1; _index < _pFirmVerUpInfoList.Length; _index++)
                        {
                            // Versions are compared as strings with CompareTo, and a greater
                            // string replaces the current pick. For example, between "2.01" and
                            // "2.03" the second wins.
                            if (0 > _lastVersion.CompareTo(_pFirmVerUpInfoList[_index].m_Version)) //文字比較して大きいもの
                            {
                                saveFirmVerUpInfo = _pFirmVerUpInfoList[_index];
                                _lastVersionFirm = saveFirmVerUpInfo.m_fullPath;
                                _lastVersion = saveFirmVerUpInfo.m_Version;
                            }
                            else if (0 == _lastVersion.CompareTo(_pFirmVerUpInfoList[_index].m_Version)) //文字比較して同じもの
                            {
                                DateTime _lastDay;
                                DateTime _checkDay;

                                // On equal version text, the file with the later last-write time
                                // wins. When the times are equal, the earlier entry keeps the
                                // pick.
                                _lastDay = File.GetLastWriteTime(_lastVersionFirm);
                                _checkDay = File.GetLastWriteTime(_pFirmVerUpInfoList[_index].m_fullPath);
                                if (_lastDay < _checkDay) //更新日時で更に比較
                                {
                                    saveFirmVerUpInfo = _pFirmVerUpInfoList[_index];
                                    _lastVersionFirm = saveFirmVerUpInfo.m_fullPath;
                                    _lastVersion = saveFirmVerUpInfo.m_Version;
                                }
                            }
                        }

                        // 以前バージョンファーム数２
                        devInfo.FirmwarePath2 = _lastVersionFirm;
                    }
                }
            }
        }

        /// <summary>
        ///ファームアップデート、以前のVer取得する
        /// </summary>
        ///  <param name="majorList">メインバージョン</param>
        ///  <param name="minorList">マイナーバージョン</param>
        ///  <param name="nIndex">index</param>
        ///  <param name="nVerIndex">現在のバージョン</param>
        /// <remarks>nothing</remarks>
        /// <returns></returns>
        public static void GreaterThanVersionGet(int majorList, int minorList, int nIndex, ref int nVerIndex)
        {

            DateTime dtUpdateDate;
            int nMajorNow = 0, nMinorNow = 0;
            // nVerIndex is the index of the current pick in m_CameraFirmListForMultiUplaod. -1
            // means nothing is picked yet, so the entry at nIndex is taken without any comparison.
            int listNowIdx = nVerIndex;
            if (-1 == listNowIdx)
            {
                nVerIndex = nIndex;
            }
            else
            {
                nMajorNow = 0;
                nMinorNow = 0;
                //現在バージョン情報の取得
                if (0 < m_CameraFirmListForMultiUplaod[listNowIdx].m_Version.Length) //バイナリにバージョンが振ってある
                {
                    SplitVersion(m_CameraFirmListForMultiUplaod[nVerIndex].m_Version, ref nMajorNow, ref nMinorNow);
                }

                //バージョンのメジャーを比べる
                if (nMajorNow < majorList)
                {
                    // ギャラリーの方が大きい場合は入れ変える
                    nVerIndex = nIndex;
                }
                else if (nMajorNow == majorList)
                {
                    if (nMinorNow < minorList)
                    {
                        nVerIndex = nIndex;
                    }
                    else if (nMinorNow == minorList)
                    {
                        //更新日時で更に比較
                        dtUpdateDate = File.GetLastWriteTime(m_CameraFirmListForMultiUplaod[nIndex].m_fullPath);
                        if (dtUpdateDate > File.GetLastWriteTime(m_CameraFirmListForMultiUplaod[nVerIndex].m_fullPath))
                        {
                            nVerIndex = nIndex;
                            // Only a switch made by the date tie-break records the candidate's
                            // write time in m_update.
                            m_CameraFirmListForMultiUplaod[nIndex].m_update = dtUpdateDate;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///ファームバージョン20xチェック
        /// </summary>
        /// <param name="devVersionType">機種バージョン</param>
        /// <param name="desigVersionType">指定バージョン</param>
        /// <param name="versionList">バージョンリスト</param>
        /// <remarks>nothing</remarks>
        /// <returns></returns>
        public static bool FirmVerUpVersionCheck20x(int devVersionType, int desigVersionType, ref List<int> versionList)
        {
            //200x系統の機種チェック
            switch (devVersionType)
            {
                // Maps a device version type and a designated version type to the version types to
                // add to versionList. Only types 6, 7 and 8 are handled. A type-6 device with
                // designated type 8 adds 7 and then 8; every other handled pair adds just the
                // designated type. Items are appended and never cleared, so repeated calls
                // accumulate.
                case 6:
                    switch (desigVersionType)
                    {
                        case 8:
                            versionList.Add(7);
                            versionList.Add(8);
                            return true;

                        case 7:
                            versionList.Add(7);
                            return true;

                        case 6:
                            versionList.Add(6);
                            return true;
                    }
                    break;

                case 7:
                    switch (desigVersionType)
                    {
                        case 8:
                            versionList.Add(8);
                            return true;

                        case 7:
                            versionList.Add(7);
                            return true;

                        case 6:
                            versionList.Add(6);
                            return true;
                    }
                    break;

                case 8:
                    if (desigVersionType == 8)
                    {
                        versionList.Add(8);
                        return true;
                    }
                    else if (desigVersionType == 7)
                    {
                        versionList.Add(7);
                        return true;
                    }
                    else if (desigVersionType == 6)
                    {
                        versionList.Add(6);
                        return true;
                    }
                    break;
            }

            // Any other device or designated type returns false and leaves versionList unchanged.
            return false;
        }




    }
}
