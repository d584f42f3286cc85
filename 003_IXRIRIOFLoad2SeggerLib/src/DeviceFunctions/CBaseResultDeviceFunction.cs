namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    /// <summary>
    /// Adds a typed result; callers should read it only when statusInfo reports NOERROR, because a
    /// failed run may leave it at a previous or default value.
    /// </summary>
    public abstract class CBaseResultDeviceFunction<TResult> : CBaseDeviceFunction
    {
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        public TResult result { get; set; }
    }
}
