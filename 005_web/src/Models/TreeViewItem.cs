using DrasaLio.Security;
using System;
using System.Collections.Generic;

namespace DrasaLio.Web
{
    public class TreeViewItem
    {
        public string Name { get; set; }
        private string _displayName = "";
        public string DisplayName { get { return string.IsNullOrEmpty(_displayName) ? Name : _displayName; } set { _displayName = value; } }
        public int Id { get; set; }
        public int Parent { get; set; }
        public EntityType Type { get; set; }   //may have no meaning if this is just a folder
        public bool Subtable { get; set; }     //true to report on details or many-to-many tables
        public bool Virtual { get; set; }     //true to indicate that this field is dependndent on other fields
        public bool HasChildren { get; set; }
        public string NodeId { get { return (Name.Replace("_", "-") + "_" + Parent.ToString() + "_" + Id.ToString() + "_" + Type.ToString());}}
        public string ParentNodeId { get; set; }
        public List<TreeViewItem> Children { get; set; } = new List<TreeViewItem>();
        public bool Reportable { get; set; } = true;
        public bool Expanded { get; set; }      //optional - the client UI control may override the node expansion state with its default expanding state
        public bool Updated { get; set; }      //if true this node has been updated and client UI needs to refresh it
        public DateTime DateUpdated { get; set; } = DateTime.MinValue;
        public string Version { get; set; }
    }
}
