// A stand-in for FlaUI's waiting helpers, the members Browser.TaxControl calls: Retry repeats a
// check at an interval until it passes or the timeout ends; Wait lets input settle.
using System;
using System.Diagnostics;
using System.Threading;

namespace FlaUI.Core.Tools
{
    public class RetrySettings
    {
        public TimeSpan? Timeout { get; set; }

        public TimeSpan? Interval { get; set; }
    }

    public class RetryResult<T>
    {
        public T Result { get; set; }

        /// <summary>
        /// False when the timeout ended the retries.
        /// </summary>
        public bool Success { get; set; }
    }

    public static class Retry
    {
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan DefaultInterval = TimeSpan.FromMilliseconds(100);

        public static RetryResult<T> While<T>(Func<T> checkMethod, Func<T, bool> shouldRetry, TimeSpan? timeout = null, TimeSpan? interval = null)
        {
            var stopwatch = Stopwatch.StartNew();
            var result = new RetryResult<T>();
            while (true)
            {
                result.Result = checkMethod();
                if (!shouldRetry(result.Result))
                {
                    result.Success = true;
                    return result;
                }
                if (stopwatch.Elapsed >= (timeout ?? DefaultTimeout))
                {
                    return result;
                }
                Thread.Sleep(interval ?? DefaultInterval);
            }
        }

        public static RetryResult<T> WhileNull<T>(Func<T> checkMethod, TimeSpan? timeout = null, TimeSpan? interval = null)
        {
            return While(checkMethod, r => r == null, timeout, interval);
        }

        public static RetryResult<bool> WhileTrue(Func<bool> checkMethod, TimeSpan? timeout = null, TimeSpan? interval = null)
        {
            return While(checkMethod, r => r, timeout, interval);
        }

        public static T Find<T>(Func<T> searchMethod, RetrySettings retrySettings)
        {
            return WhileNull(searchMethod, retrySettings?.Timeout, retrySettings?.Interval).Result;
        }
    }
}

namespace FlaUI.Core.Input
{
    public static class Wait
    {
        /// <summary>
        /// No input queue exists here; it waits the given time, if any.
        /// </summary>
        public static void UntilInputIsProcessed(TimeSpan? waitTimeout = null)
        {
            if (waitTimeout.HasValue)
            {
                Thread.Sleep(waitTimeout.Value);
            }
        }
    }
}
