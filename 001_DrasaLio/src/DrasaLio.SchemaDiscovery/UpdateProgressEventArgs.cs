using System;

namespace DrasaLio.SchemaDiscovery
{
    public class UpdateProgressEventArgs : EventArgs
    {
        public string ItemType { get; set; }
        public string ItemName { get; set; }
        public bool CancelProcess { get; set; }

        public UpdateProgressEventArgs(string itemType, string itemName)
        {
            ItemType = itemType;
            ItemName = itemName;
            CancelProcess = false;
        }
    }
}
