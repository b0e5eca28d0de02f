/*
 * Lets COM code read and write a managed MemoryStream through IStream. Each IStream call maps onto
 * the MemoryStream member with the same role, then writes counts or positions back through the
 * optional out pointers. Commit, Revert and the region locks do nothing, and Stat fills in only
 * the type and size.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;

namespace QuataVik
{
    /// <summary>
    /// A memory stream that COM can write into as an IStream.
    /// </summary>
    public class ComMemoryStream : MemoryStream, IStream
    {
        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int read = base.Read(pv, 0, cb);
            // COM callers may pass a null pointer when they do not want the count, so it is
            // written only when one is given.
            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbRead, read);
            }
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            base.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbWritten, cb);
            }
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            // The IStream origins 0, 1 and 2 match SeekOrigin Begin, Current and End, so a plain
            // cast converts them.
            long position = base.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero)
            {
                Marshal.WriteInt64(plibNewPosition, position);
            }
        }

        public void SetSize(long libNewSize)
        {
            SetLength(libNewSize);
        }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            byte[] buffer = new byte[cb];
            int read = base.Read(buffer, 0, (int)cb);
            // Only the bytes actually read are passed on: asking for 100 with 40 left sends 40.
            pstm.Write(buffer, read, pcbWritten);
            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt64(pcbRead, read);
            }
        }

        public void Commit(int grfCommitFlags)
        {
        }

        public void Revert()
        {
        }

        public void LockRegion(long libOffset, long cb, int dwLockType)
        {
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
        }

        public void Stat(out STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new STATSTG { type = 2, cbSize = Length };
        }

        public void Clone(out IStream ppstm)
        {
            var clone = new ComMemoryStream();
            // WriteTo copies the whole buffer whatever the Position is, so the clone's position is
            // set afterwards to match.
            WriteTo(clone);
            clone.Position = Position;
            ppstm = clone;
        }
    }
}
