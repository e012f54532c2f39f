// The host's part: creates and saves a configuration, connects, walks the nodes and tags, reads
// through the connection and the "Batches" node, and disposes the connection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MFCS4SimApi.Adapter;
using MFCS4SimApi.Base;

namespace MFCS4SimApi.Example
{
  /// <summary>
  /// Every command except zones and configure opens a connection from the configuration named by
  /// args[1], so that configuration must already be saved.
  /// </summary>
  public static class Program
  {
    private const string Usage = "Usage: zones | configure NAME ADDRESS MAXREQUESTS [ZONE] | browse NAME | current NAME TAG... | history NAME BEGIN INTERVALSECONDS COUNT TAG... | batches NAME BEGIN END | batch NAME ID HINT";

    /// <summary>
    /// Every exception, including the ArgumentException that carries Usage for bad arguments, ends
    /// as one message line on standard error with exit code 1; success returns 0.
    /// </summary>
    public static int Main(string[] args)
    {
      try
      {
        Run(args);
        return 0;
      }
      catch (Exception ex)
      {
        Console.Error.WriteLine(ex.Message);
        return 1;
      }
    }

    /// <summary>
    /// Counts include the command itself, so current needs at least one tag name and history needs
    /// one tag after NAME BEGIN INTERVALSECONDS COUNT; extra arguments are allowed.
    /// </summary>
    private static readonly Dictionary<string, int> MinimumArgumentCounts = new Dictionary<string, int>
    {
      ["zones"] = 1, ["configure"] = 4, ["browse"] = 2, ["current"] = 3, ["history"] = 6, ["batches"] = 4, ["batch"] = 4
    };

    private static void Run(string[] args)
    {
      // An unknown command and a command with too few arguments both throw the usage text, which
      // Main prints.
      if (args.Length == 0 || !MinimumArgumentCounts.TryGetValue(args[0], out var minimumArgumentCount) || args.Length < minimumArgumentCount)
        throw new ArgumentException(Usage);

      // zones and configure are handled before Connection.Create, so they work without a reachable
      // server.
      if (args[0] == "zones")
      {
        ZoneList.InitZones();
        foreach (var zone in new TimeZoneNameConverter().GetStandardValues(null))
          Console.WriteLine(zone);
        return;
      }
      if (args[0] == "configure")
      {
        Configure(args);
        return;
      }

      // The using block disposes the connection on every way out of the switch, including
      // exceptions from the reads.
      using (var connection = Connection.Create(args[1]))
      {
        // First throws if no node is named "Batches", and this lookup runs before the switch for
        // every command here.
        var batchNode = connection.Nodes.First(n => n.Name == "Batches");
        switch (args[0])
        {
          case "browse":
            foreach (var node in connection.Nodes)
              Console.WriteLine($"{node.Name}: {string.Join(", ", node.Tags.Select(t => t.Name))}");
            break;
          case "current":
            // Values are read into data in place, slot i for tags[i], as the loop below pairs
            // them.
            var tags = FindTags(connection, args.Skip(2));
            var data = new object[tags.Length];
            connection.ReadCurrentData(tags, data);
            for (var i = 0; i < tags.Length; i++)
              Console.WriteLine($"{tags[i].Name} = {Show(data[i])}");
            break;
          case "history":
            var begin = Time(args[2]);
            // INTERVALSECONDS may be fractional; with 900 and COUNT 4 the rows stand for BEGIN,
            // +15, +30 and +45 minutes.
            var interval = TimeSpan.FromSeconds(double.Parse(args[3], CultureInfo.InvariantCulture));
            var historyTags = FindTags(connection, args.Skip(5));
            // Every row is allocated with one slot per tag before the read, so the connection
            // fills existing arrays.
            var rows = new object[int.Parse(args[4], CultureInfo.InvariantCulture)][];
            for (var i = 0; i < rows.Length; i++)
              rows[i] = new object[historyTags.Length];
            connection.ReadHistoricalData(historyTags, rows, begin, interval);
            Console.WriteLine("Time\t" + string.Join("\t", historyTags.Select(t => t.Name)));
            for (var i = 0; i < rows.Length; i++)
              Console.WriteLine(Show(begin.AddTicks(interval.Ticks * i)) + "\t" + string.Join("\t", rows[i].Select(Show)));
            break;
          case "batches":
            foreach (var batch in batchNode.GetActiveBatches(Time(args[2]), Time(args[3])))
              Console.WriteLine($"{batch.Name}\t{Show(batch.BeginTime)}\t{Show(batch.EndTime)}");
            break;
          case "batch":
            var batchInfo = batchNode.GetBatchInfo(args[2], Time(args[3]));
            Console.WriteLine($"{batchInfo.Name}\t{Show(batchInfo.BeginTime)}\t{Show(batchInfo.EndTime)}");
            break;
        }
      }
    }

    private static void Configure(string[] args)
    {
      // The host's installer creates the folder that holds the configuration and the log.
      Directory.CreateDirectory(Path.GetDirectoryName(Configuration.GetLogFilePath(args[1])));
      var configuration = new Configuration(args[1])
      {
        ServerAddress = args[2],
        MaxConcurrentRequests = uint.Parse(args[3], CultureInfo.InvariantCulture)
      };
      // Only a fifth argument sets the workaround flag and the server zone; without it the
      // constructor's values stay.
      if (args.Length > 4)
      {
        configuration.EnableMFCS49xServerWorkaround = true;
        configuration.MFCSServerTimeZone = args[4];
      }
      // If Save throws, nothing is printed and Main reports the message.
      configuration.Save();
      Console.Write(configuration);
    }

    /// <summary>
    /// Tags of all nodes are searched in node order, so a name present in two nodes resolves to the
    /// earlier one; an unknown name throws with the name in the message.
    /// </summary>
    private static ITag[] FindTags(Connection connection, IEnumerable<string> names)
    {
      var allTags = connection.Nodes.SelectMany(n => n.Tags).ToList();
      return names.Select(name => allTags.FirstOrDefault(t => t.Name == name) ?? throw new ArgumentException($"The tag {name} does not exist.")).ToArray();
    }

    /// <summary>
    /// Text without an offset is taken as UTC and text with one is converted, so 08:00+01:00
    /// becomes 07:00 UTC.
    /// </summary>
    private static DateTime Time(string text)
    {
      return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    }

    /// <summary>
    /// The Z is written as a literal and is not derived from the value's Kind.
    /// </summary>
    private static string Show(object value)
    {
      if (value == null)
        return "null";
      if (value is DateTime time)
        return time.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
  }
}
