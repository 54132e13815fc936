using System;
using Xunit;

namespace RaldeZo.Tests
{
    /// <summary>
    /// Expected strings are exact, so any wording change in NumberingHelper has to be made here as
    /// well.
    /// </summary>
    public class NumberingHelperTests
    {
        [Fact]
        public void AmountsReadInThaiAndEnglishWords()
        {
            Assert.Equal("หนึ่งพันสองร้อยห้าสิบบาทห้าสิบสตางค์", NumberingHelper.BahtText("1250.50"));
            Assert.Equal("One Thousand Two Hundred And Fifty Baht And Fifty Satang Only", NumberingHelper.BahtTextInEnglish("1250.50", "Baht", "Satang", 1));
            // The one-argument English overload is checked only for its prefix, which leaves its
            // default unit and closing words open.
            Assert.StartsWith("One Thousand Two Hundred And Fifty ", NumberingHelper.BahtTextInEnglish("1250.50"));
        }

        /// <summary>
        /// A trailing one after a higher digit reads เอ็ด (11, 21, 101, 1100001), but a lone one,
        /// including a lone satang (3.01), reads หนึ่ง. Empty or non-numeric input gives an empty
        /// string rather than an exception.
        /// </summary>
        [Theory]
        [InlineData("1", "หนึ่งบาทถ้วน")]
        [InlineData("11", "สิบเอ็ดบาทถ้วน")]
        [InlineData("21", "ยี่สิบเอ็ดบาทถ้วน")]
        [InlineData("101", "หนึ่งร้อยเอ็ดบาทถ้วน")]
        [InlineData("1000000", "หนึ่งล้านบาทถ้วน")]
        [InlineData("21000000", "ยี่สิบเอ็ดล้านบาทถ้วน")]
        [InlineData("1100001", "หนึ่งล้านหนึ่งแสนเอ็ดบาทถ้วน")]
        [InlineData("0", "ศูนย์บาทถ้วน")]
        [InlineData("0.5", "ศูนย์บาทห้าสิบสตางค์")]
        [InlineData("-25", "ลบยี่สิบห้าบาทถ้วน")]
        [InlineData("-1500000", "ลบหนึ่งล้านห้าแสนบาทถ้วน")]
        [InlineData("3.21", "สามบาทยี่สิบเอ็ดสตางค์")]
        [InlineData("3.01", "สามบาทหนึ่งสตางค์")]
        [InlineData("3.10", "สามบาทสิบสตางค์")]
        [InlineData("", "")]
        [InlineData("abc", "")]
        public void BahtTextFollowsTheThaiReadingRules(string amount, string words)
        {
            Assert.Equal(words, NumberingHelper.BahtText(amount));
        }

        [Fact]
        public void BahtTextReadsSatangDigitByDigitInOtherStyles()
        {
            // With style 2 the satang are read digit by digit, so .05 reads as zero then five
            // rather than as the number five.
            Assert.Equal("สามดอลลาร์ศูนย์ห้าเซนต์", NumberingHelper.BahtText("3.05", "ดอลลาร์", "เซนต์", 2));
        }

        /// <summary>
        /// 1000005 shows that empty thousand groups are skipped. 12.5 shows that a single fraction
        /// digit counts as tenths, so it reads fifty satang, not five.
        /// </summary>
        [Theory]
        [InlineData("1000005", "One Million Five Baht Only")]
        [InlineData("12.21", "Twelve Baht And Twenty One Satang Only")]
        [InlineData("12.30", "Twelve Baht And Thirty Satang Only")]
        [InlineData("12.5", "Twelve Baht And Fifty Satang Only")]
        [InlineData("1.05", "One Baht And Five Satang Only")]
        [InlineData("115", "One Hundred And Fifteen Baht Only")]
        [InlineData("0.75", "Zero Baht And Seventy Five Satang Only")]
        [InlineData("0", "Zero Baht Only")]
        public void BahtTextInEnglishGroupsThousandsAndReadsCents(string amount, string words)
        {
            Assert.Equal(words, NumberingHelper.BahtTextInEnglish(amount, "Baht", "Satang", 1));
        }

