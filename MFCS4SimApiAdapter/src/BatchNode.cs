using System;
using System.Collections.Generic;
using System.Linq;
using MFCS4SimApi.Adapter.API;
using MFCS4SimApi.Base;

namespace MFCS4SimApi.Adapter
{
	public class BatchNode : Node
	{
		private IApi Api { get; }

		public static BatchInfo MapTo(Batch b)
		{
			if (b == null)
			{
				return BatchInfo.Empty;
			}
			// A batch with no end date is still running, so it is mapped without an end time.
			return (b.EndDate.HasValue == false) ? new BatchInfo(b.BatchName, b.StartDate) : new BatchInfo(b.BatchName, b.StartDate, b.EndDate.Value);
		}
		public BatchNode(IApi api, string mfcsServerTimeZoneId) : base("Batches")
		{
			// Adds a placeholder tag whose value is always null, so the batch node has at least
			// one tag.
			Tags.Add(new NullTag());
			Api = api;

			//WORKAROUND
			//MFCS server versions prior to 4.10.2 wrongly adds the servers time zone to the time points in the API calls
			//In a simple SimApi configuration we don't need this extra flexibility and use the server's time zone on all calls
			//This means the batch API nodes work with older servers but this will only work correctly if all servers are installed using the same language and time zone settings
			//For newer MFCS versions disable this workaround and use the regular time points instead
			try
			{
				// An empty or unknown id makes FindSystemTimeZoneById throw, so both fields keep
				// their defaults and the workaround stays off.
				MfcsServerTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(mfcsServerTimeZoneId);
				// Set only after the lookup succeeds, so the workaround is never on without a time
				// zone to convert from.
				EnableTimeZoneWorkaround = !string.IsNullOrEmpty(mfcsServerTimeZoneId);
			}
			catch (Exception)
			{
				// ignored
			}
		}

		private readonly bool EnableTimeZoneWorkaround;
		private readonly TimeZoneInfo MfcsServerTimeZoneInfo;

		public override IList<BatchInfo> GetActiveBatches(DateTime beginTime, DateTime endTime)
		{
			return Api.Batches(WorkAroundServerOnlyHandlesUTC(beginTime), WorkAroundServerOnlyHandlesUTC(endTime)).Select(MapTo).OrderBy(b => b.BeginTime).ToList();
		}

		public override BatchInfo GetBatchInfo(string batchId, DateTime hint)
		{
			// Searches batches from the hint up to now and keeps the first name match; with no
			// match, MapTo returns BatchInfo.Empty.
			return MapTo(Api.Batches(WorkAroundServerOnlyHandlesUTC(hint), WorkAroundServerOnlyHandlesUTC(DateTime.UtcNow)).FirstOrDefault(b => b.BatchName == batchId));
		}

		public DateTime WorkAroundServerOnlyHandlesUTC(DateTime dateTime)
		{
			// The kind is cleared so the value is read as wall-clock time in the server's zone.
			// For example, 12:00 in a UTC+2 zone becomes 10:00 UTC.
			return EnableTimeZoneWorkaround ? TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified), MfcsServerTimeZoneInfo, TimeZoneInfo.Utc) : dateTime;
		}
	}
}
