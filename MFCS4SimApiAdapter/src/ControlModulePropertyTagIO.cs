/*
 * Serves tag reads by asking the API for process data and routing each sample to tags by
 * MappingShortId; batch, discrete and write operations throw NotSupportedException. Both read
 * paths request the tags' distinct properties, then MapData builds one value per tag, in tag
 * order, which is stored at each tag's paired column.
 */
using MFCS4SimApi.Adapter.API;
using MFCS4SimApi.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MFCS4SimApi.Adapter
{
  public class ControlModulePropertyTagIO : ITagIO
  {
    public ControlModulePropertyTagIO(IApi api)
    {
      Api = api;
    }

    public void ReadBatchData(IList<KeyValuePair<ITag, int>> tags, object[] data, string batchId, DateTime hint, ILogger logger)
    {
      throw new NotSupportedException();
    }

    public void ReadCurrentData(IList<KeyValuePair<ITag, int>> tags, object[] data, ILogger logger)
    {
      if (tags == null)
        throw new ArgumentNullException("tags");

      if (data == null)
        throw new ArgumentNullException("data");

      var controlModulePropertyTags = GetControlModulePropertyTags(tags);
      // ControlModuleProperty does not override Equals, so Distinct compares instances by
      // reference.
      var controlModuleProperties = controlModulePropertyTags.Select(t => t.ControlModuleProperty).Distinct().ToList();
      // Requests one observation at the current time with a zero interval; ToDictionary throws if
      // the response repeats an Id.
      var processData = Api.ProcessData(DateTime.UtcNow, TimeSpan.Zero, 1, controlModuleProperties).ToDictionary(x => x.Id);
      var values = MapData(processData, controlModulePropertyTags);
      // values[j] belongs to tags[j] because MapData keeps the tag order; tags[j].Value is the
      // column index in data.
      for (int j = 0; j < tags.Count; j++)
        data[tags[j].Value] = values[j];
    }

    public void ReadDiscreteData(IList<KeyValuePair<ITag, int>> tags, object[][] data, string batchId, DateTime hint, ILogger logger)
    {
      throw new NotSupportedException();
    }

    public void ReadHistoricalData(IList<KeyValuePair<ITag, int>> tags, object[][] data, DateTime begin, TimeSpan interval, ILogger logger)
    {
      if (tags == null)
        throw new ArgumentNullException("tags");
      
      if (data == null)
        throw new ArgumentNullException("data");

      var controlModulePropertyTags = GetControlModulePropertyTags(tags);
      var controlModuleProperties = controlModulePropertyTags.Select(t => t.ControlModuleProperty).Distinct().ToList();
      
      // Requests one observation for each row of data.
      var processDatas = Api.ProcessData(begin, interval, data.Length, controlModuleProperties);
      if (!processDatas.Any())
        return;

      // Groups samples by Timestamp, in order of first appearance, and each group becomes one row;
      // for example, two timestamps give two rows of per-tag values.
      var mappedProcessDatas = (from x in processDatas group x by x.Timestamp into g select MapData(g.ToDictionary(x => x.Id), controlModulePropertyTags)).ToArray();
      // Rows beyond the number of returned timestamps keep their earlier contents.
      for (int i = 0; i < data.Length && i < mappedProcessDatas.Length; i++)
        for (int j = 0; j < tags.Count; j++)
          data[i][tags[j].Value] = mappedProcessDatas[i][j];
    }


    public void WriteBatchData(IList<KeyValuePair<ITag, int>> tags, object[] data, string batchId, DateTime hint, ILogger logger)
    {
      throw new NotSupportedException();
    }

    public void WriteHistoricalData(IList<KeyValuePair<ITag, int>> tags, object[][] data, DateTime begin, TimeSpan interval, ILogger logger)
    {
      throw new NotSupportedException();
    }

    private static IList<ControlModulePropertyTag> GetControlModulePropertyTags(IList<KeyValuePair<ITag, int>> tags)
    {
      // Cast throws InvalidCastException if any tag is not a ControlModulePropertyTag.
      return tags.Select(t => t.Key).Cast<ControlModulePropertyTag>().ToList();
    }


    private static object[] MapData(Dictionary<int, ProcessData> processDataMap, IList<ControlModulePropertyTag> controlModulePropertyTags)
    {
      return controlModulePropertyTags.Select(tag =>
      {
        // When a property has no sample, value stays null and GetValueFrom receives null.
        processDataMap.TryGetValue(tag.ControlModuleProperty.MappingShortId, out var value);
        return tag.GetValueFrom(value);
      }).ToArray();
    }

    private IApi Api { get; }
  }
}
