using System;
using System.Runtime.InteropServices;

namespace IXRIRIO.SIT
{

    /// <summary>
    /// Checks whether the current user has administrator rights.
    /// </summary>
    public class CAdminTest
    {
        #region Windows API stuff
        #region Token flags
        const uint TOKEN_DUPLICATE = 0x0002;
        const uint TOKEN_QUERY = 0x0008;
        #endregion

        #region Error codes
        const int ERROR_NO_TOKEN = 0x3f0;
        #endregion

        #region Security Impersonation Level
        const int SecurityImpersonation = 0x00000002;
        #endregion

        #region SUBAUTHORITY IDs
        const int SECURITY_BUILTIN_DOMAIN_RID = 0x00000020;
        const int DOMAIN_ALIAS_RID_ADMINS = 0x00000220;
        #endregion

        #region LocalAlloc flags
        const uint LPTR = 0x0040;
        #endregion

        #region Security Descriptor revision
        const uint SECURITY_DESCRIPTOR_REVISION = 1;
        const uint ACL_REVISION2 = 2;
        #endregion

        #region Access Rights
        const uint ACCESS_READ = 1;
        const uint ACCESS_WRITE = 2;
        #endregion

        struct PRIVILEGE_SET
        {
            uint PrivilegeCount;
            uint Control;
            IntPtr Privilege;
            IntPtr Privilege2;
            IntPtr Privilege3;
        }

        #region GENERIC_MAPPING struct

        struct GENERIC_MAPPING
        {
            public uint GenericRead;
            public uint GenericWrite;
            public uint GenericExecute;
            public uint GenericAll;
        }
        #endregion

        #region Security Descriptor
        struct SECURITY_DESCRIPTOR
        {
            byte Revision;
            byte Sbz1;
            ushort Control;
            IntPtr Owner;
            IntPtr Group;
            IntPtr Sacl;
            IntPtr Dacl;
        }
        #endregion

        #region CloseHandle
        /// <summary>
        /// CloseHandle kernel function.
        /// </summary>
        /// <param name="hObject">Handle to close.</param>
        /// <returns>True or False.</returns>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);
        #endregion

        #region LocalFree
        /// <summary>
        /// LocalFree kernel function.
        /// </summary>
        /// <param name="hMem">Handle to free.</param>
        /// <returns>Returns IntPtr.Zero if successful or equal to hMem if not, in which
        /// case GetLastError can be used to retrieve the error code.</returns>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LocalFree(IntPtr hMem);
        #endregion

        #region LocalAlloc
        /// <summary>
        /// LocalAlloc kernel function.
        /// </summary>
        /// <param name="uFlags">Flags.</param>
        /// <param name="uBytes">Bytes to allocate.</param>
        /// <returns>IntPtr to allocated memory or null.</returns>
        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalAlloc(
            uint uFlags,
            int uBytes);
        #endregion

        #region GetCurrentProcess
        /// <summary>
        /// GetCurrentProcess kernel function.
        /// </summary>
        /// <returns>HANDLE to current process or null.</returns>
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentProcess();
        #endregion

        #region GetCurrentThread
        /// <summary>
        /// GetCurrentThread kernel function
        /// </summary>
        /// <returns>HANDLE to current thread or null.</returns>
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentThread();
        #endregion

        #region OpenThreadToken
        /// <summary>
        /// OpenThreadToken advapi function
        /// </summary>
        /// <param name="ThreadHandle"></param>
        /// <param name="DesiredAccess"></param>
        /// <param name="OpenAsSelf"></param>
        /// <param name="TokenHandle"></param>
        /// <returns>True or False.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenThreadToken(
            IntPtr ThreadHandle,
            uint DesiredAccess,
            bool OpenAsSelf,
            out IntPtr TokenHandle);
        #endregion

