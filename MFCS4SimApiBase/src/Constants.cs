using System;

namespace MFCS4SimApi.Base
{
    /// <summary>
    /// Provides a list of constants to be used by the API.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Defines an 'empty' timestamp:<br/>
        /// Monday, 01 January 0001 00:00:00,0000000
        /// </summary>
        /// <remarks>
        /// This timestamp will be used as an invalid timestamp if no valid data is
        /// available.
        /// </remarks>
        public static readonly DateTime EmptyDateTime =
            new DateTime(0L, DateTimeKind.Utc);
    }
}
