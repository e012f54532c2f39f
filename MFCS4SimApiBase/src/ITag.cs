using System;

namespace MFCS4SimApi.Base {
    /// <summary>
    /// A representative of a sensor or actuator (or combination therof) that can
    /// report values.
    /// </summary>
    public interface ITag {
        /// <summary>
        /// The name is used to identify the tag. The name needs to be unique within
        /// a connection only. That means that tags from different connections are
        /// allowed to use the same name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The last time the value returned by this tag has changed. This allows to
        /// quickly find out whether a data change has occurred.
        /// </summary>
        DateTime UpdateTime { get; }

        /// <summary>
        /// Provides access to the interfaces used for communication with the tag.
        /// </summary>
        ITagIO TagIO { get; }

    }
}
