using DrasaLio.Collections;

namespace DrasaLio.ReportEngine
{
  public interface ITemplateCollection : IKeyedCollection<ITemplate>
  {
    ITemplate CopyTemplate(ITemplate template, string name);
    void SaveTemplate(ITemplate template);
  }
}
