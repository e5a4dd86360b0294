/*
 * Specialises RecCtrlNX400 for one recorder model by overriding two steps: downloading its
 * settings and building the list of logs to collect. DownloadProperty saves the credentials and
 * ports in inherited fields and builds two remote file names from the device info and IP address.
 * It downloads both files, then converts the first into readable text in a viewing folder, and
 * reports failure as a return code rather than an exception. CreateLogInformation keeps the base
 * entries and appends a Telnet command script plus FTP folder and file pulls.
 */
using System;
using System.Net;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
  public class RecCtrlNX200 : RecCtrlNX400
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public RecCtrlNX200()
    {
    }


    /// <summary>
    /// プロパティファイル取得
    /// </summary>
    /// <param name="iPAddr">取得先IPアドレス(必須)(IPAddress)</param>
    /// <param name="httpPortNo">取得先HTTPポート番号(必須)</param>
    /// <param name="ftpPortNo">取得先FTPポート番号(必須)</param>
    /// <param name="userName">ログインユーザー名(必須) ※CSV、テストFW</param>
    /// <param name="password">ログインパスワード(必須) ※CSV、テストFW</param>
    /// <param name="rootSavePath">プロパティファイルの保存先</param>
    /// <param name="modelName">機種名</param>
    /// <param name="fileName">プロパティファイル名</param>
    /// <param name="getInfo">取得機器情報</param>
    /// <param name="bHttps">https通信有無</param>
    /// <param name="httpsPortNo">取得先HTTPS(SSL)ポート番号</param>
    /// <returns></returns>
    public override int DownloadProperty(IPAddress iPAddr, int httpPortNo, int ftpPortNo, string userName, string password,
            string rootSavePath, string modelName, ref string fileName, ref DeviceCtrl.StGetInfo getInfo, bool bHttps, int httpsPortNo)
    {
      int nRetCode = Define.RET_SUCCESS;
      string strFileFmt = null;
      string strRemoteFileName = null;
      string[] strRemoteFileNames;
      AdminConsoleException aceException = null;
      BinaryConvert binaryConvert = null;
      string strProperty = null;
      string strViewFolder = null;

      strRemoteFileNames = null;
      binaryConvert = null;
      Exception exception = null;
      fileName = null;
      aceException = null;
      try
      {
        //	管理者ユーザー名
        m_strAdminUserName = userName;
        //	管理者パスワード
        m_strAdminPassword = password;
        //	FTP ポート番号
        m_nFtpPortNo = ftpPortNo;
        //	HTTP ポート番号
        m_nHttpPortNo = httpPortNo;
        //	取得ファイル名作成
        strFileFmt = string.Empty;
        // The fail-over state picks the name format for the settings file: state 0 uses the text
        // pattern, and any other state uses the binary pattern.
        if (DeviceCtrl.DeviceCtrlFailOverState == 0)
        {
          strFileFmt = Define.DOWNLOAD_CONFIG_TXT;
        }
        else
        {
          strFileFmt = Define.DOWNLOAD_CONFIG_BIN;   //	標準フォーマット
        }
        // The format receives the device name, the address converted by ConvertIp, and the
        // firmware version, in that order.
        strRemoteFileName = String.Format(strFileFmt, getInfo.name, ConvertIp.ToString(iPAddr.GetAddressBytes()), getInfo.ver);
        if (getInfo.isUxFlg == Define.COM_TRUE)
        {
          // UX devices differ only in the name argument, which gets "UX" appended; for example,
          // name "NX200" is formatted as "NX200UX".
          strRemoteFileName =  //	UX機用フォーマット
            String.Format(strFileFmt, getInfo.name + "UX", ConvertIp.ToString(iPAddr.GetAddressBytes()), getInfo.ver);
        }
        strProperty = String.Format(Define.DOWNLOAD_CONFIG_PROPERTY, getInfo.name, ConvertIp.ToString(iPAddr.GetAddressBytes()), getInfo.ver);
        DeviceCtrl.StGetInfo getInfoTmp = getInfo;
        if (getInfoTmp.isUxFlg == Define.COM_TRUE)
        {
          strProperty =  //	UX機用フォーマット
              String.Format(Define.DOWNLOAD_CONFIG_PROPERTY, getInfo.name + "UX", ConvertIp.ToString(iPAddr.GetAddressBytes()), getInfoTmp.ver);
        }
        // The order matters: only element 0, the settings file, is converted afterwards, while
        // element 1 is the property file.
        strRemoteFileNames = new string[2];
        strRemoteFileNames[0] = strRemoteFileName;
        strRemoteFileNames[1] = strProperty;
        // A non-success code is turned into an AdminConsoleException, so the catch block returns
        // the code unchanged and the conversion step is skipped.
        nRetCode = DownloadSetupFile_Https(iPAddr, rootSavePath, strRemoteFileNames, bHttps, getInfo.cgiLogDownload, httpsPortNo);
        if (DeviceCtrl.IsSuccess(nRetCode) == false)
        {
          throw new AdminConsoleException(nRetCode);
        }
        //	バイナリデータを可読テキストに変換
        binaryConvert = new BinaryConvert();

        // The conversion reads the downloaded settings file from rootSavePath under its remote
        // name.
        string strFullPath = System.IO.Path.Combine(rootSavePath, strRemoteFileName);
        strViewFolder = System.IO.Path.Combine(rootSavePath, Define.VIEWING_FOLDER);


        // The timeout is fixed at the one-minute value and the converter is asked for all
        // information.
        int nTimeOut = (int)BinaryConvert.TimeOutEnum.ONE_MINUTE;  //	タイムアウト時間(秒) 固定 
        binaryConvert.BinaryConvertText(strFullPath, strViewFolder, (int)BinaryConvert.Information.AllInfo, nTimeOut);
        // The final result comes from the converter's message, so a successful download can still
        // return a failure code.
        nRetCode = DeviceCtrl.BinaryConvertResultChange(binaryConvert.ResultMessage);
      }
      catch (AdminConsoleException wex)
      {
        // Codes raised above, including download failures, reach the caller as they are.
        aceException = wex;
        System.Diagnostics.Debug.WriteLine(aceException.ToString());
        nRetCode = aceException.ErrorCode;
      }
      catch (Exception ex)
      {
        exception = ex;
        System.Diagnostics.Debug.WriteLine(exception.ToString());
        // Any other exception collapses into a generic DLL exception code, so the caller never
        // sees the original exception.
        nRetCode = DeviceCtrl.MakeDllRetCode(AcErrorCode.DLL_EXCEPTION, AcErrorCode.DLL_WINDOWS_EXCEPTION);
      }
      return (nRetCode);

    }


    /// <summary>
    /// 「ログ情報収集」の作成
    /// </summary>
    protected override void CreateLogInformation()
    {
      // The base entries are added first, so these entries follow them in m_LogInfoList.
      base.CreateLogInformation();
      LogInfoTelnet logInfoTelnet;
      LogInfoFtp logInfoFtp;
      string dummyFile;

      //	「Command.txt」
      TelnetUnixCommandInformation[] commandInfos = new TelnetUnixCommandInformation[] {
        new TelnetUnixCommandInformation("killall cv\r\n", 5000),
        new TelnetUnixCommandInformation("dmesg\r\n", 5000),
        new TelnetUnixCommandInformation("ps -al\r\n", 5000),
        new TelnetUnixCommandInformation("cv dump\r\n", 35000),
        new TelnetUnixCommandInformation("exit\r\n", 5000),
      };
      // The commands run over Telnet with UTF-8 output and are saved as Command.txt; the cv dump
      // command carries 35000 where the others carry 5000.
      logInfoTelnet = new LogInfoTelnet(ProtocolTelnet.OptionCharset.UTF8, commandInfos, "Command.txt");
      m_LogInfoList.Add(logInfoTelnet);

      //	「FTPデータ」
      dummyFile = string.Empty;
      //	「mntPatch」
      logInfoFtp = new LogInfoFtp(LogInfoFtp.UnitTypes.Folder, dummyFile, "/mnt/patch/", "mntPatch");
      // Folder entries pass an empty file name and collect the whole remote directory into the
      // named local folder.
      m_LogInfoList.Add(logInfoFtp);
      //	「mntSetup」
      logInfoFtp = new LogInfoFtp(LogInfoFtp.UnitTypes.Folder, dummyFile, "/mnt/setup/", "mntSetup");
      m_LogInfoList.Add(logInfoFtp);
      //	「varLog」
      logInfoFtp = new LogInfoFtp(LogInfoFtp.UnitTypes.Folder, dummyFile, "/var/log/", "varLog");
      m_LogInfoList.Add(logInfoFtp);
      //	「varPflog」
      logInfoFtp = new LogInfoFtp(LogInfoFtp.UnitTypes.Folder, dummyFile, "/var/pflog", "varPflog");
      m_LogInfoList.Add(logInfoFtp);
      //	「mntSram」
      logInfoFtp = new LogInfoFtp(LogInfoFtp.UnitTypes.Folder, dummyFile, "/mnt/sram", "mntSram");
      m_LogInfoList.Add(logInfoFtp);
      //	「tmpDecdata」
      logInfoFtp = new LogInfoFtp(LogInfoFtp.UnitTypes.Folder, dummyFile, "/tmp/decdata", "tmpDecdata");
      m_LogInfoList.Add(logInfoFtp);
      //	「tmp」
      //	/tmp/cv_dump_autoformaterr_onboot.logファイル(フォーマットエラー発生時に生成される。)
      //	/tmp/thttpd.deadlogファイル(http関連が異常終了した時に生成される。)
      logInfoFtp = new LogInfoFtp(
          LogInfoFtp.UnitTypes.File, dummyFile, "/tmp", "cv_dump_autoformaterr_onboot.log", "tmp");
      m_LogInfoList.Add(logInfoFtp);
      logInfoFtp = new LogInfoFtp(
        LogInfoFtp.UnitTypes.File, dummyFile, "/tmp", "thttpd.deadlog", "tmp");
      m_LogInfoList.Add(logInfoFtp);
    }

  }
}
