/*
 * Controls one recorder model on the EU EHL line. It fixes the model number and the
 * binary-conversion id, and it replaces the inherited setup download with one that only fetches
 * the file. DownloadProperty stores the caller's credentials and ports in inherited fields and
 * builds a file name from the device name, address and version. It downloads that single file
 * through DownloadSetupFile_Https and reports the outcome as a DLL return code. Unlike
 * RecCtrlEUEHLv10x.DownloadProperty, it runs no conversion into ViewingData, and it fills fileName
 * only after the download succeeds.
 */
using System;
using System.Net;
using System.Diagnostics;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcForms;

namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    /// <summary>
    /// クラス　（継承ラインのクラス）
    /// </summary>
    public class RecCtrlEU101v10x : RecCtrlEUEHLv10x
    {
        /// <summary>
        /// プロパティ
        /// </summary>
        public override int ModelNo
        {
            get
            {
                // Fixed model number for this class; the EU201 and EU301 classes return 26 and 27.
                return 25;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RecCtrlEU101v10x()
        {
            // The base constructor has already run by now and set the setup folder and file names.
            // If the body throws before bSuccess becomes true, the finally block disposes the base
            // before the exception leaves.
            bool bSuccess = false;
            try
            {
				// Replaces the 0 that RecCtrlEUEHLv10x leaves in this field; the base
				// DownloadProperty passes this id to BinaryConvertText.
				m_BinaryModelId = 14;
                bSuccess = true;
            }
            finally
            {
                if (bSuccess == false)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// 端末設定値取得
        /// 継承するクラスが必要のため、定義。
        /// </summary>
        /// <param name="iPAddr">IPAddress</param>
        /// <param name="httpPortNo">HTTPポート</param>
        /// <param name="ftpPortNo">FTPポート</param>
        /// <param name="userName">ユーザ名</param>
        /// <param name="password">パスワード</param>
        /// <param name="rootSavePath">用途別ルートフォルダパス</param>
        /// <param name="modelName">フォーマット中 or HDDのセット中を取得</param>
        /// <param name="fileName">ダウンロード時に保存するファイル名を返却する</param>
        /// <param name="getInfo">編集中（編集したかどうかの情報取得）/編集終了 の出力情報</param>
        /// <param name="bHttps">HTTPS通信フラグ</param>
        /// <param name="httpsPortNo">HTTPSポート</param>
        /// <returns>結果</returns>
        public override int DownloadProperty(IPAddress iPAddr, int httpPortNo, int ftpPortNo
            , string userName, string password
            , string rootSavePath, string modelName, ref string fileName, ref DeviceCtrl.StGetInfo getInfo, bool bHttps, int httpsPortNo)
        {
            int retVal = DeviceCtrl.MakeDllRetCode(5000, 5000);
            string strFileName = null;
            AdminConsoleException adminEx = null;
            Exception genEx = null;
            string strSetup = null;

            try
            {
                //メンバ変数　退避
                m_strAdminUserName = userName;
                m_strAdminPassword = password;
                m_nFtpPortNo = ftpPortNo;
                m_nHttpPortNo = httpPortNo;

                //ファイル名のセット
                strFileName = String.Empty;

                //HTTPS通信の対応かどうか
                if (DeviceCtrl.DeviceCtrlFailOverState == (int)DeviceCtrl.FailOverState.NotActive)
                {
                    //HTTPS対応を行わない（HTTP通信）
                    strFileName = @"{0:s}_{1:s}_v{2:s}.nsb";
                }
                else
                {
                    //Cam対応とするが、実際はHTTP対応なので設定は行わない（HTTP）
                    strFileName = @"{0:s}_{1:s}_v{2:s}.bin";
                }

                // With .nsb chosen, a device name ABC and version 1.02 give ABC_<address
                // text>_v1.02.nsb; the .bin form differs only in its extension. A null iPAddr
                // throws here and ends in the generic catch below.
                strSetup = string.Format(strFileName
                        , getInfo.name
                        , ConvertIp.ToString(iPAddr.GetAddressBytes())
                        , getInfo.ver);

                //ダウンロード
                retVal = DownloadSetupFile_Https(iPAddr, rootSavePath, new[] { strSetup }, bHttps, getInfo.cgiLogDownload, (int)httpsPortNo);
                // Any failure code is turned into an AdminConsoleException, so it leaves through
                // the catch that returns the exception's code.
                if (DeviceCtrl.IsSuccess(retVal) == false)
                {
                    throw new AdminConsoleException(retVal);
                }
                // Assigned only after a successful download, so on failure the caller's fileName
                // keeps its previous value.
                fileName = strSetup;
            }
            catch (AdminConsoleException ace)
            {
                adminEx = ace;
                Debug.WriteLine(adminEx.ToString());
                retVal = adminEx.ErrorCode;
            }
            catch (Exception ex)
            {
                genEx = ex;
                Debug.WriteLine(genEx.ToString());
                // Any other exception, such as one from building the name, is logged and mapped to
                // one fixed generic code.
                retVal = DeviceCtrl.MakeDllRetCode(5006, 5002);
            }
            return retVal;
        }
    }
}
