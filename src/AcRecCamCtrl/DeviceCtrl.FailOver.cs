/*
 * Recorder and MNO-switch members of DeviceCtrl: the fail-over state values,
 * the result-code vocabularies of the recorder and switch
 * controllers, the mapping of a BinaryConvert result to a result code, and the public start of the
 * per-device fail-over state read (ThreadFailOverState).
 */
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcCommon;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
        #region レコーダ
        /// <summary>
        /// レコーダのフェールオーバ状態(DeviceCtrlFailOverState / TargetDeviceInfo.FailOverState の値、-1 は未取得)
        /// </summary>
        public enum FailOverState
        {
            /// <summary>フェールオーバ未稼働(通常運用)</summary>
            NotActive = 0,
            /// <summary>待機系1台のみで稼働中</summary>
            Slave1Only = 1,
        }

        /// <summary>
        /// 処理異常の結果コード(クラス・詳細)
        /// </summary>
        public static class errProc
        {
            /// <summary>結果クラス</summary>
            public enum errPrefix
            {
                /// <summary>処理異常</summary>
                EPROC = 5006,
            }

            /// <summary>結果詳細</summary>
            public enum errCode
            {
                /// <summary>ファイル異常</summary>
                ERR_FILE = 5034,
            }
        }

        /// <summary>
        /// バイナリ変換の結果メッセージを結果コードにする(空なら成功)
        /// </summary>
        /// <param name="resultMessage">BinaryConvert.ResultMessage</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public static int BinaryConvertResultChange(string resultMessage)
        {
            if (string.IsNullOrEmpty(resultMessage))
            {
                return MakeDllRetCode((int)RetValErr.eErrClasses.Success, (int)RetValErr.eErrDetail.Success);
            }
            SharedInstance.AppLog.WriteOld("BinaryConvert: " + resultMessage);
            return MakeDllRetCode((int)RetValErr.eErrClasses.ALGLib, (int)RetValErr.eErrDetailALGLib.FailedBinaryConvert);
        }

        /// <summary>
        /// 機器のフェールオーバ状態取得をスレッドで開始する。
        /// 要求件数 m_RequestAsyncCnt を数え、進捗は CallbackChangedExecuteState に通知する。
        /// </summary>
        /// <param name="target">対象機器(結果は FailOverState と Result に入る)</param>
        /// <param name="cts">キャンセル</param>
        /// <returns>開始したスレッド</returns>
        public Thread StartFailOverState(TargetDeviceInfo target, CancellationTokenSource cts)
        {
            Lock(LockKids.RequestAsync, true);
            m_RequestAsyncCnt++;
            Lock(LockKids.RequestAsync, false);
            Thread thread = new Thread(ThreadFailOverState);
            thread.Start(new object[] { target, new DelegateCallbackChangedExecuteState(CallbackChangedExecuteStateDownUploadProperties), cts });
            return thread;
        }
        #endregion

        #region MNOスイッチ
        /// <summary>新F/WのMNOスイッチへ送るコマンドの改行</summary>
        public const string CmdLfFeed = "\r\n";

        /// <summary>ドライバ処理の結果詳細: 正常終了</summary>
        public const int DllDriverRetNormalCompletion = 5000;
        /// <summary>ドライバ処理の結果詳細: 予期しないエラー</summary>
        public const int DllDriverRetUnexpectedError = 5002;
        /// <summary>ドライバ処理の結果詳細: 未対応</summary>
        public const int DllDriverRetUnsupported = 3015;

        /// <summary>
        /// 結果詳細
        /// </summary>
        public enum DetailErrorCode
        {
            /// <summary>パラメータ異常</summary>
            EcParameter = 5001,
            /// <summary>PINGの応答なし</summary>
            EcPingReception = 5009,
        }
        #endregion
    }
}
