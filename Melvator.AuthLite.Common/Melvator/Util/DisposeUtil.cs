using System;

namespace Melvator.Util
{
    /// <summary>
    /// Releases objects without letting a failure escape.
    /// </summary>
    public static class DisposeUtil
    {
        /// <summary>
        /// Disposes an <see cref="IDisposable"/> and zeroes a byte array; null and other
        /// objects are left alone. Errors are swallowed.
        /// </summary>
        public static void SafeDispose(this object o)
        {
            try
            {
                byte[] bytes = o as byte[];
                if (bytes != null)
                {
                    Array.Clear(bytes, 0, bytes.Length);
                }

                IDisposable disposable = o as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
