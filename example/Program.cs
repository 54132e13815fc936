/*
 * Prints, for the three command-line arguments, the amount as baht text, the province, amphur and
 * post station of the zipcode, and the registered-letter postage for the weight.
 */
using System;

namespace RaldeZo.Example
{
    /// <summary>
    /// Usage: Example.exe amount zipcode grams
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // This runs before any output, so a missing or non-numeric zipcode throws before
            // anything is printed.
            int zipcode = int.Parse(args[1]);
            Console.WriteLine(NumberingHelper.BahtText(args[0]));
            Console.WriteLine("จังหวัด {0} อำเภอ {1} ที่ทำการไปรษณีย์ {2}", ZipcodeHelper.GetProvince(zipcode), ZipcodeHelper.GetAmphur(zipcode), ZipcodeHelper.GetPostStation(zipcode));
            Console.WriteLine("ค่าส่งจดหมายลงทะเบียน {0} บาท", PostalCostCalculator.CalculateCost(double.Parse(args[2]), PostalCostCalculator.PostalType.RegisteredLetter));
        }
    }
}
