/*
 * Declares a managed view of a native COM object reached through IUnknown. Its methods take an
 * lsaHandle interface plus strings, byte buffers or safe arrays, and hand results back only
 * through out parameters. Every method but GetKeyState ends with an out uint Status, and many also
 * return ErrorStatus and ErrorMessage, so callers read outcomes from these values. Byte data
 * crosses in two styles: raw pointer arrays paired with explicit length arguments, and
 * Safe-prefixed counterparts whose SAFEARRAYs carry their own length. Methods with numeric
 * suffixes repeat an earlier signature and add inputs or outputs.
 */
namespace Melvator.AuthLite.Interop {

    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// The runtime binds each method by its vtable slot, counted in declaration order after
    /// IUnknown's three methods. Inserting, removing or reordering members therefore misroutes
    /// every later call, and the Guid must match the native IID for QueryInterface to succeed.
    /// PreserveSig is not set, so each method maps to a native method returning HRESULT. A failing
    /// HRESULT is raised as an exception before any out value can be read.
    /// </summary>
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("ADA8E8FB-A9A2-4E7E-BD39-2047EDECCB21")]
    public interface IClient {

        /// <summary>
        /// The short result is the native [out, retval] value. This is the only member that takes
        /// no lsaHandle and returns no Status.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        short GetKeyState();
        
        /// <summary>
        /// operation selects the action as a ushort. The five status words come back separately, so
        /// a caller checks each one rather than a single combined code. ErrorMessage and Password
        /// arrive as BSTRs, which the marshaller converts to strings and then frees.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PasswordManagement([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In] ushort operation, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In, MarshalAs(UnmanagedType.BStr)] string new_plain_password, out uint ProvisionStatus, out uint ValidationStatus, out uint PasswordStatus, out uint ProgramStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string Password, out uint Status);
        
        /// <summary>
        /// Takes domain, otp_entry and plain_password, and returns DomainOut, username and Password
        /// alongside ValidationStatus. OtpValidate2 to OtpValidate5 keep this leading order and add
        /// parameters, each in its own vtable slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OtpValidate([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, out uint ValidationStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, [MarshalAs(UnmanagedType.BStr)] out string username, [MarshalAs(UnmanagedType.BStr)] out string Password, out uint Status);
        
        /// <summary>
        /// password_hash is passed as a bare pointer, so the native side learns its size only from
        /// password_hash_length. That value must not exceed the array's length, and as a ushort it
        /// cannot describe more than 65535 bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void HashValidate([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.LPArray)] byte[] password_hash, [In] ushort password_hash_length, out uint ValidationStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, out uint Status);
        
        /// <summary>
        /// luid_length and value_length are signed shorts, so no buffer described here can exceed
        /// 32767 bytes. For example, a 40000-byte array whose length is cast to short would pass
        /// -25536.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddCredential([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.LPArray)] byte[] luid, [In] short luid_length, [In, MarshalAs(UnmanagedType.BStr)] string name, [In, MarshalAs(UnmanagedType.LPArray)] byte[] value, [In] short value_length, out uint AddCredentialStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, out uint Status);
        
        /// <summary>
        /// SizeParamIndex=8 counts from zero and points at ValueBufferLength, so the caller
        /// preallocates value and states its size there. That size is passed by reference, so the
        /// native side can hand back a different count. The bytes are then read from the caller's
        /// own array.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCredential([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.LPArray)] byte[] luid, [In] short luid_length, [In, MarshalAs(UnmanagedType.BStr)] string name, out uint GetCredentialStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=8)] byte[] value, [In] ref short ValueBufferLength, out uint Status);
        
        /// <summary>
        /// Looks up one value by name and returns it as a string. GetPartitionSettingStatus is
        /// reported separately from the general Status.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPartitionSetting([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string name, out uint GetPartitionSettingStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string value, out uint Status);
        
        /// <summary>
        /// challengeSize and challengeResponseSize describe the two input buffers. passwordHashHash
        /// is marshalled with SizeConst=16, so the caller supplies a 16-byte array, and
        /// passwordHashHashSize travels by reference in both directions. No ErrorStatus or
        /// ErrorMessage is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CheckChallengeResponse([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string sourceServer, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.LPArray)] byte[] challenge, [In] uint challengeSize, [In, MarshalAs(UnmanagedType.LPArray)] byte[] challengeResponse, [In] uint challengeResponseSize, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeConst=16)] byte[] passwordHashHash, [In, Out] ref uint passwordHashHashSize, out uint Status);
        
        /// <summary>
        /// Takes a real domain and username pair and a client pair, and fills the caller's 16-byte
        /// nTOWFv2 buffer. nTOWFv2Size goes in and comes back by reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ComputeNTOWFv2([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string realDomain, [In, MarshalAs(UnmanagedType.BStr)] string realUsername, [In, MarshalAs(UnmanagedType.BStr)] string clientDomain, [In, MarshalAs(UnmanagedType.BStr)] string clientUsername, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeConst=16)] byte[] nTOWFv2, [In, Out] ref uint nTOWFv2Size, out uint Status);
        
        /// <summary>
        /// valueDefault travels alongside valueName. checkPartition is a ushort rather than a bool,
        /// so no VARIANT_BOOL conversion applies to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPolicyString([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string valueName, [In, MarshalAs(UnmanagedType.BStr)] string valueDefault, [In] ushort checkPartition, [MarshalAs(UnmanagedType.BStr)] out string valueOut, out uint Status);
        
        /// <summary>
        /// Has the same parameters as OtpValidate plus replay_window. On a COM interface a bool is
        /// marshalled by default as a two-byte VARIANT_BOOL, so true travels as -1, not 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OtpValidate2([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In] bool replay_window, out uint ValidationStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, [MarshalAs(UnmanagedType.BStr)] out string username, [MarshalAs(UnmanagedType.BStr)] out string Password, out uint Status);
        
        /// <summary>
        /// Extends OtpValidate2 with an out ushort UserType placed just before Status.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OtpValidate3([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In] bool replay_window, out uint ValidationStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, [MarshalAs(UnmanagedType.BStr)] out string username, [MarshalAs(UnmanagedType.BStr)] out string Password, out ushort UserType, out uint Status);
        
        /// <summary>
        /// Extends OtpValidate3 with a plain_new_password input placed after plain_password. It
        /// also returns NewPassword right after Password.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OtpValidate4([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In, MarshalAs(UnmanagedType.BStr)] string plain_new_password, [In] bool replay_window, out uint ValidationStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, [MarshalAs(UnmanagedType.BStr)] out string username, [MarshalAs(UnmanagedType.BStr)] out string Password, [MarshalAs(UnmanagedType.BStr)] out string NewPassword, out ushort UserType, out uint Status);
        
        /// <summary>
        /// Drops plain_password and the Password output. It takes a ushort validation_strategy and
        /// a source_computer string in their place, and still returns UserType.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OtpValidate5([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In] ushort validation_strategy, [In, MarshalAs(UnmanagedType.BStr)] string source_computer, out uint ValidationStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, [MarshalAs(UnmanagedType.BStr)] out string username, out ushort UserType, out uint Status);
        
        /// <summary>
        /// passwordHashHashSize alone tells the native side how many bytes to read from the
        /// pointer. The verdict comes back in hashValidationStatus, separate from the call's
        /// Status.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void TestPasswordHashHash([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.LPArray)] byte[] passwordHashHash, [In] uint passwordHashHashSize, out uint hashValidationStatus, out uint Status);
        
        /// <summary>
        /// Parameters count from zero, so SizeParamIndex=21 refers to RemoteKeyPrivateIDOutSize,
        /// the by-reference ushort that follows RemoteKeyPrivateIDOut. The caller allocates that
        /// output array and sets its size before the call. Each of the three RemoteKey inputs has a
        /// ushort length that must not exceed its array.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PasswordManagement2([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In] ushort operation, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In, MarshalAs(UnmanagedType.BStr)] string new_plain_password, [In, MarshalAs(UnmanagedType.LPArray)] byte[] RemoteKeyPublicID, [In] ushort RemoteKeyPublicIDSize, [In, MarshalAs(UnmanagedType.LPArray)] byte[] RemoteKeyAES, [In] ushort RemoteKeyAESSize, [In, MarshalAs(UnmanagedType.LPArray)] byte[] RemoteKeyPrivateID, [In] ushort RemoteKeyPrivateIDSize, out uint ProvisionStatus, out uint ValidationStatus, out uint PasswordStatus, out uint ProgramStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string Password, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=21)] byte[] RemoteKeyPrivateIDOut, [In, Out] ref ushort RemoteKeyPrivateIDOutSize, out uint Status);
        
        /// <summary>
        /// SetupCR is inserted after the RemoteKey inputs, which shifts every later parameter by
        /// one. That is why SizeParamIndex is 22 here rather than 21, and moving SetupCR would
        /// require changing that index as well.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PasswordManagement3([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In] ushort operation, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In, MarshalAs(UnmanagedType.BStr)] string new_plain_password, [In, MarshalAs(UnmanagedType.LPArray)] byte[] RemoteKeyPublicID, [In] ushort RemoteKeyPublicIDSize, [In, MarshalAs(UnmanagedType.LPArray)] byte[] RemoteKeyAES, [In] ushort RemoteKeyAESSize, [In, MarshalAs(UnmanagedType.LPArray)] byte[] RemoteKeyPrivateID, [In] ushort RemoteKeyPrivateIDSize, [In] bool SetupCR, out uint ProvisionStatus, out uint ValidationStatus, out uint PasswordStatus, out uint ProgramStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string Password, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=22)] byte[] RemoteKeyPrivateIDOut, [In, Out] ref ushort RemoteKeyPrivateIDOutSize, out uint Status);
        
        /// <summary>
        /// The hash goes as a SAFEARRAY of VT_UI1, which carries its own bounds, so no length
        /// argument is needed. The parameter is typed System.Array, so the compiler does not insist
        /// on a byte[].
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SafeHashValidate([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array password_hash, out uint ValidationStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, out uint Status);
        
        /// <summary>
        /// Both luid and value are safe arrays, which removes the signed-short size limit of
        /// AddCredential's length arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SafeAddCredential([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array luid, [In, MarshalAs(UnmanagedType.BStr)] string name, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array value, out uint AddCredentialStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, out uint Status);
        
        /// <summary>
        /// value is an out SAFEARRAY, so the native side sizes it and the marshaller builds a new
        /// byte[] of that length. Unlike GetCredential, the caller allocates nothing beforehand.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SafeGetCredential([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array luid, [In, MarshalAs(UnmanagedType.BStr)] string name, out uint GetCredentialStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] out byte[] value, out uint Status);
        
        /// <summary>
        /// passwordHashHash comes back as a new byte[] whose length is whatever the native
        /// SAFEARRAY holds. This replaces the fixed 16-byte buffer and size argument of
        /// CheckChallengeResponse.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SafeCheckChallengeResponse([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string sourceServer, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array challenge, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array challengeResponse, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] out byte[] passwordHashHash, out uint Status);
        
        /// <summary>
        /// nTOWFv2 is returned as a new byte[] sized by the native SAFEARRAY, so no buffer or size
        /// argument is passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SafeComputeNTOWFv2([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string realDomain, [In, MarshalAs(UnmanagedType.BStr)] string realUsername, [In, MarshalAs(UnmanagedType.BStr)] string clientDomain, [In, MarshalAs(UnmanagedType.BStr)] string clientUsername, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] out byte[] nTOWFv2, out uint Status);
        
        /// <summary>
        /// The hash input carries its own length inside the SAFEARRAY, and the verdict still
        /// arrives in hashValidationStatus.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SafeTestPasswordHashHash([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array passwordHashHash, out uint hashValidationStatus, out uint Status);
        
        /// <summary>
        /// With safe arrays, the size arguments and SizeParamIndex disappear, so parameter
        /// positions differ from PasswordManagement2. The remaining arguments keep the same
        /// relative order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SafePasswordManagement2([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In] ushort operation, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In, MarshalAs(UnmanagedType.BStr)] string new_plain_password, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array RemoteKeyPublicID, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array RemoteKeyAES, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array RemoteKeyPrivateID, out uint ProvisionStatus, out uint ValidationStatus, out uint PasswordStatus, out uint ProgramStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string Password, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] out byte[] RemoteKeyPrivateIDOut, out uint Status);
        
        /// <summary>
        /// Has the same parameters as SafePasswordManagement2 plus SetupCR after the RemoteKey
        /// inputs. The output key arrives as a marshaller-built byte[].
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SafePasswordManagement3([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In] ushort operation, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.BStr)] string plain_password, [In, MarshalAs(UnmanagedType.BStr)] string new_plain_password, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array RemoteKeyPublicID, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array RemoteKeyAES, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array RemoteKeyPrivateID, [In] bool SetupCR, out uint ProvisionStatus, out uint ValidationStatus, out uint PasswordStatus, out uint ProgramStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string Password, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] out byte[] RemoteKeyPrivateIDOut, out uint Status);
        
        /// <summary>
        /// Each list comes back as a SAFEARRAY of BSTR that the marshaller turns into a new string
        /// array. Nothing in the signature ties the two arrays' lengths together.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetActiveLogonProcesses([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] out string[] activeLogonProcesses, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] out string[] activeLogonFilenames, out uint Status);
        
        /// <summary>
        /// Adds a third string array, activeLogonCommandLines, ahead of Status. It occupies a
        /// separate slot, so the two-list method remains callable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetActiveLogonProcesses2([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] out string[] activeLogonProcesses, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] out string[] activeLogonFilenames, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] out string[] activeLogonCommandLines, out uint Status);
        
        /// <summary>
        /// revision is passed as a uint. The blob returns as a SAFEARRAY-backed byte[] sized by the
        /// native side, with GetSettingsBlobStatus reported apart from Status.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetSettingsBlob([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In] uint revision, out uint GetSettingsBlobStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] out byte[] blob, out uint Status);
        
        /// <summary>
        /// lookup_scope is a ushort. The call returns DomainOut and FQDNDomainOut as separate
        /// strings, along with UsernameOut and UserTypeOut.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void LookupPublicId([In, MarshalAs(UnmanagedType.Interface)] lsaHandle lsaHandle, [In, MarshalAs(UnmanagedType.BStr)] string domain, [In, MarshalAs(UnmanagedType.BStr)] string otp_entry, [In] ushort lookup_scope, out uint LookupStatus, out uint ErrorStatus, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage, [MarshalAs(UnmanagedType.BStr)] out string DomainOut, [MarshalAs(UnmanagedType.BStr)] out string FQDNDomainOut, [MarshalAs(UnmanagedType.BStr)] out string UsernameOut, out ushort UserTypeOut, out uint Status);
    }
}
