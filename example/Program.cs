using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

using Progress.Open4GL;

namespace AppServerLibrary.Example
{
    public static class Program
    {
        private const string URL = "AppServer://localhost:5162/orders";
        private const string SERVICE = "asbroker1";

        public static void Main()
        {
            // XMLToDataTable reads dates as dd/MM/yyyy under the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("en-GB");

            // The server's part: a procedure served by the stand-in server in stubs/Progress.Open4GL.
            StandInAppServer.register(URL, SERVICE, "order.p", values =>
            {
                // The indexes follow parameter creation order: 0 customer, 1 lines, 2 discount, 3
                // onlyLarge, 4 orderDate, 5 stamp, and 6 to 9 are the outputs count, total, note
                // and large. Clone copies only the schema, so large starts with the same columns
                // and no rows.
                DataTable lines = (DataTable)values[1], large = lines.Clone();
                decimal total = 0;

                foreach (DataRow row in lines.Rows)
                {
                    // For the three lines this sums 12 × 0.25 + 4 × 0.1 + 20 × 12.5 = 253.40.
                    total += (int)row["quantity"] * (decimal)row["price"];
                    // When onlyLarge is false, every row is kept. When it is true, as here, only
                    // rows with a quantity of 10 or more pass, so bolt (12) and gear (20) are kept
                    // and nut (4) is not.
                    if (!(bool)values[3] || (int)row["quantity"] >= 10)
                        large.ImportRow(row);
                }

                // stamp is InputOutput, so the 14:30 that was sent comes back as 14:35.
                values[5] = ((DateTime)values[5]).AddMinutes(5);
                values[6] = lines.Rows.Count;
                // A discount of 10 gives 253.40 × (1 − 0.1) = 228.060.
                values[7] = total * (1 - (decimal)values[2] / 100);
                // For the values sent this yields "Order of Maria on 05/03/2024".
                values[8] = "Order of " + values[0] + " on " + ((DateTime)values[4]).ToString("dd/MM/yyyy");
                values[9] = large;
                return "OK";
            });

            List<OrderLine> orderLines = new List<OrderLine>
            {
                new OrderLine { product = "bolt", quantity = 12, price = 0.25m, delivery = new DateTime(2024, 3, 8) },
                new OrderLine { product = "nut", quantity = 4, price = 0.1m, delivery = new DateTime(2024, 3, 9) },
                new OrderLine { product = "gear", quantity = 20, price = 12.5m, delivery = new DateTime(2024, 3, 12) }
            };
            // The empty table gets one column per OrderLine property in declaration order, so
            // Rows.Add must pass values in that same order.
            DataTable lines = Auxiliar.getDataTableFromObject(new OrderLine());
            foreach (OrderLine line in orderLines)
                lines.Rows.Add(line.product, line.quantity, line.price, line.delivery);

            AppServerParameterCollection parameters = new AppServerParameterCollection();
            parameters.createParameter("customer", AppServerParameterDataType.Character, AppServerParameterType.Input).asString = "Maria";
            parameters.createParameter("lines", AppServerParameterDataType.DataTable, AppServerParameterType.Input).asDataTable = lines;
            parameters.createParameter("discount", AppServerParameterDataType.Decimal, AppServerParameterType.Input).asDecimal = 10m;
            parameters.createParameter("onlyLarge", AppServerParameterDataType.Logical, AppServerParameterType.Input).asBoolean = true;
            parameters.createParameter("orderDate", AppServerParameterDataType.Date, AppServerParameterType.Input).asDateTime = new DateTime(2024, 3, 5);
            parameters.createParameter("stamp", AppServerParameterDataType.DateTime, AppServerParameterType.InputOutput).asDateTime = new DateTime(2024, 3, 5, 14, 30, 0);
            // Output parameters get no value here; their results are read back by name after
            // execute.
            parameters.createParameter("count", AppServerParameterDataType.Integer, AppServerParameterType.Output);
            parameters.createParameter("total", AppServerParameterDataType.Decimal, AppServerParameterType.Output);
            parameters.createParameter("note", AppServerParameterDataType.LongChar, AppServerParameterType.Output);
            parameters.createParameter("large", AppServerParameterDataType.DataTable, AppServerParameterType.Output);

            AppServer server = new AppServer();
            server.appServerURL = URL;
            server.appServerName = SERVICE;
            server.userName = "maria";
            server.password = "secret";
            server.operationMode = 0;

            // connect succeeds because order.p was registered under this URL and service. The
            // nowhere server below has nothing registered and fails.
            Console.WriteLine("connect: " + server.connect());
            Console.WriteLine("execute order.p: " + server.execute("order.p", parameters));
            // Expected output: count 3, total 228.060, the note built above, stamp 05/03/2024
            // 14:35:00, and then the bolt and gear rows.
            Console.WriteLine("count: " + parameters["count"].asInt);
            Console.WriteLine("total: " + parameters["total"].asDecimal);
            Console.WriteLine("note: " + parameters["note"].asString);
            Console.WriteLine("stamp: " + parameters["stamp"].asDateTime.ToString("dd/MM/yyyy HH:mm:ss"));
            foreach (DataRow row in parameters["large"].asDataTable.Rows)
                Console.WriteLine("large: " + string.Join(", ", row.ItemArray));

            // The call runs without a parameter collection. missing.p is not registered, so
            // execute gives false and only the first line of the message is printed.
            Console.WriteLine("execute missing.p: " + server.execute("missing.p", null) + ": " + server.message.Split('\n')[0]);
            AppServer nowhere = new AppServer();
            nowhere.appServerURL = "AppServer://localhost:5162/nowhere";
            nowhere.appServerName = SERVICE;
            Console.WriteLine("connect nowhere: " + nowhere.connect() + ": " + nowhere.message);
            server.disconnect();
            Console.WriteLine("opened after disconnect: " + server.opened);

            XMLControl xml = new XMLControl();
            string listXml = xml.objectToXML(orderLines);
            Console.WriteLine(listXml);
            List<OrderLine> read = new List<OrderLine>();
            // fillObject fills the given list with one OrderLine per element in the XML. Records
            // print their property values.
            xml.fillObject(read, listXml, typeof(OrderLine));
            foreach (OrderLine line in read)
                Console.WriteLine("read: " + line);

            string tableXml = xml.dataTableToXML(lines);
            Console.WriteLine(tableXml);
            // The rows printed should match the ones added to lines above.
            foreach (DataRow row in xml.XMLToDataTable(tableXml).Rows)
                Console.WriteLine("row: " + string.Join(", ", row.ItemArray));
            Console.WriteLine("document element: " + xml.ToXmlDocument(listXml).DocumentElement.Name);
        }
    }
}
