/*
 * Describes one log fetched over HTTP: the CGI text, how to handle the response, the save file
 * name and the error class to report on failure. The first constructor suits a single request; the
 * second adds a number range and an optional check delegate and chains to the first, so the scheme
 * is always Http. A check delegate gets the ProtocolHttp and WebResult of one request and returns
 * a CGIResults value, where EmptyContents and EndRange mark the end of a range.
 */
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// HTTP で取得するログ
    /// </summary>
    public class LogInfoHttp : DeviceLogInfo
    {
        /// <summary>CGI の種別(m_CgiNameTable の添字にもなる)</summary>
        public enum CGITypes
        {
            /// <summary>CGIText をそのまま要求する</summary>
            Fixed = 0,
            /// <summary>RangeFrom 以上 RangeTo 未満の番号を {0} に入れて順に要求する</summary>
            Range1,
            DocumentTime,
            Work,
        }

        /// <summary>CheckCGIResult の判定</summary>
        public enum CGIResults
        {
            OK = 0,
            Error,
            /// <summary>中身が空(範囲の取得を終える)</summary>
            EmptyContents,
            /// <summary>範囲の終わり</summary>
            EndRange,
        }

        /// <summary>
        /// Receives the connection and the result of one request and judges it.
        /// </summary>
        public delegate CGIResults DelegateCheckCgiResult(ProtocolHttp http, WebResult result);

        public LogInfoHttp(CGITypes cgiType, string cgiText, StdProtocolCommon.ResponseTypes responseType, string saveFileName,
            RetValErr.eErrClasses errorClass)
            : base(DeviceCtrl.UriSchemes.Http, saveFileName)
        {
            CGIType = cgiType;
            CGIText = cgiText;
            ResponseType = responseType;
            ErrorClass = errorClass;
        }

        public LogInfoHttp(CGITypes cgiType, string cgiText, StdProtocolCommon.ResponseTypes responseType, string saveFileName,
            int rangeFrom, int rangeTo, DelegateCheckCgiResult checkCgiResult, RetValErr.eErrClasses errorClass)
            : this(cgiType, cgiText, responseType, saveFileName, errorClass)
        {
            RangeFrom = rangeFrom;
            RangeTo = rangeTo;
            CheckCGIResult = checkCgiResult;
        }

        public CGITypes CGIType { get; }
        /// <summary>CGI(書式文字列)</summary>
        public string CGIText { get; }
        /// <summary>応答の受け取り方(保存の仕方)</summary>
        public StdProtocolCommon.ResponseTypes ResponseType { get; }
        /// <summary>失敗時の結果コードのクラス</summary>
        public RetValErr.eErrClasses ErrorClass { get; }
        /// <summary>
        /// RangeFrom and RangeTo stay 0, and CheckCGIResult null, when the first constructor is
        /// used.
        /// </summary>
        public int RangeFrom { get; }
        public int RangeTo { get; }
        /// <summary>応答の判定(null: 結果コードで判定)</summary>
        public DelegateCheckCgiResult CheckCGIResult { get; }
    }
}
