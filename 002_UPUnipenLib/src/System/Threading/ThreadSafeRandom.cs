/*
 * Provides a Random that can be called from several threads. Each thread lazily gets its own
 * Random, seeded with four bytes from one shared cryptographic generator, and every overridden
 * method forwards to the calling thread's instance.
 */
using System;
namespace System.Threading
{
    using System;
    using System.Security.Cryptography;

    public class ThreadSafeRandom : Random, IDisposable
    {
        static readonly RNGCryptoServiceProvider _global = new RNGCryptoServiceProvider();
        /// <summary>
        /// Seeds come from the crypto provider, so instances created at the same moment on
        /// different threads do not get equal seeds.
        /// </summary>
        ThreadLocal<Random> _local = new ThreadLocal<Random>(() =>
        {
            var buffer = new byte[4];
            _global.GetBytes(buffer);
            return new Random(BitConverter.ToInt32(buffer, 0));
        });

        public override int Next()
        {
            return _local.Value.Next();
        }

        public override Int32 Next(Int32 maxValue)
        {
            return _local.Value.Next(maxValue);
        }

        public override Int32 Next(Int32 minValue, Int32 maxValue)
        {
            return _local.Value.Next(minValue, maxValue);
        }

        public override Double NextDouble()
        {
            return _local.Value.NextDouble();
        }

        public override void NextBytes(Byte[] buffer)
        {
            _local.Value.NextBytes(buffer);
        }
        #region divide Interface

        ~ThreadSafeRandom()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }

        /// <summary>
        /// Only an explicit Dispose releases the per-thread instances; the finalizer path leaves
        /// them alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_local != null)
                    _local.Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
