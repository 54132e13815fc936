using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;

namespace RaldeZo
{
    /// <summary>
    /// Provides helper methods for formatting and validation numeric.
    /// </summary>
    public static class NumberingHelper
    {
        /// <summary>
        /// Converts the numeric string represented using 1,000.00 to a decimal equivalent.
        /// </summary>
        /// <param name="str">A string containing a number will be parsed.</param>
        /// <returns>If successful, returns numeric from <paramref name="str" />; otherwise 0 is returned.</returns>
        public static decimal ToDecimal(this string str)
        {
            decimal number;
            // A failed parse leaves number at 0, so bad input and "0" both return 0. Currency
            // style with the EN provider accepts "1,000.00" and a leading currency symbol.
            decimal.TryParse(str, NumberStyles.Currency, FormatProviderHelper.formatProviderEN, out number);
            return number;
        }

        public static Boolean IsInteger(this string str)
        {
            // A null string throws here rather than returning false; only the empty string is
            // caught.
            if (str.Length == 0)
                return false;

            int number;
            // NumberStyles.Any admits thousands separators, currency symbols and a decimal point,
            // so "1,000" passes, and "5.0" passes because its fraction is zero.
            return int.TryParse(str, NumberStyles.Any, FormatProviderHelper.formatProviderTH, out number);
        }
        public static Boolean IsNumber(this string str, int minimumLength, int maximumLength)
        {
            Regex regexItem = new Regex(@"^\d{" + minimumLength.ToString() + "," + maximumLength.ToString() + "}$");
            return regexItem.IsMatch(str);
        }

        public static Boolean IsInteger64(this string str)
        {
            if (str.Length == 0)
            {
                return false;
            }

            long number;
            return Int64.TryParse(str, NumberStyles.Any, FormatProviderHelper.formatProviderTH, out number);
        }

        public static Boolean IsDouble(this string str)
        {
            if (str.Length == 0)
            {
                return false;
            }

            double number;
            return Double.TryParse(str, NumberStyles.Float | NumberStyles.AllowThousands, FormatProviderHelper.formatProviderTH, out number);
        }
        /// <summary>
        /// Converts the specified string representation of a number to its equivalent.
        /// </summary>
        /// <param name="str">A string containing a number will be parsed.</param>
        /// <returns>If successful, returns numeric from <paramref name="str" />; otherwise 0 is returned.</returns>
        public static int ToInt(this string str)
        {
            if (!string.IsNullOrEmpty(str) && IsInteger(str))
            {
                return int.Parse(str, NumberStyles.Any, FormatProviderHelper.formatProviderTH);
            }
            return 0;
        }
        /// <summary>
        /// Converts the specified string representation of a number to its equivalent.
        /// </summary>
        /// <param name="str">A string containing a number will be parsed.</param>
        /// <returns>If successful, returns numeric from <paramref name="str" />; otherwise 0 is returned.</returns>
        public static Int64 ToInt64(this string str)
        {
            if (!string.IsNullOrEmpty(str) && IsInteger64(str))
            {
                return Int64.Parse(str, NumberStyles.Any, FormatProviderHelper.formatProviderTH);
            }

            return 0;
        }
        /// <summary>
        /// Converts the numeric string represented using 1,000.00 to a double equivalent.
        /// </summary>
        /// <param name="str">A string containing a number will be parsed.</param>
        /// <returns>If successful, returns numeric from <paramref name="str" />; otherwise 0 is returned.</returns>
        public static double ToDouble(this string str)
        {
            if (!string.IsNullOrEmpty(str) && IsDouble(str))
            {
                return double.Parse(str, NumberStyles.Float | NumberStyles.AllowThousands, FormatProviderHelper.formatProviderTH);
            }

            return 0;
        }

