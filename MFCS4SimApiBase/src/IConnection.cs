using System;
using System.Collections.Generic;

namespace MFCS4SimApi.Base {
    /// <summary>
    /// A representation of a link to another system. The system can represents an
    /// OPC server or a mock service. The IO operations need to be implemented
    /// specific to the system.
    /// </summary>
    public interface IConnection : IDisposable {
        /// <summary>
        /// Represents a timestamp that can be used as a reference in time bound
        /// operations.
        /// </summary>
        DateTime CurrentTime { get; }

        /// <summary>
        /// The parent nodes of the connected node.
        /// </summary>
        IList<INode> Nodes { get; }

        /// <summary>
        /// Read the current value of a number of tags from the connected node.
        /// </summary>
        /// <param name="tags">A list of tags to retrieve.</param>
        /// <param name="data">The array with values. Needs to be an array of
        /// nullable values.</param>
        void ReadCurrentData(ITag[] tags, object[] data);

        /// <summary>
        /// Read the historical data of a number of tags from the connected node.
        /// </summary>
        /// <param name="tags">A list of tags to retrieve.</param>
        /// <param name="data">
        /// A two-dimensional array with values. One dimension reflect the time index,
        /// the other dimension reflects the single tags. All values will have to be
        /// nullable values.
        /// </param>
        /// <param name="begin">The beginning of data to fetch.</param>
        /// <param name="interval">The interval of values to fetch.</param>
        void ReadHistoricalData(ITag[] tags, object[][] data, DateTime begin,
            TimeSpan interval);
        /// <summary>
        /// Reads one value per tag from the batch named by batchId into data. The hint gives the
        /// time of the batch's execution, as in INode.GetBatchInfo.
        /// </summary>
        void ReadBatchData(ITag[] tags, object[] data, string batchId,
            DateTime hint);
        /// <summary>
        /// Same batch addressing as ReadBatchData, but the result is a jagged array, so each tag
        /// can receive several values.
        /// </summary>
        void ReadDiscreteData(ITag[] tags, object[][] data, string batchId,
            DateTime hint);

        /// <summary>
        /// Writes the historical data of a number of tags to the connected node.
        /// </summary>
        /// <param name="tags">A list of tags to write.</param>
        /// <param name="data">
        /// A two-dimensional array with values. One dimension reflect the time index,
        /// the other dimension reflects the single tags. All values will have to be
        /// nullable values.
        /// </param>
        /// <param name="begin">The beginning of data to write.</param>
        /// <param name="interval">The interval of data to write.</param>
        void WriteHistoricalData(ITag[] tags, object[][] data, DateTime begin,
            TimeSpan interval);
        /// <summary>
        /// Write counterpart of ReadBatchData: data holds one value per tag for the batch named by
        /// batchId, and hint gives its time.
        /// </summary>
        void WriteBatchData(ITag[] tags, object[] data, string batchId,
            DateTime hint);
    }
}
