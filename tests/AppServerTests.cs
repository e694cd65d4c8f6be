using System;
using System.Data;
using System.Linq;

using Progress.Open4GL;
using Xunit;

namespace AppServerLibrary.Tests
{
    public class AppServerTests
    {
        /// <summary>
        /// The caller must first register a procedure under url and asbroker1, or the connect
        /// assertion fails; the server's message is shown as the failure text.
        /// </summary>
        private static AppServer connected(string url)
        {
            AppServer server = new AppServer();
            server.appServerURL = url;
            server.appServerName = "asbroker1";
            Assert.True(server.connect(), server.message);
            return server;
        }

        /// <summary>
        /// Names come from the current count (p0, p1, …), so each name is unique and parameter i is
        /// also reachable as parameters[i]. The raw paramValue is set rather than a typed setter.
        /// </summary>
        private static AppServerParameter add(AppServerParameterCollection parameters, AppServerParameterDataType dataType, AppServerParameterType type, object value)
        {
            AppServerParameter p = parameters.createParameter("p" + parameters.count, dataType, type);
            p.paramValue = value;
            return p;
        }

        [Fact]
        public void connectOpensOnlyWhereAServerAnswers()
        {
            // This registration is what lets connect succeed; the nobody URL below has none.
            StandInAppServer.register("AppServer://localhost/connect", "asbroker1", "any.p", values => "");
            Assert.True(connected("AppServer://localhost/connect").opened);

            AppServer server = new AppServer();
            server.appServerURL = "AppServer://localhost/nobody";
            server.appServerName = "asbroker1";
            Assert.False(server.connect());
            Assert.False(server.opened);
            Assert.Contains("AppServer://localhost/nobody", server.message);
        }

        [Fact]
        public void executeRunsTheProcedureAndReadsTheOutputBack()
        {
            StandInAppServer.register("AppServer://localhost/execute", "asbroker1", "length.p", values =>
            {
                // values[0] is the input and values[1] the output, so "Maria" gives 5.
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

        [Fact]
        public void executeCarriesEveryDataTypeBothWays()
        {
            DateTime when = new DateTime(2024, 3, 5, 14, 30, 0);
            DataTable lines = new DataTable("lines");
            lines.Columns.Add("name", typeof(string));
            // The double column is expected to be left out of the table the procedure receives, as
            // the column assertions below check.
            lines.Columns.Add("weight", typeof(double));
            lines.Columns.Add("quantity", typeof(int));
            lines.Columns.Add("serial", typeof(long));
            lines.Columns.Add("price", typeof(decimal));
            lines.Columns.Add("paid", typeof(bool));
            lines.Columns.Add("shipped", typeof(DateTime));
            lines.Rows.Add("bolt", 0.5, 3, 9000000000L, 1.25m, true, when);
            DataTable answer = new DataTable("answer");

            object[] received = null;
            StandInAppServer.register("AppServer://localhost/types", "asbroker1", "types.p", values =>
            {
                // The clone is taken before the lambda changes the array, so the assertions see
                // the inputs exactly as they arrived.
                received = (object[])values.Clone();
                // Slot 0 is Input, so this change must not come back to the caller.
                values[0] = "changed";
                values[1] = values[1] + " text";
                values[2] = 42;
                // 1.5 × 2 gives 3.0.
                values[3] = (decimal)values[3] * 2;
                values[4] = !(bool)values[4];
                values[6] = ((DateTime)values[6]).AddHours(1);
                values[8] = answer;
                return "";
            });

            AppServerParameterCollection parameters = new AppServerParameterCollection();
            AppServerParameter input = add(parameters, AppServerParameterDataType.Character, AppServerParameterType.Input, "abc");
            add(parameters, AppServerParameterDataType.LongChar, AppServerParameterType.InputOutput, "long");
            // The 7 is not sent because the parameter is Output, so the procedure sees null in
            // this slot.
            add(parameters, AppServerParameterDataType.Integer, AppServerParameterType.Output, 7);
            add(parameters, AppServerParameterDataType.Decimal, AppServerParameterType.InputOutput, 1.5m);
            add(parameters, AppServerParameterDataType.Logical, AppServerParameterType.InputOutput, true);
            // A Date parameter carries only when.Date, 2024-03-05 00:00, while the DateTime
            // parameter below keeps 14:30.
            add(parameters, AppServerParameterDataType.Date, AppServerParameterType.Input, when);
            add(parameters, AppServerParameterDataType.DateTime, AppServerParameterType.InputOutput, when);
            add(parameters, AppServerParameterDataType.DataTable, AppServerParameterType.Input, lines);
            add(parameters, AppServerParameterDataType.DataTable, AppServerParameterType.Output, null);

            Assert.True(connected("AppServer://localhost/types").execute("types.p", parameters));

            Assert.Equal(new object[] { "abc", "long", null, 1.5m, true, when.Date, when }, received.Take(7));
            DataTable table = (DataTable)received[7];
            Assert.Equal("lines", table.TableName);
            Assert.Equal(new[] { "name", "quantity", "serial", "price", "paid", "shipped" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { typeof(string), typeof(int), typeof(long), typeof(decimal), typeof(bool), typeof(DateTime) }, table.Columns.Cast<DataColumn>().Select(c => c.DataType));
            Assert.Equal(new object[] { "bolt", 3, 9000000000L, 1.25m, true, when }, table.Rows[0].ItemArray);

            Assert.Equal("abc", input.paramValue);
            // Parameters 1 to 4 come back changed. Parameter 5 is a Date Input and is not read
            // back; parameter 6 comes back one hour later, at 15:30.
            Assert.Equal(new object[] { "long text", 42, 3.0m, false }, Enumerable.Range(1, 4).Select(i => parameters[i].paramValue));
            Assert.Equal(when.AddHours(1), parameters[6].paramValue);
            // The output table is expected to be the same instance the procedure set, not a copy.
            Assert.Same(answer, parameters[8].paramValue);
        }

        [Fact]
        public void executeReportsAnUnknownProcedureAndRunsWithoutParameters()
        {
            // The sentinel −1 shows whether the procedure ran at all.
            int arguments = -1;
            StandInAppServer.register("AppServer://localhost/none", "asbroker1", "none.p", values =>
            {
                arguments = values.Length;
                return "";
            });
            AppServer server = connected("AppServer://localhost/none");

            // A null collection is expected to run the procedure with an empty array, so arguments
            // becomes 0.
            Assert.True(server.execute("none.p", null), server.message);
            Assert.Equal(0, arguments);
            Assert.False(server.execute("missing.p", null));
            Assert.Contains("missing.p", server.message);
        }

        [Fact]
        public void disconnectClosesTheConnection()
        {
            StandInAppServer.register("AppServer://localhost/disconnect", "asbroker1", "any.p", values => "");
            AppServer server = connected("AppServer://localhost/disconnect");

            server.disconnect();

            Assert.False(server.opened);
            // After disconnect, the connection itself is released as well as opened being cleared.
            Assert.Null(server.connection);
        }
    }
}
