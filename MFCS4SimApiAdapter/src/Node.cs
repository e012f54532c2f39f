using System;
using System.Collections.Generic;

namespace MFCS4SimApi.Adapter
{
  /// <summary>
  /// Defines an node (named collection of tags) in the data access
  /// hierarchy of an SimApi.Adapter.
  /// </summary>
  public class Node : Base.INode
  {
    /// <summary>
    /// Gets the name of the node.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Protected setter lets subclasses replace the whole list.
    /// </summary>
    public IList<Base.INode> Nodes { get; protected set; } = new List<Base.INode>();

    public IList<Base.ITag> Tags { get; protected set; } = new List<Base.ITag>();

    public Node(string name)
    {
      Name = name;
    }

    /// <summary>
    /// The default has no batches and returns a fresh empty list each call.
    /// </summary>
    public virtual IList<Base.BatchInfo> GetActiveBatches(DateTime beginTime, DateTime endTime)
    {
      return new List<Base.BatchInfo>();
    }

    /// <summary>
    /// The default ignores both arguments and always returns BatchInfo.Empty.
    /// </summary>
    public virtual Base.BatchInfo GetBatchInfo(string batchId, DateTime hint)
    {
      return Base.BatchInfo.Empty;
    }
  }
}
