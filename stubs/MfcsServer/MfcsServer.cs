// Stand-in for the MFCS 4 server's REST API, for running and testing the adapter where no such
// server can be had. It answers the three requests that API/Client.cs makes (Units, Batches,
// ProcessData), each computed from the JSON data file and the request.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace MFCS4SimApi.Stubs
{
  public class MfcsServer : IDisposable
  {
    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
    private readonly HttpListener listener = new HttpListener();
    private readonly Data data;

    public MfcsServer(string prefix, string dataFilePath)
    {
      data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFilePath), JsonOptions);
      listener.Prefixes.Add(prefix);
    }

    public void Start()
    {
      listener.Start();
      Task.Run(ServeAsync);
    }

    public void Dispose()
    {
      listener.Close();
    }

    private async Task ServeAsync()
    {
      while (listener.IsListening)
      {
        HttpListenerContext context;
        try
        {
          context = await listener.GetContextAsync();
        }
        catch (Exception) when (!listener.IsListening)
        {
          return;
        }
        _ = Task.Run(() => Answer(context));
      }
    }

    private void Answer(HttpListenerContext context)
    {
      var request = context.Request;
      var response = context.Response;
      object answer = null;
      try
      {
        switch (request.Url.AbsolutePath)
        {
          case "/api/v1/Units":
            answer = data.Units;
            break;
          case "/api/v1/Batches":
            answer = Batches(Time(request, "start"), Time(request, "end"));
            break;
          case "/api/v1/ProcessData":
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
              body = reader.ReadToEnd();
            var ids = JsonSerializer.Deserialize<List<int>>(body, JsonOptions);
            var interval = double.Parse(Parameter(request, "interval"), CultureInfo.InvariantCulture);
            answer = ProcessData(Time(request, "start"), interval, int.Parse(Parameter(request, "observations"), CultureInfo.InvariantCulture), ids);
            break;
          default:
            response.StatusCode = (int)HttpStatusCode.NotFound;
            break;
        }
      }
      catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is JsonException)
      {
        response.StatusCode = (int)HttpStatusCode.BadRequest;
        answer = ex.Message;
      }

      var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer, JsonOptions));
      response.ContentType = "application/json";
      response.OutputStream.Write(bytes, 0, bytes.Length);
      response.Close();
    }

    private IEnumerable<Batch> Batches(DateTime start, DateTime end)
    {
      return data.Batches.Where(b => b.StartDate <= end && (b.EndDate == null || b.EndDate >= start)).ToList();
    }

    private IEnumerable<object> ProcessData(DateTime start, double intervalMilliseconds, int observations, IList<int> ids)
    {
      var records = new List<object>();
      for (var k = 0; k < observations; k++)
      {
        var timestamp = start.AddMilliseconds(k * intervalMilliseconds);
        foreach (var id in ids)
        {
          data.Samples.TryGetValue(id, out var samples);
          var latest = samples?.Where(s => s.Timestamp <= timestamp).OrderBy(s => s.Timestamp).LastOrDefault();
          records.Add(new { id, value = latest?.Value, timestamp, batchName = latest?.BatchName });
        }
      }
      return records;
    }

    private static string Parameter(HttpListenerRequest request, string name)
    {
      return request.QueryString[name] ?? throw new FormatException($"The parameter {name} is missing.");
    }

    private static DateTime Time(HttpListenerRequest request, string name)
    {
      return DateTime.Parse(Parameter(request, name), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    }

    private class Data
    {
      public JsonArray Units { get; set; }
      public List<Batch> Batches { get; set; }
      public Dictionary<int, List<Sample>> Samples { get; set; }
    }

    private class Batch
    {
      public string BatchName { get; set; }
      public Guid Key { get; set; }
      public DateTime StartDate { get; set; }
      public DateTime? EndDate { get; set; }
    }

    private class Sample
    {
      public DateTime Timestamp { get; set; }
      public double? Value { get; set; }
      public string BatchName { get; set; }
    }
  }
}