        [Fact]
        public void BahtTextInEnglishRejectsGroupSeparators()
        {
            // The parsing extensions below accept "1,000", but the English reader throws
            // FormatException on it.
            Assert.Throws<FormatException>(() => NumberingHelper.BahtTextInEnglish("1,000.00"));
        }

        [Fact]
        public void NumbersAreParsedAndChecked()
        {
            // Group separators are accepted: "1,000.50" parses as 1000.50. IsNumber(3, 5) needs
            // only digits and a length of 3 to 5.
            Assert.Equal(1000.50m, "1,000.50".ToDecimal());
            Assert.True("1,000".IsInteger());
            Assert.True("9999999999".IsInteger64());
            Assert.True("1,234.5".IsDouble());
            Assert.True("1234".IsNumber(3, 5));
            Assert.Equal(1000, "1,000".ToInt());
            Assert.Equal(9999999999L, "9999999999".ToInt64());
            Assert.Equal(1234.5, "1,234.5".ToDouble());
        }

        [Fact]
        public void BadNumbersGiveFalseOrZero()
        {
            Assert.Equal(0m, "abc".ToDecimal());
            Assert.False("".IsInteger());
            Assert.False("1.5".IsInteger());
            Assert.False("9999999999".IsInteger());
            Assert.False("".IsInteger64());
            Assert.False("x".IsDouble());
            Assert.False("12".IsNumber(3, 5));
            Assert.False("1234567".IsNumber(3, 5));
            Assert.False("ab123cd".IsNumber(3, 5));
            Assert.Equal(0, "x".ToInt());
            Assert.Equal(0, "".ToInt64());
            Assert.Equal(0, "x".ToDouble());
            Assert.Throws<NullReferenceException>(() => ((string)null).IsInteger());
        }

        [Fact]
        public void NumberBasesAndFileSizes()
        {
            Assert.Equal("101", NumberingHelper.ToBinary(5));
            // The width argument pads with leading zeros: 5 in binary at width 8 is 00000101. 1536
            // bytes reads 1.5 KB, so the default prefix divides by 1024.
            Assert.Equal("00000101", NumberingHelper.ToBinary(5, 8));
            Assert.Equal("17", NumberingHelper.ToOct(15));
            Assert.Equal("0017", NumberingHelper.ToOct(15, 4));
            Assert.Equal("FF", NumberingHelper.ToHex(255));
            Assert.Equal("00FF", NumberingHelper.ToHex(255, 4));
            Assert.Equal(5, NumberingHelper.BinaryToInt("101"));
            Assert.Equal(255, NumberingHelper.HexToInt("ff"));
            Assert.Equal(15, NumberingHelper.OctToInt("17"));
            Assert.Equal("1.5 KB", 1536L.ToFileSizeText());
        }

        [Fact]
        public void FileSizesPickTheUnitForTheirPrefix()
        {
            // Zero takes the singular "Byte" and 500 the plural. SI_Prefix divides by 1000 (1500
            // gives 1.5 KB), and the last argument sets the decimals (1234567 at 1 decimal gives
            // 1.2 MB).
            Assert.Equal("0 Byte", 0L.ToFileSizeText());
            Assert.Equal("500 Bytes", 500L.ToFileSizeText());
            Assert.Equal("1.5 KB", 1500L.ToFileSizeText(SizePrefix.SI_Prefix));
            Assert.Equal("1.2 MB", 1234567L.ToFileSizeText(SizePrefix.SI_Prefix, 1));
        }

        [Fact]
        public void BadDigitsForABaseThrow()
        {
            // A digit outside the base throws instead of giving zero.
            Assert.Throws<FormatException>(() => NumberingHelper.BinaryToInt("102"));
            Assert.Throws<FormatException>(() => NumberingHelper.OctToInt("8"));
        }
    }
}
