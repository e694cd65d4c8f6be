// Stand-in for the Open4GL client's OpenAppObject: it reaches the stand-in server
// (StandInAppServer) in its constructor and runs the procedures registered there.
using System;

using Progress.Open4GL;

namespace Progress.Open4GL.Proxy
{
    public class OpenAppObject
    {
        private string _url;
        private string _appServiceName;
        private bool _closed;

        public OpenAppObject(Connection connection, string appServiceName)
        {
            if (connection.closed || !StandInAppServer.serves(connection.Url, appServiceName))
                throw new Exception("No application service '" + appServiceName + "' answers at " + connection.Url);

            this._url = connection.Url;
            this._appServiceName = appServiceName;
        }

        public void RunProc(string procName, ParamArray parameters)
        {
            if (this._closed)
                throw new InvalidOperationException("The application object is closed.");

            Func<object[], string> procedure = StandInAppServer.find(this._url, this._appServiceName, procName);
            if (procedure == null)
                throw new Exception("Procedure '" + procName + "' not found at " + this._url);

            parameters.run(procedure);
        }

        public void Dispose()
        {
            this._closed = true;
        }
    }
}
