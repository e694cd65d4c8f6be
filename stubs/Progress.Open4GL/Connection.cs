// Stand-in for the Open4GL client's Connection: it only holds the settings that OpenAppObject
// reads to reach the stand-in server.
namespace Progress.Open4GL.Proxy
{
    public class Connection
    {
        private string _url;
        private string _userid;
        private string _password;
        private string _appServerInfo;
        private int _sessionModel;
        private bool _closed;

        public string Url { get { return this._url; } set { this._url = value; } }
        public string Userid { get { return this._userid; } set { this._userid = value; } }
        public string Password { get { return this._password; } set { this._password = value; } }
        public string AppServerInfo { get { return this._appServerInfo; } set { this._appServerInfo = value; } }
        public int SessionModel { get { return this._sessionModel; } set { this._sessionModel = value; } }

        internal bool closed { get { return this._closed; } }

        public Connection(string url, string userId, string password, string appServerInfo)
        {
            this._url = url;
            this._userid = userId;
            this._password = password;
            this._appServerInfo = appServerInfo;
        }

        public void Dispose()
        {
            this._closed = true;
        }
    }
}
