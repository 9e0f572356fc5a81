/*
 * Maps plain objects to SQLite rows by reflection: the class name is the table, readable and
 * writable non-indexed properties are the columns, and an args object's properties become @-named
 * parameters. Every command goes through Run, which opens and closes the connection around it
 * unless BeginTransaction opened it first; then all commands share that transaction until Commit
 * or Rollback closes the connection. ToDb converts values going in and FromDb converts values
 * coming out.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;

namespace com.alrato.zalrilor.FrameWork
{
    /// <summary>
    /// SQLite 数据访问；连接串取自 appSettings 的 ConnectionString。
    /// 未开启事务时每次操作自行打开并关闭连接。
    /// </summary>
    public class DataAccess
    {
        /// <summary>
        /// Built from appSettings when the instance is created; it is opened only by
        /// BeginTransaction, or per command by Run.
        /// </summary>
        private readonly SqliteConnection _connection = new SqliteConnection(ConfigurationManager.AppSettings["ConnectionString"]);
        /// <summary>
        /// Non-null only between BeginTransaction and Commit or Rollback; Run checks it to decide
        /// whether to open and close the connection itself.
        /// </summary>
        private SqliteTransaction _transaction;

        public void BeginTransaction()
        {
            _connection.Open();
            _transaction = _connection.BeginTransaction(true);
        }

        public void Commit()
        {
            if (_transaction != null)
                _transaction.Commit();
            // Closes even without a transaction, so later commands use their own connections
            // again.
            Close();
        }

        public void Rollback()
        {
            if (_transaction != null)
                _transaction.Rollback();
            Close();
        }

        private void Close()
        {
            _transaction = null;
            _connection.Close();
        }

        #region 供 QueryFacade 使用

        /// <summary>
        /// 执行语句；args 的属性名即 @参数名
        /// </summary>
        internal int Execute(string sql, object args = null)
        {
            return Run(sql, args, cmd => cmd.ExecuteNonQuery());
        }

        internal object Scalar(string sql, object args = null)
        {
            return Run(sql, args, cmd => cmd.ExecuteScalar());
        }

        /// <summary>
        /// The reader is drained inside the callback because Run closes the connection as soon as
        /// the callback returns.
        /// </summary>
        internal DataTable Query(string sql, object args = null)
        {
            return Run(sql, args, cmd =>
            {
                DataTable table = new DataTable();
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            });
        }

        internal DataSet QuerySet(string sql, object args = null)
        {
            DataSet set = new DataSet();
            set.Tables.Add(Query(sql, args));
            return set;
        }

        /// <summary>
        /// Properties with no matching column or a DBNull value keep what new T() gave them, and ID
        /// is read too; a Status column holding 1 sets an EnumCommonStatus property to Delete.
        /// </summary>
        internal List<T> List<T>(string sql, object args = null) where T : new()
        {
            DataTable table = Query(sql, args);
            List<T> list = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                T item = new T();
                foreach (PropertyInfo property in Columns(typeof(T), true))
                {
                    if (table.Columns.Contains(property.Name) && !(row[property.Name] is DBNull))
                        property.SetValue(item, FromDb(row[property.Name], property.PropertyType), null);
                }
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Returns null when the query returns no rows.
        /// </summary>
        internal T Model<T>(string sql, object args = null) where T : class, new()
        {
            return List<T>(sql, args).FirstOrDefault();
        }

        /// <summary>
        /// 分页查询：condition 为调用方给出的 WHERE 条件，rows 为分页前的总行数，pageIndex 从 1 起
        /// </summary>
        internal DataSet Page(string table, int pageIndex, int pageSize, string orderColumn, string orderType, string condition, out int rows)
        {
            string where = string.IsNullOrEmpty(condition) ? "1=1" : condition;
            rows = Convert.ToInt32(Scalar(string.Format("SELECT COUNT(*) FROM \"{0}\" WHERE {1}", table, where)));
            // Only size and skip are bound; table, condition and ordering go into the SQL text as
            // given. pageIndex 3 with pageSize 20 gives OFFSET 40, rows 41 to 60, while rows
            // counts all matches.
            return QuerySet(string.Format("SELECT * FROM \"{0}\" WHERE {1} ORDER BY {2} {3} LIMIT @Size OFFSET @Skip", table, where, orderColumn, orderType),
                new { Size = pageSize, Skip = (pageIndex - 1) * pageSize });
        }

        /// <summary>
        /// 插入实体（表名为类名，列名为属性名），回写 ID 并返回
        /// </summary>
        internal int Insert(object entity)
        {
            List<PropertyInfo> columns = Columns(entity.GetType(), false);
            // ID is left out so SQLite assigns it, and last_insert_rowid() in the same command on
            // the same connection returns that key, which is then written back to the entity's ID.
            string sql = string.Format("INSERT INTO \"{0}\" ({1}) VALUES ({2}); SELECT last_insert_rowid();", entity.GetType().Name,
                string.Join(",", columns.Select(p => "\"" + p.Name + "\"")), string.Join(",", columns.Select(p => "@" + p.Name)));
            int id = Convert.ToInt32(Run(sql, entity, cmd => cmd.ExecuteScalar()));
            entity.GetType().GetProperty("ID").SetValue(entity, id, null);
            return id;
        }

        /// <summary>
        /// 按 ID 更新实体的指定列，未指定时更新全部列
        /// </summary>
        internal bool Update(object entity, params string[] names)
        {
            // ID never enters SET; with no names every other column is written, names matching no
            // property are dropped, and Update(e, "Status") gives SET "Status"=@Status WHERE
            // ID=@ID.
            IEnumerable<PropertyInfo> columns = Columns(entity.GetType(), false).Where(p => names.Length == 0 || names.Contains(p.Name));
            string sql = string.Format("UPDATE \"{0}\" SET {1} WHERE ID=@ID", entity.GetType().Name,
                string.Join(",", columns.Select(p => "\"" + p.Name + "\"=@" + p.Name)));
            // True when at least one row had that ID.
            return Execute(sql, entity) > 0;
        }

        private T Run<T>(string sql, object args, Func<SqliteCommand, T> work)
        {
            if (_transaction == null)
                _connection.Open();
            try
            {
                using (SqliteCommand cmd = _connection.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.Transaction = _transaction;
                    if (args != null)
                    {
                        foreach (PropertyInfo property in args.GetType().GetProperties())
                        {
                            // Each non-indexed public property becomes @Name, so new { Size = 20 }
                            // binds @Size.
                            if (property.GetIndexParameters().Length == 0)
                                cmd.Parameters.AddWithValue("@" + property.Name, ToDb(property.GetValue(args, null)));
                        }
                    }
                    return work(cmd);
                }
            }
            finally
            {
                // Runs even when work throws, so outside a transaction the connection is closed
                // either way.
                if (_transaction == null)
                    _connection.Close();
            }
        }

        private static List<PropertyInfo> Columns(Type type, bool withId)
        {
            // withId is true only for reading, so ID is filled on reads but never inserted or set.
            return type.GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && (withId || p.Name != "ID")).ToList();
        }

        /// <summary>
        /// null becomes DBNull, an enum its integer (EnumSendStatus.发送成功 gives 2), a DateTime
        /// invariant text with milliseconds, and a decimal a double.
        /// </summary>
        private static object ToDb(object value)
        {
            if (value == null)
                return DBNull.Value;
            if (value is Enum)
                return Convert.ToInt64(value);
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (value is decimal)
                return Convert.ToDouble(value);
            return value;
        }

        private static object FromDb(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
                return Enum.ToObject(type, Convert.ToInt64(value));
            if (type == typeof(DateTime) && value is string)
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            // Handles SQLite's Int64 and double results, e.g. Int64 to int or double to decimal;
            // an out-of-range value, such as 300 for a byte, throws OverflowException.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
