using DrasaLio.DataDictionary;

namespace DrasaLio.Web
{
	/// <summary>
	/// A data group as listed for choosing the data group of a report
	/// </summary>
	public class DataGroupModel
	{
		public DataGroupModel()
		{
		}

		public DataGroupModel(IDataGroup dataGroup)
		{
			ID = dataGroup.ID;
			Name = dataGroup.Name;
			DisplayCaption = dataGroup.DisplayCaption;
		}

		public Guid ID { get; set; }
		public string Name { get; set; }
		public string DisplayCaption { get; set; }
	}
}
