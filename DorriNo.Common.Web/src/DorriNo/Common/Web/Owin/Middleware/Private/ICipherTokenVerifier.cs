namespace DorriNo.Common.Web.Owin.Middleware.Private {
    /// <summary>
    /// This token store verifier class should be used for non-persistent web 
    /// service requests while using a ciphered token with timestamp and unique ID.
    /// 
    /// It enables one time usage for a token and rejects if the token is invalidated 
    /// in the store (using the unique ID of the token).
    /// 
    /// The timestamp can be used to expire a token. It is recommended to use a 
    /// short time between the timestamp for freshness.
    /// </summary>
    public interface ICipherTokenVerifier {
        /// <summary>
        /// useGuid enables the one-time check on the token's unique ID. When it is false, only the
        /// timestamp is checked.
        /// </summary>
        bool VerifyToken(string tokenString, bool useGuid);
    }
}
