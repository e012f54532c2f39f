/*
 * A node for one unit, whose tag list replaces the empty default list.
 */
using System.Collections.Generic;

namespace MFCS4SimApi.Adapter
{
  public class UnitNode : Node
  {
    public UnitNode(string name, IList<Base.ITag> tags)
      : base(name)
    {
      Tags = tags;
    }
  }
}
