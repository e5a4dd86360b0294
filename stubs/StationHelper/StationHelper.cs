// Stand-in for the station helper program (staion_helper.exe) that DeviceCtrl.IotModuleSpecificSetting
// starts, for tests and manual runs. It is NOT the real helper: it reads a plain station list of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;

namespace Lorvolin.Bus.AdminConsole.Stubs
{
    /// <summary>
    /// staion_helper.exe "LIST" "IP": LIST holds one device a line, <c>ip,componentType,platformURL,key</c>
    /// (blank lines are skipped). Writes to standard output the JSON that the caller reads:
    /// <c>Result</c> "True" and a <c>DeviceList</c> of the entries of IP, or <c>Result</c> "False" with
    /// <c>Code</c> and <c>Reason</c> (1: wrong arguments, 2: the list can't be read, 3: a line is not
    /// four fields, 4: no entry for IP). Exit code 0 with "True", 1 otherwise.
    /// </summary>
    public static class StationHelper
    {
        public static int Main(string[] args)
        {
            Dictionary<string, object> answer = new Dictionary<string, object>();
            List<object> devices = new List<object>();
            string code = null, reason = null;
            string[] lines = null;
            if (args.Length != 2)
            {
                code = "1";
                reason = "usage: staion_helper.exe LIST IP";
            }
            else
            {
                try
                {
                    lines = File.ReadAllLines(args[0]);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
                {
                    code = "2";
                    reason = ex.Message;
                }
            }
            for (int i = 0; null == code && i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0)
                {
                    continue;
                }
                string[] fields = lines[i].Split(new[] { ',' }, 4);
                if (fields.Length != 4)
                {
                    code = "3";
                    reason = string.Format("line {0} is not ip,componentType,platformURL,key", i + 1);
                }
                else if (fields[0].Trim() == args[1])
                {
                    Dictionary<string, object> settings = new Dictionary<string, object>
                    {
                        { "ComponentType", fields[1].Trim() },
                        { "PlatformURL", fields[2].Trim() },
                        { "Key", fields[3].Trim() },
                    };
                    devices.Add(new Dictionary<string, object> { { "IPAddress", args[1] }, { "Settings", settings } });
                }
            }
            if (null == code && 0 == devices.Count)
            {
                code = "4";
                reason = "no entry for " + args[1];
            }
            answer["Result"] = null == code ? "True" : "False";
            answer["Code"] = code ?? string.Empty;
            answer["Reason"] = reason ?? string.Empty;
            answer["DeviceList"] = devices;
            Console.Out.Write(new JavaScriptSerializer().Serialize(answer));
            return null == code ? 0 : 1;
        }
    }
}
