/*
 * Sends a message through Simple MAPI from MAPI32.DLL. Recipients and attachment paths are
 * collected in managed lists. At send time, each list is copied into an unmanaged array and handed
 * to MAPISendMail inside a MapiMessage. The call order is InitMapi to get a session handle, the
 * Add methods, SendMailPopup or SendMailDirect, then TermMapi. TermMapi frees the arrays, clears
 * the lists and logs off. Each native return code is kept in iLastError, and GetLastError turns it
 * into text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WelroMex
{
    /// <summary>
    /// Sends a message through the default mail client with Simple MAPI (MAPI32.DLL).
    /// </summary>
    public class MAPI
    {
        /// <summary>
        /// CharSet.Ansi marshals every string parameter and field as an ANSI char pointer.
        /// </summary>
        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPILogon(IntPtr ulUIParam, string lpszProfileName, string lpszPassword,
            int flFlags, int ulReserved, ref IntPtr lplhSession);

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr lhSession, IntPtr ulUIParam, MapiMessage lpMessage,
            int flFlags, int ulReserved);

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPILogoff(IntPtr lhSession, IntPtr ulUIParam, int flFlags, int ulReserved);

        /// <summary>
        /// Sequential layout keeps this field order, which must stay the same as the native Simple
        /// MAPI struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int ulReserved;
            public string lpszSubject;
            public string lpszNoteText;
            public string lpszMessageType;
            public string lpszDateReceived;
            public string lpszConversationID;
            public int flFlags;
            public IntPtr lpOriginator;
            public int nRecipCount;
            public IntPtr lpRecips;
            public int nFileCount;
            public IntPtr lpFiles;
        }

        /// <summary>
        /// AllocList copies these descriptors back to back into one block; ulRecipClass holds
        /// MAPI_TO, MAPI_CC or MAPI_BCC.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int ulReserved;
            public int ulRecipClass;
            public string lpszName;
            public string lpszAddress;
            public int ulEIDSize;
            public IntPtr lpEntryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int ulReserved;
            public int flFlags;
            /// <summary>
            /// Preset to -1 for every attachment, since AddAttachment fills only the path.
            /// </summary>
            public int nPosition = -1;
            public string lpszPathName;
            public string lpszFileName;
            public IntPtr lpFileType;
        }

        /// <summary>
        /// MAPI_LOGON_UI and MAPI_DIALOG are combined only by SendMailPopup.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;
        private const int MAPI_TO = 1;
        private const int MAPI_CC = 2;
        private const int MAPI_BCC = 3;

        /// <summary>
        /// Indexed by MAPI return code from 0 to 26; GetLastError falls back to the plain number
        /// outside that range.
        /// </summary>
        private static readonly string[] sErrors = {
            "OK", "User abort", "General MAPI failure", "MAPI login failure", "Disk full",
            "Insufficient memory", "Access denied", "-unknown-", "Too many sessions", "Too many files",
            "Too many recipients", "Attachment not found", "Attachment open failure",
            "Attachment write failure", "Unknown recipient", "Bad recipient type", "No messages",
            "Invalid message", "Text too large", "Invalid session", "Type not supported",
            "Ambiguous recipient", "Message in use", "Network failure", "Invalid edit fields",
            "Invalid recipients", "Not supported" };

        /// <summary>
        /// Stays zero until a successful logon and is reset to zero by TermMapi, which checks it
        /// before logging off.
        /// </summary>
        private IntPtr ipSession = IntPtr.Zero;
        private int iLastError = 0;
        private List<MapiRecipDesc> lRecipients = new List<MapiRecipDesc>();
        private List<MapiFileDesc> lAttachments = new List<MapiFileDesc>();
        /// <summary>
        /// These pointers hold the arrays built by the last SendMail, kept so that TermMapi can
        /// free them.
        /// </summary>
        private IntPtr ipRecipients = IntPtr.Zero;
        private IntPtr ipFiles = IntPtr.Zero;

        /// <summary>
        /// Logs on; false when there is no MAPI or the logon fails.
        /// </summary>
        public bool InitMapi()
        {
            try
            {
                // No profile, no password and no flags are passed, so no logon dialog is offered.
                // The catch covers a missing MAPI32.DLL or entry point, which then returns false.
                iLastError = MAPILogon(IntPtr.Zero, null, null, 0, 0, ref ipSession);
            }
            catch (Exception)
            {
                return false;
            }
            return iLastError == 0;
        }

        public void AddTo(string sAddress)
        {
            AddRecipient(sAddress, MAPI_TO);
        }

        public void AddCc(string sAddress)
        {
            AddRecipient(sAddress, MAPI_CC);
        }

        public void AddBcc(string sAddress)
        {
            AddRecipient(sAddress, MAPI_BCC);
        }

        public void AddAttachment(string sFileName)
        {
            MapiFileDesc mfFile = new MapiFileDesc();
            mfFile.lpszPathName = sFileName;
            lAttachments.Add(mfFile);
        }

        /// <summary>
        /// Opens the mail client's compose window; 0 on success.
        /// </summary>
        public int SendMailPopup(string sSubject, string sBody)
        {
            // The compose window lets the user edit before sending; MAPI_LOGON_UI lets the client
            // ask for a logon if needed.
            return SendMail(sSubject, sBody, MAPI_DIALOG | MAPI_LOGON_UI);
        }

        /// <summary>
        /// Sends without a window; 0 on success.
        /// </summary>
        public int SendMailDirect(string sSubject, string sBody)
        {
            return SendMail(sSubject, sBody, 0);
        }

        public string GetLastError()
        {
            // For example, 1 gives "User abort" and 30 gives "MAPI error 30".
            if (iLastError >= 0 && iLastError < sErrors.Length)
                return sErrors[iLastError];
            return "MAPI error " + iLastError;
        }

        /// <summary>
        /// Logs off and frees what the last send allocated.
        /// </summary>
        public void TermMapi()
        {
            // The list counts are used to walk the arrays, so both frees must run before the lists
            // are cleared.
            FreeList(ref ipRecipients, typeof(MapiRecipDesc), lRecipients.Count);
            FreeList(ref ipFiles, typeof(MapiFileDesc), lAttachments.Count);
            lRecipients.Clear();
            lAttachments.Clear();
            if (ipSession != IntPtr.Zero)
            {
                try
                {
                    // Failures at logoff are ignored, and the handle is reset either way.
                    MAPILogoff(ipSession, IntPtr.Zero, 0, 0);
                }
                catch (Exception)
                {
                }
                ipSession = IntPtr.Zero;
            }
        }

        private void AddRecipient(string sAddress, int iClass)
        {
            MapiRecipDesc mrRecipient = new MapiRecipDesc();
            mrRecipient.ulRecipClass = iClass;
            mrRecipient.lpszName = sAddress;
            // The "SMTP:" prefix marks the address type for the client, while the name shows the
            // bare address.
            mrRecipient.lpszAddress = "SMTP:" + sAddress;
            lRecipients.Add(mrRecipient);
        }

        private int SendMail(string sSubject, string sBody, int iFlags)
        {
            MapiMessage mmMessage = new MapiMessage();
            mmMessage.lpszSubject = sSubject;
            mmMessage.lpszNoteText = sBody;
            mmMessage.nRecipCount = lRecipients.Count;
            // Storing the pointer in the field as well is what lets TermMapi free the array after
            // the call.
            mmMessage.lpRecips = ipRecipients = AllocList(lRecipients);
            mmMessage.nFileCount = lAttachments.Count;
            mmMessage.lpFiles = ipFiles = AllocList(lAttachments);

            try
            {
                iLastError = MAPISendMail(ipSession, IntPtr.Zero, mmMessage, iFlags, 0);
            }
            catch (Exception)
            {
                // 2 maps to "General MAPI failure" in sErrors.
                iLastError = 2;
            }
            return iLastError;
        }

        private static IntPtr AllocList<T>(List<T> lItems)
        {
            // An empty list gives a null pointer, which matches a count of zero in the message.
            if (lItems.Count == 0)
                return IntPtr.Zero;
            // The element size comes from the marshalled layout. With three recipients, 3 × iSize
            // bytes are allocated and element i is written at offset i × iSize.
            int iSize = Marshal.SizeOf(typeof(T));
            IntPtr ipList = Marshal.AllocHGlobal(iSize * lItems.Count);
            for (int i = 0; i < lItems.Count; i++)
                Marshal.StructureToPtr(lItems[i], new IntPtr(ipList.ToInt64() + i * iSize), false);
            return ipList;
        }

        private static void FreeList(ref IntPtr ipList, Type tItem, int iCount)
        {
            if (ipList == IntPtr.Zero)
                return;
            int iSize = Marshal.SizeOf(tItem);
            for (int i = 0; i < iCount; i++)
                Marshal.DestroyStructure(new IntPtr(ipList.ToInt64() + i * iSize), tItem);
            Marshal.FreeHGlobal(ipList);
            // Zeroing the pointer makes a second call return early instead of freeing the block
            // twice.
            ipList = IntPtr.Zero;
        }
    }
}
