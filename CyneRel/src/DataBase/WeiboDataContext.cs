/*
 * Exposes the QueueItem table through a LINQ to SQL context and shares the database file name as a
 * static field.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using CyneRel.DataBase;

namespace CyneRel.DataBase
{
    public class WeiboDataContext : DataContext
    {
        public WeiboDataContext(string connectString) : base(connectString) { }

        public Table<QueueItem> QueueReqTable;

        public static string DBName = "SendQueue.sdf";
    }

}
