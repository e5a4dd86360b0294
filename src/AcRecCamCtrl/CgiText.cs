namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    /// <summary>
    /// CGI情報保持クラス
    /// </summary>
    public class CGIText
    {
        /// <summary>
        /// CGIデータ型
        /// </summary>
        protected int m_cgiType;

        /// <summary>
        /// CGI名
        /// </summary>
        protected string m_strCGIName;

        /// <summary>
        /// CGIパラメータ
        /// </summary>
        protected string m_strCGIParm;

        /// <summary>
        /// CGIのHTTPメソッド
        /// </summary>
        protected int m_cgihttpMethod;

        /// <summary>
        /// CGIのリトライ回数
        /// </summary>
        protected int m_cgiretrycnt;

        /// <summary>
        /// CGIのリトライ時の待機時間
        /// </summary>
        protected int m_cgiretryinterval;

        /// <summary>
        /// CGIデータ型に対するアクセサ
        /// </summary>
        public int CGIType
        {
            get { return m_cgiType; }
            set { m_cgiType = value; }
        }

        /// <summary>
        /// CGI名に対するアクセサ
        /// </summary>
        public string CGIName
        {
            get { return m_strCGIName; }
            set { m_strCGIName = value; }
        }

        /// <summary>
        /// CGIパラメータに対するアクセサ
        /// </summary>
        public string CGIParm
        {
            get { return m_strCGIParm; }
            set { m_strCGIParm = value; }
        }

        /// <summary>
        /// CGIのHTTPメソッドに対するアクセサ
        /// </summary>
        public int CGIhttpMethod
        {
            get { return m_cgihttpMethod; }
            set { m_cgihttpMethod = value; }
        }

        /// <summary>
        /// CGIのリトライ回数に対するアクセサ
        /// </summary>
        public int CGIRetryCnt
        {
            // No limit is enforced here. Zero or negative counts are stored as given, and the
            // reader decides what they mean.
            get { return m_cgiretrycnt; }
            set { m_cgiretrycnt = value; }
        }

        /// <summary>
        /// CGIのリトライ時の待機時間に対するアクセサ
        /// </summary>
        public int CGIRetryInterval
        {
            // The unit of the interval is not fixed by this class and is stored as given.
            get { return m_cgiretryinterval; }
            set { m_cgiretryinterval = value; }
        }

        /// <summary>
        /// 独自CGI用コンストラクタ
        /// </summary>
        /// <param name="cgiType">データ型</param>
        /// <param name="strCgiName">CGI名</param>
        /// <param name="strCgiParm">CGIパラメータ</param>
        public CGIText(int cgiType, string strCgiName, string strCgiParm)
        {
            // The three-argument constructor sets only the type, name and parameter. HTTP method,
            // retry count and retry interval stay at the int default of 0 until the matching
            // setters are called.
            m_cgiType = cgiType;
            m_strCGIName = strCgiName;
            m_strCGIParm = strCgiParm;
        }

        /// <summary>
        /// 大本営CGI用コンストラクタ
        /// </summary>
        /// <param name="strCgiName">CGI名</param>
        /// <param name="strCgiParm">CGIパラメータ</param>
        public CGIText(string strCgiName, string strCgiParm)
        {
            // The two-argument constructor also leaves CGIType at 0, so this form cannot be told
            // apart from a three-argument form given a type of 0.
            m_strCGIName = strCgiName;
            m_strCGIParm = strCgiParm;
        }

        /// <summary>
        /// The parameterless constructor leaves CGIName and CGIParm null, not empty, and every int
        /// member at 0.
        /// </summary>
        public CGIText()
        {

        }
    }
}
