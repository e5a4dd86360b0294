/*
 * Holds the protected helpers of the device-control class. They log DLL errors, parse device
 * replies in HTML, JSON-like and tab-separated form, size timeouts for firmware transfers, send
 * one scripted telnet CLI line, push a generated CGI list over HTTP, and run worker-thread bodies
 * that collect device information. Almost every method returns an int that packs a result class in
 * the upper 16 bits and a detail code in the lower 16, where (5000 << 16) | 5000 means success.
 * Failures are usually raised as AdminConsoleException carrying such a code, and a catch in the
 * same method turns the code back into the return value. The JSON helpers use plain substring
 * searches rather than a parser, and get_ArrayItem produces the element strings that
 * get_ItemInArray and get_Item then search. The thread bodies report through the TargetDeviceInfo
 * and object array they are given, not through a return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using System.Net;
using System.IO;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
	/// <summary>
	/// 機器制御クラス
	/// </summary>
	public partial class DeviceCtrl
	{
        #region プロテクトメソッド

        /// <summary>
        /// アプリケーションログ出力(DLL内でのエラー専用)
        /// </summary>
        /// <param name="err">出力するException</param>
        protected void WriteAppLog(Exception err, AcCommon.AppLogCtrl.LogLevel level)
		{
			// Nothing is logged when either the exception or the shared log is null, so callers
			// may pass a null exception without checking.
			if ((null != err) && (null != SharedInstance.AppLog))
			{
				// With EvaluationFlag "1" the structured Write overload is used: the exception
				// text goes in the fifth argument and every other text argument, including the
				// error code, is empty. Any other flag value falls back to WriteOld with the same
				// text.
				if (SharedInstance.EvaluationFlag == "1")
				{
					// フッタ評価版対応AppLog
					string dummy = "";
					string err_code = "";

					SharedInstance.AppLog.Write(level, err_code, dummy, dummy, err.ToString(), dummy, dummy, dummy);
                }
                else
				{
					// それ以外
					SharedInstance.AppLog.WriteOld(err.ToString());
				}
			}
        }

        /// <summary>
        /// アプリケーションログ出力
        /// </summary>
        /// <param name="err">出力するException</param>
        protected void WriteAppLogDebug(Exception err)
		{
			// Wrapper that always logs at Debug level through WriteAppLog.
			WriteAppLog(err, AcCommon.AppLogCtrl.LogLevel.Debug);
        }

        /// <summary>
        /// htmlから取得用
        /// </summary>
        /// <param name="htmlText"></param>
        protected string FindKeywordByHtmlText(string htmlText, string findKeyword)
		{
			//htmlから指定キーワードを検索して、その値を返却する
			//検索結果が存在しない場合は ""(空白)を返却する
			if ((false == string.IsNullOrEmpty(htmlText)) && (false == string.IsNullOrEmpty(findKeyword)))
			{
				//指定キーワードを検索
				int wkPos = htmlText.IndexOf(findKeyword, StringComparison.CurrentCultureIgnoreCase);
				// A missing keyword gives an empty string, the same result as an empty text or
				// keyword at the end, so callers cannot tell these cases apart.
				if (wkPos < 0)
				{
					//見つからなかった
					return string.Empty;//""
				}
				//見つかった場合は指定キーワード分を加算して文字列位置にする
				string findValue = string.Empty;//""
				// The value starts right after the keyword; for example, keyword "serial=" in
				// "serial=\"AB12\"\r\nx" starts at the opening quote.
				wkPos += findKeyword.Length;

				//改行検索
				int ret1 = htmlText.IndexOf("\n", wkPos, StringComparison.CurrentCultureIgnoreCase);
				int ret2 = htmlText.IndexOf("\r", wkPos, StringComparison.CurrentCultureIgnoreCase);

				// The value ends at whichever of '\n' or '\r' comes first after the keyword, or at
				// the end of the text when neither follows; the four branches below pick the
				// smaller non-negative index.
				if (ret1 < 0)
				{
					if (ret2 < 0)
					{
						// 改行コードが存在しない場合は、末尾まで取得する
						findValue = htmlText.Substring(wkPos);
					}
					else
					{
						findValue = htmlText.Substring(wkPos, ret2 - wkPos);
					}
				}
                else
				{
					if (ret2 >= 0)
					{
						if (ret1 < ret2)
						{
							findValue = htmlText.Substring(wkPos, ret1 - wkPos);
						}
						else
						{
							findValue = htmlText.Substring(wkPos, ret2 - wkPos);
						}
					}
					else
					{
						findValue = htmlText.Substring(wkPos, ret1 - wkPos);
					}
				}

				// Spaces are trimmed before quotes, so the example above becomes AB12, while
				// spaces inside the quotes survive: "\" A \"" becomes " A ".
				findValue = findValue.Trim(new char[] { ' ' });
				findValue = findValue.Trim(new char[] { '"' });
				return findValue;
			}

			return string.Empty;//""
		}

		/// <summary>
		/// バージョンアップファイルの送信にかかるタイムアウト値を求める
		/// </summary>
		/// <param name="versionUpFileName">バージョンアップファイルのパス</param>
		/// <returns>指定されたバージョンアップファイル送信に対するタイムアウト値</returns>
		protected int CalculateVersionUpSendTimeout(string versionUpFileName)
		{
			FileInfo fileInfo = new FileInfo(versionUpFileName);
			if (null == fileInfo)
			{
				throw new AdminConsoleException(MakeDllRetCode(5004, 5033));
			}
			// m_TimeoutSendVersionUpFile acts as the time per megabyte. The file length is first
			// reduced to whole megabytes by integer division, so a 2.9 MB file counts as 2 and
			// anything under 1 MB counts as 0.
			int time = m_TimeoutSendVersionUpFile;
			// 数字は、プログラムファイルのバイト数に、係数を掛けて求める。
			int timeout = (int)((fileInfo.Length / (1024 * 1024)) * time);
			// Results below 1,200,000 ms, including 0 for small files, are raised to that floor.
			// With 40,000 per megabyte, a 10 MB file gives 400,000 and is raised to 1,200,000,
			// while a 50 MB file gives 2,000,000 and is kept.
			if ((0 < timeout) && (1200000 <= timeout))
			{
				if (0 != (timeout % (fileInfo.Length / (1024 * 1024))))
				{
					timeout = m_TimeoutSendVersionUpFile + timeout;//切り上げ
				}
			}
			else
			{
				timeout = 1200000;
			}

			return timeout;
		}

        /// <summary>
        /// 機種タイプ、依存情報から、機種ごとの依存情報を返却する
        /// </summary>
        /// <param name="deviceType">機種タイプ</param>
        /// <param name="modelNo">機種の番号</param>
        /// <param name="xmlDeviceInfo">機種ごとの依存情報</param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
		protected static bool GetXmlDeviceInformation(SystemAdmin.eSaDeviceKinds deviceType, int modelNo,
																ref XmlDeviceInfomation xmlDeviceInfo)
		{
			// The shared m_xmlDeviceInformation table is read under a Monitor lock, and finally
			// releases the lock even when the lookup throws.
			XmlDeviceInfomation[] _XMLDeviceInfo = null;
			bool bRet = false;

			Exception err = null;
			try
			{
				Monitor.Enter(m_xmlDeviceInformation);
				// Returns true only when the device type is registered, its array is non-null and
				// modelNo is below the array length; otherwise xmlDeviceInfo is left as the caller
				// passed it. A negative modelNo throws inside the try, is logged, and also yields
				// false.
				if (true == m_xmlDeviceInformation.ContainsKey(deviceType))
				{
					_XMLDeviceInfo = m_xmlDeviceInformation[deviceType];
					if (null != _XMLDeviceInfo)
					{
						if (modelNo < _XMLDeviceInfo.Length)
						{
							xmlDeviceInfo = _XMLDeviceInfo[modelNo];
							bRet = true;
						}
					}
				}
			}
			catch (Exception err1)
			{
				err = err1;
				SharedInstance.AppLog.WriteOld(err.ToString());
				bRet = false;
			}
			finally
			{
				Monitor.Exit(m_xmlDeviceInformation);
			}
			return bRet;
		}

		/// <summary>
		/// TELNET CLIコマンド送信
		/// </summary>
		/// <param name="commandLineText">CLIコマンド文字列</param>
		/// <param name="commandResponseText">CLIコマンドの応答</param>
		/// <returns></returns>
		protected int ExecuteTelnetCLICommand(ProtocolTelnet telnet, string commandLineText, ref string commandResponseText)
		{
			// Line syntax: text up to the last comma is the command, and text after it is an
			// '&'-separated option list (ResponseWaitTime, $Crlf, $Cr, $Lf, WaitBreakText).
			// Without an option list, $Wait<ms> means sleep only, and $Crlf, $Cr and $Lf inside
			// the command are replaced by line endings.
			int retCode;
			int index;
			string waitBreakText = string.Empty;
			string[] waitBreakTextArray = null;
			string strParam = null;
            int timeout;
            int splitIndex;
            bool optionFound = false;

            if (null == telnet) throw new ArgumentNullException("telnet");
            if (null == commandLineText) throw new ArgumentNullException("commandLineText");
            commandResponseText = string.Empty;

			// Trimming comes before the comment check so leading blanks cannot hide the marker.
			commandLineText = commandLineText.Trim();

			//最初に"<!--"があるのは、コメント。
			index = commandLineText.IndexOf("<!--");
			// Only a marker at position 0 counts: the line then returns success without touching
			// the telnet session, and "<!--" later in a line is sent as part of the command.
			if (0 == index)
			{
				//コメントなので、コマンドを送信せずに、すぐに復帰する。
				return (5000 << 16) | 5000;
			}

			//応答待ち時間
			string _ResponseWaitTime_Param = "ResponseWaitTime";
			//$Wait
			string _Wait_Param = "$Wait";
			//$Crlf
			string _CRLF_Param = "$Crlf";
			//$Cr
			string _CR_Param = "$Cr";
			//$Lf
			var _LF_Param = "$Lf";
			//WaitBreakText
			var _WaitBreakText = "WaitBreakText";
			waitBreakText = string.Empty;
			try
			{
				strParam = string.Empty; //""
				// The reply wait defaults to 5000 ms unless ResponseWaitTime or $Wait overrides
				// it.
				timeout = 5000;
				//引数で渡されてきたコマンドラインから、応答待ち時間,改行コード,WaitBreakTextを取得する。
				timeout = 5000;
				// The split is at the last comma, so earlier commas stay in the command. A comma
				// as the final character leaves the line unsplit and optionFound false, so that
				// comma is sent with the command.
				splitIndex = commandLineText.LastIndexOf(",", StringComparison.CurrentCultureIgnoreCase);
				if (0 <= splitIndex)
				{
					index = splitIndex + 1;
					if (index < commandLineText.Length)
					{
						waitBreakText = commandLineText.Substring(index);
						commandLineText = commandLineText.Substring(0, splitIndex);
						//オプションの取得
						waitBreakTextArray = waitBreakText.Split(new char[] { '&' });
						// Each option token is tested against the keywords in a fixed order and
						// only the first match applies; $Crlf is tested before $Cr because "$Cr"
						// also matches inside "$Crlf". Line endings are appended in token order,
						// so "show,$Crlf" sends "show\r\n" with the 5000 ms default wait.
						foreach (var str in waitBreakTextArray)
						{
							index = str.IndexOf(_ResponseWaitTime_Param, StringComparison.CurrentCultureIgnoreCase);
							if (0 <= index)
							{
								timeout = GetKeywordValue(_ResponseWaitTime_Param, str);
							}
							else
							{
								index = str.IndexOf(_CRLF_Param, StringComparison.CurrentCultureIgnoreCase);
								if (0 <= index)
								{
									//コマンド送信時に、\r\nを付加する。
									commandLineText = commandLineText + "\r\n";
								}
								else
								{
									index = str.IndexOf(_CR_Param, StringComparison.CurrentCultureIgnoreCase);
									if (0 <= index)
									{
										//コマンド送信時に、Telnetターミナルソフト上では、\rだけで入力したのと同じ扱いにする。
										commandLineText = commandLineText + "\r";
									}
									else
									{
										index = str.IndexOf(_LF_Param, StringComparison.CurrentCultureIgnoreCase);
										if (0 <= index)
										{
											//コマンド送信時に、Telnetターミナルソフト上では、\nだけで入力したのと同じ扱いにする。
											commandLineText = commandLineText + "\n";
										}
										else
										{
											index = str.IndexOf(_WaitBreakText, StringComparison.CurrentCultureIgnoreCase);
											if (0 <= index)
											{
												// If the value from GetKeywordString is wrapped in
												// double quotes, they are removed, and a quote at
												// only one end raises 9001/5037. After stripping,
												// each doubled quote becomes one, so "a""b" becomes
												// a"b.
												strParam = GetKeywordString(_WaitBreakText, str, false);
												//前後の"は削除するが、ペアになっていない場合はエラー
												if ((0 < strParam.Length) && ('"' == strParam[0]))
												{
													strParam = strParam.Substring(1);
													if ((0 < strParam.Length) && ('"' ==
														strParam[strParam.Length - 1]))
													{
														strParam = strParam.Substring(0, strParam.Length - 1);
													}
													else
													{
														throw new AdminConsoleException(MakeDllRetCode(9001, 5037));
													}
												}
												else if ((0 < strParam.Length) &&
													('"' == strParam[strParam.Length - 1]))
												{
													throw new AdminConsoleException(MakeDllRetCode(9001, 5037));
												}
												// 連続した "" を " に変換する
												strParam = strParam.Replace("\"\"", "\"");
											}
										}
									}
								}
							}
						}
						// Once an option list was found, the $Wait, $Crlf, $Cr and $Lf handling
						// inside the command text below is skipped entirely.
						optionFound = true;
					}
				}

				if (false == optionFound)
				{
					// Every character after $Wait is read as the wait; a non-numeric tail waits
					// 5000 ms and values above 60000 are capped, so "$Wait90000" sleeps 60 s.
					// Nothing is sent: the success code is thrown so it leaves through the
					// AdminConsoleException catch.
					index = commandLineText.IndexOf(_Wait_Param, StringComparison.CurrentCultureIgnoreCase);
					if (0 <= index)	//$Wait含んでいれば
					{
						int _len = commandLineText.Length - index;
						//'$Wait'の後ろにある数値を取得する
						strParam = commandLineText.Substring(_Wait_Param.Length + index, _len - _Wait_Param.Length);
						timeout = 0;
						if (false == int.TryParse(strParam, out timeout))
						{
							timeout = 5000;
						}
						else
						{
							if (60000 >= timeout)
							{
								timeout = timeout;
							}
	                        else
	                        {
								timeout = 60000;
							}
						}
						//↑計算に寄っては60秒超過する場合があるので、最大待ち時間を超えた場合は、最大待ち時間にする

						// '$Wait'待つ
						Thread.Sleep(timeout);

						// 待ち時間だけだった場合は、ここで戻る
						throw new AdminConsoleException(MakeDllRetCode(5000, 5000));
					}
					// $Crlf must be replaced before $Cr, or its "$Cr" prefix would become "\r" and
					// leave "lf" in the command; keep the order of these three replacements.
					index = commandLineText.IndexOf(_CRLF_Param, StringComparison.CurrentCultureIgnoreCase);
					if (0 <= index)
					{
						//コマンド送信時に、\r\nに置き換える。
						commandLineText = commandLineText.Replace(_CRLF_Param, "\r" + "\n");
					}
					index = commandLineText.IndexOf(_CR_Param, StringComparison.CurrentCultureIgnoreCase);
					if (0 <= index)
					{
						//コマンド送信時に、Telnetターミナルソフト上では、\rだけで入力したのと同じ扱いにする。
						commandLineText = commandLineText.Replace(_CR_Param, "\r");
					}
					index = commandLineText.IndexOf(_LF_Param, StringComparison.CurrentCultureIgnoreCase);
					if (0 <= index)
					{
						//コマンド送信時に、Telnetターミナルソフト上では、\nだけで入力したのと同じ扱いにする。
						commandLineText = commandLineText.Replace(_LF_Param, "\n");
					}
				}

				// Debug output only; the command is not written to the application log.
				System.Diagnostics.Debug.WriteLine("送信するTELNET CLIコマンド: " + commandLineText);


				// A non-empty WaitBreakText selects the SendCommand overload that also receives it
				// as a one-element array; otherwise only the timeout is passed.
				if (false == string.IsNullOrEmpty(strParam))
				{
					waitBreakTextArray = new string[] { strParam };
					retCode = telnet.SendCommand(commandLineText, timeout, waitBreakTextArray, ref commandResponseText);
				}
                else
				{
					retCode = telnet.SendCommand(commandLineText, timeout, ref commandResponseText);
				}

				// 送信結果の判定
				if (false == telnet.IsSuccess(retCode))
				{
					// A wait of zero or less means the reply is not checked, so a failed send is
					// still reported as success. Otherwise the telnet code is kept and class 9001
					// is ORed into its upper bits.
					if (0 >= timeout)
					{
						// Wait_Timeout = 0 は応答の有無をチェックしないため
						// 送信成功にしておく

						retCode = (5000 << 16) | 5000;
					}
                    else
					{
						retCode = retCode | (9001 << 16);
					}
				}
                else
				{
					retCode = (5000 << 16) | 5000;
				}
			}
			catch (AdminConsoleException ex)
			{
				// Codes thrown inside the try, including the $Wait success and the quote errors,
				// become the return value; any other exception is logged and mapped to 9001/5002.
				retCode = ex.ErrorCode;
			}
			catch (Exception err)
			{
				SharedInstance.AppLog.WriteOld(err.ToString());
				retCode = (9001 << 16) | 5002;
			}
			return retCode;
		}

               /// <summary>
               /// プロパティ送信(S2/S2-R用)
               /// </summary>
               /// <param name="iPAddr">IPアドレス</param>
               /// <param name="strExtentionFile">デバイス設定ファイル(XML)ファイル名(フルパス)</param>
               /// <param name="modelName">機種名</param>
               /// <param name="bHttps"></param>
               /// <returns></returns>
               protected virtual int UploadPropertyS2(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, string strExtentionFile, string modelName, bool bHttps)
		{
			// Sends nothing and always returns class 5000 with detail 3026; because the method is
			// virtual, a derived class can supply the real upload.
			return (5000 << 16) | 3026;
		}

		/// <summary>
		/// プロパティ送信(CGI 自動生成用)
		/// </summary>
		/// <param name="ipAddr">IPアドレス</param>
		/// <param name="camera">対象CAMERAのプロパティ</param>
		/// <returns>処理結果</returns>
		protected static int UploadPropertyCGIList(IPAddress ipAddr, int httpPortNo, string strUser, string strPass, DevSettingData camera, bool bHttps)
		{
			int retCode;
            int result;
            int detailCode;
            ProtocolHttp protocolHttp;
            Lorvolin.Bus.AdminConsole.AcCommon.AdminConsoleException ex;
			Exception err;
            object uid;

			uid = null;
			string uri = null;

			ex = null;
			err = null;
			try
			{
				if (null == ipAddr) throw new ArgumentNullException("ipAddr");
				if (null == camera) throw new ArgumentNullException("camera");

				// HTTP通信コントロール クラス作成(HTTP通信)
				protocolHttp = CreateHttpCtrl(ipAddr, httpPortNo, strUser, strPass, bHttps);
				// Both the send and receive timeouts are set to 60 s, and retries are disabled.
				protocolHttp.TimeoutSend = 60000;            // 送信タイムアウト 60秒
				protocolHttp.TimeoutRecv = 60000;            // 受信タイムアウト 60秒

				protocolHttp.RetryCnt = 0;                            // リトライ回数0回

				protocolHttp.RetryInterval = 0;                        // リトライインターバル
				// The camera address goes into HostAddress or HostAddressHttps depending on
				// bHttps; only the field for the chosen scheme is set.
				if (false == bHttps)
				{
					protocolHttp.HostAddress = ConvertIp.ToString(ipAddr.GetAddressBytes());       // カメラ IPアドレス
				}
				else
				{
					protocolHttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());  // カメラ IPアドレス
				}

                AcSettingCtrl.AcSettingCtrl settingCtrl = new AcSettingCtrl.AcSettingCtrl();
                //送信リストを存在して実行指示がないなら、自動作成する。
                detailCode = camera.CGISendListChange();
                if ((0 != detailCode) && (6 != detailCode))
                {
                    // CGIの自動生成が失敗
                    camera.SetItemValue(DevSettingData.DeviceProperty.ApplySettingResult,
                        DevSettingData.eState.error);  // 実行状態をERRORに設定

                    // エラーを返却
                    throw new AdminConsoleException(MakeDllRetCode(25001, 25006));
                }
                else
                {
                    // AppLog 出力
                    uid = string.Empty;
                    // The model name read here is used only as the first field of each log line;
                    // the loop logs every CGI with its delay before any is executed.
                    camera.GetItemValue(DevSettingData.DeviceProperty.RecCamCtrl_ModelName,
                        ref uid);
                    int num = 0;
                    foreach (var _cgi in camera.CGIList)
                    {
                        int _delay;

                        uri = _cgi;
                        // CGIListDelayTime may be shorter than CGIList; CGIs without a delay entry
                        // are logged with a delay of 0.
                        if (camera.CGIListDelayTime.Count <= num)
                        {
                            _delay = 0;
                        }
                        else
                        {
                            _delay = camera.CGIListDelayTime[num];
                        }

                        SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Info, (string)uid,
                            ConvertIp.ToString((int)ipAddr.Address), "CGIList送信", "DeviceCtrl::UploadPropertyCGIList",
                            "CGI : " + uri, "Delay Time : " + _delay, string.Empty);
                        
                        num++;
                    }

                    string strResponse = string.Empty;
                    // ExecCGIs runs the whole list, and its raw reply is stored on
                    // camera.ResponseData before the result is checked, so it is kept even when
                    // the class is rejected below.
                    detailCode = settingCtrl.ExecCGIs(camera.HttpMethodsType, protocolHttp, camera.CGIList,
                        camera.CGIListDelayTime, ref strResponse, bHttps);
                    camera.ResponseData = strResponse;

                    // The shift is done on uint so a code with the top bit set does not
                    // sign-extend; for example, (200 << 16) | 7 gives result 200.
                    result = (int)((uint)detailCode >> 16);

                    // The accepted upper-16 classes are 200, 3000, 5000, 13000, 18000, 19000,
                    // 25000 and 28000; any other class becomes 25001 with the detail taken from
                    // GetDllErrDetail.
                    if ((5000 != result) && (200 != result) && (3000 != result) && (13000 != result) && (18000 != result) &&
                        (19000 != result) && (25000 != result) && (28000 != result))
                    {
                        // エラーを返却
                        throw new AdminConsoleException(MakeDllRetCode(25001,
                            GetDllErrDetail(detailCode)));
                    }
                }

                // CGI送信成功時
                retCode = (5000 << 16) | 5000;
            }
            catch (AdminConsoleException ex1)
			{
				ex = ex1;
				System.Diagnostics.Debug.WriteLine(ex.ToString());
				retCode = ex.ErrorCode;
			}
			catch (Exception err1)
			{
				err = err1;
				System.Diagnostics.Debug.WriteLine(err.ToString());
                // Unexpected exceptions map to 25001/25002 and, unlike the telnet path, go only to
                // debug output, not to the AppLog.
                retCode = (25001 << 16) | 25002;
			}
			return retCode;
        }

        /// <summary>
        /// ファームウェアアップにおける異常終了コードを判断する
        /// </summary>
        /// <param name="faultCode">異常終了コード</param>
        /// <param name="errClass">error</param>
        /// <returns>異常終了</returns>
        protected static int AnalyzeFaultCode(string faultCode, int errClass)
		{
			int retCode;
			// Codes 1 to 18 map in order to details 5062 to 5079 (case n-1), 20 maps to 5080, 23
			// maps to 5081, and everything else, including 0, 19, 21 and 22, maps to 5082. For
			// example, "3" gives (errClass << 16) | 5064, since << binds tighter than |. A
			// non-numeric faultCode makes int.Parse throw to the caller.
			switch (int.Parse(faultCode) - 1)
			{
				case 0:
					retCode = errClass << 16 | 5062;
					break;
				case 1:
					retCode = errClass << 16 | 5063;
					break;
				case 2:
					retCode = errClass << 16 | 5064;
					break;
				case 3:
					retCode = errClass << 16 | 5065;
					break;
				case 4:
					retCode = errClass << 16 | 5066;
					break;
				case 5:
					retCode = errClass << 16 | 5067;
					break;
				case 6:
					retCode = errClass << 16 | 5068;
					break;
				case 7:
					retCode = errClass << 16 | 5069;
					break;
				case 8:
					retCode = errClass << 16 | 5070;
					break;
				case 9:
					retCode = errClass << 16 | 5071;
					break;
				case 10:
					retCode = errClass << 16 | 5072;
					break;
				case 11:
					retCode = errClass << 16 | 5073;
					break;
				case 12:
					retCode = errClass << 16 | 5074;
					break;
				case 13:
					retCode = errClass << 16 | 5075;
					break;
				case 14:
					retCode = errClass << 16 | 5076;
					break;
				case 15:
					retCode = errClass << 16 | 5077;
					break;
				case 16:
					retCode = errClass << 16 | 5078;
					break;
				case 17:
					retCode = errClass << 16 | 5079;
					break;
				case 19:
					retCode = errClass << 16 | 5080;
					break;
				case 22:
					retCode = errClass << 16 | 5081;
					break;

				default:
					//上記以外の場合
					retCode = errClass << 16 | 5082;
					break;
			}

			return retCode;
		}

		/// <summary>
		/// 登録鍵生成要求のレスポンスを解析し、拡張アプリケーション情報に登録キーを設定する
		/// </summary>
		/// <param name="httpResponseText"></param>
		protected static int AnalyzeKmsRes(string httpResponseText, ExtensionAppInfo[] extAplInfo)
		{
			// Null or empty text, or a null extAplInfo, returns 28004/28008 without parsing.
			if (false == string.IsNullOrEmpty(httpResponseText) && (extAplInfo != null))
			{
				const char TAB = '\t';

				// Any exception while parsing, such as int.Parse on a non-numeric result code or a
				// bad Substring range, is returned as 28004/28008.
				try
				{
					// 解析用配列
					string[] analysisArray;
					string tmpGetCode;
					string akno;
					string mpr;
					string resultCode;
					string iniCode;
					string bodyText;
					string lineText;
					int bodyStart;
					int bodyEnd;
					int crPos;
					int lfPos;
					int lineEnd;
					int akCount;
					int akSelectIdx;
					int no;

					// Only the text between the first "<BODY>" and the first "</BODY>" is parsed,
					// and the tags match case-sensitively; without both tags the result is
					// 5016/5001. The +6 skips the opening tag.
					bodyStart = httpResponseText.IndexOf("<BODY>", 0);
					bodyEnd = httpResponseText.IndexOf("</BODY>", 0);
					if (-1 != bodyStart && -1 != bodyEnd)
					{
						bodyStart += 6;
						//本文の切り出し
						bodyText = httpResponseText.Substring(bodyStart, bodyEnd - bodyStart);
						// 応答文字列の長さ
						int analysisLen = bodyText.ToCharArray().Length;

						// Each pass takes one line starting at i and ending at a terminator found
						// by the branches below; lines ending in "\r\n" end at the '\n' and keep a
						// trailing '\r', which Trim later removes. i is set to the terminator and
						// the loop's i++ steps past it.
						for (int i = 0; i < analysisLen; i++)
						{
							crPos = bodyText.IndexOf('\r', i);
							lfPos = bodyText.IndexOf('\n', i);
							if ((0 > crPos) && (0 > lfPos))
							{
								// 改行コードが存在しない場合は、末尾まで
								lineEnd = bodyText.Length;
							}
							else if (0 == crPos)
							{
								lineEnd = lfPos;
							}
							else if (crPos < lfPos)
							{
								lineEnd = lfPos;
							}
							else
							{
								if (0 <= crPos)
								{
									lineEnd = crPos;
								}
								else
								{
									lineEnd = lfPos;
								}
							}

							lineText = bodyText.Substring(i, lineEnd - i);
							i = lineEnd;

							//初期化
							akno = string.Empty;
							mpr = string.Empty;
							resultCode = string.Empty;
							iniCode = string.Empty;

							//タブで分割
							analysisArray = lineText.Split(TAB);

							// MPR_ID
							// AK_NO
							// 戻り値
							// 登録キー
							for (int akCounter = 0; akCounter < analysisArray.Length; akCounter++)
							{
								tmpGetCode = string.Empty;
								if ((analysisArray[akCounter].IndexOf(MPR_ID_SERIALNUMBER) != -1) &&
									(false == string.IsNullOrEmpty(analysisArray[akCounter])))
								{
									tmpGetCode = analysisArray[akCounter].Trim();
									mpr = tmpGetCode.Substring(MPR_ID_SERIALNUMBER.Length);        // MPR_ID
								}
								if ((analysisArray[akCounter].IndexOf(AK_NO_SERIALNUMBER) != -1) &&
									(false == string.IsNullOrEmpty(analysisArray[akCounter])))
								{
									tmpGetCode = analysisArray[akCounter].Trim();
									akno = tmpGetCode.Substring(AK_NO_SERIALNUMBER.Length);        // AK_NO
								}
								if ((analysisArray[akCounter].IndexOf(RESULT_CODE) != -1) &&
									(false == string.IsNullOrEmpty(analysisArray[akCounter])))
								{
									tmpGetCode = analysisArray[akCounter].Trim();
									resultCode = tmpGetCode.Substring(RESULT_CODE.Length);  // KMSからの応答結果
								}
								if ((analysisArray[akCounter].IndexOf(REG_KEY) != -1) &&
									(false == string.IsNullOrEmpty(analysisArray[akCounter])))
								{
									tmpGetCode = analysisArray[akCounter].Trim();
									iniCode = tmpGetCode.Substring(REG_KEY.Length);  // 登録キー
								}
							}

							// A line with a result code but no MPR or AK value ends parsing at
							// once and returns that code as the detail under class 28004.
							if ((mpr == string.Empty) && (akno == string.Empty) && (resultCode != string.Empty))
							{
								if (false == string.IsNullOrEmpty(resultCode))
								{
									no = int.Parse(resultCode);
								}
								else
								{
									no = -1;
								}

								return (no | (28004 << 16));
							}

							// A line with MPR, AK and result code goes to the first extension
							// entry that has AkNo and CryptNo set and RegKeyState 0; the MPR and
							// AK values themselves are not compared. akSelectIdx and akCount both
							// start at 1, so the first eligible entry always wins. Setting
							// RegKeyState to 2 removes that entry from later rounds, so reply
							// lines fill eligible entries in array order.
							if ((mpr != string.Empty) && (akno != string.Empty) && (resultCode != string.Empty))
							{
								akSelectIdx = 1;
								akCount = 1;
								int resCounter;
								for (resCounter = 0; resCounter < extAplInfo.Length; resCounter++)
								{
									// 拡張アプリケーションのアクティベーションキーと暗号化鍵が登録されていて
									// 登録キーが未取得の場合
									if ((false == string.IsNullOrEmpty(extAplInfo[resCounter].AkNo)) &&
											(false == string.IsNullOrEmpty(extAplInfo[resCounter].CryptNo)) &&
											(0 == extAplInfo[resCounter].RegKeyState))
									{
										if (akSelectIdx == akCount)
										{
											// 応答に登録キーがなければエラー
											if (true == string.IsNullOrEmpty(iniCode))
											{

												if (false == string.IsNullOrEmpty(resultCode))
												{
													no = int.Parse(resultCode);
													return (no | (28004 << 16));
												}

												return (28004 << 16) | 28008;
											}
											// 登録キーを拡張アプリケーション情報に保存する
											extAplInfo[resCounter].RegistrationKey = iniCode;
											extAplInfo[resCounter].RegKeyState = 2;
											break;
										}
										akCount++;
									}
								}
							}
						}

						// Reaching the end of the body gives 200 << 16 even if no key was stored,
						// for example when no entry was eligible.
						return 200 << 16;
					}

					return (5016 << 16) | 5001;
				}
				catch (Exception)
				{
					// 上記の処理でExceptionが発生した場合は、レスポンス不備エラーを返却
					return ((28004 << 16) | 28008);
				}
			}

			return ((28004 << 16) | 28008);
		}

		/// <summary>
		/// json形式の応答文字列から、指定したキーに該当する値を取得する
		/// </summary>
		/// <param name="ss">json形式の応答文字列</param>
		/// <param name="s1">指定したキー文字列</param>
		/// <returns>指定したキーに該当する値</returns>
		protected static string get_Item(string ss, string s1)
		{
			string value;
			if (null == ss)
			{
				return null;
			}
			if (null == s1)
			{
				return null;
			}

			int ret1;
			int kaku;
			// The key search is case-sensitive. The key should include everything up to the value,
			// for example "\"id\":\"" in {"id":"A1","n":2}.
			int retstt = ss.IndexOf(s1, 0);
			if (retstt < 0)
			{
				return null;
			}
			retstt = s1.Length + retstt;

			// The value ends at the next comma anywhere after the key; only when no comma follows
			// does the next '}' end it, and with neither the result is null.
			ret1 = ss.IndexOf(",", retstt);

			if (ret1 < 0)
			{
				//項目の一番目
				ret1 = ss.IndexOf("}", retstt);
				if (ret1 < 0)
				{
					//項目なし
					return null;
				}
			}
			// A '\r' just before the terminator is left out of the value.
			ret1 = ((ss[(ret1 - 1)] != '\r') ? ret1 : (ret1 - 1));
			value = ss.Substring(retstt, (ret1 - retstt));

			// value は '"' 分削除して返す
			if (string.Empty != value)
			{
				// Text from the first quote after position 0 is cut off, so the example's "A1\""
				// becomes A1; a value that starts with a quote keeps it.
				kaku = value.IndexOf("\"", 0);
				if (kaku > 0)
				{
					value = value.Remove(kaku);
				}
			}

			return value;
		}

		/// <summary>
		/// json形式の応答文字列から、キーに該当する値を配列で取得
		/// </summary>
		/// <param name="ss">json形式の応答文字列</param>
		/// <param name="s1">指定したキー文字列</param>
		/// <returns>キーに該当する値が配列</returns>

		protected static string[] get_ArrayItem(string ss, string s1)
		{
			string[] separator = new string[] { "},{" };
			string[] value;
			if (null == ss)
			{
				return null;
			}
			if (null == s1)
			{
				return null;
			}

			// The result is the text between the key and the next ']' (or '}' when no ']'
			// follows), split on "},{" with empty parts dropped. For example, key "\"list\":[" in
			// "\"list\":[{\"a\":1},{\"a\":2}]" gives "{\"a\":1" and "\"a\":2}", because the split
			// removes the braces at each boundary.
			int retstt = ss.IndexOf(s1, 0);
			if (retstt < 0)
			{
				return null;
			}
			retstt = s1.Length + retstt;

			int ret1 = ss.IndexOf("]", retstt);

			if (ret1 < 0)
			{
				//項目の一番目
				ret1 = ss.IndexOf("}", retstt);

				if (ret1 < 0)
				{
					//項目なし
					return null;
				}
			}
			ret1 = (ss[(ret1 - 1)] != '\r') ? ret1 : (ret1 - 1);
			string strs = ss.Substring(retstt, ret1 - retstt);

			value = strs.Split(separator, StringSplitOptions.RemoveEmptyEntries);

			return value;
		}

		/// <summary>
		/// json形式の文字列配列から、キーに対して該当する値を取得(ある項目)
		/// </summary>
		/// <param name="arrayItem">JSON形式の文字列配列</param>
		/// <param name="key">指定したキー</param>
		/// <param name="value">該当する値を取得(ある項目)</param>

		/// <returns></returns>
		protected static string get_ItemInArray(string[] arrayItem, string key, string value)
		{
			if (null == arrayItem)
			{
				return null;
			}

			int loopCounter = 0;
			string _tmpStr;
			string return_value = string.Empty;

			if (0 < arrayItem.Length)
			{

				// Elements are scanned in order until the first one whose get_Item value for key
				// equals value (ordinal ==). A matching element that lacks a closing '}' is
				// returned with '}' appended. A null array or no match gives null.
				while (loopCounter < arrayItem.Length)
				{
					_tmpStr = arrayItem[loopCounter];
					if (get_Item(_tmpStr, key) == value)
					{
						return_value = _tmpStr;
						//項目の末尾に"}"がついていない場合は付加する
						if (!_tmpStr.EndsWith("}"))
						{
							return_value = _tmpStr + "}";
						}
						return return_value;
					}
					loopCounter++;
				}
			}
			return null;
		}

		/// <summary>
		/// json形式の応答文字列から、該当するキー項目("ApplicationPreference"の項目)を取得
		/// </summary>
		/// <param name="ss">json形式の応答文字列</param>
		/// <param name="s1">指定したキー文字列</param>
		/// <returns>キーに該当する値</returns>

		protected static string get_ItemApplicationPreference(string ss, string s1)
		{
			string value;

			if (null == ss)
			{
				return "";
			}
			if (null == s1)
			{
				return "";
			}

			// Unlike get_Item, the value ends at the next double quote after the key, and every
			// failure returns "" instead of null; for example, key "\"ApplicationPreference\":\""
			// in "\"ApplicationPreference\":\"on\"}" gives on.
			int nseek = ss.IndexOf(s1, 0);
			if (nseek < 0)
			{
				return "";
			}
			nseek = s1.Length + nseek;

			int ret1 = ss.IndexOf("\"", nseek);

			if (ret1 < 0)
			{
				//項目なし
				return "";
			}
			ret1 = ((ss[(ret1 - 1)] != '\r') ? ret1 : (ret1 - 1));
			value = ss.Substring(nseek, ret1 - nseek);

			// value は '"' 分削除して返す
			if (string.Empty != value)
			{
				int ptInt = value.IndexOf("\"", 0);
				if (ptInt > 0)
				{
					value = value.Remove(ptInt);
				}
			}
			return value;
		}

		//接続テストのダミーCGIを実行スレッドを生成する
		private void ExecuteDummyCGI()
		{
			// CGI送信をスレッドで処理する
			Thread thread = new Thread(ThreadExecuteDummyCGI);
			// The thread is neither kept nor joined, so the caller continues at once; a Thread
			// created this way is a foreground thread by default.
			thread.Start();
		}

		//接続テストのダミーCGIを実行する
		private void ThreadExecuteDummyCGI()
		{
			NetworkInterfaceInfo[] netInfoArray = null;
			Network network = new Network();
			netInfoArray = null;
			// A GET is sent only when card info returns 200 and at least one card exists. It goes
			// to the first card's own IPv4 address with a 100 ms send timeout, and its result is
			// ignored.
			int res = Network.GetNetworkCardInfo(ref netInfoArray);   // ネットワーク情報取得

			if ((200 == res) && (0 < netInfoArray.Length))
			{
				ProtocolHttp http = new ProtocolHttp(netInfoArray[0].IPv4Address);
				http.TimeoutSend = 100;                  // 送信タイムアウト 100ミリ秒

				http.HttpGet("helloHELLOworld");
			}
		}
		#region ThreadGetInfo
		/// <summary>
		/// threadParm must be an object[] whose element 0 is the TargetDeviceInfo and whose element
		/// 1 receives the StGetInfo, written only after GetInfo returns. The outcome is stored on
		/// deviceInfo.Result, never returned or thrown. Arrays longer than two give 5016/5001; a
		/// one-element array fails at the element 1 write and overwrites the GetInfo result with
		/// 5016/5002.
		/// </summary>
		private void ThreadGetInfo(object threadParm)
		{
			TargetDeviceInfo deviceInfo = null;
			try
			{
				object[] _parm;
				StGetInfo _stGetInfo = null;
				_parm = (object[])threadParm;
				if (2 < _parm.Length)
				{
					SharedInstance.AppLog.WriteOld("ThreadGetInfo bad parameter.");
					throw new AdminConsoleException(MakeDllRetCode(5016, 5001));
				}

				deviceInfo = (TargetDeviceInfo)_parm[0];
				if (null == deviceInfo)
				{
					SharedInstance.AppLog.WriteOld("ThreadGetInfo bad parameter.");
					throw new AdminConsoleException(MakeDllRetCode(5016, 5001));
				}
				deviceInfo.Result = GetInfo(deviceInfo.IpAddress, deviceInfo.HttpPort, deviceInfo.UserName, deviceInfo.Password,
											deviceInfo.ModelName, ref _stGetInfo, deviceInfo.Https);

				// 取得したシリアル番号は一時保存
				_parm[1] = _stGetInfo;
			}
			catch (AdminConsoleException ex)
			{
				// Result is set only when the TargetDeviceInfo was already read; a bad first
				// element leaves only the log line.
				SharedInstance.AppLog.WriteOld(ex.ToString());
				if (null != deviceInfo)
				{
					deviceInfo.Result = ex.ErrorCode;
				}
            }
            catch (Exception err)
            {
                SharedInstance.AppLog.WriteOld(err.ToString());
                if (null != deviceInfo)
                {
                    deviceInfo.Result = (5016 << 16) | 5002;
                }
            }
		}
		#endregion ThreadGetInfo

		#region ThreadGetInfoOutSeg
		/// <summary>
		/// Works like ThreadGetInfo, except that it calls GetInfoOutSeg with DevType cast to
		/// eSaDeviceKinds and stores a StGetInfoOutSeg in element 1.
		/// </summary>
		private void ThreadGetInfoOutSeg(object threadParm)
		{
			TargetDeviceInfo deviceInfo = null;
            try
            {
                object[] _parm;
                StGetInfoOutSeg _stGetInfo = null;
                _parm = (object[])threadParm;
                if (2 < _parm.Length)
                {
                    SharedInstance.AppLog.WriteOld("ThreadGetInfo bad parameter.");
                    throw new AdminConsoleException(MakeDllRetCode(5016, 5001));
                }

                deviceInfo = (TargetDeviceInfo)_parm[0];
                if (null == deviceInfo)
                {
                    SharedInstance.AppLog.WriteOld("ThreadGetInfo bad parameter.");
                    throw new AdminConsoleException(MakeDllRetCode(5016, 5001));
                }
                deviceInfo.Result = GetInfoOutSeg((SystemAdmin.eSaDeviceKinds)deviceInfo.DevType, deviceInfo.IpAddress, deviceInfo.HttpPort,
                                                    deviceInfo.UserName, deviceInfo.Password, deviceInfo.ModelName, ref _stGetInfo, deviceInfo.Https);

                // 取得したシリアル番号は一時保存
                _parm[1] = _stGetInfo;
            }
            catch (AdminConsoleException ex)
            {
                SharedInstance.AppLog.WriteOld(ex.ToString());
                if (null != deviceInfo)
                {
                    deviceInfo.Result = ex.ErrorCode;
                }
            }
            catch (Exception err)
            {
                SharedInstance.AppLog.WriteOld(err.ToString());
                if (null != deviceInfo)
                {
                    deviceInfo.Result = (5016 << 16) | 5002;
                }
            }
        }
        #endregion ThreadGetInfoOutSeg
        #endregion プロテクトメソッド
    }
}
