/*
 * Wraps two HttpClient instances for JSON calls to a backend. The main client has the settings'
 * base URL plus Accept, bearer-token and Accept-Language headers; the second is a bare client for
 * absolute URLs. The public get and post methods pick a client by useMainClient and run the
 * request through a Polly timeout wrapped around a retry policy. Each attempt is logged to App
 * Center Analytics under the caller's member name, and failures or non-success status codes become
 * exceptions. Header state lives on the main client and is rebuilt whenever the settings raise a
 * change for CurrentToken.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Serialization;
using MobileApps.Core.Extensions;
using MobileApps.Core.Identity;
using MobileApps.Core.Interfaces;
using Polly;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;

namespace ZennoRel.Portable.Helpers
{
    public class HttpHelper : IHttpHelper
    {
        /// <summary>
        /// Format string whose placeholder takes the requested URL; used when a response body comes
        /// back blank.
        /// </summary>
        const string ApiErrorMessage = "Error with an API call. Url: {0}";

        readonly INativeHandler m_NativeHandler;
        readonly ISettingsViewModel m_SettingsViewModel;

        HttpClient m_Client;
        /// <summary>
        /// Has no BaseAddress and never gets the headers set in UpdateHeaders, so callers passing
        /// useMainClient false need absolute URLs.
        /// </summary>
        HttpClient m_ClientWithoutHeadersOrBaseAddress;

        public HttpHelper(ISettingsViewModel settingsViewModel, INativeHandler nativeHandler)
        {
            m_SettingsViewModel = settingsViewModel;
            m_NativeHandler = nativeHandler;

            // Subscribed before InitClient runs; the handler reacts only to CurrentToken changes.
            m_SettingsViewModel.PropertyChanged += OnSettingsPropertyChanged;

            // Throws InvalidOperationException when no base URL is set, so construction fails in
            // that case.
            InitClient();
        }

        public async Task<T> GetAsync<T>(
            string url,
            [CallerMemberName] string memberName = "",
            bool useMainClient = true)
        {
            // Throws if every attempt fails or the final status code is not a success, so only
            // success responses reach the body read.
            var response = await GetAsyncInternal(url, memberName, useMainClient);

            var result = await response.Content.ReadAsStringAsync();

            // An empty or blank body is treated as an error rather than deserialized to
            // default(T).
            if (result.IsBlank())
                throw new Exception(string.Format(ApiErrorMessage, url));

            // Uses Json.NET's default settings; the IgnorePropertiesContract resolver from
            // GetSettings applies only to posted bodies.
            return JsonConvert.DeserializeObject<T>(result);
        }

        public async Task<byte[]> GetBytesAsync(
            string url, 
            [CallerMemberName] string memberName = "",
            bool useMainClient = true)
        {
            var response = await GetAsyncInternal(url, memberName, useMainClient);

            // No blank check here, so an empty body gives an empty array.
            return await response.Content.ReadAsByteArrayAsync();
        }

        public HttpClient GetClient()
        {
            // Returns the main client itself, so header changes made through it affect every later
            // call from this helper.
            return m_Client;
        }

        public async Task<T> PostAsync<T>(
            object objectToPost, 
            string url, 
            [CallerMemberName] string memberName = "",
            bool useMainClient = true)
        {
            var response = await PostAsyncInternal(objectToPost, url, memberName, useMainClient);

            var result = await response.Content.ReadAsStringAsync();

            if (result.IsBlank())
                throw new Exception(string.Format(ApiErrorMessage, url));

            return JsonConvert.DeserializeObject<T>(result);
        }

        public async Task PostAsync(
            object objectToPost, 
            string url, 
            [CallerMemberName] string memberName = "",
            bool useMainClient = true)
        {
            // The response body is not read; only a failure surfaces, as an exception.
            await PostAsyncInternal(objectToPost, url, memberName, useMainClient);
        }

        static IAsyncPolicy<HttpResponseMessage> GetTimeoutPolicy()
        {
            // Builds a 60-second timeout typed for HttpResponseMessage results.
            return Policy.TimeoutAsync<HttpResponseMessage>(TimeSpan.FromSeconds(60));
        }

        async Task<HttpResponseMessage> GetAsyncInternal(
            string url,
            string memberName,
            bool useMainClient)
        {
            var client = useMainClient ? m_Client : m_ClientWithoutHeadersOrBaseAddress;

            // Catches any exception from the delegate and retries 5 times, 2 seconds apart, for up
            // to 6 attempts. A non-success status is returned rather than thrown, so it is not
            // retried.
            var waitAndRetryPolicy = Policy
                                     .Handle<Exception>()
                                     .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(2));

            // The timeout is the outer policy, so its 60 seconds span the whole retry sequence
            // including waits; this is separate from each client's own 60-second per-request
            // Timeout.
            var combinedPolicy = Policy.WrapAsync(Policy.TimeoutAsync(60), waitAndRetryPolicy);

            // ExecuteAndCaptureAsync reports the outcome instead of throwing, so the last
            // exception is rethrown by hand below.
            var policyResult = await combinedPolicy.ExecuteAndCaptureAsync(async () =>
            {
                // Runs inside the delegate, so one event is tracked per attempt, retries included;
                // a blank member name skips logging.
                if (!memberName.IsBlank())
                {
                    var log = memberName + " called:";
                    // A null URL is logged as an empty string.
                    var data = new Dictionary<string, string> { { "GetAsyncInternal", url ?? "" } };
                    Analytics.TrackEvent(log, data);
                }

                return await client.GetAsync(url);
            });

            if (policyResult.FinalException != null)
                throw policyResult.FinalException;

            // Example: a 404 on the first attempt comes straight here and throws with the caller's
            // name and NotFound, without any retry.
            if (!policyResult.Result.IsSuccessStatusCode)
                throw new Exception($"A call from {memberName} failed with status code {policyResult.Result.StatusCode}");

            return policyResult.Result;
        }

        JsonSerializerSettings GetSettings()
        {
            // Builds fresh settings per call, carrying the IgnorePropertiesContract resolver used
            // when serializing post bodies.
            return new JsonSerializerSettings
            {
                ContractResolver = new IgnorePropertiesContract(),
            };
        }

        void InitClient()
        {
            var url = m_SettingsViewModel.CurrentBaseUrl;

            if (url.IsBlank())
                throw new InvalidOperationException("No Environment Set!");

            // When a native handler is present, both clients are built on the handler returned by
            // GetHandler.
            m_Client = m_NativeHandler.IsNull() ? new HttpClient() : new HttpClient(m_NativeHandler.GetHandler);
            m_Client.BaseAddress = new Uri(url);

            m_ClientWithoutHeadersOrBaseAddress = m_NativeHandler.IsNull()
                ? new HttpClient()
                : new HttpClient(m_NativeHandler.GetHandler);

            // Per-request limit; a single request that exceeds it throws and then counts as a
            // retryable failure.
            m_Client.Timeout = TimeSpan.FromSeconds(60);
            m_ClientWithoutHeadersOrBaseAddress.Timeout = TimeSpan.FromSeconds(60);

            UpdateHeaders();
        }

        void OnSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only token changes refresh the headers; a change to CultureCode alone takes effect
            // at the next token change.
            if (propertyChangedEventArgs.PropertyName != nameof(m_SettingsViewModel.CurrentToken))
                return;

            UpdateHeaders();
        }

        async Task<HttpResponseMessage> PostAsyncInternal(
            object objectToPost,
            string url,
            string memberName,
            bool useMainClient)
        {
            // Serialized once, before the policy runs; each attempt sends the JSON in a content
            // object of its own, since a sent content may be disposed.
            var json = JsonConvert.SerializeObject(objectToPost, GetSettings());

            var client = useMainClient ? m_Client : m_ClientWithoutHeadersOrBaseAddress;
            var waitAndRetryPolicy = Policy
                                     .Handle<Exception>()
                                     .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(2));

            // Same layering as the GET path, but the overall timeout is 100 seconds.
            var combinedPolicy = Policy.WrapAsync(Policy.TimeoutAsync(100), waitAndRetryPolicy);

            var policyResult = await combinedPolicy.ExecuteAndCaptureAsync(async () =>
            {
                if (!memberName.IsBlank())
                {
                    var log = memberName + " called:";
                    // The posted object is logged through its ToString.
                    var data = new Dictionary<string, string> {{ "PostAsyncInternal", $"{objectToPost}"}};
                    Analytics.TrackEvent(log, data);
                }

                // Wraps the JSON built once above in a new StringContent for each attempt.
                return await client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));
            });

            if (policyResult.FinalException != null)
                throw policyResult.FinalException;

            if (!policyResult.Result.IsSuccessStatusCode)
                throw new Exception($"A call from {memberName} failed with status code {policyResult.Result.StatusCode}");

            return policyResult.Result;
        }


        /// <summary>
        /// Touches only the main client; the bare client keeps its default headers.
        /// </summary>
        void UpdateHeaders()
        {
            // Accept is cleared before the types are re-added, so repeated refreshes don't
            // accumulate duplicate media types.
            m_Client.DefaultRequestHeaders.Accept.Clear();
            m_Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/json"));
            m_Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/html"));
            m_Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("image/*"));
            // Removing the header first means each refresh replaces it rather than appending; when
            // CultureCode is blank it stays absent.
            m_Client.DefaultRequestHeaders.Remove("Accept-Language");

            var token = m_SettingsViewModel.CurrentToken;
            // A null token also clears the header, so no request goes out with a dropped token.
            if (token != null)
                m_Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.AccessToken);
            else
                m_Client.DefaultRequestHeaders.Authorization = null;

            var cultureCode = m_SettingsViewModel.CultureCode;

            if (!cultureCode.IsBlank())
                m_Client.DefaultRequestHeaders.Add("Accept-Language", cultureCode);
        }
    }
}
