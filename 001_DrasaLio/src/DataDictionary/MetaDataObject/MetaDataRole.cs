namespace DrasaLio.DataDictionary
{
    public class MetaDataRole : MetaDataObject, IMetaDataRole
    {
        public bool Internal { get; set; }

        public MetaDataRole() { }

        public MetaDataRole(string name) : base(name)
        {
        }
    }
}
