/*
 * Reports errors to App Center Crashes as handled errors and wraps plain messages in a private
 * exception type so they are tracked the same way. The Track and TrackPage methods do nothing.
 */
using System;
using MobileApps.Core.Interfaces;
using Microsoft.AppCenter.Crashes;

namespace ZennoRel.Portable.Helpers
{
    public class ErrorHandler : IErrorHandler
    {
        class MessageLogException : Exception
        {
            internal MessageLogException(string message) : base(message) { }
        }

        public void LogException(Exception ex)
        {
            Crashes.TrackError(ex);
        }

        public void LogMessage(string message)
        {
            Crashes.TrackError(new MessageLogException(message));
        }

        public void Track(string trackIdentifier)
        {
        }

        public void Track(string trackIdentifier, string key, string value)
        {
        }

        public void TrackPage(string page, string id)
        {
        }
    }
}
