using System;
using System.Text;
using LicenseErrors;
using Licensing;
using Xunit;

namespace Licensing.Tests
{
    public class LicenseKeyValidatorTests
    {
        const string Machine = "0A1B2C3D4E5F";
        const string Product = "PRODUCT0001";
        const string Seed = "SERIAL000001";
        const string Expiry = "271231";

        static byte[] Bytes(string s)
        {
            return Encoding.Default.GetBytes(s);
        }

        // The validator reads a licence or key over its whole array, so cut the output at its first zero.
        static byte[] Cut(byte[] buffer)
        {
            return buffer.AsSpan(0, Array.IndexOf(buffer, (byte)0)).ToArray();
        }

        static byte[] MakeLicence()
        {
            byte[] licence = new byte[64];
            Assert.True(LicenseKeyValidator.GenerateLicense(licence, out int len, Bytes(Machine), Bytes(Product), Bytes(Seed), Bytes(Expiry)));
            return licence.AsSpan(0, len).ToArray();
        }

        static byte[] MakeKey(string machine)
        {
            byte[] key = new byte[64];
            Assert.True(LicenseKeyValidator.CreateLicenseKey(key, Bytes(machine), Bytes(Seed), Bytes(Expiry)));
            return Cut(key);
        }

        static int ErrorOf(Action call)
        {
            return Assert.Throws<LicenseException>(call).ErrorCode;
        }

        [Fact]
        public void GeneratedLicencePassesVerifyLicenseParts()
        {
            Assert.True(LicenseKeyValidator.VerifyLicenseParts(MakeLicence(), Bytes(Machine), Bytes(Product), Bytes(Seed)));
        }

        [Fact]
        public void VerifyLicensePartsRejectsOtherProductOrSeed()
        {
            byte[] licence = MakeLicence();
            Assert.Equal(1003, ErrorOf(() => LicenseKeyValidator.VerifyLicenseParts(licence, Bytes(Machine), Bytes("PRODUCT0002"), Bytes(Seed))));
            Assert.Equal(1003, ErrorOf(() => LicenseKeyValidator.VerifyLicenseParts(licence, Bytes(Machine), Bytes("PRODUCT001"), Bytes(Seed))));
            Assert.Equal(1004, ErrorOf(() => LicenseKeyValidator.VerifyLicenseParts(licence, Bytes(Machine), Bytes(Product), Bytes("ZYXWVUTSRQPO"))));
        }

        [Fact]
        public void CheckTrialLicenseComparesTodayWithExpiry()
        {
            byte[] licence = MakeLicence();
            Assert.True(LicenseKeyValidator.CheckTrialLicense(Bytes("261213"), licence, Bytes(Machine), Bytes(Seed)));
            Assert.False(LicenseKeyValidator.CheckTrialLicense(Bytes("280101"), licence, Bytes(Machine), Bytes(Seed)));
            Assert.Equal(1005, ErrorOf(() => LicenseKeyValidator.CheckTrialLicense(Bytes("380102"), licence, Bytes(Machine), Bytes(Seed))));
        }

        [Fact]
        public void VerifyExpiryKeyReadsDateAndChecksChecksum()
        {
            byte[] licence = MakeLicence();
            byte[] date = new byte[3];
            Assert.True(LicenseKeyValidator.VerifyExpiryKey(licence, Bytes(Seed), Bytes(Machine), date));
            Assert.Equal(new byte[] { 127, 12, 31 }, date);

            licence[licence.Length / 2] ^= 1;
            Assert.False(LicenseKeyValidator.VerifyExpiryKey(licence, Bytes(Seed), Bytes(Machine), new byte[3]));
        }

        [Fact]
        public void CreatedKeyPassesValidateLicenseUntilExpiry()
        {
            byte[] key = MakeKey(Machine);
            Assert.True(LicenseKeyValidator.ValidateLicense(Bytes(Machine), key, Bytes(Seed), Bytes("261213")));
            Assert.False(LicenseKeyValidator.ValidateLicense(Bytes(Machine), key, Bytes(Seed), Bytes("280101")));
            Assert.False(LicenseKeyValidator.ValidateLicense(Bytes(Machine), key, Bytes("ZYXWVUTSRQPO"), Bytes("261213")));
        }

        [Fact]
        public void ShortMachineIdThrowsInvalidMac()
        {
            Assert.Equal(1007, ErrorOf(() => MakeKey("0A1B2C3D4E")));
            byte[] key = MakeKey(Machine);
            Assert.Equal(1007, ErrorOf(() => LicenseKeyValidator.ValidateLicense(Bytes("0A1B2C3D4E"), key, Bytes(Seed), Bytes("261213"))));
            Assert.Equal(1007, ErrorOf(() => LicenseKeyValidator.CheckLicenseKey(key, Bytes("0A1B2C3D4E"), Bytes(Seed), new byte[3])));
        }

        [Fact]
        public void CheckLicenseKeyReadsExpiryDate()
        {
            byte[] date = new byte[3];
            Assert.False(LicenseKeyValidator.CheckLicenseKey(MakeKey(Machine), Bytes(Machine), Bytes(Seed), date));
            Assert.Equal(new byte[] { 127, 12, 31 }, date);
        }

        [Fact]
        public void DecodeLicenseBlockReadsPayloadAndChecksChecksum()
        {
            byte[] output = new byte[64];
            Assert.True(LicenseKeyValidator.DecodeLicenseBlock(output, Bytes("60137E066700677404750471"), Bytes(Machine)));
            Assert.Equal(Product, Encoding.Default.GetString(Cut(output)));

            Assert.False(LicenseKeyValidator.DecodeLicenseBlock(new byte[64], Bytes("60137E066700677404750470"), Bytes(Machine)));
            Assert.False(LicenseKeyValidator.DecodeLicenseBlock(new byte[64], new byte[0], Bytes(Machine)));
        }

        [Fact]
        public void EncodeHexPayloadRefusesEmptyPayload()
        {
            Assert.False(LicenseKeyValidator.EncodeHexPayload(new byte[64], new byte[0], Bytes(Machine)));
        }
    }
}
