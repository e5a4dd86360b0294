/*
 * Extends the SC384 camera controller so that building the set-data-1 upload parameters runs the
 * shared base step first and then an SC384v18 step. Both steps fill the same ref arrays of HTTP
 * methods, CGI names and parameters. A failure in either step is logged and returned as a DLL
 * return code instead of an exception, and the elapsed time is written to debug output together
 * with an OK or NG label.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Web;
using System.Net.Sockets;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    public class CamCtrlSC384v18 : CamCtrlSC384
    {
        protected override Int32 Setdata1ParamToUpload(
                                    string strSetData,
                                    ref Int32[] iCGIhttpMethod,
                                    ref string[] strCGIName,
                                    ref string[] strCGIParm)
        {
            Int32 nRet = 0;

            string strResult;
            DateTime start = DateTime.Now;
            bool chkresult = true;

            // The base step must succeed before the SC384v18 step adds its parameters to the same
            // arrays. If either step returns a non-success code, that code is thrown, so the chain
            // stops and the catch below returns the code unchanged.
            try
            {
                //設定変更の共通的な部分
                nRet = base.Setdata1ParamToUpload(strSetData, ref iCGIhttpMethod, ref strCGIName, ref strCGIParm);
                if (!DeviceCtrl.IsSuccess(nRet))
                    throw new AdminConsoleException(nRet);

                //設定 比較してCGIを送る
                nRet = Setdata1ParamToUploadSC384v18(strSetData, ref iCGIhttpMethod, ref strCGIName, ref strCGIParm);
                if (!DeviceCtrl.IsSuccess(nRet))
                    throw new AdminConsoleException(nRet);
            }
            catch (AdminConsoleException ex)
            {
                WriteAppLog(ex);
                nRet = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                // Any exception other than AdminConsoleException is logged and mapped to an
                // STC_MODE internal program error code.
                WriteAppLog(ex);
                nRet = DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.STC_MODE, DeviceCtrl.DetailCode.INTERNAL_PRG_ERROR);
            }
            finally
            {
                // 最後に処理時間を出力する。
                if (chkresult == DeviceCtrl.IsSuccess(nRet))
                    strResult = "OK";
                else
                    strResult = "NG";
                // The timing covers both steps and any error handling. Because chkresult is true,
                // the label set above is OK exactly when nRet is a success code.
                System.TimeSpan timeupdate = DateTime.Now - start;
                System.Diagnostics.Debug.WriteLine(
                    string.Format("【所要時間】付加情報設定1パラメータ設定: {0}秒 結果:{1}", timeupdate.TotalSeconds, strResult));
            }

            return nRet;
        }
    }
}
