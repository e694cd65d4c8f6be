// Stand-in for the Open4GL client's ParamArray, ParamArrayMode and TempTableMetaData: they carry
// positional parameters to a procedure of the stand-in server and its outputs back.
using System;
using System.Data;

namespace Progress.Open4GL.Proxy
{
    public static class ParamArrayMode
    {
        public const int INPUT = 1;
        public const int OUTPUT = 2;
        public const int INPUT_OUTPUT = 3;
    }

    public class ParamArray
    {
        private object[] _values;
        private int[] _modes;
        private object[] _outputs;

        public ParamArray(int count)
        {
            this._values = new object[count];
            this._modes = new int[count];
            this._outputs = new object[count];
        }

        public void AddCharacter(int index, string value, int mode) { this.add(index, value, mode); }
        public void AddLongChar(int index, string value, int mode) { this.add(index, value, mode); }
        public void AddInteger(int index, int value, int mode) { this.add(index, value, mode); }
        public void AddDecimal(int index, decimal value, int mode) { this.add(index, value, mode); }
        public void AddLogical(int index, bool value, int mode) { this.add(index, value, mode); }
        public void AddDate(int index, DateTime value, int mode) { this.add(index, value.Date, mode); }
        public void AddDatetime(int index, DateTime value, int mode) { this.add(index, value, mode); }

        /// <summary>
        /// The table crosses as meta describes it, so it is copied now.
        /// </summary>
        public void AddTableHandle(int index, DataTable table, int mode, TempTableMetaData meta)
        {
            this.add(index, (table == null ? null : meta.copy(table)), mode);
        }

        public object GetOutputParameter(int index)
        {
            return this._outputs[index];
        }

        private void add(int index, object value, int mode)
        {
            this._values[index] = (mode == ParamArrayMode.OUTPUT ? null : value);
            this._modes[index] = mode;
        }

        /// <summary>
        /// The procedure gets its own array, so an INPUT value it changes does not come back.
        /// </summary>
        internal void run(Func<object[], string> procedure)
        {
            object[] values = (object[])this._values.Clone();
            procedure(values);

            for (int i = 0; i < values.Length; i++)
            {
                if (this._modes[i] != ParamArrayMode.INPUT)
                    this._outputs[i] = values[i];
            }
        }
    }

    public class TempTableMetaData
    {
        private string _name;
        private string[] _fieldNames;
        private int[] _fieldTypes;
        private int[] _fieldIndexes;

        /// <summary>
        /// The stand-in uses only the table name and the field count.
        /// </summary>
        public TempTableMetaData(string name, string unused1, int fieldCount, bool unused2, int unused3, string unused4, string unused5, string unused6)
        {
            this._name = name;
            this._fieldNames = new string[fieldCount];
            this._fieldTypes = new int[fieldCount];
            this._fieldIndexes = new int[fieldCount];
        }

        /// <summary>
        /// position is 1-based; index is the source column that the field's values come from.
        /// </summary>
        public void SetFieldMetaData(int position, string name, int extent, int type, int index, int flag)
        {
            // This stub ignores extent and flag; the Open4GL class keeps both as part of each
            // field's metadata.
            this._fieldNames[position - 1] = name;
            this._fieldTypes[position - 1] = type;
            this._fieldIndexes[position - 1] = index;
        }

        internal DataTable copy(DataTable source)
        {
            DataTable table = new DataTable(this._name);

            for (int i = 0; i < this._fieldNames.Length; i++)
            {
                if (this._fieldNames[i] != null)
                    table.Columns.Add(this._fieldNames[i], typeOf(this._fieldTypes[i]));
            }

            foreach (DataRow sourceRow in source.Rows)
            {
                DataRow row = table.NewRow();

                for (int i = 0; i < this._fieldNames.Length; i++)
                {
                    if (this._fieldNames[i] != null)
                        row[this._fieldNames[i]] = sourceRow[this._fieldIndexes[i]];
                }

                table.Rows.Add(row);
            }

            return table;
        }

        private static Type typeOf(int type)
        {
            switch (type)
            {
                case 1: return typeof(string);
                case 2: case 34: return typeof(DateTime);
                case 3: return typeof(bool);
                case 4: return typeof(int);
                case 5: return typeof(decimal);
                case 41: return typeof(long);
            }

            throw new ArgumentException("Unknown field type " + type);
        }
    }
}
