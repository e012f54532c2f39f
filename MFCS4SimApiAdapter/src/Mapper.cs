using System;
using System.Linq;
using MFCS4SimApi.Base;
using MFCS4SimApi.Adapter.API;

namespace MFCS4SimApi.Adapter
{
  public class Mapper
  {
    public IApi Api { get; set; }
    public ITagIO TagIO { get; set; }
    
    public INode CreateBatchNode(string mfcsServerTimeZoneId = "")
    {
      return new BatchNode(Api, mfcsServerTimeZoneId);
    }

    public INode MapTo(Unit unit)
    {
      if (unit == null)
        throw new ArgumentNullException("unit");

      var tags = (from c in unit.ControlModules
                  from prop in c.ControlModuleProperties
                  select MapTo(prop, c)).ToList();

      if (tags.Count > 0)
      {
        // create a BatchIdentifierTag by basing it on the existing control module output tag,
        // this to assure that it has the same range as other tags (which is useful if 
        // inside a data integration block the ranges are kept
        var firstControlModule = unit.ControlModules.First(c => c.ControlModuleProperties.Any()) ??
          throw new ArgumentNullException(
            "firstControlModule",
            "Found no suitable base tag for BatchID tag");
        var firstControlModuleProperty = firstControlModule.ControlModuleProperties.First() ??
          throw new ArgumentNullException(
            "firstControlModuleProperty",
            "Found no suitable base tag for BatchID tag");
        var batchIdTag = new BatchIdentifierTag(firstControlModuleProperty, TagIO);
        tags.Insert(0, batchIdTag);
      }

      return new UnitNode(unit.Name, tags);
    }

    public ITag MapTo(ControlModuleProperty controlModuleProperty, ControlModule controlModule)
    {
      if (controlModuleProperty == null)
        throw new ArgumentNullException("controlModuleProperty");

      if (controlModule == null)
        throw new ArgumentNullException("controlModule");

      return new ControlModulePropertyTag(controlModuleProperty, controlModule, TagIO);
    }
  }
}
