/*
 * Turns enum values into display names: the member's Description if it has one, otherwise its
 * name, otherwise the raw value as text.
 */
using System;
using System.ComponentModel;
using System.Data;

namespace com.alrato.zalrilor.FrameWork
{
    /// <summary>
    /// 枚举中文名，由成员上的 [Description] 给出
    /// </summary>
    public class EnumHelper
    {
        public static string GetEnumCNNameFromEnum(Type enumType, object value)
        {
            // A value with no member, such as 9 for EnumSMSTradeType, yields a null name and comes
            // back as "9"; when members share a value, which name GetName picks is not fixed.
            string name = Enum.GetName(enumType, Enum.ToObject(enumType, value));
            if (name == null)
                return Convert.ToString(value);
            DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(enumType.GetField(name), typeof(DescriptionAttribute));
            return attribute == null ? name : attribute.Description;
        }

        /// <summary>
        /// 加入 newColumn 列，值为 column 列的中文名
        /// </summary>
        public static void SetEnumCNNameInTable(ref DataTable table, Type enumType, string column, string newColumn)
        {
            // Add throws if newColumn already exists; rows whose source cell is DBNull leave the
            // new column null.
            table.Columns.Add(newColumn, typeof(string));
            foreach (DataRow row in table.Rows)
            {
                if (!(row[column] is DBNull))
                    row[newColumn] = GetEnumCNNameFromEnum(enumType, Convert.ToInt64(row[column]));
            }
        }
    }
}
