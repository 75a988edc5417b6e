/*
 * Supplies a Json.NET error callback that marks every error as handled so deserialization
 * continues.
 */
using System;
using Newtonsoft.Json.Serialization;

namespace Reiboot.Manager
{
    public class JsonErrorHandler
    {
        public static void IgnoreError(Object sender, ErrorEventArgs errorArgs)
        {
            errorArgs.ErrorContext.Handled = true;
        }
    }
}
