using System;
using System.Threading;
using System.Threading.Tasks;

namespace AuthLiteConfiguration {
    public static class AsyncHelper {
        /// <summary>
        /// Extension method to be able to await a 'CancellationToken'.
        /// The 'CancellationToken' class has a boolean property 'IsCancellationRequested' that works in synchronous code, but a more
        /// asynchronous-friendly approach is to allow the 'CancellationToken.WhenCanceled()' extension method to be awaited.
        /// </summary>
        /// <example>
        ///   CancellationTokenSource cts = new CancellationTokenSource();
        ///    
        ///   var task = Task.Run(async () =>
        ///   {
        ///       while(true)
        ///       {
        ///          Console.WriteLine("Beep");
        ///          await Task.Delay(1000);
        ///       }
        ///   }, cts.Token);
        ///   
        ///   // Add parameterless lambda expression as short circuit to break out of while loop.
        ///   // When token is canceled the lambda expression will exectue.
        ///   cts.Token.WhenCanceled().ContinueWith(_ => Console.WriteLine("Task was cancelled."));
        ///   
        ///   Console.ReadLine();
        ///   cts.Cancel();
        /// </example>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static Task WhenCanceled(this CancellationToken cancellationToken)
        {
            // The completion source is passed as callback state so the lambda captures nothing.
            var tcs = new TaskCompletionSource<bool>();

            // register a callback that completes the task when the token is canceled
            cancellationToken.Register(s => ((TaskCompletionSource<bool>)s).SetResult(true), tcs);

            return tcs.Task;
        }
    }
}
