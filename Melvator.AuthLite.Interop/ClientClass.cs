/*
 * Declares a COM-imported class that gives managed code access to a native authentication service:
 * OTP validation, password management, hash and challenge-response checks, credential storage by
 * LUID, policy and setting lookups, and logon-process listing. Every member is an extern
 * InternalCall stub, so no managed body runs and the runtime forwards each call to the COM object
 * behind the class. Every method except GetKeyState takes an lsaHandle interface pointer first and
 * ends with an out uint Status. Most byte-buffer operations come in two forms: a pointer form
 * where the caller supplies lengths and buffers, and a Safe form that passes SAFEARRAYs carrying
 * their own bounds.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Melvator.AuthLite.Interop
{
    /// <summary>
    /// Because of ComImport with this Guid, new ClientClass() activates the COM class with that
    /// CLSID instead of building a managed object. ClassInterfaceType.None means no class interface
    /// is generated, so callers reach these methods through IClient.
    /// </summary>
    [ComImport, Guid("FFEA6990-19B3-49F2-8AA2-E1C7DEE3C1A7"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class ClientClass : Client, IClient
    {
        /// <summary>
        /// GetKeyState is the only member with no lsaHandle argument and no out parameters; its
        /// short result is the native return value, passed back unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern short GetKeyState();
        
        /// <summary>
        /// The operation code crosses as a 16-bit value, and each of the five string inputs becomes
        /// a BSTR, so a null string arrives as a null BSTR. Results come back in five separate
        /// status words plus ErrorMessage, Password and Status. For each out BSTR the marshaler
        /// builds a managed string and frees the native copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void PasswordManagement([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In] ushort operation, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In, MarshalAs(UnmanagedType.BStr)] string new_plain_password, out uint ProvisionStatus, out uint ValidationStatus, out uint PasswordStatus, out uint ProgramStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string Password, out uint Status);
        
        /// <summary>
        /// OtpValidate returns the domain the native side resolved in DomainOut, together with
        /// username and Password. OtpValidate2 through OtpValidate5 extend this signature.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void OtpValidate([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, out uint ValidationStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, [MarshalAs(UnmanagedType.BStr)] out string username, [MarshalAs(UnmanagedType.BStr)] out string Password, out uint Status);
        
        /// <summary>
        /// password_hash is pinned and passed as a bare pointer, so the native side learns its size
        /// only from password_hash_length, which nothing compares with the array. The length must
        /// not exceed password_hash.Length: a 16-byte array sent with length 32 would let native
        /// code read 16 bytes beyond it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void HashValidate([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.LPArray)] byte[] password_hash, [In] ushort password_hash_length, out uint ValidationStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, out uint Status);
        
        /// <summary>
        /// luid and value follow the same pointer-plus-count pattern, but their counts are short,
        /// so each buffer can be described as at most 32767 bytes. Each length must match its own
        /// array, because the marshaler passes only the pointers.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddCredential([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.LPArray)] byte[] luid, [In] short luid_length, [In, MarshalAs(UnmanagedType.BStr)] string name, [In, MarshalAs(UnmanagedType.LPArray)] byte[] value, [In] short value_length, out uint AddCredentialStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, out uint Status);
        
        /// <summary>
        /// SizeParamIndex counts parameters from zero, starting at lsaHandle: 0 lsaHandle, 1 luid,
        /// 2 luid_length, 3 name, 4 to 6 the status and message outputs, 7 value, 8
        /// ValueBufferLength. The caller allocates value, and as a blittable In/Out byte array it
        /// is pinned, so native writes land directly in it. ValueBufferLength is passed by
        /// reference, so the native side gets a pointer to it. Adding or removing a parameter
        /// before position 8 means changing the index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetCredential([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.LPArray)] byte[] luid, [In] short luid_length, [In, MarshalAs(UnmanagedType.BStr)] string name, out uint GetCredentialStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=8)] byte[] value, [In] ref short ValueBufferLength, out uint Status);
        
        /// <summary>
        /// GetPartitionSetting looks up a single setting by name and returns it as a BSTR in value.
        /// It uses no byte buffers and no length arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetPartitionSetting([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string name, out uint GetPartitionSettingStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string value, out uint Status);
        
        /// <summary>
        /// SizeConst=16 fixes the marshaled size of passwordHashHash at 16 bytes in both directions. The
        /// caller's array must hold at least 16 elements or the copy overruns. passwordHashHashSize travels
        /// alongside it as a separate In/Out count.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CheckChallengeResponse([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string sourceServer, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.LPArray)] byte[] challenge, [In] uint challengeSize, [In, MarshalAs(UnmanagedType.LPArray)] byte[] challengeResponse, [In] uint challengeResponseSize, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeConst=16)] byte[] passwordHashHash, [In, Out] ref uint passwordHashHashSize, out uint Status);
        
        /// <summary>
        /// nTOWFv2 follows the same 16-byte SizeConst rule as passwordHashHash in
        /// CheckChallengeResponse. nTOWFv2Size is passed by reference so the native side
        /// can report the size it wrote.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ComputeNTOWFv2([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string realDomain, [In, MarshalAs(UnmanagedType.BStr)] string realUsername, [In, MarshalAs(UnmanagedType.BStr)] string clientDomain, [In, MarshalAs(UnmanagedType.BStr)] string clientUsername, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeConst=16)] byte[] nTOWFv2, [In, Out] ref uint nTOWFv2Size, out uint Status);
        
        /// <summary>
        /// Unlike most methods here, GetPolicyString reports no ErrorStatus or ErrorMessage;
        /// valueOut and Status are its only results. valueDefault goes in alongside valueName, and
        /// checkPartition is passed as a 16-bit value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetPolicyString([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string valueName, [In, MarshalAs(UnmanagedType.BStr)] string valueDefault, [In] ushort checkPartition, [MarshalAs(UnmanagedType.BStr)] out string valueOut, out uint Status);
        
        /// <summary>
        /// OtpValidate2 is OtpValidate with replay_window added. A bool with no MarshalAs on a COM
        /// interop method marshals as VARIANT_BOOL, so true arrives as -1 (0xFFFF) and false as 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void OtpValidate2([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In] bool replay_window, out uint ValidationStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, [MarshalAs(UnmanagedType.BStr)] out string username, [MarshalAs(UnmanagedType.BStr)] out string Password, out uint Status);
        
        /// <summary>
        /// OtpValidate3 adds an out ushort UserType just before Status and otherwise matches
        /// OtpValidate2.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void OtpValidate3([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In] bool replay_window, out uint ValidationStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, [MarshalAs(UnmanagedType.BStr)] out string username, [MarshalAs(UnmanagedType.BStr)] out string Password, out ushort UserType, out uint Status);
        
        /// <summary>
        /// OtpValidate4 also takes plain_new_password and returns NewPassword next to Password. All
        /// outputs from DomainOut to NewPassword are BSTRs that the marshaler turns into managed
        /// strings.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void OtpValidate4([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In, MarshalAs(UnmanagedType.BStr)] string plain_new_password, [In] bool replay_window, out uint ValidationStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, [MarshalAs(UnmanagedType.BStr)] out string username, [MarshalAs(UnmanagedType.BStr)] out string Password, [MarshalAs(UnmanagedType.BStr)] out string NewPassword, out ushort UserType, out uint Status);
        
        /// <summary>
        /// OtpValidate5 takes no password at all. It takes validation_strategy and source_computer
        /// instead and returns no Password, keeping UserType.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void OtpValidate5([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In] ushort validation_strategy, [In, MarshalAs(UnmanagedType.BStr)] string source_computer, out uint ValidationStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, [MarshalAs(UnmanagedType.BStr)] out string username, out ushort UserType, out uint Status);
        
        /// <summary>
        /// This is the pointer form of SafeTestPasswordHashHash. passwordHashHashSize is the only
        /// statement of the buffer's length, here a uint, and the outcome comes back in
        /// hashValidationStatus.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void TestPasswordHashHash([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.LPArray)] byte[] passwordHashHash, [In] uint passwordHashHashSize, out uint hashValidationStatus, out uint Status);
        
        /// <summary>
        /// This SizeParamIndex counts from lsaHandle at 0: inputs fill 1 to 12, the five status
        /// words 13 to 17, ErrorMessage 18, Password 19, RemoteKeyPrivateIDOut 20, so 21 names
        /// RemoteKeyPrivateIDOutSize. The caller allocates RemoteKeyPrivateIDOut, and its size is
        /// [In, Out] by reference, so it travels both ways. The three key inputs each need a ushort
        /// size that matches their array.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void PasswordManagement2([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In] ushort operation, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In, MarshalAs(UnmanagedType.BStr)] string new_plain_password, [In, MarshalAs(UnmanagedType.LPArray)] byte[] RemoteKeyPublicID, [In] ushort RemoteKeyPublicIDSize, [In, MarshalAs(UnmanagedType.LPArray)] byte[] RemoteKeyAES, [In] ushort RemoteKeyAESSize, [In, MarshalAs(UnmanagedType.LPArray)] byte[] RemoteKeyPrivateID, [In] ushort RemoteKeyPrivateIDSize, out uint ProvisionStatus, out uint ValidationStatus, out uint PasswordStatus, out uint ProgramStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string Password, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=21)] byte[] RemoteKeyPrivateIDOut, [In, Out] ref ushort RemoteKeyPrivateIDOutSize, out uint Status);
        
        /// <summary>
        /// Inserting SetupCR at position 13 moves every later parameter up by one slot, so here
        /// RemoteKeyPrivateIDOutSize is parameter 22 and the index is 22 rather than 21. SetupCR
        /// marshals as a VARIANT_BOOL, like replay_window.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void PasswordManagement3([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In] ushort operation, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In, MarshalAs(UnmanagedType.BStr)] string new_plain_password, [In, MarshalAs(UnmanagedType.LPArray)] byte[] RemoteKeyPublicID, [In] ushort RemoteKeyPublicIDSize, [In, MarshalAs(UnmanagedType.LPArray)] byte[] RemoteKeyAES, [In] ushort RemoteKeyAESSize, [In, MarshalAs(UnmanagedType.LPArray)] byte[] RemoteKeyPrivateID, [In] ushort RemoteKeyPrivateIDSize, [In] bool SetupCR, out uint ProvisionStatus, out uint ValidationStatus, out uint PasswordStatus, out uint ProgramStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string Password, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=22)] byte[] RemoteKeyPrivateIDOut, [In, Out] ref ushort RemoteKeyPrivateIDOutSize, out uint Status);
        
        /// <summary>
        /// password_hash crosses as a SAFEARRAY whose bounds carry its length, so unlike
        /// HashValidate there is no length argument to keep in step. The declared subtype is
        /// VT_UI1, which matches a byte[].
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SafeHashValidate([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array password_hash, out uint ValidationStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, out uint Status);
        
        /// <summary>
        /// Both luid and value travel as SAFEARRAYs, so the short length arguments of
        /// AddCredential, and their 32767-byte ceiling, do not apply here.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SafeAddCredential([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array luid, [In, MarshalAs(UnmanagedType.BStr)] string name, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array value, out uint AddCredentialStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, out uint Status);
        
        /// <summary>
        /// value is an out SAFEARRAY. The marshaler builds a new managed byte[] from whatever the
        /// native side returns, so the caller sizes no buffer and tracks no length, unlike with
        /// GetCredential.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SafeGetCredential([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array luid, [In, MarshalAs(UnmanagedType.BStr)] string name, out uint GetCredentialStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] out byte[] value, out uint Status);
        
        /// <summary>
        /// challenge and challengeResponse carry their own bounds, and passwordHashHash comes back
        /// as a newly built array sized by the native side. This avoids the fixed 16-byte caller
        /// buffer and the separate size arguments of CheckChallengeResponse.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SafeCheckChallengeResponse([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string sourceServer, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array challenge, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array challengeResponse, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] out byte[] passwordHashHash, out uint Status);
        
        /// <summary>
        /// nTOWFv2 comes back as a managed byte[] built from the returned SAFEARRAY, so there is no
        /// caller-sized buffer and no nTOWFv2Size reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SafeComputeNTOWFv2([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string realDomain, [In, MarshalAs(UnmanagedType.BStr)] string realUsername, [In, MarshalAs(UnmanagedType.BStr)] string clientDomain, [In, MarshalAs(UnmanagedType.BStr)] string clientUsername, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] out byte[] nTOWFv2, out uint Status);
        
        /// <summary>
        /// passwordHashHash is passed with its own bounds, so it needs no size argument. The
        /// outcome comes back in hashValidationStatus, as in TestPasswordHashHash.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SafeTestPasswordHashHash([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array passwordHashHash, out uint hashValidationStatus, out uint Status);
        
        /// <summary>
        /// The three key inputs go in as SAFEARRAYs, and RemoteKeyPrivateIDOut comes back as a
        /// newly built byte[]. That removes the four size arguments and the SizeParamIndex that
        /// PasswordManagement2 must keep correct.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SafePasswordManagement2([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In] ushort operation, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In, MarshalAs(UnmanagedType.BStr)] string new_plain_password, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array RemoteKeyPublicID, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array RemoteKeyAES, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array RemoteKeyPrivateID, out uint ProvisionStatus, out uint ValidationStatus, out uint PasswordStatus, out uint ProgramStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string Password, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] out byte[] RemoteKeyPrivateIDOut, out uint Status);
        
        /// <summary>
        /// This is the SAFEARRAY form of PasswordManagement3, with SetupCR marshalled as a
        /// VARIANT_BOOL. Because it has no SizeParamIndex, inserting parameters here needs no index
        /// changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SafePasswordManagement3([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In] ushort operation, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In, MarshalAs(UnmanagedType.BStr)] string new_plain_password, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array RemoteKeyPublicID, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array RemoteKeyAES, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array RemoteKeyPrivateID, [In] bool SetupCR, out uint ProvisionStatus, out uint ValidationStatus, out uint PasswordStatus, out uint ProgramStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string Password, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] out byte[] RemoteKeyPrivateIDOut, out uint Status);
        
        /// <summary>
        /// Each out SAFEARRAY of BSTRs becomes a managed string[] allocated by the marshaler, and
        /// the native strings are freed once they are copied.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetActiveLogonProcesses([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] out string[] activeLogonProcesses, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] out string[] activeLogonFilenames, out uint Status);
        
        /// <summary>
        /// GetActiveLogonProcesses2 returns a third string array, activeLogonCommandLines, and
        /// otherwise matches GetActiveLogonProcesses.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetActiveLogonProcesses2([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] out string[] activeLogonProcesses, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] out string[] activeLogonFilenames, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] out string[] activeLogonCommandLines, out uint Status);
        
        /// <summary>
        /// revision is passed in as a uint. blob comes back as a managed byte[] built from the
        /// returned SAFEARRAY, with the usual ErrorStatus and ErrorMessage beside it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetSettingsBlob([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In] uint revision, out uint GetSettingsBlobStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] out byte[] blob, out uint Status);
        
        /// <summary>
        /// LookupPublicId returns DomainOut and FQDNDomainOut as separate strings, plus UsernameOut
        /// and UserTypeOut. lookup_scope crosses as a 16-bit value, and otp_entry is the only
        /// identifying input besides domain.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void LookupPublicId([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In] ushort lookup_scope, out uint LookupStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, [MarshalAs(UnmanagedType.BStr)] out string FQDNDomainOut, [MarshalAs(UnmanagedType.BStr)] out string UsernameOut, out ushort UserTypeOut, out uint Status);
    }
}
