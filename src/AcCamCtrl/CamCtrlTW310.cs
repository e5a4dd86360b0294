/*
 * Handles setup data for the TW310 model, which replaces the inherited upload builder with one for
 * image adjustment and mask settings. Setdata1ParamToUpload scans the setup text for the keys
 * listed in two tables and queues camera CGI requests, turning a 48-digit binary mask into 12 hex
 * digits. GetSetdata_Mask reads the current mask from the camera over HTTP and appends it to the
 * setup bytes as a CGI_IMAGE_ADJUST_MASKAREA record, the shape that the upload builder parses. The
 * camera part is left empty: the flag-merge upload returns 0, and GetCamEvr nulls its buffers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
  /// <summary>
  /// 品番 タフボール60万台Exの設定情報操作クラスクラス(v10)
  /// </summary>
  public class CamCtrlTW310 : CamCtrlSP306
  {
    /// <summary>
    /// カテゴリ別1項目単位 パラメータ変換テーブル
    /// </summary>
    protected static string[] IMAGE_ADJUST_TW310_TBL = new string[] {
      "WHITEBAL"   , "APERTURE"    ,  "SENSITIVITY" , "BLC"      , "ALCELC",
      "WDR"        , "SHUTTER"     ,  "AGC"         , "DNR"      , "CHROMA",
      "PEDESTAL"   , "BW,"         ,  "BWLEVEL"     , "BWTIME"   , "DARKCOMP",
      "FACESD"     , "RVOL"        ,  "BVOL"
    };
    /// <summary>
    /// Index-aligned with IMAGE_ADJUST_TW310_TBL: the setup key at index i is sent as the CGI
    /// parameter at index i, so entries must be added or removed in pairs. The key BW, includes its
    /// comma so that it cannot match the start of BWLEVEL or BWTIME.
    /// </summary>
    protected static string[] IMAGE_ADJUST_PARAM_TW310_TBL = new string[] {
      "whitebalance",   "sharpness",   "slowshutter",   "blc",       "alc_elc",
      "sd",             "shutter",     "agc",           "dnr",       "chroma",
      "pedestal",       "black_white", "black_white_level", "black_white_time",  "dark_revise",
      "sd_face",        "rvol",         "bvol"
    };

    /// <summary>
    /// カテゴリ別1項目単位 パラメータ変換テーブル(1項目複数パラメータ)
    /// </summary>
    protected static string[] IMAGE_ADJUST_TW310_TBL2 = new string[] {
      "CGI_IMAGE_ADJUST_MASKAREA"
    };
    /// <summary>
    /// Pairs with IMAGE_ADJUST_TW310_TBL2; because the parameter text itself holds mask=set, the
    /// request carries that flag together with the maskarea value.
    /// </summary>
    protected static string[] IMAGE_ADJUST_PARAM_TW310_TBL2 = new string[] {
      "mask=set&maskarea"
    };

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CamCtrlTW310()
    {
      this.m_NewSetupFileName = "tw310setup.dat";
      this.m_SetupFolerName   = "C:\\";
    } // CamCtrlTW310

    /// <summary>
    /// 品名
    /// </summary>
    public override int ModelNo
    {
      get
      {
        return (int)DeviceCtrl.EN_MODEL_ID.TW310;
      }
    } // ModelNo

    // ビジネスロジック関連
    /// <summary>
    /// 設定情報アップロード用付加情報設定1用のセットパラメータ要素作成
    /// </summary>
    protected override int Setdata1ParamToUpload(string strSetData, ref int[] iCGIhttpMethod, ref string[] strCGIName, ref string[] strCGIParm)
    {
      // Does not call the base builder, so the returned arrays hold the caller's requests plus
      // only the TW310 image-adjust groups built here.
      int iRet = (int)DeviceCtrl.EN_DLL_RET.OK;
      int i, j;
      int nPos = 0;
      int nStartIndex = 0;
      int nEndIndex = 0;
      string strVal = "";
      string strVal2, strVal3;
      StringBuilder binaryStr = null;
      int nDecimalNo;
      int nGcr;
      int nGcol;
      int iListCnt = 0;
      List<string> setAryVal = new List<string>();
      List<int> intAryMethod = new List<int>();
      List<string> strAryName = new List<string>();
      List<string> strAryParam = new List<string>();
      DateTime stTimeStat = DateTime.Now;

      try
      {
        // API戻り値作成用状態出力パラメータ(API引数順)のリストを操作
        for (i = 0; i < iCGIhttpMethod.Length; i++)
        {
          // Copies the caller's requests first so that the new groups follow them; strCGIName and
          // strCGIParm must be at least as long as iCGIhttpMethod.
          intAryMethod.Add(iCGIhttpMethod[i]);
          strAryName.Add(strCGIName[i]);
          strAryParam.Add(strCGIParm[i]);
        }

        // 画質調整関連設定を情報 パラメータ変換テーブル1項目について設定
        for (i = 0; i < IMAGE_ADJUST_TW310_TBL.Length; i++)
        {
          nPos = 0;
          nStartIndex = 0;
          nEndIndex = 0;

          // BW, counts only where it starts a line. A match whose preceding character is not a
          // line feed is skipped, and the search resumes one character past it.
          if (IMAGE_ADJUST_TW310_TBL[i] == "BW,")
          {
            while (nPos <= strSetData.Length)
            {
              nPos = strSetData.IndexOf(IMAGE_ADJUST_TW310_TBL[i], nPos);
              if (nPos < 0) { break; }
              strVal2 = strSetData.Substring(nPos - 1, 1);
              if (strVal2 == "\n")
              {
                // The key already ends with its comma, so only one more character is skipped
                // before the value, against two for the other keys. The length again stops two
                // characters before the next line feed.
                nStartIndex = nPos + IMAGE_ADJUST_TW310_TBL[i].Length + 1;
                nEndIndex = strSetData.IndexOf("\n", nStartIndex) - 2 - nStartIndex;

                strVal3 = strSetData.Substring(nStartIndex, nEndIndex);

                setAryVal.Add(string.Format("{0}={1}", IMAGE_ADJUST_PARAM_TW310_TBL[i], strVal3));

                break;
              }
              nPos++;
            }
          }
          else
          {
            // Other keys use their first occurrence anywhere in the text. The value runs from two
            // characters after the key to two characters before the next line feed, so a line such
            // as WDR,"2"\r\n yields 2.
            nPos = strSetData.IndexOf(IMAGE_ADJUST_TW310_TBL[i], 0);
            if (nPos >= 0)
            {
              nStartIndex = nPos + IMAGE_ADJUST_TW310_TBL[i].Length + 2;
              nEndIndex = strSetData.IndexOf("\n", nStartIndex) - 2 - nStartIndex;

              strVal = strSetData.Substring(nStartIndex, nEndIndex);

              setAryVal.Add(string.Format("{0}={1}", IMAGE_ADJUST_PARAM_TW310_TBL[i], strVal));
            }
          }
        }
        // A group is queued when any key matched: a get_camdetail request with picture=detail,
        // then the same image_adjust request twice, each carrying every matched parameter joined
        // by CombainCGIParms.
        if (setAryVal.Count > 0)
        {
          iListCnt++;
          intAryMethod.Add((int)DeviceCtrl.HttpMethods.Get);
          strAryName.Add(string.Format("/cgi-bin/get_camdetail"));
          strAryParam.Add(string.Format("picture=detail"));
          intAryMethod.Add((int)DeviceCtrl.HttpMethods.Get);
          strAryName.Add(string.Format("/cgi-bin/image_adjust"));
          strAryParam.Add(CombainCGIParms(setAryVal));
          intAryMethod.Add((int)DeviceCtrl.HttpMethods.Get);
          strAryName.Add(string.Format("/cgi-bin/image_adjust"));
          strAryParam.Add(CombainCGIParms(setAryVal));
          // 初期化
          setAryVal.Clear();
        }

        // 画質調整関連設定を情報(SETUPINFO.DAT)設定 1項目に複数パラメータ
        for (j = 0; j < IMAGE_ADJUST_TW310_TBL2.Length; j++)
        {
          // setAryVal was cleared after the first group, so the mask parameters form a separate
          // group with their own get_camdetail and image_adjust requests.
          nPos = 0;
          nStartIndex = 0;
          nEndIndex = 0;

          // マスク
          if (IMAGE_ADJUST_TW310_TBL2[j] == "CGI_IMAGE_ADJUST_MASKAREA")
          {
            nPos = strSetData.IndexOf(IMAGE_ADJUST_TW310_TBL2[j], 0);
            if (nPos >= 0)
            {
              nStartIndex = nPos + IMAGE_ADJUST_TW310_TBL2[j].Length + 2;

              // マスク改造対応 START @@@@@
              nEndIndex = strSetData.IndexOf("\n", nStartIndex) - 2 - nStartIndex;
              // When no line feed follows, IndexOf returns -1 and the length goes negative, so the
              // value ends at the next double quote instead. This matches a record appended by
              // GetSetdata_Mask, which ends without a line feed.
              if (nEndIndex < 0) { nEndIndex = strSetData.IndexOf("\"", nStartIndex) - nStartIndex; }
              // マスク改造対応 END @@@@@

              strVal = strSetData.Substring(nStartIndex, nEndIndex);
              // データ16進変換。ビット単位で比較するため、2進数->16進数に変換
              binaryStr = new StringBuilder();
              // マスク改造対応 START @@@@@
              if (strVal.Length == 48)
              {
                // A 48-character value is read as 48 binary digits and packed eight at a time into
                // 6 bytes, with the first digit as the most significant bit.
                for (int u = 0; u < strVal.Length; u = u + 8)
                {
                  nDecimalNo = 0;
                  nGcol = 8 - 1;
                  for (nGcr = 0; nGcr < 8; nGcr++)
                  {
                    strVal2 = strVal.Substring(nGcr + u, 1);
                    if (int.TryParse(strVal2, out int nTryVal))
                    {
                      // Each digit is shifted into bit nGcol, counting down from 7, and a
                      // character that is not a digit adds nothing. For 10000001 this gives 128 +
                      // 1 = 129, written as 81.
                      nDecimalNo = (nTryVal << nGcol) + nDecimalNo;
                    }
                    nGcol--;
                  }
                  // Each byte becomes two lowercase hex digits, so a full mask gives 12
                  // characters; the ToUpper call below turns them into uppercase.
                  binaryStr.Append(string.Format("{0:x2}", nDecimalNo));
                }
              }
              else
              {
                // Any other length sends twelve zero digits, the same width as a converted mask,
                // instead of failing.
                binaryStr.Append("000000000000");
              }
              // マスク改造対応 END @@@@@

              strVal = binaryStr.ToString();
              strVal = strVal.ToUpper();
              setAryVal.Add(string.Format("{0}={1}", IMAGE_ADJUST_PARAM_TW310_TBL2[j], strVal));
            }
          }
          else
          {
            // Entries other than the mask key are sent as their raw text in uppercase, using the
            // same end rules.
            nPos = strSetData.IndexOf(IMAGE_ADJUST_TW310_TBL2[j], 0);
            if (nPos >= 0)
            {
              nStartIndex = nPos + IMAGE_ADJUST_TW310_TBL2[j].Length + 2;

              // マスク改造対応 START @@@@@
              nEndIndex = strSetData.IndexOf("\n", nStartIndex) - 2 - nStartIndex;
              if (nEndIndex < 0) { nEndIndex = strSetData.IndexOf("\"", nStartIndex) - nStartIndex; }
              // マスク改造対応 END @@@@@

              strVal = strSetData.Substring(nStartIndex, nEndIndex);
              strVal = strVal.ToUpper();
              setAryVal.Add(string.Format("{0}={1}", IMAGE_ADJUST_PARAM_TW310_TBL2[j], strVal));
            }

          }
        }
        // Queues the mask group in the same three-request form as the first group.
        if (setAryVal.Count > 0)
        {
          iListCnt++;
          intAryMethod.Add((int)DeviceCtrl.HttpMethods.Get);
          strAryName.Add(string.Format("/cgi-bin/get_camdetail"));
          strAryParam.Add(string.Format("picture=detail"));
          intAryMethod.Add((int)DeviceCtrl.HttpMethods.Get);
          strAryName.Add(string.Format("/cgi-bin/image_adjust"));
          strAryParam.Add(CombainCGIParms(setAryVal));
          intAryMethod.Add((int)DeviceCtrl.HttpMethods.Get);
          strAryName.Add(string.Format("/cgi-bin/image_adjust"));
          strAryParam.Add(CombainCGIParms(setAryVal));
          // 初期化
          setAryVal.Clear();
        }

        // パラメータリストからプロトコルに渡すパラメータ配列を作成
        if (iListCnt > 0)
        {
          // The arrays are replaced only when at least one group was queued; otherwise the
          // caller's arrays stay as they were.
          iCGIhttpMethod = intAryMethod.ToArray();
          strCGIName = strAryName.ToArray();
          strCGIParm = strAryParam.ToArray();
        }
        iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.EN_DLL_CALL.CALL, (int)DeviceCtrl.EN_DLL_RET.OK);
      }
      catch (AdminConsoleException wApp)
      {
        WriteAppLog(wApp);
        iRet = wApp.ErrorCode;
      }
      catch (Exception ex)
      {
        WriteAppLog(ex);
        iRet = DeviceCtrl.MakeDllRetCode(5005, (int)DeviceCtrl.EN_DLL_RET.INTERNAL_ERROR);
      }
      finally
      {
        string strResult;
        if (true == DeviceCtrl.IsSuccess(iRet)) { strResult = "OK"; } else { strResult = "NG"; };

        TimeSpan stElapsed = DateTime.Now - stTimeStat;
        Debug.WriteLine(string.Format("【所要時間】付加情報設定1パラメータ設定: {0}秒 結果:{1}", stElapsed.TotalSeconds, strResult));
      }
      return iRet;
    } // Setdata1ParamToUpload

    /// <summary>
    /// 設定情報アップロード用付加情報設定3フラグ情報用のセットパラメータ要素作成
    /// </summary>
    protected override int Setdata3ParamMergeFlgToUpload(string strSetData, List<int> iCGIhttpMethodList, List<string> strCGINameList, List<string> strCGIParmList, List<bool> brebootList, long mergeFlg)
    {
      // カメラ部は持たない
      return 0;
    } // Setdata3ParamMergeFlgToUpload

    /// <summary>
    /// 付加情報設定2_0画質調整情報(SETUPINFO.DAT)設定 取得データ作成
    /// </summary>
    protected override int GetSetdata_Mask(System.Net.IPAddress ipAddr, ref byte[] resData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bHttps)
    {
      // Reads the current mask from the camera and appends it to resData, which must be non-null
      // on entry because its length is read.
      int iRet = (int)DeviceCtrl.EN_DLL_RET.OK;
      DateTime stTimeStat = DateTime.Now;

      try
      {
        // マスク情報は独自アクセスしか操作できないのでHTTPで取得
        StdProtocolCommon.ResponseTypes eResType = StdProtocolCommon.ResponseTypes.String;  
        ProtocolHttp wHttpAccess = null;
        WebResult wWebRes = null;

        string strPassWord = this.m_strAdminPassword;
        string strUserName = this.m_strAdminUserName;
        int nPortNo = this.m_nHttpPortNo;
        
        // Uses the stored admin user name, password and HTTP port. For HTTPS, the host address is
        // also set as a dotted string built from the address bytes.
        wHttpAccess = new ProtocolHttp(ipAddr, nPortNo, strUserName, strPassWord);

        if (bHttps == true)
          wHttpAccess.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());

        // The response text is searched below for a var sMaskArea= assignment.
        wWebRes = wHttpAccess.HttpGet("/cgi-bin/image_adjust?mask=start", eResType, bHttps);

        // A non-success HTTP status becomes an error code built from GET_SETDATA1 and the status
        // code, which is returned through the catch below.
        if (wHttpAccess.IsSuccess(wWebRes.StatusCode) == false) { throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.EN_DLL_CALL.GET_SETDATA1, wWebRes.StatusCode)); }

        string strWeb1 = string.Copy(wWebRes.ResponseString);

        // マスク改造対応 START @@@@@
        int nPos = 0;
        int nStartIndex = 0;
        int nEndIndex = 0;
        Encoding hStrEnc = Encoding.UTF8;

        nPos = strWeb1.IndexOf("var sMaskArea=", nPos);
        // 14 is the length of var sMaskArea=, so the value starts right after the equals sign and
        // runs up to the next semicolon.
        nStartIndex = nPos + 14;
        nEndIndex = strWeb1.IndexOf(";", nStartIndex) - nStartIndex;
        string strVal = strWeb1.Substring(nStartIndex, nEndIndex);

        Byte[] strWebTmp = null;

        string strOut = null;
        // The record is the key, a comma and the raw value, with no line feed; the upload builder
        // reads it by skipping two characters after the key.
        strOut = "CGI_IMAGE_ADJUST_MASKAREA" + "," + strVal;
        strWebTmp = new byte[hStrEnc.GetByteCount(strOut)];
        strWebTmp = hStrEnc.GetBytes(strOut);

        // The old bytes come first and the encoded record follows them, so earlier records keep
        // their positions.
        Byte[] strWebSetup = new byte[resData.Length + strWebTmp.Length];

        for (int i = 0; i < resData.Length; i++)
        {
          strWebSetup[i] = resData[i];
        }

        for (int i = 0; i < strWebTmp.Length; i++)
        {
          strWebSetup[resData.Length + i] = strWebTmp[i];
        }
        // マスク改造対応 END @@@@@

        resData = strWebSetup;

        iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.EN_DLL_CALL.CALL, (int)DeviceCtrl.EN_DLL_RET.OK);
      }
      catch (AdminConsoleException wApp)
      {
        WriteAppLog(wApp);
        iRet = wApp.ErrorCode;
      }
      catch (Exception ex)
      {
        WriteAppLog(ex);
        // Unexpected exceptions here use GET_SETDATA1 instead of 5005 as the call part of the
        // code.
        iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.EN_DLL_CALL.GET_SETDATA1, (int)DeviceCtrl.EN_DLL_RET.INTERNAL_ERROR);
      }
      finally
      {
        string strResult;
        if (true == DeviceCtrl.IsSuccess(iRet)) { strResult = "OK"; } else { strResult = "NG"; };

        TimeSpan stElapsed = DateTime.Now - stTimeStat;
        Debug.WriteLine(string.Format("【所要時間】付加情報設定2のマスク値データ取得: {0}秒 IPv4Address:{1} 結果:{2}", stElapsed.TotalSeconds, ConvertIp.ToString(ipAddr.GetAddressBytes()), strResult));
      }
      return iRet;
    } // GetSetdata_Mask

    /// <summary>
    /// 付加情報設定3カメラ部情報群取得
    /// </summary>
    protected override int GetCamEvr(System.Net.IPAddress ipAddr, ref byte[] numData, ref byte[] addData, ref byte[] sizeData, ref byte[] resData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bHttps)
    {
      int iRet = (int)DeviceCtrl.EN_DLL_RET.OK;
      DateTime stTimeStat = DateTime.Now;

      try
      {
        // This model returns no camera-part data: all four buffers are set to null, and OK is
        // reported without any request to the camera.
        addData = null;
        sizeData = null;
        resData = null;
        numData = null;

        iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.EN_DLL_CALL.CALL, (int)DeviceCtrl.EN_DLL_RET.OK);

      }
      catch (AdminConsoleException wApp)
      {
        WriteAppLog(wApp);
        iRet = wApp.ErrorCode;
      }
      catch (Exception ex)
      {
        WriteAppLog(ex);
        iRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.EN_DLL_CALL.GET_SETDATA1, (int)DeviceCtrl.EN_DLL_RET.INTERNAL_ERROR);
      }
      finally
      {
        string strResult;
        if (true == DeviceCtrl.IsSuccess(iRet)) { strResult = "OK"; } else { strResult = "NG"; };

        TimeSpan stElapsed = DateTime.Now - stTimeStat;
        Debug.WriteLine(string.Format("【所要時間】カメラ部データ取得: {0}秒 IPv4Address:{1} 結果:{2}", stElapsed.TotalSeconds, ConvertIp.ToString(ipAddr.GetAddressBytes()), strResult));
      }
      return iRet;
    } // GetCamEvr

  }
}
