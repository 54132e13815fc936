/*
 * Looks up a postage price from fixed weight bands for each mailing type. CalculateCost clamps the
 * weight and rounds it up to whole grams. It then asks GetPostalPrices for a fresh list of band
 * instances for the chosen type and picks the one band whose inclusive range holds the weight.
 * Instances of the class itself act as the band records and are built through the private
 * constructor. The public constructor leaves every bound and the price at zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RaldeZo {
    public class PostalCostCalculator {
        /// <summary>
        /// Mailing types; each has its own band list in GetPostalPrices, and a value added here
        /// without a case there yields an empty list.
        /// </summary>
        public enum PostalType {
            Letter,
            RegisteredLetter,
            cerifiedLetter,
            EMS
        }

        /// <summary>
        /// Inclusive lower and upper weight bounds of a band, in whole grams, and its price;
        /// adjacent bands leave no integer gap, e.g. 20 then 21.
        /// </summary>
        double StartWeight { set; get; }
        double EndWeight { set; get; }
        int Cost { set; get; }

        public PostalCostCalculator() {

        }

        PostalCostCalculator(double startWeight, double endWeight, int cost) {
            this.StartWeight = startWeight;
            this.EndWeight = endWeight;
            this.Cost = cost;
        }

        public static double CalculateCost(double weight, PostalType shippingType) {
            // Weights below 1, including zero and negatives, are raised to 1 so they land in the
            // first band, which starts at 1.
            if (weight < 1) {
                weight = 1;
            }
            // Bands run in whole grams, so a part of a gram counts as the next gram.
            weight = Math.Ceiling(weight);

            // Single needs exactly one band to match, so after rounding a weight above the last
            // band end (2000 for letters, 20000 for EMS) makes it throw InvalidOperationException.
            // Example: 20.3 grams as RegisteredLetter becomes 21, matches 21 to 100 and returns
            // 18; the int price is widened to double.
            return GetPostalPrices(shippingType).Single(c => c.StartWeight <= weight && c.EndWeight >= weight).Cost;
        }

        /// <summary>
        /// Builds a new list on every call, so callers cannot change the tables; bands are added in
        /// ascending order, but the lookup does not depend on that order.
        /// </summary>
        static List<PostalCostCalculator> GetPostalPrices(PostalType shippingType) {
            List<PostalCostCalculator> postalPrices = new List<PostalCostCalculator>();
            // Letter, RegisteredLetter and cerifiedLetter share the same six bands up to 2000
            // grams and differ only in price.
            switch (shippingType) {
                case PostalType.RegisteredLetter:
                    postalPrices.Add(new PostalCostCalculator(1, 20, 16));
                    postalPrices.Add(new PostalCostCalculator(21, 100, 18));
                    postalPrices.Add(new PostalCostCalculator(101, 250, 22));
                    postalPrices.Add(new PostalCostCalculator(251, 500, 28));
                    postalPrices.Add(new PostalCostCalculator(501, 1000, 38));
                    postalPrices.Add(new PostalCostCalculator(1001, 2000, 58));
                    break;
                case PostalType.cerifiedLetter:
                    postalPrices.Add(new PostalCostCalculator(1, 20, 19));
                    postalPrices.Add(new PostalCostCalculator(21, 100, 21));
                    postalPrices.Add(new PostalCostCalculator(101, 250, 25));
                    postalPrices.Add(new PostalCostCalculator(251, 500, 31));
                    postalPrices.Add(new PostalCostCalculator(501, 1000, 41));
                    postalPrices.Add(new PostalCostCalculator(1001, 2000, 61));
                    break;
                case PostalType.Letter:
                    postalPrices.Add(new PostalCostCalculator(1, 20, 3));
                    postalPrices.Add(new PostalCostCalculator(21, 100, 5));
                    postalPrices.Add(new PostalCostCalculator(101, 250, 9));
                    postalPrices.Add(new PostalCostCalculator(251, 500, 15));
                    postalPrices.Add(new PostalCostCalculator(501, 1000, 25));
                    postalPrices.Add(new PostalCostCalculator(1001, 2000, 45));
                    break;
                // EMS uses the same bands up to 1000 grams, then steps of 500 grams up to 20000;
                // e.g. 1200 grams falls in 1001 to 1500 and costs 82.
                case PostalType.EMS:
                    postalPrices.Add(new PostalCostCalculator(1, 20, 32));
                    postalPrices.Add(new PostalCostCalculator(21, 100, 37));
                    postalPrices.Add(new PostalCostCalculator(101, 250, 42));
                    postalPrices.Add(new PostalCostCalculator(251, 500, 52));
                    postalPrices.Add(new PostalCostCalculator(501, 1000, 67));
                    postalPrices.Add(new PostalCostCalculator(1001, 1500, 82));
                    postalPrices.Add(new PostalCostCalculator(1501, 2000, 97));
                    postalPrices.Add(new PostalCostCalculator(2001, 2500, 112));
                    postalPrices.Add(new PostalCostCalculator(2501, 3000, 127));
                    postalPrices.Add(new PostalCostCalculator(3001, 3500, 147));
                    postalPrices.Add(new PostalCostCalculator(3501, 4000, 167));
                    postalPrices.Add(new PostalCostCalculator(4001, 4500, 187));
                    postalPrices.Add(new PostalCostCalculator(4501, 5000, 207));
                    postalPrices.Add(new PostalCostCalculator(5001, 5500, 232));
                    postalPrices.Add(new PostalCostCalculator(5501, 6000, 257));
                    postalPrices.Add(new PostalCostCalculator(6001, 6500, 282));
                    postalPrices.Add(new PostalCostCalculator(6501, 7000, 307));
                    postalPrices.Add(new PostalCostCalculator(7001, 7500, 332));
                    postalPrices.Add(new PostalCostCalculator(7501, 8000, 357));
                    postalPrices.Add(new PostalCostCalculator(8001, 8500, 387));
                    postalPrices.Add(new PostalCostCalculator(8501, 9000, 417));
                    postalPrices.Add(new PostalCostCalculator(9001, 9500, 447));
                    postalPrices.Add(new PostalCostCalculator(9501, 10000, 477));
                    postalPrices.Add(new PostalCostCalculator(10001, 10500, 519));
                    postalPrices.Add(new PostalCostCalculator(10501, 11000, 534));
                    postalPrices.Add(new PostalCostCalculator(11001, 11500, 549));
                    postalPrices.Add(new PostalCostCalculator(11501, 12000, 564));
                    postalPrices.Add(new PostalCostCalculator(12001, 12500, 579));
                    postalPrices.Add(new PostalCostCalculator(12501, 13000, 594));
                    postalPrices.Add(new PostalCostCalculator(13001, 13500, 609));
                    postalPrices.Add(new PostalCostCalculator(13501, 14000, 624));
                    postalPrices.Add(new PostalCostCalculator(14001, 14500, 639));
                    postalPrices.Add(new PostalCostCalculator(14501, 15000, 654));
                    postalPrices.Add(new PostalCostCalculator(15001, 15500, 669));
                    postalPrices.Add(new PostalCostCalculator(15501, 16000, 684));
                    postalPrices.Add(new PostalCostCalculator(16001, 16500, 699));
                    postalPrices.Add(new PostalCostCalculator(16501, 17000, 714));
                    postalPrices.Add(new PostalCostCalculator(17001, 17500, 729));
                    postalPrices.Add(new PostalCostCalculator(17501, 18000, 744));
                    postalPrices.Add(new PostalCostCalculator(18001, 18500, 759));
                    postalPrices.Add(new PostalCostCalculator(18501, 19000, 774));
                    postalPrices.Add(new PostalCostCalculator(19001, 19500, 789));
                    postalPrices.Add(new PostalCostCalculator(19501, 20000, 804));
                    break;
            }

            return postalPrices;
        }
    }
}
