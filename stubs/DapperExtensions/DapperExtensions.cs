// Stand-in for DapperExtensions, which no registry serves: only the Delete<T> that the DAL calls,
// with DapperExtensions' default mapping (table = class name, key = property Id).
using System.Data;
using Dapper;

namespace DapperExtensions
{
    public static class DapperExtensions
    {
        public static bool Delete<T>(this IDbConnection connection, T entity) where T : class
        {
            return connection.Execute("DELETE FROM [" + typeof(T).Name + "] WHERE [Id] = @Id", new { Id = typeof(T).GetProperty("Id").GetValue(entity) }) > 0;
        }
    }
}
