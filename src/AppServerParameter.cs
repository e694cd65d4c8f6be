/*
 * Holds one named procedure argument: its direction, its declared data type and an untyped value.
 * The asX properties convert that value on read for AppServer.execute. Every setter writes the
 * same field, so a value set through one view can be read through another.
 */
using System;
using System.Data;

namespace AppServerLibrary
{
    public enum AppServerParameterDataType { Character = 0, LongChar = 1, Date = 2, DateTime = 3, Decimal = 4, Logical = 5, Integer = 6, DataTable = 7 }
    public enum AppServerParameterType { Input = 0, Output = 1, InputOutput = 2 }

    public class AppServerParameter
    {
        private string _paramName;
        private AppServerParameterType _paramType;
        private AppServerParameterDataType _paramDataType;
        private object _paramValue;

        public string paramName { get { return this._paramName; } set { this._paramName = value; } }
        public AppServerParameterType paramType { get { return this._paramType; } set { this._paramType = value; } }
        public AppServerParameterDataType paramDataType { get { return this._paramDataType; } set { this._paramDataType = value; } }

        public object paramValue { get { return this._paramValue; } set { this._paramValue = value; } }

        public string asString { get { return (this._paramValue == null ? null : this._paramValue.ToString()); } set { this._paramValue = value; } }
        /// <summary>
        /// asInt and asDecimal parse the value's text with the current culture, so "42" gives 42
        /// and null gives 0; non-numeric text throws FormatException.
        /// </summary>
        public int asInt { get { return (this._paramValue == null ? 0 : int.Parse(this._paramValue.ToString())); } set { this._paramValue = value; } }
        public decimal asDecimal { get { return (this._paramValue == null ? 0 : decimal.Parse(this._paramValue.ToString())); } set { this._paramValue = value; } }
        public DateTime asDateTime 
        { 
            get 
            {
                try
                {
                    // Any conversion failure, such as unparsable text, returns DateTime's default
                    // value instead of throwing.
                    return Convert.ToDateTime(this._paramValue);
                }
                catch
                {
                    return new DateTime();
                }
            }
            set 
            { 
                this._paramValue = value; 
            } 
        }
        public Boolean asBoolean { get { return System.Convert.ToBoolean(this._paramValue); } set { this._paramValue = value; } }
        /// <summary>
        /// Returns null whenever the value is not a DataTable.
        /// </summary>
        public DataTable asDataTable { get { return (this._paramValue as DataTable); } set { this._paramValue = value; } }

        public AppServerParameter(){}        
    }
}
