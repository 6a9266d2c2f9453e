using DrasaLio.DataDictionary;

namespace DrasaLio.ReportEngine
{
	public class CustomJoin : ICustomJoin
	{
		private JoinTypes? _joinType;
		private FilterUnfavoredTableLocation? _howToFilterUnfavoredTable;

		public Join Join { get; private set; }

		public JoinTypes JoinType
		{
			get
			{
				if (_joinType == null)
				{
					_joinType = Join.JoinType;
				}
				return _joinType.Value;
			}
			set { _joinType = value; }
		}

		public FilterUnfavoredTableLocation HowToFilterUnfavoredTable
		{
			get
			{
				if (_howToFilterUnfavoredTable == null)
				{
					_howToFilterUnfavoredTable = Join.HowToFilterUnfavoredTable;
				}
				return _howToFilterUnfavoredTable.Value;
			}
			set { _howToFilterUnfavoredTable = value; }
		}

		public bool NestJoin { get; set; }

		public CustomJoin(Join join)
		{
			Join = join;
		}
	}
}
