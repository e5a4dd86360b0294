/*
 * Holds AI-related properties read for one device. AIPropertyData keeps three VMD strings and a
 * list of AIAppInfo entries, and each entry describes one app by install ID, version, kind and an
 * int flag. Both classes only store values. Their constructors set every string to empty, the flag
 * to 0 and the list to a new empty list. As a result nothing reads as null until a caller assigns
 * null through a setter.
 */
using System;
using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl {
	/// <summary>
	/// アプリ情報保持クラス
	/// </summary>
	public class AIAppInfo
	{
        /// <summary>
        /// アプリインストールID
        /// </summary>
        private string m_ExtApp_InstallID;

        /// <summary>
        /// アプリバージョン情報
        /// </summary>
        private string m_ExtApp_Version;

        /// <summary>
        /// アプリ種別
        /// </summary>
        private string m_ExtApp_Kind;

        /// <summary>
        /// 弊社インストール済みフラグ
        /// </summary>
        private int m_ExtApp_InstalledCh;

        /// <summary>
        /// アプリインストールID
        /// </summary>
        public string AI_Ext_InstallID
        {
            get { return m_ExtApp_InstallID; }
            set { m_ExtApp_InstallID = value; }
        }

        /// <summary>
        /// アプリバージョン情報
        /// </summary>
        public string AI_Ext_Version
        {
            get { return m_ExtApp_Version; }
            set { m_ExtApp_Version = value; }
        }

        /// <summary>
        /// アプリ種別
        /// </summary>
        public string AI_Ext_Kind
        {
            get { return m_ExtApp_Kind; }
            set { m_ExtApp_Kind = value; }
        }

        /// <summary>
        /// 弊社インストール済みフラグ
        /// </summary>
        public int AI_Ext_InstalledCh
        {
            // Stored as an int and 0 after construction. No range is enforced, so any integer a
            // caller assigns, negative ones included, is kept as given.
            get { return m_ExtApp_InstalledCh; }
            set { m_ExtApp_InstalledCh = value; }
        }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public AIAppInfo()
        {
            // Every string starts as String.Empty, so code can call string methods on a fresh
            // AIAppInfo without first checking for null.
            m_ExtApp_InstallID = String.Empty;
            m_ExtApp_Version = String.Empty;
            m_ExtApp_Kind = String.Empty;
            m_ExtApp_InstalledCh = 0;
        }
    }//Class.AIAppInfo

	/// <summary>
	/// プロパティ情報保持クラス
	/// </summary>
    public class AIPropertyData
    {
        /// <summary>
        /// アプリ情報リスト
        /// </summary>
        private List<AIAppInfo> m_AppList;

        /// <summary>
        /// VMD_UL情報
        /// </summary>
        private string m_AI_VMD_UL_Result;

        /// <summary>
        /// VMDFWバージョン
        /// </summary>
        private string m_AI_VMD_Fw_Version;

        /// <summary>
        /// VMDモデル名
        /// </summary>
        private string m_AI_VMD_ModelName;


        /// <summary>
        /// アプリ情報リスト
        /// </summary>
        public List<AIAppInfo> AppList
        {
            // The getter returns the list object itself, so adding AIAppInfo entries through
            // AppList changes this object's list. The setter replaces the reference without
            // copying and accepts null.
            get { return m_AppList; }
            set { m_AppList = value; }
        }

        /// <summary>
        /// VMD_UL情報
        /// </summary>
        public string AI_VMD_UL_Result
        {
            // Held as text. Nothing here parses or checks the upload result, so its format is
            // whatever the caller stores.
            get { return m_AI_VMD_UL_Result; }
            set { m_AI_VMD_UL_Result = value; }
        }

        /// <summary>
        /// VMDFWバージョン
        /// </summary>
        public string AI_VMD_Fw_Version
        {
            get { return m_AI_VMD_Fw_Version; }
            set { m_AI_VMD_Fw_Version = value; }
        }

        /// <summary>
        /// VMDモデル名
        /// </summary>
        public string AI_VMD_ModelName
        {
            get { return m_AI_VMD_ModelName; }
            set { m_AI_VMD_ModelName = value; }
        }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public AIPropertyData()
        {
            m_AppList = new List<AIAppInfo>();
            m_AI_VMD_UL_Result = String.Empty;
            m_AI_VMD_Fw_Version = String.Empty;
            m_AI_VMD_ModelName = String.Empty;
        }
    }//Class.AIPropertyData
}//Namespace
