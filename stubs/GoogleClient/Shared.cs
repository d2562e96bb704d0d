// Stand-in for Plugin.GoogleClient.Shared (Google sign-in, not served here): the signed-in user
// and the sign-in errors that callers catch.
using System;

namespace Plugin.GoogleClient.Shared
{
    public class GoogleUser
    {
        /// <summary>
        /// The account's stable id; the same value as the token's "sub" claim.
        /// </summary>
        public string Id { get; set; }
    }

    /// <summary>
    /// Any sign-in failure; the more specific ones below derive from it.
    /// </summary>
    public class GoogleClientBaseException : Exception
    {
        public GoogleClientBaseException() : base("Google sign-in did not complete.") { }
        public GoogleClientBaseException(string message) : base(message) { }
    }

    public class GoogleClientSignInNetworkErrorException : GoogleClientBaseException
    {
        public GoogleClientSignInNetworkErrorException() : base("A network error stopped the sign-in. Try again.") { }
    }

    public class GoogleClientSignInCanceledErrorException : GoogleClientBaseException
    {
        public GoogleClientSignInCanceledErrorException() : base("The sign-in was cancelled.") { }
    }

    public class GoogleClientSignInInvalidAccountErrorException : GoogleClientBaseException
    {
        public GoogleClientSignInInvalidAccountErrorException() : base("The account given for the sign-in is not valid.") { }
    }

    public class GoogleClientSignInInternalErrorException : GoogleClientBaseException
    {
        public GoogleClientSignInInternalErrorException() : base("An internal error stopped the sign-in. Try again.") { }
    }

    public class GoogleClientNotInitializedErrorException : GoogleClientBaseException
    {
        public GoogleClientNotInitializedErrorException() : base("GoogleClientManager.Initialize must be called before signing in.") { }
    }
}
