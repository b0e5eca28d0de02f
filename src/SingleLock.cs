/*
 * Guards a name with a named mutex so that only one caller holding that name succeeds. Lock fails
 * when the name already exists or cannot be opened; otherwise it creates the mutex and takes
 * ownership of it. Unlock releases and frees it.
 */
using System;
using System.Threading;

namespace QuataVik
{
    public class SingleLock
    {
        public SingleLock()
        {
        }

        public bool Lock(string name)
        {
            bool exists = true;
            try {
                // The probe comes first, so an existing mutex makes Lock fail at once without
                // waiting, even if its owner has already released it.
                _mutex = Mutex.OpenExisting(name);
            } catch(WaitHandleCannotBeOpenedException e) {
                exists = false;
            } catch(UnauthorizedAccessException e) {
                return false;
            }

            if (exists) {
                _mutex.Dispose();
                _mutex = null;

                return false;
            }

            bool createdNew;
            try {
                _mutex = new Mutex(initiallyOwned: false,
                                  name: name,
                                  createdNew: out createdNew);
            } catch(Exception e) {
                _mutex?.Dispose();
                _mutex = null;

                return false;
            }

            // Another instance may have created the name since the check above.
            if (!createdNew) {
                _mutex.Dispose();
                _mutex = null;

                return false;
            }

            // The mutex was created unowned, so ownership is taken here. A Mutex belongs to the
            // thread that acquired it, so Unlock must run on this same thread.
            _mutex.WaitOne();
            
            return true;
        }

        public void Unlock()
        {
            if (_mutex != null) {
                _mutex.ReleaseMutex();
                _mutex.Dispose();
                _mutex = null;
            }
        }

        private Mutex _mutex;
    }
}
