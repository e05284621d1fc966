// Stands in for the YubiKey USB device library (Melvator.YubiAuth.Client). It emulates one
// key plugged into this machine: blank until programmed, then configured, with a serial
// number of its own. Where AUTHLITE_YUBIKEY names a file, the key's state is kept there
// (so one emulated key outlives a run); otherwise it lives in this process. The file holds
// "serial|aes key|public id|private id|challenge-response secret" in hex.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Melvator.YubiAuth
{
    public static class Client
    {
        public enum KeyState
        {
            Missing,
            Blank,
            Configured,
            SomethingLegacy
        }

        public enum YKLIB_RC
        {
            YKLIB_NO_ERROR,
            YKLIB_NOT_OPENED,
            YKLIB_INVALID_PARAMETER,
            YKLIB_WRITE_ERROR
        }

        private static string _memory;

        private static string StateFile
        {
            get { return Environment.GetEnvironmentVariable("AUTHLITE_YUBIKEY"); }
        }

        private static string ReadState()
        {
            string file = StateFile;
            if (string.IsNullOrEmpty(file))
                return _memory;
            return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
        }

        private static void WriteState(string state)
        {
            string file = StateFile;
            if (string.IsNullOrEmpty(file))
                _memory = state;
            else
                File.WriteAllText(file, state);
        }

        public static KeyState GetYubiKeyState()
        {
            string state = ReadState();
            if (state == null)
                return KeyState.Blank;
            return state.Split('|').Length == 5 ? KeyState.Configured : KeyState.SomethingLegacy;
        }

        /// <summary>
        /// Writes a new identity on the key (all values hex): a 16-byte AES key, a public id of
        /// up to 16 bytes, a 6-byte private id and an empty or 20-byte challenge-response
        /// secret; gives the key's serial number.
        /// </summary>
        public static YKLIB_RC ProgramYubiKey(string aesKeyHex, string publicIdHex, string privateIdHex, string crSecretHex, out uint serial)
        {
            serial = 0;
            if (!IsHex(aesKeyHex, 16, 16) || !IsHex(publicIdHex, 0, 16) || !IsHex(privateIdHex, 6, 6) ||
                !(crSecretHex.Length == 0 || IsHex(crSecretHex, 20, 20)))
            {
                return YKLIB_RC.YKLIB_INVALID_PARAMETER;
            }
            string old = ReadState();
            if (old != null && !uint.TryParse(old.Split('|')[0], out serial))
                serial = 0;
            if (serial == 0)
                serial = (uint)new Random().Next(1000000, 9999999);
            WriteState(string.Join("|", serial, aesKeyHex, publicIdHex, privateIdHex, crSecretHex));
            return YKLIB_RC.YKLIB_NO_ERROR;
        }

        private static bool IsHex(string value, int minBytes, int maxBytes)
        {
            return value != null && value.Length % 2 == 0 && value.Length / 2 >= minBytes && value.Length / 2 <= maxBytes
                && Regex.IsMatch(value, "^[0-9a-fA-F]*$");
        }
    }
}
