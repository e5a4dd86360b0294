/*
 * Adds the patrol auto-focus setting to the SW598 upload chain. Setdata1ParamToUpload first runs
 * the inherited v15 chain, and then Setdata1ParamToUploadAF reads the PATROL_AF value from the
 * setup text and queues it as one GET to /cgi-bin/set_patrol. Every stage shares three parallel
 * ref arrays (HTTP method, CGI path and parameter string) that stay index-aligned. Each stage
 * either leaves these arrays as they were or replaces them with longer copies.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
  /// <summary>
  /// 品番 SW598のカメラ制御の設定情報操作クラスクラス(v16)
  /// </summary>
  public class CamCtrlSW598v16 : CamCtrlSW598v15
  {
    /// <summary>
    /// 離線追跡AF関連設定を情報(SETUPINFO.DAT) パラメータ変換テーブル
    /// </summary>
    protected static string[] SET_AF_TBL = new string[] {
      "PATROL_AF",
    };
    /// <summary>
    /// Index-aligned with SET_AF_TBL: the setup key at index i becomes the CGI parameter name at
    /// index i, so the two arrays must grow together.
    /// </summary>
    protected static string[] SET_PARAM_AF_TBL = new string[] {
      "auto_focus",
    };

    /// <summary>
    /// 付加情報設定1用のセットパラメータ要素作成
    ///   ＠supplement.jsonファイルのパラメータを作成する。
    ///   ＠AdvancedPanTiltMaxSpeed.
    /// </summary>
    protected override int Setdata1ParamToUpload(string strSetData, ref int[] iCGIhttpMethod, ref string[] strCGIName, ref string[] strCGIParm)
    {
      int iRet = 0;
      DateTime stTimeStat = DateTime.Now;
      try
      {
        WriteAppLog("【" + GetType().Name + ".Setdata1ParamToUpload" + "】" + "設定情報アップロード用付加情報設定1"
          + " LatestVer=" + m_strLatestVersion
          + " CamVer=" + m_strCameraVersion);

        iRet = base.Setdata1ParamToUpload(strSetData, ref iCGIhttpMethod, ref strCGIName, ref strCGIParm);
        if (DeviceCtrl.IsSuccess(iRet) == false) { throw new AdminConsoleException(iRet); }

        // ★★★拡張４
        iRet = Setdata1ParamToUploadAF(strSetData, ref iCGIhttpMethod, ref strCGIName, ref strCGIParm);
        // Runs only after the earlier stages have succeeded, so the set_patrol entry lands after
        // every request they queued.
        if (DeviceCtrl.IsSuccess(iRet) == false) { throw new AdminConsoleException(iRet); }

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
    /// 付加情報設定1用のセットパラメータ要素生成（情報設定ファイルから取得した情報より生成）
    /// </summary>
    protected int Setdata1ParamToUploadAF(string strSetData, ref int[] iCGIhttpMethod, ref string[] strCGIName, ref string[] strCGIParm)
    {
      int iRet = (int)DeviceCtrl.EN_DLL_RET.OK;
      int i;
      int nPos = 0;
      int nStartIndex = 0;
      int nEndIndex = 0;
      string strVal = "";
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
          // Copies the caller's requests first so that new ones are appended after them;
          // strCGIName and strCGIParm must be at least as long as iCGIhttpMethod.
          intAryMethod.Add(iCGIhttpMethod[i]);
          strAryName.Add(strCGIName[i]);
          strAryParam.Add(strCGIParm[i]);
        }

        // 離線追跡AF関連設定を情報(SETUPINFO.DAT)設定 取得データ作成
        for (i = 0; i < SET_AF_TBL.Length; i++)
        {
          nPos = 0;
          nStartIndex = 0;
          nEndIndex = 0;

          // Only the first occurrence of the key anywhere in the text is used.
          nPos = strSetData.IndexOf(SET_AF_TBL[i], 0);
          if (nPos >= 0)
          {
            // The value starts two characters after the key and stops two characters before the
            // next line feed. For a line such as PATROL_AF,"1"\r\n, the start skips the comma and
            // the quote, and the length stops before the closing quote and the carriage return,
            // which gives 1. With no line feed after the key, the length goes negative and
            // Substring throws, so the general catch returns 5005 with INTERNAL_ERROR.
            nStartIndex = nPos + SET_AF_TBL[i].Length + 2;
            nEndIndex = strSetData.IndexOf("\n", nStartIndex) - 2 - nStartIndex;

            strVal = strSetData.Substring(nStartIndex, nEndIndex);

            setAryVal.Add(string.Format("{0}={1}", SET_PARAM_AF_TBL[i], strVal));
          }
        }
        // At most one set_patrol request is added, and it carries every matched parameter joined
        // by CombainCGIParms.
        if (setAryVal.Count > 0)
        {
          iListCnt++;
          intAryMethod.Add((int)DeviceCtrl.HttpMethods.Get);
          strAryName.Add(string.Format("/cgi-bin/set_patrol"));
          strAryParam.Add(CombainCGIParms(setAryVal));

          // 初期化
          setAryVal.Clear();
        }

        // パラメータリストからプロトコルに渡すパラメータ配列を作成
        if (iListCnt > 0)
        {
          // When nothing matched, the caller's arrays are left untouched instead of being
          // replaced.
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
    } // Setdata1ParamToUploadAF

  }
}
