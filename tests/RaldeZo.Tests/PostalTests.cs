using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Resources;
using Xunit;

namespace RaldeZo.Tests
{
    public class PostalTests
    {
        [Fact]
        public void PostalCostOfARegisteredLetter()
        {
            Assert.Equal(22, PostalCostCalculator.CalculateCost(120, PostalCostCalculator.PostalType.RegisteredLetter));
        }

        /// <summary>
        /// Weights under one gram are priced as one gram. A weight exactly on a band edge stays in
        /// the lower band (20 g costs 19), and anything over it, even 20.5 g, moves up (21).
        /// </summary>
        [Theory]
        [InlineData(0.5, PostalCostCalculator.PostalType.RegisteredLetter, 16)]
        [InlineData(20, PostalCostCalculator.PostalType.cerifiedLetter, 19)]
        [InlineData(21, PostalCostCalculator.PostalType.cerifiedLetter, 21)]
        [InlineData(20.5, PostalCostCalculator.PostalType.cerifiedLetter, 21)]
        [InlineData(2000, PostalCostCalculator.PostalType.Letter, 45)]
        [InlineData(1501, PostalCostCalculator.PostalType.EMS, 97)]
        [InlineData(20000, PostalCostCalculator.PostalType.EMS, 804)]
        public void PostalPriceBandsHaveAOneGramFloor(double grams, PostalCostCalculator.PostalType type, int cost)
        {
            Assert.Equal(cost, PostalCostCalculator.CalculateCost(grams, type));
        }

        [Fact]
        public void AWeightBeyondTheBandsHasNoPrice()
        {
            // 2001 g is past the registered-letter bands, and it throws rather than giving a
            // price.
            Assert.Throws<InvalidOperationException>(() => PostalCostCalculator.CalculateCost(2001, PostalCostCalculator.PostalType.RegisteredLetter));
        }

        [Fact]
        public void ThaiZipcodeLookUp()
        {
            Assert.Equal("เชียงใหม่", ZipcodeHelper.GetProvince(50000));
            Assert.Equal("เมืองเชียงใหม่", ZipcodeHelper.GetAmphur(50000));
            Assert.Equal("50000", ZipcodeHelper.GetZipCode("เมืองเชียงใหม่", "เชียงใหม่"));
            Assert.Equal("เชียงใหม่", ZipcodeHelper.GetPostStation(50000));
            Assert.Equal("กรุงเทพมหานคร", ZipcodeHelper.GetProvince(10200));
            Assert.Equal("ภูเก็ต", ZipcodeHelper.GetProvince(83000));
            Assert.Equal("เมืองภูเก็ต", ZipcodeHelper.GetAmphur(83000));
            Assert.Equal("ภูเก็ต", ZipcodeHelper.GetPostStation(83000));
            // The province lookup returns one row per zipcode, so one amphur can appear several
            // times; hence the Distinct.
            Assert.Equal(new[] { "กะทู้", "ถลาง", "เมืองภูเก็ต" }, ZipcodeHelper.GetAmphur("ภูเก็ต").Select(z => z.Amphur).Distinct().OrderBy(a => a, StringComparer.Ordinal));
        }

        [Fact]
        public void ZipCodeOfAnAmphurWithOneCodeOrNone()
        {
            Assert.Equal("83110", ZipcodeHelper.GetZipCode("ถลาง", "ภูเก็ต"));
            Assert.Equal("82160", ZipcodeHelper.GetZipCode("เกาะยาว", "พังงา"));
            Assert.Equal("90110", ZipcodeHelper.GetZipCode("หาดใหญ่", "สงขลา"));
            // The embedded table is read directly so that every amphur and province pair in it can
            // be checked. The count fixes the table at 1177 rows.
            var rows = SerializeHelper.Deserialize<List<ZipcodeInfo>>((byte[])new ResourceManager("RaldeZo.Properties.Resources", typeof(ZipcodeHelper).Assembly).GetObject("PostinfoList"));
            Assert.Equal(1177, rows.Count);
            foreach (var pair in rows.Select(r => Tuple.Create(r.Amphur, r.City)).Distinct())
                Assert.NotEqual("", ZipcodeHelper.GetZipCode(pair.Item1, pair.Item2));
            // A pair that does not exist gives an empty string. The numeric lookups instead give
            // null for an unknown code.
            Assert.Equal("", ZipcodeHelper.GetZipCode("ถลาง", "เชียงใหม่"));
            Assert.Equal("เมืองภูเก็ต", ZipcodeHelper.GetPostStation(83100));
            Assert.Null(ZipcodeHelper.GetProvince(99999) ?? ZipcodeHelper.GetAmphur(99999) ?? ZipcodeHelper.GetPostStation(99999));
        }

        [Fact]
        public void EmsCodeNationalIdAndActiveIp()
        {
            // The layout is the prefix, the padded serial, one check digit, then TH. Serials 7 and
            // 4 cover the two remainders whose check digit needs special mapping.
            Assert.Equal("EB010000019TH", Util.GenerateEMSCode("EB", 1, 1));
            Assert.True(Util.IsNationalIDValid("1-1017-00207-03-0"));
            string ip = "none", error;
            // ip is overwritten on success with an IPv4 address, and error is set to an empty
            // string.
            Assert.True(Util.GetActiveIPAddress(ref ip, out error));
            Assert.Equal(4, IPAddress.Parse(ip).GetAddressBytes().Length);
            Assert.Equal("", error);
        }

        [Fact]
        public void EmsCheckDigitMapsRemaindersZeroAndOne()
        {
            Assert.Equal("EB010000075TH", Util.GenerateEMSCode("EB", 1, 7));
            Assert.Equal("EB010000040TH", Util.GenerateEMSCode("EB", 1, 4));
        }

        /// <summary>
        /// An ID needs thirteen digits and a matching check digit, and a leading zero is rejected.
        /// The dashes in the other test are accepted.
        /// </summary>
        [Theory]
        [InlineData("3100500123458", true)]
        [InlineData("3100500123457", false)]
        [InlineData("0100500123458", false)]
        [InlineData("310050012345", false)]
        public void NationalIdNeedsThirteenDigitsAndItsCheckDigit(string id, bool valid)
        {
            Assert.Equal(valid, Util.IsNationalIDValid(id));
        }
    }
}
