/*
 * Camera-control subclass that reads and writes camera settings over HTTP and FTP.
 * Setdata1ParamToUpload scans the caller's settings text for keys listed in static tables. Each
 * key is paired by index with a CGI parameter name, and the found values are grouped into POST
 * commands. UploadSetdata1 then sends those commands in order. GetSetdata_Mask reads the mask area
 * from an image_adjust response and appends it to a byte buffer under a key the upload parser
 * recognises, and GetFTPInfo fetches a config file over FTP, opening and later closing the FTP
 * port when it had to look up network info itself. The request methods and the converter each turn
 * exceptions into a code from DeviceCtrl.MakeDllRetCode and write elapsed time to debug output in
 * finally.
 */
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// SW355以降の制御クラス
    /// 
    /// </summary>
    /// <remarks>
    /// 05/03/04 モデル毎の機能差分、CGI仕様の変更差分はこのクラスに記載する<br/>
    /// 共通部については基底クラスにメソッドを記載する
    /// </remarks>
    public class CamCtrlSW355 : CamCtrlSetdata3
    {
        /// <summary>
        /// Key tables and parameter tables are parallel arrays. Entry i of a *_TBL array is the
        /// text searched for in the settings string, and entry i of the matching *_PARAM_* array is
        /// the CGI name its value is sent under. Each pair must keep the same length and order; the
        /// image-adjust pair has 18 entries each.
        /// </summary>
        protected static string[] IMAGE_ADJUST_355_TBL;
        protected static string[] IMAGE_ADJUST_PARAM_355_TBL;
        protected static string[] IMAGE_ADJUST_355_TBL2;
        protected static string[] IMAGE_ADJUST_PARAM_355_TBL2;
        /// <summary>
        /// Ten privacy keys map one-to-one onto ten privacymode parameter names. Every value found
        /// in the settings text goes out together in a single privacymode POST.
        /// </summary>
        protected static string[] PRIVACYMODE_355_TBL;
        protected static string[] PRIVACYMODE_PARAM_355_TBL;
        /// <summary>
        /// Twenty-nine motion-detection keys map one-to-one onto set_vmdarea parameter names:
        /// sixteen coordinates, four thresholds, four states, four sensitivities and one lighting
        /// entry.
        /// </summary>
        protected static string[] VMDAREA_355_TBL;
        protected static string[] VMDAREA_PARAM_355_TBL;

        /// <summary>
        /// Fills the tables once, before the class is first used. The "BW," entry keeps its comma,
        /// which stops it matching BWLEVEL or BWTIME. The converter also singles out this exact
        /// string and requires a newline before it, so it cannot match inside CLBW,.
        /// </summary>
        static CamCtrlSW355()
        {
            //画質設定関連(自由設定領域:画質調整ON設定含む)
            IMAGE_ADJUST_355_TBL = new string[]{
                                  "WHITEBAL",                 //ホワイトバランス
                                  "APERTURE",                 //垂直エンハンス
                                  "SENSITIVITY",              //スローシャッター
                                  "BLC",                      //白とび防止
                                  "ALCELC",                   //ALC/ELCレベル
                                  "WDR",                      //	逆光補正 
                                  "SHUTTER",                  //最大シャッタースピード
                                  "AGC",                      //AGCゲインUP
                                  "DNR",                      //DNR値
                                  "CHROMA",                   //色調補正レベル
                                  "PEDESTAL",                 //黒レベル補正
                                  "BW,",                     //白黒画像
                                  "BWLEVEL",                  //モード切替レベル
                                  "BWTIME",                   //モード切替時間
                                  "DARKCOMP",                 //低照度補正レベル
                                  "RVOL",                     //R GAIN
                                  "BVOL",                     //B GAIN
                                  "FACESD"                    //顔検出はっきりさ
                                  };

            //型番毎の画質設定画面パラメータ名
            IMAGE_ADJUST_PARAM_355_TBL = new string[]{
                                  "whitebalance",             //ホワイトバランス
                                  "sharpness",                //垂直エンハンス
                                  "slowshutter",              //スローシャッター
                                  "blc",                      //白とび防止
                                  "alc_elc",                  //ALC/ELCレベル
                                  "sd",                       //	逆光補正 
                                  "shutter",                  //最大シャッタースピード
                                  "agc",                      //AGCゲインUP
                                  "dnr",                      //DNR値
                                  "chroma",                   //色調補正レベル
                                  "pedestal",                 //黒レベル補正
                                  "black_white",              //白黒画像
                                  "black_white_level",        //モード切替レベル
                                  "black_white_time",         //モード切替時間
                                  "dark_revise",              //低照度補正レベル
                                  "rvol",                     //R GAIN
                                  "bvol",                     //B GAIN
                                  "sd_face"                   //顔検出はっきりさ
                                  };

            //マスク値付き
            IMAGE_ADJUST_355_TBL2 = new string[]{
                                  "CGI_IMAGE_ADJUST_MASKAREA"    //画像マスク値
                                  };
            //型番毎のマスク値付き設定画面パラメータ名
            IMAGE_ADJUST_PARAM_355_TBL2 = new string[]{
                                  "mask=set&maskarea"           //画像マスク値
                                  };

            //プライバシーゾーン設定関連
            PRIVACYMODE_355_TBL = new string[]{
                                   "PRVULX1"    //ゾーン1 左上x座標
                                   ,"PRVULY1"   //ゾーン1 左上y座標
                                   ,"PRVBRX1"   //ゾーン1 右下x座標
                                   ,"PRVBRY1"   //ゾーン1 右下y座標
                                   ,"PRVULX2"   //ゾーン2 左上x座標
                                   ,"PRVULY2"   //ゾーン2 左上y座標
                                   ,"PRVBRX2"   //ゾーン2 右下x座標
                                   ,"PRVBRY2"   //ゾーン2 右下y座標
                                   ,"PRVMODE1"    //ゾーン1 モード
                                   ,"PRVMODE2"    //ゾーン2 モード
                                  };
            // 型番毎のプライバシーモード設定画面パラメータ名
            PRIVACYMODE_PARAM_355_TBL = new string[]{
                                   "area1_ulx"    //ゾーン1 左上x座標
                                   ,"area1_uly"   //ゾーン1 左上y座標
                                   ,"area1_brx"   //ゾーン1 右下x座標
                                   ,"area1_bry"   //ゾーン1 右下y座標
                                   ,"area2_ulx"   //ゾーン2 左上x座標
                                   ,"area2_uly"   //ゾーン2 左上y座標
                                   ,"area2_brx"   //ゾーン2 右下x座標
                                   ,"area2_bry"   //ゾーン2 右下y座標
                                   ,"zone1_display"    //ゾーン1 モード
                                   ,"zone2_display"    //ゾーン2 モード
                                  };

            //動体検知設定関連
            VMDAREA_355_TBL = new string[]{  
                                          "VMDULX1"     //検知エリア1左上x座標
				                         ,"VMDULY1"     //検知エリア1左上y座標
				                         ,"VMDBRX1"     //検知エリア1右下x座標
				                         ,"VMDBRY1"     //検知エリア1右下y座標
				                         ,"VMDULX2"     //検知エリア2左上x座標
				                         ,"VMDULY2"     //検知エリア2左上y座標
				                         ,"VMDBRX2"     //検知エリア2右下x座標
				                         ,"VMDBRY2"     //検知エリア2右下y座標
				                         ,"VMDULX3"     //検知エリア3左上x座標
				                         ,"VMDULY3"     //検知エリア3左上y座標
				                         ,"VMDBRX3"     //検知エリア3右下x座標
				                         ,"VMDBRY3"     //検知エリア3右下y座標
				                         ,"VMDULX4"     //検知エリア4左上x座標
				                         ,"VMDULY4"     //検知エリア4左上y座標
				                         ,"VMDBRX4"     //検知エリア4右下x座標
				                         ,"VMDBRY4"     //検知エリア4右下y座標
				                         ,"VMDAREA"     //検出エリアしきい値1
				                         ,"VMDAREA2"    //検出エリアしきい値2
				                         ,"VMDAREA3"    //検出エリアしきい値3
				                         ,"VMDAREA4"    //検出エリアしきい値4
				                         ,"VMDSTATUS1"  //検知エリア1有効/無効
				                         ,"VMDSTATUS2"  //検知エリア2有効/無効
				                         ,"VMDSTATUS3"  //検知エリア3有効/無効
				                         ,"VMDSTATUS4"  //検知エリア4有効/無効
				                         ,"VMDSENSE"    //感度(全エリア)
				                         ,"VMDSENSE2"   //感度(エリア2)未使用
				                         ,"VMDSENSE3"   //感度(エリア3)未使用
				                         ,"VMDSENSE4"   //感度(エリア4)未使用
				                         ,"VMDLIGHTC"   //照度補正
                                         };
            // 型番毎の動体検知設定画面設定項目
            VMDAREA_PARAM_355_TBL = new string[]{  
                                          "area1_ulx"     //検知エリア1左上x座標
				                         ,"area1_uly"     //検知エリア1左上y座標
				                         ,"area1_brx"     //検知エリア1右下x座標
				                         ,"area1_bry"     //検知エリア1右下y座標
				                         ,"area2_ulx"     //検知エリア2左上x座標
				                         ,"area2_uly"     //検知エリア2左上y座標
				                         ,"area2_brx"     //検知エリア2右下x座標
				                         ,"area2_bry"     //検知エリア2右下y座標
				                         ,"area3_ulx"     //検知エリア3左上x座標
				                         ,"area3_uly"     //検知エリア3左上y座標
				                         ,"area3_brx"     //検知エリア3右下x座標
				                         ,"area3_bry"     //検知エリア3右下y座標
				                         ,"area4_ulx"     //検知エリア4左上x座標
				                         ,"area4_uly"     //検知エリア4左上y座標
				                         ,"area4_brx"     //検知エリア4右下x座標
				                         ,"area4_bry"     //検知エリア4右下y座標
				                         ,"area1_th"     //検出エリアしきい値1
				                         ,"area2_th"    //検出エリアしきい値2
				                         ,"area3_th"    //検出エリアしきい値3
				                         ,"area4_th"    //検出エリアしきい値4
				                         ,"area1_state"  //検知エリア1有効/無効
				                         ,"area2_state"  //検知エリア2有効/無効
				                         ,"area3_state"  //検知エリア3有効/無効
				                         ,"area4_state"  //検知エリア4有効/無効
				                         ,"area_sens"    //感度(全エリア)
				                         ,"area_sens2"   //感度(エリア2)未使用
				                         ,"area_sens3"   //感度(エリア3)未使用
				                         ,"area_sens4"   //感度(エリア4)未使用
				                         ,"suspend_ld" //照度補正
                                         };
        }

        /// <summary>
        /// Constant model number returned by every instance of this class.
        /// </summary>
        public override int ModelNo { get { return 58; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CamCtrlSW355()
            : base() { }

        /// <summary>
        /// カメラ本体の情報データ取得
        /// </summary>
        /// <param name="ipAddr">カメラのIPアドレス</param>
        /// <param name="strWinSavePath">PCの保存フォルダ名</param>
        /// <param name="strWinSaveFileName">PCの保存ファイル名(拡張子を除くファイル名</param>
        /// <param name="bHttps">カメラへ</param>        
        /// <returns>エラーコード</returns>
        /// <remarks>
        /// 付加情報ファイルの正常終了判定はサーバとのTCP接続確立まででFALSの場合がある為
        /// ダウンロードの判定にロジックを追加する。このバージョンではダウンロードのファイルを<br/>
        /// 0バイトであるかのみのチェックに留める
        /// </remarks>
        public override int DownloadSetupFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            //FTPポート指定Ver:NS202 NS350
            return DownloadSetupFile_FtpPort(ipAddr, strWinSavePath, strWinSaveFileName, false, bHttps);
        }
        /// <summary>
        /// カメラ本体の情報データ取得(シーンファイル)
        /// </summary>
        /// <param name="ipAddr">カメラのIPアドレス</param>
        /// <param name="strWinSavePath">PCの保存フォルダ名</param>
        /// <param name="strWinSaveFileName">PCの保存ファイル名(拡張子を除くファイル名</param>
        /// <param name="bHttps">カメラへ</param>
        /// <returns>エラーコード</returns>
        public override int DownloadSceneFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            //未対応
            return DeviceCtrl.MakeDllRetCode(5006, 3015);
        }


        /// <summary>
        /// カメラ本体への付加情報設定１アップロード
        /// </summary>
        /// <param name="ipAddr">カメラのIPアドレス</param>
        /// <param name="strSetData">パラメータ設定値</param>
        /// <param name="bHttps">カメラへ</param>        
        /// <returns>エラーコード</returns>
        public override int UploadSetdata1(IPAddress ipAddr, string strSetData, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            int nRetCode = 0; //戻り値

            WebResult result = null;

            AdminConsoleException eEx = null;
            Exception ex = null;
            string strApiRes;

            DateTime dtimeStart = DateTime.Now;
            try
            {
                // Filled by the converter as three parallel arrays. They stay null when the
                // settings text yields no command; the loop below then sends nothing and the
                // method still reports success.
                int[] iCGIhttpMethod = null;
                string[] strCGIName = null;
                string[] strCGIParm = null;
                //パラメータを型番毎のコマンドを実行するためのリストに変換する
                nRetCode = Setdata1ParamToUpload(strSetData, ref iCGIhttpMethod, ref strCGIName, ref strCGIParm);
                // A converter failure is rethrown, so the AdminConsoleException catch returns the
                // converter's own code unchanged.
                if (!DeviceCtrl.IsSuccess(nRetCode))
                {
                    //API取得結果異常
                    throw new AdminConsoleException(nRetCode);
                }

                //Uri="http://設定画面" POST メソッド";
                //    0 C コマンド:get_camdetail   パラメタ:picture=detail
                //    1 C コマンド:image_adjust   パラメタ:iris=auto
                //    2 C コマンド:image_adjust   パラメタ:alc_elc=3

                //Uri="http://設定画面" GET メソッド";
                //    0 C コマンド:get_camdetail   パラメタ:picture=detail
                //    1 C コマンド:image_adjust   パラメタ:iris=auto&alc_elc=3


                string strPassword = m_strAdminPassword;                        //カメラへのパスワード
                string strUserName = m_strAdminUserName;                        //カメラへのユーザ名
                int nHttpPortNo = m_nHttpPortNo;                                    //カメラへの接続ポート番号(http)  
                // One HTTP client, built with the admin credentials and HTTP port held in the base
                // class, serves every command in the loop.
                ProtocolHttp pHttp =
                    new ProtocolHttp(ipAddr, nHttpPortNo, strUserName, strPassword);
                // When HTTPS is requested, the dotted address string is also set on the client as
                // the HTTPS host.
                if (bHttps)
                {
                    pHttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
                }

                // The null check guards the no-command case. Commands run strictly in array order,
                // and the loop returns at the first failure; commands already sent are not undone.
                for (int i = 0; null != strCGIName && strCGIName.Length > i; i++)
                {
                    // Method code 1 sends strCGIParm[i] by POST. Any other value sends a GET with
                    // the parameters appended after "?". The converter in this class adds only 1.
                    if (1 == iCGIhttpMethod[i])
                    {
                        int nHttpState = -1;
                        string strHttpRes = string.Empty;

                        //HTTP処理  
                        nRetCode = pHttp.HttpPost(strCGIName[i], string.Empty, strCGIParm[i], ref nHttpState, ref strHttpRes, bHttps);

                        // The failing command is logged with its URI, parameters, HTTP state,
                        // response text and OS error text. The returned code then wraps the HTTP
                        // result under 7026. Returning here still runs the finally block.
                        if (!pHttp.IsSuccess(nRetCode))
                        {
                            SharedInstance.AppLog.WriteOld(
                                string.Format("CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}",
                                pHttp.UriText, strCGIName[i], strCGIParm[i], nHttpState, strHttpRes, pHttp.LastOsError));
                            //リモート制御CGI異常(画質設定CGI処理異常だが付加情報設定の分類で返す)
                            return DeviceCtrl.MakeDllRetCode(7026, nRetCode);
                        }
                    }
                    else
                    {
                        //Get結合(Post画質調整操作CGIチェックでの対応)
                        strApiRes = string.Format("{0}?{1}", strCGIName[i], strCGIParm[i]);
                        //HTTP処理
                        result = pHttp.HttpGet(strApiRes, ProtocolHttp.ResponseTypes.String, bHttps);

                        // The GET branch takes its status from the WebResult rather than from a
                        // return code.
                        if (!pHttp.IsSuccess(result.StatusCode))
                        {
                            SharedInstance.AppLog.WriteOld(
                                string.Format("CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}",
                                pHttp.UriText, strCGIName[i], strCGIParm[i], result.StatusCode, result.ResponseString, pHttp.LastOsError));
                            //リモート制御CGI異常(画質設定CGI処理異常だが付加情報設定の分類で返す)
                            return DeviceCtrl.MakeDllRetCode(7026, result.StatusCode);
                        }

                    }
                }

                // Reached only after every command in the arrays has succeeded, or when there were
                // none.
                nRetCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException ce)
            {
                eEx = ce;
                WriteAppLog(eEx);
                nRetCode = eEx.ErrorCode;
            }
            catch (Exception e)
            {
                // Any other exception becomes the fixed code built from 7026 and 5002.
                ex = e;
                WriteAppLog(ex);
                nRetCode = DeviceCtrl.MakeDllRetCode(7026, 5002);
            }
            finally
            {
                // The OK/NG text tests nRetCode as it stands when finally runs, and it is written
                // to debug output only, together with the elapsed seconds.
                string strRes;
                if (DeviceCtrl.IsSuccess(nRetCode))
                {
                    strRes = "OK";
                }
                else
                {
                    strRes = "NG";
                }

                TimeSpan ts = DateTime.Now - dtimeStart;
                Debug.WriteLine(
                    string.Format("【所要時間】付加情報設定1アップロード: {0}秒 IPv4Address:{1} 結果:{2}",
                    ts.TotalSeconds,
                    ConvertIp.ToString(ipAddr.GetAddressBytes()), strRes));
            }
            return nRetCode;
        }
        /// <summary>
        /// FTPサーバー設定情報取得
        /// </summary>
        /// <remarks>
        /// 変更点
        /// 05/03/09 インスタンスに保持していた項目を引数に変更
        /// </remarks>
        protected override int GetFTPInfo(IPAddress ipAddr, string strWinSavePath,
            string strWinSaveFileName, CamNetworkInfo camNwInfo, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            int nRetCode = 0; //戻り値
            // Set only when this method fetched network info itself. It tells finally that the FTP
            // port state may need restoring.
            bool bClosePort = false;
            AdminConsoleException eEx = null;
            Exception ex = null;
            ProtocolFtpExt pFtp = null;
            //カメラへのパスワード
            string strPassword = m_strAdminPassword;
            //カメラへのユーザ名
            string strUserName = m_strAdminUserName;
            //カメラへの接続ポート番号(http)  
            int nHttpPortNo = m_nHttpPortNo;
            // This HTTP client is used only for the network-info lookup and for opening or closing
            // the FTP port.
            ProtocolHttp pHttp =
                    new ProtocolHttp(ipAddr, nHttpPortNo, strUserName, strPassword);
            //https強制の場合のパラメータ設定
            if (bHttps)
            {
                pHttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
            }

            // Read only by the folder-download branch; the file branch checks for a 550 detail
            // itself.
            int[] nAllRetryIgnoreFtpRetCode = null;     //エラー発生時に無視するFTPのレスポンスステータスコード

            //時刻計測変数
            DateTime dtimeStart = DateTime.Now;

            // The fetch target is fixed: a File-type entry naming system.cfg under drive C:\\ with
            // folder ".". Because it is File type, the file-download branch below is the one that
            // runs.
            try
            {
                // コンストラクタの引数は、[0]ドライブ [1]階層名 [2]ファイル名[3]出力ファイル名 としている
                // ドライブ名は先頭の"/"を削除して解釈している
                LogInfoFtp ftpInfNp502 = new LogInfoFtp(LogInfoFtp.UnitTypes.File, "C:\\", ".", "system.cfg", "C_Drive");

                //ダウンロード先フォルダ作成 
                if (!Directory.Exists(strWinSavePath))
                {
                    // CreateDirectory also creates any missing parent folders of the save path.
                    Directory.CreateDirectory(strWinSavePath);
                }


                //FTPのポート番号が取得できない時は取得する
                if (null == camNwInfo)
                {
                    //結果フラグ
                    bClosePort = true;

                    // With no network info supplied, it is fetched over HTTP to learn whether FTP
                    // is reachable. A failed lookup is wrapped under 7011.
                    camNwInfo = new CamNetworkInfo();

                    //カメラ本体の情報データ取得
                    nRetCode = camNwInfo.DownloadNetworkInfo(pHttp, bHttps);
                    if (!DeviceCtrl.IsSuccess(nRetCode))
                    {
                        //ネットワーク設定情報データ取得異常
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(7011, nRetCode));
                    }

                    // A closed FTP port is opened through HTTP, and a failure is wrapped under
                    // 5010. A caller that passes its own camNwInfo keeps control of the port, and
                    // nothing is opened or closed here.
                    if (!camNwInfo.CanAccessFtp)
                    {
                        //FTPポートがCLOSE状態ならOPENにする
                        nRetCode = OpenPort(DeviceCtrl.UriSchemes.Ftp, pHttp, string.Empty, bHttps);
                        if (!DeviceCtrl.IsSuccess(nRetCode))
                        {
                            //ポート制御異常
                            throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5010, nRetCode));
                        }
                    }
                }

                //FTPプロトコルクラス設定
                string strFtpPassword = m_strAdminPassword;        //FTPパスワード
                string strFtpUserName = m_strAdminUserName;        //FTPユーザ名
                int nFtpPortNo = m_nFtpPortNo;                     //FTP接続ポート番号(FTP)  
                // FTP uses the same admin user and password as HTTP, but its own port from
                // m_nFtpPortNo.
                pFtp =
                     new ProtocolFtpExt(ipAddr, nFtpPortNo, strFtpUserName, strFtpPassword);

                nRetCode = pFtp.Connect();

                // A connect failure is wrapped under 5008 and skips the download.
                if (!pFtp.IsSuccess(nRetCode))
                {
                    //FTP接続異常
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5008, nRetCode));
                }

                //550を無視するエラーコードに設定 
                nAllRetryIgnoreFtpRetCode = new int[] { 550 };

                //ドライブが存在していたら移動する
                //LogInfoFileIproのUnitTypesをとりあえずFileに設定している。
                //Fileの場合、ドライブ以下には移動されないのでリトライなしで移動する・・・・
                if (!string.IsNullOrEmpty(ftpInfNp502.DriveName) && "." != ftpInfNp502.DriveName)
                {
                    // The drive directory is entered before the download. A 550 reply is not
                    // thrown here; the session is disconnected instead. Any other failure is
                    // wrapped under 5012.
                    nRetCode = pFtp.ChangeDirectory(ftpInfNp502.DriveName);
                    // 取得先が存在しない場合は、dllのFTP Getが失敗してしまうため、失敗した場合コネクションの切断を行い
                    // シーンファイルエラーとしてリターンする。 
                    if (!pFtp.IsSuccess(nRetCode))
                    {
                        if (550 != nRetCode)
                        {
                            //FTPカレントディレクトリ移動異常
                            throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5012, nRetCode));
                        }
                        pFtp.Disconnect();		//ファイルが存在しないため、Disconnectする

                    }
                }

                // Folder entries go through DownloadFtpFolder, which receives the 550 ignore list,
                // and a 550 detail in its result is tolerated.
                if (ftpInfNp502.UnitType == LogInfoFtp.UnitTypes.Folder)
                {
                    //FTPフォルダダウンロード	
                    nRetCode = DownloadFtpFolder(pFtp, ftpInfNp502.FolderName, Path.Combine(strWinSavePath, ftpInfNp502.SaveFolderName), nAllRetryIgnoreFtpRetCode);
                    //FTPダウンロード成功判定
                    if (!DeviceCtrl.IsSuccess(nRetCode) && 550 != DeviceCtrl.GetDllErrDetail(nRetCode))
                    {
                        //ファイルダウンロード異常
                        throw new AdminConsoleException(nRetCode);
                    }
                }
                else
                {
                    //FTPファイルダウンロード
                    string strFtpFilePath = string.Format("{0}", ftpInfNp502.FileName);
                    // The local name is the caller's base name plus .dat. For example,
                    // strWinSaveFileName "cam01" with save path "X:\\save" gives
                    // X:\\save\\cam01.dat.
                    string strWinFile = string.Format("{0}.dat", strWinSaveFileName);
                    string strLocalFilePath = Path.Combine(strWinSavePath, strWinFile);

                    nRetCode = pFtp.DownloadFile(strFtpFilePath, strLocalFilePath);

                    //FTPダウンロード成功判定
                    if (!pFtp.IsSuccess(nRetCode))
                    {
                        // A 550 detail, the FTP reply for an unavailable file, is tolerated, and
                        // the method still reports success. Other failures are wrapped under 5009.
                        if (550 != DeviceCtrl.GetDllErrDetail(nRetCode))
                        {
                            //FTPアップロード/ダウンロード使用不可
                            throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5009, nRetCode));
                        }
                    }

                }
                // Disconnects on the success path. Finally also disconnects, but only while the
                // session is still connected.
                pFtp.Disconnect();
                nRetCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException ce)
            {
                eEx = ce;
                WriteAppLog(eEx);
                nRetCode = eEx.ErrorCode;
            }
            catch (Exception e)
            {
                ex = e;
                WriteAppLog(ex);
                // Exceptions other than AdminConsoleException become the fixed code built from
                // 5006 and 5002.
                nRetCode = DeviceCtrl.MakeDllRetCode(5006, 5002);
            }
            finally
            {
                // Runs on every exit path, so a failed step does not leave the FTP session open.
                if (null != pFtp && pFtp.IsConnected)
                {
                    pFtp.Disconnect();
                }

                // The port is closed again only when this method opened it: network info was
                // fetched here, FTP was reported closed, and the base class records the port as
                // opened. A close failure replaces whatever code was set, even a success.
                if (bClosePort)
                {
                    //FTP接続の為Openの場合はCloseに戻す
                    if (null != camNwInfo && !camNwInfo.CanAccessFtp)
                    {
                        if (IsOpenedPort(DeviceCtrl.UriSchemes.Ftp))
                        {
                            int nRetClosePort;
                            nRetClosePort = ClosePort(DeviceCtrl.UriSchemes.Ftp, pHttp, string.Empty, bHttps);
                            if (!DeviceCtrl.IsSuccess(nRetClosePort))
                            {
                                //ポート制御異常
                                nRetCode = DeviceCtrl.MakeDllRetCode(5011, nRetClosePort);
                            }
                        }
                    }
                }

                string strRes;
                if (DeviceCtrl.IsSuccess(nRetCode))
                {
                    strRes = "OK";
                }
                else
                {
                    strRes = "NG";
                }

                TimeSpan ts = DateTime.Now - dtimeStart;
                Debug.WriteLine(
                    string.Format("【所要時間】FTPサーバー設定情報取得: {0}秒 IPv4Address:{1} 結果:{2}",
                    ts.TotalSeconds,
                    ConvertIp.ToString(ipAddr.GetAddressBytes()), strRes));
            }
            return nRetCode;
        }

        /// <summary>
        /// マスク値取得(355以上独自処理)
        /// </summary>
        /// <param name="ipAddr">カメラのIPアドレス</param>
        /// <param name="resData">取得データ(末尾にマスク値を追加する)</param>
        /// <param name="bHttps">カメラへ</param>
        /// <returns>エラーコード</returns>
        protected override int GetSetdata_Mask(IPAddress ipAddr, ref byte[] resData, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {

            int nRetCode = 0; //戻り値

            AdminConsoleException eEx = null;
            Exception ex = null;

            //時刻計測変数
            DateTime dtimeStart = DateTime.Now;
            try
            {
                WebResult result = null;

                //カメラへのパスワード
                string strPassword = m_strAdminPassword;
                //カメラへのユーザ名
                string strUserName = m_strAdminUserName;
                //カメラへの接続ポート番号(http)  
                int nHttpPortNo = m_nHttpPortNo;
                ProtocolHttp pHttp =
                        new ProtocolHttp(ipAddr, nHttpPortNo, strUserName, strPassword);
                //https強制の場合のパラメータ設定
                if (bHttps)
                {
                    pHttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
                }
                //
                // 値の取得
                //
                result = pHttp.HttpGet("/cgi-bin/image_adjust?mask=start", ProtocolHttp.ResponseTypes.String, bHttps);
                // A GET of image_adjust with mask=start returns text that holds the mask value. A
                // failed status is wrapped under 5006.
                if (!pHttp.IsSuccess(result.StatusCode))
                {
                    //CGI受信異常
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, result.StatusCode));
                }

                string strResult = string.Copy(result.ResponseString);
                int index = 0;
                Encoding enc = Encoding.UTF8;

                // The value is read from the "var sMaskArea=" assignment in the response. If that
                // text is missing, a FormatException is thrown, which the generic catch turns into
                // the 5006/5002 code.
                index = strResult.IndexOf("var sMaskArea=", 0);
                if (index < 0)
                {
                    throw new FormatException("var sMaskArea= not found");
                }
                // 14 is the length of "var sMaskArea=", so start_index points at the first value
                // character. For a response "var sMaskArea=0101;" matched at 0, start_index is 14,
                // end_index is 18 and the value is "0101".
                int start_index = index + 14;
                // If no ";" follows the value, end_index is -1 and the length is negative, so
                // Substring throws into the generic catch.
                int end_index = strResult.IndexOf(";", start_index);
                int length = end_index - start_index;
                string strMaskAreaValue = strResult.Substring(start_index, length);

                string strValue = null;

                // This key prefix matches the IMAGE_ADJUST_355_TBL2 entry, so
                // Setdata1ParamToUpload can later find the same line in settings text.
                strValue = "CGI_IMAGE_ADJUST_MASKAREA," + strMaskAreaValue;

                // The mask line is encoded as UTF-8, with no separator or line ending added.
                byte[] tmp = new byte[enc.GetByteCount(strValue)];

                tmp = enc.GetBytes(strValue);

                // The caller's bytes come first and the mask line follows directly after them. For
                // example, 100 bytes of resData plus a 40-byte line give a 140-byte array. A null
                // resData throws and ends in the generic catch.
                byte[] data = new byte[resData.Length + tmp.Length];

                for (int j = 0; j < resData.Length; j++)
                {
                    data[j] = resData[j];
                }

                for (int j = 0; j < tmp.Length; j++)
                {
                    data[resData.Length + j] = tmp[j];
                }
                // Replacing the ref argument hands the caller the new, longer array.
                resData = data;


                nRetCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException ce)
            {
                eEx = ce;
                WriteAppLog(eEx);
                nRetCode = eEx.ErrorCode;
            }
            catch (Exception e)
            {
                ex = e;
                WriteAppLog(ex);
                nRetCode = DeviceCtrl.MakeDllRetCode(5006, 5002);
            }
            finally
            {
                string strRes;
                if (DeviceCtrl.IsSuccess(nRetCode))
                {
                    strRes = "OK";
                }
                else
                {
                    strRes = "NG";
                }

                TimeSpan ts = DateTime.Now - dtimeStart;
                Debug.WriteLine(
                    string.Format("【所要時間】付加情報設定2のマスク値データ取得: {0}秒 IPv4Address:{1} 結果:{2}",
                    ts.TotalSeconds,
                    ConvertIp.ToString(ipAddr.GetAddressBytes()), strRes));
            }
            return nRetCode;
        }

        /// <summary>
        /// カメラ部データ取得
        /// </summary>
        /// <param name="ipAddr">カメラのIPアドレス</param>
        /// <param name="numData">プライバシーゾーン数取得 エリア数Byte配列</param>
        /// <param name="addData">プライバシーゾーン位置情報取得 </param>
        /// <param name="sizeData">プライバシーゾーンサイズ情報取得 </param>
        /// <param name="resData">動体検知設定値 </param>
        /// <param name="bHttps">カメラへ</param>
        /// <returns>エラーコード</returns>
        protected override int GetCamEvr(IPAddress ipAddr, ref byte[] numData, ref byte[] addData, ref byte[] sizeData,
           ref byte[] resData, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            int nRetCode = 0; //戻り値

            AdminConsoleException eEx = null;
            Exception ex = null;

            //時刻計測変数
            DateTime dtimeStart = DateTime.Now;

            // No request is made. All four outputs are set to null and success is returned, so
            // callers receive null arrays for this model.
            try
            {
                //最終設定値テーブル初期化
                addData = null;
                sizeData = null;
                resData = null;
                numData = null;
                nRetCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException ce)
            {
                eEx = ce;
                WriteAppLog(eEx);
                nRetCode = eEx.ErrorCode;
            }
            catch (Exception e)
            {
                ex = e;
                WriteAppLog(ex);
                nRetCode = DeviceCtrl.MakeDllRetCode(7001, 5002);
            }
            finally
            {
                string strRes;
                if (DeviceCtrl.IsSuccess(nRetCode))
                {
                    strRes = "OK";
                }
                else
                {
                    strRes = "NG";
                }

                TimeSpan ts = DateTime.Now - dtimeStart;
                Debug.WriteLine(
                    string.Format("【所要時間】カメラ部データ取得: {0}秒 IPv4Address:{1} 結果:{2}",
                    ts.TotalSeconds,
                    ConvertIp.ToString(ipAddr.GetAddressBytes()), strRes));
            }
            return nRetCode;
        }


        /// <summary>
        /// 付加情報設定１の項目パラメータを実行配列パラメータに変換
        /// </summary>
        /// <param name="strSetData">パラメータ設定値</param>
        /// <param name="iCGIhttpMethod">CGI用HTTPメソッド配列</param>
        /// <param name="strCGIName">CGI名配列</param>
        /// <param name="strCGIParm">CGI用パラメータ配列</param>
        /// <returns>エラーコード</returns>
        protected override int Setdata1ParamToUpload(string strSetData, ref int[] iCGIhttpMethod, ref string[] strCGIName, ref string[] strCGIParm)
        {
            int nRetCode = 0; //戻り値

            AdminConsoleException eEx = null;
            Exception ex = null;

            string strParam = string.Empty;
            //分割数 カウント用
            int nCGIhttpMethod = 0;
            // offset and len are reused by every search below and reset at the start of each table
            // entry.
            int offset = 0;
            int len = 0;
            //戻り値リスト
            List<int> iCGIhttpMethodList = new List<int>();
            // Parallel result lists with one entry per command. They become the output arrays only
            // if at least one group produced a command.
            List<string> strCGINameList = new List<string>();
            List<string> strCGIParmList = new List<string>();

            //作業用リスト
            List<string> strPramList = new List<string>();

            //時刻計測変数
            DateTime dtimeStart = DateTime.Now;
            // A null strSetData throws at the first IndexOf, and the generic catch returns the
            // 5005/5002 code.
            try
            {
                // Each image-adjust key found in the text adds a pair such as agc=value to the
                // working list, which is shared by each group and cleared after the group is
                // emitted.
                for (int i = 0; i < IMAGE_ADJUST_355_TBL.Length; i++)
                {
                    //初期化
                    offset = 0;
                    len = 0;
                    strParam = string.Empty;

                    // "BW," is searched by hand because a plain IndexOf could land inside CLBW,. A
                    // hit counts only at the start of the text or right after a newline.
                    if (IMAGE_ADJUST_355_TBL[i] == "BW,")
                    {
                        while (true)
                        {
                            // IndexOf throws when its start index is past the string length, so
                            // the loop stops before that happens.
                            if (offset > strSetData.Length)
                            {
                                break;
                            }

                            offset = strSetData.IndexOf(IMAGE_ADJUST_355_TBL[i], offset);
                            if (offset < 0)
                            {
                                break;
                            }

                            // A match at position 0 is treated as if a newline came before it.
                            string strSpec = (offset == 0) ? "\n" : strSetData.Substring(offset - 1, 1);
                            if (strSpec == "\n")
                            {
                                //前の文字が改行だったら正常
                                offset += IMAGE_ADJUST_355_TBL[i].Length + 1;
                                // The key already includes its comma, so only one more character
                                // is skipped. The value ends two characters before the next
                                // newline: a key at 40 gives offset 44, and a newline at 49 gives
                                // len 49-46 = 3. With no newline, len is negative and Substring
                                // throws.
                                len = strSetData.IndexOf("\n", offset) - (offset + 2); //UNICODEは2BYTE
                                strParam = strSetData.Substring(offset, len);

                                strPramList.Add(string.Format("{0}={1}", IMAGE_ADJUST_PARAM_355_TBL[i], strParam));
                                break;
                            }

                            // Not at a line start, so the search resumes one character further on.
                            offset++;
                        }
                        // Skips the generic first-occurrence lookup below for this entry.
                        continue;
                    }

                    // Every other key uses its first occurrence anywhere in the text.
                    offset = strSetData.IndexOf(IMAGE_ADJUST_355_TBL[i], 0);
                    if (offset >= 0)
                    {
                        // The value starts two characters after the key and stops two characters
                        // before the next newline. For example, AGC found at 10 gives offset 15,
                        // and a newline at 19 gives len 19-17 = 2.
                        offset += IMAGE_ADJUST_355_TBL[i].Length + 2; //UNICODEは2BYTE
                        len = strSetData.IndexOf("\n", offset) - (offset + 2); //UNICODEは2BYTE

                        // With no newline after the key, len is negative, and the value instead
                        // runs up to the next double quote.
                        len = (len < 0) ? strSetData.IndexOf("\"", offset) - offset : len;

                        strParam = strSetData.Substring(offset, len);

                        strPramList.Add(string.Format("{0}={1}", IMAGE_ADJUST_PARAM_355_TBL[i], strParam));
                    }
                }
                //一つでもパラメータが存在するなら、そのCGIの値を使用する
                if (strPramList.Count > 0)
                {
                    // This group produces three commands: get_camdetail with picture=detail, then
                    // image_adjust posted twice with the same combined parameters.
                    nCGIhttpMethod++;
                    iCGIhttpMethodList.Add(1);              //post

                    strCGINameList.Add(@"/cgi-bin/get_camdetail");
                    strCGIParmList.Add("picture=detail");

                    iCGIhttpMethodList.Add(1);              //post
                    strCGINameList.Add(@"/cgi-bin/image_adjust");
                    strCGIParmList.Add(CombainCGIParms(strPramList));
                    iCGIhttpMethodList.Add(1);              //post
                    strCGINameList.Add(@"/cgi-bin/image_adjust");
                    strCGIParmList.Add(CombainCGIParms(strPramList));
                    // Cleared so the mask group starts with an empty list.
                    strPramList.Clear();
                }

                for (int i = 0; i < IMAGE_ADJUST_355_TBL2.Length; i++)
                {
                    //初期化
                    offset = 0;
                    len = 0;
                    strParam = string.Empty;
                    // Only the mask key is bit-packed. Other TBL2 keys go through the else branch,
                    // which uppercases the value and sends it as read.
                    if (IMAGE_ADJUST_355_TBL2[i] == @"CGI_IMAGE_ADJUST_MASKAREA")
                    {
                        offset = strSetData.IndexOf(IMAGE_ADJUST_355_TBL2[i], 0);
                        if (offset >= 0)
                        {
                            offset += IMAGE_ADJUST_355_TBL2[i].Length + 2; //UNICODEは2BYTE
                            len = strSetData.IndexOf("\n", offset) - (offset + 2); //UNICODEは2BYTE

                            len = (len < 0) ? strSetData.IndexOf("\"", offset) - offset : len;

                            strParam = strSetData.Substring(offset, len);

                            StringBuilder sbMaskData = new StringBuilder();

                            // A 48-character value is read as six groups of eight digits, most
                            // significant first. Each group becomes one byte written as two hex
                            // digits; for example, "10000001" gives 128+1 = 129, written "81".
                            if (strParam.Length == 48)
                            {
                                int j = 0;
                                int nNum;
                                int nPosition;
                                while (true)
                                {
                                    // j moves on by 1 and then by 7, so each pass uses exactly one
                                    // eight-character group.
                                    if (j >= strParam.Length) break;
                                    nNum = 0;
                                    nPosition = 7;
                                    for (int z = 0; 8 > z; z++)
                                    {
                                        string target = strParam.Substring(z + j, 1);
                                        int val;
                                        // Non-digit characters add nothing. Each digit is shifted
                                        // by its position in the group: 7 for the first character
                                        // and 0 for the last.
                                        if (int.TryParse(target, out val))
                                        {
                                            nNum = (val << nPosition) + nNum;
                                        }
                                        nPosition--;
                                    }
                                    j++;

                                    sbMaskData.Append(string.Format("{0:x2}", nNum));

                                    j += 7;
                                }

                            }
                            else
                            {
                                // Any other length sends twelve zeros, the same width as six
                                // packed bytes.
                                sbMaskData.Append("000000000000");
                            }
                            //パラメータ変換 HEX→ASCII
                            string ConvertedMaskData;
                            ConvertedMaskData = sbMaskData.ToString();
                            // Hex letters are uppercased, so "11111111", which is 255, goes out as
                            // FF.
                            ConvertedMaskData = ConvertedMaskData.ToUpper();
                            // The parameter name already carries "mask=set&", so the pair reads
                            // mask=set&maskarea= followed by the hex string.
                            strPramList.Add(string.Format("{0}={1}", IMAGE_ADJUST_PARAM_355_TBL2[i], ConvertedMaskData));
                        }
                    }
                    else
                    {
                        offset = strSetData.IndexOf(IMAGE_ADJUST_355_TBL2[i], 0);
                        if (offset >= 0)
                        {
                            offset += IMAGE_ADJUST_355_TBL2[i].Length + 2; //UNICODEは2BYTE
                            len = strSetData.IndexOf("\n", offset) - (offset + 2); //UNICODEは2BYTE

                            len = (len < 0) ? strSetData.IndexOf("\"", offset) - offset : len;

                            string ConvertedparamData;

                            ConvertedparamData = strSetData.Substring(offset, len);
                            ConvertedparamData = ConvertedparamData.ToUpper();
                            strPramList.Add(string.Format("{0}={1}", IMAGE_ADJUST_PARAM_355_TBL2[i], ConvertedparamData));
                        }
                    }
                }
                //一つでもパラメータが存在するなら、そのCGIの値を使用する
                if (strPramList.Count > 0)
                {
                    // Same three-command pattern as the image-adjust group, placed after it in the
                    // arrays.
                    nCGIhttpMethod++;
                    iCGIhttpMethodList.Add(1);              //post
                    strCGINameList.Add(@"/cgi-bin/get_camdetail");
                    strCGIParmList.Add("picture=detail");
                    iCGIhttpMethodList.Add(1);              //post
                    strCGINameList.Add(@"/cgi-bin/image_adjust");
                    strCGIParmList.Add(CombainCGIParms(strPramList));
                    iCGIhttpMethodList.Add(1);              //post
                    strCGINameList.Add(@"/cgi-bin/image_adjust");
                    strCGIParmList.Add(CombainCGIParms(strPramList));
                    strPramList.Clear();
                }

                // Privacy keys have no double-quote fallback. A key with no newline after it makes
                // len negative, and Substring throws into the generic catch.
                for (int i = 0; i < PRIVACYMODE_355_TBL.Length; i++)
                {
                    offset = 0;
                    len = 0;
                    strParam = string.Empty;

                    offset = strSetData.IndexOf(PRIVACYMODE_355_TBL[i], 0);
                    if (offset >= 0)
                    {
                        offset += PRIVACYMODE_355_TBL[i].Length + 2; //UNICODEは2BYTE

                        len = strSetData.IndexOf("\n", offset) - (offset + 2); //UNICODEは2BYTE       

                        strParam = strSetData.Substring(offset, len);

                        strPramList.Add(string.Format("{0}={1}", PRIVACYMODE_PARAM_355_TBL[i], strParam));
                    }
                }
                //一つでもパラメータが存在するなら、そのCGIの値を使用する
                if (strPramList.Count > 0)
                {
                    // All privacy values found go out in one privacymode POST.
                    nCGIhttpMethod++;
                    iCGIhttpMethodList.Add(1);              //post
                    strCGINameList.Add(@"/cgi-bin/privacymode");
                    strCGIParmList.Add(CombainCGIParms(strPramList));
                    strPramList.Clear();
                }

                //形式が違うので手動で検出
                offset = 0;
                // CLBW is matched on its own. The four key characters plus the two skipped after
                // them give the 6, and the value is posted to back_focus as cl_bw.
                offset = strSetData.IndexOf("CLBW", 0);
                if (offset >= 0)
                {
                    offset += 6;                             // CLBW, + ダブルコーテーションの加算値
                    len = strSetData.IndexOf("\n", offset) - (offset + 2); //UNICODEは2BYTE

                    string ConvertedFaceIcon;
                    ConvertedFaceIcon = strSetData.Substring(offset, len);


                    // Counted as a group even though it carries a single pair.
                    nCGIhttpMethod++;
                    iCGIhttpMethodList.Add(1);              //post
                    strCGINameList.Add(@"/cgi-bin/back_focus");
                    strCGIParmList.Add(string.Format("cl_bw={0}", ConvertedFaceIcon));
                }



                //
                //動体検知
                //
                for (int i = 0; i < VMDAREA_355_TBL.Length; i++)
                {
                    // Motion-detection keys use the same offset and len rule as the privacy keys,
                    // also without a quote fallback.
                    offset = 0;
                    len = 0;
                    strParam = string.Empty;

                    offset = strSetData.IndexOf(VMDAREA_355_TBL[i], 0);
                    if (offset >= 0)
                    {
                        offset += VMDAREA_355_TBL[i].Length + 2; //UNICODEは2BYTE

                        len = strSetData.IndexOf("\n", offset) - (offset + 2); //UNICODEは2BYTE
                        // When the next newline sits exactly two characters past offset, len would
                        // be 0. It is widened to 2, so two characters are read instead of an empty
                        // string.
                        len = (len == 0) ? 2 : len;

                        strParam = strSetData.Substring(offset, len);

                        strPramList.Add(string.Format("{0}={1}", VMDAREA_PARAM_355_TBL[i], strParam));
                    }
                }
                //一つでもパラメータが存在するなら、そのCGIの値を使用する
                if (strPramList.Count > 0)
                {
                    // All motion-detection values go out in one set_vmdarea POST, which is the
                    // last command in the arrays.
                    nCGIhttpMethod++;
                    iCGIhttpMethodList.Add(1);              //post
                    strCGINameList.Add(@"/cgi-bin/set_vmdarea");
                    strCGIParmList.Add(CombainCGIParms(strPramList));
                    strPramList.Clear();
                }

                //変更は1つ以上
                if (nCGIhttpMethod > 0)
                {
                    // The arrays are assigned only when some group produced a command. Otherwise
                    // the caller's ref arguments are left as they were passed.
                    iCGIhttpMethod = iCGIhttpMethodList.ToArray();
                    strCGIName = strCGINameList.ToArray();
                    strCGIParm = strCGIParmList.ToArray();
                }

                // Success here means only that the text was parsed. Nothing has been sent to the
                // camera yet.
                nRetCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException ce)
            {
                eEx = ce;
                WriteAppLog(eEx);
                nRetCode = eEx.ErrorCode;
            }
            catch (Exception e)
            {
                ex = e;
                WriteAppLog(ex);
                // Parsing exceptions, such as Substring on a negative length, become the fixed
                // code built from 5005 and 5002.
                nRetCode = DeviceCtrl.MakeDllRetCode(5005, 5002);
            }
            finally
            {
                string strRes;
                if (DeviceCtrl.IsSuccess(nRetCode))
                {
                    strRes = "OK";
                }
                else
                {
                    strRes = "NG";
                }

                TimeSpan ts = DateTime.Now - dtimeStart;
                Debug.WriteLine(
                    string.Format("【所要時間】付加情報設定1パラメータ設定: {0}秒 結果:{1}",
                    ts.TotalSeconds, strRes));
            }
            return nRetCode;
        }
        /// <summary>
        /// SetupファイルのFTP情報の設定
        /// </summary>
        protected override void SetFTPInfo()
        {
            // Writes a fixed setup file name and folder into base-class fields each time it is
            // called.
            m_NewSetupFileName = "iprosetup.dat";
            m_SetupFolerName = "C:\\";
        }
    }
}
