/*
 * Exposes the MessageItem table through a LINQ to SQL context and shares the database file name as
 * a static field.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using CyneRel.DataBase;

namespace CyneRel.DataBase
{
   public class MessageDataContext : DataContext
    {
        public MessageDataContext(string connectString) : base(connectString) { }

        public Table<MessageItem> MessageTable;

        public static string DBName = "MessageData.sdf";
    }

}
