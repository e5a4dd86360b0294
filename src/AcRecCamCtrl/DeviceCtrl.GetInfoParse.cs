/*
 * Builds HTTP controllers from the instance's connection settings, runs a Telnet log unit's
 * commands in sequence, and turns a device's getinfo response into a StGetInfo or StGetInfoOutSeg
 * record. Both analyzers follow the same path. ParseGetInfo turns the text into a case-insensitive
 * key/value dictionary, GetInfoValue reads single keys and gives null for absent ones, and
 * GetInfoExp gathers exp1 to exp9 into a nine-slot array. A null or empty response stops the
 * analysis before any record is created, so the out parameter stays null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
        /// <summary>
        /// HTTP タイムアウト(ミリ秒)
        /// </summary>
        public enum ConstHttpTimeout
        {
            /// <summary>ポート開閉 CGI の送受信タイムアウト</summary>
            HashHttpTimeoutTime = 30000,
        }

        /// <summary>
        /// このインスタンスの接続先(m_IPAddress, m_nHttpPortNo)と管理者アカウントで HTTP 通信オブジェクトを作成する。
        /// HTTPS にするときは呼び出し元が HostAddressHttps を設定する。
        /// </summary>
        protected ProtocolHttp CreateHttpCtrl()
        {
            // Forwards the instance's stored address, HTTP port and admin credentials, so the
            // returned object reflects those fields as they are at the moment of the call.
            return CreateHttpCtrl(m_IPAddress, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword);
        }

        /// <summary>
        /// Telnet ログ項目のコマンドを接続中のセッションで順に実行し、出力をつないで返す。
        /// </summary>
        /// <param name="text">[O] 各コマンドの出力(先頭に CR)をつないだもの。失敗時は null</param>
        /// <returns>最初に失敗した SendCommand の戻り値、全て成功ならその成功値</returns>
        internal static int ExecuteTelnetLogCommands(ProtocolTelnet telnet, LogInfoTelnet unit, out string text)
        {
            int ret = 0;
            string output = string.Empty;
            StringBuilder builder = new StringBuilder();
            // text stays null whenever a command fails, so no partial output is handed back; if
            // the unit yields no commands, 0 is returned and text becomes an empty string.
            text = null;
            telnet.SetOption(ProtocolTelnet.OptionTelnet.UnixCharset, unit.Charset);
            foreach (TelnetUnixCommandInformation command in unit.GetCommand())
            {
                ret = telnet.SendCommand(command.Command, command.ExecuteAfterWaitTime, ref output);
                // The first failing command ends the loop, later commands are not sent, and that
                // command's code is returned unchanged.
                if (!telnet.IsSuccess(ret))
                {
                    return ret;
                }
                // Each output is prefixed with a CR, so two commands returning A and B give
                // "\rA\rB".
                builder.Append("\r").Append(output);
            }
            text = builder.ToString();
            return ret;
        }

        /// <summary>
        /// キャンセル要求があるか
        /// </summary>
        /// <param name="cts">スレッドのキャンセル元(null: 要求なし)</param>
        /// <param name="targetDevice">対象機器</param>
        public static bool IsCanceled(CancellationTokenSource cts, TargetDeviceInfo targetDevice)
        {
            return null != cts && cts.IsCancellationRequested;
        }

        /// <summary>
        /// getinfo の応答(1行に「キー=値」)を解析する。
        /// name, ver, mac, serial, altname, exp1..exp9, cgiLogDownload (1: 設定・ログを CGI で取得する機器) を読み、suffix には機種名の接尾辞を入れる。
        /// </summary>
        /// <param name="getInfoHttpResponseText">応答</param>
        /// <param name="modelSuffix">登録済み機種名の数字より後ろ</param>
        /// <param name="getInfo">解析結果(応答が空なら null)</param>
        private int AnalyzeGetInfoIPRO(string getInfoHttpResponseText, string modelSuffix, out StGetInfo getInfo)
        {
            getInfo = null;
            Dictionary<string, string> values = ParseGetInfo(getInfoHttpResponseText);
            // Only a null or empty response reaches this branch; text without any key=value line
            // still yields an empty dictionary, and a record with empty fields is returned.
            if (null == values)
            {
                return 328733577;
            }
            getInfo = new StGetInfo();
            getInfo.name = GetInfoValue(values, "name") ?? string.Empty;
            getInfo.ver = GetInfoValue(values, "ver") ?? string.Empty;
            getInfo.mac = GetInfoValue(values, "mac") ?? string.Empty;
            // Unlike name, ver, mac and altname, a missing serial leaves serialNo null rather than
            // empty.
            getInfo.serialNo = GetInfoValue(values, "serial");
            getInfo.altname = GetInfoValue(values, "altname") ?? string.Empty;
            getInfo.suffix = modelSuffix ?? string.Empty;
            // The comparison is ordinal, so only the trimmed value 1 sets the flag; a missing key
            // or any other value, such as true, gives false.
            getInfo.cgiLogDownload = "1" == GetInfoValue(values, "cgiLogDownload");
            // Slots whose expN key is absent stay null.
            string[] exp = GetInfoExp(values);
            getInfo.exp1 = exp[0]; getInfo.exp2 = exp[1]; getInfo.exp3 = exp[2];
            getInfo.exp4 = exp[3]; getInfo.exp5 = exp[4]; getInfo.exp6 = exp[5];
            getInfo.exp7 = exp[6]; getInfo.exp8 = exp[7]; getInfo.exp9 = exp[8];
            return 327685000;
        }

        /// <summary>
        /// AnalyzeGetInfoIPRO のセグメント外端末用(機器種別も入れる)
        /// </summary>
        private int AnalyzeGetInfoIPROOutSeg(string getInfoHttpResponseText, string modelSuffix, int devType, out StGetInfoOutSeg getInfo)
        {
            getInfo = null;
            Dictionary<string, string> values = ParseGetInfo(getInfoHttpResponseText);
            if (null == values)
            {
                return 328733577;
            }
            getInfo = new StGetInfoOutSeg();
            // devType comes from the caller, not from the response; every other field is filled
            // exactly as in AnalyzeGetInfoIPRO.
            getInfo.devType = devType;
            getInfo.name = GetInfoValue(values, "name") ?? string.Empty;
            getInfo.ver = GetInfoValue(values, "ver") ?? string.Empty;
            getInfo.mac = GetInfoValue(values, "mac") ?? string.Empty;
            getInfo.serialNo = GetInfoValue(values, "serial");
            getInfo.altname = GetInfoValue(values, "altname") ?? string.Empty;
            getInfo.suffix = modelSuffix ?? string.Empty;
            getInfo.cgiLogDownload = "1" == GetInfoValue(values, "cgiLogDownload");
            string[] exp = GetInfoExp(values);
            getInfo.exp1 = exp[0]; getInfo.exp2 = exp[1]; getInfo.exp3 = exp[2];
            getInfo.exp4 = exp[3]; getInfo.exp5 = exp[4]; getInfo.exp6 = exp[5];
            getInfo.exp7 = exp[6]; getInfo.exp8 = exp[7]; getInfo.exp9 = exp[8];
            return 327685000;
        }

        /// <summary>
        /// 「キー=値」の行を読む。キーは大文字小文字を区別しない。値の前後の空白・引用符・セミコロンは除く。
        /// </summary>
        private static Dictionary<string, string> ParseGetInfo(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Splitting on CR and LF separately turns a CRLF pair into an extra empty line, which
            // has no '=' and is skipped.
            foreach (string line in text.Split('\r', '\n'))
            {
                int pos = line.IndexOf('=');
                // pos > 0 drops lines without '=' and lines that start with it; when a key
                // repeats, the first occurrence wins, and this check also keeps Add from throwing
                // on duplicates.
                if (0 < pos && !values.ContainsKey(line.Substring(0, pos).Trim()))
                {
                    // Example: the line ` ver = "1.20"; ` gives key ver and value 1.20, since
                    // quotes and semicolons are stripped from both ends after the whitespace;
                    // interior ones remain.
                    values.Add(line.Substring(0, pos).Trim(), line.Substring(pos + 1).Trim().Trim('"', ';'));
                }
            }
            return values;
        }

        /// <summary>
        /// Returns null for an absent key, and the lookup ignores case through the dictionary's
        /// comparer.
        /// </summary>
        private static string GetInfoValue(Dictionary<string, string> values, string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// Index i holds key exp(i+1), so exp[0] is exp1 and exp[8] is exp9; both analyzers read
        /// exactly these nine slots.
        /// </summary>
        private static string[] GetInfoExp(Dictionary<string, string> values)
        {
            string[] exp = new string[9];
            for (int i = 0; i < exp.Length; i++)
            {
                exp[i] = GetInfoValue(values, "exp" + (i + 1));
            }
            return exp;
        }
    }
}
