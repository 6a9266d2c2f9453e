using DD = DrasaLio.DataDictionary;

namespace DrasaLio.SQLServices
{
    public class EffectiveJoin
    {
        public DD.Table ParentTable { get; set; }
        public DD.Table ChildTable { get; set; }
        public DD.JoinTypes JoinType { get; set; }
        public DD.FilterUnfavoredTableLocation HowToFilterUnfavoredTable { get; set; }
        public DD.Join Join { get; set; }

        public  DD.Table FavoredTable
        {
            get
            {
                return JoinType == DD.JoinTypes.FavorParent ? ParentTable : ChildTable;
            }
        }

        public bool NestJoin { get; set; }
    }
}
