/*
 * Extends the SW598 upload builder by running the inherited Setdata1ParamToUpload and then
 * Setdata1ParamToUploadHlc on the same setup text and the same three ref arrays, so both stages
 * add to one CGI request list. A failure code from either stage stops the chain and is returned.
 * The elapsed time, with OK or NG, is written to the debug output.
 */
using System;
using System.Diagnostics;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
  /// <summary>
  /// 品番 SW598のカメラ制御の設定情報操作クラスクラス(v15)
  /// </summary>
  public class CamCtrlSW598v15 : CamCtrlSW598
  {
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
        // Throwing here skips the second stage. The catch below turns the exception back into its
        // own error code, so the caller receives the first failing stage's code unchanged.
        if (DeviceCtrl.IsSuccess(iRet) == false) { throw new AdminConsoleException(iRet); }

        // ★★★拡張２
        iRet = Setdata1ParamToUploadHlc(strSetData, ref iCGIhttpMethod, ref strCGIName, ref strCGIParm);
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
        // Any other exception is reported with the fixed call part 5005 and INTERNAL_ERROR.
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

  }
}
