using System;
using System.Collections.Generic;

namespace MFCS4SimApi.Base {
    /// <summary>
    /// Defines the interface used for the actual data transfer to or from the tag.
    /// </summary>
    public interface ITagIO {
        /// <summary>
        /// Reads the current values of the given tags, while limiting the maximum
        /// amount of reads to the given index.
        /// </summary>
        /// <param name="tags">
        /// The list of tags to read as well as their index in the given data array.
        /// </param>
        /// <param name="data">All data that has been read.</param>
        /// <param name="logger">
        /// A function to write log messages. If the implementation does not log, it
        /// can discard invocations of this.
        /// </param>
        void ReadCurrentData(IList<KeyValuePair<ITag, int>> tags, object[] data,
            ILogger logger);

        /// <summary>
        /// Reads the current values of the given tags, while limiting the maximum
        /// amount of reads to the given index. Will read values based on a given
        /// timeframe.
        /// </summary>
        /// <param name="tags">
        /// The list of tags to read as well as their index in the given data array.
        /// </param>
        /// <param name="data">All data that has been read.</param>
        /// <param name="begin">The beginning of the time-based data.</param>
        /// <param name="interval">The desired update interval for the medium.
        /// </param>
        /// <param name="logger">
        /// A function to write log messages. If the implementation does not log, it
        /// can discard invocations of this.
        /// </param>
        void ReadHistoricalData(IList<KeyValuePair<ITag, int>> tags, object[][] data,
            DateTime begin, TimeSpan interval, ILogger logger);

        /// <summary>
        /// Reads the current batch values of the given tags, while limiting the
        /// maximum amount of reads to the given index. Will read values based on a
        /// given timestamp.
        /// </summary>
        /// <param name="tags">
        /// The list of tags to read as well as their index in the given data array.
        /// </param>
        /// <param name="data">All data that has been read.</param>
        /// <param name="batchId">The batch to read the data from.</param>
        /// <param name="hint">A timestamp of the batch start.</param>
        /// <param name="logger">
        /// A function to write log messages. If the implementation does not log, it
        /// can discard invocations of this.
        /// </param>
        void ReadBatchData(IList<KeyValuePair<ITag, int>> tags, object[] data, string batchId,
            DateTime hint,
            ILogger logger);
        /// <summary>
        /// Discrete counterpart of ReadBatchData. Each pair's integer is the slot in data that the
        /// tag's values go into, so several tags can be mapped into one shared array. The result is
        /// jagged rather than one value per slot. batchId selects the batch, and hint gives its
        /// start time. The logger may be discarded by implementations that do not log.
        /// </summary>
        void ReadDiscreteData(IList<KeyValuePair<ITag, int>> tags, object[][] data,
            string batchId, DateTime hint, ILogger logger);

        /// <summary>
        /// Writes the current values of the given tags, while limiting the maximum
        /// amount of writes to the given index. Writes values based on a given
        /// timeframe.
        /// </summary>
        /// <param name="tags">
        /// The list of tags to write as well as their index in the given data array.
        /// </param>
        /// <param name="data">All data that has to be written.</param>
        /// <param name="begin">The beginning of the time-based data.</param>
        /// <param name="interval">The desired update interval for the medium.
        /// </param>
        /// <param name="logger">
        /// A function to write log messages. If the implementation does not log, it
        /// can discard invocations of this.
        /// </param>
        void WriteHistoricalData(IList<KeyValuePair<ITag, int>> tags, object[][] data,
            DateTime begin, TimeSpan interval, ILogger logger);

        /// <summary>
        /// Writes the current batch values of the given tags, while limiting the
        /// maximum amount of writes to the given index. Writes values based on a
        /// given timestamp.
        /// </summary>
        /// <param name="tags">
        /// The list of tags to write as well as their index in the given data array.
        /// </param>
        /// <param name="data">All data that has to be written.</param>
        /// <param name="batchId">The batch to write the values into.</param>
        /// <param name="hint">A timestamp of the batch start.</param>
        /// <param name="logger">
        /// A function to write log messages. If the implementation does not log, it
        /// can discard invocations of this.
        /// </param>
        void WriteBatchData(IList<KeyValuePair<ITag, int>> tags, object[] data, string batchId,
            DateTime hint,
            ILogger logger);
    }
}
