/*
 * Data types that Newtonsoft.Json fills from API responses, each property bound to a camelCase
 * JSON name. Units contain control modules, which contain control module properties. A ProcessData
 * sample's Id is matched against a property's MappingShortId to route values to tags.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MFCS4SimApi.Adapter.API
{
  public class Batch
  {
    [JsonProperty("batchName")]
    public string BatchName { get; set; }

    [JsonProperty("key")]
    public Guid Key { get; set; }

    [JsonProperty("startDate")]
    public DateTime StartDate { get; set; }

    /// <summary>
    /// Nullable, so a batch can have no end date.
    /// </summary>
    [JsonProperty("endDate")]
    public DateTime? EndDate { get; set; }
  }

  public class ProcessData
  {
    [JsonProperty("id")]
    public int Id { get; set; }

    /// <summary>
    /// Nullable, so a sample can report no value.
    /// </summary>
    [JsonProperty("value")]
    public double? Value { get; set; }

    [JsonProperty("timestamp")]
    public DateTime Timestamp { get; set; }

    [JsonProperty("batchName")]
    public string BatchName { get; set; }
  }

  public class ControlModuleProperty
  {
    [JsonProperty("key")]
    public Guid Key { get; set; }

    [JsonProperty("controlModuleKey")]
    public Guid ControlModuleKey { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    /// <summary>
    /// Sent in ProcessData requests and matched against ProcessData.Id in the response.
    /// </summary>
    [JsonProperty("mappingShortId")]
    public int MappingShortId { get; set; }
  }

  public class ControlModule
  {
    [JsonProperty("key")]
    public Guid Key { get; set; }

    [JsonProperty("unitKey")]
    public Guid UnitKey { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    /// <summary>
    /// Starts as an empty list, so a payload without this key leaves the list empty rather than
    /// null.
    /// </summary>
    [JsonProperty("controlModuleProperties")]
    public IList<ControlModuleProperty> ControlModuleProperties { get; set; } = new List<ControlModuleProperty>();
  }

  public class Unit
  {
    [JsonProperty("key")]
    public Guid Key { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("controlModules")]
    public IList<ControlModule> ControlModules { get; set; } = new List<ControlModule>();
  }
}
