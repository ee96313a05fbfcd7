/*
 * Base for cleanup: an explicit Dispose runs managed and unmanaged cleanup and cancels
 * finalization, while the finalizer runs only the unmanaged part.
 */
using System;

namespace Lanrovik.General
{
    public abstract class Disposable : IDisposable
    {
        private bool coIsDisposed;

        public bool IsDisposed { get { return coIsDisposed; } }

        public Disposable()
        {
            coIsDisposed = false;
        }

        ~Disposable()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer need not.
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            // Once a call completes, later calls do nothing.
            if (!coIsDisposed)
            {
                // This is false only when called from the finalizer, where managed cleanup is
                // skipped.
                if (disposing)
                {
                    DisposeManaged();
                }

                DisposeUnmanaged();
                coIsDisposed = true;
            }
        }

        protected abstract void DisposeManaged();
        protected abstract void DisposeUnmanaged();
    }
}
