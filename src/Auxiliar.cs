/*
 * Builds an empty DataTable whose columns mirror the public properties of an object's runtime
 * type, with nullable types unwrapped, so an int? property becomes an Int32 column.
 */
using System;
using System.Reflection;
using System.Data;

namespace AppServerLibrary
{
    public static class Auxiliar
    {
        public static DataTable getDataTableFromObject(object obj)
        {
            DataTable t = new DataTable();
            System.Reflection.PropertyInfo[] props = obj.GetType().GetProperties();

            foreach (System.Reflection.PropertyInfo p in props)
            {
                t.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
            }

            return t;
        }
    }
}
