/*
 * Tests the conversions of XMLControl and Auxiliar. A record list goes through objectToXML and
 * fillObject, and a DataTable goes through dataTableToXML and XMLToDataTable. Each round trip runs
 * under several current cultures and must give equal values under each. The tests also cover the
 * results for empty, structureless or non-XML input.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

using Xunit;

namespace AppServerLibrary.Tests
{
    public class XMLControlTests
    {
        /// <summary>
        /// As a record, Item compares by value, so Assert.Equal can compare the lists element by
        /// element.
        /// </summary>
        public record Item
        {
            public string name { get; set; }
            public int quantity { get; set; }
            public decimal price { get; set; }
            public DateTime date { get; set; }
            public bool paid { get; set; }
        }

        [Fact]
        public void getDataTableFromObjectHasOneColumnPerProperty()
        {
            // The nullable int property becomes a plain int column, and the table has no rows.
            DataTable table = Auxiliar.getDataTableFromObject(new { id = (int?)1, name = "bolt" });

            Assert.Equal(new[] { typeof(int), typeof(string) }, table.Columns.Cast<DataColumn>().Select(c => c.DataType));
            Assert.Equal(new[] { "id", "name" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Empty(table.Rows);
        }

        [Fact]
        public void objectToXMLThenFillObjectGivesTheListBack()
        {
            // The values include a four-digit price, a negative price and a year-end date, where
            // separators and day/month order differ between the cultures tried.
            List<Item> items = new List<Item>
            {
                new Item { name = "bolt", quantity = 3, price = 1234.5m, date = new DateTime(2024, 3, 5), paid = true },
                new Item { name = "nut", quantity = 10, price = 0.5m, date = new DateTime(2023, 12, 31) },
                new Item { name = "refund", quantity = 1, price = -12.5m, date = new DateTime(2024, 1, 2) }
            };
            XMLControl xml = new XMLControl();
            List<Item> back = new List<Item>();

            foreach (string culture in new[] { "en-GB", "de-DE", "fr-FR" })
            {
                CultureInfo.CurrentCulture = new CultureInfo(culture);
                // back is reused on each pass, yet it must equal items every time, so fillObject
                // is expected to replace the list's contents rather than append.
                xml.fillObject(back, xml.objectToXML(items), typeof(Item));
                Assert.Equal(items, back);
            }

            // Empty XML is expected to leave the list unchanged.
            xml.fillObject(back, "", typeof(Item));
            Assert.Equal(items, back);

            Assert.Equal("", xml.objectToXML(new List<Item>()));
        }

        [Fact]
        public void dataTableToXMLThenXMLToDataTableGivesTheRowsBack()
        {
            DataTable table = new DataTable();
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("quantity", typeof(int));
            table.Columns.Add("price", typeof(decimal));
            table.Columns.Add("shipped", typeof(DateTime));
            table.Columns.Add("paid", typeof(bool));
            table.Rows.Add("bolt", 3, 12.5m, new DateTime(2024, 3, 5, 14, 30, 0), true);
            table.Rows.Add("nut", 10, 0.25m, new DateTime(2024, 12, 1, 2, 30, 0), false);
            // This row checks that DBNull values survive the round trip.
            table.Rows.Add("washer", DBNull.Value, DBNull.Value, DBNull.Value, false);
            XMLControl xml = new XMLControl();

            foreach (string culture in new[] { "en-GB", "de-DE" })
            {
                CultureInfo.CurrentCulture = new CultureInfo(culture);
                DataTable back = xml.XMLToDataTable(xml.dataTableToXML(table));
                Assert.Equal(table.Rows.Cast<DataRow>().Select(r => r.ItemArray), back.Rows.Cast<DataRow>().Select(r => r.ItemArray));
            }
            // XML without a structure element is expected to give null.
            Assert.Null(xml.XMLToDataTable("<table><records/></table>"));
            DataTable logical = xml.XMLToDataTable("<table><structure><column name=\"paid\" type=\"Logical\"/></structure></table>");
            // A column of type "Logical" is expected to be read as a string column.
            Assert.Equal(typeof(string), logical.Columns["paid"].DataType);
        }

        [Fact]
        public void toXmlDocumentGivesNullForTextThatIsNotXML()
        {
            XMLControl xml = new XMLControl();

            Assert.Equal("table", xml.ToXmlDocument("<table><structure/></table>").DocumentElement.Name);
            // Text that is not XML gives null rather than throwing.
            Assert.Null(xml.ToXmlDocument("not xml"));
        }
    }
}
