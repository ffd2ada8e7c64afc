/*
 * JGroup is both a Json.NET target for a group and a LINQ to SQL row stored through
 * AddessBookDataContext. The four Column properties raise PropertyChanging before each write and
 * PropertyChanged after it, which lets the data context record the old value for change tracking.
 * Mode, MemberCount and CreatedAt are not columns and are not stored. JGroupList and
 * GroupAndFriends are plain envelopes that nest groups and users from one response.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using System.Data.Linq.Mapping;
using Utils;
namespace TalbeVo.Model.JObjectDefine
{
     [Table]
    public class JGroup : ObservableObject
        {
            private int _dbId;
            private string _id;
            private string _name;
            private bool _isSynced;
            /// <summary>
            /// Identity key assigned by the database. AutoSync.OnInsert copies the generated value
            /// back into DbId after an insert.
            /// </summary>
            [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
            public int DbId { get { return _dbId; } set { RaisePropertyChanging("DbId"); _dbId = value; RaisePropertyChanged("DbId"); } }
            [JsonProperty("idstr")]
            [Column]
            public string Id { get { return _id; } set { RaisePropertyChanging("Id"); _id = value; RaisePropertyChanged("Id"); } }
            [JsonProperty("name")]
            [Column]
            public string Name { get { return _name; } set { RaisePropertyChanging("Name"); _name = value; RaisePropertyChanged("Name"); } }
            /// <summary>
            /// Local-only state: stored in the table but excluded from JSON.
            /// </summary>
            [JsonIgnore]
            [Column]
            public bool IsSynced { get { return _isSynced; } set { RaisePropertyChanging("IsSynced"); _isSynced = value; RaisePropertyChanged("IsSynced"); } }
            public string DisplayName { get 
            {
                // Derived from Name by ChineseWordHelper.GetString with 14; it is neither a column
                // nor a JSON field.
                return ChineseWordHelper.GetString(Name, 14);
            } }
            [JsonProperty("mode")]
            public string Mode { get; set; }
            [JsonProperty("member_count")]
            public string MemberCount { get; set; }
            [JsonProperty("created_at")]
            public string CreatedAt { get; set; }
        }

        public class JGroupList
        {
            [JsonProperty("lists")]
            public JGroup[] Groups { get; set; }

            [JsonProperty("total_number")]
            public int Total_number { get; set; }
        }
        public class GroupAndFriends
        {
            [JsonProperty("grouplist")]
            public JGroupList Groups { get; set; }
            [JsonProperty("userlist")]
            public JUserList UserList { get; set; }
        }
}
