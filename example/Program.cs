using System;
using System.Text;

using Licensing;

namespace Example
{
    internal class Program
    {
        private static byte[] Bytes(string s)
        {
            return Encoding.Default.GetBytes(s);
        }

        /// <summary>
        /// The text of a buffer up to its first zero byte.
        /// </summary>
        private static string Text(byte[] buffer)
        {
            return Encoding.Default.GetString(buffer).Split((char)0)[0];
        }

        private static string Date(byte[] date)
        {
            return new DateTime(1900 + date[0], date[1], date[2]).ToString("yyyy-MM-dd");
        }

        private static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("usage: Example <machine id (12)> <product code (11)> <serial (12)> <expiry yyMMdd>");
                return 1;
            }
            byte[] machine = Bytes(args[0]);
            byte[] product = Bytes(args[1]);
            byte[] serial = Bytes(args[2]);
            byte[] expiry = Bytes(args[3]);
            byte[] today = Bytes(DateTime.Today.ToString("yyMMdd"));

            try
            {
                byte[] buffer = new byte[64];
                LicenseKeyValidator.GenerateLicense(buffer, out int len, machine, product, serial, expiry);
                byte[] licence = new byte[len];
                Array.Copy(buffer, licence, len);
                byte[] date = new byte[3];
                Console.WriteLine("licence: " + Text(licence));
                Console.WriteLine("licence accepted: " + LicenseKeyValidator.VerifyLicenseParts(licence, machine, product, serial));
                Console.WriteLine("licence valid today: " + LicenseKeyValidator.CheckTrialLicense(today, licence, machine, serial));
                LicenseKeyValidator.VerifyExpiryKey(licence, serial, machine, date);
                Console.WriteLine("licence expiry: " + Date(date));
            }
            catch (LicenseErrors.LicenseException e)
            {
                Console.WriteLine("licence error " + e.ErrorCode + ": " + e.Message);
            }

            try
            {
                byte[] buffer = new byte[64];
                LicenseKeyValidator.CreateLicenseKey(buffer, machine, serial, expiry);
                byte[] key = Bytes(Text(buffer));
                byte[] date = new byte[3];
                Console.WriteLine("key: " + Text(key));
                Console.WriteLine("key valid today: " + LicenseKeyValidator.ValidateLicense(machine, key, serial, today));
                LicenseKeyValidator.CheckLicenseKey(key, machine, serial, date);
                Console.WriteLine("key expiry: " + Date(date));
            }
            catch (LicenseErrors.LicenseException e)
            {
                Console.WriteLine("key error " + e.ErrorCode + ": " + e.Message);
            }

            try
            {
                byte[] block = new byte[256];
                byte[] payload = new byte[256];
                LicenseKeyValidator.EncodeHexPayload(block, product, machine);
                Console.WriteLine("block: " + Text(block));
                bool read = LicenseKeyValidator.DecodeLicenseBlock(payload, Bytes(Text(block)), machine);
                Console.WriteLine("block read back: " + read + " " + Text(payload));
            }
            catch (LicenseErrors.LicenseException e)
            {
                Console.WriteLine("block error " + e.ErrorCode + ": " + e.Message);
            }
            return 0;
        }
    }
}
