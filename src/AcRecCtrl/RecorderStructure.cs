/*
 * Holds one recorder's description: its address and model, plus the cameras registered on it.
 * RecorderStructure owns both parts. It lets callers replace the recorder record, but exposes the
 * camera list only as a read-only view, so entries are added or removed only through the protected
 * field. Each camera entry stays changeable through its own setters. The nested classes are plain
 * data holders with no validation.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lorvolin.Bus.AdminConsole.AcCommon;

namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    public class RecorderStructure
    {
        protected RecorderInformation m_RecInfo;
        protected List<RegistCameraInformation> m_RegistCamInfo;

        public RecorderInformation RecInfo
        {
            set { m_RecInfo = value; }
            get { return m_RecInfo; }
        }

        public ReadOnlyCollection<RegistCameraInformation> RegistCamInfo
        {
            // Wraps the live list in a new read-only view on each read, so callers see later
            // changes to the list but cannot add or remove entries. The list must already be
            // non-null, because the ReadOnlyCollection constructor throws on null.
            get { return new ReadOnlyCollection<RegistCameraInformation>(m_RegistCamInfo); }
        }

        //======================================
        public class RecorderInformation
        {
            public InfoIpAddr m_RecIpAddr;
            public string m_strRecModel;

            /// <summary>
            /// The address starts as an empty object, so it is non-null right after construction.
            /// The model stays null until it is assigned.
            /// </summary>
            public RecorderInformation()
            {
                 m_RecIpAddr = new InfoIpAddr();
                 m_strRecModel  = null;
            }
        }
        //-----------------------------
        public class RegistCameraInformation
        {
            private string m_strUserName;
            private string m_strPassword;
            private int m_nIpAddr;
            private int m_nHttpPortNo;
            private string m_strModel;
            private string m_strCameraTitle;
            
            public string UserName
            {
                set { m_strUserName = value; }
                get { return m_strUserName; }
            }
            public string Password
            {
                set { m_strPassword = value; }
                get { return m_strPassword; }
            }
            public int IPv4Address
            {
                set { m_nIpAddr = value; }
                get { return m_nIpAddr; }
            }
            public int HttpPortNo
            {
                set { m_nHttpPortNo = value; }
                get { return m_nHttpPortNo; }
            }
            public string ModelName
            {
                set { m_strModel = value; }
                get { return m_strModel; }
            }
            public string CameraTitle
            {
                set { m_strCameraTitle = value; }
                get { return m_strCameraTitle; }
            }

        }
    }
}
