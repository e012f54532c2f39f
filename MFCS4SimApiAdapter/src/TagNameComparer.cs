/*
 * Singleton comparer that orders tags by Name using culture-invariant string comparison; a null
 * tag throws NullReferenceException.
 */
using MFCS4SimApi.Base;
using System;
using System.Collections.Generic;

namespace MFCS4SimApi.Adapter
{
  internal sealed class TagNameComparer : IComparer<MFCS4SimApi.Base.ITag>
  {
    public static TagNameComparer Instance { get; } = new TagNameComparer();

    public int Compare(MFCS4SimApi.Base.ITag lhs, MFCS4SimApi.Base.ITag rhs)
    {
      return string.Compare(lhs.Name, rhs.Name, StringComparison.InvariantCulture);
    }
  }
}
