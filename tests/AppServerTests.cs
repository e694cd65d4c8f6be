using System;
using System.Data;

using Progress.Open4GL;
using Xunit;

namespace AppServerLibrary.Tests
{
    public class AppServerTests
    {
        private static AppServer connected(string url)
        {
            AppServer server = new AppServer();
            server.appServerURL = url;
            server.appServerName = "asbroker1";
            Assert.True(server.connect(), server.message);
            return server;
        }

        [Fact]
        public void executeRunsTheProcedureAndReadsTheOutputBack()
        {
            StandInAppServer.register("AppServer://localhost/execute", "asbroker1", "length.p", values =>
            {
                values[1] = ((string)values[0]).Length;
                return "";
            });
            AppServer server = connected("AppServer://localhost/execute");

            AppServerParameterCollection parameters = new AppServerParameterCollection();
            parameters.createParameter("name", AppServerParameterDataType.Character, AppServerParameterType.Input).asString = "Maria";
            parameters.createParameter("length", AppServerParameterDataType.Integer, AppServerParameterType.Output);

            Assert.True(server.execute("length.p", parameters), server.message);
            Assert.Equal(5, parameters["length"].asInt);
        }
    }
}
