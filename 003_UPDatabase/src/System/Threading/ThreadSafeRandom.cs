/*
 * Lets several threads draw random numbers at once by giving each thread its own Random, created
 * the first time that thread asks for a value. The overrides here each forward to the calling
 * thread's instance. Disposing releases the per-thread holder.
 */
using System;
using System.Security.Cryptography;
using System.Threading;

namespace System.Threading
{
    public class ThreadSafeRandom : Random, IDisposable
    {
        private static readonly RNGCryptoServiceProvider _global =
                               new RNGCryptoServiceProvider();

        /// <summary>
        /// Each per-thread Random is seeded from four bytes of the one shared cryptographic
        /// generator, so threads created at the same moment still get their own seeds.
        /// </summary>
        private ThreadLocal<Random> _local = new ThreadLocal<Random>(() =>
        {
            byte[] buffer = new byte[4];
            _global.GetBytes(buffer);
            return new Random(BitConverter.ToInt32(buffer, 0));
        });

        public override int Next() { return _local.Value.Next(); }

        public override int Next(int maxValue)
        {
            return _local.Value.Next(maxValue);
        }

        public override int Next(int minValue, int maxValue)
        {
            return _local.Value.Next(minValue, maxValue);
        }

        public override double NextDouble()
        {
            return _local.Value.NextDouble();
        }

        public override void NextBytes(byte[] buffer)
        {
            _local.Value.NextBytes(buffer);
        }
        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit Dispose path releases _local; the finalizer passes false and releases
        /// nothing. After disposal, reading _local.Value throws ObjectDisposedException.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_local != null)
                    _local.Dispose();
            }
        }

        ~ThreadSafeRandom()
        {
            Dispose(false);
        }

        #endregion
    }
}
