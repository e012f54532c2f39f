using System;

namespace MFCS4SimApi.Base {
    /// <summary>
    /// Provides all properties to describe a running or completed batch.
    /// </summary>
    /// <remarks>See also: <seealso cref="INode"/>.</remarks>
    public readonly struct BatchInfo {
        /// <summary>
        /// Creates an object to store all information necessary to describe a
        /// batch.
        /// </summary>
        /// <param name="name">A name to identify the batch on the node.</param>
        /// <param name="beginTime">The start of the batch execution.</param>
        /// <param name="endTime">The (expected) end of the batch execution.</param>
        public BatchInfo(string name, DateTime beginTime, DateTime endTime) {
            // No checks are made here: name may be null or empty, and endTime is not compared with
            // beginTime.
            Name = name;
            BeginTime = beginTime;
            // The two-argument constructor passes Constants.EmptyDateTime here, so an EndTime of
            // tick 0 (UTC) marks an end that is not known.
            EndTime = endTime;
        }

        /// <summary>
        /// Creates an object to store just the name of the batch.
        /// </summary>
        /// <param name="name">A name to identify the batch on the node.</param>
        /// <param name="begin">
        /// A timestamp with the begin of the batch execution.
        /// </param>
        public BatchInfo(string name, DateTime begin) : this(name, begin,
            Constants.EmptyDateTime) {
            /* No specific stuff other than delegating to main constructor. */
        }

        /// <summary>
        /// A name to idenfify the batch on the node or on MES level. This is the
        /// main way to identify a batch and its data.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Start time of the batch, on the node or synchronised with MES level.
        /// </summary>
        public DateTime BeginTime { get; }

        /// <summary>
        /// End time of the batch, on the node or synchronised with MES level.
        /// </summary>
        public DateTime EndTime { get; }

        /// <summary>
        /// An empty batch information. This is a helper to avoid implementors
        /// having to deal with null-return values.
        /// </summary>
        public static readonly BatchInfo Empty =
            new BatchInfo("", Constants.EmptyDateTime);
    }
}
