using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Resources;
using System.Xml.Serialization;

namespace Licensing
{
    internal class LicenseKeyValidator
    {
        #region "General constant and variable declaration"

        /// <summary>
        /// Number of MAC bytes used in every product and XOR; also the register code length in the
        /// CreateLicenseKey layout.
        /// </summary>
        const int MacLength = 0x0c;
        const int DigitOffsetUnit = 6;

        /// <summary>
        /// Register code letter count in the GenerateLicense layout, which is followed by
        /// ConfirmCodeLength letters.
        /// </summary>
        const int CodeLength = 11;
        const int HighNibbleFactor = 0x10;
        const int ConfirmCodeLength = 4;
        const int ReservedLength = 8;

        const int ErrCode1001 = 1001;
        const int ErrCode1002 = 1002;
        const int ErrRegisterCodeMismatch = 1003;
        const int ErrConfirmCodeMismatch = 1004;
        const int ErrDateOutOfRange = 1005;
        const int ErrCode1006 = 1006;
        const int ErrInvalidMac = 1007;
        const int ErrCode1008 = 1008;
        const int ErrCode1009 = 1009;

        const int ErrNone = 0;
        /// <summary>
        /// Wraps any non-license exception raised inside the public methods.
        /// </summary>
        const int ErrUnknown = 2000;

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ParseInt(byte[] e)
        {
            // Decodes the whole array. Text that Int32.Parse rejects throws, and public callers
            // wrap that as ErrUnknown.
            string s1 = System.Text.Encoding.Default.GetString(e);
            return Int32.Parse(s1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int CompareBytes(byte[] e, byte[] o)
        {
            int c = GetStringLength(o);
            if (c != GetStringLength(e))
                return GetStringLength(e) - c;

            for (int i = 0; i < c; i++)
            {
                if (o[i] != e[i])
                    return e[i] - o[i];
            }
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int GetStringLength(byte[] e)
        {
            string strSrc = System.Text.Encoding.Default.GetString(e);
            string[] strContent;
            string str2;
            char[] delimitstr = { ((char)0) };
            strContent = strSrc.Split(delimitstr, 2);
            str2 = strContent[0].Trim();
            return str2.Length;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int GetTimeSeed()
        {
            DateTime time1970 = new DateTime(1970, 1, 1, 0, 0, 0);
            DateTime utc = DateTime.Now;
            return (utc - time1970).Seconds;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool CopyBytes(byte[] e, byte[] o, int s, int t, int u)
        {
            System.IO.MemoryStream ms = null;
            BinaryReader br = null;
            try
            {
                ms = new System.IO.MemoryStream(o, s, u);
                br = new BinaryReader(ms);
                br.Read(e, t, u);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Closing the reader also closes the stream, so the stream is closed directly only
                // when no reader was created.
                if (br != null)
                    br.Close();
                else if (ms != null)
                    ms.Close();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetErrorMessage(int e)
        {
            // Any code without its own case maps to the default table entry.
            switch (e)
            {
                case ErrCode1001:
                    return StringTable.Strings.Get(1430);
                case ErrCode1002:
                    return StringTable.Strings.Get(1494);
                case ErrRegisterCodeMismatch:
                    return StringTable.Strings.Get(1558);
                case ErrConfirmCodeMismatch:
                    return StringTable.Strings.Get(1654);
                case ErrDateOutOfRange:
                    return StringTable.Strings.Get(1750);
                case ErrCode1006:
                    return StringTable.Strings.Get(1872);
                case ErrInvalidMac:
                    return StringTable.Strings.Get(1922);
                case ErrCode1008:
                    return StringTable.Strings.Get(1988);
                case ErrCode1009:
                    return StringTable.Strings.Get(2054);
                case ErrNone:
                    return StringTable.Strings.Get(2116);
                default:
                    return StringTable.Strings.Get(2138);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static byte ToHexChar(byte e)
        {
            // DigitOffsetUnit * 8 is 48, the code of '0'; values 10 to 15 map to 'A' to 'F'.
            // Example: 11 gives 'B'.
            if (e < 10)
                return (byte)(e + DigitOffsetUnit * 8);
            return (byte)(e - 10 + 0x41);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static byte FromHexChar(byte e)
        {
            // Anything up to '9' counts as a digit; only uppercase 'A' to 'F' map back to 10 to
            // 15.
            if (e <= 57)
                return (byte)(e - DigitOffsetUnit * 8);
            return (byte)(e - 0x41 + 10);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static UInt32 ToUnixTime(Calendar.Counters e)
        {
            UInt32 time1970 = (UInt32)(365 * (e.Year - 70) + CumulativeDays[e.Month] + (e.Day - 1));
            // Adds one day per leap year from 1972 up to, but not including, the given year.
            time1970 += (UInt32)((e.Year - 69) / 4);

            // A Month above 1 is March or later, so the given year's leap day has already passed.
            if ((e.Month > 1) && ((e.Year % 4 == 0)))
            {
                time1970 += 1;
            }
            UInt32 utc = (UInt32)(e.Second + 60 * e.Minute + 3600 * (e.Hour + 24 * time1970));

            return utc;
        }
        /// <summary>
        /// Days before each zero-based month in a common year; index 12 is the whole year.
        /// </summary>
        private static UInt32[] CumulativeDays = { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334, 365 };

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Calendar.Counters FromUnixTime(UInt32 utc)
        {
            Calendar.Counters timeinfo = new Calendar.Counters();
            UInt32 dwS, dwM, dwH, dwDay;
            UInt32 dwGregorianDay;
            UInt32 dwGregorianDays;
            UInt32 dwWeek;
            UInt32 dwMonth;
            UInt32 dwYear;

            UInt32 dwTmp = utc / 60;
            dwS = utc - 60 * dwTmp;
            UInt32 dwTmp2 = dwTmp / 60;
            dwM = dwTmp - 60 * dwTmp2;
            UInt32 dwTmp3 = dwTmp2 / 24;
            dwH = dwTmp2 - 24 * dwTmp3;
            // Moves the origin back 731 days to 1968-01-01, the start of a four-year cycle that
            // opens with a leap year, so each 1461-day block has its leap day at offset 59.
            UInt32 dwGeneralDay = dwTmp3 + 365 + 366;
            dwGregorianDay = dwGeneralDay / (365 * 4 + 1);
            UInt32 flag = dwGeneralDay % (365 * 4 + 1);
            // An offset of 60 or more within the cycle is past that leap day, so the leap day
            // counts as elapsed.
            if (flag >= 60)
            {
                dwGregorianDay += 1;
            }
            dwGregorianDays = ((dwGeneralDay - dwGregorianDay) / 365);
            dwDay = dwGeneralDay - dwGregorianDays * 365 - dwGregorianDay;
            // Inside the leap year itself, that leap day was subtracted above although it belongs
            // to this year, so the day of year is restored.
            if (flag <= 365 && flag >= 60)
            {
                dwDay = dwDay + 1;
            }
            // Year counts from 1900, Month is zero-based and Day is one-based, matching
            // ToUnixTime.
            dwYear = dwGregorianDays + 68;
            dwMonth = 13;
            UInt32 iTmpDays = 366;
            // Steps back from month 12 to the last month whose start (plus one after February in a
            // leap year) does not exceed dwDay.
            while (dwDay < iTmpDays)
            {
                dwMonth--;
                iTmpDays = CumulativeDays[dwMonth];
                if ((dwMonth >= 2) && ((dwYear % 4) == 0))
                {
                    iTmpDays++;
                }
            }
            // dwGregorianDay is reused here for the day of the month.
            dwGregorianDay = (dwDay - iTmpDays) + 1;
            // 1970-01-01 was a Thursday, so 0 means Sunday. Example: utc 0 gives Year 70, Month 0,
            // Day 1, WeekDay 4.
            dwWeek = ((dwTmp3 + 4) % 7);

            timeinfo.YearDay = (int)dwDay;
            timeinfo.Second = (int)dwS;
            timeinfo.Minute = (int)dwM;
            timeinfo.Hour = (int)dwH;
            timeinfo.Day = (int)dwGregorianDay;
            timeinfo.WeekDay = (int)dwWeek;
            timeinfo.Month = (int)dwMonth;
            timeinfo.Year = (int)dwYear;

            return timeinfo;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Int32 ProductModulo(byte[] e, int o, int s)
        {
            Int32 t = 1;
            int i;
            for (i = 0; i < o; i++)
            {
                if (e[i] != 0)
                    t *= e[i];
            }
            Int32 iTmp;
            try
            {
                // Math.Abs throws for Int32.MinValue; t is then kept as is, so the result lies
                // within -(s-1) to s-1.
                iTmp = Math.Abs(t);
            }
            catch (OverflowException)
            {
                iTmp = t;
            }
            return iTmp % s;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Int32 Product(byte[] e, int o)
        {
            Int32 t = 1;
            for (int i = 0; i < o; i++)
            {
                if (e[i] != 0)
                    t *= e[i];
            }
            return t;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static byte XorChecksum(byte[] e, int o, int s)
        {
            byte v = 0;
            for (int i = 0; i < s; i++)
                v ^= e[i + o];
            return v;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool SplitCode(byte[] e, byte[] o, int s, byte[] t, int u, byte[] v)
        {
            byte[] bt = new byte[32];
            byte bChkResult1, bChkResult2;
            int len;
            int idx1 = 0, idx2 = 0;
            // len is the decoded length of the whole array, not the length up to a NUL, so e must
            // be sized exactly to the code with no trailing padding.
            string detect1 = System.Text.Encoding.Default.GetString(e);
            len = detect1.Length;

            // The last two characters are the checksum as uppercase hex; XOR with e[0] removes the
            // seed digit mixed in by MixCode.
            bChkResult1 = FromHexChar(e[len - 1]);
            bChkResult1 = (byte)(bChkResult1 + 16 * FromHexChar(e[len - 2]));
            bChkResult1 = (byte)(bChkResult1 ^ e[0]);
            // Covers e[1] through e[len-3], the body between the seed digit and the checksum.
            bChkResult2 = XorChecksum(e, 1, len - 3);
            if (bChkResult2 != bChkResult1)
            {
                return false;
            }
            // Letters go in order, the first s of them to o and the next u to t. All other bytes
            // go to v, which must be large enough and is not NUL-terminated here.
            for (int i = 1; i < len - 2; i++)
            {
                char ch = (char)(e[i]);
                if (Char.IsLetter(ch))
                {
                    bt[idx1++] = e[i];
                }
                else
                {
                    v[idx2++] = e[i];
                }
            }
            if (!CopyBytes(o, bt, 0, 0, s))
            {
                return false;
            }
            if (t != null && u > 0)
            {
                if (!CopyBytes(t, bt, s, 0, u))
                {
                    return false;
                }
            }
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool MixCode(byte[] e, byte[] o, byte[] s, byte[] t)
        {
            int len1, len2;
            int total1 = 0, total2 = 0, tmplen = 0;
            int len;
            int id1 = 0, id2 = 0;
            // o and s are staged together here, so their combined text must fit in 20 bytes.
            byte[] mixdata = new byte[20];
            byte crc2;
            Random roundrobin = new Random();
            len1 = roundrobin.Next(0, 9);
            total1 = GetStringLength(o);
            if (t != null)
            {
                total2 = GetStringLength(t);
            };
            if (!CopyBytes(mixdata, o, 0, 0, total1))
            {
                return false;
            }
            if (s != null)
            {
                tmplen = GetStringLength(s);
                CopyBytes(mixdata, s, 0, total1, tmplen);
                total1 += tmplen;
            }

            len2 = GetTimeSeed();
            // e[0] is a digit from '0' to '8' and is XORed into the checksum, so it must be
            // written before the checksum is computed.
            e[0] = (byte)(len1 + 48);
            len = total1 + total2;
            // Which source fills each position is not recorded. SplitCode separates by
            // Char.IsLetter instead, so mixdata must hold only letters and t only non-letters,
            // each group keeping its order.
            for (int i = 1; i < len + 1; i++)
            {
                if ((len2 % 2) == 0)
                {
                    if (id1 < total1)
                    {
                        e[i] = mixdata[id1++];
                    }
                    else
                    {
                        e[i] = t[id2++];
                    }
                }
                else
                {
                    if (id2 >= total2)
                    {
                        e[i] = mixdata[id1++];
                    }
                    else
                    {
                        e[i] = t[id2++];
                    }
                }
                // GetTimeSeed returns at most 59, so after six shifts the seed is zero and the
                // remaining positions take mixdata first.
                len2 >>= 1;
            }
            crc2 = XorChecksum(e, 1, len);
            crc2 ^= e[0];
            // The trailer is two uppercase hex digits of (XOR of e[1..len]) ^ e[0], then a NUL, so
            // e needs total1 + total2 + 4 bytes.
            e[len + 1] = ToHexChar((byte)((crc2 >> 4) & 0x0f));
            e[len + 2] = ToHexChar((byte)(crc2 & 0x0f));
            e[len + 3] = (byte)(0);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool DecodeDate(byte[] e, byte[] o, byte[] s, byte[] t)
        {
            Int32 y, ver, code, xor;
            byte[] st = new byte[10];
            if (s == null || o == null || e == null || t == null)
            {
                return false;
            }
            ver = GetStringLength(t);

            xor = ProductModulo(o, MacLength, 400000);
            code = ProductModulo(t, ver, 400000);
            y = Int32.Parse(System.Text.Encoding.Default.GetString(s));
            y -= xor;
            y -= code;
            // ToString drops a leading zero, so five digits are read as YMMDD and six as YYMMDD.
            // Example: 50115 gives year 5, month 1, day 15.
            string strtmp = y.ToString();
            byte[] btTmp = System.Text.Encoding.Default.GetBytes(strtmp);
            CopyBytes(st, btTmp, 0, 0, btTmp.Length);
            int year, mon, day;
            int len = GetStringLength(st);
            if (len > 5)
            {
                year = (int)((st[0] - 48) * 10 + (st[1] - 48));
                mon = (int)((st[2] - 48) * 10 + (st[3] - 48));
                day = (int)((st[4] - 48) * 10 + (st[5] - 48));
            }
            else
            {
                year = (int)(st[0] - 48);
                mon = (int)((st[1] - 48) * 10 + (st[2] - 48));
                day = (int)((st[3] - 48) * 10 + (st[4] - 48));
            }
            // Years 0 to 38 are placed in the 2000s, giving 100 to 138 since 1900.
            if (year <= 38)
            {
                year += 100;
            }
            e[0] = (byte)(year);
            e[1] = (byte)(mon);
            e[2] = (byte)(day);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool DecodeTime(byte[] e, byte[] o, byte[] s, byte[] t)
        {
            if (s == null || o == null || e == null||t==null)
            {
                return false;
            }
            Int32 xor, code, time;
            int ver = GetStringLength(t);
            xor = ProductModulo(o, MacLength, 400000);
            code = ProductModulo(t, ver, 400000);
            time = Int32.Parse(System.Text.Encoding.Default.GetString(s));
            time -= xor;
            time -= code;
            string strtmp = time.ToString();
            byte[] btTmp = System.Text.Encoding.Default.GetBytes(strtmp);
            CopyBytes(e, btTmp, 0, 0, btTmp.Length);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool EncodeTime(byte[] e, byte[] o, byte[] s, byte[] t)
        {
            if (e == null || o == null || s == null || t == null)
            {
                return false;
            }
            Int32 xor, code, time;
            int ver = GetStringLength(t);
            xor = ProductModulo(o, MacLength, 400000);
            code = ProductModulo(t, ver, 400000);
            time = Int32.Parse(System.Text.Encoding.Default.GetString(s));
            time += xor;
            time += code;
            string strtmp = time.ToString();
            byte[] btTmp = System.Text.Encoding.Default.GetBytes(strtmp);
            CopyBytes(e, btTmp, 0, 0, btTmp.Length);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool MakeConfirmCode(byte[] e, byte[] o, byte[] s)
        {
            if (e == null || o == null || s == null)
            {
                return false;
            }
            Int32 oTmpDat = Product(o, MacLength);
            // & binds before ^, so each product byte is XORed with a byte of s and mapped to 'A'
            // to 'Z'. s needs at least nine bytes and e five.
            e[0] = (byte)(((oTmpDat >> 24) & (0xff) ^ (s[3])) % (26) + 0x41);
            e[1] = (byte)(((oTmpDat >> 16) & (0xff) ^ (s[4])) % (26) + 0x41);
            e[2] = (byte)(((oTmpDat >> 8) & (0xff) ^ (s[5])) % (26) + 0x41);
            e[3] = (byte)(((oTmpDat >> 0) & (0xff) ^ (s[8])) % (26) + 0x41);
            e[4] = (byte)(0);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool MakeRegisterCode(byte[] e, byte[] o, byte[] s)
        {
            byte e3 = 0;
            if (e == null || o == null || s == null)
            {
                return false;
            }
            byte eTmpDat;
            Int32 strlen = GetStringLength(s);
            int i = 0;
            for (; i < strlen; i++)
            {
                // The sum wraps modulo 256 as a byte.
                e3 = (byte)(e3 + s[i]);
            };
            i = 0;
            for (; i < strlen; i++)
            {
                eTmpDat = (byte)((((o[i] ^ s[i]) + e3) % 26) + 0x41);
                e[i] = eTmpDat;
            }
            e[strlen] = (byte)(0);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsUnmarked(byte[] encIn)
        {
            string srcstr = System.Text.Encoding.Default.GetString(encIn);
            if (srcstr.Contains(StringTable.Strings.Get(2174)))
                return false;
            else
                return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool DecodeLicenseBlock(byte[] decOut, byte[] encIn, byte[] pTmpMac)
        {
            byte[] pTmpDat = new byte[256];
            try
            {
                if (!IsUnmarked(encIn))
                {
                    CopyBytes(decOut, encIn, 0, 0, GetStringLength(encIn));
                    return true;
                }
                byte crc;
                byte storedCrc;
                int len = GetStringLength(encIn);
                if (len == 0)
                {
                    return false;
                }
                // Uses the same trailer rule as SplitCode: two uppercase hex digits XOR encIn[0],
                // checked against encIn[1..len-3].
                storedCrc = FromHexChar(encIn[len - 1]);
                storedCrc = (byte)(storedCrc + FromHexChar(encIn[len - 2]) * HighNibbleFactor);
                storedCrc = (byte)(storedCrc ^ encIn[0]);
                crc = XorChecksum(encIn, 1, len - 3);
                if (crc != storedCrc)
                {
                    return false;
                }
                // Removing the two checksum characters leaves hex pairs. Each byte is XORed with
                // the MAC, cycling every MacLength bytes, so decOut needs (len - 2) / 2 + 1 bytes.
                len -= 2;
                int i = 0;
                for (; i < len / 2; i++)
                {
                    pTmpDat[i] = (byte)(FromHexChar(encIn[2 * i]) << 4);
                    pTmpDat[i] += FromHexChar(encIn[2 * i + 1]);
                }
                int m = len / 2;
                i = 0;
                for (; i < m; i++)
                {
                    decOut[i] = (byte)(pTmpDat[i] ^ pTmpMac[i % MacLength]);
                }
                decOut[m] = 0;
                return true;
            }
            catch (LicenseErrors.LicenseException xe)
            {
                throw xe;
            }
            catch (Exception e)
            {
                throw new LicenseErrors.LicenseException(ErrUnknown, e.Message);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool EncodeHexPayload(byte[] encOut, byte[] strIn, byte[] pTmpMac)
        {
            try
            {
                byte crc;
                Int32 i;
                Int32 cLen = GetStringLength(strIn);
                if (cLen == 0)
                {
                    return false;
                }
                StringBuilder sb = new StringBuilder((cLen + 1) * 2);
                byte xorval;
                for (i = 0; i < cLen; i++)
                {
                    xorval = (byte)(strIn[i] ^ pTmpMac[i % MacLength]);
                    // The checksum below reads cLen * 2 bytes, so this format must yield exactly
                    // two characters per byte.
                    sb.AppendFormat(StringTable.Strings.Get(2180), xorval);
                }
                byte[] Tmpbt = System.Text.Encoding.Default.GetBytes(sb.ToString());
                crc = XorChecksum(Tmpbt, 0, cLen * 2);
                sb.AppendFormat(StringTable.Strings.Get(2196), crc);
                Tmpbt = System.Text.Encoding.Default.GetBytes(sb.ToString());
                // No NUL is added here, so encOut must be zero-filled and large enough for the
                // whole text.
                Tmpbt.CopyTo(encOut, 0);
                return true;
            }
            catch (LicenseErrors.LicenseException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new LicenseErrors.LicenseException(ErrUnknown, e.Message);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool VerifyExpiryKey(byte[] p6, byte[] p4, byte[] p3, byte[] p5)
        {
            byte[] pTmpD = new byte[15];
            byte[] rndCode = new byte[15];
            byte[] dat12 = new byte[10];
            try
            {
                if (SplitCode(p6, pTmpD, CodeLength, rndCode, ConfirmCodeLength, dat12) == false)
                {
                    return false;
                }
                return DecodeDate(p5, p3, dat12, p4);
            }
            catch (LicenseErrors.LicenseException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new LicenseErrors.LicenseException(ErrUnknown, e.Message);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool CheckLicenseKey(byte[] p8, byte[] p4, byte[] p3, byte[] p5)
        {
            byte[] pTmpD = new byte[15];
            byte[] dat12 = new byte[10];
            byte[] dat14 = new byte[15];

            try
            {
                // Only the first MacLength characters of p4 are used, copied and NUL-terminated so
                // that GetStringLength stops at 12.
                if (GetStringLength(p4) < MacLength)
                {
                    throw new LicenseErrors.LicenseException(ErrInvalidMac, GetErrorMessage(ErrInvalidMac));
                }
                CopyBytes(dat14, p4, 0, 0, MacLength);
                dat14[MacLength] = 0;
                // This layout takes the first MacLength letters as the register code, matching
                // keys from CreateLicenseKey.
                SplitCode(p8, pTmpD, MacLength, null, 0, dat12);
                if (DecodeDate(p5, p3, dat12, dat14) == true)
                {
                    return false;
                }
                return true;
            }
            catch (LicenseErrors.LicenseException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new LicenseErrors.LicenseException(ErrUnknown, e.Message);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool CreateLicenseKey(byte[] r6, byte[] r2, byte[] r1, byte[] r3)
        {
            byte[] dat30 = new byte[40];
            byte[] dat10 = new byte[10];
            byte[] dat12 = new byte[15];

            try
            {
                // Only the first MacLength characters of r2 are used, so the register code is 12
                // letters and ValidateLicense splits it with MacLength.
                if (GetStringLength(r2) < MacLength)
                {
                    throw new LicenseErrors.LicenseException(ErrInvalidMac, GetErrorMessage(ErrInvalidMac));
                }
                CopyBytes(dat12, r2, 0, 0, MacLength);
                dat12[MacLength] = 0;
                MakeRegisterCode(dat30, r1, dat12);
                EncodeTime(dat10, r1, r3, dat12);
                // This layout has no confirm code. The encoded time contains no letters, so
                // SplitCode can recover it, and r6 needs 12 + time length + 4 bytes.
                MixCode(r6, dat30, null, dat10);
                return true;
            }
            catch (LicenseErrors.LicenseException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new LicenseErrors.LicenseException(ErrUnknown, e.Message);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool GenerateLicense
    (byte[] p9, out int len, byte[] p1, byte[] p2, byte[] p3, byte[] p4)
        {
            byte[] dat30 = new byte[MacLength];
            byte[] conbuf = new byte[5];
            byte[] dat20 = new byte[10];

            try
            {
                len = 0;
                // The register code has the text length of p2. VerifyLicenseParts and
                // CheckTrialLicense split out CodeLength (11) letters, so p2 must be 11 characters
                // for those checks to match.
                MakeRegisterCode(dat30, p1, p2);
                MakeConfirmCode(conbuf, p1, p3);
                EncodeTime(dat20, p1, p4, p3);
                // The register code letters come before the confirm code in the staged letters,
                // the same order in which SplitCode hands them out.
                MixCode(p9, dat30, conbuf, dat20);
                // len excludes the terminating NUL written by MixCode.
                len = GetStringLength(p9);
                return true;
            }
            catch (LicenseErrors.LicenseException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new LicenseErrors.LicenseException(ErrUnknown, e.Message);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ValidateLicense(byte[] r7, byte[] r5, byte[] r4, byte[] r6)
        {
            byte[] tmBuf14 = new byte[14];
            byte[] timebuf22 = new byte[22];
            byte[] datTime22 = new byte[22];
            byte[] datTimestamp = new byte[10];
            byte[] tmpBuf10 = new byte[10];

            try
            {
                if (GetStringLength(r7) < MacLength)
                {
                    throw new LicenseErrors.LicenseException(ErrInvalidMac, GetErrorMessage(ErrInvalidMac));
                }
                CopyBytes(tmBuf14, r7, 0, 0, MacLength);
                tmBuf14[MacLength] = 0;
                SplitCode(r5, timebuf22, MacLength, null, 0, datTimestamp);
                // Rebuilds the register code from r4 and the 12-character prefix; a mismatch
                // returns false rather than throwing.
                MakeRegisterCode(datTime22, r4, tmBuf14);
                if (CompareBytes(timebuf22, datTime22) != 0)
                {
                    return false;
                }
                DecodeTime(tmpBuf10, r4, datTimestamp, tmBuf14);
                Int32 t1 = ParseInt(r6);
                Int32 t2 = ParseInt(tmpBuf10);
                // t1 above 380101 throws ErrDateOutOfRange before the comparison. Otherwise the
                // key holds while t1 does not exceed the stored t2; both are compared as plain
                // integers.
                if (t1 > 380101)
                {
                    throw new LicenseErrors.LicenseException(ErrDateOutOfRange, GetErrorMessage(ErrDateOutOfRange));
                }
                if (t1 > t2)
                {
                    return false;
                }
                return true;
            }
            catch (LicenseErrors.LicenseException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new LicenseErrors.LicenseException(ErrUnknown, e.Message);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool CheckTrialLicense(byte[] p5, byte[] p6, byte[] p4,
                               byte[] p2)
        {
            byte[] r4 = new byte[15];
            byte[] r2 = new byte[15];
            byte[] r3 = new byte[10];

            byte[] r1 = new byte[10];

            try
            {
                // Uses the 11 + 4 layout. DecodeTime needs the same o and t that EncodeTime
                // received in GenerateLicense: p1 there becomes p4 here, and p3 there becomes p2
                // here.
                SplitCode(p6, r4, CodeLength, r2, ConfirmCodeLength, r3);
                DecodeTime(r1, p4, r3, p2);
                Int32 t1 = ParseInt(p5);
                Int32 t2 = ParseInt(r1);
                if (t1 > 380101)
                {
                    throw new LicenseErrors.LicenseException(ErrDateOutOfRange, GetErrorMessage(ErrDateOutOfRange));
                }
                if (t1 > t2)
                {
                    return false;
                }
                return true;
            }
            catch (LicenseErrors.LicenseException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new LicenseErrors.LicenseException(ErrUnknown, e.Message);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool VerifyLicenseParts(byte[] p5, byte[] p4, byte[] p2,
                               byte[] p3)
        {
            byte[] pTmpr4 = new byte[15];
            byte[] pTmpr3 = new byte[15];
            byte[] pTmpr2 = new byte[15];
            byte[] pTmpr1 = new byte[15];

            byte[] pTmpr12 = new byte[10];

            try
            {
                SplitCode(p5, pTmpr4, CodeLength, pTmpr2, ConfirmCodeLength, pTmpr12);
                MakeRegisterCode(pTmpr3, p4, p2);
                // Mismatches throw ErrRegisterCodeMismatch or ErrConfirmCodeMismatch instead of
                // returning false.
                if (CompareBytes(pTmpr4, pTmpr3) != 0)
                {
                    throw new LicenseErrors.LicenseException(ErrRegisterCodeMismatch, GetErrorMessage(ErrRegisterCodeMismatch));
                }
                MakeConfirmCode(pTmpr1, p4, p3);
                if (CompareBytes(pTmpr2, pTmpr1) != 0)
                {
                    throw new LicenseErrors.LicenseException(ErrConfirmCodeMismatch, GetErrorMessage(ErrConfirmCodeMismatch));
                }
                return true;
            }
            catch (LicenseErrors.LicenseException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new LicenseErrors.LicenseException(ErrUnknown, e.Message);
            }
        }
    }
}