        #region OpenProcessToken
        /// <summary>
        /// OpenProcessToken advapi function
        /// </summary>
        /// <param name="ProcessHandle"></param>
        /// <param name="DesiredAccess"></param>
        /// <param name="TokenHandle"></param>
        /// <returns>True as in nonzero or False as in zero.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(
            IntPtr ProcessHandle,
            uint DesiredAccess,
            out IntPtr TokenHandle);
        #endregion

        #region DuplicateToken
        /// <summary>
        /// DuplicateToken advapi function
        /// </summary>
        /// <param name="ExistingTokenHandle"></param>
        /// <param name="SECURITY_IMPERSONATION_LEVEL"></param>
        /// <param name="DuplicateTokenHandle"></param>
        /// <returns>True or False.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        public extern static bool DuplicateToken(
            IntPtr ExistingTokenHandle,
            int SECURITY_IMPERSONATION_LEVEL,
            out IntPtr DuplicateTokenHandle);
        #endregion

        #region AllocateAndInitializeSid
        /// <summary>
        /// AllocateAndInitializeSid advapi function
        /// </summary>
        /// <param name="pIdentifierAuthority"></param>
        /// <param name="nSubAuthorityCount"></param>
        /// <param name="dwSubAuthority0"></param>
        /// <param name="dwSubAuthority1"></param>
        /// <param name="dwSubAuthority2"></param>
        /// <param name="dwSubAuthority3"></param>
        /// <param name="dwSubAuthority4"></param>
        /// <param name="dwSubAuthority5"></param>
        /// <param name="dwSubAuthority6"></param>
        /// <param name="dwSubAuthority7"></param>
        /// <param name="pSid"></param>
        /// <returns>True or False.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AllocateAndInitializeSid(
            byte[] pIdentifierAuthority,
            byte nSubAuthorityCount,
            int dwSubAuthority0,
            int dwSubAuthority1,
            int dwSubAuthority2,
            int dwSubAuthority3,
            int dwSubAuthority4,
            int dwSubAuthority5,
            int dwSubAuthority6,
            int dwSubAuthority7,
            out IntPtr pSid);
        #endregion

        #region InitializeSecurityDescriptor
        /// <summary>
        /// InitializeSecurityDescriptor advapi function
        /// </summary>
        /// <param name="pSecurityDescriptor"></param>
        /// <param name="dwRevision"></param>
        /// <returns>True or False.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool InitializeSecurityDescriptor(
            IntPtr pSecurityDescriptor,
            uint dwRevision);
        #endregion

        #region GetLengthSid
        /// <summary>
        /// GetLengthSid advapi function
        /// </summary>
        /// <param name="pSid"></param>
        /// <returns>Storage in bytes.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern uint GetLengthSid(
            IntPtr pSid);
        #endregion

        #region InitializeAcl
        /// <summary>
        /// InitializeAcl advapi function
        /// </summary>
        /// <param name="pAcl"></param>
        /// <param name="nAclLength"></param>
        /// <param name="dwAclRevision"></param>
        /// <returns>True or False.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool InitializeAcl(
            IntPtr pAcl,
            uint nAclLength,
            uint dwAclRevision);
        #endregion

        #region AddAccessAllowedAce
        /// <summary>
        /// AddAccessAllowedAce advapi function
        /// </summary>
        /// <param name="pAcl"></param>
        /// <param name="dwAceRevision"></param>
        /// <param name="AccessMask"></param>
        /// <param name="pSid"></param>
        /// <returns>True or False.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AddAccessAllowedAce(
            IntPtr pAcl,
            uint dwAceRevision,
            uint AccessMask,
            IntPtr pSid);
        #endregion

        #region SetSecurityDescriptorDacl
        /// <summary>
        /// SetSecurityDescriptorDacl advapi function
        /// </summary>
        /// <param name="pSecurityDescriptor"></param>
        /// <param name="bDaclPresent"></param>
        /// <param name="pDacl"></param>
        /// <param name="bDaclDefaulted"></param>
        /// <returns>True or False.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool SetSecurityDescriptorDacl(
            IntPtr pSecurityDescriptor,
            bool bDaclPresent,
            IntPtr pDacl,
            bool bDaclDefaulted);
        #endregion

        #region SetSecurityDescriptorGroup
        /// <summary>
        /// SetSecurityDescriptorGroup advapi function
        /// </summary>
        /// <param name="pSecurityDescriptor"></param>
        /// <param name="pGroup"></param>
        /// <param name="bOwnerDefaulted"></param>
        /// <returns>True or False.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool SetSecurityDescriptorGroup(
            IntPtr pSecurityDescriptor,
            IntPtr pGroup,
            bool bOwnerDefaulted);
        #endregion

        #region SetSecurityDescriptorOwner
        /// <summary>
        /// SetSecurityDescriptorOwner advapi function
        /// </summary>
        /// <param name="pSecurityDescriptor"></param>
        /// <param name="pOwner"></param>
        /// <param name="bOwnerDefaulted"></param>
        /// <returns>True or False.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool SetSecurityDescriptorOwner(
            IntPtr pSecurityDescriptor,
            IntPtr pOwner,
            bool bOwnerDefaulted);
        #endregion

        #region IsValidSecurityDescriptor
        /// <summary>
        /// IsValidSecurityDescriptor advapi function
        /// </summary>
        /// <param name="pSecurityDescriptor"></param>
        /// <returns>True or False.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool IsValidSecurityDescriptor(
            IntPtr pSecurityDescriptor);
        #endregion

        #region AccessCheck
        /// <summary>
        /// AccessCheck advapi function
        /// </summary>
        /// <param name="pSecurityDescriptor"></param>
        /// <param name="ClientToken"></param>
        /// <param name="DesiredAccess"></param>
        /// <param name="GenericMapping"></param>
        /// <param name="PrivilegeSet"></param>
        /// <param name="PrivilegeSetLength"></param>
        /// <param name="GrantedAccess"></param>
        /// <param name="AccessStatus"></param>
        /// <returns>True or False.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AccessCheck(
            IntPtr pSecurityDescriptor,
            IntPtr ClientToken,
            uint DesiredAccess,
            ref GENERIC_MAPPING GenericMapping,
            ref PRIVILEGE_SET PrivilegeSet,
            ref uint PrivilegeSetLength,
            ref uint GrantedAccess,
            ref bool AccessStatus);
        #endregion

        #region FreeSid
        /// <summary>
        /// FreeSid advapi function
        /// </summary>
        /// <param name="pSid"></param>
        /// <returns>IntPtr to freed SID object or NULL.</returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern IntPtr FreeSid(IntPtr pSid);
        #endregion
        #endregion

        /// <summary>
        /// The check builds a security descriptor whose DACL grants access only to the
        /// Administrators group, then runs AccessCheck with the caller's token. Access is granted
        /// only if the token contains that group. All handles and memory are released in finally.
        /// </summary>
        public static bool isCurrentUserAdmin()
        {
            // Non-NT platforms have no token security, so the method returns true for them.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return true;  // must be win9x, don't require admin

            IntPtr hToken = IntPtr.Zero;
            IntPtr hDupToken = IntPtr.Zero;
            IntPtr pSidAdmin = IntPtr.Zero;
            IntPtr pSD = IntPtr.Zero;
            IntPtr pACL = IntPtr.Zero;

            try
            {
                // Open the access token of the current thread
                if (!OpenThreadToken(GetCurrentThread(),
                        TOKEN_DUPLICATE | TOKEN_QUERY,
                        true,
                        out hToken))
                {
                    // Only the error ERROR_NO_TOKEN means the thread is not impersonating. Any
                    // other failure returns false.
                    if (Marshal.GetLastWin32Error() != ERROR_NO_TOKEN)
                        return false;

                    // Otherwise, the process is not impersonated, so open the
                    // access token of the current process.
                    if (!OpenProcessToken(GetCurrentProcess(),
                            TOKEN_DUPLICATE | TOKEN_QUERY,
                            out hToken))
                        return false;
                }

                // Impersonation requires a duplicate token
                if (!DuplicateToken(hToken,
                        SecurityImpersonation,
                        out hDupToken))
                    return false;

                // Create the Administrators group SID
                if (!AllocateAndInitializeSid(
                        new byte[] { 0, 0, 0, 0, 0, 5 },	// SECURITY_NT_AUTHORITY
                        2,
                        SECURITY_BUILTIN_DOMAIN_RID,
                        DOMAIN_ALIAS_RID_ADMINS,
                        0, 0, 0, 0, 0, 0,
                        out pSidAdmin))
                    return false;
                // Allocate - Init SECURITY_DESCRIPTOR
                pSD = LocalAlloc(LPTR,
                    Marshal.SizeOf(typeof(SECURITY_DESCRIPTOR)));

                // Memory allocated with LPTR is zero-initialised.
                if (pSD == IntPtr.Zero)
                    return false;

                if (!InitializeSecurityDescriptor(pSD,
                    SECURITY_DESCRIPTOR_REVISION))
                    return false;

                // Worked size: ACL header 8 + ACE 12 (header 4, mask 4, SidStart 4) = 20. SidStart
                // overlaps the SID, so 4 is taken off. For the 16-byte Administrators SID this
                // gives 32.
                uint sidLength = GetLengthSid(pSidAdmin);
                uint aclSize = 20  // ACL header and ACCESS_ALLOWED_ACE
                    + sidLength
                    - 4;  // without the SidStart field of the ACE
                // Allocate ACL
                pACL = LocalAlloc(
                    LPTR,
                    (int)aclSize);
                if (pACL == IntPtr.Zero)
                    return false;

                // aclSize must hold exactly the one ACE added below, or AddAccessAllowedAce fails.
                if (!InitializeAcl(pACL, aclSize, ACL_REVISION2))
                    return false;

                uint AccessMask = ACCESS_READ | ACCESS_WRITE;
                if (!AddAccessAllowedAce(pACL, ACL_REVISION2, AccessMask, pSidAdmin))
                    return false;

                // The DACL is marked present and contains only the admins ACE, so any other token
                // gets no access.
                if (!SetSecurityDescriptorDacl(pSD, true, pACL, false))
                    return false;

                // AccessCheck validates a security descriptor somehow - need to
                // set some unused fields with dummy values
                SetSecurityDescriptorGroup(pSD, pSidAdmin, false);
                // The return values of both setters are ignored. Validity is checked only as a
                // whole on the next call.
                SetSecurityDescriptorOwner(pSD, pSidAdmin, false);

                if (!IsValidSecurityDescriptor(pSD))
                    return false;

                // Only ACCESS_READ is requested. It is granted only through the Administrators
                // ACE.
                uint DesiredAccess = ACCESS_READ;

                GENERIC_MAPPING GenericMapping = new GENERIC_MAPPING();
                GenericMapping.GenericRead = ACCESS_READ;
                GenericMapping.GenericWrite = ACCESS_WRITE;
                GenericMapping.GenericExecute = 0;
                GenericMapping.GenericAll = ACCESS_READ | ACCESS_WRITE;

                bool bAccessStatus = false;
                uint GrantedAccess = 0;
                PRIVILEGE_SET ps = new PRIVILEGE_SET();
                // The size passed must be at least the marshalled struct size, or AccessCheck can
                // fail for lack of buffer.
                uint dwPsSize = (uint)Marshal.SizeOf(typeof(PRIVILEGE_SET));

                if (!AccessCheck(
                        pSD,
                        hDupToken,
                        DesiredAccess,
                        ref GenericMapping,
                        ref ps,
                        ref dwPsSize,
                        ref GrantedAccess,
                        ref bAccessStatus))
                    return false;

                // The function result only reports that the call worked. bAccessStatus carries the
                // actual access decision.
                return bAccessStatus;
            }
            catch
            {
                // Any exception counts as not admin.
                return false;
            }
            finally
            {
                // Each resource is freed only if it was obtained, so an early return at any step
                // releases exactly what was allocated.
                if (pACL != IntPtr.Zero)
                    LocalFree(pACL);
                if (pSD != IntPtr.Zero)
                    LocalFree(pSD);
                if (pSidAdmin != IntPtr.Zero)
                    FreeSid(pSidAdmin);
                if (hDupToken != IntPtr.Zero)
                    CloseHandle(hDupToken);
                if (hToken != IntPtr.Zero)
                    CloseHandle(hToken);
            }
        }
    }
}
