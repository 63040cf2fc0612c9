// Stand-in for the Android platform: counts the app's HTTP requests in flight (from HttpClient's
// diagnostic events), so the device's "wait" also waits for answers the screen is waiting for.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.StandIn
{
    internal sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int inFlight;
        static int started;

        public static int InFlight => Volatile.Read(ref inFlight);

        public static void Start()
        {
            if (Interlocked.Exchange(ref started, 1) == 0)
            {
                DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
            }
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
            }
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start") { Interlocked.Increment(ref inFlight); }
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") { Interlocked.Decrement(ref inFlight); }
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }
}
