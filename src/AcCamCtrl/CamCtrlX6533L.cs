/*
 * Variant of CamCtrlX6531 that reports model number 267 and lengthens only the firmware-update
 * wait; download, SD card and reboot handling are inherited unchanged.
 */
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using System.Net;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using System.Xml.XPath;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    public class CamCtrlX6533L : CamCtrlX6531
    {
        public override int ModelNo
        {
            get
            {
                const int RET_OK = 0;
                // Evaluates to 0 + 267 = 267.
                return (RET_OK + 267);
            }
        }

        public CamCtrlX6533L()
        {
        }

        /// <summary>
        /// リブート終了待ち（ファームアップ時）
        /// </summary>
        /// <param name="iPAddress">接続先のカメラのＩＰアドレス</param>
        /// <param name="httpPortNo">接続先のカメラのＨＴＴＰポート番号</param>
        /// <param name="userName">ユーザ名</param>
        /// <param name="password">パスワード</param>
        /// <param name="bHttps">https使用フラグ</param>
        /// <returns>DLL戻り値：エラーコード/0xFFFF:ファームVer変更不可/0x1001:ファームVer変更なし/0x0000:OK(ファームVer変更あり)(0xFFFF/0xFFFE以外で戻り)</returns>
        protected override int WaitForEndofUpdateFirmware(IPAddress iPAddress, int httpPortNo, string userName, string password, bool bHttps)
        {
            // Sleeps 780000 ms before the inherited wait, which itself sleeps 660000 ms in
            // CamCtrlX6531 before the base polling, so the update waits at least 1440000 ms (24
            // minutes) in total.
            Thread.Sleep(780000);       // 13min
            return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
        }
    }
}
