/*
 * Logger for FFImageLoading that discards every debug and error message, including any exceptions.
 */
using System;
using FFImageLoading.Helpers;
using ZennoRel.Portable.Interfaces;

namespace ZennoRel.Portable.Helpers
{
    public class FFImageLogger : IFFImageLogger, IMiniLogger
    {
        public void Debug(string message)
        {
        }

        public void Error(string errorMessage)
        {
        }

        public void Error(string errorMessage, Exception ex)
        {
        }
    }
}
