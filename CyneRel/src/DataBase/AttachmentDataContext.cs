using System.Data.Linq;
using System.Data.Linq.Mapping;
using CyneRel.DataBase;

namespace CyneRel.DataBase
{
    /// <summary>
    /// Local database holding message attachments as MsgDBItem rows.
    /// </summary>
    public class AttachmentDataContext : DataContext
    {
        public AttachmentDataContext(string connectString) : base(connectString) { }

        public Table<MsgDBItem> AttachTable;

        public static string DBName = "Attachment.sdf";
    }

}
