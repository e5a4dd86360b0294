/*
 * Camera control for model 356 that adds a fixed eight-minute wait before firmware-update and
 * reboot handling. It also turns a settings text into GET requests for the set_basic, set_h264 and
 * set_h264_2 CGIs. Setdata3ParamMergeFlgToUpload adds one entry to each of the four parallel lists
 * for every request it builds and returns how many requests it added. Any section whose UploadCam
 * flag is set is skipped.
 */
using System;
using System.Collections.Generic;
using System.Net;

using System.Threading;

using Lorvolin.Bus.AdminConsole.AcCamCtrl;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

public class Model356CamCtrl : CamCtrlBase {
	public override int ModelNo {
		get { return 356; }
	}

	public Model356CamCtrl() {
	}

	protected override int WaitForEndofUpdateFirmware( IPAddress iPAddress, int httpPortNo, string userName, string password, bool bHttps ) {
		// Blocks the calling thread for 480000 ms before handing over to the base class check.
		Thread.Sleep( (8 * 60 * 1000) );				// 待ち時間８分

		return base.WaitForEndofUpdateFirmware( iPAddress, httpPortNo, userName, password, bHttps );
	}

	protected override int WaitForReboot() {

		Thread.Sleep( (8 * 60 * 1000) );				//待ち時間８分

		return DeviceCtrl.MakeDllRetCode( 5000, 5000 );
	}

	protected override int Setdata3ParamMergeFlgToUpload( string strSetData, List<int> iCGIhttpMethodList, List<string> strCGINameList, List<string> strCGIParmList, List<bool> brebootList, long mergeFlg) {
		int ret;
		List<string> lstMuti = new List<string>();
		int index;

		int iCgiNameCount = 0;

		//機種依存データ:CAM_TITLE(カメラタイトル)
		if (false == DeviceCtrl.UploadCam[(int)UploadCamParam.CAMTITLE]) {
			string aryData1 = "CAMTITLE";
			int CamT = strSetData.IndexOf( aryData1, 0 );
			if (CamT >= 0) {
				// The value starts two characters after the key and ends two characters before the
				// next newline, e.g. key at 10 gives start 20, and a newline at 30 gives length 8.
				int startIndex = CamT + aryData1.Length + 2;
				int camln = strSetData.IndexOf( "\n", startIndex ) + (-2) - startIndex;

				string camTitle = strSetData.Substring( startIndex, camln );

				iCgiNameCount++;

				iCGIhttpMethodList.Add( (int)HttpMethods.Get );
				strCGINameList.Add( string.Format( "/cgi-bin/set_basic" ) );
				strCGIParmList.Add( string.Format( "cam_title={0}", camTitle ) );
				brebootList.Add( false );
			}
		}

		string str = null;
		string str2 = null;

		//【基本設定】(H.264配信)
		if (false == DeviceCtrl.UploadCam[(int)UploadCamParam.H264ST]) {
			for (int i = 0; i < SET_H264_MULTI_ADDR_ST1_TBL.Length; i++) {
				int index1 = 0;
				// Keeps the first match of the key that is directly followed by a comma; any other
				// match moves the search on by one character.
				for (; index1 <= strSetData.Length; ) {
					index1 = strSetData.IndexOf( SET_H264_MULTI_ADDR_ST1_TBL[i], index1 );
					if (index1 < 0) {
						break;
					}
					//＝入力時の【基本設定】
					if (strSetData.Substring( index1 + SET_H264_MULTI_ADDR_ST1_TBL[i].Length, 1 ) == ",") {
						// マルチキャストアドレス取得
						index = index1 + 2 + SET_H264_MULTI_ADDR_ST1_TBL[i].Length; 
						int length = strSetData.IndexOf( "\n", index ) + (-2) - index; 
						str = strSetData.Substring( index, length );
						// Position i in this table pairs each key with the CGI parameter name at
						// the same position in CGI_MULTI_ADDR_TBL.
						lstMuti.Add( string.Format( "{0}={1}", CGI_MULTI_ADDR_TBL[i], str ) );
						break;
					}
					++index1;
				}
			}

			// All found addresses are joined into one set_h264 request, and the list is cleared so
			// the second pass starts empty.
			if (lstMuti.Count > 0) {
				iCgiNameCount++;
				iCGIhttpMethodList.Add( (int)HttpMethods.Get );
				strCGINameList.Add( string.Format( "/cgi-bin/set_h264" ) );
				strCGIParmList.Add( CombainCGIParms( lstMuti ) );
				lstMuti.Clear();
				brebootList.Add( false );
			}

			//【PTZ設定】(H.264配信)
			for (int j = 0; j < SET_H264_MULTI_ADDR_ST2_TBL.Length; j++) {
				// Unlike the first pass, only the first match of each key is used, with no check
				// of the character that follows it.
				int ST2IndexY = strSetData.IndexOf( SET_H264_MULTI_ADDR_ST2_TBL[j], 0 );
				if (ST2IndexY >= 0) {
					int startIndex = ST2IndexY + SET_H264_MULTI_ADDR_ST2_TBL[j].Length + 2;
					int length = strSetData.IndexOf( "\n", startIndex ) + (-2) - startIndex;
					str2 = strSetData.Substring( startIndex, length );

					lstMuti.Add( string.Format( "{0}={1}", CGI_MULTI_ADDR_TBL[j], str2 ) );
				}
			}

			if (lstMuti.Count > 0) {
				iCgiNameCount++;

				iCGIhttpMethodList.Add( (int)HttpMethods.Get );
				strCGINameList.Add( string.Format( "/cgi-bin/set_h264_2" ) );
				strCGIParmList.Add( CombainCGIParms( lstMuti ) );
				lstMuti.Clear();
				brebootList.Add( false );
			}
		}
		// The result is the number of requests added, from 0 to 3.
		ret = iCgiNameCount;
		return ret;
	}

}
