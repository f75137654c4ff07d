namespace Rensaria.Services.Internals
{
    /// <summary>
    /// Only Ok is numbered explicitly; the rest follow in order, so reordering changes their
    /// values.
    /// </summary>
    public enum GmsDetailsResultStatus
    {
        /// <summary>
        /// Indicates that no errors occurred; the place was successfully detected
        /// and at least one result was returned.
        /// </summary>
        Ok = 0,

        /// <summary>
        /// Indicates a server-side error; trying again may be successful.
        /// </summary>
        UnknownError,

        /// <summary>
        /// Indicates that the search was successful but returned no results. This may occur if the
        /// search was passed a driving directions request between two remote locations or a rectangle
        /// in the middle of the ocean, for instance.
        /// </summary>
        ZeroResults,

        /// <summary>
        /// Indicates that you are over your quota.
        /// </summary>
        OverQueryLimit,

        /// <summary>
        /// Indicates that your request was denied, generally because of lack of an invalid
        /// <code>key</code> parameter.
        /// </summary>
        RequestDenied,

        /// <summary>
        /// Generally indicates that the query (<code>address</code>,
        /// <code>components</code> or <code>latlng</code> is missing.
        /// </summary>
        InvalidRequest,

        /// <summary>
        /// The referenced location could not be found at the time of the request.
        /// </summary>
        NotFound,

        /// <summary>
        /// Any status code not documented in the Google Maps API.
        /// </summary>
        UnknownStatus,
    }
}
