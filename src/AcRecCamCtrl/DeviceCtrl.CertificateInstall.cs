/*
 * Drives certificate work on a networked device over HTTP or HTTPS: it has the device generate a
 * signing request and downloads it, uploads certificate or private-key files for HTTPS and for
 * IEEE 802 port authentication, and then polls the device to confirm each step. Every upload
 * follows the same sequence. It fetches a one-time value through GetRandomValue, finds the first
 * file in a folder whose name contains the MAC address, builds a list of form fields marked for
 * 3DES, and posts them in AJAX form. Each confirmation method sends a GET to a status page and
 * looks for the marker istate=2. Each method builds its own ProtocolHttp with CreateHttpCtrl, so
 * no state is shared between calls; callers pair each install with its matching confirmation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using System.Text.RegularExpressions;
using Lorvolin.Bus.AdminConsole.AcCommon;
using System.Threading;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl {
    public partial class DeviceCtrl {

        /// <summary>
        /// Returns true only when the csr_create status page contains the istate=2 marker and the
        /// download that follows also succeeds. Any non-success status, 404 included, leaves the
        /// result false, because isSuccess starts false.
        /// </summary>
        public static bool ConfirmationCaProcessByHttps(IPAddress ipAddr, string macAddress, int httpPortNo, string userName, string password,
               string filePath, bool isHttps) {
            bool isSuccess = false;
            string[] _strResponse = null;
            ProtocolHttp _httpCtrl = null;

            _httpCtrl = CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);

            // Unlike the confirmation methods below, this GET does not pass isHttps to HttpGet.
            WebResult _result = _httpCtrl.HttpGet("/cgi-bin/renewal?cgi_name=csr_create", StdProtocolCommon.ResponseTypes.String);
            if (_httpCtrl.IsSuccess(_result.StatusCode)) {

                // The response is split on carriage returns only, so with CRLF line endings each
                // later piece starts with '\n'. That does not affect the Contains test.
                _strResponse = _result.ResponseString.Split('\r');
                for (int i = 0; i < _strResponse.Length; i++) {
                    // Spaces are removed and the text is lower-cased before matching, so a line
                    // such as "iState = 2" becomes "istate=2" and matches. Only the first matching
                    // line is acted on.
                    if (Regex.Replace(_strResponse[i], " ", "").ToLower().Contains("istate=2")) {
                        isSuccess = DownloadCertificateByHttps(ipAddr, macAddress, httpPortNo, userName, password, filePath, isHttps);
                        break;
                    }
                }
            }
            else {
                if (_result.StatusCode == 404)//未実装の場合
                {
                    isSuccess = false;
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Fetches /key/CSR_&lt;mac&gt;.pem and saves the body as &lt;mac&gt;.pem in filePath.
        /// File.CreateText overwrites any file already there. Returns false with nothing written
        /// when the status is not a success.
        /// </summary>
        public static bool DownloadCertificateByHttps(IPAddress ipAddr, string macAddress, int httpPortNo, string userName, string password,
            string filePath, bool isHttps) {
            ProtocolHttp _httpCtrl = CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);

            WebResult _result = _httpCtrl.HttpGet(string.Format("/key/CSR_{0}.pem", macAddress), StdProtocolCommon.ResponseTypes.String, isHttps);
            if (_httpCtrl.IsSuccess(_result.StatusCode)) {
                // The file name built here contains the MAC address, which is what the install
                // methods later search for in a folder.
                StreamWriter _writerPem = File.CreateText(Path.Combine(filePath, macAddress + ".pem"));
                _writerPem.Write(_result.ResponseString);
                _writerPem.Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uploads the file found for this MAC to https_install_signed. The random value must be
        /// fetched first because it is sent along as the Randomnum field.
        /// </summary>
        public static bool InstallCaCertificateByHttps(IPAddress ipAddr, string macAddress, int httpPortNo, string userName, string password,
                bool isHttps, string folderName) {
            bool isSuccess = false;
            string filePath = null;

            List<HttpContent> _contentNw = null;

            // HTTP認証
            string randomValue = GetRandomValue(ipAddr, httpPortNo, userName, password, isHttps);
            // A null or empty random value ends the method before the folder is read or anything
            // is posted.
            if (string.IsNullOrEmpty(randomValue)) {
                return false;
            }

            // 証明書ファイルのパスを取得
            DirectoryInfo _infoFolder = new DirectoryInfo(folderName);
            // Takes the first file, in the order GetFiles returns them, whose name contains the
            // MAC address anywhere. If several files match, which one is sent depends on that
            // order.
            foreach (FileInfo _file in _infoFolder.GetFiles()) {
                if (_file.Name.Contains(macAddress)) {
                    filePath = _file.FullName;
                    break;
                }
            }

            if (filePath == null) {
                return false;
            }

            _contentNw = new List<HttpContent>();
            // Posts three fields: the file name, the random value and a Language field fixed at
            // "1". All are marked CRYPT_TWOWAY_3DES, and the file body goes in through the
            // filePath argument of HttpPostOld.
            _contentNw.Add(new HttpContent(
                ProtocolHttp.ContentType.FILE,
                "fileName",
                Path.GetFileName(filePath),
                 ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                ));
            _contentNw.Add(new HttpContent(
                ProtocolHttp.ContentType.STRING,
                "Randomnum",
                randomValue,
                ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                ));
            _contentNw.Add(new HttpContent(
                ProtocolHttp.ContentType.STRING,
                "Language",
                "1",
                ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                ));

            // Ajax形式に変換後ファイルアップロード
            WebResult result = CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps).HttpPostOld("/cgi-bin/https_install_signed", _contentNw.AsReadOnly(), filePath, StdProtocolCommon.ResponseTypes.String, false, ProtocolHttp.PostType.AJAX, 1);
            // Only a 404 counts as failure. Every other status code, including other errors, is
            // returned as true.
            isSuccess = 404 != result.StatusCode;

            return isSuccess;
        }

        /// <summary>
        /// Polls the ca_install status page. It returns true when a line holds istate=2. On status
        /// 11 it waits 500 ms and calls itself again, repeating for as long as that status comes
        /// back. Any other non-success status returns false.
        /// </summary>
        public static bool ConfirmationInstallCaCertificateByHttps(IPAddress ipAddr, string macAddress, int httpPortNo, string userName, string password, bool isHttps) {
            bool isSuccess = false;
            string[] _strResponse = null;
            ProtocolHttp _httpCtrl = null;

            _httpCtrl = CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);

            WebResult _result = _httpCtrl.HttpGet("/cgi-bin/renewal?cgi_name=ca_install", StdProtocolCommon.ResponseTypes.String, isHttps);
            if (_httpCtrl.IsSuccess(_result.StatusCode)) {

                _strResponse = _result.ResponseString.Split('\r');
                for (int i = 0; i < _strResponse.Length; i++) {
                    if (Regex.Replace(_strResponse[i], " ", "").ToLower().Contains("istate=2")) {
                        isSuccess = true;
                        break;
                    }
                }
            }
            else {
                // The outcome of the recursive call becomes this call's result, so the final poll
                // decides the return value.
                if (_result.StatusCode == 11) {
                    Thread.Sleep(500);
                    isSuccess = ConfirmationInstallCaCertificateByHttps(ipAddr, macAddress, httpPortNo, userName, password, isHttps);
                }
                else if (_result.StatusCode == 404)//未実装の場合
                {
                    return false;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Same upload flow as InstallCaCertificateByHttps, but to portauth_install_casigned and
        /// through the HttpPostOld overload that returns a status directly. The _iResult and
        /// _strHostAddress outputs are not read afterwards.
        /// </summary>
        public static bool InstallCaCertificateByIEEE802(IPAddress ipAddr, string macAddress, int httpPortNo, string userName, string password,
                bool isHttps, string folderName) {
            bool isSuccess = false;
            string filePath = null;
            string _strHostAddress = null;

            List<HttpContent> _contentNw = null;
            int _iResult = -1;

            // HTTP認証
            string randomValue = GetRandomValue(ipAddr, httpPortNo, userName, password, isHttps);
            if (string.IsNullOrEmpty(randomValue)) {
                return false;
            }

            // 証明書ファイルのパスを取得
            DirectoryInfo _infoFolder = new DirectoryInfo(folderName);
            foreach (FileInfo _file in _infoFolder.GetFiles()) {
                if (_file.Name.Contains(macAddress)) {
                    filePath = _file.FullName;
                    break;
                }
            }

            if (filePath == null) {
                return false;
            }

            _contentNw = new List<HttpContent>();
            _contentNw.Add(new HttpContent(
                ProtocolHttp.ContentType.FILE,
                "fileName",
                Path.GetFileName(filePath),
                 ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                ));
            _contentNw.Add(new HttpContent(
                ProtocolHttp.ContentType.STRING,
                "Randomnum",
                randomValue,
                ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                ));
            _contentNw.Add(new HttpContent(
                ProtocolHttp.ContentType.STRING,
                "Language",
                "1",
                ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                ));

            // The host address is reset to empty just before it is passed by ref. The returned
            // code is compared with 404, so any other value counts as success.
            _strHostAddress = string.Empty;
            // Ajax形式に変換後ファイルアップロード
            isSuccess = 404 != CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps).HttpPostOld("/cgi-bin/portauth_install_casigned", _contentNw.AsReadOnly(), filePath, ref _iResult, ref _strHostAddress, false, ProtocolHttp.PostType.AJAX, 1);

            return isSuccess;
        }

        /// <summary>
        /// Confirms the IEEE 802 CA install through portauth_renewal with cgi_name=ca_install. The
        /// marker test and the status-11 retry work the same way as in
        /// ConfirmationInstallCaCertificateByHttps.
        /// </summary>
        public static bool ConfirmationInstallCaCertificateByIEEE802(IPAddress ipAddr, string macAddress, int httpPortNo, string userName, string password,
            bool isHttps) {
            bool isSuccess = false;
            string[] _strResponse = null;
            ProtocolHttp _httpCtrl = null;

            _httpCtrl = CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);

            WebResult _result = _httpCtrl.HttpGet("/cgi-bin/portauth_renewal?cgi_name=ca_install", StdProtocolCommon.ResponseTypes.String, isHttps);
            if (_httpCtrl.IsSuccess(_result.StatusCode)) {

                _strResponse = _result.ResponseString.Split('\r');
                for (int i = 0; i < _strResponse.Length; i++) {
                    if (Regex.Replace(_strResponse[i], " ", "").ToLower().Contains("istate=2")) {
                        isSuccess = true;
                        break;
                    }
                }
            }
            else {
                if (_result.StatusCode == 11) {
                    Thread.Sleep(500);
                    isSuccess = ConfirmationInstallCaCertificateByIEEE802(ipAddr, macAddress, httpPortNo, userName, password, isHttps);
                }
                else if (_result.StatusCode == 404)//未実装の場合
                {
                    return false;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Uploads a private-key file for port authentication. It follows the CA upload flow and
        /// adds an encoded password field when pfxPassword is given. For HTTPS, HostAddressHttps is
        /// set from the address bytes before the post.
        /// </summary>
        public static bool InstallPortauthInstallPrikeyByIEEE802(IPAddress ipAddr, string macAddress, int httpPortNo, string userName, string password,
            bool isHttps, string folderName, string pfxPassword) {
            bool isSuccess = false;
            string filePath = null;
            string _strHostAddress = null;

            List<HttpContent> _contentNw = null;
            int _iResult = -1;
            ProtocolHttp _httpCtrl = null;

            // HTTP認証
            string randomValue = GetRandomValue(ipAddr, httpPortNo, userName, password, isHttps);
            if (string.IsNullOrEmpty(randomValue)) {
                return false;
            }

            // 証明書ファイルのパスを取得
            DirectoryInfo _infoFolder = new DirectoryInfo(folderName);
            foreach (FileInfo _file in _infoFolder.GetFiles()) {
                if (_file.Name.Contains(macAddress)) {
                    filePath = _file.FullName;
                    break;
                }
            }

            if (filePath == null) {
                return false;
            }

            _contentNw = new List<HttpContent>();
            _contentNw.Add(new HttpContent(
                ProtocolHttp.ContentType.FILE,
                "fileName",
                Path.GetFileName(filePath),
                 ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                ));
            _contentNw.Add(new HttpContent(
                ProtocolHttp.ContentType.STRING,
                "Randomnum",
                randomValue,
                ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                ));
            _contentNw.Add(new HttpContent(
                ProtocolHttp.ContentType.STRING,
                "Language",
                "1",
                ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                ));
            // With a null or empty password no prikey_password field is added, so the request
            // carries only three fields.
            if (!string.IsNullOrEmpty(pfxPassword)) {
                // The password is encoded with the same random value that goes out as Randomnum,
                // into a 32-byte, 64-hex-character string. The same one-time value therefore both
                // ties the request to the session and keys the password encoding.
                pfxPassword = Encryption(pfxPassword, randomValue, 32);
                _contentNw.Add(new HttpContent(
                    ProtocolHttp.ContentType.STRING,
                    "prikey_password",
                    pfxPassword,
                    ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                    ));
            }

            _strHostAddress = string.Empty;

            _httpCtrl = CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
            // HostAddressHttps is only set on the HTTPS path. Over plain HTTP the object keeps
            // whatever CreateHttpCtrl gave it.
            if (isHttps == true) {
                _httpCtrl.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
            }

            // Ajax形式に変換後ファイルアップロード
            isSuccess = 404 != _httpCtrl.HttpPostOld("/cgi-bin/portauth_install_prikey", _contentNw.AsReadOnly(),
                    filePath, ref _iResult, ref _strHostAddress, false, ProtocolHttp.PostType.AJAX, 1);

            return isSuccess;
        }

        /// <summary>
        /// Polls portauth_renewal with cgi_name=prikey_install after a private-key upload. It
        /// returns true on istate=2, retries every 500 ms on status 11, and returns false
        /// otherwise.
        /// </summary>
        public static bool ConfirmationInstallPortauthInstallPrikeyByIEEE802(IPAddress ipAddr, string macAddress, int httpPortNo, string userName, string password,
            bool isHttps) {
            bool isSuccess = false;
            string[] _strResponse = null;
            ProtocolHttp _httpCtrl = null;

            _httpCtrl = CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);

            WebResult _result = _httpCtrl.HttpGet("/cgi-bin/portauth_renewal?cgi_name=prikey_install", StdProtocolCommon.ResponseTypes.String, isHttps);
            if (_httpCtrl.IsSuccess(_result.StatusCode)) {

                _strResponse = _result.ResponseString.Split('\r');
                for (int i = 0; i < _strResponse.Length; i++) {
                    if (Regex.Replace(_strResponse[i], " ", "").ToLower().Contains("istate=2")) {
                        isSuccess = true;
                        break;
                    }
                }
            }
            else {
                if (_result.StatusCode == 11) {
                    Thread.Sleep(500);
                    isSuccess = ConfirmationInstallPortauthInstallPrikeyByIEEE802(ipAddr, macAddress, httpPortNo, userName, password, isHttps);
                }
                else if (_result.StatusCode == 404)//未実装の場合
                {
                    return false;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Same as the private-key upload without the password field. It posts the found file to
        /// portauth_install_signed, and any returned code other than 404 counts as success.
        /// </summary>
        public static bool InstallPortauthInstallSignedByIEEE802(IPAddress ipAddr, string macAddress, int httpPortNo, string userName, string password,
                bool isHttps, string folderName) {
            bool isSuccess = false;
            string filePath = null;
            string _strHostAddress = null;

            List<HttpContent> _contentNw = null;
            int _iResult = -1;
            ProtocolHttp _httpCtrl = null;

            // HTTP認証
            string randomValue = GetRandomValue(ipAddr, httpPortNo, userName, password, isHttps);
            if (string.IsNullOrEmpty(randomValue)) {
                return false;
            }

            // 証明書ファイルのパスを取得
            DirectoryInfo _infoFolder = new DirectoryInfo(folderName);
            foreach (FileInfo _file in _infoFolder.GetFiles()) {
                if (_file.Name.Contains(macAddress)) {
                    filePath = _file.FullName;
                    break;
                }
            }

            if (filePath == null) {
                return false;
            }

            _contentNw = new List<HttpContent>();
            _contentNw.Add(new HttpContent(
                ProtocolHttp.ContentType.FILE,
                "fileName",
                Path.GetFileName(filePath),
                 ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                ));
            _contentNw.Add(new HttpContent(
                ProtocolHttp.ContentType.STRING,
                "Randomnum",
                randomValue,
                ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                ));
            _contentNw.Add(new HttpContent(
                ProtocolHttp.ContentType.STRING,
                "Language",
                "1",
                ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                ));

            _strHostAddress = string.Empty;

            _httpCtrl = CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
            if (isHttps == true) {
                _httpCtrl.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
            }

            // Ajax形式に変換後ファイルアップロード
            isSuccess = 404 != _httpCtrl.HttpPostOld("/cgi-bin/portauth_install_signed", _contentNw.AsReadOnly(),
                    filePath, ref _iResult, ref _strHostAddress, false, ProtocolHttp.PostType.AJAX, 1);

            return isSuccess;
        }

        /// <summary>
        /// Confirms the signed upload by polling cgi_name=cli_install. The marker test and the
        /// retry rule match the other confirmations.
        /// </summary>
        public static bool ConfirmationInstallPortauthInstallSignedByIEEE802(IPAddress ipAddr, string macAddress, int httpPortNo, string userName, string password,
           bool isHttps) {
            bool isSuccess = false;
            string[] _strResponse = null;
            ProtocolHttp _httpCtrl = null;

            _httpCtrl = CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);

            WebResult _result = _httpCtrl.HttpGet("/cgi-bin/portauth_renewal?cgi_name=cli_install", StdProtocolCommon.ResponseTypes.String, isHttps);
            if (_httpCtrl.IsSuccess(_result.StatusCode)) {

                _strResponse = _result.ResponseString.Split('\r');
                for (int i = 0; i < _strResponse.Length; i++) {
                    if (Regex.Replace(_strResponse[i], " ", "").ToLower().Contains("istate=2")) {
                        isSuccess = true;
                        break;
                    }
                }
            }
            else {
                if (_result.StatusCode == 11) {
                    Thread.Sleep(500);
                    isSuccess = ConfirmationInstallPortauthInstallSignedByIEEE802(ipAddr, macAddress, httpPortNo, userName, password, isHttps);
                }
                else if (_result.StatusCode == 404)//未実装の場合
                {
                    return false;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Encodes strInput into exactly iSize bytes written as lowercase hex, two characters per
        /// byte. Each output byte depends on the previous one and on every key character. For
        /// example, input "A" with key "k" gives 0x41^0x6B=0x2A, and 0x2A-0x6B wraps in uint to
        /// 0xFFFFFFBF, so the first byte is "bf". The next position has no input, so it becomes
        /// 0^0xBF, then ^0x6B=0xD4, then -0x6B=0x69, giving "bf69…".
        /// </summary>
        public static String Encryption(string strInput, string strKey, int iSize) {
            // An empty input yields an empty string, not iSize bytes of padding.
            if (string.IsNullOrEmpty(strInput)) {
                return string.Empty;
            }

            // The key is checked only after the empty-input case, so an empty input with a null
            // key returns an empty string without throwing.
            if (null == strKey) {
                throw new ArgumentNullException("strKey");
            }

            uint NwCom = 0;
            uint tt = 0;
            uint k = 0;
            UInt16 wCom;
            int j;

            StringBuilder buf = new StringBuilder();

            for (j = 0; j < iSize; j++) {
                // Input longer than iSize is cut off. Positions past the end of the input are
                // filled with zero before the chaining is applied.
                if (j < strInput.Length) {
                    tt = Convert.ToChar(strInput[j]);
                }
                else {
                    tt = 0;
                }
                // From the second byte on, the previous output byte is XORed in, so identical
                // characters at different positions encode differently.
                if (j != 0) {
                    tt ^= NwCom;
                }

                // For each key character the value is XORed and then reduced. The subtraction can
                // wrap around uint, which the mask below removes.
                for (k = 0; k < strKey.Length; k++) {
                    wCom = Convert.ToChar(strKey[(int)k]);
                    tt ^= wCom;
                    tt -= wCom;
                }
                // Only the low 8 bits are kept, both as this position's output and as the chaining
                // value for the next position.
                NwCom = tt & 0xFF;

                string value = Convert.ToString((int)NwCom, 16);
                // Convert.ToString gives a single digit below 16, so a leading zero keeps every
                // byte at two characters.
                if (NwCom < 16) {
                    buf.Append("0");
                }
                buf.Append(Convert.ToString(value));

            }
            return buf.ToString();
        }

        /// <summary>
        /// Uploads a key file given by full path, not found by MAC, to https_install_signed, with
        /// the same fields as the port-authentication private-key upload. It uses
        /// HttpPostFileDirect with a SINGLE post and judges the result with IsSuccess rather than
        /// by comparing with 404.
        /// </summary>
        public static bool InstallPrivateKeyByHttps(IPAddress ipAddr, string macAddress, int httpPortNo, string userName, string password,
                bool isHttps , string filePath , string pfxPassword) {
            bool isSuccess = false;
            List<HttpContent> _contentNw = null;
            ProtocolHttp _httpCtrl = null;


            // HTTP認証
            try {
                string randomValue = GetRandomValue(ipAddr, httpPortNo, userName, password, isHttps);
                if (string.IsNullOrEmpty(randomValue)) {
                    return false;
                }


                // A null, empty or missing path returns false without posting. The random value
                // has already been fetched by this point.
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath)) {
                    _contentNw = new List<HttpContent>();
                    _contentNw.Add(new HttpContent(
                        ProtocolHttp.ContentType.FILE,
                        "fileName",
                        Path.GetFileName(filePath),
                         ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                        ));
                    _contentNw.Add(new HttpContent(
                        ProtocolHttp.ContentType.STRING,
                        "Randomnum",
                        randomValue,
                        ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                        ));
                    _contentNw.Add(new HttpContent(
                        ProtocolHttp.ContentType.STRING,
                        "Language",
                        "1",
                        ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                        ));
                    // The password is encoded only when given, with the random value as the key
                    // and 32 as the size, as in the port-authentication key upload.
                    if (!string.IsNullOrEmpty(pfxPassword)) {
                        pfxPassword = Encryption(pfxPassword, randomValue, 32);
                        _contentNw.Add(new HttpContent(
                            ProtocolHttp.ContentType.STRING,
                            "prikey_password",
                            pfxPassword,
                            ProtocolHttp.EncryptType.CRYPT_TWOWAY_3DES
                            ));
                    }

                    _httpCtrl = CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);
                    if (isHttps == true) {
                        _httpCtrl.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
                    }


                    // The response is requested as a byte array and never read. Only its status
                    // code is used.
                    WebResult _resultNw = _httpCtrl.HttpPostFileDirect("/cgi-bin/https_install_signed", _contentNw.AsReadOnly(), filePath, StdProtocolCommon.ResponseTypes.ByteArray, isHttps, ProtocolHttp.PostType.SINGLE, null);
                    isSuccess = _httpCtrl.IsSuccess(_resultNw.StatusCode) ? true : false;

                    return isSuccess;
                }

                return false;
            }
            catch (Exception) {
            }
            // Any exception from the steps above is caught here and the method returns false,
            // since isSuccess is still false at that point.
            return isSuccess;
        }

    }
}
