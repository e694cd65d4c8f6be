/*
 * Wraps a Progress Open4GL connection so callers can run a remote procedure with parameters held
 * in an AppServerParameterCollection. The constructor creates the Connection. connect copies the
 * URL, user, password and session model onto it and opens an OpenAppObject. execute turns each
 * parameter into a ParamArray slot, runs the procedure and copies non-input results back into the
 * same parameter objects. connect and execute catch their errors and leave the text in message;
 * their boolean result reports success. disconnect disposes both objects and sets the references
 * to null.
 */
using System;
using System.Linq;
using System.Data;

using Progress.Open4GL.Proxy;
using Progress.Open4GL;


namespace AppServerLibrary
{
    public class AppServer
    {
        /// <summary>
        /// Field type codes handed to SetFieldMetaData in execute, one for each DataTable column
        /// type that execute recognises.
        /// </summary>
        private const int PRO_CHARACTER = 1;
        private const int PRO_DATE = 2;
        private const int PRO_LOGICAL = 3;
        private const int PRO_INTEGER = 4;
        private const int PRO_DECIMAL = 5;
        private const int PRO_DATETIME = 34;
        private const int PRO_INT64 = 41;

        /// <summary>
        /// Last error text from connect or execute. connect and disconnect reset it to empty;
        /// execute only overwrites it on failure, so an older error can remain after a successful
        /// call.
        /// </summary>
        private string _message;
        private string _appServerName;
        private string _appServerURL;
        private string _userName;
        private string _password;
        /// <summary>
        /// Passed unchanged to Connection.SessionModel on each connect.
        /// </summary>
        private int _operationMode;

        /// <summary>
        /// Becomes true only after connect builds the OpenAppObject without an exception.
        /// </summary>
        private bool _opened;
        private Connection _connection;
        private OpenAppObject _openAppObject;

        public string appServerName { get { return this._appServerName; } set { this._appServerName = value; } }
        public string appServerURL { get { return this._appServerURL; } set { this._appServerURL = value; } }
        public string userName { get { return this._userName; } set { this._userName = value; } }
        public string password { get { return this._password; } set { this._password = value; } }
        public int operationMode { get { return this._operationMode; } set { this._operationMode = value; } }
       
        public string message { get { return this._message; } }

        public bool opened { get { return this._opened; } }
        public Connection connection { get { return this._connection; } }
        
        public bool connect()
        {
            // Reset first, so a failed attempt reports false even after an earlier connect
            // succeeded.
            this._opened = false;
            this._message = "";

            try
            {
                this._connection.Url = this.appServerURL;
                this._connection.Userid = this._userName;
                this._connection.Password = this._password;
                this._connection.AppServerInfo = null;
                this._connection.SessionModel = this.operationMode;
                // A second connect first releases the application object of the first.
                if (this._openAppObject != null)
                    this._openAppObject.Dispose();
                // If this constructor throws, _opened stays false and the exception text goes to
                // message.
                this._openAppObject = new OpenAppObject(this._connection, this._appServerName);

                this._opened = true;
            }
            catch(Exception e)
            {
                this._message = e.Message;
            }

            return this._opened;
        }

        public void disconnect()
        {
            this._message = "";

            // Expects a prior connect, because _openAppObject is only assigned there; after this
            // method both references are null.
            this._openAppObject.Dispose();
            this._connection.Dispose();

            this._connection = null;
            this._openAppObject = null;

            this._opened = false;
        }

