// Stand-in for an OpenEdge AppServer, which cannot run here. It serves, inside this process, the
// procedures that a caller registers; OpenAppObject reaches it and RunProc runs them.
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Progress.Open4GL
{
    public static class StandInAppServer
    {
        private static ConcurrentDictionary<string, Func<object[], string>> _procedures = new ConcurrentDictionary<string, Func<object[], string>>();

        /// <summary>
        /// Serves procedure under the URL, application service and procedure name. It receives the
        /// parameter values in position order, leaves its outputs at the same positions and
        /// returns the procedure's return string.
        /// </summary>
        public static void register(string url, string appServiceName, string procName, Func<object[], string> procedure)
        {
            _procedures[key(url, appServiceName, procName)] = procedure;
        }

        internal static bool serves(string url, string appServiceName)
        {
            string prefix = key(url, appServiceName, "");
            return _procedures.Keys.Any(k => k.StartsWith(prefix, StringComparison.Ordinal));
        }

        internal static Func<object[], string> find(string url, string appServiceName, string procName)
        {
            Func<object[], string> procedure;
            _procedures.TryGetValue(key(url, appServiceName, procName), out procedure);
            return procedure;
        }

        private static string key(string url, string appServiceName, string procName)
        {
            return url + "\n" + appServiceName + "\n" + procName;
        }
    }
}