        /// <summary>
        /// Converts the numeric string represented using 1,000.00 to a bahtText equivalent.
        /// </summary>
        /// <param name="sNum">A string containing a number will be parsed.</param>
        public static string BahtText(string sNum, String BahtStr, String StangStr, Int32 DecStyle)
        {
            // aNum holds the digit words, aPos the place names up to hundred-thousands, and sVal
            // the whole tens, so that index 1 of sVal gives "ten" without a leading "one".
            string[] aNum = new string[]{ "", "หนึ่ง", "สอง", "สาม", "สี่",
                        "ห้า",  "หก",    "เจ็ด",   "แปด",   "เก้า"};
            string[] aPos = new string[]{ "", "สิบ", "ร้อย", "พัน",
                        "หมื่น", "แสน"};
            string[] sVal = new string[]{ "", "สิบ", "ยี่สิบ",
                        "สามสิบ", "สี่สิบ", "ห้าสิบ",   "หกสิบ",  "เจ็ดสิบ",   "แปดสิบ", "เก้าสิบ" };
            Int32 nPos;
            string StrP, st, StrA;
            Int32 n, Pos;
            double x;
            string result = "";

            if (sNum == "")
            {
                return "";
            }
            // Any text Double.TryParse rejects in the current culture yields an empty string, not
            // an exception.
            if (!Double.TryParse(sNum, out x))
            {
                return "";
            }

            if (x < 0)
            {
                // The sign word is put into the result buffer first, so the number words are
                // appended after it.
                result = "ลบ";
                x = Math.Abs(x);
            }
            sNum = x.ToString("#.000000");
            if (String.Compare(sNum.Substring(sNum.Length - 4, 1), "5") >= 0)
            {
                // This rounded value is discarded, because the next line rebuilds sNum from x; the
                // "#.00" format does its own rounding.
                sNum = ((double.Parse(sNum) * 100 + 1) / 100).ToString();
            }

            // "#.00" drops a zero integer part, so 0.5 becomes ".50"; the next check adds the word
            // for zero in that case.
            sNum = x.ToString("#.00");
            nPos = sNum.Length;
            if (sNum.StartsWith("."))
                result += "ศูนย์";

            for (Pos = 1; Pos <= nPos - 3; Pos++)
            {
                st = sNum.Substring(Pos - 1, 1);
                // n is the place within a six-digit group: 0 for units, 1 for tens up to 5 for
                // hundred-thousands. For "1234567.00", nPos is 10 and the first digit gets n =
                // (15+10-1)%6 = 0, the millions unit.
                n = (15 + nPos - Pos) % 6;
                if (st != "0")
                {
                    if (n == 1)
                    {
                        StrA = sVal[Int32.Parse(st)];
                    }
                    else
                    {
                        StrA = aNum[Int32.Parse(st)] + aPos[n];
                    }
                    result += StrA;
                }
                // At every unit position except the last integer digit, a millions word closes the
                // group, so 1,000,000 reads as one followed by "million".
                if (n == 0 && (Pos != nPos - 3))
                {
                    result += "ล้าน";
                }
                // A one in the units place of a millions group is read as "et" in Thai, except at
                // the front of the number, after the sign word, which the next step puts back.
                result = result.Replace("หนึ่งล้าน", "เอ็ดล้าน");
            }
            result = Regex.Replace(result, "^(ลบ)?เอ็ดล้าน", "$1หนึ่งล้าน");
            if (result.Length > 0)
            {
                result += BahtStr;
            }
            // A trailing one becomes "et" only when the integer has two or more digits, so 11 ends
            // in "et" but 1 keeps "one".
            if (nPos > 4)
            {
                result = result.Replace("หนึ่ง" + BahtStr, "เอ็ด" + BahtStr);
            }

            sNum = sNum.Substring(sNum.Length - 2, 2);
            if (sNum == "00")
            {
                result += "ถ้วน";
            }
            else
            {
                // Style 1 reads the satang as a two-digit number, so 21 reads as twenty-one. Any
                // other style reads each digit alone, with zero spelled out.
                if (DecStyle == 1)
                {
                    StrP = sVal[Int32.Parse(sNum.Substring(0, 1))] + aNum[Int32.Parse(sNum.Substring(sNum.Length - 1, 1))] + StangStr;
                    if (sNum.Substring(0, 1) != "0")
                    {
                        StrP = StrP.Replace("หนึ่ง", "เอ็ด");
                    }
                    result += StrP;
                }
                else
                {
                    // This changes the local array for the rest of the call only.
                    aNum[0] = "ศูนย์";
                    result = result + aNum[Int32.Parse(sNum.Substring(0, 1))]
                           + aNum[Int32.Parse(sNum.Substring(sNum.Length - 1, 1))] + StangStr;
                }
            }
            return result;

        }

        public static string BahtText(string sNum)
        {
            return BahtText(sNum, "บาท", "สตางค์", 1);
        }
        /// <summary>    
        /// แปลงค่าจากจำนวนตัวเลขให้เป็นคำอ่าน    
        /// </summary>
        /// <param name="sNum">ตัวเลขที่ต้องการแปรง</param>
        /// <returns>ได้ตัวแปรค่าเดิมเป็น Text อ่าน</returns>
        public static string BahtTextInEnglish(string sNum)
        {
            return BahtTextInEnglish(sNum, "", "", 1);
        }

