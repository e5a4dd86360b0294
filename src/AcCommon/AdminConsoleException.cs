using System;

namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// 管理コンソールの処理失敗を結果コード(クラス &lt;&lt; 16 | 詳細)付きで通知する例外
    /// </summary>
    public class AdminConsoleException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="errorCode">結果コード</param>
        public AdminConsoleException(int errorCode)
            : base(string.Format("AdminConsoleException class:{0} detail:{1}", (int)((uint)errorCode >> 16), errorCode & 0xFFFF))
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// 結果コード
        /// </summary>
        public int ErrorCode { get; }
    }
}
