/*
 * Implements camera control for one camera model by subclassing CamCtrlSC384v42 and replacing a
 * few steps: the model number, setup and scene download, the PT-range lookup, a single-block
 * settings read, and a property upload. UploadProperty checks a local .pcs file and splits it into
 * system-config, setdata and cam&evr parts. It then pushes those parts to the camera over HTTP and
 * FTP in a fixed order, and finally restores the camera's earlier sync settings. CamEvrAddrSizeSet
 * must fill the static tables before CamEvrAddrSizeGet is asked for ID 140, because that ID reads
 * this model's own PT-range table. GetCamEvr reads the ID held in m_GetCamEvrProcCnt, fetches that
 * one block through the cam_evr CGI, and clears m_GetCamEvrProcFlg once the ID reaches 141. The
 * credentials and ports that UploadProperty stores in instance fields are the ones GetCamEvr
 * reads.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Web.Script.Serialization;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Ionic.Zip;

using System.Globalization;
using System.Text;
using System.Xml.Serialization;
using Ionic.Zlib;
using System.Security.Cryptography;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// SC382用カメラビジネスロジック
    /// </summary>
    public class CamCtrlSC382 : CamCtrlSC384v42
    {

        #region インスタンスフィールド

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CamCtrlSC382()
        {
        }

        #endregion

        #region パブリックメソッド
        /// <summary>
        /// モデル番号を取得する
        /// </summary>
        public override int ModelNo
        {
            // Overrides the inherited value so this class reports its own model number.
            get
            {
                return 178;
            }
        }

        /// <summary>
        /// カメラからCamConfファイルを取得してファイル保存
        /// </summary>
        /// <param name="ipAddr"></param>
        /// <param name="strWinSavePath"></param>
        /// <param name="strWinSaveFileName"></param>
        /// <param name="bHttps"></param>
        /// <returns></returns>
        public override int DownloadSetupFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bHttps)
        {
            // Refills the static tables first, so any lookup of ID 140 during the download finds
            // this model's PT-range row.
            this.CamEvrAddrSizeSet();
            // The fourth argument is always false here, and bHttps is passed through unchanged.
            return this.DownloadSetupFile_Multi(ipAddr, strWinSavePath, strWinSaveFileName, false, bHttps);
        }

        /// <summary>
        /// SD上のSceneファイルを取得してファイル保存
        /// </summary>
        /// <param name="ipAddr"></param>
        /// <param name="strWinSavePath"></param>
        /// <param name="strWinSaveFileName"></param>
        /// <param name="bHttps"></param>
        /// <returns></returns>
        public override int DownloadSceneFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bHttps)
        {
            //SCENEファイルはSDメモリカードに存在する為、ダウンロードすることはできない
            int errCode = DeviceCtrl.MakeDllRetCode(5006, 3015);
            // Returns an error built from 5006 and 3015 without contacting the camera, so the
            // address and save path are ignored.
            return errCode;
        }
 
        /// <summary>
        /// カメラにPropertyを設定
        /// </summary>
        /// <param name="ipAddr"></param>
        /// <param name="httpPortNo"></param>
        /// <param name="ftpPortNo"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="uploadFileName"></param>
        /// <param name="modelName"></param>
        /// <param name="getInfo"></param>
        /// <param name="bHttps"></param>
        /// <returns></returns>
        public override int UploadProperty(IPAddress ipAddr, int httpPortNo, int ftpPortNo, string userName, string password, string uploadFileName, string modelName, ref DeviceCtrl.StGetInfo getInfo, bool bHttps)
        {
            // Each failure path sets errCode before throwing, in a catch, or on the direct return
            // after GetSetdata, so the value returned at the end is always assigned.
            int errCode;
            byte[] pirBytes = null;
            string fileModelName = string.Empty;
            byte[] systemcfg = null;
            string setdata = string.Empty;
            int getCamEvrProcCnt = 0;
            string[] updReqMode = null;
            string[] updReqAdd = null;
            string[] updReqSize = null;
            string[] sysIsIp = null;
            // Set only when this method itself enabled the FTP server. The finally block uses it
            // to switch the server back to mode 0 if a later step fails.
            bool bFtpSwitchedOn = false;
            try
            {
                if (null == ipAddr)
                {
                    throw new System.ArgumentNullException("ipAddr");
                }
                // GetCamEvr builds its ProtocolHttp from these fields, so they must be set before
                // any camera call below.
                m_strAdminUserName = userName;
                m_strAdminPassword = password;
                m_nFtpPortNo = ftpPortNo;
                m_nHttpPortNo = httpPortNo;

                string camVer = getInfo.ver;
                string modelType;
                string pirVersion = string.Empty;

                // The check ignores case: "X.PCS" passes, while "X.dat" or a name with no
                // extension fails with 5005/5034.
                modelType = Path.GetExtension(uploadFileName);
                if (string.Compare(modelType, ".pcs", true, CultureInfo.CurrentCulture) != 0)
                {
                    errCode = DeviceCtrl.MakeDllRetCode(5005, 5034);
                    throw new AdminConsoleException(errCode);
                }

                // A missing file goes to the final else and fails with 5005/3019 before any
                // network traffic.
                if (File.Exists(uploadFileName) == true)
                {
                    pirBytes = File.ReadAllBytes(uploadFileName);
                    if (null == pirBytes)
                    {
                        errCode = DeviceCtrl.MakeDllRetCode(5005, 5034);
                        throw new AdminConsoleException(errCode);
                    }
                    
                    // UTF8のstringを得る
                    Encoding enc = Encoding.UTF8;

                    // The first two bytes must decode to "CS". A file shorter than two bytes makes
                    // GetString throw, and the general catch turns that into 5005/5002.
                    fileModelName = enc.GetString(pirBytes, 0, 2);
                    if (true == (string.IsNullOrEmpty(fileModelName)))
                    {
                        errCode = DeviceCtrl.MakeDllRetCode(7022, 5034);
                        throw new AdminConsoleException(errCode);
                    }

                    if (fileModelName != "CS")
                    {
                        errCode = DeviceCtrl.MakeDllRetCode(7022, 5034);
                        throw new AdminConsoleException(errCode);
                    }

                    int MajorVersion = 0;
                    int MinorVersion = 0;

                    // Bytes 2 and 3 hold the major and minor version. A file shorter than four
                    // bytes throws here and also maps to 5005/5002.
                    byte byMajorVersion = pirBytes[2];
                    if (false == System.Int32.TryParse(byMajorVersion.ToString(), out MajorVersion))
                    {
                        errCode = DeviceCtrl.MakeDllRetCode(7022, 5034);
                        throw new AdminConsoleException(errCode);
                    }
                    byte byMinorVersion = pirBytes[3];
                    if (false == System.Int32.TryParse(byMinorVersion.ToString(), out MinorVersion))
                    {
                        errCode = DeviceCtrl.MakeDllRetCode(7022, 5034);
                        throw new AdminConsoleException(errCode);
                    }
                    // Combined as major*16+minor. Major 0 and minor 3 gives 3, which is accepted.
                    // Major 1 and minor 0 gives 16, which falls outside 1..3 and is rejected with
                    // 7022/5034.
                    pirVersion = (MajorVersion * 16 + MinorVersion).ToString();

                    // PIRをファイルVersionの場合
                    if ((int.Parse(pirVersion) >= 1) && (int.Parse(pirVersion) <= 3))
                    {
                        //failsafe部分取得
                        errCode = this.GetSystemcfgFromPCSFile(ref pirBytes, ref systemcfg, int.Parse(pirVersion));
                        // Each of the three extractions uses the same version to find its part.
                        // All three finish before the camera is contacted, so a malformed file
                        // fails without changing any camera setting.
                        if (DeviceCtrl.IsSuccess(errCode) == false)
                        {
                            throw new AdminConsoleException(errCode);
                        }

                        //setdata部分取得
                        errCode = this.GetSetdataFromPCSFile(ref pirBytes, ref setdata, int.Parse(pirVersion));
                        if (DeviceCtrl.IsSuccess(errCode) == false)
                        {
                            throw new AdminConsoleException(errCode);
                        }

                        //CamEvrリスト取得
                        errCode = this.GetCamEvrFromPCSFile(ref pirBytes, ref getCamEvrProcCnt, ref updReqMode, ref updReqAdd, ref updReqSize, int.Parse(pirVersion));
                        if (DeviceCtrl.IsSuccess(errCode) == false)
                        {
                            throw new AdminConsoleException(errCode);
                        }

                        // The camera's current setdata is read before anything is uploaded, so
                        // UploadSetdata3 can later restore the sync settings from it. A failure
                        // here returns the code directly, still before any change to the camera.
                        byte[] oldSetdata = null;
                        errCode = this.GetSetdata(ipAddr, ref oldSetdata, bHttps);
                        if (DeviceCtrl.IsSuccess(errCode) == false)
                        {
                            return (errCode);
                        }

                        //FTP禁止チェック
                        CamNetworkInfo stGetFTPinfo = null;
                        // stGetFTPinfo is filled here and later passed to UploadFTPInfo and
                        // UploadSetdata3. The following check reads CanAccessFtp from it.
                        errCode = this.CheckedFTPpermission(ipAddr, ref stGetFTPinfo, bHttps);
                        if (DeviceCtrl.IsSuccess(errCode) == false)
                        {
                            throw new AdminConsoleException(errCode);
                        }

                        //FTP禁止状態ならば設定変更
                        if (false == stGetFTPinfo.CanAccessFtp)
                        {
                            // The flag is raised before the call, so even a failing SetFTPserver
                            // is followed by the finally block switching the server back to 0.
                            bFtpSwitchedOn = true;
                            errCode = this.SetFTPserver(ipAddr, 1, bHttps);
                            if (DeviceCtrl.IsSuccess(errCode) == false)
                            {
                                throw new AdminConsoleException(errCode);
                            }
                        }

                        //cam&evrデータをupload
                        errCode = this.UploadCamEvr2(ipAddr, ref getCamEvrProcCnt, ref updReqMode, ref updReqAdd, ref updReqSize, bHttps);
                        // The same counter and request arrays are passed by ref here and again to
                        // UploadCamEvr after the setdata upload, so the second call receives them
                        // as this call leaves them.
                        if (DeviceCtrl.IsSuccess(errCode) == false)
                        {
                            throw new AdminConsoleException(errCode);
                        }

                        //setdata部分を4段階でUpload
                        errCode = this.UploadSetdata1(ipAddr, setdata, bHttps);
                        if (DeviceCtrl.IsSuccess(errCode) == false)
                        {
                            throw new AdminConsoleException(errCode);
                        }

                        //VMDのUpload
                        errCode = this.UploadCamEvr(ipAddr, ref getCamEvrProcCnt, ref updReqMode, ref updReqAdd, ref updReqSize, bHttps);
                        if (DeviceCtrl.IsSuccess(errCode) == false)
                        {
                            throw new AdminConsoleException(errCode);
                        }

                        //FTPinfoを保存
                        this.SetFTPInfo();

                        //SDから.bin削除、failsafe上書き
                        errCode = this.UploadFTPInfo(ipAddr, systemcfg, sysIsIp, stGetFTPinfo, bHttps);
                        // Receives the system-config part taken from the file and the FTP state
                        // captured before the upload.
                        if (DeviceCtrl.IsSuccess(errCode) == false)
                        {
                            throw new AdminConsoleException(errCode);
                        }

                        //upload後のサーバタイプをコンソールに反映させるため
                        int sIndex = 0;
                        int eIndex = 0;
                        // The value starts six characters after the match, one past the comma, and
                        // ends two characters before the next newline. With the match at index 10
                        // and the newline at 20, Substring takes indices 16 and 17. If that text
                        // is not an integer, the server type is left unchanged.
                        sIndex = setdata.IndexOf("FTPS,", 0);
                        if (sIndex >= 0)
                        {
                            string strServerType;
                            int nServerType;
                            sIndex = sIndex + 6;
                            eIndex = setdata.IndexOf("\n", sIndex) - 2;

                            strServerType = setdata.Substring(sIndex, eIndex - sIndex);
                            nServerType = -1;
                            if (true == int.TryParse(strServerType, out nServerType))
                            {
                                // Applies the server type found in the uploaded setdata, so the
                                // console's view matches the camera after the upload.
                                errCode = this.SetFTPserver(ipAddr, nServerType, bHttps);
                                if (DeviceCtrl.IsSuccess(errCode) == false)
                                {
                                    throw new AdminConsoleException(errCode);
                                }
                            }
                        }

                        //同期設定復旧
                        string strOldSetdata = string.Empty;
                        // The wait value of 1 is handed to UploadSetdata3.
                        long lWaitmSec = 1;

                        //古い設定内容値を文字列に変換
                        strOldSetdata = System.Text.Encoding.UTF8.GetString(oldSetdata);
                        // Clearing the flag here means a failure while restoring sync settings no
                        // longer makes the finally block switch to FTP mode 0. The server type
                        // just applied therefore stays in place.
                        bFtpSwitchedOn = false;

                        //upload前の同期設定に戻す
                        errCode = this.UploadSetdata3(ipAddr, strOldSetdata, stGetFTPinfo, lWaitmSec, bHttps);
                        if (DeviceCtrl.IsSuccess(errCode) == false)
                        {
                            throw new AdminConsoleException(errCode);
                        }

                        // The success code 5000/5000 is set only after every step above has
                        // succeeded.
                        errCode = DeviceCtrl.MakeDllRetCode(5000, 5000);

                    }
                    else
                    {
                        errCode = DeviceCtrl.MakeDllRetCode(7022, 5034);
                        throw new AdminConsoleException(errCode);
                    }
                }
                else
                {
                    errCode = DeviceCtrl.MakeDllRetCode(5005, 3019);
                    throw new AdminConsoleException(errCode);
                }
          
            }
            catch (AdminConsoleException ex)
            {
                Debug.WriteLine(ex.ToString());
                // Exceptions thrown by the steps above already carry their specific code, which is
                // returned unchanged.
                errCode = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                // IO例外やその他例外
                Debug.WriteLine(ex.ToString());
                // Any other exception, such as a short file or a file I/O error, becomes
                // 5005/5002.
                errCode = DeviceCtrl.MakeDllRetCode(5005, 5002);
            }
            finally
            {
                //途中で失敗した場合はFTPサーバー使用しない設定に戻す
                if (bFtpSwitchedOn)
                {
                    // The result is ignored, so a failure to switch back does not replace the
                    // error already in errCode.
                    this.SetFTPserver(ipAddr, 0, bHttps);
                }
            }

            return errCode;
        }

        #endregion

        #region スタティックフィールド（SC382で使用可能な全てのアドレス・サイズ定義配列）

        /// <summary>
        /// Holds rows of {address, size, third value}, of which CamEvrAddrSizeGet reads only the
        /// first two. Being static, it is shared by all instances, and each CamEvrAddrSizeSet call
        /// replaces it.
        /// </summary>
        protected static int[,] CAM_PTRANGE_382_DAT;
        #endregion

        #region ファンクション定義
        /// <summary>
        /// Each FUNCTION_ name pairs with a CGI parameter and path below. Focus distance goes to
        /// set_camfunc with focus_distance, and upside-down goes to set_basic with upsidedown.
        /// </summary>
        protected static String FUNCTION_FOCUSDISTANCE = "FOCUSDISTANCE";
      
        protected static String FUNCTION_UPSIDEDOWN = "UPSIDEDOWN";

        protected static String CGI_PARAM_FUNCTION_FOCUSDISTANCE = "focus_distance";
        protected static String CGI_PARAM_FUNCTION_UPSIDEDOWN = "upsidedown";

        protected static String CGI_FUNCTION_FOCUSDISTANCE = "/cgi-bin/set_camfunc";
        protected static String CGI_FUNCTION_UPSIDEDOWN = "/cgi-bin/set_basic";



        /// <summary>
        /// 取得するアドレス・サイズ定義配列を初期化する（webmenu98.jsより）
        /// </summary>
        protected override void CamEvrAddrSizeSet()
        {
            // The base tables for IDs 0 to 139 are filled first. This model then adds its one-row
            // PT-range table, used for ID 140.
            base.CamEvrAddrSizeSet();
            // One row with address 0x2058, size 0x0011 (17 bytes) and a third value of 0.
            CAM_PTRANGE_382_DAT = new int[1, 3] { { 0x2058, 0x0011, 0x0000 } };

        }
        #endregion

        #region 個別アドレス・サイズ取得

        /// <summary>
        /// カメラ部の設定アドレスとデータサイズを取得する(webmenusub.jsより作成）
        /// </summary>
        /// <param name="GetCamEvrProcCnt">取得する設定ＩＤ</param>
        /// <param name="Addr">取得した設定アドレス</param>
        /// <param name="Size">取得したデータサイズ</param>
        /// <returns>ステータス（true:OK false:NG)</returns>
        protected override bool CamEvrAddrSizeGet(int GetCamEvrProcCnt, ref string Addr, ref string Size)
        {
            //通常設定値
            if (GetCamEvrProcCnt < 64)
            {
                // IDs map to tables by range. IDs 0 to 63 index the general table directly, 64 to
                // 127 the VMD table minus 64, 128 to 137 privacy minus 128, 138 preset, 139 auto
                // patrol, and 140 this model's PT range. For example, ID 70 reads CAM_VMD_384_DAT
                // row 6. Addresses are cast to short and sizes to sbyte before formatting.
                Addr = SaCamStdafx2.__hex_box((short)CAM_EVR_384_DAT[GetCamEvrProcCnt, 0]);
                Size = SaCamStdafx2.__hex_box((sbyte)CAM_EVR_384_DAT[GetCamEvrProcCnt, 1]);
            }
            //VMD設定値
            else if (GetCamEvrProcCnt < 128)
            {
                int i = GetCamEvrProcCnt - 64;
                Addr = SaCamStdafx2.__hex_box((short)CAM_VMD_384_DAT[i, 0]);
                Size = SaCamStdafx2.__hex_box((sbyte)CAM_VMD_384_DAT[i, 1]);
            }
            //Private Zone設定値
            else if (GetCamEvrProcCnt < 138)
            {
                int i = GetCamEvrProcCnt - 128;
                Addr = SaCamStdafx2.__hex_box((short)CAM_PRIVACY_384_DAT[i, 0]);
                Size = SaCamStdafx2.__hex_box((sbyte)CAM_PRIVACY_384_DAT[i, 1]);
            }
            //プリセット
            else if (GetCamEvrProcCnt < 139)
            {
                int i = GetCamEvrProcCnt - 138;
                Addr = SaCamStdafx2.__hex_box((short)CAM_PRISET_384_DAT[i, 0]);
                Size = SaCamStdafx2.__hex_box((sbyte)CAM_PRISET_384_DAT[i, 1]);

            }
            //AutoPatrol/Tour
            else if (GetCamEvrProcCnt < 140)
            {
                int i = GetCamEvrProcCnt - 139;
                Addr = SaCamStdafx2.__hex_box((short)CAM_AUTOPAN_384_DAT[i, 0]);
                Size = SaCamStdafx2.__hex_box((sbyte)CAM_AUTOPAN_384_DAT[i, 1]);

            }
            //PT_RANGE
            else if (GetCamEvrProcCnt < 141)
            {
                int i = GetCamEvrProcCnt - 140;
                // Reads this model's table rather than a base one, so CamEvrAddrSizeSet must have
                // run first or the array is still null.
                Addr = SaCamStdafx2.__hex_box((short)CAM_PTRANGE_382_DAT[i, 0]);
                Size = SaCamStdafx2.__hex_box((sbyte)CAM_PTRANGE_382_DAT[i, 1]);
            }
            else
            {
                // IDs of 141 and above return false. GetCamEvr never asks for them, because it
                // only looks up IDs below 141.
                return false;
            }
            return true;
        }

        #endregion

        #region cam&evu関連


        //SC382機用: カメラ/録画・アラーム/再生系固有の設定を取得する処理
        protected override int GetCamEvr(IPAddress ipAddr, ref Byte[] numData, ref Byte[] addData, ref Byte[] sizeData, ref Byte[] resData, bool bHttps)
        {
            int errCode = 0;
            string logMessage;

            DateTime ne = DateTime.Now;
            try
            {
                WebResult webRet = null;
                string Addr;
                string Size;

                string strPwd;
                string strName;
                int nHttpPortNo;

                strPwd = m_strAdminPassword;
                strName = m_strAdminUserName;
                nHttpPortNo = m_nHttpPortNo;

                // The credentials and port come from the instance fields that UploadProperty
                // stores.
                ProtocolHttp proHttp = new ProtocolHttp(ipAddr, nHttpPortNo, strName, strPwd);

                if (true == bHttps)
                {
                    // Over HTTPS, the host address is also set from the IPv4 bytes.
                    proHttp.HostAddressHttps = AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes());
                }


                // The method reads this counter but does not advance it, so one call fetches
                // exactly one block.
                int nGetIdCount = m_GetCamEvrProcCnt;

                // ID 141 is one past the last entry CamEvrAddrSizeGet maps, so reaching it means
                // every block has been read.
                if (nGetIdCount < 141)
                {
                    //まだ取得してないので、CamEvrAddrSizeGet(ref Addr, ref Size);でアドレスとサイズをセット
                    m_GetCamEvrProcFlg = true;								//カメラ/録画・アラーム/再生系固有の設定データ取得フラグ
                    Addr = null;
                    Size = null;
                    if (!this.CamEvrAddrSizeGet(nGetIdCount, ref Addr, ref Size))
                    {
                        // An ID that cannot be mapped yields 7001 combined with the ID itself.
                        errCode = DeviceCtrl.MakeDllRetCode(7001, m_GetCamEvrProcCnt);
                        throw new AdminConsoleException(errCode);
                    }

                    //取得したアドレスとサイズから"/cgi-bin/cam_evr?mode=re&add=******&size=**"を作成
                    string strUri = null;
                    // For example, ID 140 asks for add and size formatted from 0x2058 and 0x11.
                    strUri = String.Format("/cgi-bin/cam_evr?mode=re&add={0}&size={1}", Addr, Size);


                    //「ｶﾒﾗ/録画...」設定有効範囲確認
                    webRet = proHttp.HttpGet(strUri, ProtocolHttp.ResponseTypes.String, bHttps);

                    //200番台ではない場合はエラー
                    if (proHttp.IsSuccess(webRet.StatusCode) == false)
                    {
                        // A non-2xx status is combined with 7001, so the caller can see the HTTP
                        // status.
                        errCode = DeviceCtrl.MakeDllRetCode(7001, webRet.StatusCode);
                        throw new AdminConsoleException(errCode);
                    }

                    //カメラからのレスポンス文字列から、cam&evrのアドレス・データサイズ・データを取得する
                    string test = string.Copy(webRet.ResponseString);
                    int idxStr = 0;
                    Encoding enc = Encoding.UTF8;

                    //アドレスを取得
                    idxStr = test.IndexOf("var sAddress", 0);
                    // "var sAddress" is 12 characters long. Skipping 4 more lands on the first
                    // value character, and the value runs up to the next double quote.
                    int start = idxStr + 12 + 4;
                    int ttt = test.IndexOf('"', start) - start;
                    string utf8 = test.Substring(start, ttt);

                    // The text is parsed as hex, so "2058" becomes 0x2058.
                    UInt16 hex_addr = UInt16.Parse(utf8, System.Globalization.NumberStyles.AllowHexSpecifier);

                    byte[] bAddr = BitConverter.GetBytes(hex_addr);

                    byte[] b = new byte[bAddr.Length];
                    byte[] hex;


                    // BitConverter gives host byte order, {0x58, 0x20} on little-endian machines.
                    // Reversing it makes addData high byte first: {0x20, 0x58}.
                    for (int j = 0; j < b.Length; j++)
                    {
                        b[j] = bAddr[bAddr.Length - j - 1];
                    }

                    hex = b;
                    addData = hex;


                    //サイズを取得
                    idxStr = test.IndexOf("var sSize", idxStr + 1);
                    // "var sSize" is 9 characters, so 11+2 skips 4 more to reach the value. Each
                    // search starts after the previous match, so the markers are found in order.
                    start = idxStr + 11 + 2;
                    int s_size = test.IndexOf('"', start) - start;

                    string size = test.Substring(start, s_size);

                    utf8 = size;
                    UInt16 hex_size = UInt16.Parse(utf8, System.Globalization.NumberStyles.AllowHexSpecifier);


                    byte[] bSize = BitConverter.GetBytes(hex_size);
                    // Unlike the address, the size bytes are stored in BitConverter's order
                    // without reversing.
                    sizeData = bSize;

                    //データを取得
                    idxStr = test.IndexOf("var sData", idxStr + 1);
                    start = idxStr + 11 + 2;
                    int s_data = test.IndexOf('"', start) - start;

                    string data = test.Substring(start, s_data);

                    //取得したデータ文字列をByte配列に変換する
                    byte[] b2 = new byte[enc.GetByteCount(data)];
                    // The data string is stored as its UTF-8 bytes, not hex-decoded. GetBytes
                    // replaces the array allocated on the line above.
                    b2 = enc.GetBytes(data);

                    resData = b2;

                    // numData always holds the count 1 as two bytes, matching the single block
                    // fetched per call.
                    UInt16 hex_GetId = UInt16.Parse("1", System.Globalization.NumberStyles.AllowHexSpecifier);

                    byte[] bGetId = BitConverter.GetBytes(hex_GetId);
                    numData = bGetId;

                    errCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
                }
                else
                {
                    // Clearing the flag tells the caller the sequence is complete, while the call
                    // still reports success.
                    m_GetCamEvrProcFlg = false;
                    errCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
                    return errCode;
                }
            }
            catch (AdminConsoleException ex)
            {
                WriteAppLog(ex);
                errCode = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                // Other failures, including parse errors in the camera's response, map to
                // 7001/5002.
                errCode = DeviceCtrl.MakeDllRetCode(7001, 5002);
            }

            finally
            {
                // 処理時間のログ追加
                if (true == DeviceCtrl.IsSuccess(errCode))
                {
                    // The finally block logs elapsed time and OK/NG for every call. This includes
                    // the completed-sequence case, because its early return still runs finally.
                    logMessage = "OK";
                }
                else
                {
                    logMessage = "NG";
                }

                TimeSpan tn = DateTime.Now - ne;
                Debug.WriteLine("【所要時間】カメラ部データ取得: " + tn.TotalSeconds.ToString() + "秒 IPv4Address:" + AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes()) + " 結果:" + logMessage);
            }
            return errCode;

        }

        #endregion
    }
}
