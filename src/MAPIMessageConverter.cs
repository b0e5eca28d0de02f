using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace QuataVik
{
    /// <summary>
    /// COM declarations of MAPI's IConverterSession (mimeole.h), which turns a MAPI message into a
    /// MIME stream.
    /// </summary>
    public class MAPIMessageConverter
    {
        public static readonly Guid CLSID_IConverterSession = new Guid("4e3a7680-b77a-11d0-9da5-00c04fd65685");

        public enum ENCODINGTYPE
        {
            IET_BINARY = 0,
            IET_BASE64 = 1,
            IET_UUENCODE = 2,
            IET_QP = 3,
            IET_7BIT = 4,
            IET_8BIT = 5
        }

        public enum MIMESAVETYPE
        {
            SAVE_RFC822 = 0,
            SAVE_RFC1521 = 1
        }

        [Flags]
        public enum MAPITOMIMEFLAGS
        {
            CCSF_SMTP = 0x0002,
            CCSF_NOHEADERS = 0x0004,
            CCSF_USE_TNEF = 0x0010,
            CCSF_INCLUDE_BCC = 0x0020,
            CCSF_8BITHEADERS = 0x0040,
            CCSF_USE_RTF = 0x0080,
            CCSF_PLAIN_TEXT_ONLY = 0x1000,
            CCSF_NO_MSGID = 0x4000
        }

        [ComImport, Guid("00020307-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IMessage
        {
        }

        [ComImport, Guid("4b401570-b77b-11d0-9da5-00c04fd65685"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IConverterSession
        {
            [PreserveSig] uint SetAdrBook(IntPtr pab);
            [PreserveSig] uint SetEncoding(ENCODINGTYPE et);
            [PreserveSig] uint PlaceHolder1();
            [PreserveSig] uint MIMEToMAPI(IStream pstm, IMessage pmsg, object pszSrcSrv, uint ulFlags);
            [PreserveSig] uint MAPIToMIMEStm(IMessage pmsg, IStream pstm, MAPITOMIMEFLAGS ulFlags);
            [PreserveSig] uint PlaceHolder2();
            [PreserveSig] uint PlaceHolder3();
            [PreserveSig] uint PlaceHolder4();
            [PreserveSig] uint SetTextWrapping(bool fWrapText, uint ulWrapWidth);
            [PreserveSig] uint SetSaveFormat(MIMESAVETYPE mstSaveFormat);
            [PreserveSig] uint PlaceHolder5();
            [PreserveSig] uint SetCharset(bool fApply, IntPtr hcharset, uint csetapplytype);
        }
    }
}
