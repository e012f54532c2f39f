/*
 * Singleton comparer that orders nodes by Name using culture-invariant string comparison; a null
 * node throws NullReferenceException.
 */
using MFCS4SimApi.Base;
using System;
using System.Collections.Generic;

namespace MFCS4SimApi.Adapter
{
  internal sealed class NodeNameComparer : IComparer<MFCS4SimApi.Base.INode>
  {
    public static NodeNameComparer Instance { get; } = new NodeNameComparer();

    public int Compare(MFCS4SimApi.Base.INode lhs, MFCS4SimApi.Base.INode rhs)
    {
      return string.Compare(lhs.Name, rhs.Name, StringComparison.InvariantCulture);
    }
  }
}
