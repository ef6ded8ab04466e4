/*
 * Supplies fixed production settings to the shared code: the notification hub connection string,
 * the API and identity server endpoints with the environment name, and whether to show the
 * return-to-login button.
 */
using System.Runtime.Serialization.Json;
using ZennoRel.Portable;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;
using MobileApps.Core.DataObjects;
using Xamarin.Forms.Internals;

namespace ZennoRel.Droid.Helpers
{
    [Preserve(AllMembers = true)]
    public class EnvironmentConfigurations : IEnvironmentConfigurations
    {
        public string AzureHubUrl => "Endpoint=sb://hub-ns.servicebus.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<shared-access-key>";

        /// <summary>
        /// Each read builds a new EndpointInfo, so a caller that changes it affects no one else.
        /// </summary>
        public EndpointInfo EndpointConfig => new EndpointInfo()
        {
            CurrentBaseUrl = "https://messaging.service.example/api/v2/",
            CurrentEnvironment = "Prod",
            CurrentIdentityServerUrl = "https://sts.service.example/core"
        };

        public bool ShouldShowReturnToLoginButton => false;
    }
}
