using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;

namespace DrasaLio.Web
{
    /// <summary>
    /// Provides a simplified model for serializing and deserializing a report's custom join.
    /// </summary>
    public class CustomJoinModel : WrapperBase<ICustomJoin>
    {
        public CustomJoinModel()
        {
        }

        public CustomJoinModel(ICustomJoin underlyingmodel) : base(underlyingmodel)
        {
            this.ID = underlyingmodel.Join.ID;
        }

        /// <summary>
        /// The ID of the join this custom join overrides
        /// </summary>
        public Guid ID { get; set; }

        public JoinTypes JoinType { get; set; }

        public FilterUnfavoredTableLocation HowToFilterUnfavoredTable { get; set; }

        public bool NestJoin { get; set; }
    }
}
