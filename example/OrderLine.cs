/*
 * One order line. Its property order sets the column order of Program's DataTable.
 */
using System;

namespace AppServerLibrary.Example
{
    public record OrderLine
    {
        public string product { get; set; }
        public int quantity { get; set; }
        public decimal price { get; set; }
        public DateTime delivery { get; set; }
    }
}
