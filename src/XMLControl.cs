/*
 * Converts objects, lists of objects and DataTables to a custom XML layout and back. A table root
 * holds a structure element, which lists each column's name and type, and a records element with
 * one record per row, each containing named column elements. The conversion methods rebuild the
 * shared _xmlDoc, so one instance handles one conversion at a time. objectToXML and fillObject
 * share a compact text form: ddMMyyyy dates, decimals with two implied places, and 1/0 booleans.
 * dataTableToXML and XMLToDataTable use dateFormat and point-separated decimals instead. A failure
 * on a single value is stored in message or ignored, and the conversion continues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Data;

namespace AppServerLibrary
{
    public class XMLControl
    {
        private XmlDocument _xmlDoc;

        private XmlNode _rootNode;
        private string _message;
        /// <summary>
        /// Only dataTableToXML uses this, for DateTime cells. XMLToDataTable does not consult it,
        /// and objectToXML and fillObject use their fixed day-month-year form.
        /// </summary>
        private string _dateFormat = "dd/MM/yyyy HH:mm:ss";

        public string dateFormat { get { return _dateFormat; } set { _dateFormat = value; } }
        
        private void createXMLFromString(string xml)
        {
            this._xmlDoc = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities referenced by
            // the text.
            this._xmlDoc.XmlResolver = null;
            this._xmlDoc.LoadXml(xml);
        }
        private void createXML()
        {
            //Cria o documento e adiciona a declaração de codificação
            this._xmlDoc = new XmlDocument();
            this._xmlDoc.AppendChild(this._xmlDoc.CreateXmlDeclaration("1.0", "ISO-8859-1", null));

            //Cria o noh raiz
            this._rootNode = this._xmlDoc.CreateElement("table");
            this._xmlDoc.AppendChild(this._rootNode);
        }
        private void saveXML(string fileName)
        {
            this._xmlDoc.Save(fileName);
        }

        //Funções que criam elementos e atributos XML
        private XmlAttribute createAttribute(XmlNode node, string name, object value)
        {
            XmlAttribute a = this._xmlDoc.CreateAttribute(name);
            a.Value = (value == null ? "" : value.ToString());
            node.Attributes.Append(a);

            return a;
        }
        /// <summary>
        /// A null parent means the table root set by the most recent createXML call.
        /// </summary>
        private XmlNode createElement(XmlNode node, string name)
        {
            XmlNode n = this._xmlDoc.CreateElement(name);

            if (node != null)
                node.AppendChild(n);
            else
                this._rootNode.AppendChild(n);

            return n;
        }
        /// <summary>
        /// XmlTextWriter defaults to no indentation, so the result is a single line of XML that
        /// includes the declaration.
        /// </summary>
        private string XMLToString()
        {
            //Transforma o XML em string
            StringWriter sw = new StringWriter();
            XmlTextWriter textWriter = new XmlTextWriter(sw);
            this._xmlDoc.WriteTo(textWriter);

            return sw.ToString();
        }

        public void getStructFromXML()
        { 
            
        }

        /// <summary>
        /// Accepts either a single object or a List&lt;T&gt;; both become a list, so one record is
        /// written per element. Returns "" and sets message when the element type of an empty list
        /// cannot be found in this assembly.
        /// </summary>
        public string objectToXML(object obj)
        {
            //Cria o XML
            this.createXML();

            //Adiciona o noh de definicoes da estrutura
            XmlNode structureNode = this.createElement(null, "structure");

            //Recupera todas as propriedades do objeto e adiciona-o ao XML
            Type objType = obj.GetType();
            System.Collections.IList list = null;

            // Detection is by type name, so a List<T> matches, but any other IList is treated as a
            // single object.
            if (objType.ToString().StartsWith("System.Collections.Generic.List"))
            {
                list = (System.Collections.IList)obj;
            }

            if (list != null)
            {
                // A non-empty list takes its column set from the runtime type of its first
                // element.
                if (list.Count > 0)
                    objType = list[0].GetType();
                else
                {
                    // For an empty list, the element type name is cut from between the brackets of
                    // the list type's name; for example
                    // "System.Collections.Generic.List`1[Shop.Item]" gives "Shop.Item". That name
                    // is then searched for among this assembly's types only.
                    string typeName = objType.ToString();
                    int pos1 = typeName.IndexOf('[');
                    int pos2 = typeName.IndexOf(']');

                    typeName = typeName.Substring(pos1 + 1, pos2 - pos1 - 1);

                    Type realType = null;

                    foreach (Type type in this.GetType().Assembly.GetTypes())
                    {
                        if (type.ToString() == typeName)
                        {
                            realType = type;
                            break;
                        }
                    }

                    // Stays null when no type in this assembly matches, as with List<string>,
                    // which leads to the empty result below.
                    objType = realType;
                }
            }
            else
            {
                list = new List<object>();
                list.Add(obj);
            }


            if (objType == null)
            {
                this._message = "Não foi possivel encontrar o tipo espeficicado!";
                return "";
            }
            else
            {
                foreach (System.Reflection.PropertyInfo prop in objType.GetProperties())
                {
                    // List-typed properties are skipped both here and in the records, so nested
                    // collections are left out of the XML.
                    if (prop.PropertyType.ToString().StartsWith("System.Collections.Generic.List"))
                        continue;

                    XmlNode n = this.createElement(structureNode, "column");
                    this.createAttribute(n, "name", prop.Name);

                    //Gerenciamento dos dados
                    string columnType = "Character";
                    // Types not listed, such as Int64 or Single, are declared as Character, yet
                    // the records below still write their values.
                    switch (prop.PropertyType.ToString())
                    {
                        case "System.String": columnType = "Character"; break;
                        case "System.Decimal": columnType = "Decimal"; break;
                        case "System.Int32": columnType = "Integer"; break;
                        case "System.Boolean": columnType = "Boolean"; break;
                        case "System.DateTime": columnType = "DateTime"; break;
                    }
                    this.createAttribute(n, "type", columnType);
                }

                //Adiciona o noh que contera os registros
                XmlNode recordsNode = this.createElement(null, "records");
                // Each element is read through its own runtime type, so with mixed element types a
                // record can have columns the structure lacks.
                foreach (object currentObj in list)
                {

                    //Adiciona o noh registro
                    XmlNode recordNode = this.createElement(recordsNode, "record");

                    //Percorre todas as propriedades do objeto e acrescenta um node para cada
                    foreach (System.Reflection.PropertyInfo prop in currentObj.GetType().GetProperties())
                    {
                        if (prop.PropertyType.ToString().StartsWith("System.Collections.Generic.List"))
                            continue;

                        XmlNode n = this.createElement(recordNode, "column");
                        this.createAttribute(n, "name", prop.Name);

                        try
                        {
                            switch (prop.PropertyType.ToString())
                            {
                                case "System.DateTime":
                                    // A date becomes two-digit day, two-digit month and four-digit
                                    // year with no separators, which fillObject splits at fixed
                                    // offsets; the time of day is dropped.
                                    n.InnerText = ((System.DateTime)prop.GetValue(currentObj, null)).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).Replace("/", "");
                                    break;
                                case "System.Decimal":
                                    // This keeps exactly two implied decimals with no separators.
                                    // For example, 1234.5 becomes "1,234.50" and then "123450".
                                    // Values below 1 keep a leading zero: 0.5 becomes "050".
                                    n.InnerText = ((decimal)prop.GetValue(currentObj, null)).ToString("0,0.00", System.Globalization.CultureInfo.InvariantCulture).Replace(",", "").Replace(".", "");
                                    break;
                                case "System.Single":
                                    // Single uses the same two-implied-decimal form as Decimal.
                                    n.InnerText = ((float)prop.GetValue(currentObj, null)).ToString("0,0.00", System.Globalization.CultureInfo.InvariantCulture).Replace(",", "").Replace(".", "");
                                    break;
                                case "System.Boolean":
                                    // fillObject reads only "1" as true.
                                    n.InnerText = ((bool)prop.GetValue(currentObj, null) ? "1" : "0");
                                    break;
                                default:
                                    // A null property value throws here; the catch records the
                                    // message and the column is left with empty text.
                                    n.InnerText = prop.GetValue(currentObj, null).ToString();
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            // Only the latest failure stays in message, and the record still keeps
                            // the column element.
                            _message = e.Message;
                        }

                    }
                }

                return this.XMLToString();
            }
        }

        /// <summary>
        /// Follows the same layout as objectToXML for a DataTable, but dates use dateFormat and
        /// decimals keep a point separator.
        /// </summary>
        public string dataTableToXML(System.Data.DataTable table)
        {
            this.createXML();

            //Adiciona o noh de definicoes da estrutura
            XmlNode structureNode = this.createElement(null, "structure");

            //Percorre o Dataset e adiciona as colunas
            foreach (System.Data.DataColumn dc in table.Columns)
            {
                XmlNode n = this.createElement(structureNode, "column");
                this.createAttribute(n, "name", dc.ColumnName);

                //Gerenciamento dos dados
                string columnType = "Character";
                switch (dc.DataType.ToString())
                {
                    case "System.String": columnType = "Character"; break;
                    case "System.Decimal": columnType = "Decimal"; break;
                    case "System.Int32": columnType = "Integer"; break;
                    case "System.Boolean": columnType = "Boolean"; break;
                    case "System.DateTime": columnType = "DateTime"; break;
                }
                this.createAttribute(n, "type", columnType);
            }

            //Percorre o Dataset e adiciona linhas
            XmlNode recordsNode = this.createElement(null, "records");
            foreach (System.Data.DataRow dr in table.Rows)
            {
                //Adiciona o noh que contera as colunas da linha
                XmlNode recordNode = this.createElement(recordsNode, "record");

                //Percorre todas os campos do dataset e acrescenta um node para todos os registros
                foreach (System.Data.DataColumn dc in table.Columns)
                {
                    XmlNode n = this.createElement(recordNode, "column");
                    this.createAttribute(n, "name", dc.ColumnName);

                    try
                    {
                        switch (dc.DataType.ToString())
                        {
                            case "System.DateTime":
                                // A DBNull cell fails this cast and ends up with empty text
                                // through the catch below.
                                n.InnerText = ((System.DateTime)dr[dc]).ToString(dateFormat);
                                break;
                            case "System.Decimal":
                                // The cell's ToString uses the current culture, so a comma
                                // separator, as in "1,5", is turned into "1.5".
                                n.InnerText = dr[dc].ToString().Replace(',', '.');
                                break;
                            case "System.Boolean":
                                // XMLToDataTable reads only "1" as true.
                                n.InnerText = ((bool)dr[dc] ? "1" : "0");
                                break;
                            default:
                                n.InnerText = dr[dc].ToString();
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        _message = e.Message;
                    }
                }
            }

            //Retorna o conteudo do XML em string
            return this.XMLToString();
        }

        /// <summary>
        /// Returns null when there is no structure element, and a table with columns but no rows
        /// when there is no records element.
        /// </summary>
        public DataTable XMLToDataTable(string xml)
        {
            this.createXMLFromString(xml);
            
            DataTable table = new DataTable();

            //Pega estrutura do XML e gera DT
            XmlNodeList nodes = this._xmlDoc.GetElementsByTagName("structure");
            if (nodes.Count == 0)
                return null;
            
            XmlNode structureNode = nodes[0];

            // Every child of structure needs both type and name attributes, or the attribute
            // lookup throws.
            foreach (XmlNode column in structureNode.ChildNodes)
            {                
                string columnType = "System.String";

                // A type not listed is added as string.
                switch (column.Attributes["type"].Value)
                {
                    case "Character": columnType = "System.String"; break;
                    case "Integer": columnType = "System.Int32"; break;
                    case "Decimal": columnType = "System.Decimal"; break;
                    case "Boolean": columnType = "System.Boolean"; break;
                    // Both Date and DateTime map to a DateTime column.
                    case "Date": columnType = "System.DateTime"; break;
                    case "DateTime": columnType = "System.DateTime"; break;
                }

                DataColumn dc = new DataColumn(column.Attributes["name"].Value, System.Type.GetType(columnType));
                table.Columns.Add(dc);
            }


            //Pega data do XML e gera Dataset
            nodes = this._xmlDoc.GetElementsByTagName("records");
            if (nodes.Count == 0)
                return table;

            XmlNode recordsNode = nodes[0];

            // Columns missing from a record stay null in the new row.
            foreach (XmlNode row in recordsNode.ChildNodes)
            {
                DataRow dr = table.NewRow();

                foreach (XmlNode column in row.ChildNodes)
                {
                    // An empty value is a null cell, as dataTableToXML writes one; text stays text,
                    // and a Boolean reads as false below.
                    Type dataType = table.Columns[column.Attributes["name"].Value].DataType;
                    if (column.InnerText == "" && dataType != typeof(string) && dataType != typeof(bool))
                        continue;

                    switch (dataType.ToString())
                    {                            
                        case "System.Boolean": dr[column.Attributes["name"].Value] = (column.InnerText == "1"); continue;
                        // dataTableToXML writes decimals with a point, whatever the culture.
                        case "System.Decimal": dr[column.Attributes["name"].Value] = Decimal.Parse(column.InnerText, System.Globalization.CultureInfo.InvariantCulture); continue;
                    }

                    // The DataRow converts the text to the column's type on assignment, so "7" in
                    // an Integer column becomes 7; text that fails to convert throws, and nothing
                    // in this method catches it.
                    dr[column.Attributes["name"].Value] = column.InnerText;
                }

                table.Rows.Add(dr);
            }

            return table;
        }

        /// <summary>
        /// Fills obj from the records. For a List&lt;T&gt;, pass T as _subtype to get one new
        /// element per record appended to the cleared list. With a null subtype, every record
        /// writes onto obj itself, so the last record's values win. Properties are matched by
        /// column name; unknown names are skipped, and a conversion error leaves that property
        /// unchanged.
        /// </summary>
        public void fillObject(object obj, string xml, Type _subtype)
        {
            if (xml == "")
            {
                this._message = "XML Inválido!";
                return;
            }

            this.createXMLFromString(xml);
            
            Type objType = obj.GetType();
            System.Collections.IList list = null;

            if (objType.ToString().StartsWith("System.Collections.Generic.List"))
            {
                list = (System.Collections.IList)obj;
                // The list is emptied before parsing, even when the XML turns out to have no
                // records.
                list.Clear();
            }

            XmlNodeList nodes = this._xmlDoc.GetElementsByTagName("records");
            if (nodes.Count == 0)
                return;
            
            XmlNode recordsNode = nodes[0];

            foreach (XmlNode recordNode in recordsNode.ChildNodes)
            {
                object currentObj = obj;

                if (_subtype != null)
                {
                    // The true argument lets a non-public parameterless constructor be used.
                    currentObj = Activator.CreateInstance(_subtype, true);
                    list.Add(currentObj);
                }

                objType = currentObj.GetType();

                try
                {
                    foreach (XmlNode columnNode in recordNode.ChildNodes)
                    {
                        System.Reflection.PropertyInfo prop = objType.GetProperty(columnNode.Attributes["name"].Value);
                        if (prop == null)
                            continue;

                        try
                        {
                            // en-US supplies the point decimal separator for parsing the rebuilt
                            // decimal text below.
                            System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo("en-US");

                            switch (prop.PropertyType.ToString())
                            {
                                case "System.String":
                                    prop.SetValue(currentObj, columnNode.InnerText, null);
                                    break;
                                case "System.Int32":
                                    prop.SetValue(currentObj, Convert.ToInt32(columnNode.InnerText), null);
                                    break;
                                case "System.Decimal":
                                    // Reads two implied decimals, for example "123450" becomes
                                    // "000123450", then "0001234.50", then 1234.50. The "000" prefix,
                                    // put after a minus sign, lets short inputs like "5" produce
                                    // "0.05" and "-5" produce "-0.05".
                                    string value = columnNode.InnerText.Insert((columnNode.InnerText.StartsWith("-") ? 1 : 0), "000");
                                    string decim = value.Substring(value.Length - 2, 2);
                                    value = value.Substring(0, value.Length - 2);
                                    value = value + "." + decim;

                                    prop.SetValue(currentObj, Decimal.Parse(value, cultureInfo.NumberFormat), null);
                                    break;
                                case "System.Single":
                                    // Uses the same two-implied-decimal decoding as the Decimal
                                    // case.
                                    value = columnNode.InnerText.Insert((columnNode.InnerText.StartsWith("-") ? 1 : 0), "000");
                                    decim = value.Substring(value.Length - 2, 2);
                                    value = value.Substring(0, value.Length - 2);
                                    value = value + "." + decim;

                                    prop.SetValue(currentObj, Single.Parse(value, cultureInfo.NumberFormat), null);
                                    break;
                                case "System.Boolean":
                                    prop.SetValue(currentObj, (columnNode.InnerText == "1"), null);
                                    break;
                                case "System.DateTime":
                                    string text = columnNode.InnerText;
                                    // Text of any other length, such as a date written with
                                    // dateFormat by dataTableToXML, is ignored and the property
                                    // keeps its value.
                                    if (text != null && text.Length == 8)
                                    {
                                        // Offsets follow objectToXML's layout: day, then month,
                                        // then four-digit year.
                                        int day = Int32.Parse(text.Substring(0, 2));
                                        int month = Int32.Parse(text.Substring(2, 2));
                                        int year = Int32.Parse(text.Substring(4, 4));

                                        // An impossible date such as month 13 throws, and the
                                        // empty catch below swallows it.
                                        DateTime date = new DateTime(year, month, day);

                                        prop.SetValue(currentObj, date, null);
                                    }
                                    break;
                                default:
                                    // An unhandled type such as Int64 receives the raw string,
                                    // which SetValue rejects; that error is swallowed too.
                                    prop.SetValue(currentObj, columnNode.InnerText, null);
                                    break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                { 
                }
            }
        }

        /// <summary>
        /// Parses the text into a separate document and leaves _xmlDoc untouched. Returns null and
        /// sets message when the text is not well-formed.
        /// </summary>
        public XmlDocument ToXmlDocument(string xml)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xml);

                return doc;
            }
            catch (Exception e)
            {
                this._message = e.Message;
            }
            return null;
        }
    }
}
