/*
 * Connects the SimApi to an MFCS 4 server. Create loads the named configuration, picks a console
 * or file logger, builds an HTTP API client, and builds a node list with a batch node followed by
 * one node per unit. It then hands all of this to a Connection, which owns the client until
 * Dispose. Each read or write call groups the requested tags by their tag IO and passes each group
 * with the tags' original positions, so results land in the caller's arrays at matching indices.
 * Any failure is logged and then rethrown. Connection also forwards log calls to its logger.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using MFCS4SimApi.Base;
using MFCS4SimApi.Adapter.API;

namespace MFCS4SimApi.Adapter
{
	public class Connection : IConnection, ILogger
	{
		public IList<INode> Nodes { get; protected set; } = new List<INode>();

		public Configuration Configuration { get; }

		private IApi Api { get; }
		private ILogger Logger { get; }

		public Connection(Configuration configuration, ILogger logger, IList<INode> nodes, IApi api)
		{
			Configuration = configuration;
			Logger = logger;
			Api = api;
			Nodes = nodes;
		}

		/// <summary>
		/// The configuration is never null here, because LoadOrCreate falls back to a new instance.
		/// </summary>
		public static Connection Create(string configurationName)
		{
			var configuration = Configuration.LoadOrCreate(configurationName);
			var logger = CreateLogger(configuration);
			logger?.LogMessage(nameof(Connection) + "." + nameof(CreateNodes), $"Configuration loaded\n{configuration}", LogLevel.Information);

			var httpClient = Client.MakeHttpClient(configuration?.ServerUri);
			var api = new Client(httpClient) { MaxConcurrentRequests = configuration.MaxConcurrentRequests };
			var tagIO = new ControlModulePropertyTagIO(api);

			IList<INode> nodes;
			try
			{
				// With the workaround off, the empty id leaves BatchNode's time conversion
				// disabled, since BatchNode enables it only for a non-empty id that resolves to a
				// zone.
				nodes = CreateNodes(api, logger, tagIO, configuration.EnableMFCS49xServerWorkaround ? configuration.GetTimeZoneId() : "");
			}
			catch (Exception)
			{
				// No connection owns the API client yet, so it and its HTTP client are disposed here.
				api.Dispose();
				throw;
			}

			return new Connection(configuration, logger, nodes, api);
		}

		/// <summary>
		/// The batch node always comes first, followed by units in the order api.Units() returns
		/// them. Every unit is mapped by one Mapper that shares the same api and tagIO. Failures
		/// are logged with their inner exceptions expanded and then rethrown.
		/// </summary>
		public static IList<INode> CreateNodes(IApi api, ILogger logger, ITagIO tagIO, string mfcsServerTimeZoneId = "")
		{
			if (api == null)
			{
				throw new ArgumentNullException(nameof(api));
			}

			try
			{
				var stopwatch = Stopwatch.StartNew();
				var list = new List<INode>();
				var mapper = new Mapper
				{
					Api = api, TagIO = tagIO
				};
				list.Add(mapper.CreateBatchNode(mfcsServerTimeZoneId));
				list.AddRange(api.Units().Select(mapper.MapTo));
				stopwatch.Stop();
				logger?.LogMessage($"{nameof(Connection)}.{nameof(CreateNodes)}", $"Initialization complete, elapsed time {stopwatch.ElapsedMilliseconds} ms", LogLevel.Information);
				return list;
			}
			catch (Exception ex)
			{
				logger?.LogMessage($"{nameof(Connection)}.{nameof(CreateNodes)}", "Initialization failed\n" + Utils.ExpandInnerExceptions(ex), LogLevel.Error);
				throw;
			}
		}

		private bool disposed;
		/// <summary>
		/// The disposed flag makes repeat calls do nothing, so Api is disposed once. With disposing
		/// false, the method only sets the flag.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					var sw = Stopwatch.StartNew();
					Logger?.LogMessage($"{nameof(Connection)}.{nameof(Dispose)}", "Closing connection", LogLevel.Debug);
					Api.Dispose();
					sw.Stop();
					Logger?.LogMessage($"{nameof(Connection)}.{nameof(Dispose)}", $"Connection closed, elapsed time {sw.ElapsedMilliseconds} ms", LogLevel.Information);
				}
				disposed = true;
			}

		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// UTC clock of the machine running the adapter, not of the server.
		/// </summary>
		public DateTime CurrentTime => DateTime.UtcNow;

		/// <summary>
		/// Groups are handled one after another. An exception from any group is logged and
		/// rethrown, so later groups are not read. A null tags array leads to no calls at all.
		/// </summary>
		public void ReadCurrentData(ITag[] tags, object[] data)
		{
			try
			{
				foreach (var tagIOToTagsMap in GetTagIOs(tags))
				{
					var tagIO = tagIOToTagsMap.Key;
					var tagAndIndices = tagIOToTagsMap.Value;
					tagIO.ReadCurrentData(tagAndIndices, data, Logger);
				}
			}
			catch (Exception ex)
			{
				Logger?.LogMessage($"{nameof(Connection)}.{nameof(ReadCurrentData)}", Utils.ExpandInnerExceptions(ex), LogLevel.Error);
				throw;
			}
		}

		public void ReadHistoricalData(ITag[] tags, object[][] data, DateTime begin, TimeSpan interval)
		{
			try
			{
				foreach (var tagIOToTagsMap in GetTagIOs(tags))
				{
					var tagIO = tagIOToTagsMap.Key;
					var tagAndIndices = tagIOToTagsMap.Value;
					tagIO.ReadHistoricalData(tagAndIndices, data, begin, interval, Logger);
				}
			}
			catch (Exception ex)
			{
				Logger?.LogMessage($"{nameof(Connection)}.{nameof(ReadHistoricalData)}", Utils.ExpandInnerExceptions(ex), LogLevel.Error);
				throw;
			}
		}

		public void ReadBatchData(ITag[] tags, object[] data, string batchId, DateTime hint)
		{
			try
			{
				foreach (var tagIOToTagsMap in GetTagIOs(tags))
				{
					var tagIO = tagIOToTagsMap.Key;
					var tagAndIndices = tagIOToTagsMap.Value;
					tagIO.ReadBatchData(tagAndIndices, data, batchId, hint, Logger);
				}
			}
			catch (Exception ex)
			{
				Logger?.LogMessage($"{nameof(Connection)}.{nameof(ReadBatchData)}", Utils.ExpandInnerExceptions(ex), LogLevel.Error);
				throw;
			}
		}

		public void ReadDiscreteData(ITag[] tags, object[][] data, string batchId, DateTime hint)
		{
			try
			{
				foreach (var tagIOToTagsMap in GetTagIOs(tags))
				{
					var tagIO = tagIOToTagsMap.Key;
					var tagAndIndices = tagIOToTagsMap.Value;
					tagIO.ReadDiscreteData(tagAndIndices, data, batchId, hint, Logger);
				}
			}
			catch (Exception ex)
			{
				Logger?.LogMessage($"{nameof(Connection)}.{nameof(ReadDiscreteData)}", Utils.ExpandInnerExceptions(ex), LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// A failing group stops the remaining groups, so groups handled earlier may already have
		/// been written when the exception propagates.
		/// </summary>
		public void WriteHistoricalData(ITag[] tags, object[][] data, DateTime begin, TimeSpan interval)
		{
			try
			{
				foreach (var tagIOToTagsMap in GetTagIOs(tags))
				{
					var tagIO = tagIOToTagsMap.Key;
					var tagAndIndices = tagIOToTagsMap.Value;
					tagIO.WriteHistoricalData(tagAndIndices, data, begin, interval, Logger);
				}
			}
			catch (Exception ex)
			{
				Logger?.LogMessage($"{nameof(Connection)}.{nameof(WriteHistoricalData)}", Utils.ExpandInnerExceptions(ex), LogLevel.Error);
				throw;
			}
		}

		public void WriteBatchData(ITag[] tags, object[] data, string batchId, DateTime hint)
		{
			try
			{
				foreach (var tagIOToTagsMap in GetTagIOs(tags))
				{
					var tagIO = tagIOToTagsMap.Key;
					var tagAndIndices = tagIOToTagsMap.Value;
					tagIO.WriteBatchData(tagAndIndices, data, batchId, hint, Logger);
				}
			}
			catch (Exception ex)
			{
				Logger?.LogMessage($"{nameof(Connection)}.{nameof(WriteBatchData)}", Utils.ExpandInnerExceptions(ex), LogLevel.Error);
				throw;
			}
		}

		public void LogMessage(string context, string message, LogLevel logLevel, LogOptions logOptions)
		{
			Logger?.LogMessage(context, message, logLevel, logOptions);
		}

		public void LogMessage(string context, string message, LogLevel logLevel)
		{
			Logger?.LogMessage(context, message, logLevel);
		}

		/// <summary>
		/// For tags [A(io1), B(io2), C(io1)] the result is io1 → [(A,0), (C,2)] and io2 → [(B,1)].
		/// Each tag IO then fills only data[0], data[2] or data[1] respectively.
		/// </summary>
		private static IDictionary<ITagIO, IList<KeyValuePair<ITag, int>>> GetTagIOs(ITag[] tags)
		{
			var map = new Dictionary<ITagIO, IList<KeyValuePair<ITag, int>>>();

			// When tags is null, i < null is false, so the method returns an empty map.
			for (var i = 0; i < tags?.Length; i++)
			{
				var tag = tags[i];
				var tagIO = tag.TagIO;
				// Tags with no TagIO are skipped, and their slots in the data arrays are left
				// unchanged.
				if (tagIO == null) continue;
				if (!map.TryGetValue(tagIO, out var tagAndIndices))
				{
					tagAndIndices = new List<KeyValuePair<ITag, int>>();
					map.Add(tagIO, tagAndIndices);
				}
				tagAndIndices.Add(new KeyValuePair<ITag, int>(tag, i));
			}
			return map;
		}
		
		/// <summary>
		/// If UM3_SIMAPI_LOGGER_TARGET equals "console" in any letter case, a ConsoleLogger is
		/// used. If the variable is unset or holds any other value, a FileLogger is used.
		/// </summary>
		private static ILogger CreateLogger(Configuration configuration)
		{
			var loggerTarget = Environment.GetEnvironmentVariable("UM3_SIMAPI_LOGGER_TARGET");
			return (string.Equals("console", loggerTarget, StringComparison.OrdinalIgnoreCase)) ? new ConsoleLogger(configuration) : new FileLogger(configuration) as ILogger;
		}
	}
}
