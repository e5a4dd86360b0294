/*
 * Camera-path members of DeviceCtrl: the result-code vocabularies the camera controllers use,
 * the index names of DeviceCtrl.UploadCam, the per-device virtuals the controllers override
 * (settings/scene/log download, uploads, firmware, snapshot) with their device-independent
 * defaults, and the static entry points ThreadLogDownloadSub calls for settings and snapshots.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
        #region 結果コード
        /// <summary>正常終了(上位・下位共通)</summary>
        public const int RAD_NORMAL_ALL = 5000;
        /// <summary>正常終了の分類(機種共通)</summary>
        public const int DLL_RET_COMMON = 5000;
        /// <summary>正常終了の分類</summary>
        public const int NormalCode = 5000;

        /// <summary>設定ファイル処理の分類</summary>
        public enum RG_SETTING_ERR { RG_SETTING_ERR_UPLOAD_SETDATAGET = 5005 }
        /// <summary>設定ファイル処理の詳細</summary>
        public enum RAD_SETTING_ERR { RAD_SETTING_ERR_NONE_SD = 5001, RAD_SETTING_ERR_UNKNOWN = 5002 }
        /// <summary>シーン/ログファイル取得の分類</summary>
        public enum RG_SCENE_ERR { RG_SCENE_ERR_DL = 5006 }
        /// <summary>シーン/ログファイル取得の詳細</summary>
        public enum RAD_SCENE_ERR { RAD_SCENE_ERR_UNKNOWN = 5002 }
        /// <summary>正常終了の詳細</summary>
        public enum DLL_SUCCESS_DETAIL { DLL_SUCCESS = 5000 }
        /// <summary>処理呼出しの分類</summary>
        public enum EN_DLL_CALL { CALL = 5000, GET_SETDATA1 = 7016 }
        /// <summary>処理呼出しの詳細</summary>
        public enum EN_DLL_RET { OK = 5000, INTERNAL_ERROR = 5002 }
        /// <summary>機種番号(独自定義の機種)</summary>
        public enum EN_MODEL_ID { TW310 = 310 }
        /// <summary>エラーランク(分類)</summary>
        public enum eErrorRank { ERANK_SUCCESS = 5000, ERANK_INHIBIT = 5005, ERANK_NONINHIBIT = 5006, ERANK_ALERT = 5010 }
        /// <summary>エラーランクの詳細</summary>
        public enum eErrDetail { SUCCESS = 5000, INVALID_FILE = 5034, OTHERS = 5002, UNUSABLE = 3015 }
        /// <summary>コマンド分類</summary>
        public enum AC_COMMAND_CODE { AC_CMD_NOP = 5000 }
        /// <summary>コマンド結果</summary>
        public enum AC_RETURN_VALUE_DLL { AC_NOP_ERR_SUCCESS = 5000 }
        /// <summary>HTTPステータス</summary>
        public enum HttpState { HttpConflict = 409 }

        /// <summary>処理結果の分類</summary>
        public static class RetTypes
        {
            public const int RET_OK = 5000;
            public const int RET_ERR_CONNECT_CTRL = 5006;
            public const int RET_ERR_NO_FILE_FOLDER = 5006;
            public const int RET_ERR_SD_CARD_CHG_CTRL = 5006;
            public const int RET_ERR_SNAPSHOT = 7007;
        }
        /// <summary>正常終了の詳細</summary>
        public static class RetDetail { public const int OK = 5000; }
        /// <summary>ファイルアクセス異常の詳細</summary>
        public static class RetDetailFileAccess { public const int NG_NO_DIRECTORY = 5001; }
        /// <summary>機器接続異常の詳細</summary>
        public static class RetDetailDeviceConnect { public const int NG_EXCEPTION = 5002; }
        /// <summary>SDカード設定バックアップ異常の詳細</summary>
        public static class RetDetailSDCardChange { public const int NG_EXCEPTION = 5002; }
        /// <summary>スナップショット異常の詳細</summary>
        public static class RetDetailSnapshot { public const int NG_EXCEPTION = 5002; }

        /// <summary>処理区分(分類)</summary>
        public static class ApplicationName
        {
            public const int ASNP_MODE = 5000;
            public const int STC_MODE = 5005;
            public const int FTP_MODE = 7021;
            public const int FTPD_MODE = 5006;
        }
        /// <summary>処理区分の詳細</summary>
        public static class DetailCode
        {
            public const int SUCCESS = 5000;
            public const int ILLEGAL_ARGUMENT = 5001;
            public const int INTERNAL_PRG_ERROR = 5002;
            public const int ILLEGAL_CAM_INFO = 5003;
            public const int NOT_SUPPORTED = 3015;
        }

        /// <summary>
        /// UploadCam(アップロード除外チェック)の添字: true の項目は設定アップロード後の書き戻しから外す。
        /// </summary>
        public enum UploadCamParam
        {
            /// <summary>カメラタイトル</summary>
            CAMTITLE = 0,
            /// <summary>H.264/MPEG マルチキャスト配信設定</summary>
            H264ST = 1,
            /// <summary>レコーダの最小設定(nsb)の書き込み: true なら設定再読込で再起動しない</summary>
            MINIMUM_SETTING_CD = 2,
        }
        #endregion

        #region 機種別に上書きされる処理(既定値)
        /// <summary>
        /// 設定ファイルをダウンロードする。この機器種別では未対応。
        /// </summary>
        public virtual int DownloadProperty(IPAddress iPAddr, int httpPortNo, int ftpPortNo, string userName, string password,
                                            string rootSavePath, string modelName, ref string fileName, ref StGetInfo getInfo, bool bHttps, int httpsPortNo)
        {
            // The default pairs the download category 5006 with detail 3015, the same value as
            // DetailCode.NOT_SUPPORTED, so a device class that does not override this reports "not
            // supported" rather than a connection or file error.
            return MakeDllRetCode(5006, 3015);
        }

        /// <summary>
        /// 設定ファイルをHTTPでダウンロードする。
        /// </summary>
        public virtual int DownloadProperty(IPAddress iPAddr, int httpPortNo, int ftpPortNo, string userName, string password,
                                            string rootSavePath, string modelName, ref string fileName, ref StGetInfo getInfo)
        {
            // Forwards with bHttps false and httpsPortNo 0, so a device class that overrides only
            // the eleven-argument version also serves callers of this shorter one.
            return DownloadProperty(iPAddr, httpPortNo, ftpPortNo, userName, password, rootSavePath, modelName, ref fileName, ref getInfo, false, 0);
        }

        /// <summary>
        /// シーンファイルをダウンロードする。この機器種別では未対応。
        /// </summary>
        public virtual int DownloadSceneProperty(IPAddress iPAddr, int httpPortNo, int ftpPortNo, string userName, string password,
                                                 string rootSavePath, string modelName, ref string fileName, ref StGetInfo getInfo, bool bHttps, int httpsPortNo)
        {
            // Same not-supported pair as the settings download: category 5006, detail 3015.
            return MakeDllRetCode(5006, 3015);
        }

        /// <summary>
        /// 設定ファイルをアップロードする。この機器種別では未対応。
        /// </summary>
        public virtual int UploadProperty(IPAddress ipAddr, int httpPortNo, int ftpPortNo, string userName, string password,
                                          string uploadFileName, string modelName, ref StGetInfo getInfo, bool bHttps)
        {
            // Upload defaults use category 5005, the value of RG_SETTING_ERR_UPLOAD_SETDATAGET,
            // again with detail 3015.
            return MakeDllRetCode(5005, 3015);
        }

        /// <summary>
        /// 設定ファイルをアップロードする(アップロードスレッドの機種別の呼び分け): S2 機種のカメラは UploadPropertyS2、それ以外は UploadProperty。
        /// </summary>
        internal int UploadPropertyByModel(IPAddress ipAddr, int httpPortNo, int ftpPortNo, string userName, string password,
                                           string uploadFileName, string modelName, ref StGetInfo getInfo, bool bHttps)
        {
            // getInfo must be non-null here, because its name and altname are read to turn the
            // device's reported names into a camera model number.
            if (DeviceInfoBasic.IsModelUniphierS2((SystemAdmin.ModelCamera)DeviceInfoBasic.ChangeModelNo(SystemAdmin.eSaDeviceKinds.Camera, getInfo.name, getInfo.altname)))
            {
                // The S2 branch takes neither ftpPortNo nor getInfo, so getInfo comes back
                // unchanged on this path.
                return UploadPropertyS2(ipAddr, httpPortNo, userName, password, uploadFileName, modelName, bHttps);
            }
            // Every other camera goes to the virtual UploadProperty, which returns the 5005/3015
            // not-supported pair unless the device class overrides it.
            return UploadProperty(ipAddr, httpPortNo, ftpPortNo, userName, password, uploadFileName, modelName, ref getInfo, bHttps);
        }

        /// <summary>
        /// 言語ファイルをアップロードする。この機器種別では未対応。
        /// </summary>
        public virtual int UploadPropertyLanguage(IPAddress ipAddr, int httpPortNo, int ftpPortNo, string userName, string password,
                                                  string uploadFileName, string modelName, ref StGetInfo getInfo, bool bHttps)
        {
            return MakeDllRetCode(5005, 3015);
        }

        /// <summary>
        /// カメラのファームウェアを更新する。この機器種別では未対応。
        /// </summary>
        public virtual int UpdateFirmware(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, string strCurFirmVer,
                                          string strFirmDataFile, string strBinDataFile, string modelName, bool bHttps, bool bAuth)
        {
            return MakeDllRetCode(5005, 3015);
        }

        /// <summary>
        /// スナップショット画像を取得して保存する。この機器種別では未対応。
        /// </summary>
        public virtual int GetSnapshotCameraImage(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword,
                                                  string rootSavePath, ref StGetInfo getInfo, bool bHttps)
        {
            // Category 7007 matches RetTypes.RET_ERR_SNAPSHOT, and the detail is again 3015.
            return MakeDllRetCode(7007, 3015);
        }

        /// <summary>
        /// AI用パラメータを受け取る。AI設定を持たない機器は何も保持しない。
        /// </summary>
        public virtual void AISetProperty(AIPropertyData aiPropData)
        {
        }

        /// <summary>
        /// AI設定画像更新結果。AI設定を持たない機器は空文字。
        /// </summary>
        public virtual string GetAISetResult()
        {
            // Returns string.Empty rather than null, so callers can use the result without a null
            // check.
            return string.Empty;
        }

        /// <summary>
        /// CGIファイル名の定義テーブルを作成する(機種別クラスが項目を追加する)。
        /// </summary>
        protected virtual void CreateCgiNameTable()
        {
            // Each call assigns a new empty dictionary, so calling it again discards any entries a
            // device class added before.
            m_CgiNameTable = new System.Collections.Generic.Dictionary<int, string>();
        }

        /// <summary>
        /// パラメータ名の定義テーブルを作成する。機器共通のテーブルはなく、CGIを生成する機種別クラスが作成する。
        /// </summary>
        protected virtual void CreateCgiParameterNameTable()
        {
        }
        #endregion

        /// <summary>
        /// 設定シートの送信テーブル(CgiSendTable)をカメラへ送信する。
        /// CgiCreate の指定があれば、送信前に設定値から送信テーブルを作成する。
        /// 送信後、camera.SaveFilePath の指定があれば設定データを読み戻し(RefreshSetdata)、そのファイルに保存する。
        /// 送信後は機器情報を取り直して getInfo に返す(取れなければ元のまま)。
        /// </summary>
        /// <param name="camera">送信する設定(ログインは eProp_UserId / eProp_Password)</param>
        /// <param name="cgiCreate">送信テーブルの作成(null:作成済みのテーブルを送る)</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public virtual int UploadPropertySendCameraCGI(IPAddress ipAddr, int httpPortNo, int ftpPortNo, DevSettingData camera,
                                                       CgiCreate cgiCreate, ref StGetInfo getInfo, bool bHttps)
        {
            int ret;
            try
            {
                // Both start as empty strings, so if GetItemValue leaves them untouched, the
                // string casts below still succeed. A non-string value would make a cast throw,
                // and the general catch would return 25001/25002.
                object user = string.Empty;
                object pass = string.Empty;
                camera.GetItemValue(DevSettingData.DeviceProperty.eProp_UserId, ref user);
                camera.GetItemValue(DevSettingData.DeviceProperty.eProp_Password, ref pass);
                ProtocolHttp http = CreateHttpCtrl(ipAddr, httpPortNo, (string)user, (string)pass, bHttps);
                // The timeouts are set before any request, so they apply to every CGI that
                // ExecCGIs sends.
                http.TimeoutSend = HttpSendTimeout;
                http.TimeoutRecv = HttpRecvTimeout;
                // With no cgiCreate, camera.CgiSendTable must already hold the table to send,
                // because nothing else fills it here.
                if (null != cgiCreate)
                {
                    cgiCreate.CreateCgiSendTable(camera);
                }
                AcSettingCtrl.AcSettingCtrl settingCtrl = new AcSettingCtrl.AcSettingCtrl();
                ret = settingCtrl.ExecCGIs(camera.HttpMethodsType, http, camera.CgiSendTable, bHttps);
                List<int> errors = null;
                // The per-CGI error list is fetched and stored on the camera even when ret is a
                // success, so a caller can still see which individual CGIs failed.
                settingCtrl.GetSendErrorCGI(ref errors);
                camera.CgiSendError = errors;
                if (!IsSuccess(ret))
                {
                    // Only this failure path marks ApplySettingResult as error. Exceptions caught
                    // further down leave that item as it was.
                    camera.SetItemValue(DevSettingData.DeviceProperty.ApplySettingResult, DevSettingData.eState.error);
                    // Keeps the detail half of ret under the new category 25001. For example, an
                    // ExecCGIs result whose detail is 3026 comes back as MakeDllRetCode(25001,
                    // 3026) through the AdminConsoleException catch.
                    throw new AdminConsoleException(MakeDllRetCode(25001, GetDllErrDetail(ret)));
                }
                if (!string.IsNullOrEmpty(camera.SaveFilePath))
                {
                    // RefreshSetdata is called without a user, password or port. These instance
                    // fields are overwritten with the sheet's values just before it and stay set
                    // after this method returns.
                    m_strAdminUserName = (string)user;
                    m_strAdminPassword = (string)pass;
                    m_nHttpPortNo = httpPortNo;
                    ret = RefreshSetdata(ipAddr, camera, bHttps);
                    if (!IsSuccess(ret))
                    {
                        // The RefreshSetdata code is thrown unchanged, not recategorised under
                        // 25001 as the send failure is.
                        throw new AdminConsoleException(ret);
                    }
                    // Overwrites any existing file. A null Setdata still produces a file, just an
                    // empty one.
                    File.WriteAllText(camera.SaveFilePath, camera.Setdata ?? string.Empty);
                }
                StGetInfo info = null;
                // A failed GetInfo does not fail the upload; getInfo then keeps the value the
                // caller passed in.
                if (IsSuccess(GetInfo(ipAddr, httpPortNo, (string)user, (string)pass, string.Empty, ref info, bHttps)))
                {
                    getInfo = info;
                }
                // Reached only when sending and the optional read-back both succeeded.
                ret = MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException ex)
            {
                WriteAppLog(ex);
                // Returns the code carried by the exception, such as the 25001 code built above or
                // the RefreshSetdata code.
                ret = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                // Any other exception, for example a failed cast or a file write error, collapses
                // into the fixed pair 25001/25002.
                ret = MakeDllRetCode(25001, 25002);
            }
            return ret;
        }

        #region ログ/スナップショット/設定ダウンロード(静的)
        /// <summary>
        /// テキストをファイルに書き出す(nAppend=0:上書き、それ以外:追記)。
        /// </summary>
        public static void DownloadEncLogfile(string filePath, string text, int nAppend)
        {
            // Only zero overwrites. Any other value, negative ones included, appends.
            if (0 == nAppend)
            {
                // Encoding.UTF8 writes a byte order mark when it starts a file. An append to a
                // non-empty file adds none.
                File.WriteAllText(filePath, text, Encoding.UTF8);
            }
            else
            {
                File.AppendAllText(filePath, text, Encoding.UTF8);
            }
        }

        /// <summary>
        /// 機種・バージョンに合った制御クラスを作成する(機種で見つからなければバージョンで探す)。
        /// </summary>
        private static int CreateInstanceByModel(int deviceType, int modelNo, string version, ref DeviceCtrl ctrl)
        {
            // The first lookup uses the model number alone.
            int ret = CreateInstance((SystemAdmin.eSaDeviceKinds)deviceType, modelNo, ref ctrl);
            if (!IsSuccess(ret))
            {
                // The version lookup runs only when the model lookup fails, and its result
                // replaces the first one, so the first error code is never returned.
                ret = CreateInstance((SystemAdmin.eSaDeviceKinds)deviceType, modelNo, FindVersion.IsMatchOrLater, version, ref ctrl);
            }
            return ret;
        }

        /// <summary>
        /// 設定ファイルをダウンロードする(機器情報取得、制御クラス作成、シリアル番号取得、AI情報設定の後に機種別処理)。
        /// </summary>
        /// <param name="getInfo">[O] 取得した機器情報(シリアル番号を含む)</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public static int DownloadProperty(IPAddress iPAddr, int httpPortNo, int ftpPortNo, string userName, string password, string savePath,
                                           string modelName, bool bHttps, int deviceType, int modelNo, out StGetInfo getInfo,
                                           AIPropertyData aiPropertyData, int httpsPortNo)
        {
            DeviceCtrl iptr = null;
            getInfo = null;
            // Unlike the snapshot path, the model name is passed to GetInfo here.
            int ret = GetInfo(iPAddr, httpPortNo, userName, password, modelName, ref getInfo, bHttps);
            if (!IsSuccess(ret))
            {
                return ret;
            }
            // getInfo.ver is read straight after a successful GetInfo, so success must leave
            // getInfo non-null.
            ret = CreateInstanceByModel(deviceType, modelNo, getInfo.ver, ref iptr);
            if (!IsSuccess(ret))
            {
                return ret;
            }
            // As in DownloadLog, only an authentication failure (3026) of the serial query stops here.
            ret = GetSerialNo((SystemAdmin.eSaDeviceKinds)deviceType, modelNo, getInfo.ver, iPAddr, httpPortNo, userName, password, ref getInfo.serialNo, bHttps);
            // When the serial query fails with any other detail, execution goes on and ret is
            // overwritten at the final call, so that failure never reaches the caller.
            if (!IsSuccess(ret) && 3026 == GetDllErrDetail(ret))
            {
                return ret;
            }
            // 制御クラスを作るとフェールオーバ状態は未取得(-1)に戻るので、NX 録画装置は設定ファイル名を決める前に読み直す
            AcRecCtrl.RecCtrl rec = iptr as AcRecCtrl.RecCtrl;
            if (null != rec && DeviceInfoBasic.IsModelRecorderNx((SystemAdmin.ModelRecorder)modelNo))
            {
                int failOverState = -1;
                // The return value is ignored. If the call does not set failOverState, -1 is
                // stored.
                rec.FailOverStateGet(iPAddr, httpPortNo, userName, password, bHttps, ref failOverState);
                // DeviceCtrlFailOverState is assigned from a static method without an instance, so
                // it is a static member shared by every DeviceCtrl, not only by rec.
                DeviceCtrlFailOverState = failOverState;
            }
            // The AI parameters are handed over before the download so that an overriding
            // DownloadProperty can use them. The defaults just ignore them.
            iptr.AISetProperty(aiPropertyData);
            string fileName = string.Empty;
            // fileName is filled by reference but then dropped, so this static entry point returns
            // only the code and getInfo.
            return iptr.DownloadProperty(iPAddr, httpPortNo, ftpPortNo, userName, password, savePath, modelName, ref fileName, ref getInfo, bHttps, httpsPortNo);
        }

        /// <summary>
        /// スナップショット画像を取得してフォルダに保存する。
        /// </summary>
        /// <param name="getInfo">[O] 取得した機器情報</param>
        /// <param name="encryptState">[O] 取得後の暗号化許可状態</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public static int GetSnapshotCameraImage(IPAddress iPAddr, int httpPortNo, string userName, string password, string savePath, bool bHttps,
                                                 int deviceType, int modelNo, out StGetInfo getInfo, out int encryptState)
        {
            DeviceCtrl iptr = null;
            getInfo = null;
            encryptState = 0;
            // No model name is passed to GetInfo on this path, unlike DownloadProperty.
            int ret = GetInfo(iPAddr, httpPortNo, userName, password, string.Empty, ref getInfo, bHttps);
            if (!IsSuccess(ret))
            {
                return ret;
            }
            // The same model-then-version lookup as the settings download, using the version just
            // read from the device.
            ret = CreateInstanceByModel(deviceType, modelNo, getInfo.ver, ref iptr);
            if (!IsSuccess(ret))
            {
                return ret;
            }
            ret = iptr.GetSnapshotCameraImage(iPAddr, httpPortNo, userName, password, savePath, ref getInfo, bHttps);
            // EncryptState is read whatever ret is, so on failure the caller gets whatever value
            // the instance holds at that point.
            encryptState = iptr.EncryptState;
            // The code comes straight from the device class, so a class that does not override
            // returns 7007 with detail 3015.
            return ret;
        }
        #endregion
    }
}
