// Stands in for the maker's storage library: helpers of its root namespaces (Shared, Shared.Storage, Shared.Storage.Tracer).
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Shared
{
    public static class CallLogger
    {
        // A logging scope named after the calling method.
        public static IDisposable LogMethodCall([CallerMemberName] string methodName = null)
        {
            return Shared.Storage.Tracer.Trace.WithContext(methodName);
        }
    }
}

namespace Shared.Storage
{
    public static class JsonSerialization
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        public static readonly JsonSerializerSettings UTF8IncludeNulls = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Include
        };
    }
}

namespace Shared.Storage.Tracer
{
    public static class Trace
    {
        public static IDisposable WithContext(string context)
        {
            return Oblatix.ManicTime.Shared.OperationScope.Begin(context, null);
        }
    }
}
