/*
 * Holds HTTP status values and request paths for cadam.cgi; each method path appends a methodName
 * query to CmdCgiCadam. The deleteData suffix starts with '&', so it only fits after a path that
 * already carries a query.
 */
namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// HTTP の状態コードと IoT 拡張モジュール(cadam.cgi)の要求
    /// </summary>
    public static class HttpConst
    {
        public const int UnAutorized = 401;
        public const int Conflict = 409;

        public const string CmdCgiCadam = "/cgi-bin/cadam.cgi";
        public const string IotCadamMethodStartIotComponent = CmdCgiCadam + "?methodName=startIoTComponent";
        public const string IotCadamMethodStopIotComponent = CmdCgiCadam + "?methodName=stopIoTComponent";
        public const string IotCadamMethodUninstallIotComponent = CmdCgiCadam + "?methodName=uninstallIoTComponent";
        /// <summary>アンインストール時にデータも消す指定(uninstall の後ろに付ける)</summary>
        public const string IotCadamMethodUninstallIotComponentDeleteOn = "&deleteData=on";
    }
}
