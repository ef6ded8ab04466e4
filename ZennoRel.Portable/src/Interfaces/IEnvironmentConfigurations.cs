/*
 * Environment settings: a hub URL, the endpoint configuration, and whether the return-to-login
 * button shows.
 */
using MobileApps.Core.DataObjects;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve(AllMembers = true)]
    public interface IEnvironmentConfigurations
    {
        string AzureHubUrl { get; }
        EndpointInfo EndpointConfig { get; }
        bool ShouldShowReturnToLoginButton { get; }
    }
}
