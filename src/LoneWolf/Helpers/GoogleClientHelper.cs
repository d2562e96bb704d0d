/*
 * Manages Google sign-in for web calls. GetActiveToken returns the plugin's current token, and
 * refreshes it whenever it is empty or its JWT expiry has passed: first by silent login, then by
 * interactive login if that fails. The expiry is read from the token itself into _jwtValidTo, and
 * InvalidateToken resets it so the next request forces a refresh. A semaphore lets only one caller
 * run this check-and-refresh at a time.
 */
using LoneWolf.Helpers.Alerts;
using Microsoft.AppCenter.Crashes;
using Microsoft.IdentityModel.Tokens;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Threading;
using System.Threading.Tasks;

namespace LoneWolf.Helpers
{
    public class GoogleClientHelper
    {
        internal static GoogleUser User { get; private set; }
        /// <summary>
        /// Starts as DateTime.MinValue, so the first GetActiveToken call always refreshes.
        /// </summary>
        private static DateTime _jwtValidTo;

        private static readonly SemaphoreSlim SemaphoreSlim = new SemaphoreSlim(1, 1);

        public static async Task<string> GetActiveToken()
        {
            await SemaphoreSlim.WaitAsync();
            try
            {
                // A token that expires at 10:00 UTC is reused at 09:59 and refreshed at 10:01.
                if (string.IsNullOrWhiteSpace(CrossGoogleClient.Current.ActiveToken) || _jwtValidTo < DateTime.UtcNow)
                {
                    // An exception from silent login, or from parsing the token in SetValidTo,
                    // falls back to interactive login. Exceptions that escape LoginAsync propagate
                    // once the semaphore is released.
                    try
                    {
                        await CrossGoogleClient.Current.SilentLoginAsync();
                        SetValidTo();
                    }
                    catch (Exception)
                    {
                        await LoginAsync();
                    }
                }

                // This may still be empty if login failed; TrySetupClient reports that as an
                // authentication error.
                return CrossGoogleClient.Current.ActiveToken;
            }
            finally
            {
                SemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Shows the interactive Google login, stores the signed-in user and reports whether User
        /// is set. Known plugin errors are shown to the user, and the internal ones are also sent
        /// to Crashes.
        /// </summary>
        public static async Task<bool> LoginAsync()
        {
            // The handler unsubscribes itself when it runs, and on success it records the new
            // token's expiry.
            CrossGoogleClient.Current.OnLogin += OnLoginCompleted;

            try
            {
                User = (await CrossGoogleClient.Current.LoginAsync()).Data;
            }
            catch (GoogleClientSignInNetworkErrorException ex)
            {
                await UserInterfaceHelper.DisplayAlert("Error", ex.Message, "OK");
            }
            catch (GoogleClientSignInCanceledErrorException ex)
            {
                await UserInterfaceHelper.DisplayAlert("Error", ex.Message, "OK");
            }
            catch (GoogleClientSignInInvalidAccountErrorException ex)
            {
                await UserInterfaceHelper.DisplayAlert("Error", ex.Message, "OK");
            }
            catch (GoogleClientSignInInternalErrorException ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>()
                {
                    {"MethodName", "LoginAsync"}
                });

                await UserInterfaceHelper.DisplayAlert("Error", ex.Message, "OK");
            }
            catch (GoogleClientNotInitializedErrorException ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>()
                {
                    {"MethodName", "LoginAsync"}
                });

                await UserInterfaceHelper.DisplayAlert("Error", ex.Message, "OK");
            }
            catch (GoogleClientBaseException ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>()
                {
                    {"MethodName", "LoginAsync"}
                });

                await UserInterfaceHelper.DisplayAlert("Error", ex.Message, "OK");
            }

            // User is assigned only on success, so after a caught error it keeps any earlier
            // value.
            return User != null;
        }

        public static void TryLogOut()
        {
            try
            {
                CrossGoogleClient.Current.Logout();
            }
            catch (Exception)
            {
            }            
        }

        private static async void OnLoginCompleted(object sender, GoogleClientResultEventArgs<GoogleUser> loginEventArgs)
        {
            if (loginEventArgs.Data == null)
            {
                await UserInterfaceHelper.DisplayAlert("Error", loginEventArgs.Message, "OK");
            }
            else
            {
                SetValidTo();
            }
            CrossGoogleClient.Current.OnLogin -= OnLoginCompleted;
        }

        /// <summary>
        /// Decodes the active token as a JWT without checking its signature, and takes its ValidTo
        /// expiry in UTC.
        /// </summary>
        private static void SetValidTo()
        {
            _jwtValidTo = new JwtSecurityTokenHandler().ReadJwtToken(CrossGoogleClient.Current.ActiveToken).ValidTo;
        }

        public static void InvalidateToken()
        {
            _jwtValidTo = DateTime.MinValue;
        }
    }
}
