// Stand-in for Plugin.GoogleClient (Google sign-in, not served here): a plain stand-in that signs
// in one local user, named by the LONEWOLF_GOOGLE_USER environment variable ("local-user" when
// unset), and gives it an unsigned JWT with "sub" (the user id) and "exp" claims.
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Microsoft.IdentityModel.Tokens;
using Plugin.GoogleClient.Shared;

namespace Plugin.GoogleClient
{
    public class GoogleClientResultEventArgs<T> : EventArgs
    {
        public GoogleClientResultEventArgs(T data, string message)
        {
            Data = data;
            Message = message;
        }

        public T Data { get; private set; }

        public string Message { get; private set; }
    }

    public class GoogleResponse<T>
    {
        public GoogleResponse(GoogleClientResultEventArgs<T> args)
        {
            Data = args.Data;
            Message = args.Message;
        }

        public T Data { get; private set; }

        public string Message { get; private set; }
    }

    public interface IGoogleClientManager
    {
        /// <summary>
        /// Raised after each successful sign-in, once <see cref="ActiveToken"/> is set.
        /// </summary>
        event EventHandler<GoogleClientResultEventArgs<GoogleUser>> OnLogin;

        /// <summary>
        /// The signed-in user's ID token, or null when no one is signed in.
        /// </summary>
        string ActiveToken { get; }

        Task<GoogleResponse<GoogleUser>> LoginAsync();

        Task<GoogleResponse<GoogleUser>> SilentLoginAsync();

        void Logout();
    }

    public static class CrossGoogleClient
    {
        public static IGoogleClientManager Current { get; } = new GoogleClientManager();
    }

    public class GoogleClientManager : IGoogleClientManager
    {
        /// <summary>
        /// How long a token stays valid, as for a Google ID token.
        /// </summary>
        private static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

        private static readonly object Sync = new object();
        private static Activity _activity;
        private static int _requestCode;
        private static TaskCompletionSource<GoogleResponse<GoogleUser>> _pendingLogin;
        private static string _activeToken;

        internal GoogleClientManager()
        {
        }

        public event EventHandler<GoogleClientResultEventArgs<GoogleUser>> OnLogin;

        public string ActiveToken
        {
            get
            {
                lock (Sync)
                {
                    return _activeToken;
                }
            }
        }

        /// <summary>
        /// Must be called (by the activity) before any sign-in; the activity's results with
        /// <paramref name="requestCode"/> are to be passed to <see cref="OnAuthCompleted"/>.
        /// </summary>
        public static void Initialize(Activity activity, string serverClientId = null, string clientId = null, string[] scopes = null, string accountName = null, int requestCode = 9637)
        {
            lock (Sync)
            {
                _activity = activity;
                _requestCode = requestCode;
            }
        }

        /// <summary>
        /// Interactive sign-in: opens the account chooser and completes when its result comes back
        /// through <see cref="OnAuthCompleted"/>. The stand-in chooser has one account and picks it
        /// at once.
        /// </summary>
        public Task<GoogleResponse<GoogleUser>> LoginAsync()
        {
            TaskCompletionSource<GoogleResponse<GoogleUser>> login;
            int requestCode;
            lock (Sync)
            {
                if (_activity == null)
                {
                    throw new GoogleClientNotInitializedErrorException();
                }
                login = new TaskCompletionSource<GoogleResponse<GoogleUser>>();
                _pendingLogin = login;
                requestCode = _requestCode;
            }

            OnAuthCompleted(requestCode, Result.Ok, null);
            return login.Task;
        }

        /// <summary>
        /// Signs the device's account in without asking.
        /// </summary>
        public Task<GoogleResponse<GoogleUser>> SilentLoginAsync()
        {
            lock (Sync)
            {
                if (_activity == null)
                {
                    throw new GoogleClientNotInitializedErrorException();
                }
            }
            return Task.FromResult(new GoogleResponse<GoogleUser>(SignIn()));
        }

        /// <summary>
        /// Forgets the token; the next request signs in again.
        /// </summary>
        public void Logout()
        {
            lock (Sync)
            {
                _activeToken = null;
            }
        }

        /// <summary>
        /// Completes the pending interactive sign-in with the account chooser's result: Ok signs
        /// the account in, anything else cancels. Results for other request codes are not ours.
        /// </summary>
        public static void OnAuthCompleted(int requestCode, Result resultCode, Intent data)
        {
            TaskCompletionSource<GoogleResponse<GoogleUser>> login;
            lock (Sync)
            {
                if (requestCode != _requestCode || _pendingLogin == null)
                {
                    return;
                }
                login = _pendingLogin;
                _pendingLogin = null;
            }

            if (resultCode == Result.Ok)
            {
                login.TrySetResult(new GoogleResponse<GoogleUser>(((GoogleClientManager)CrossGoogleClient.Current).SignIn()));
            }
            else
            {
                login.TrySetException(new GoogleClientSignInCanceledErrorException());
            }
        }

        private GoogleClientResultEventArgs<GoogleUser> SignIn()
        {
            string userId = Environment.GetEnvironmentVariable("LONEWOLF_GOOGLE_USER");
            if (string.IsNullOrWhiteSpace(userId))
            {
                userId = "local-user";
            }

            // Unsigned: alg "none" and an empty signature part.
            var header = new JwtHeader
            {
                { JwtHeaderParameterNames.Alg, SecurityAlgorithms.None },
                { JwtHeaderParameterNames.Typ, "JWT" }
            };
            var payload = new JwtPayload
            {
                { JwtRegisteredClaimNames.Sub, userId },
                { JwtRegisteredClaimNames.Exp, EpochTime.GetIntDate(DateTime.UtcNow.Add(TokenLifetime)) }
            };
            string token = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(header, payload));
            lock (Sync)
            {
                _activeToken = token;
            }

            var args = new GoogleClientResultEventArgs<GoogleUser>(new GoogleUser { Id = userId }, "Signed in.");
            OnLogin?.Invoke(this, args);
            return args;
        }
    }
}
