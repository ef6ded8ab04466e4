using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    /// <summary>
    /// URLs are relative to the settings' base URL on the main client; with useMainClient false
    /// they must be absolute.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IHttpHelper
    {
        Task<T> GetAsync<T>(string url, [CallerMemberName] string memberName = "", bool useMainClient = true);

        HttpClient GetClient();

        Task PostAsync(object objectToPost, string url, [CallerMemberName] string memberName = "", bool useMainClient = true);
    }
}
