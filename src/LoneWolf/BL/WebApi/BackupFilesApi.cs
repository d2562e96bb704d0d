/*
 * Talks to a backup web service over one shared HttpClient. Every call first gets a Google token
 * through TrySetupClient and sets it as the bearer header, then uploads, deletes or queries files.
 * Upload and delete calls stamp App.LastBackupTimestamp and clear App.LastBackupDone before
 * sending, then set LastBackupDone to the outcome. Except for the file deletion in
 * UploadBackupFile, failures are returned rather than thrown: CheckForErrors writes a non-success
 * HTTP status into the Response, and exceptions go to Crashes and come back as an Error holding
 * the exception message.
 */
using LoneWolf.Droid;
using LoneWolf.Helpers;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace LoneWolf.BL.WebApi
{
    public static class BackupFilesApi
    {
        /// <summary>
        /// Read once when the type initializes; if the variable is unset, a fixed default address
        /// is used, and later changes to the variable have no effect.
        /// </summary>
        private static readonly string ServerUrl = Environment.GetEnvironmentVariable("LONEWOLF_BACKUP_URL") ?? "https://backup-service.example/";
        /// <summary>
        /// One client serves every call for the whole app lifetime. Its Authorization header is a
        /// default header, so the token set by TrySetupClient applies to all later requests.
        /// Requests that run past 500 seconds throw, and the callers' catch blocks turn that into
        /// an error Response.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient
        {
            BaseAddress = new Uri(ServerUrl),
            Timeout = TimeSpan.FromSeconds(500)
        };

        #region Public Methods        
        /// <summary>
        /// Sends the file at path as a multipart part named "file" with the given file name, tagged
        /// with the current Unix time in milliseconds. The result succeeds only if both
        /// authentication and the server status succeed.
        /// </summary>
        public static async Task<Response> UploadFile(string path, string fileName)
        {            
            try
            {
                App.LastBackupDone = false;
                // The timestamp is recorded before authentication, so even a failed login leaves
                // App.LastBackupTimestamp updated and App.LastBackupDone false.
                long timestamp = SetupTimestamp();
                Response response = await TrySetupClient();
                if (!response.IsSuccessful)
                {
                    return response;
                }

                string url = $"/api/Files/UploadFile?unixTimeStamp={timestamp}";
                // The whole file is read into memory; a missing file throws here and ends in the
                // catch block.
                var fileContent = new ByteArrayContent(File.ReadAllBytes(path));
                fileContent.Headers.ContentDisposition =
                    new ContentDispositionHeaderValue("form-data")
                    {
                        Name = "file",
                        FileName = fileName
                    };

                fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                
                using (var formData = new MultipartFormDataContent())
                {
                    formData.Add(fileContent);
                    HttpResponseMessage serverResponse = await Client.PostAsync(url, formData);
                    // On a non-2xx status this fills response.Error, which turns IsSuccessful
                    // false; the same Response object from TrySetupClient is what gets returned.
                    CheckForErrors(serverResponse, response);
                }

                App.LastBackupDone = response.IsSuccessful;
                return response;
            }
            catch (Exception e)
            {
                // UserId is null when no Google user is signed in, because of the null-conditional
                // access.
                Crashes.TrackError(e, new Dictionary<string, string>()
                {
                    {"MethodName", "UploadFile"},
                    {"UserId", GoogleClientHelper.User?.Id}
                });

                return new Response
                {
                    Error = new ErrorData
                    {
                        Message = e.Message,
                    }
                };
            }
        }

        /// <summary>
        /// Uploads JSON text rather than a file from disk, stored under the profile name with the
        /// "Character_" prefix, so profile "Hero" is sent as "Character_Hero".
        /// </summary>
        public static async Task<Response> UploadFileForProfile(string jsonText, string fileName, string profileName)
        {
            try
            {
                App.LastBackupDone = false;
                long timestamp = SetupTimestamp();
                Response response = await TrySetupClient();
                if (!response.IsSuccessful)
                {
                    return response;
                }

                // The prefixed profile name is URL-encoded, so characters such as '&' or spaces
                // reach the server as they are.
                string url = $"api/Files/UploadFileForProfile?profileName={Uri.EscapeDataString(GetPrefixedProfileName(profileName))}&unixTimeStamp={timestamp}";
                // StringContent encodes the text as UTF-8; its default text/plain content type is
                // replaced two lines below.
                HttpContent fileContent = new StringContent(jsonText);
                fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "file", FileName = fileName };
                fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                
                using (var formData = new MultipartFormDataContent())
                {
                    formData.Add(fileContent);
                    HttpResponseMessage serverResponse = await Client.PostAsync(url, formData);
                    CheckForErrors(serverResponse, response);
                }

                App.LastBackupDone = response.IsSuccessful;
                return response;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string>()
                {
                    {"MethodName", "UploadFileForProfile"},
                    {"UserId", GoogleClientHelper.User?.Id}
                });

                return new Response
                {
                    Error = new ErrorData
                    {
                        Message = e.Message,
                    }
                };
            }
        }

        /// <summary>
        /// Same upload as UploadFile but to the backup endpoint, and the local file is removed
        /// afterwards whatever the outcome.
        /// </summary>
        public static async Task<Response> UploadBackupFile(string path, string fileName)
        {
            try
            {
                App.LastBackupDone = false;
                long timestamp = SetupTimestamp();
                Response response = await TrySetupClient();
                if (!response.IsSuccessful)
                {
                    return response;
                }

                string url = $"/api/Files/UploadBackupFile?unixTimeStamp={timestamp}";
                var fileContent = new ByteArrayContent(File.ReadAllBytes(path));
                fileContent.Headers.ContentDisposition =
                    new ContentDispositionHeaderValue("form-data")
                    {
                        Name = "file",
                        FileName = fileName
                    };

                fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                
                using (var formData = new MultipartFormDataContent())
                {
                    formData.Add(fileContent);
                    HttpResponseMessage serverResponse = await Client.PostAsync(url, formData);
                    CheckForErrors(serverResponse, response);
                }

                App.LastBackupDone = response.IsSuccessful;
                return response;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string>()
                {
                    {"MethodName", "UploadBackupFile"},
                    {"UserId", GoogleClientHelper.User?.Id}
                });

                return new Response
                {
                    Error = new ErrorData
                    {
                        Message = e.Message,
                    }
                };
            }
            finally
            {
                // Runs on every exit, including the early return after failed authentication and
                // the catch path. File.Delete does nothing for a missing file, but an exception
                // thrown here escapes to the caller.
                File.Delete(path);
            }
        }        

        /// <summary>
        /// Asks the server to remove a profile's stored data with an HTTP DELETE, and records the
        /// attempt in the same App backup flags as the uploads.
        /// </summary>
        public static async Task<Response> DeleteProfile(string profileName)
        {
            try
            {
                App.LastBackupDone = false;
                long timestamp = SetupTimestamp();
                Response response = await TrySetupClient();
                if (!response.IsSuccessful)
                {
                    return response;
                }

                // The prefixed name is escaped, so "My Hero" is sent as "Character_My%20Hero".
                string url = $"/api/Files/DeleteProfile?profileName={Uri.EscapeDataString(GetPrefixedProfileName(profileName))}&unixTimeStamp={timestamp}";

                HttpResponseMessage serverResponse = await Client.DeleteAsync(url);
                CheckForErrors(serverResponse, response);
                App.LastBackupDone = response.IsSuccessful;
                return response;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string>()
                {
                    {"MethodName", "DeleteProfile"},
                    {"UserId", GoogleClientHelper.User?.Id}
                });

                return new Response
                {
                    Error = new ErrorData
                    {
                        Message = e.Message,
                    }
                };
            }
        }

        /// <summary>
        /// Downloads the whole backup archive as bytes. Unlike the uploads, it sets no timestamp
        /// and leaves App.LastBackupDone alone.
        /// </summary>
        public static async Task<Response<byte[]>> DownloadBackupZip()
        {
            try
            {
                Response response = await TrySetupClient();
                if (!response.IsSuccessful)
                {
                    return new Response<byte[]>()
                    {
                        Error = response.Error
                    };
                }
                                
                // GetByteArrayAsync throws on a non-success status. Server errors therefore arrive
                // through the catch block, with the exception message and no status code, and
                // CheckForErrors is not involved.
                byte[] content = await Client.GetByteArrayAsync("/api/Files/DownloadBackupZip");

                return new Response<byte[]>()
                {
                    Data = content
                };
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string>()
                {
                    {"MethodName", "DownloadBackupZip"},
                    {"UserId", GoogleClientHelper.User?.Id}
                });

                return new Response<byte[]>()
                {
                    Error = new ErrorData
                    {
                        Message = e.Message,
                    }
                };
            }
        }

        public static async Task<Response<bool>> DoesBackupExist()
        {
            try
            {
                Response response = await TrySetupClient();
                if (!response.IsSuccessful)
                {
                    return new Response<bool>()
                    {
                        Error = response.Error
                    };
                }
                string serverResult = await Client.GetStringAsync($"/api/Files/DoesBackupExist");                
                // bool.TryParse ignores case and surrounding whitespace, so "true" and "True" both
                // give true. Any other text gives false as a successful result, not an error.
                bool resultMade = bool.TryParse(serverResult, out bool result);
                return new Response<bool>()
                {
                    Data = resultMade && result
                };
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string>()
                {
                    {"MethodName", "DoesBackupExist"},
                    {"UserId", GoogleClientHelper.User?.Id}
                });

                return new Response<bool>()
                {
                    Error = new ErrorData
                    {
                        Message = e.Message,
                    }
                };
            }
        }

        public static async Task<Response<long>> LastBackupTimestamp()
        {
            try
            {
                Response response = await TrySetupClient();
                if (!response.IsSuccessful)
                {
                    return new Response<long>()
                    {
                        Error = response.Error
                    };
                }
                string serverResult = await Client.GetStringAsync($"/api/Files/LastBackupTimestamp");
                // Non-numeric or out-of-range text makes long.Parse throw, and the catch block
                // turns that into an error Response.
                long result = long.Parse(serverResult);
                return new Response<long>()
                {
                    Data = result
                };
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string>()
                {
                    {"MethodName", "LastBackupTimestamp"},
                    {"UserId", GoogleClientHelper.User?.Id}
                });

                return new Response<long>()
                {
                    Error = new ErrorData
                    {
                        Message = e.Message,
                    }
                };
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Gets a token from GoogleClientHelper, which may refresh it or show a login, and installs
        /// it as the bearer header on the shared client. An empty or whitespace token gives an
        /// error Response; otherwise an empty successful Response comes back, and callers reuse it
        /// for their result.
        /// </summary>
        private static async Task<Response> TrySetupClient()
        {
            string activeToken = await GoogleClientHelper.GetActiveToken();
            if (string.IsNullOrWhiteSpace(activeToken))
            {
                return new Response
                {
                    Error = new ErrorData
                    {
                        Message = "Unable to authenticate with Google."
                    }
                };
            }

            Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", activeToken);
            return new Response();
        }

        /// <summary>
        /// "Hero" becomes "Character_Hero"; uploads and deletion use the same prefix, so both
        /// address the same server name.
        /// </summary>
        private static string GetPrefixedProfileName(string profileName)
        {
            return "Character_" + profileName;
        }

        /// <summary>
        /// Milliseconds since the Unix epoch in UTC, so 1.5 seconds after the epoch gives 1500. The
        /// value is stored in App.LastBackupTimestamp and also sent in the request URL.
        /// </summary>
        private static long SetupTimestamp()
        {
            long timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            App.LastBackupTimestamp = timestamp;
            App.LastBackupDone = false;
            return timestamp;
        }

        /// <summary>
        /// Any 2xx status leaves response untouched. Otherwise it stores the reason phrase and
        /// status code, and a 401 invalidates the cached token so the next GetActiveToken call logs
        /// in again.
        /// </summary>
        private static void CheckForErrors(HttpResponseMessage serverResponse, Response response)
        {
            if (!serverResponse.IsSuccessStatusCode)
            {
                response.Error = new ErrorData
                {
                    Message = serverResponse.ReasonPhrase,
                    StatusCode = serverResponse.StatusCode
                };

                if (serverResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    GoogleClientHelper.InvalidateToken();
                }
            }
        }
        #endregion
    }
}
