/*
 * Runs one device through a reset of its settings to their initial state, on a worker thread, and
 * reports every stage through a callback. The steps run in order: an optional ping, a cancellation
 * check, reading the device's details, and checking the result code, model and device type. After
 * that the initial settings are uploaded, for cameras only. Each exit sets DeviceState to
 * PROCESS_END and calls the callback once more. Result codes keep a category in the high 16 bits
 * and a detail in the low 16 bits. At the end, a setting step left half done is written back to 0.
 */
using System;
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Lorvolin.Bus.AdminConsole.AcRecCtrl;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.AcForms;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl {

		public static void ThreadEIExecCgiSend(object threadParm)
		{
      const bool FLAG_TRUE = true;

      // The thread argument must be a seven-slot object array: device info, info buffer, setting
      // data, the ping flag, the callback, the cancellation source and a ping address. Note that
      // the ping flag sits at index 3, between the setting data and the callback.
      Object[] submitParm   = (Object[])threadParm;
			TargetDeviceInfo aDevInfo                   = (TargetDeviceInfo)submitParm[0];
      StGetInfo aGetInfo                        = (StGetInfo)submitParm[1];
			DevSettingData aSetData                   = (DevSettingData)submitParm[2];
			DelegateCallbackChangedExecuteState delegateFunc = (DelegateCallbackChangedExecuteState)submitParm[4];
			CancellationTokenSource cancelSource             = (CancellationTokenSource)submitParm[5];
      bool          IsPingChk       = (bool)submitParm[3];

      string         strPingIp       = (string)submitParm[6];
      
      int      iRetCode;
      int      iRetTmp;
      int      iDllError;
      uint     uiDllErrorType;
      uint     uiDllErrorCode;
      DeviceCtrl   pobjDevCtrl = null;
      DeviceCtrl   pobjDevCtrlTmp = null;
      AdminConsoleException  pobjConsoleException = null;
      Exception              pobjException = null;

      // The callback gets the same TargetDeviceInfo object each time, so it sees the latest state
      // and Result at the moment of the call.
      aDevInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Processing;
			delegateFunc( aDevInfo );


      // Pingチェック
      if( IsPingChk == FLAG_TRUE )
      {
        // The ping controller is created on first use and kept in shared state, so later calls
        // reuse one instance.
        if( null == s_DevCtrl )
        {
          s_DevCtrl = new PingControl();
        }
        s_DevCtrl.PingDevices( aDevInfo );
        // A failed ping ends the run early. It sets ExistPingErr and leaves the ping's own Result
        // in place instead of putting in an error code.
        if( false == PingControl.IsSuccess( aDevInfo.Result ) )
        {
          aDevInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
          aDevInfo.ExistPingErr = true;
          delegateFunc( aDevInfo );
          return;
        }
      }
      // Pingチェック

      if( true == IsCanceled( cancelSource, aDevInfo ) )
      {
        // Cancellation is checked only at fixed points. Here it stops the run before any request
        // reaches the device.
        aDevInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
        aDevInfo.Result = 0x465113C4;
				delegateFunc( aDevInfo );
        return;
      }

      // Reports that reading device details has started, before the blocking GetInfo call.
      aDevInfo.Result = 0x00C86D7C;   // 機器情報取得 開始
      delegateFunc( aDevInfo );
      
      iRetCode    = -1;
      aDevInfo.Result  = GetInfo( aDevInfo , ref aGetInfo );
      aDevInfo.Result1 = true;

      // 機器情報取得結果
      uiDllErrorCode = ((uint)aDevInfo.Result >> 16);
      // The high 16 bits of Result pick the outcome. The eight listed values let the run continue,
      // and anything else ends it. For example, 0x1F406D99 shifts to 8000, which is not listed, so
      // it falls to the default branch.
      switch( uiDllErrorCode )
      {
        case 5000:
        case 200:
        case 3000:
        case 13000:
        case 18000:
        case 19000:
        case 25000:
        case 28000:
          break;
        default:
          // 0x191 is 401. The result is rewritten to category 0x138D (5005) while the low word is
          // kept, so the caller can tell an authentication failure apart from other errors.
          iDllError = ((int)aDevInfo.Result & 0x0000FFFF );
          if( 0x00000191 == iDllError )
          {
            // 認証エラー = 401
            aDevInfo.Result  = 0x138D0191;     // 機器情報取得失敗 ユーザー名かパスワードが違います
            aDevInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
            delegateFunc( aDevInfo );
            return;
          }
          else if( 0x00000193 == iDllError )
          {
            // DNS リバインディング攻撃対策 = 403
            aDevInfo.Result  = 0x138D0193;     // 機器情報取得失敗 接続が許可されていません
            aDevInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
            delegateFunc( aDevInfo );
            return;
          }
          iDllError = ((int)aDevInfo.Result & 0x0000FFFF );
          // Both certificate details go to one branch. It keeps the low word under category 0x138D
          // and also copies the certificate expiry date so the caller can show it. For example,
          // 0x1F406D99 becomes 0x138D6D99.
          if( 0x00006d99 == iDllError || 0x00006d9a == iDllError )
          {
            int Result = (int)aDevInfo.Result;

            aDevInfo.Result = (Result & 0x0000ffff) | 0x138D0000;     // エラー 証明書が不正
            aDevInfo.DeviceState  = SystemAdmin.eProgressDeviceStates.Finished;
            aDevInfo.CertExpiratDate = aGetInfo.certExpiratDate;
            delegateFunc( aDevInfo );
            return;
          }
          else
          {
            // Any other failure keeps its detail word under category 0x138D, in the same way as
            // the certificate case.
            int Result = (int)aDevInfo.Result;

            aDevInfo.Result = (Result & 0x0000ffff) | 0x138D0000;     // エラー
            aDevInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
            delegateFunc( aDevInfo );
            return;
          }
      }

      // The model check runs only when the device is not flagged unknown. The returned details are
      // copied either way, unless the check finds a mismatch.
      if( null != aGetInfo )
      {
        bool bModelCheck = true;
        // 取得したタイプが空白文字以外で指定されているか
        if(aDevInfo.UnKownFlg != true)
        {
          int iDevTypeTmp = -1;
          int iModelNoTmp = -1; 
          // When the returned names do not map to a known model, a device outside the BB camera
          // set is still handled as a generic camera with model MODEL_CAMERA_132. A BB camera is refused.
          if(DeviceInfoBasic.ChangeModelNo(aGetInfo.name, aGetInfo.altname, ref iDevTypeTmp, ref iModelNoTmp) != true)
          {
            // 取得したモデル名が不明
            if(DeviceInfoBasic.IsModelCameraBB((SystemAdmin.ModelCamera)iModelNoTmp) != true)
            {
              aDevInfo.DevType  = (int)SystemAdmin.eSaDeviceKinds.Camera;
              aDevInfo.ModelNo  = ((int)SystemAdmin.ModelCamera.MODEL_CAMERA_132);
            }
            else
            {
              aDevInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
              aDevInfo.Result = 0x138D0BC7;     // 設定の初期化 失敗(この機種はカメラ初期化CDでは初期化できません)
              delegateFunc( aDevInfo );
              return;
            }
          }
          else
          {
            // 機種名(suffix付き)も機種チェックに使用する
            string strModelName = aDevInfo.ModelName + aGetInfo.suffix;
            int iDevTypeTmp2 = -1;
            int iModelNoTmp2 = -1; 
            DeviceInfoBasic.ChangeModelNo(strModelName,     ref iDevTypeTmp2, ref iModelNoTmp2);
            // A mismatch is either a different device type, or a different model number where the
            // suffixed name does not give the same number either. For example, with stored model
            // 10, a name-derived 12 and a suffix-derived 12, the check passes. The looked-up type
            // and model then replace the stored ones.
            if( aDevInfo.DevType != iDevTypeTmp || ( aDevInfo.ModelNo != iModelNoTmp && iModelNoTmp2 != iModelNoTmp ) )
            {
              bModelCheck = false;
            }
            aDevInfo.DevType  = iDevTypeTmp;
            aDevInfo.ModelNo  = iModelNoTmp;
          }
        }
        
        aDevInfo.Version  = aGetInfo.ver;
        aDevInfo.ModelName = aGetInfo.name;
        aDevInfo.AltName = aGetInfo.altname;
        // The MAC arrives as text and is stored as bytes.
        aDevInfo.MacAddr = ConvertMAC.ToByteArry(aGetInfo.mac);
        aDevInfo.SerialNo = aGetInfo.serialNo;

        aDevInfo.Suffix   = aGetInfo.suffix;   // suffix追加対応
        aDevInfo.CertExpiratDate = aGetInfo.certExpiratDate; // 証明書有効期限
        aDevInfo.Firmware = aGetInfo.firmware;       /* ファームウェア */
        aDevInfo.IsDbRegCamera = aGetInfo.isDbRegCamera; /* DB登録済みカメラ(NX以外で0固定) */
        aDevInfo.IsSaveLoadFlag = aGetInfo.isSaveLoadFlag; /* 設定退避読込対応フラグ */

        if( bModelCheck == FLAG_TRUE )
        {
          delegateFunc( aDevInfo );
          // For NX recorders the failover state is also read and stored, after the details have
          // already been reported.
          if( aDevInfo.DevType == (int)SystemAdmin.eSaDeviceKinds.Recorder && aDevInfo.DevType == (int)SystemAdmin.eSaDeviceKinds.Recorder &&
            DeviceInfoBasic.IsModelRecorderNx((SystemAdmin.ModelRecorder)aDevInfo.ModelNo) == FLAG_TRUE )
          {
            RecCtrl objRecCtrl = new RecCtrl();
            int iFailOverState = -1;
            // フェイルオーバー状態取得
            objRecCtrl.FailOverStateGet( aDevInfo.IpAddress, aDevInfo.HttpPort, aDevInfo.UserName, aDevInfo.Password, aDevInfo.Https, ref iFailOverState );
            aDevInfo.FailOverState = iFailOverState;
          }
        }
        else
        {
          aDevInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
          aDevInfo.Result = 0x138D138F;     // 設定の初期化 失敗(機種名が違います)
          delegateFunc( aDevInfo );
          return;
        }
      }

      // Only a camera, a recorder or an unresolved type of -1 goes further. A type of -1 reaches
      // the later switch and falls to its default branch, which does nothing.
      if( aDevInfo.DevType != (int)SystemAdmin.eSaDeviceKinds.Camera &&
          aDevInfo.DevType != -1 &&
          aDevInfo.DevType !=(int)SystemAdmin.eSaDeviceKinds.Recorder
        )
      {
        aDevInfo.Result = 0x138D0BC7;     // 設定の初期化 失敗(この機種はカメラ初期化CDでは初期化できません)
        aDevInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
        delegateFunc( aDevInfo );
        return;
      }
      // 機器情報取得結果

      // 設定の初期化開始報告
      aDevInfo.Result = 0x00C86D8E;   // 設定の初期化 開始
      delegateFunc( aDevInfo );

      // These two fields are set on the setting data before it is handed to the camera upload
      // below.
      aSetData.ExecuteInfo    = 2;
      aSetData.HttpMethodsType    = 1;
      
      try
      {
        pobjDevCtrl = new DeviceCtrl();
        TargetDeviceInfo pobjActiveDeviceInfo = new TargetDeviceInfo();

        // 初期化開始前にキャンセルチェック
        if( true == IsCanceled( cancelSource, aDevInfo ) )
        {
          // This second cancellation check sits inside the try, so the finally block still runs on
          // return and calls the callback a second time with PROCESS_END. The write-back after the
          // finally is not reached on this path.
          aDevInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
          aDevInfo.Result = 0x465113C4;
          delegateFunc( aDevInfo );
          return;
        }

        // Only cameras are uploaded. A recorder is only reported as finished, and the finally
        // block reports it again.
        switch( (SystemAdmin.eSaDeviceKinds)aDevInfo.DevType )
        {
          case SystemAdmin.eSaDeviceKinds.Camera:
            pobjDevCtrlTmp = null;
            iRetCode = CreateInstance( (SystemAdmin.eSaDeviceKinds)aDevInfo.DevType, aDevInfo.ModelNo, FindVersion.IsMatchOrLater, aGetInfo.ver, ref pobjDevCtrlTmp );

            // A failure to create the model- and version-specific controller stops the camera path
            // by throwing. The catch block turns that into the Result code.
            iRetTmp = (int)((uint)iRetCode >> 16);
            if( 5000  != iRetTmp && 
              200   != iRetTmp && 3000  != iRetTmp && 
              13000 != iRetTmp && 18000 != iRetTmp && 
              19000 != iRetTmp && 25000 != iRetTmp && 
              28000 != iRetTmp )
            {
              throw new AdminConsoleException( MakeDllRetCode( 5005, GetDllErrDetail( iRetCode ) ));
            }

            // ETP遅延対策
            // GetSerialNo中でキャンセル可能

            iRetCode = GetSerialNo( (SystemAdmin.eSaDeviceKinds)aDevInfo.DevType, aDevInfo.ModelNo , aGetInfo.ver,
                                            aDevInfo.IpAddress, aDevInfo.HttpPort,
                                            aDevInfo.UserName, aDevInfo.Password,
                                            ref aGetInfo.serialNo, aDevInfo.Https);
            // After reading the serial number, only the two low-word details 0x61AF and 0x191 end
            // the run. Other failing codes let the upload go ahead.
            uiDllErrorType = (uint)iRetCode >> 16;
            if( 5000  != (int)uiDllErrorType && 
              200   != (int)uiDllErrorType && 3000  != (int)uiDllErrorType && 
              13000 != (int)uiDllErrorType && 18000 != (int)uiDllErrorType && 
              19000 != (int)uiDllErrorType && 25000 != (int)uiDllErrorType && 
              28000 != (int)uiDllErrorType )
            {
              if( 0x000061AF == (iRetCode & 0xFFFF) )
              {
                throw new AdminConsoleException( MakeDllRetCode( 5005, GetDllErrDetail( iRetCode ) ));
              }
              else if( 0x00000191 == (iRetCode & 0xFFFF) )
              {
                throw new AdminConsoleException( MakeDllRetCode( 5005, GetDllErrDetail( iRetCode ) ));
              }
            }

            // A BB camera is refused here with detail 0xBC7, the same detail used for the model
            // refusal earlier.
            if( DeviceInfoBasic.IsModelCameraBB((SystemAdmin.ModelCamera)aDevInfo.ModelNo) == FLAG_TRUE )
            {
              throw new AdminConsoleException( MakeDllRetCode( 5005, 0x00000BC7 ));    // エラー カメラファームウェアで行うことはできません
            } 
            else
            {
              // The upload writes its output into aGetInfo, replacing the buffer filled by
              // GetInfo. The finally block takes the serial number from this new value.
              iRetCode = pobjDevCtrlTmp.UploadPropertySendCameraCGI(aDevInfo.IpAddress, aDevInfo.HttpPort, aDevInfo.FtpPort,
                                                                          aSetData, null, ref aGetInfo, aDevInfo.Https);
              iRetTmp = (int)((uint)iRetCode >> 16);
              if( 5000  != iRetTmp && 
                200   != iRetTmp && 3000  != iRetTmp && 
                13000 != iRetTmp && 18000 != iRetTmp && 
                19000 != iRetTmp && 25000 != iRetTmp && 
                28000 != iRetTmp )
              {
                throw new AdminConsoleException( MakeDllRetCode( 5005, GetDllErrDetail( iRetCode ) ));
              }
            }
            
            // 動作正常 カメラ機器による設定 成功
            aDevInfo.Result = 0x138861A8;   // 設定の初期化 成功
            break;
          case SystemAdmin.eSaDeviceKinds.Recorder:
            aDevInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
            aDevInfo.Result = 0x61A861A8;
            delegateFunc( aDevInfo );
            break;
          default:
            break;
        }
        // The pause comes before the shared upload-error flag is read, so an error raised while
        // uploading is already set when the check runs.
        System.Threading.Thread.Sleep( 500 );   // UI表示のDelay(アップ中にエラーが発生していたら、エラーをそちらを返す)
        if( FLAG_TRUE == m_bOnDownUploadError )
        {
          iRetCode = 0x61A961AA;     // エラー アップロードエラー
          aDevInfo.Result = 0x61A961AA;
        }
        else
        {
          iRetCode = 0x61A861A8;     // 成功
        }
      }
      catch( AdminConsoleException objConsoleException )
      {
        // Controlled errors carry their own code, which becomes the Result without change.
        pobjConsoleException = objConsoleException;
        SharedInstance.AppLog.Write( AppLogCtrl.LogLevel.Error, aDevInfo.ModelName ,ConvertIp.ToString(aDevInfo.IpAddress.GetAddressBytes()),
                                     "設定の初期化", "ThreadEIExecCgiSend", "AdminConsoleException", pobjConsoleException.ToString()  , ""    );
        
        if (null != aDevInfo)
        {
          aDevInfo.Result = pobjConsoleException.ErrorCode;
        }

      }
      catch( Exception objException )
      {
        pobjException = objException;
        SharedInstance.AppLog.Write( AppLogCtrl.LogLevel.Error, aDevInfo.ModelName ,ConvertIp.ToString(aDevInfo.IpAddress.GetAddressBytes()),
                                    "設定の初期化", "ThreadEIExecCgiSend", "Exception",     pobjException.ToString()  , ""    );
        // Any other exception is logged and replaced with one fixed error code, so no exception
        // ever leaves the thread.
        if (null != aDevInfo)
        {
          aDevInfo.Result = 0x138D61AA;     // エラー(不明なエラー)
        }
      }
      finally
      {
        // This runs on every path inside the try, including the returns, so the caller always gets
        // a final PROCESS_END call with the last Result.
        aDevInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
        
        if( null != aGetInfo )
        {
          aDevInfo.SerialNo    = aGetInfo.serialNo;
        }
        delegateFunc( aDevInfo );
      }

      // 設定の初期化失敗時に更新したデータも書き戻す
      int iPos = -1;
      // 処理中断したかチェックする
      if (aSetData.FindExecuteItem(out iPos) && iPos != -1)
      {
        // When a setting step was left unfinished and its position is between 323 and 329
        // inclusive, that item is set back to 0. A position of -1 or one outside this range is
        // left unchanged.
        if (323 <= iPos && iPos <= 329)
        {
          aSetData.SetItemValue((DevSettingData.DeviceProperty)iPos, 0);
        }
      }
		}
  }
}