        /// <summary>
        /// Returns true when RunProc completes. Otherwise it returns false and message holds the
        /// exception text plus the stack trace. A null collection runs the procedure with an empty
        /// ParamArray.
        /// </summary>
        public bool execute(string program, AppServerParameterCollection parameters)
        {
            ParamArray p;

            if (parameters == null)
                p = new ParamArray(0);
            else
               p = new ParamArray(parameters.count);

            // i doubles as the ParamArray position, so slot i matches parameters[i] both when
            // adding values and when reading outputs afterwards.
            int i = 0;
            AppServerParameter param; int pm;
            TempTableMetaData meta;

            for (; parameters != null && i < parameters.count; i++)
            {
                param = parameters[i];
                // INPUT is the fallback for a paramType value outside the three enum members.
                pm = ParamArrayMode.INPUT;

                switch (param.paramType)
                {
                    case AppServerParameterType.Input:
                        pm = ParamArrayMode.INPUT;
                        break;
                    case AppServerParameterType.Output:
                        pm = ParamArrayMode.OUTPUT;
                        break;
                    case AppServerParameterType.InputOutput:
                        pm = ParamArrayMode.INPUT_OUTPUT;
                        break;
                }

                switch (param.paramDataType)
                {
                    case AppServerParameterDataType.Character:
                        // The asX accessors convert the stored value here; for example an Integer
                        // parameter holding the text "12" is sent as 12, and an Output Integer
                        // with no value sends 0.
                        p.AddCharacter(i, param.asString, pm);
                        break;

                    case AppServerParameterDataType.LongChar:
                        p.AddLongChar(i, param.asString, pm);
                        break;

                    case AppServerParameterDataType.Integer:
                        p.AddInteger(i, param.asInt, pm);
                        break;

                    case AppServerParameterDataType.Decimal:
                        p.AddDecimal(i, param.asDecimal, pm);
                        break;

                    case AppServerParameterDataType.Logical:
                        p.AddLogical(i, param.asBoolean, pm);
                        break;

                    case AppServerParameterDataType.Date:
                        p.AddDate(i, param.asDateTime, pm);
                        break;

                    case AppServerParameterDataType.DateTime:
                        p.AddDatetime(i, param.asDateTime, pm);
                        break;

                    case AppServerParameterDataType.DataTable:

                        // For a null table the metadata has an empty name and zero fields, and
                        // AddTableHandle then receives null.
                        meta = new TempTableMetaData((param.asDataTable == null ? "" : param.asDataTable.TableName), "", (param.asDataTable == null ? 0 : param.asDataTable.Columns.Count), false, 0, "", "", "");

                        if (param.asDataTable != null)
                        {
                            for (int j = 0; j < param.asDataTable.Columns.Count; j++)
                            {
                                // Columns are matched by CLR short type name, so a System.Int32
                                // column becomes field j+1 (1-based) with PRO_INTEGER and index j.
                                // A column of another type, such as Double, gets no
                                // SetFieldMetaData call.
                                string columnType = param.asDataTable.Columns[j].DataType.Name,
                                    columnName = param.asDataTable.Columns[j].ColumnName;

                                switch (columnType)
                                {
                                    case "Boolean": 
                                        meta.SetFieldMetaData(j + 1, columnName, 0, PRO_LOGICAL, j, 0); 
                                        break;                                        
                                    case "Int32": 
                                        meta.SetFieldMetaData(j + 1, columnName, 0, PRO_INTEGER, j, 0); 
                                        break;                                        
                                    case "Int64": 
                                        meta.SetFieldMetaData(j + 1, columnName, 0, PRO_INT64, j, 0);
                                        break;
                                    case "String": 
                                        meta.SetFieldMetaData(j + 1, columnName, 0, PRO_CHARACTER, j, 0); 
                                        break;                                         
                                    case "DateTime": 
                                        meta.SetFieldMetaData(j + 1, columnName, 0, PRO_DATETIME, j, 0); 
                                        break;
                                    case "Date": 
                                        meta.SetFieldMetaData(j + 1, columnName, 0, PRO_DATE, j, 0); 
                                        break;
                                    case "Decimal": 
                                        meta.SetFieldMetaData(j + 1, columnName, 0, PRO_DECIMAL, j, 0); 
                                        break;
                                }
                            }
                        }

                        p.AddTableHandle(i, param.asDataTable, pm, meta);
                        break;                    
                }
            }

            try
            {
                this._openAppObject.RunProc(program, p);

                i = 0;
                while (parameters != null && i < parameters.count)
                {
                    param = parameters[i];
                    
                    // Output and InputOutput parameters receive the returned value as an untyped
                    // object; the asX accessors read it afterwards, so an Integer output can be
                    // read through asInt.
                    if(param.paramType != AppServerParameterType.Input)
                        param.paramValue = p.GetOutputParameter(i);

                    i++;
                }


                return true;
            }
            catch(Exception e)
            {
                // The stack trace is appended here, whereas connect stores only e.Message.
                this._message = e.Message + e.StackTrace;
            }

            return false;
        }


        public AppServer()
        {
            // The fields are still null at this point, so the Connection starts with null URL,
            // user and password; connect assigns them before opening.
            this._connection = new Connection(this._appServerURL, this._userName, this._password, (string)null);
        }
    }
}