        /// <summary>
        /// Words are returned in title case, after "Minus" for a negative amount, and end in " Only".
        /// DecStyle 1 sets strCents, but only iCents is used to spell the cents.
        /// </summary>
        public static String BahtTextInEnglish(String sNum, String bahtStr, String stangStr, Int32 DecStyle)
        {
            string[,] strUnit = {
                           {"", "Thousand","Million","Billion"}
                       };

            string[,] strTenth = {
                            {"Zero",      "One",      "Two",      "Three",     "Four",
                             "Five",      "Six",      "Seven",    "Eight",     "Nine",
                             "Ten",       "Eleven",   "Twelve",   "Thirteen",  "Fourteen",
                             "Fifteen",   "Sixteen",  "Seventeen","Eighteen",  "Nineteen"},
                            {"",           "",        "Twenty", "Thirty", "Forty",
                             "Fifty",      "Sixty",    "Seventy",  "Eighty",  "Ninety",
                             "", "", "", "", "", "", "", "", "", ""}
                       };

            string strTmpNum, strCents = "";
            bool bIsCents = DecStyle == 1;

            int iFullNum, iCents, iIndex = sNum.IndexOf(".");

            if (iIndex > 0)
            {
                // Convert.ToInt32 throws on separators, on a fraction part, and on values above
                // Int32.MaxValue, so "1,000.00" fails. A leading "." gives iIndex 0, so the whole
                // string goes to ToInt32.
                iFullNum = Convert.ToInt32(sNum.Substring(0, iIndex));
                strCents = sNum.Substring(iIndex + 1);
                // The first two digits after the point are the cents, so ".5" gives 50.
                iCents = Convert.ToInt32(strCents.PadRight(2, '0').Substring(0, 2));
            }
            else
            {
                iFullNum = Convert.ToInt32(sNum);
                iCents = 0;
            }

            if (iCents > 0)
            {
                strCents = (bIsCents) ? "Cents " + strCents : "";
            }

            iFullNum = Math.Abs(iFullNum);

            int[] intTmp = new int[4];

            // This splits the number into groups of three from the low end; 1234567 gives {567,
            // 234, 1, 0}.
            for (int i = 0; i < 4; i++)
            {
                intTmp[i] = iFullNum % 1000;
                iFullNum = iFullNum / 1000;
            }

            string[] ss = new string[4];
            for (int i = 0; i < 4; i++)
            {
                strTmpNum = "";
                int iX1 = intTmp[i] / 100;
                int iX2 = intTmp[i] % 100;
                if (iX1 != 0)
                {
                    strTmpNum = strTmpNum + strTenth[0, iX1] + " Hundred";
                    if (iX2 != 0)
                    {
                        strTmpNum = strTmpNum + " And ";
                    }
                }

                int iTen1 = iX2 / 10;
                int iTen2 = iX2 % 10;
                if (iTen1 >= 2)
                {
                    strTmpNum += strTenth[1, iTen1];
                    if (iTen2 != 0) strTmpNum = strTmpNum + " " + strTenth[0, iTen2];
                }
                else if (iX2 != 0)
                {
                    // Values from 1 to 19 come straight from the first row, which covers the
                    // teens.
                    strTmpNum = strTmpNum + strTenth[0, iX2];
                }

                ss[i] = strTmpNum;
            }
            strTmpNum = ss[0];

            bool bIsAnd = false;
            // Higher groups are put in front of lower ones, and an empty group such as the
            // thousands in 1,000,005 is skipped.
            for (int i = 1; i < 4; i++)
            {
                if (intTmp[i] != 0)
                {
                    string strTemp = ss[i] + " " + strUnit[0, i];
                    if (strTmpNum.Length != 0) strTemp = strTemp + ((bIsAnd) ? " And " : " ");
                    bIsAnd = false;
                    strTmpNum = strTemp + strTmpNum;
                }
            }

            int iNum1 = iCents / 10;
            int iNum2 = iCents % 10;
            string strTemp2 = "";
            if (iNum1 >= 2 && iNum2 != 0)
            {
                strTemp2 = strTemp2 + " And " + strTenth[1, iNum1];
                strTemp2 = strTemp2 + " " + strTenth[0, iNum2] + " " + stangStr;
            }
            else if (iNum1 >= 2 && iNum2 == 0)
            {
                strTemp2 = strTemp2 + " And " + strTenth[1, iNum1] + " " + stangStr;
            }
            else if (iCents != 0)
            {
                // Cents from 1 to 19 index the first row directly, so values of 20 or more never
                // get here.
                strTemp2 = strTemp2 + " And " + strTenth[0, iCents] + " " + stangStr;
            }
            return (sNum.StartsWith("-") ? "Minus " : "") + (strTmpNum.Length == 0 ? strTenth[0, 0] : strTmpNum) + " " + bahtStr + strTemp2 + " Only";
        }
        /// <summary>
        /// แปลงจำนวนเต็มให้อยู่ในรูปแบบเลขฐานสอง
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static string ToBinary(int number)
        {
            return Convert.ToString(number, 2);
        }
        /// <summary>
        /// แปลงจำนวนเต็มให้อยู่ในรูปแบบเลขฐานสอง
        /// </summary>
        /// <param name="number">เลขจำนวนเต็ม</param>
        /// <param name="digit">จำนวนหลัก</param>
        /// <returns></returns>
        public static string ToBinary(int number, int digit)
        {
            return Convert.ToString(number, 2).PadLeft(digit, '0');
        }
        /// <summary>
        /// แปลงจำนวนเต็มให้อยู่ในรูปแบบเลขฐานแปด
        /// </summary>
        /// <param name="number">เลขจำนวนเต็ม</param>
        /// <param name="digit">จำนวนหลัก</param>
        /// <returns></returns>
        public static string ToOct(int number, int digit)
        {
            // Convert.ToString gives two's-complement digits for negative numbers, and PadLeft
            // never truncates when digit is shorter than the result.
            return Convert.ToString(number, 8).ToUpper().PadLeft(digit, '0');
        }
        /// <summary>
        /// แปลงจำนวนเต็มให้อยู่ในรูปแบบเลขฐานสิบหก
        /// </summary>
        /// <param name="number">เลขจำนวนเต็ม</param>
        /// <param name="digit">จำนวนหลัก</param>
        /// <returns></returns>
        public static string ToHex(int number, int digit)
        {
            return Convert.ToString(number, 16).ToUpper().PadLeft(digit, '0');
        }
        /// <summary>
        /// แปลงจำนวนเต็มให้อยู่ในรูปแบบเลขฐานสิบหก
        /// </summary>
        /// <param name="number">เลขจำนวนเต็ม</param>
        /// <returns></returns>
        public static string ToHex(int number)
        {
            return Convert.ToString(number, 16).ToUpper();
        }
        /// <summary>
        /// แปลงจำนวนเต็มให้อยู่ในรูปแบบเลขฐานแปด
        /// </summary>
        /// <param name="number">เลขจำนวนเต็ม</param>
        /// <returns></returns>
        public static string ToOct(int number)
        {
            return Convert.ToString(number, 8).ToUpper();
        }
        /// <summary>
        /// แปลงเลขฐานสอง ให้เป็นเลขจำนวนเต็ม
        /// </summary>
        /// <param name="binary">เลขฐานสอง</param>
        /// <returns></returns>
        public static Int32 BinaryToInt(string binary)
        {
            // This throws FormatException on characters outside base 2 and OverflowException past
            // 32 bits.
            return Convert.ToInt32(binary, 2);
        }
        /// <summary>
        /// แปลงเลขฐานสิบหก ให้เป็นเลขจำนวนเต็ม
        /// </summary>
        /// <param name="hex">เลขฐานสิบหก</param>
        /// <returns></returns>
        public static Int32 HexToInt(string hex)
        {
            return Convert.ToInt32(hex, 16);
        }
        /// <summary>
        /// แปลงเลขฐานแปด ให้เป็นเลขจำนวนเต็ม
        /// </summary>
        /// <param name="oct">เลขฐานแปด</param>
        /// <returns></returns>
        public static Int32 OctToInt(string oct)
        {
            return Convert.ToInt32(oct, 8);
        }
        /// <summary>
        /// แปลงขนาดไฟล์ให้อยู่ในรูปความสามารถอ่านง่าย
        /// </summary>
        /// <param name="length">ขนาดไฟล์</param>
        /// <param name="prefix">ประเภท Byte เช่น 2^10 = 1024 Byte SizePrefix หรือ 10^3 = 1000 Byte Decimal_Prefix</param>
        /// <param name="precision">ความละเอียดทศนิยม</param>
        /// <returns></returns>
        public static string ToFileSizeText(this long length, SizePrefix prefix = SizePrefix.Binary_Prefix, int precision = 2)
        {
            // A negative length makes Math.Log return NaN, and the cast of NaN to int is
            // undefined, so only positive lengths are sized.
            if (length == 0)
                return "0 Byte";

            int byteValue = (int)prefix;

            string[] sizes = { "Bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
            // order is the power of the base that fits; 1536 with base 1024 gives 1, so the result
            // is "1.5 KB". Indexes past YB throw.
            int order = (int)Math.Floor(Math.Log(length) / Math.Log(byteValue));

            return String.Format("{0} {1}", Math.Round(length / Math.Pow(byteValue, order), precision), sizes[order]);
        }
    }
}
