/*
 * Converts between objects and JSON with LitJson, and writes a DataTable as a named JSON array of
 * row objects.
 */
using System;
using System.Data;
using LitJson;

namespace com.alrato.zalrilor.FrameWork
{
    /// <summary>
    /// JSON 转换
    /// </summary>
    public class JsonHelper
    {
        public static string ToJsonString(object obj)
        {
            return JsonMapper.ToJson(obj);
        }

        /// <summary>
        /// 转换为与 target 同类型的对象
        /// </summary>
        public static object FromJsonString(object target, string json)
        {
            // target supplies only its type; a new object is returned and target is left
            // unchanged.
            return JsonMapper.ToObject(json, target.GetType());
        }

        public static T JsonToObject<T>(string json)
        {
            return JsonMapper.ToObject<T>(json);
        }

        /// <summary>
        /// 输出 {"name":[{列:值,…},…]}
        /// </summary>
        public static string DataTableToJson(string name, DataTable table)
        {
            // A table named list with one row where ID is 1 and Name is a gives
            // {"list":[{"ID":1,"Name":"a"}]}; an empty table gives {"list":[]}.
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName(name);
            writer.WriteArrayStart();
            foreach (DataRow row in table.Rows)
            {
                writer.WriteObjectStart();
                foreach (DataColumn column in table.Columns)
                {
                    writer.WritePropertyName(column.ColumnName);
                    object value = row[column];
                    // Integers are widened to long and floating values converted to decimal, where
                    // NaN or infinity throws OverflowException; anything else, such as DateTime or
                    // bool, is written as Convert.ToString text, so a bool becomes "True".
                    if (value is DBNull)
                        writer.Write((string)null);
                    else if (value is long || value is int || value is short || value is byte)
                        writer.Write(Convert.ToInt64(value));
                    else if (value is double || value is float || value is decimal)
                        writer.Write(Convert.ToDecimal(value));
                    else
                        writer.Write(Convert.ToString(value));
                }
                writer.WriteObjectEnd();
            }
            writer.WriteArrayEnd();
            writer.WriteObjectEnd();
            return writer.ToString();
        }
    }
}
