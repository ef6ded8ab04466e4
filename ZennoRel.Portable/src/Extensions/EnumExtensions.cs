/*
 * Maps an HTTP status code to ResponseStatusCode. 200 and 204 count as Success; 408, 503 and 504
 * count as Offline; 501 counts as NotImplemented. Every other code, listed or not, becomes
 * Exception.
 */
using System.Net;
using ZennoRel.Portable.Enums;

namespace ZennoRel.Portable.Extensions
{
    public static class EnumExtensions
    {
        public static ResponseStatusCode ToResponseStatusCode(this HttpStatusCode statuseCode)
        {
            switch (statuseCode)
            {
                case HttpStatusCode.NoContent:
                case HttpStatusCode.OK:
                    return ResponseStatusCode.Success;
                case HttpStatusCode.BadRequest:
                    return ResponseStatusCode.Exception;
                case HttpStatusCode.ExpectationFailed:
                    return ResponseStatusCode.Exception;
                case HttpStatusCode.Forbidden:
                    return ResponseStatusCode.Exception;
                // Timeouts and unavailability are reported as Offline, never Timeout; this mapping
                // never returns Timeout, NameResolution, BadRequest or NoLongerExists.
                case HttpStatusCode.GatewayTimeout:
                    return ResponseStatusCode.Offline;
                case HttpStatusCode.InternalServerError:
                    return ResponseStatusCode.Exception;
                case HttpStatusCode.MethodNotAllowed:
                    return ResponseStatusCode.Exception;
                case HttpStatusCode.NotFound:
                    return ResponseStatusCode.Exception;
                case HttpStatusCode.Redirect:
                    return ResponseStatusCode.Exception;
                case HttpStatusCode.RequestTimeout:
                    return ResponseStatusCode.Offline;
                case HttpStatusCode.ServiceUnavailable:
                    return ResponseStatusCode.Offline;
                case HttpStatusCode.Unauthorized:
                    return ResponseStatusCode.Exception;
                case HttpStatusCode.UnsupportedMediaType:
                    return ResponseStatusCode.Exception;
                case HttpStatusCode.NotImplemented:
                    return ResponseStatusCode.NotImplemented;
                // Any code not listed, including other 2xx codes such as 201 Created, falls
                // through to Exception.
                default:
                    return ResponseStatusCode.Exception;
            }
        }
    }
}
