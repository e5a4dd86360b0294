/*
 * Adapts a shared camera-control base to one camera model, reading and writing camera settings
 * through the device's HTTP CGI endpoints. GetSetdata_Mask and GetCamEvr fetch pages, pull raw
 * values out of script variables in them and hand those back as byte arrays through ref
 * parameters. Setdata1ParamToUpload goes the other way: it scans a settings text for the tags in
 * the parallel tag/parameter tables and turns each found group into queued CGI paths, methods and
 * parameter strings. UploadCamEvr2 posts prepared address/size/data triples back to the camera.
 * CamEvrAddrSizeSet must fill the static CAM_EXZOOM_509_DAT table before CamEvrAddrSizeGet indexes
 * it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Text;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using System.Runtime.InteropServices;
using Lorvolin.Bus.AdminConsole.AcFileIO;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// Overrides only the model-specific steps; the admin credentials, HTTP port and the counters
    /// m_GetCamEvrProcCnt and m_GetCamEvrProcFlg are inherited fields, not declared here.
    /// </summary>
    public class CamCtrlSP509 : CamCtrlSetdata3
    {
        #region フィールド

        /// <summary>
        /// Static, so one array is shared by every instance; CamEvrAddrSizeSet replaces it
        /// wholesale, and CamEvrAddrSizeGet reads only the first two columns of a row.
        /// </summary>
        protected static int[,] CAM_EXZOOM_509_DAT; // CamEvr の Address/Data/Size格納領域

        /// <summary>
        /// Tag searched for in the settings text; the entry at the same index in
        /// SET_BASIC_PARAM_396_TBL is the parameter name sent to /cgi-bin/set_basic, so both tables
        /// must keep the same length and order.
        /// </summary>
        protected static string[] SET_BASIC_396_TBL =
            {
                "UPSIDEDOWN"
            };
        protected static string[] SET_BASIC_PARAM_396_TBL =
            {
                "upsidedown"
            };

        // Get->Set
        protected static string[] IMAGE_ADJUST_355_TBL =
            {
                "WHITEBAL",   "APERTURE",  "SENSITIVITY",  "BLC",      "ALCELC",
                "MEGASD",     "SHUTTER",   "AGC",          "DNR",      "CHROMA",
                "PEDESTAL",   "BW,",       "BWLEVEL",      "BWTIME",   "DARKCOMP",
                "RVOL",       "BVOL",      "FACESD"
            };
        /// <summary>
        /// Paired by index with IMAGE_ADJUST_355_TBL, 18 entries each; for example index 11 maps
        /// the tag "BW," to black_white.
        /// </summary>
        protected static string[] IMAGE_ADJUST_PARAM_355_TBL =
            {
                "whitebalance",    "sharpness",  "slowshutter",
                "blc",            "alc_elc",    "sd",
                "shutter",        "agc",        "dnr",
                "chroma",         "pedestal",   "black_white",
                "black_white_level", "black_white_time", "dark_revise",
                "rvol",          "bvol",       "sd_face"
            };
        
        // Get->Set(マスクデータ)
        protected static string[] IMAGE_ADJUST_355_TBL2 =
            {
                "CGI_IMAGE_ADJUST_MASKAREA"
            };
        /// <summary>
        /// The single entry already carries "mask=set&amp;" before the parameter name, so the
        /// formatted pair becomes mask=set&amp;maskarea=&lt;hex&gt;; its tag is the same string
        /// GetSetdata_Mask prepends to the downloaded mask data.
        /// </summary>
        protected static string[] IMAGE_ADJUST_PARAM_355_TBL2 =
            {
                "mask=set&maskarea"
            };

        // Get->Set
        protected static string[] PRIVACYMODE_355_TBL =
            {
                "PRVULX1", "PRVULY1", "PRVBRX1", "PRVBRY1",
                "PRVULX2", "PRVULY2", "PRVBRX2", "PRVBRY2",
                "PRVMODE1", "PRVMODE2"
            };
        /// <summary>
        /// Paired by index with PRIVACYMODE_355_TBL, 10 entries each: corner coordinates for two
        /// areas, then their two display flags.
        /// </summary>
        protected static string[] PRIVACYMODE_PARAM_355_TBL =
            {
                "area1_ulx", "area1_uly", "area1_brx", "area1_bry",
                "area2_ulx", "area2_uly", "area2_brx", "area2_bry",
                "zone1_display", "zone2_display"
            };
        // Get->Set
        protected static string[] VMDAREA_355_TBL =
            {
                "VMDULX1", "VMDULY1", "VMDBRX1", "VMDBRY1",
                "VMDULX2", "VMDULY2", "VMDBRX2", "VMDBRY2",
                "VMDULX3", "VMDULY3", "VMDBRX3", "VMDBRY3",
                "VMDULX4", "VMDULY4", "VMDBRX4", "VMDBRY4",
                "VMDAREA", "VMDAREA2", "VMDAREA3", "VMDAREA4",
                "VMDSTATUS1", "VMDSTATUS2", "VMDSTATUS3", "VMDSTATUS4",
                "VMDSENSE", "VMDSENSE2", "VMDSENSE3", "VMDSENSE4",
                "VMDLIGHTC"
            };
        /// <summary>
        /// Paired by index with VMDAREA_355_TBL, 29 entries each; the order matters only for the
        /// pairing, since each tag is looked up independently in the settings text.
        /// </summary>
        protected static string[] VMDAREA_PARAM_355_TBL =
            {
                "area1_ulx", "area1_uly", "area1_brx", "area1_bry",
                "area2_ulx", "area2_uly", "area2_brx", "area2_bry",
                "area3_ulx", "area3_uly", "area3_brx", "area3_bry",
                "area4_ulx", "area4_uly", "area4_brx", "area4_bry",
                "area1_th", "area2_th", "area3_th", "area4_th",
                "area1_state", "area2_state", "area3_state", "area4_state",
                "area_sens", "area_sens2", "area_sens3", "area_sens4",
                "suspend_ld"
            };

        #endregion フィールド
                
        #region プロパティ

        // 機種IDを取得する
        public override int ModelNo
        {
            get
            {
                return 98;      // 機種ID = 98
            }
        }

        #endregion プロパティ        

        #region コンストラクタ

        /// <summary>
        /// Adds no state of its own; every field this class reads is either inherited or one of the
        /// static tables above.
        /// </summary>
        public CamCtrlSP509()
        {
        }

        #endregion コンストラクタ


        #region 機器設定ファイルダウンロード要求 (ダウンロード要求)

        // 機器設定ファイルダウンロード要求
        public override int DownloadSetupFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            //データ確認
            CamEvrAddrSizeSet();
            
            // CamEvrAddrSizeSet runs first so CAM_EXZOOM_509_DAT exists before the download
            // starts; CamEvrAddrSizeGet indexes that table and would throw on a null array.
            return DownloadSetupFile_FtpPort(ipAddr, strWinSavePath, strWinSaveFileName, false, 2, bHttps);
        }
        #endregion 機器設定ファイルダウンロード要求 (ダウンロード要求)

        #region 映像及びイベント設定ファイルダウンロード要求 (ダウンロード要求)

        // 映像及びイベント設定ファイルダウンロード要求
        public override int DownloadSceneFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            //シーン設定機種対象外
            return DeviceCtrl.MakeDllRetCode(5006, 3015);
        }
        #endregion 映像及びイベント設定ファイルダウンロード要求 (ダウンロード要求)

        #region カメラ部データ取得

        // カメラ部データ取得
        protected override int GetSetdata_Mask(IPAddress ipAddr, ref byte[] resData, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            // returnCode is replaced on every path; the finally block logs the elapsed time and
            // OK/NG from it whether the request succeeded or threw.
            int returnCode = 0;
            DateTime dtStart = DateTime.Now;

            try
            {
                //通信準備
                WebResult wResult = null;
                string AdminPassword = m_strAdminPassword;
                string AdminUserName = m_strAdminUserName;
                int m_nHttpPortNoX = m_nHttpPortNo;
                // A new ProtocolHttp is built on each call from the inherited admin credentials
                // and HTTP port, so nothing about the connection is kept between calls.
                ProtocolHttp ProtoHttp = new ProtocolHttp(ipAddr, m_nHttpPortNoX, AdminUserName, AdminPassword);

                if (bHttps == true)
                {
                    // For HTTPS the host is also set to the address text produced by ConvertIp, in
                    // addition to the IPAddress given to the constructor.
                    ProtoHttp.HostAddressHttps = Lorvolin.Bus.AdminConsole.AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes());
                }

                //IMAGE_ADJUST設定一覧取得
                wResult = ProtoHttp.HttpGet("/cgi-bin/image_adjust?mask=start", StdProtocolCommon.ResponseTypes.TypeShiftJis, bHttps);
                // Any non-success HTTP status aborts with an error code embedding that status,
                // which the first catch returns unchanged.
                if (ProtoHttp.IsSuccess(wResult.StatusCode) == false)
                {
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, wResult.StatusCode));
                }
                string strMaskData = string.Copy(wResult.ResponseString);
                int strStartPos = 0;
                Encoding ascii = Encoding.UTF8;
                #region Get マスク値データ(MaskArea)

                // The value starts right after the 14-character marker "var sMaskArea=" and runs
                // up to the next semicolon; a marker at 100 gives start 114, and a ';' at 126
                // gives a 12-character value.
                strStartPos = strMaskData.IndexOf("var sMaskArea=", 0);
                int strDataMax = strStartPos + 14;
                int strDataMax2 = strMaskData.IndexOf(";", strDataMax) - strDataMax;
                string strWorkTest = strMaskData.Substring(strDataMax, strDataMax2);

                string maskAreaString = null;
                // Prefixing the value with "CGI_IMAGE_ADJUST_MASKAREA," labels it with the same
                // tag Setdata1ParamToUpload searches for, which links this download to the mask
                // upload path.
                maskAreaString = string.Concat(IMAGE_ADJUST_355_TBL2[0], ",", strWorkTest);
                byte[] buff2 = new byte[ascii.GetByteCount(maskAreaString)];
                // Encoded with Encoding.UTF8; the array returned by GetBytes replaces the one
                // allocated on the line before.
                buff2 = ascii.GetBytes(maskAreaString);

                // バイト配列を結合する
                byte[] Array = new byte[resData.Length + buff2.Length];
                // The mask bytes are appended directly after the existing resData contents with no
                // separator; resData must be non-null, or the Length access throws into the
                // generic catch.
                for (int i = 0; i < resData.Length; i++)
                {
                    Array[i] = resData[i];
                }
                for (int i = 0; i < buff2.Length; i++)
                {
                    Array[resData.Length + i] = buff2[i];
                }
                // リターン用
                resData = Array;
                #endregion Get マスク値データ(MaskArea)
                // Success is reported only after resData has been replaced with the combined
                // array; on any exception resData keeps the value it came in with.
                returnCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException ex)
            {
                WriteAppLog(ex);
                returnCode = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                // Unexpected exceptions, such as Substring range errors while parsing, map to a
                // fixed error code instead of propagating to the caller.
                returnCode = DeviceCtrl.MakeDllRetCode(5006, 5002);
            }
            finally
            {
                string strResult = DeviceCtrl.IsSuccess(returnCode) ? "OK" : "NG";

                TimeSpan tsProcTime = DateTime.Now - dtStart;
                System.Diagnostics.Debug.WriteLine(string.Format(
                    "【所要時間】付加情報設定2のマスク値データ取得: {0}秒 IPv4Address:{1} 結果:{2}",
                    tsProcTime.TotalSeconds,
                    Lorvolin.Bus.AdminConsole.AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes()),
                    strResult));
            }

            return returnCode;
        }
        #endregion カメラ部データ取得

        // ここから カメラ部データ取得
        protected override int GetCamEvr(IPAddress ipAddr, ref byte[] numData, ref byte[] addData, ref byte[] sizeData, ref byte[] resData, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {

            int returnCode = 0;
            DateTime dtStart = DateTime.Now;

            try
            {
                //通信準備
                WebResult wResult = null;
                string AdminPassword = m_strAdminPassword;
                string AdminUserName = m_strAdminUserName;
                int m_nHttpPortNoX = m_nHttpPortNo;
                ProtocolHttp ProtoHttp = new ProtocolHttp(ipAddr, m_nHttpPortNoX, AdminUserName, AdminPassword);

                if (bHttps == true)
                {
                    ProtoHttp.HostAddressHttps = Lorvolin.Bus.AdminConsole.AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes());
                }

                // Only a pass with m_GetCamEvrProcCnt below 1 contacts the camera; any later pass
                // clears m_GetCamEvrProcFlg and reports success without touching the ref arrays,
                // so only one address/size block is ever read.
                int wkCamEvrProcCnt = 0;
                wkCamEvrProcCnt = m_GetCamEvrProcCnt;
                if (wkCamEvrProcCnt < 1)
                {
                    // The flag is set true before any request, so it stays true even if the fetch
                    // below fails.
                    m_GetCamEvrProcFlg = true;

                    //Addr,Size取得
                    string strAddr = null;
                    string strSize = null;
                    // The count is below 1 here, so CamEvrAddrSizeGet returns true unless indexing
                    // the table throws (null table or negative count), which lands in the generic
                    // catch.
                    if (CamEvrAddrSizeGet(wkCamEvrProcCnt, ref strAddr, ref strSize) == false)
                    {
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(7001, m_GetCamEvrProcCnt));
                    }

                    //Camera部設定一覧取得
                    string strGetCamEvrPara = null;
                    // Read request: address and size are the strings produced by __hex_box for the
                    // table row, placed directly in the query string.
                    strGetCamEvrPara = string.Format("/cgi-bin/cam_evr?mode=re&add={0}&size={1}", strAddr, strSize);
                    // The page is decoded as Shift-JIS text; a non-success status aborts with a
                    // code embedding that status.
                    wResult = ProtoHttp.HttpGet(strGetCamEvrPara, StdProtocolCommon.ResponseTypes.TypeShiftJis, bHttps);
                    if (ProtoHttp.IsSuccess(wResult.StatusCode) == false)
                    {
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(7001, wResult.StatusCode));
                    }
                    string strCamevrData = string.Copy(wResult.ResponseString);
                    int iPos = 0;
                    Encoding ascii = Encoding.UTF8;

                    #region Address取得

                    // "var sAddress" is 12 characters and the value starts 4 characters later,
                    // ending at the next double quote; it is parsed as a hex ushort, so more than
                    // four hex digits or non-hex text throws into the generic catch.
                    iPos = strCamevrData.IndexOf("var sAddress", 0);
                    int iStrCnt = iPos + 16;
                    int iStrSize = strCamevrData.IndexOf('"', iStrCnt) - iStrCnt;
                    ushort addrTmp = ushort.Parse((strCamevrData.Substring(iStrCnt, iStrSize)), NumberStyles.AllowHexSpecifier);
                    byte[] byteAddr = BitConverter.GetBytes(addrTmp);
                    byte[] byteCamEvrAddr = new byte[byteAddr.Length];
                    int i = 0;
                    // BitConverter gives native byte order and this loop reverses it; on a
                    // little-endian machine hex "0228" becomes 0x0228, bytes {0x28, 0x02}, and
                    // addData ends up {0x02, 0x28}.
                    for (i = 0; i < byteCamEvrAddr.Length; ++i)
                    {
                        byteCamEvrAddr[i] = byteAddr[byteAddr.Length - i - 1];
                    }
                    addData = byteCamEvrAddr;
                    #endregion Address取得

                    #region Size取得

                    // Each search starts just after the previous match, so sSize must come after
                    // sAddress and sData after sSize in the page; "var sSize" is 9 characters, and
                    // adding 4 more gives the +13.
                    iPos = strCamevrData.IndexOf("var sSize", iPos + 1);
                    int iStrCnt2 = iPos + 13;
                    int iStrSize2 = strCamevrData.IndexOf('"', iStrCnt2) - iStrCnt2;
                    ushort SizeTmp = ushort.Parse(strCamevrData.Substring(iStrCnt2, iStrSize2), NumberStyles.AllowHexSpecifier);
                    // Unlike the address, the size bytes keep BitConverter's native order, so hex
                    // "02" yields {0x02, 0x00} on a little-endian machine.
                    byte[] byteSize = BitConverter.GetBytes(SizeTmp);
                    sizeData = byteSize;

                    #endregion Size取得

                    #region Data取得

                    // The data value is returned as the UTF-8 bytes of its text rather than parsed
                    // from hex, so resData holds the characters exactly as they appear in the
                    // page.
                    iPos = strCamevrData.IndexOf("var sData", iPos + 1);
                    iPos = iPos + 13;
                    int iSize3 = strCamevrData.IndexOf('"', iPos) - iPos;
                    string strWorksz = strCamevrData.Substring(iPos, iSize3);
                    byte[] buffsz = new byte[ascii.GetByteCount(strWorksz)];
                    buffsz = ascii.GetBytes(strWorksz);
                    resData = buffsz;
                    #endregion Data取得

                    #region num取得
                    // numData always reports one block: the constant "1" parsed as hex is 1,
                    // stored as two bytes in native order.
                    ushort numTmp = ushort.Parse("1", NumberStyles.AllowHexSpecifier);
                    byte[] byteNum = BitConverter.GetBytes(numTmp);
                    numData = byteNum;
                    #endregion num取得


                    returnCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
                }
                else
                {
                    m_GetCamEvrProcFlg = false;
                    returnCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
                }


            }
            catch (AdminConsoleException ex)
            {
                WriteAppLog(ex);
                returnCode = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                returnCode = DeviceCtrl.MakeDllRetCode(7001, 5002);
            }
            finally
            {
                string strResult = DeviceCtrl.IsSuccess(returnCode) ? "OK" : "NG";

                TimeSpan tsProcTime = DateTime.Now - dtStart;
                System.Diagnostics.Debug.WriteLine(string.Format(
                    "【所要時間】カメラ部データ取得: {0}秒 IPv4Address:{1} 結果:{2}",
                    tsProcTime.TotalSeconds,
                    Lorvolin.Bus.AdminConsole.AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes()),
                    strResult));
            }

            return returnCode;
        }
        // ここまで カメラ部データ取得

        #region 1パラメータ設定
        // 1パラメータ設定
        protected override int Setdata1ParamToUpload(string strSetData,
                    ref int[] iCGIhttpMethod,
                    ref string[] strCGIName, ref string[] strCGIParm)
        {
            // returnCode first counts queued CGI groups; the count only decides whether the ref
            // arrays are replaced and is then overwritten with the success code, so callers never
            // see it.
            int returnCode = 0;
            DateTime dtStart = DateTime.Now;

            try
            {
                int strStartPos = 0;
                int strDataMax_Pos, strDataMax_Size = 0;
                string strWorksz;
                int iPos = 0;
                // listCGIParam gathers name=value pairs for one group and is cleared after each
                // group is queued; the other three lists run in parallel, one entry per request to
                // send.
                List<string> listCGIParam = new List<string>();
                List<int> listCGIMethod = new List<int>();
                List<string> listCGIName = new List<string>();
                List<string> listCGIParm = new List<string>();

                #region POST set_basic
                for (iPos = 0; iPos < SET_BASIC_396_TBL.Length; iPos++)
                {
                    strStartPos = 0;
                    strDataMax_Pos = 0;
                    strDataMax_Size = 0;
                    //Tagの取得
                    strStartPos = strSetData.IndexOf(SET_BASIC_396_TBL[iPos], 0);
                    if (strStartPos >= 0)
                    {
                        // The value starts two characters past the tag, and its length stops two
                        // characters short of the next newline; "UPSIDEDOWN" at 0 gives start 12,
                        // and a '\n' at 16 gives size 2, characters 12 and 13.
                        strDataMax_Pos = strStartPos + SET_BASIC_396_TBL[iPos].Length + 2;
                        strDataMax_Size = strSetData.IndexOf("\n", strDataMax_Pos) - strDataMax_Pos - 2;
                        //Scene.txt ファイルの値取得
                        strWorksz = strSetData.Substring(strDataMax_Pos, strDataMax_Size);
                        if (SET_BASIC_396_TBL[iPos] == "OSDNAME")
                        {
                            // OSD＿名称
                            string changeStr = strWorksz.Trim();
                            if (string.IsNullOrEmpty(changeStr))
                            {
                                // OSDの文字列が全て半角スペースの場合は「16の半角文字」に置换する
                                strWorksz = "++++++++++++++++";
                            }
                        }
                        listCGIParam.Add(string.Format("{0}={1}",
                            SET_BASIC_PARAM_396_TBL[iPos], strWorksz));
                    }
                }

                // A group is queued only when at least one of its tags was found; set_basic is a
                // single request carrying all found pairs joined by CombainCGIParms.
                if (listCGIParam.Count > 0)
                {
                    // 配列のサイズを拡張
                    returnCode += 1;

                    // CGI仕様
                    listCGIMethod.Add(1);
                    listCGIName.Add(string.Format("/cgi-bin/set_basic"));
                    listCGIParm.Add(CombainCGIParms(listCGIParam));
                    listCGIParam.Clear();
                }

                #endregion POST set_basic

                #region POST image_adjust
                for (iPos = 0; iPos < IMAGE_ADJUST_355_TBL.Length; iPos++)
                {
                    strStartPos = 0;
                    strDataMax_Pos = 0;
                    strDataMax_Size = 0;
                    //Tagの取得
                    if (IMAGE_ADJUST_355_TBL[iPos] == "BW,")
                    {
                        // BW, 専用タグ解析
                        for (int iFindPos = 0; iFindPos <= strSetData.Length; iFindPos++)
                        {
                            // A match of "BW," counts only when the character before it is a
                            // newline, so the tag must begin a line; other occurrences are skipped
                            // by searching again from the next start position.
                            strStartPos = strSetData.IndexOf(IMAGE_ADJUST_355_TBL[iPos], iFindPos);
                            if (strStartPos < 0) break;   // 見つからないのでタグ処理終了
                            string strResultBefore = strSetData.Substring(strStartPos - 1, 1);
                            if (strResultBefore == "\n")
                            {
                                // 改行を見つけたら改行の３文字後から設定部分を解析する
                                strDataMax_Pos = strStartPos + IMAGE_ADJUST_355_TBL[iPos].Length + 1;
                                strDataMax_Size = strSetData.IndexOf("\n", strDataMax_Pos) - strDataMax_Pos - 2;
                                //Scene.txt ファイルの値取得
                                string BWvalue = strSetData.Substring(strDataMax_Pos, strDataMax_Size);
                                listCGIParam.Add(string.Format("{0}={1}",
                                                               IMAGE_ADJUST_PARAM_355_TBL[iPos], BWvalue));
                                break;  // 改行は１回でいいので、続きの検索はしない
                            }
                        }
                    }
                    else
                    {
                        // Tags without a comma use the same +2 / -2 rule as set_basic.
                        strStartPos = strSetData.IndexOf(IMAGE_ADJUST_355_TBL[iPos], 0);
                        if (strStartPos >= 0)
                        {
                            strDataMax_Pos = strStartPos + IMAGE_ADJUST_355_TBL[iPos].Length + 2;
                            strDataMax_Size = strSetData.IndexOf("\n", strDataMax_Pos) - strDataMax_Pos - 2;
                            // With no newline after the tag, IndexOf returns -1 and the size goes
                            // negative, so the value ends at the next double quote instead; start
                            // 200 and a quote at 203 give size 3.
                            if (strDataMax_Size < 0)
                            {
                                strDataMax_Size = strSetData.IndexOf("\"", strDataMax_Pos) - strDataMax_Pos;
                            }
                            //Scene.txt ファイルの値取得
                            strWorksz = strSetData.Substring(strDataMax_Pos, strDataMax_Size);
                            listCGIParam.Add(string.Format("{0}={1}",
                                            IMAGE_ADJUST_PARAM_355_TBL[iPos], strWorksz));
                        }
                    }
                }
                // Three requests are queued in order for this group: a get_camdetail read with
                // picture=detail, then two identical image_adjust requests carrying the same
                // joined pairs; returnCode rises by one for the whole group.
                if (listCGIParam.Count > 0)
                {
                    // 配列のサイズを拡張
                    returnCode += 1;

                    // CGI仕様
                    // IMAGE_ADJUST getで設定一覧取得
                    listCGIMethod.Add(1);
                    listCGIName.Add(string.Format("/cgi-bin/get_camdetail"));
                    listCGIParm.Add(string.Format("picture=detail"));

                    //IMAGE_ADJUST 設定変更
                    listCGIMethod.Add(1);
                    listCGIName.Add(string.Format("/cgi-bin/image_adjust"));
                    listCGIParm.Add(CombainCGIParms(listCGIParam));

                    //IMAGE_ADJUST 設定変更
                    listCGIMethod.Add(1);
                    listCGIName.Add(string.Format("/cgi-bin/image_adjust"));
                    listCGIParm.Add(CombainCGIParms(listCGIParam));
                    listCGIParam.Clear();
                }
                #endregion POST image_adjust

                #region POST image_adjust(マスクデータ)
                for (iPos = 0; iPos < IMAGE_ADJUST_355_TBL2.Length; iPos++)
                {
                    strStartPos = 0;
                    strDataMax_Pos = 0;
                    strDataMax_Size = 0;
                    //Tagの取得
                    if (IMAGE_ADJUST_355_TBL2[iPos] == "CGI_IMAGE_ADJUST_MASKAREA")
                    {
                        strStartPos = strSetData.IndexOf(IMAGE_ADJUST_355_TBL2[iPos], 0);

                        if (strStartPos >= 0)
                        {
                            strDataMax_Pos = strStartPos + IMAGE_ADJUST_355_TBL2[iPos].Length + 2;
                            strDataMax_Size = strSetData.IndexOf("\n", strDataMax_Pos) - strDataMax_Pos - 2;
                            if (strDataMax_Size < 0)
                            {
                                strDataMax_Size = strSetData.IndexOf("\"", strDataMax_Pos) - strDataMax_Pos;
                            }
                            //Scene.txt ファイルの値取得
                            string strWorkszTmp = strSetData.Substring(strDataMax_Pos, strDataMax_Size);

                            StringBuilder strBuilder = new StringBuilder();
                            // A 48-character value is read as six groups of eight characters; any
                            // other length uploads twelve zeros, which is six zero bytes.
                            if (strWorkszTmp.Length == 48)
                            {
                                for (int c = 0; c < strWorkszTmp.Length; )
                                {
                                    ushort bit = 0;
                                    int bit_count = 7;
                                    // Within a group the first character is the high bit: each
                                    // digit is shifted by 7 down to 0 and added, and non-digit
                                    // characters add nothing; "10000001" gives 128 + 1 = 0x81 and
                                    // appends "81".
                                    for (int b = 0; b < 8; b++)
                                    {
                                        string str2 = strWorkszTmp.Substring(b + c, 1);
                                        int intTmp;
                                        if (int.TryParse(str2, out intTmp))
                                        {
                                            bit = (ushort)((intTmp << bit_count) + bit);
                                        }
                                        bit_count--;
                                    }
                                    // c++ followed by c + 7 advances exactly eight characters, so
                                    // the outer loop runs six times for 48 characters.
                                    c++;
                                    strBuilder.Append(string.Format("{0:x2}", bit));
                                    c = c + 7;
                                }

                            }
                            else
                            {
                                strBuilder.Append("000000000000");
                            }
                            string strWorkszTmp2 = strBuilder.ToString();
                            // The hex text is uppercased before it is paired with
                            // "mask=set&maskarea".
                            strWorksz = strWorkszTmp2.ToUpper();
                            listCGIParam.Add(string.Format("{0}={1}",
                            IMAGE_ADJUST_PARAM_355_TBL2[iPos], strWorksz));
                        }
                    }
                    else
                    {
                        strStartPos = strSetData.IndexOf(IMAGE_ADJUST_355_TBL2[iPos], 0);

                        if (strStartPos >= 0)
                        {
                            strDataMax_Pos = strStartPos + IMAGE_ADJUST_355_TBL2[iPos].Length + 2;
                            strDataMax_Size = strSetData.IndexOf("\n", strDataMax_Pos) - strDataMax_Pos - 2;
                            if (strDataMax_Size < 0)
                            {
                                strDataMax_Size = strSetData.IndexOf("\"", strDataMax_Pos) - strDataMax_Pos;
                            }
                            //Scene.txt ファイルの値取得
                            strWorksz = strSetData.Substring(strDataMax_Pos, strDataMax_Size);
                            strWorksz = strWorksz.ToUpper();
                            listCGIParam.Add(string.Format("{0}={1}",
                            IMAGE_ADJUST_PARAM_355_TBL2[iPos], strWorksz));
                        }
                    }
                }
                // Same three-request sequence as the image_adjust group but carrying only the mask
                // pair; it is queued after that group, so the general adjustments are listed
                // before the mask.
                if (listCGIParam.Count > 0)
                {
                    // 配列のサイズを拡張
                    returnCode += 1;

                    // CGI仕様
                    // IMAGE_ADJUST getで設定一覧取得
                    listCGIMethod.Add(1);
                    listCGIName.Add(string.Format("/cgi-bin/get_camdetail"));
                    listCGIParm.Add(string.Format("picture=detail"));

                    //IMAGE_ADJUST 設定変更
                    listCGIMethod.Add(1);
                    listCGIName.Add(string.Format("/cgi-bin/image_adjust"));
                    listCGIParm.Add(CombainCGIParms(listCGIParam));

                    //IMAGE_ADJUST 設定変更
                    listCGIMethod.Add(1);
                    listCGIName.Add(string.Format("/cgi-bin/image_adjust"));
                    listCGIParm.Add(CombainCGIParms(listCGIParam));
                    listCGIParam.Clear();
                }
                #endregion POST image_adjust

                #region POST privacymode
                // Privacy tags follow the same +2 / -2 value rule, and all found pairs go into one
                // privacymode request.
                for (iPos = 0; iPos < PRIVACYMODE_355_TBL.Length; iPos++)
                {
                    strStartPos = 0;
                    strDataMax_Pos = 0;
                    strDataMax_Size = 0;
                    //Tagの取得
                    strStartPos = strSetData.IndexOf(PRIVACYMODE_355_TBL[iPos], 0);

                    if (strStartPos >= 0)
                    {
                        strDataMax_Pos = strStartPos + PRIVACYMODE_355_TBL[iPos].Length + 2;
                        strDataMax_Size = strSetData.IndexOf("\n", strDataMax_Pos) - strDataMax_Pos - 2;
                        //Scene.txt ファイルの値取得
                        strWorksz = strSetData.Substring(strDataMax_Pos, strDataMax_Size);
                        listCGIParam.Add(string.Format("{0}={1}",
                                        PRIVACYMODE_PARAM_355_TBL[iPos], strWorksz));
                    }
                }
                if (listCGIParam.Count > 0)
                {
                    // 配列のサイズを拡張
                    returnCode += 1;

                    // CGI仕様
                    listCGIMethod.Add(1);
                    listCGIName.Add(string.Format("/cgi-bin/privacymode"));
                    listCGIParm.Add(CombainCGIParms(listCGIParam));
                    listCGIParam.Clear();
                }
                #endregion POST privacymode

                #region POST back_focus
                strStartPos = 0;
                strDataMax_Pos = 0;
                strDataMax_Size = 0;
                //Tagの取得
                strStartPos = strSetData.IndexOf("CLBW", 0);
                if (strStartPos >= 0)
                {
                    strDataMax_Pos = strStartPos + 6;
                    strDataMax_Size = strSetData.IndexOf("\n", strDataMax_Pos) - strDataMax_Pos - 2;
                    //Scene.txt ファイルの値取得
                    strWorksz = strSetData.Substring(strDataMax_Pos, strDataMax_Size);

                    // 配列のサイズを拡張
                    returnCode += 1;

                    // CGI仕様
                    listCGIMethod.Add(1);
                    listCGIName.Add(string.Format("/cgi-bin/back_focus"));
                    listCGIParm.Add(string.Format("cl_bw={0}", strWorksz));

                }
                #endregion back_focus

                #region POST dist_comp
                strStartPos = 0;
                strDataMax_Pos = 0;
                strDataMax_Size = 0;
                //Tagの取得
                strStartPos = strSetData.IndexOf("DISTCOMP", 0);
                if (strStartPos >= 0)
                {
                    strDataMax_Pos = strStartPos + 10;
                    strDataMax_Size = strSetData.IndexOf("\n", strDataMax_Pos) - strDataMax_Pos - 2;
                    //Scene.txt ファイルの値取得
                    strWorksz = strSetData.Substring(strDataMax_Pos, strDataMax_Size);

                    // 配列のサイズを拡張
                    returnCode += 1;

                    // CGI仕様
                    listCGIMethod.Add(1);
                    listCGIName.Add(string.Format("/cgi-bin/dist_comp"));
                    listCGIParm.Add(string.Format("comp={0}", strWorksz));

                }
                #endregion dist_comp

                #region POST set_vmdarea
                for (iPos = 0; iPos < VMDAREA_355_TBL.Length; iPos++)
                {
                    strStartPos = 0;
                    strDataMax_Pos = 0;
                    strDataMax_Size = 0;
                    //Tagの取得
                    strStartPos = strSetData.IndexOf(VMDAREA_355_TBL[iPos], 0);

                    if (strStartPos >= 0)
                    {
                        strDataMax_Pos = strStartPos + VMDAREA_355_TBL[iPos].Length + 2;
                        strDataMax_Size = strSetData.IndexOf("\n", strDataMax_Pos) - strDataMax_Pos - 2;
                        // A zero-length value is widened to two characters, so a tag whose newline
                        // sits two characters after the value start still sends those two
                        // characters.
                        strDataMax_Size = (strDataMax_Size == 0) ? 2 : strDataMax_Size;

                        //Scene.txt ファイルの値取得
                        strWorksz = strSetData.Substring(strDataMax_Pos, strDataMax_Size);
                        listCGIParam.Add(string.Format("{0}={1}",
                                        VMDAREA_PARAM_355_TBL[iPos], strWorksz));
                    }
                }
                if (listCGIParam.Count > 0)
                {
                    // 配列のサイズを拡張
                    returnCode += 1;

                    // CGI仕様
                    listCGIMethod.Add(1);
                    listCGIName.Add(string.Format("/cgi-bin/set_vmdarea"));
                    listCGIParm.Add(CombainCGIParms(listCGIParam));
                    listCGIParam.Clear();
                }
                #endregion POST set_vmdarea

                // If no tag was found at all, the ref arrays are left exactly as the caller passed
                // them; otherwise they are replaced by new arrays built from the lists.
                if (returnCode > 0)
                {
                    // リターン用
                    iCGIhttpMethod = listCGIMethod.ToArray();
                    strCGIName = listCGIName.ToArray();
                    strCGIParm = listCGIParm.ToArray();
                }

                returnCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException ex)
            {
                WriteAppLog(ex);
                returnCode = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                // Parse errors such as a negative Substring length land here with a fixed error
                // code; nothing queued so far reaches the caller, because the ref arrays are
                // assigned only after every section has run.
                returnCode = DeviceCtrl.MakeDllRetCode(5005, 5002);
            }
            finally
            {
                string strResult = DeviceCtrl.IsSuccess(returnCode) ? "OK" : "NG";

                TimeSpan tsProcTime = DateTime.Now - dtStart;
                System.Diagnostics.Debug.WriteLine(string.Format(
                    "【所要時間】付加情報設定1パラメータ設定: {0}秒 結果:{1}",
                    tsProcTime.TotalSeconds,
                    strResult));
            }
            return returnCode;
        }
        #endregion 1パラメータ設定


        // 3パラメータ設定
        protected override int Setdata3ParamMergeFlgToUpload(string strSetData, List<int> iCGIhttpMethodList, List<string> strCGINameList, List<string> strCGIParmList, List<bool> brebootList, long mergeFlg)
        {
            // Adds nothing to the base behaviour; every argument is passed through unchanged.
            return base.Setdata3ParamMergeFlgToUpload(strSetData, iCGIhttpMethodList, strCGINameList, strCGIParmList, brebootList, mergeFlg);
        }


        #region カメラ部データ設定

        // カメラ部データ設定
        protected override int UploadCamEvr2(IPAddress ipAddr, ref int idataNum, ref string[] strEEPROM, ref string[] strByte, ref string[] strCamEvr, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            // returnCode holds the raw HttpPost result inside the loop and is replaced by the
            // success code only after every entry was posted.
            int returnCode = 0;
            DateTime dtStart = DateTime.Now;

            try
            {
                //通信準備
                string AdminPassword = m_strAdminPassword;
                string AdminUserName = m_strAdminUserName;
                int m_nHttpPortNoX = m_nHttpPortNo;
                ProtocolHttp ProtoHttp = new ProtocolHttp(ipAddr, m_nHttpPortNoX, AdminUserName, AdminPassword);

                if (bHttps == true)
                {
                    ProtoHttp.HostAddressHttps = Lorvolin.Bus.AdminConsole.AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes());
                }

                //Camera部設定一覧取得
                for (int i = 0; i < idataNum; i++)
                {
                    int intStatusCode = -1;
                    string strResult = string.Empty;
                    // Each of the first idataNum entries of strEEPROM, strByte and strCamEvr forms
                    // one write request, so all three arrays need at least idataNum elements; with
                    // idataNum 0 nothing is sent and success is returned.
                    string strCamEvrParm = string.Format("mode=we&add={0}&size={1}&data={2}",
                                            strEEPROM[i], strByte[i], strCamEvr[i]);
                    returnCode = ProtoHttp.HttpPost("/cgi-bin/cam_evr", string.Empty,
                                    strCamEvrParm,
                                            ref intStatusCode, ref strResult, bHttps);

                    // The first failed post logs the URI, parameters, HTTP status, response and OS
                    // error, then returns at once, so later entries are not written; the finally
                    // block still runs and logs the timing.
                    if (ProtoHttp.IsSuccess(returnCode) == false)
                    {
                        SharedInstance.AppLog.WriteOld(string.Format("CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}",
                            ProtoHttp.UriText, "/cgi-bin/cam_evr", strCamEvrParm,
                            intStatusCode, strResult, ProtoHttp.LastOsError));

                        return DeviceCtrl.MakeDllRetCode(5005, returnCode);
                    }
                }
                returnCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException ex)
            {
                WriteAppLog(ex);
                // Unlike the download methods, an AdminConsoleException here is reported with the
                // same fixed code as any other exception rather than with its own ErrorCode.
                returnCode = DeviceCtrl.MakeDllRetCode(5005, 5002);
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                returnCode = DeviceCtrl.MakeDllRetCode(5005, 5002);
            }
            finally
            {
                string strResult = DeviceCtrl.IsSuccess(returnCode) ? "OK" : "NG";

                TimeSpan tsProcTime = DateTime.Now - dtStart;
                System.Diagnostics.Debug.WriteLine(string.Format(
                    "【所要時間】カメラ部設定アップロード: {0}秒 IPv4Address:{1} 結果:{2}",
                    tsProcTime.TotalSeconds,
                    Lorvolin.Bus.AdminConsole.AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes()),
                    strResult));
            }

            return returnCode;
        }
        #endregion カメラ部データ設定


        /// <summary>
        /// Rebuilds the static table with a single row holding address 0x0228 and size 0x02 in hex;
        /// calling it again just replaces the array with an identical one.
        /// </summary>
        protected override void CamEvrAddrSizeSet()
        {
            //HEX（Address,Size）
            CAM_EXZOOM_509_DAT = new int[,]
            {
                {0x0228, 0x02, 0} //エリアズーム
            };
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool CamEvrAddrSizeGet(int GetCamEvrProcCnt, ref string Addr, ref string Size)
        {
            // Counts below 1 index the single row, and a negative count makes the array access
            // throw; the address is formatted by __hex_box as a short and the size as an sbyte,
            // while counts of 1 or more return false and leave Addr and Size untouched.
            if (GetCamEvrProcCnt < 1)
            {
                Addr = SaCamStdafx2.__hex_box((short)CAM_EXZOOM_509_DAT[GetCamEvrProcCnt, 0]);
                Size = SaCamStdafx2.__hex_box((sbyte)CAM_EXZOOM_509_DAT[GetCamEvrProcCnt, 1]);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fixes the setup file name and root folder for this model in inherited fields; both are
        /// constants, so repeated calls change nothing further.
        /// </summary>
        protected override void SetFTPInfo()
        {
            //DownloadAction
            m_NewSetupFileName = "iprosetup.dat";
            m_SetupFolerName = "C:\\";
        }

    }
}
