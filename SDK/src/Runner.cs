using System;
using System.Threading;
using Cane;

namespace SDK
{
    public static class Runner
    {
        /// <summary>
        /// Runs the action; a retryable action that throws runs again as its Retry says, and the
        /// last error reaches the caller.
        /// </summary>
        public static void Run(IAction action, IContext scope)
        {
            var retryable = action as IRetryableAction;
            var retry = retryable == null ? null : retryable.Retry;
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    action.Run(scope);
                    return;
                }
                catch (Exception e)
                {
                    if (e is ThreadInterruptedException || retry == null || attempt >= retry.Count)
                        throw;
                    Logger.LogMessage(string.Format("{0} failed: '{1}', retry {2} of {3} in {4}.", action.Title, e.Message, attempt + 1, retry.Count, retry.Delay), true);
                    Thread.Sleep(retry.Delay.MillisecondsToWait());
                }
            }
        }
    }
}
