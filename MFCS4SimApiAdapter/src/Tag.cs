/*
 * Base tag holding a name and its ITagIO; subclasses convert a possibly null ProcessData sample
 * into a value, and UpdateTime always reports the current UTC time.
 */
using System;

namespace MFCS4SimApi.Adapter
{
  public abstract class Tag : Base.ITag
  {
    public Tag(string name, Base.ITagIO tagIO)
    {
      Name = name;
      TagIO = tagIO;
    }

    public string Name { get; }

    public Base.ITagIO TagIO { get; }

    public abstract object GetValueFrom(API.ProcessData processData);

    #region ITag Members
    public DateTime UpdateTime => DateTime.UtcNow;
    #endregion
  }
}
