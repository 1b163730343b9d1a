/*
 * Holds one process-wide expert-mode state whose two override flags switch together: a correct
 * password turns both on along with IsEnabled, and Disable turns all three off. The private
 * constructor runs Disable, so the single instance starts with every flag false.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using EVLAZA.Util.ComponentModel;

namespace EVLAZA.Models.App
{
    public class ExpertModeModel : BindableBase
    {
        private const string ExpertPasswordSha256 = "1d5c6565fe3c7a7b9fab0e58052831fa7df4f0b6b30049ca54503be43d26871a";

        private static readonly ExpertModeModel instance = new ExpertModeModel();

        private bool isEnabled;
        public bool IsEnabled { get => isEnabled; private set => SetProperty(ref isEnabled, value); }

        private bool fwUpdateIgnoreCheck;
        public bool FWUpdateIgnoreCheck { get => fwUpdateIgnoreCheck; private set => SetProperty(ref fwUpdateIgnoreCheck, value); }

        private bool loadCalibrationIgnore;
        public bool LoadCalibrationIgnore { get => loadCalibrationIgnore; private set => SetProperty(ref loadCalibrationIgnore, value); }

        public static ExpertModeModel GetInstance()
        {
            return instance;
        }

        private ExpertModeModel()
        {
            Disable();
        }

        /// <summary>
        /// Try to enable expert mode with a given password. Returns true on success.
        /// </summary>
        public bool TryEnable(string password)
        {
            if (!VerifyPassword(password))
            {
                return false;
            }

            // The flags change before IsEnabled, so by the time IsEnabled becomes true both flags
            // already hold their new values.
            Apply(fwUpdIgnoreCheck: true, loadCalibIgnoreCheck: true);
            IsEnabled = true;
            return true;
        }

        public void EnableForDebugBuild()
        {
        }

        public void Disable()
        {
            Apply(fwUpdIgnoreCheck: false, loadCalibIgnoreCheck: false);
            IsEnabled = false;
        }

        private void Apply(bool fwUpdIgnoreCheck, bool loadCalibIgnoreCheck)
        {
            FWUpdateIgnoreCheck = fwUpdIgnoreCheck;
            LoadCalibrationIgnore = loadCalibIgnoreCheck;
        }

        private static bool VerifyPassword(string password)
        {
            // Null or empty input is refused before any hashing.
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }

            // The UTF-8 bytes of the password are hashed with SHA-256, giving 32 bytes.
            byte[] input = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(password));
            // The stored hex constant is turned into bytes two characters at a time, one byte per
            // pair.
            byte[] expected = Enumerable.Range(0, ExpertPasswordSha256.Length / 2).Select(i => Convert.ToByte(ExpertPasswordSha256.Substring(i * 2, 2), 16)).ToArray();

            // Each byte pair's XOR is ORed into one accumulator, so the result is zero only when
            // every byte matches, and all bytes are visited rather than stopping at the first
            // difference.
            return input.Length == expected.Length && input.Zip(expected, (a, b) => a ^ b).Aggregate(0, (acc, x) => acc | x) == 0;
        }
    }
}
