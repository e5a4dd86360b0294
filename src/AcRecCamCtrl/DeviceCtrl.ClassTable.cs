/*
 * Keeps a shared static table that maps a device kind, a model number and a version pattern to a
 * control Type, and matches a device's firmware major and minor against those patterns to pick one
 * Type. Text helpers read single values from CGI replies, either by regex or by finding "key=" or
 * "key," and reading to the end of that line. The int readers build on the string readers and fall
 * back to -1. Folder downloads list an FTP folder, recurse into subfolders and download the files,
 * and they pack errors into int codes whose upper 16 bits callers test. The reboot waits poll the
 * device with ping and GetInfo until a reply counts as up or the time limit passes.
 */
using Lorvolin.Bus.AdminConsole.AcCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcProtocol;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
  /// <summary>
  /// Device Control クラス
  /// </summary>
  public partial class DeviceCtrl
  {
    /// <summary>
    /// 対応した機器制御オブジェクトをいただく。
    /// </summary>
    /// <param name="deviceType">機器の種別</param>
    /// <param name="nModelNo">カメラの型番</param>
    /// <param name="findVer">クラスファインドのバージョン指定タイプ</param>
    /// <param name="nVerMajor">カメラのメジャーバージョン</param>
    /// <param name="nVerMinor">カメラのマイナーバージョン</param>
    /// <param name="ctlClass">対応したコントロールクラス</param>
    /// <remarks>
    /// nVerMajor, nVerMinorに0を指定して機器制御をいただいた場合
    /// 機器から取得したバージョン情報を取得する。
    ///   V1.xxと取得できた場合は、1.*を探す。
    /// </remarks>
    protected static bool FindCtrlClass(SystemAdmin.eSaDeviceKinds deviceType, int nModelNo, FindVersion findVer, int nVerMajor, int nVerMinor, ref System.Type ctlClass)
    {
      // Walks the registered version keys for the model in dictionary order and stops at the first
      // key that matches. With FindVersion.IsMatchOrLater, a key with the same major that does not
      // match still becomes a candidate, and the check after the loop rejects it if its version is
      // above the device's. Example: device 2.03 with key "2.01" records 2/1 and returns that
      // class. With only key "2.05" it records 2/5, and the test 3 < 5 returns false. bRet stays
      // true and is only the value that Regex.IsMatch results are compared with.
      bool bRet = true;
      int nVersionMajorMax = 0, nVersionMinorMax = 0;
      IDictionaryEnumerator enmr = null;
      System.Type ctlClsType = null;
      string c_strSearchStringSpecifiedVersion = null, strVerMajor = null, strVerMinor = null;
      string strDevVerMajor, strDevVerMinor;

      strVerMajor = null;
      strVerMinor = null;
      int nMajor, nMinor;
      System.Exception exc = null;
      VersionUpFile verUF = null;

      enmr = null;
      exc = null;
      // ctlClass is cleared first, so every false return leaves it null.
      ctlClass = null;
      //機器リストでの登録確認
      //デバイスのカメラの型番が登録されていて OK !!!
      if (false == m_SupportedCtrlClassTypes[(int)deviceType].ContainsKey(nModelNo))
      {
        // An unregistered model fails before any version parsing.
        return false;
      }

      Dictionary<string, System.Type> chkModelDic = m_SupportedCtrlClassTypes[(int)deviceType][nModelNo];
      // v9.9とかに対応するためにファームのバージョンを二桁固定で表記する。
      strDevVerMajor = string.Format("{0:d1}", nVerMajor);
      // The minor is padded to two digits, so a device minor of 5 becomes "05" and can be compared
      // with two-character key minors such as "05" or "0*". The major is written with at least one
      // digit.
      strDevVerMinor = string.Format("{0:d2}", nVerMinor);
      nVersionMajorMax = 0;
      nVersionMinorMax = 0;
      ctlClsType = null;
      try
      {
        c_strSearchStringSpecifiedVersion = null;
        strVerMajor = null;
        strVerMinor = null;

        //機器の機能情報でのMajor/Minorでのバージョン確認！！
        verUF = new VersionUpFile();
        enmr = chkModelDic.GetEnumerator();
        while (enmr.MoveNext())
        {
          c_strSearchStringSpecifiedVersion = (string)enmr.Key;
          // SplitVersion fills strVerMajor and strVerMinor from the key; both variables are reused
          // for every key.
          verUF.SplitVersion(c_strSearchStringSpecifiedVersion, ref strVerMajor, ref strVerMinor);
          //メジャーバージョンがワイルドカードの場合
          if ("*" == strVerMajor)
          {
            // Each * becomes one digit class and the pattern is not anchored, so "*" matches any
            // major text that contains a digit. The class is taken here without checking the
            // minor.
            if (bRet == Regex.IsMatch(strDevVerMajor, strVerMajor.Replace("*", "[0-9]")))
            {
              ctlClsType = (System.Type)enmr.Value;
              break;
            }
          }
          else if (nVerMajor != Convert.ToInt32(strVerMajor, null))
          {
            // A key whose numeric major differs from the device major is skipped. A non-numeric
            // major makes Convert.ToInt32 throw, which ends the whole search in the catch with
            // false.
            continue;
          }
          //マイナーにワイルドカードがあり、対応バージョン情報があった場合
          if (bRet == Regex.IsMatch(strDevVerMinor, strVerMinor.Replace("*", "[0-9]")))
          {
            // Example: key minor "0*" becomes "0[0-9]", which matches device minor "05"; an exact
            // key minor "05" matches too.
            ctlClsType = (System.Type)enmr.Value;
            break;
          }
          //指定値に対応してない場合で求めるバージョンを超えて大きくて比較する。
          if (FindVersion.IsMatchOrLater == findVer)
          {
            //ワイルドカードがあるもの数値を最大値に入れ替える
            strVerMajor = strVerMajor.Replace("*", "9");
            // Wildcards become 9, so "1.*" is ranked as 1.9 among candidates.
            strVerMinor = strVerMinor.Replace("*", "9");
            //数値で取得して比較する。
            nMajor = Convert.ToInt32(strVerMajor, null);
            nMinor = Convert.ToInt32(strVerMinor, null);
            // A candidate replaces the recorded one when its version is not lower, comparing the
            // major first and then the minor, so a recorded 2.1 is kept against a later 2.0 and
            // ties go to the later key in iteration order.
            if (nVersionMajorMax < nMajor
                || (nVersionMajorMax == nMajor && nVersionMinorMax <= nMinor))
            {
              nVersionMajorMax = nMajor;
              nVersionMinorMax = nMinor;
              ctlClsType = (System.Type)enmr.Value;
            }
          }
        }
      }
      catch (System.Exception ex)
      {
        // Any parse or cast failure is logged and reported as not found.
        exc = ex;
        SharedInstance.AppLog.WriteOld("Failed CreateInstance..." + exc.ToString());
        return false;
      }
      //クラスが見つかりませんの場合
      if (null == ctlClsType)
      {
        return false;
      }
      //指定バージョンに一致しない場合は、エラーにする。
      if (FindVersion.IsMatchOrLater == findVer)
      {
        //指定バージョン未満の場合はダメ!!!
        if (nVerMajor < nVersionMajorMax)
        {
          // This check also runs when a break picked the class, using whatever maxima earlier
          // candidates left. The device major must not be below the recorded major, and the device
          // minor must not be below the recorded minor.
          return false;
        }
        //指定Minorバージョンに一致しない場合は、エラーにする。
        if (nVerMinor < nVersionMinorMax)
        {
          return false;
        }
      }
      //クラスタイプ作成
      ctlClass = ctlClsType;
      return true;
    }

    /// <summary>
    /// サポート機器管理テーブルの作成とキーの作成
    /// </summary>
    /// <param name="deviceType">機器区分</param>
    /// <param name="nCamModelNo">カメラ型番</param>
    /// <param name="nMajorVer">対応メジャーバージョン</param>
    /// <param name="nMinorVer">対応マイナーバージョン</param>
    /// <returns>キー文字列</returns>
    protected static string CreateSupportedCtrlClassKey(SystemAdmin.eSaDeviceKinds deviceType, int nCamModelNo, int nMajorVer, int nMinorVer)
    {
      // Example: kind 1, model 300 and version 2 and 5 give "1_300_2.5".
      return string.Format("{0:d}_{1:d}_{2:d}.{3:d}", (int)deviceType, nCamModelNo, nMajorVer, nMinorVer);
    }

    /// <summary>
    /// サポート機器管理テーブルのインスタンスを作成する
    /// </summary>
    protected static void CreateCtrlClassTableInstance()
    {
      // The table is built only once, and later calls keep the existing table and its
      // registrations. It has six slots indexed by the int value of the device kind, and each slot
      // maps a model number to a version-key-to-Type dictionary.
      if (null == m_SupportedCtrlClassTypes)
      {
        m_SupportedCtrlClassTypes = new Dictionary<int, Dictionary<string, System.Type>>[6];
        for (int i = 0; i < 6; i++)
        {
          m_SupportedCtrlClassTypes[i] = new Dictionary<int, Dictionary<string, System.Type>>();
        }
      }
    }

    /// <summary>
    /// デバイス型番に対するコントロールクラスを登録する
    /// </summary>
    protected static void AddDeviceCtrlClassTable(int nDeviceType, int nModelNo, System.Type ctlClsType, string strVer)
    {
      // Registration is ignored until CreateCtrlClassTableInstance has run. An nDeviceType outside
      // 0 to 5 throws IndexOutOfRangeException.
      if (null == m_SupportedCtrlClassTypes || null == m_SupportedCtrlClassTypes[nDeviceType])
      {
        return;
      }
      if (false == m_SupportedCtrlClassTypes[nDeviceType].ContainsKey(nModelNo))
      {
        m_SupportedCtrlClassTypes[nDeviceType][nModelNo] = new Dictionary<string, System.Type>();
      }
      // A version key already registered for the model keeps its first Type; later registrations
      // of that key are dropped.
      if (false == m_SupportedCtrlClassTypes[nDeviceType][nModelNo].ContainsKey(strVer))
      {
        m_SupportedCtrlClassTypes[nDeviceType][nModelNo].Add(strVer, ctlClsType);
      }
    }

    #region "CGI 取得情報解析"
    /// <summary>
    /// CGI 取得情報解析
    /// </summary>
    /// <param name="strKeyword">キイワード文字列</param>
    /// <param name="strCgiResponse">CGI取得文字列</param>
    /// <returns></returns>
    /// <remarks>
    /// キイワード文字列以下から、
    /// 行末(不正応答の可能性があっても必ず記述すること。)までの応答文字列を返す。
    /// </remarks>
    protected static string GetValueForGetData(string strKeyword, string strCgiResponse)
    {
      string strRef;
      // The keyword goes into the pattern unescaped, so regex metacharacters in it take effect.
      // The lookbehind requires the keyword, optional whitespace and one of ',', '|' or '='. The
      // capture runs to the end of the line because '.' stops at '\n'.
      string strPtn = string.Format(@"(?<={0}\s*[,|=])(.*)", strKeyword);

      Match m = Regex.Match(strCgiResponse, strPtn);
      if (m.Success)
      {
        // Example: "brightness = 5\r\n" with keyword "brightness" gives "5"; only trailing
        // carriage returns are trimmed.
        strRef = m.Value.TrimEnd(new char[] { '\r' }); //warningエラーの回避
      }
      else
      {
        strRef = string.Empty;
      }

      return strRef;
    }


    //キーワード指定でCGI変数に取得状態を文字列で返す。
    //機器応答が : 10  abd = 0 みたいなスタンスだったらアウト
    //変数が見つからない場合は、空文字を返す
    public string GetKeywordString(string strKeyword, string strCgiResponse, bool removeDubleQuate)
    {
      bool isTrue = true;
      string strTmp;
      int nPos;
      // A null or empty reply returns an empty string before any search.
      if (isTrue == string.IsNullOrEmpty(strCgiResponse))
      {
        return string.Empty;
      }
      strTmp = string.Format("{0:s}=", strKeyword);
      // The search ignores case and finds the first occurrence anywhere in the reply, not only at
      // the start of a line.
      nPos = strCgiResponse.IndexOf(strTmp, StringComparison.CurrentCultureIgnoreCase);
      if (0 > nPos)
      {
        // If "key=" is not found, the bare keyword is used. The value then starts right after the
        // keyword and keeps any separator that followed it, such as a leading comma.
        strTmp = strKeyword;
        nPos = strCgiResponse.IndexOf(strKeyword, StringComparison.CurrentCultureIgnoreCase);
        if (0 > nPos)
        {
          return string.Empty;
        }
      }
      // The value ends at the next '\n' after the match, or at the end of the reply.
      int lineEndPos = strCgiResponse.IndexOf("\n", nPos);
      if (0 > lineEndPos)
      {
        lineEndPos = strCgiResponse.Length;
      }

      // Example: "mode=\"auto\";\r\n" with keyword "mode" gives "\"auto\";\r", and the steps below
      // reduce this to "auto".
      string strValue = strCgiResponse.Substring(strTmp.Length + nPos, lineEndPos - nPos - strTmp.Length); // key=value
      strValue = strValue.Trim();
      if (isTrue == removeDubleQuate)
      {
        strValue = strValue.Replace("\"", "");
      }

      //改行が残っていたら改行コード、セミコロンを除去
      strValue = strValue.Replace("\r", "");
      strValue = strValue.Replace("\n", "");
      strValue = strValue.Replace(";", "");
      // Every '=' in the value is removed too, so a value that itself contains '=' comes back
      // without it.
      return strValue.Replace("=", ""); //get param error
    }
    public string GetKeywordString(string strKeyword, string strCgiResponse)
    {
      // The two-argument form always strips double quotes.
      return GetKeywordString(strKeyword, strCgiResponse, true);
    }

    public string GetKeywordString2(string strKeyword, string strCgiResponse)
    {
      bool isTrue = true;
      if (isTrue == string.IsNullOrEmpty(strCgiResponse))
      {
        return string.Empty;
      }

      // Uses the same search as GetKeywordString, but tries "key," first. The value is read from
      // just past "key," or one character past a bare key, and double quotes are always removed.
      string strTmp = string.Format("{0:s},", strKeyword);
      int nPos = strCgiResponse.IndexOf(strTmp, StringComparison.CurrentCultureIgnoreCase);
      if (0 > nPos)
      {
        strTmp = strKeyword;
        nPos = strCgiResponse.IndexOf(strKeyword, StringComparison.CurrentCultureIgnoreCase);
        if (0 > nPos)
        {
          return string.Empty;
        }
      }

      int lineEndPos = strCgiResponse.IndexOf("\n", nPos);
      if (0 > lineEndPos)
      {
        lineEndPos = strCgiResponse.Length;
      }

      int nValueStart = nPos + strTmp.Length + (strTmp == strKeyword ? 1 : 0);
      string strValue = strCgiResponse.Substring(nValueStart, lineEndPos - nValueStart);
      strValue = strValue.Trim();
      strValue = strValue.Replace("\"", "");

      //改行が残っていたら改行コード、セミコロンを除去
      strValue = strValue.Replace("\r", "");
      strValue = strValue.Replace("\n", "");
      strValue = strValue.Replace(";", "");
      return strValue.Replace("=", ""); //get param error
    }
    
    //キーワード指定でCGI変数に取得状態を数字で返す。
    //機器応答が : 10  abd = 0 みたいなスタンスだったらアウト
    //変数が見つからない場合や数字にできない場合は、-1 とする
    public int GetKeywordValue(string strKeyword, string strCgiResponse)
    {
      int keyValue;

      // Reuses the string reader with quotes stripped. A missing keyword gives an empty string,
      // which Convert.ToInt32 rejects.
      string strNumberKeyValue = GetKeywordString(strKeyword, strCgiResponse, true);
      keyValue = -1;
      //エラーでキーワードが対応してない場合は、 -1 を戻す。
      try
      {
        // Any conversion failure leaves -1, so callers cannot tell a device value of -1 from a
        // missing or non-numeric value.
        keyValue = Convert.ToInt32(strNumberKeyValue, null);
      }
      catch (System.Exception)
      {
      }
      return keyValue;
    }

    //CGI変数に取得状態を文字列で返す。
    public string GetKeywordStrValueForGetData(string strKeyword, string strCgiResponse)
    {
      // The reader keeps a leading comma when the reply uses the "key,value" form, because it only
      // consumes "key=".
      string value = GetKeywordString(strKeyword, strCgiResponse, true);
      try
      {
        // 先頭がカンマの場合は、カンマを除去する
        if (true == value.StartsWith(","))
        {
          // Only the first comma is dropped: ",5" becomes "5", while ",,5" becomes ",5".
          int index = value.IndexOf(",");
          index = index + 1;
          value = value.Substring(index);
        }
      }
      catch (System.Exception ex)
      {
        // This only logs; the value is returned as it was before the failing step.
        SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, string.Empty, string.Empty, "Response=", strCgiResponse, "strKeyword=", strKeyword, ex.ToString());
      }
      return value;
    }
    #endregion

    /// <summary>
    /// CGI 取得情報解析
    /// </summary>
    /// <param name="strKeyword">キイワード文字列</param>
    /// <param name="strCgiResponse">CGI取得文字列</param>
    /// <returns>CGI変数の整数値。取得できなかった場合は、-1</returns>
    public int GetKeywordIntValueForGetData(string strKeyword, string strCgiResponse)
    {
      string strValue = null;
      int nValue = -1;
      try
      {
        strValue = GetKeywordStrValueForGetData(strKeyword, strCgiResponse);
        // The text "not support", in any letter case, returns -1 without a conversion attempt.
        if (!strValue.ToLower().Equals("not support"))   // [#5052] Add-s & #5022対応
        {
          // Non-numeric text throws here; the catch logs the reply and keyword, and the method
          // returns -1.
          nValue = Convert.ToInt32(strValue, null);
        }
      }
      catch (System.Exception ex)
      {
        SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, string.Empty, string.Empty, "Response=", strCgiResponse, "strKeyword=", strKeyword, ex.ToString());
      }
      return nValue;
    }

    /// <summary>
    /// Is partner function application Id
    /// コネクトアプリの機能IDかどうかチェック
    /// </summary>
    /// <param name="strFuncId">機能ID</param>
    /// <returns>コネクトアプリの機能IDの場合は、trueを返す。</returns>
    /// <remarks>09.06.0100 #1380</remarks>
    public static bool IsPartnerApp(string strFuncId)
    {
      int nFuncId = 0;
      // The string is parsed as decimal, so "8192" passes, while "0x2000" fails TryParse and gives
      // false.
      if (int.TryParse(strFuncId, out nFuncId))
      {
        // The accepted range is 0x2000 to 0xffff inclusive, that is 8192 to 65535.
        return (((nFuncId >= 0x2000) && (nFuncId <= 0xffff)));
      }
      return false;
    }

    /// <summary>
    /// HTTP通信オブジェクトを作成する。
    /// </summary>
    /// <param name="ipAddr">IPアドレス</param>
    /// <param name="nHttpPortNo">ポート番号</param>
    /// <returns>プロトコルHTTPを返す。</returns>
    protected static ProtocolHttp CreateHttpCtrl(IPAddress ipAddr, int nHttpPortNo, string strUser, string strPass, bool bHttps)
    {
      ProtocolHttp ctrl = new ProtocolHttp();
      // A null address leaves the host unset; only port, credentials and timeout are filled in.
      if (null != ipAddr)
      {
        // Only one of HostAddress and HostAddressHttps is set, chosen by bHttps.
        if (false == bHttps)
        {
          ctrl.HostAddress = ConvertIp.ToString(ipAddr.GetAddressBytes());
        }
        else
        {
          ctrl.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
        }
      }
      ctrl.PortNo = nHttpPortNo;
      ctrl.UserName = strUser;
      ctrl.Password = strPass;
      // The receive timeout is always 60000, whatever the caller passes.
      ctrl.TimeoutRecv = 60000;
      return ctrl;
    }
    protected static ProtocolHttp CreateHttpCtrl(IPAddress ipAddr, int nHttpPortNo, string strUser, string strPass)
    {
      return CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, false);
    }
    protected static ProtocolHttp CreateHttpCtrl(IPAddress ipAddr, int nHttpPortNo)
    {
      // Uses null credentials and plain HTTP.
      return CreateHttpCtrl(ipAddr, nHttpPortNo, null, null, false);
    }

    /// <summary>
    /// ログフォルダ名の作成
    /// </summary>
    /// <param name="strModelName">カメラ名称</param>
    /// <param name="iPAddr">カメラのIPアドレス</param>
    /// <param name="strVer">カメラのバージョン</param>
    /// <returns></returns>
    /// <remarks>
    /// ここで作成のフォルダ名称は他に影響があるため、注意してください。!!!
    /// </remarks>
    protected string CreateSaveLogFolderName(string strModelName, IPAddress iPAddr, string strVer)
    {
      // Joins model, address text and version with underscores and puts a 'v' before the version.
      // IPAddress is not IFormattable, so its ToString text is used.
      return string.Format("{0:s}_{1:s}_v{2:s}", strModelName, iPAddr, strVer);
    }

    /// <summary>
    /// FTPパス結合
    /// </summary>
    /// <param name="strPath1">パス１</param>
    /// <param name="strPath2">パス２</param>
    /// <returns>パス１とパス２を結合したものを返します。</returns>
    protected string FtpPathCombine(string strPath1, string strPath2)
    {
      string strConcatnatePath = string.Empty;
      //パス１がルートの場合
      if ("/" == strPath1)
      {
        // With a root first part, "/" and "logs" give "/logs" rather than "//logs".
        strConcatnatePath = strPath1 + strPath2;
      }
      else
      {
        strConcatnatePath = strPath1 + "/" + strPath2;
      }
      // A trailing slash on the first part is absorbed here: "/var/" and "logs" give "/var//logs",
      // which becomes "/var/logs".
      return strConcatnatePath.Replace("//", "/");  //電文には//は怒られるのな!
    }

    /// <summary>
    /// ローカルパスが指定フォルダ配下かどうか
    /// </summary>
    /// <param name="strBaseFolder">基準フォルダ</param>
    /// <param name="strPath">確認するパス</param>
    /// <returns>配下の場合は、trueを返す。</returns>
    private static bool IsUnderFolder(string strBaseFolder, string strPath)
    {
      // A separator is appended to the base, so a sibling such as "C:\logs2" does not count as
      // inside "C:\logs", and a name that resolves to the base itself does not count either.
      // GetFullPath resolves ".." segments before the prefix test, which ignores case.
      string strBase = Path.GetFullPath(strBaseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      string strFull = Path.GetFullPath(strPath);
      return strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// FTPフォルダ一式を指定ローカルにダウンロードする。
    /// </summary>
    /// <param name="ftp">ＦＴＰ通信オブジェクト</param>
    /// <param name="strFtpFolder">FTPダウン要求先フォルダのパス情報</param>
    /// <param name="strWinFolder">ローカルフォルダのパス情報</param>
    protected int DownloadFtpFolder(ProtocolFtpExt ftp, string strFtpFolder, string strWinFolder)
    {
      // No error codes are excused.
      return DownloadFtpFolder(ftp, strFtpFolder, strWinFolder, null);
    }

    /// <summary>
    /// FTPフォルダ一式を指定ローカルにダウンロードする。
    /// </summary>
    /// <param name="ftp">ＦＴＰ通信オブジェクト</param>
    /// <param name="strFtpFolder">FTPダウン要求先フォルダのパス情報</param>
    /// <param name="strWinFolder">ローカルフォルダのパス情報</param>
    /// <param name="exceptErrors">除外エラーがあれば）</param>
    protected int DownloadFtpFolder(ProtocolFtpExt ftp, string strFtpFolder, string strWinFolder, int[] exceptErrors)
    {
      const bool c_bTrue = true;
      Hashtable hashExcept = null;
      List<FtpResultListDirectory> pRstList = null;
      try
      {
        int nRv = 0;
        // A value repeated in exceptErrors makes Hashtable.Add throw, and the catch below turns
        // that into 328143754.
        hashExcept = new Hashtable();
        if (null != exceptErrors)
        {
          foreach (int nError in exceptErrors)
          {
            hashExcept.Add(nError, nError);
          }
        }
        pRstList = null;
        // The listing fills pRstList with the entries of strFtpFolder.
        nRv = ftp.ListDirectory(strFtpFolder, ref pRstList); //ＦＴＰリスト表示
        if (false == ftp.IsSuccess(nRv))
        {
          // An excused listing error counts as a finished folder with nothing downloaded.
          if (c_bTrue == hashExcept.ContainsKey(nRv))
          {
            return 327685000;
          }
          // Other listing errors are returned ORed with 328138752. The constant's low 16 bits are
          // zero, so the low 16 bits of nRv survive.
          return nRv | 328138752;
        }
        if (false == Directory.Exists(strWinFolder))
        {
          // The local folder is created before the empty-list check, so an empty remote folder
          // still gives an empty local folder.
          Directory.CreateDirectory(strWinFolder);
        }
        if (0 >= pRstList.Count)
        {
          return 327685000;
        }
        string strFileName = null;
        foreach (FtpResultListDirectory pRst in pRstList)
        {
          //ローカルフォルダ配下に収まらない名前は対象外
          if (false == IsUnderFolder(strWinFolder, Path.Combine(strWinFolder, pRst.Name)))
          {
            // Entries that resolve outside strWinFolder are skipped without being reported.
            continue;
          }
          //フォルダ
          if (c_bTrue == pRst.IsPath)
          {
            // Subfolders recurse with the same excused codes. FtpPathCombine builds the remote
            // path and Path.Combine builds the local one.
            nRv = DownloadFtpFolder(ftp, FtpPathCombine(strFtpFolder, pRst.Name), Path.Combine(strWinFolder, pRst.Name), exceptErrors);
            // The upper 16 bits of the result are tested against the accepted set. The completion
            // value 327685000 shifts to 5000, so a subfolder that finished lets the loop continue.
            // Any other upper half ends the whole download with that result.
            int nCompleteCodePacket = (int)((uint)nRv >> 16);
            if
            (
              5000 != nCompleteCodePacket &&
              200 != nCompleteCodePacket &&
              3000 != nCompleteCodePacket &&
              13000 != nCompleteCodePacket &&
              18000 != nCompleteCodePacket &&
              19000 != nCompleteCodePacket &&
              25000 != nCompleteCodePacket &&
              28000 != nCompleteCodePacket
            )
            {
              return nRv;
            }
            continue;
          }
          //ダウンロードできない情報
          if ("ftpd.core" == pRst.Name)
          {
            continue;
          }
          strFileName = Path.Combine(strWinFolder, pRst.Name);
          // Each file is written into strWinFolder under its listed name.
          nRv = ftp.DownloadFile(FtpPathCombine(strFtpFolder, pRst.Name), strFileName);
          if (false == ftp.IsSuccess(nRv))
          {
            if (c_bTrue == hashExcept.ContainsKey(nRv))
            {
              // An excused download error skips only that file.
              continue;
            }
            return nRv | 328138752;
          }
        }
      }
      catch (System.Exception ex)
      {
        SharedInstance.AppLog.WriteOld(string.Format("Ftp Error : IP={0:s} Info={1:s}", ftp.HostAddress, ex.ToString()));
        // Any exception, including a local I/O error, is logged with the host and ends the
        // download with 328143754. Files already written stay on disk.
        return 328143754;  // その他例外
      }
      // Reached after every entry has been handled or skipped.
      return 327685000;
    }

    /// <summary>
    /// FTPフォルダ一式を指定ローカルにダウンロードする。
    /// </summary>
    /// <param name="ftp">ＦＴＰ通信オブジェクト</param>
    /// <param name="strFtpFolder">FTPダウン要求先フォルダのパス情報</param>
    /// <param name="strFtpFindFile">FTPで検索するファイルのパス情報</param>
    /// <param name="strWinFolder">ローカルフォルダのパス情報</param>
    /// <param name="exceptErrors">除外エラーがあれば）</param>
    protected int DownloadFtpFolderToFile(ProtocolFtpExt ftp, string strFtpFolder, string strFtpFindFile, string strWinFolder, int[] exceptErrors)
    {
      const bool c_bTrue = true;
      Hashtable hashExcept = null;
      List<FtpResultListDirectory> pRstList = null;
      try
      {
        int nRv = 0;
        hashExcept = new Hashtable();
        if (null != exceptErrors)
        {
          foreach (int nError in exceptErrors)
          {
            hashExcept.Add(nError, nError);
          }
        }
        pRstList = null;
        // Unlike DownloadFtpFolder, the listing comes from strFtpFindFile. Remote paths for
        // downloads and subfolders are still built from strFtpFolder plus each listed name.
        nRv = ftp.ListDirectory(strFtpFindFile, ref pRstList); //ＦＴＰリスト表示
        if (false == ftp.IsSuccess(nRv))
        {
          if (c_bTrue == hashExcept.ContainsKey(nRv))
          {
            return 327685000;
          }
          return nRv | 328138752;
        }
        if (false == Directory.Exists(strWinFolder))
        {
          Directory.CreateDirectory(strWinFolder);
        }
        if (0 >= pRstList.Count)
        {
          return 327685000;
        }
        string strFileName = null;
        foreach (FtpResultListDirectory pRst in pRstList)
        {
          //ローカルフォルダ配下に収まらない名前は対象外
          if (false == IsUnderFolder(strWinFolder, Path.Combine(strWinFolder, pRst.Name)))
          {
            continue;
          }
          //フォルダ
          if (c_bTrue == pRst.IsPath)
          {
            // Subfolders are downloaded in full through DownloadFtpFolder, not filtered by
            // strFtpFindFile.
            nRv = DownloadFtpFolder(ftp, FtpPathCombine(strFtpFolder, pRst.Name), Path.Combine(strWinFolder, pRst.Name), exceptErrors);
            int nCompleteCodePacket = (int)((uint)nRv >> 16);
            if
            (
              5000 != nCompleteCodePacket &&
              200 != nCompleteCodePacket &&
              3000 != nCompleteCodePacket &&
              13000 != nCompleteCodePacket &&
              18000 != nCompleteCodePacket &&
              19000 != nCompleteCodePacket &&
              25000 != nCompleteCodePacket &&
              28000 != nCompleteCodePacket
            )
            {
              return nRv;
            }
            continue;
          }
          //ダウンロードできない情報
          if ("ftpd.core" == pRst.Name)
          {
            continue;
          }
          strFileName = Path.Combine(strWinFolder, pRst.Name);
          nRv = ftp.DownloadFile(FtpPathCombine(strFtpFolder, pRst.Name), strFileName);
          if (false == ftp.IsSuccess(nRv))
          {
            if (c_bTrue == hashExcept.ContainsKey(nRv))
            {
              continue;
            }
            return nRv | 328138752;
          }
        }
      }
      catch (System.Exception ex)
      {
        SharedInstance.AppLog.WriteOld(string.Format("Ftp Error : IP={0:s} Info={1:s}", ftp.HostAddress, ex.ToString()));
        return 328143754;  // その他例外
      }
      return 327685000;
    }

    /// <summary>
    /// 機器プロパティ→機器データへの変換 
    /// </summary>
    /// <param name="cgiKind">機器コントロールプロパティ列挙型</param>
    /// <param name="strValue">機器プロパティ値</param>
    /// <returns>機器設定値</returns>
    protected string ConvertDevicePropertyToDeviceValue(int cgiKind, string strValue)
    {
      const bool c_bTrue = true;
      if (c_bTrue == string.IsNullOrEmpty(strValue))
      {
        return string.Empty;
      }
      //#1306 UTF-8変換対応
      string loginUserName = HttpUtility.UrlEncode(strValue, Encoding.UTF8);
      return loginUserName;
    }

    /// <summary>
    /// 機器プロパティ→機器データへの変換 
    /// </summary>
    /// <param name="cgiKind">機器コントロールプロパティ列挙型</param>
    /// <param name="nValue">機器プロパティ<数値></param>
    /// <returns>機器設定値</returns>
    protected string ConvertDevicePropertyToDeviceValue(int cgiKind, int nValue)
    {
      const bool c_bTrue = true;
      string strRet = string.Empty;
      // A kind with an entry in m_DeviceValTable maps the number through that table; a kind
      // without one returns the number's decimal text.
      if (c_bTrue == m_DeviceValTable.ContainsKey(cgiKind))
      {
        Dictionary<int, object> parentObj = (Dictionary<int, object>)m_DeviceValTable[cgiKind];
        if (c_bTrue == parentObj.ContainsKey(nValue))
        {
          // A table value may be a string or an int; GetString throws on a null entry.
          strRet = GetString(parentObj[nValue]);
        }
        else
        {
          // A kind that has a table but no entry for nValue returns an empty string, not the
          // number.
          return string.Empty;
        }
      }
      else
      {
        strRet = Convert.ToString(nValue, null);
      }
      return strRet;
    }

    protected string GetString(object obj)
    {
      const bool c_bTrue = true;
      if (null == obj)
      {
        // A null entry is reported by exception rather than as an empty string.
        throw new AdminConsoleException(SharedInstance.DefaultDllRetCode);
      }

      // The type test is exact, so only string and int are converted; any other type gives an
      // empty string.
      System.Type typeObj = obj.GetType();
      if (c_bTrue == (typeof(string) == typeObj))
      {
        return (string)obj;
      }
      else if (c_bTrue == (typeof(int) == typeObj))
      {
        int iResultValue = (int)obj;
        return iResultValue.ToString();
      }
      return string.Empty;
    }

    protected void SetExecutiveParallelSemaphore(Semaphore executiveParallelSemaphore)
    {
      // The previous semaphore is closed before the new one is stored, so no one should keep using
      // the old handle.
      if (null != m_LockObject[(int)LockKids.ExecutiveParallel])
      {
        ((Semaphore)m_LockObject[(int)LockKids.ExecutiveParallel]).Close();
      }
      m_LockObject[(int)LockKids.ExecutiveParallel] = executiveParallelSemaphore;
    }

    /// <summary>
    /// Each Lock(kind, true) must be matched by Lock(kind, false). For Monitor-based kinds the
    /// release must come from the thread that entered. The ExecutiveParallel semaphore can be
    /// released from any thread.
    /// </summary>
    protected void Lock(LockKids lockKind, bool bLock)
    {
      const bool c_bTrue = true;
      Semaphore pSemaphore = null;
      Exception ex = null;
      // Without a lock table the call does nothing.
      if (null != m_LockObject)
      {
        try
        {
          if (LockKids.ExecutiveParallel == lockKind)
          {
            pSemaphore = (Semaphore)m_LockObject[(int)lockKind];
            if (c_bTrue == bLock)
            {
              pSemaphore.WaitOne();
            }
            else
            {
              pSemaphore.Release();
            }
            // Records whether the last call on the semaphore was an acquire or a release.
            m_LockExecutiveParallel = bLock;
          }
          else
          {
            if (c_bTrue == bLock)
            {
              Monitor.Enter(m_LockObject[(int)lockKind]);
            }
            else
            {
              Monitor.Exit(m_LockObject[(int)lockKind]);
            }
          }
        }
        catch (Exception exc)
        {
          ex = exc;
          // Failures such as a null slot, a Release past the maximum count or Monitor.Exit without
          // ownership are only written to debug output; the caller is not told.
          Debug.WriteLine("排他オブジェクトの操作でエラーが発生です。ご確認を！" + ex.ToString());
        }
      }
    }

    protected virtual bool IsSameVersion(string ver1, string ver2)
    {
      const bool c_bTrue = true;
      // Strings equal when case is ignored match at once.
      if (0 == string.Compare(ver1, ver2, true, System.Globalization.CultureInfo.CurrentCulture))
      {
        return c_bTrue;
      }
      string[] arStrTestTarget = new string[]
      {
        ver1, ver2
      };
      // Otherwise each string is cut to start at its first digit, so leading text such as "V" is
      // ignored: "V1.20" and "1.20" both become "1.20" and match. A string with no digit is
      // compared whole.
      for (int ver = 0; ver < arStrTestTarget.Length; ++ver)
      {
        int nLen = arStrTestTarget[ver].Length;
        for (int nCnt = 0; nCnt < nLen; ++nCnt)
        {
          if (true == char.IsDigit(arStrTestTarget[ver][nCnt]))
          {
            string strAfter = arStrTestTarget[ver].Substring(nCnt);
            arStrTestTarget[ver] = strAfter;
            break;
          }
        }
      }
      return 0 == string.Compare(arStrTestTarget[0], arStrTestTarget[1], true, System.Globalization.CultureInfo.CurrentCulture);
    }

    protected virtual void CreateLogInformation()
    {
      // The base list is empty; overrides fill it with the device's log entries.
      m_LogInfoList = new List<DeviceLogInfo>();
    }

    protected virtual void CreateCGILogInformation()
    {
      m_LogInfoList = new List<DeviceLogInfo>();
    }

    protected DeviceLogInfo[] GetLogInfos(int urischeme)
    {
      List<DeviceLogInfo> logList = new List<DeviceLogInfo>();
      // Reads m_LogInfoList, so one of the Create methods must have run. Matching entries keep
      // their list order.
      foreach (DeviceLogInfo info in m_LogInfoList)
      {
        if ((int)info.UriScheme == urischeme)
          logList.Add(info);
      }
      return logList.ToArray();
    }

    /// <summary>
    /// データファイル生成オブジェクト
    /// </summary>
    /// <returns>生成オブジェクト</returns>
    protected virtual DataFileCtrl CreateDataFileControl()
    {
      // The base returns null, so callers must handle a device that has no data file control.
      return null;
    }

    protected virtual int WaitForReboot(IPAddress ipAddr, string userName, string password, int maxWaitTime, int pollingTime)
    {
      // The base returns a fixed code without waiting.
      return 328799120;
    }

    /// <summary>
    /// PING監視を行う機器のみ。
    /// </summary>
    /// <param name="ipAddr">IPアドレス</param>
    /// <param name="httpPort"></param>
    /// <param name="userName"></param>
    /// <param name="password"></param>
    /// <param name="maxWaitTime"></param>
    /// <param name="pollingTime"></param>
    /// <returns></returns>
    protected virtual int WaitForReboot(IPAddress ipAddr, int httpPort, string userName, string password, int maxWaitTime, int pollingTime, bool bHttps)
    {
      // Each round pings first and calls GetInfo only after a successful ping. The device counts
      // as up when the upper half of the GetInfo result is in the accepted set, or when its low 16
      // bits divided by 100 give 4 or 5; for example, 404 gives 4.
      const bool c_bTrue = true;
      {
        int nRv = 0;
        int nCompleteCodePacket = -1;
        ProtocolIcmp pingCtrl = null;
        string strRes = string.Empty;
        StGetInfo info = null;
        int nCode = 0;
        DateTime startWaitDatetime;
        TimeSpan waitTimes;

        // The parameterless hook runs first, and its result is ignored.
        WaitForReboot();
        startWaitDatetime = DateTime.Now;

        pingCtrl = new ProtocolIcmp();
        info = null;

        for (; ; )
        {
          //PING監視
          nRv = pingCtrl.Ping(ipAddr);
          if (c_bTrue == pingCtrl.IsSuccess(nRv))
          {
            //情報取得ができない場合(エラーが起きたら、まだ起動途中)
            strRes = string.Empty;
            // GetInfo gets a 60000 timeout, so one round can take that long plus pollingTime.
            nRv = GetInfo(DeviceType, ipAddr, httpPort, userName, password, 60000, 0, 0, strRes, ref info, bHttps);
            nCompleteCodePacket = (int)((uint)nRv >> 16);
            if
            (
              5000 == nCompleteCodePacket ||
              200 == nCompleteCodePacket ||
              3000 == nCompleteCodePacket ||
              13000 == nCompleteCodePacket ||
              18000 == nCompleteCodePacket ||
              19000 == nCompleteCodePacket ||
              25000 == nCompleteCodePacket ||
              28000 == nCompleteCodePacket
            )
            {
              //OK
              nRv = 327685000;
              break;
            }
            //CGIのエラーのコード以外ならリトライします。
            nCode = (nRv & 0xffff) / 100;
            if (4 == nCode || 5 == nCode)
            {
              nRv = 327685000;
              break;
            }
          }

          waitTimes = DateTime.Now - startWaitDatetime;
          // maxWaitTime is in milliseconds, but elapsed time is first cut to whole seconds, so
          // after 59.9 s the test uses 59000. The timeout check comes after the success checks, so
          // a reply in the last round still wins.
          if (maxWaitTime < ((int)waitTimes.TotalSeconds * 1000))
          {
            //タイムアウト
            nRv = 328796130;
            break;
          }

          //★ウエイトする
          System.Threading.Thread.Sleep(pollingTime);
        }

        // Returns 327685000 when the device is up and 328796130 on timeout.
        return nRv;
      }
    }

    protected virtual int WaitForReboot(IPAddress ipAddr, int httpPort, string userName, string password, int maxWaitTime, int pollingTime)
    {
      const bool c_bTrue = true;
      {
        int nRv = 0;
        int nCompleteCodePacket = -1;
        ProtocolIcmp pingCtrl = null;
        string strRes = string.Empty;
        StGetInfo info = null;
        int nCode = 0;
        DateTime startWaitDatetime;
        TimeSpan waitTimes;

        WaitForReboot();
        startWaitDatetime = DateTime.Now;

        pingCtrl = new ProtocolIcmp();
        info = null;

        for (; ; )
        {
          //PING監視
          nRv = pingCtrl.Ping(ipAddr);
          if (c_bTrue == pingCtrl.IsSuccess(nRv))
          {
            //情報取得ができない場合(エラーが起きたら、まだ起動途中)
            strRes = string.Empty;
            // Runs the same loop as the bHttps overload but always queries over plain HTTP.
            nRv = GetInfo(DeviceType, ipAddr, httpPort, userName, password, 60000, 0, 0, strRes, ref info, false);
            nCompleteCodePacket = (int)((uint)nRv >> 16);
            if
            (
              5000 == nCompleteCodePacket ||
              200 == nCompleteCodePacket ||
              3000 == nCompleteCodePacket ||
              13000 == nCompleteCodePacket ||
              18000 == nCompleteCodePacket ||
              19000 == nCompleteCodePacket ||
              25000 == nCompleteCodePacket ||
              28000 == nCompleteCodePacket
            )
            {
              //OK
              nRv = 327685000;
              break;
            }
            //CGIのエラーのコード以外ならリトライします。
            nCode = (nRv & 0xffff) / 100;
            if (4 == nCode || 5 == nCode)
            {
              nRv = 327685000;
              break;
            }
          }

          waitTimes = DateTime.Now - startWaitDatetime;
          if (maxWaitTime < ((int)waitTimes.TotalSeconds * 1000))
          {
            //タイムアウト
            nRv = 328796130;
            break;
          }

          //★ウエイトする
          System.Threading.Thread.Sleep(pollingTime);
        }

        return nRv;
      }
    }

    protected virtual int WaitForReboot()
    {
      return 328799120;
    }

    protected virtual int WaitForRebootNotPing(IPAddress ipAddr, int httpPort, string userName, string password, int maxWaitTime, int pollingTime, bool bHttps)
    {
      //      Depending on security camera may not be able to turn on the ping,
      //      Will terminate monitoring without ping.
      int nRv = 0;
      int nCompleteCodePacket = -1;
      ProtocolIcmp pingCtrl = null;
      string strRes = string.Empty;
      StGetInfo info = null;
      int nCode = 0;
      DateTime startWaitDatetime;
      TimeSpan waitTimes;

      // Runs the hook, then sleeps a fixed 120000 ms before the clock starts. The total wait can
      // therefore reach maxWaitTime plus two minutes plus one last GetInfo timeout.
      WaitForReboot();

      // 再起動の場合、ネットワーク処理がシャットダウンされるので、あえてちょっと待つ！
      System.Threading.Thread.Sleep(120000);

      startWaitDatetime = DateTime.Now;

      pingCtrl = new ProtocolIcmp();
      info = null;

      for (; ; )
      {
        //情報取得ができない場合(エラーが起きたら、まだ起動途中)
        strRes = string.Empty;
        // Every round goes straight to GetInfo without a ping and uses the same success tests as
        // the ping-based wait.
        nRv = GetInfo(DeviceType, ipAddr, httpPort, userName, password, 60000, 0, 0, strRes, ref info, bHttps);
        nCompleteCodePacket = (int)((uint)nRv >> 16);
        if
        (
          5000 == nCompleteCodePacket ||
          200 == nCompleteCodePacket ||
          3000 == nCompleteCodePacket ||
          13000 == nCompleteCodePacket ||
          18000 == nCompleteCodePacket ||
          19000 == nCompleteCodePacket ||
          25000 == nCompleteCodePacket ||
          28000 == nCompleteCodePacket
        )
        {
          //OK
          nRv = 327685000;
          break;
        }
        //CGIのエラーのコード以外ならリトライします。
        nCode = (nRv & 0xffff) / 100;
        if (4 == nCode || 5 == nCode)
        {
          nRv = 327685000;
          break;
        }

        waitTimes = DateTime.Now - startWaitDatetime;
        if (maxWaitTime < ((int)waitTimes.TotalSeconds * 1000))
        {
          //タイムアウト
          nRv = 328796130;
          break;
        }

        //★ウエイトする
        System.Threading.Thread.Sleep(pollingTime);

      }

      return nRv;
    }

    protected virtual int WaitForRebootNotPing(IPAddress ipAddr, int httpPort, string userName, string password, int maxWaitTime, int pollingTime)
    {
      //      Depending on security camera may not be able to turn on the ping,
      //      Will terminate monitoring without ping.
      int nRv = 0;
      int nCompleteCodePacket = -1;
      ProtocolIcmp pingCtrl = null;
      string strRes = string.Empty;
      StGetInfo info = null;
      int nCode = 0;
      DateTime startWaitDatetime;
      TimeSpan waitTimes;

      WaitForReboot();

      // 再起動の場合、ネットワーク処理がシャットダウンされるので、あえてちょっと待つ！
      System.Threading.Thread.Sleep(120000);

      startWaitDatetime = DateTime.Now;

      pingCtrl = new ProtocolIcmp();
      info = null;

      for (; ; )
      {
        //情報取得ができない場合(エラーが起きたら、まだ起動途中)
        strRes = string.Empty;
        // Always queries over plain HTTP.
        nRv = GetInfo(DeviceType, ipAddr, httpPort, userName, password, 60000, 0, 0, strRes, ref info, false);
        nCompleteCodePacket = (int)((uint)nRv >> 16);
        if
        (
          5000 == nCompleteCodePacket ||
          200 == nCompleteCodePacket ||
          3000 == nCompleteCodePacket ||
          13000 == nCompleteCodePacket ||
          18000 == nCompleteCodePacket ||
          19000 == nCompleteCodePacket ||
          25000 == nCompleteCodePacket ||
          28000 == nCompleteCodePacket
        )
        {
          //OK
          nRv = 327685000;
          break;
        }
        //CGIのエラーのコード以外ならリトライします。
        nCode = (nRv & 0xffff) / 100;
        if (4 == nCode || 5 == nCode)
        {
          nRv = 327685000;
          break;
        }

        waitTimes = DateTime.Now - startWaitDatetime;
        if (maxWaitTime < ((int)waitTimes.TotalSeconds * 1000))
        {
          //タイムアウト
          nRv = 328796130;
          break;
        }

        //★ウエイトする
        System.Threading.Thread.Sleep(pollingTime);

      }

      return nRv;
    }

    /// <summary>
    /// 例外包括ログ出力処理 レベル２のみ
    /// </summary>
    /// <param name="err">例外情報</param>
    protected void WriteAppLog(System.Exception err)
    {
      // Forwards the exception at the Error level.
      WriteAppLog(err, AppLogCtrl.LogLevel.Error);
    }
  }
}
