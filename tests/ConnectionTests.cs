/*
 * Runs the adapter end to end: each test saves a configuration pointing at an MfcsServer on a free
 * loopback port, opens it through Connection.Create, and checks the node layout, current and
 * historical reads, batch queries, the time-zone workaround and the log lines for failure and
 * dispose. The server is started in the constructor and stopped in Dispose. One history check
 * calls ControlModulePropertyTagIO directly with a fake IApi so the number of returned time points
 * can be controlled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MFCS4SimApi.Adapter;
using MFCS4SimApi.Adapter.API;
using MFCS4SimApi.Base;
using MFCS4SimApi.Stubs;
using Xunit;

// Configurations, logs and ZoneList are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MFCS4SimApi.Tests
{
  /// <summary>
  /// Every use of the adapter through Connection.Create, as the example runs it, against the
  /// stand-in server and its data.json (samples every 15 minutes from 2026-03-02 06:00 to 09:00 UTC).
  /// </summary>
  public class ConnectionTests : IDisposable
  {
    private static readonly DateTime FirstSample = new DateTime(2026, 3, 2, 6, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// FreePort runs per test instance, so each test listens on its own port.
    /// </summary>
    private readonly string serverAddress = $"http://127.0.0.1:{FreePort()}/";
    private readonly MfcsServer server;

    public ConnectionTests()
    {
      // Only the folder part of the log path is used; it is created before Connect saves any
      // configuration.
      Directory.CreateDirectory(Path.GetDirectoryName(Configuration.GetLogFilePath("")));
      server = new MfcsServer(serverAddress, Path.Combine(AppContext.BaseDirectory, "data.json"));
      server.Start();
    }

    public void Dispose()
    {
      server.Dispose();
    }

    [Fact]
    public void ConnectBuildsTheBatchesNodeThenOneNodePerUnit()
    {
      using (var connection = Connect("TestBrowse"))
      {
        Assert.Equal(new[] { "Batches", "Reactor1", "Reactor2" }, connection.Nodes.Select(n => n.Name));
        // The Batches node holds one tag named "<null>"; reading it leaves its slot alone, as the
        // next tests expect.
        Assert.Equal(new[] { "<null>" }, connection.Nodes[0].Tags.Select(t => t.Name));
        Assert.Equal(new[] { "$BatchID", "TIC101.PV", "TIC101.SP", "PI102.PV" }, connection.Nodes[1].Tags.Select(t => t.Name));
        Assert.Equal(new[] { "$BatchID", "TIC201.PV", "FI202.PV" }, connection.Nodes[2].Tags.Select(t => t.Name));
      }
    }

    [Fact]
    public void CurrentValuesLandInTheirOwnSlots()
    {
      using (var connection = Connect("TestCurrent"))
      {
        var reactor1 = connection.Nodes[1].Tags;
        // Reactor1's $BatchID, TIC101.SP and PI102.PV are picked out of order, so the expected
        // values check that each lands at the index of its tag.
        var tags = new[] { connection.Nodes[0].Tags[0], reactor1[0], reactor1[2], reactor1[3] };
        var data = new object[] { "left alone", null, null, null };
        connection.ReadCurrentData(tags, data);
        Assert.Equal(new object[] { "left alone", "R1-0002", 75.0, 1.6 }, data);
      }
    }

    [Fact]
    public void HistoryOverSeveralChunksGivesTheSamplesRowByRow()
    {
      // Three concurrent requests for 13 observations split the read into chunks; CalculateChunks
      // is expected to give (3, 4) for these numbers in SettingsAndLoggingTests.
      using (var connection = Connect("TestHistory", maxConcurrentRequests: 3))
      {
        var tags = new[] { connection.Nodes[0].Tags[0], connection.Nodes[1].Tags[1], connection.Nodes[2].Tags[1] };
        // 13 rows at 15-minute steps cover every sample in data.json; slot 0 holds the Batches tag
        // and is expected to stay "left alone".
        var data = Enumerable.Range(0, 13).Select(_ => new object[] { "left alone", null, null }).ToArray();
        connection.ReadHistoricalData(tags, data, FirstSample, TimeSpan.FromMinutes(15));
        // data.json: TIC101.PV is 20 + 4.5 k and TIC201.PV is 25 + 2 k at sample k.
        for (var k = 0; k < data.Length; k++)
          Assert.Equal(new object[] { "left alone", 20 + 4.5 * k, 25.0 + 2 * k }, data[k]);

        // A server with fewer time points than rows fills the leading rows and leaves the others.
        var rows = new[] { new object[] { "left alone", null }, new object[] { "left alone", null } };
        // Only TIC101.PV is read, into slot 1 of each row; the fake answers with its
        // MappingShortId, expected to be 101.
        var tagAndIndex = new List<KeyValuePair<ITag, int>> { new KeyValuePair<ITag, int>(tags[1], 1) };
        new ControlModulePropertyTagIO(new OneTimePointApi()).ReadHistoricalData(tagAndIndex, rows, FirstSample, TimeSpan.FromMinutes(15), null);
        // Row 0 gets 101 as a double; row 1 keeps null because the fake returned a single time
        // point.
        Assert.Equal(new[] { new object[] { "left alone", 101.0 }, new object[] { "left alone", null } }, rows);
      }
    }

    [Fact]
    public void ActiveBatchesComeOrderedByBeginWithTheRunningOneOpen()
    {
      using (var connection = Connect("TestBatches"))
      {
        // For 06:10 to 08:30 UTC the batches are expected in begin order, R1-0001 ending at 07:30
        // and R1-0002 still running, marked by an EndTime of Constants.EmptyDateTime.
        var batches = connection.Nodes[0].GetActiveBatches(FirstSample.AddMinutes(10), FirstSample.AddHours(2.5));
        Assert.Equal(new[] { "R1-0001", "R2-0001", "R1-0002" }, batches.Select(b => b.Name));
        Assert.Equal(FirstSample.AddHours(1.5), batches[0].EndTime);
        Assert.Equal(Constants.EmptyDateTime, batches[2].EndTime);
      }
    }

    [Fact]
    public void GetBatchInfoFindsABatchByNameOrGivesEmpty()
    {
      using (var connection = Connect("TestBatch"))
      {
        var batch = connection.Nodes[0].GetBatchInfo("R2-0001", FirstSample);
        Assert.Equal(("R2-0001", FirstSample.AddMinutes(30), FirstSample.AddHours(2.5)), (batch.Name, batch.BeginTime, batch.EndTime));
        // An unknown name gives BatchInfo.Empty rather than null or an exception.
        Assert.Equal(BatchInfo.Empty, connection.Nodes[0].GetBatchInfo("R9-0001", FirstSample));
      }
    }

    [Fact]
    public void WorkaroundReadsBatchTimesAsTheServerZonesWallClock()
    {
      // Any system zone one hour ahead of UTC at the first sample works; First throws if the
      // machine has none.
      var utcPlusOne = TimeZoneInfo.GetSystemTimeZones().First(z => z.GetUtcOffset(FirstSample) == TimeSpan.FromHours(1));
      // Passing a display name turns the workaround on, as Connect shows.
      using (var connection = Connect("TestWorkaround", zoneDisplayName: utcPlusOne.DisplayName))
      {
        // 08:40 to 09:00 at UTC+1 is 07:40 to 08:00 UTC, when R2-0001 still ran.
        var batches = connection.Nodes[0].GetActiveBatches(FirstSample.AddMinutes(160), FirstSample.AddHours(3));
        Assert.Equal(new[] { "R2-0001", "R1-0002" }, batches.Select(b => b.Name));
      }
    }

    [Fact]
    public void ConnectWithNoServerLogsInitializationFailedAndThrows()
    {
      var logPath = Configuration.GetLogFilePath("TestNoServer");
      // Deleting the log first means the assertion sees only lines from this attempt.
      File.Delete(logPath);
      // The address names a free port that nothing listens on, so Create is expected to fail after
      // logging "Initialization failed".
      new Configuration("TestNoServer") { ServerAddress = $"http://127.0.0.1:{FreePort()}/" }.Save();
      Assert.ThrowsAny<Exception>(() => Connection.Create("TestNoServer"));
      Assert.Contains("Initialization failed", File.ReadAllText(logPath));
    }

    [Fact]
    public void DisposeLogsConnectionClosed()
    {
      var logPath = Configuration.GetLogFilePath("TestClose");
      File.Delete(logPath);
      Connect("TestClose").Dispose();
      Assert.Contains("Connection closed", File.ReadAllText(logPath));
    }

    /// <summary>
    /// The workaround flag is on exactly when zoneDisplayName is given, so the other tests keep it
    /// off.
    /// </summary>
    private Connection Connect(string name, uint maxConcurrentRequests = 1, string zoneDisplayName = null)
    {
      new Configuration(name)
      {
        ServerAddress = serverAddress,
        MaxConcurrentRequests = maxConcurrentRequests,
        EnableMFCS49xServerWorkaround = zoneDisplayName != null,
        MFCSServerTimeZone = zoneDisplayName
      }.Save();
      return Connection.Create(name);
    }

    /// <summary>
    /// Binding port 0 lets the OS choose a free port, which is released at once for the server to
    /// take.
    /// </summary>
    private static int FreePort()
    {
      var probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      var port = ((IPEndPoint)probe.LocalEndpoint).Port;
      probe.Stop();
      return port;
    }

    /// <summary>
    /// A server that has data at the first time point only; each value is its property's id.
    /// </summary>
    private class OneTimePointApi : IApi
    {
      /// <summary>
      /// One record per property, all stamped beginTime, whatever numObservations is, so only the
      /// first row can be filled.
      /// </summary>
      public IList<ProcessData> ProcessData(DateTime beginTime, TimeSpan interval, int numObservations, IList<ControlModuleProperty> controlModuleProperties)
      {
        return controlModuleProperties.Select(p => new ProcessData { Id = p.MappingShortId, Value = p.MappingShortId, Timestamp = beginTime }).ToList();
      }

      /// <summary>
      /// The test reaches only ProcessData; these throw if called.
      /// </summary>
      public IList<Batch> Batches(DateTime beginTime, DateTime endTime) => throw new NotSupportedException();

      public IList<Unit> Units() => throw new NotSupportedException();

      public void Dispose()
      {
      }
    }
  }
}
