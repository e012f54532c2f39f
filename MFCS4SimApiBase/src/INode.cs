using System;
using System.Collections.Generic;

namespace MFCS4SimApi.Base {
    /// <summary>
    /// Represents a device or mock-up at any level of the system.
    /// </summary>
    /// <remarks>
    /// Nodes are arranged in a tree structure. It is assumed every device has one
    /// parent node.
    /// </remarks>
    public interface INode {
        /// <summary>
        /// A name to refer to the node to the user. The name needs to be unique in
        /// the tree as to allow for unambiguous access to the node, using just its
        /// name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// All child nodes, if any.
        /// </summary>
        /// <remarks>The list of child nodes cannot be expected to be static.</remarks>
        IList<INode> Nodes { get; }

        /// <summary>
        /// All the tags available to that node.
        /// </summary>
        IList<ITag> Tags { get; }

        /// <summary>
        /// Retrieves the list of batches active on the node in a given timeframe.
        /// </summary>
        /// <param name="beginTime">The beginning of the timeframe.</param>
        /// <param name="endTime">The end of the timeframe.</param>
        /// <returns>A list of batches that were active during that time.</returns>
        IList<BatchInfo> GetActiveBatches(DateTime beginTime, DateTime endTime);

        /// <summary>
        /// Retrieves information about a specific batch, including start and end
        /// times, its name and other metadata.
        /// </summary>
        /// <param name="batchId">The name of the batch to retrieve.</param>
        /// <param name="hint">A hint for the time of execution of the batch.
        /// </param>
        /// <returns>All information available about the requested batch.
        /// </returns>
        BatchInfo GetBatchInfo(string batchId, DateTime hint);
    }
}
