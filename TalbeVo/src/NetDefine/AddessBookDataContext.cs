/*
 * LINQ to SQL context for the local address-book database, exposing JGroup and JUser rows as
 * GroupItems and GroupUsers. DBName holds the database file name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Data.Linq;
using TalbeVo.Model.JObjectDefine;

namespace NetDefine
{
    public class AddessBookDataContext : DataContext
    {
        public static string DBName = "AddressBook2.sdf";

        // Pass the connection string to the base class.
        public AddessBookDataContext(string connectString)
            : base(connectString)
        {

        }
        public Table<JGroup> GroupItems;
        public Table<JUser> GroupUsers;
    }
}
