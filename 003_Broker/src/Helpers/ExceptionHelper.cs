/*
 * Joins an exception's message and stack trace into one text, separated by a newline.
 */
using System;
using Broker.BrokerTypes;

namespace Broker.Helpers
{
    static class ExceptionHelper
    {
        internal static string GetMessage(this Exception e)
        {
            return e.Message + Environment.NewLine + e.StackTrace;
        }
    }
}
