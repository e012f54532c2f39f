/*
 * Wraps a REST API behind blocking calls and deserializes JSON lists with Newtonsoft.Json. Batches
 * and Units each send one GET. ProcessData uses CalculateChunks to split the requested
 * observations into chunks, sends all chunks at once, waits for every one and concatenates the
 * results in chunk order. The caller supplies the HttpClient, which MakeHttpClient can build, and
 * this object disposes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace MFCS4SimApi.Adapter.API
{
  public class Client : IApi
  {
    /// <summary>
    /// Caps how many chunk requests ProcessData sends at once; CalculateChunks throws
    /// ArgumentException when it is zero.
    /// </summary>
    public uint MaxConcurrentRequests { get; set; } = 1;
    private readonly HttpClient client;

    /// <summary>
    /// Turns off the WinHttpHandler per-phase timeouts, so only the three-minute HttpClient.Timeout
    /// limits a whole request; relative URIs resolve against baseUri.
    /// </summary>
    public static HttpClient MakeHttpClient(Uri baseUri)
    {
      var handler = new WinHttpHandler
      {
        ReceiveHeadersTimeout = Timeout.InfiniteTimeSpan,
        ReceiveDataTimeout = Timeout.InfiniteTimeSpan,
        SendTimeout = Timeout.InfiniteTimeSpan
      };

      var client = new HttpClient(handler);
      client.BaseAddress = baseUri;
      client.Timeout = TimeSpan.FromMinutes(3.0);
      return client;
    }


    public Client(HttpClient client)
    {
      this.client = client;
    }

    public IList<Batch> Batches(DateTime beginTime, DateTime endTime)
    {
      var requestUri = new Uri($"api/{ApiVersion.Version}/Batches?start={beginTime.ToIsoString()}&end={endTime.ToIsoString()}", UriKind.Relative);
      // Blocks on the async call; EnsureSuccessStatusCode then throws HttpRequestException for any
      // non-success status.
      var response = this.client.GetAsync(requestUri).Result;
      response.EnsureSuccessStatusCode();

      var jsonString = response.Content.ReadAsStringAsync().Result;
      return JsonConvert.DeserializeObject<IList<Batch>>(jsonString);
    }

    public IList<ProcessData> ProcessData(DateTime beginTime, TimeSpan interval, int numObservations, IList<ControlModuleProperty> controlModuleProperties)
    {
      // Example: a 10 s interval, 1000 observations and MaxConcurrentRequests 4 give 3 chunks of
      // 333, starting at beginTime, +3330 s and +6660 s, and the last chunk takes 334.
      var (numChunks, numObsPerChunk) = CalculateChunks(interval, numObservations, MaxConcurrentRequests);
      var tasks = new List<Task<HttpResponseMessage>>();
      for(var i = 0L; i < numChunks; i++)
      {
        var chunkStartIndex = i * numObsPerChunk;
        var chunkStart = beginTime.AddSeconds(chunkStartIndex * interval.TotalSeconds);
        // Every chunk except the last takes numObsPerChunk, and the last takes the remainder, so
        // the counts add up to numObservations.
        var chunkObservations = i < numChunks - 1 ? numObsPerChunk : numObservations - chunkStartIndex;

        var requestUri = new Uri($"api/{ApiVersion.Version}/ProcessData?start={chunkStart.ToIsoString()}&interval={interval.TotalMilliseconds}&observations={chunkObservations}", UriKind.Relative);
        // Each request is a GET whose JSON body is the array of the properties' MappingShortId
        // values.
        var request = new HttpRequestMessage
        {
          Method = HttpMethod.Get,
          RequestUri = requestUri,
          Content = new StringContent(JsonConvert.SerializeObject(from p in controlModuleProperties select p.MappingShortId), Encoding.UTF8, "application/json")
        };

        tasks.Add(this.client.SendAsync(request));
      }

      // If any request faults, WaitAll throws AggregateException before any response is read.
      Task.WaitAll(tasks.ToArray());

      var lst = new List<ProcessData>();
      foreach(var task in tasks)
      {
        var response = task.Result;
        response.EnsureSuccessStatusCode();

        var jsonString = response.Content.ReadAsStringAsync().Result;
        lst.AddRange(JsonConvert.DeserializeObject<IList<ProcessData>>(jsonString));
      }
      return lst;
    }

    /// <summary>
    /// Sizes chunks so each holds under about one hour of data, but the maxParallelRequests and
    /// numObservations caps take priority, so a chunk can cover more. A zero interval is accepted
    /// and gives one chunk.
    /// </summary>
    public static (long numChunks, long numObservationsPerChunk) CalculateChunks(TimeSpan interval, int numObservations, uint maxParallelRequests)
    {
      if(interval < TimeSpan.Zero)
        throw new ArgumentException("interval must be positive");
      
      if (numObservations < 1)
        throw new ArgumentException("numObservations must be one or higher");
      
      if (maxParallelRequests < 1)
        throw new ArgumentException("maxParallelRequests must be one or higher");

      var maxRequestedTimeSpan = TimeSpan.FromHours(1.0);
      // Example: 2.5 hours of data gives 1 + 2 = 3, and any span under one hour gives 1.
      var numChunksForMaxRequestedTimeSpan = 1 + (int) (interval.TotalSeconds * numObservations / maxRequestedTimeSpan.TotalSeconds);

      var numChunks = Math.Min(numObservations, Math.Min(maxParallelRequests, numChunksForMaxRequestedTimeSpan));
      // Integer division rounds down, so the last chunk picks up the leftover observations.
      var numObsPerChunk = Math.Min(numObservations, Math.Max(1, numObservations / numChunks));

      return (numChunks, numObsPerChunk);
    }

    public IList<Unit> Units()
    {
      var requestUri = new Uri($"api/{ApiVersion.Version}/Units", UriKind.Relative);
      var response = this.client.GetAsync(requestUri).Result;
      response.EnsureSuccessStatusCode();

      var jsonString = response.Content.ReadAsStringAsync().Result;
      return JsonConvert.DeserializeObject<IList<Unit>>(jsonString);
    }

    #region IDispose Deterministic Dispose
    /// <summary>
    /// Disposes the HttpClient only once; there is no finalizer, so a call with disposing false
    /// does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
        if (!this.disposed)
        {
          this.disposed = true;
          this.client.Dispose();
        }
    }

    public void Dispose()
    {
      Dispose(disposing: true);
      GC.SuppressFinalize(this);
    }

    private bool disposed; 
    #endregion
  }
}
