/*
 * Answers postal lookups from a serialized list of ZipcodeInfo records kept in a resource. Each
 * public method first calls GetPostInfo, which deserializes the whole list again into the shared
 * static field, and then queries it with LINQ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldeZo.Properties;

namespace RaldeZo {
    /// <summary>
    /// Required by BinaryFormatter, which stores these records in the resource.
    /// </summary>
    [Serializable]
    public class ZipcodeInfo {
        public string PostStationName { get; set; }
        public string Amphur { get; set; }
        public string City { get; set; }
        public int Zipcode { get; set; }

        public ZipcodeInfo() { }

        public ZipcodeInfo(int postCode, string postStationName, string amphur, string city) {
            this.PostStationName = postStationName;
            this.Amphur = amphur;
            this.City = city;
            this.Zipcode = postCode;
        }
    }

    public class ZipcodeHelper {

        private static List<ZipcodeInfo> postInfos;

        private static void GetPostInfo() {
            postInfos = SerializeHelper.Deserialize<List<ZipcodeInfo>>(Resources.PostinfoList);
        }

        /// <summary>รับค่ารหัสไปรษณีย์ แล้วรีเทินค่า จังหวัด</summary>
        public static string GetProvince(int ZipCode) {
            GetPostInfo();
            // Returns null when no record has the code; with several matches the first in list
            // order wins.
            return postInfos.FirstOrDefault(c => c.Zipcode == ZipCode)?.City;
        }

        /// <summary>รับค่ารหัสไปรษณีย์ แล้วรีเทินค่า อำเภอ</summary>
        public static string GetAmphur(int ZipCode) {
            GetPostInfo();
            return postInfos.FirstOrDefault(c => c.Zipcode == ZipCode)?.Amphur;
        }

        /// <summary>รับค่า จังหวัด แล้วรีเทินค่า รายการอำเภอทั้งหมดในจังหวัดนั้น</summary>
        public static List<ZipcodeInfo> GetAmphur(string City) {
            GetPostInfo();
            // Returns whole records, possibly several per amphur; an unknown city gives an empty
            // list.
            return postInfos.Where(c => c.City == City).ToList();
        }

        /// <summary>รับค่า อำเภอ และ จังหวัด แล้วรีเทิร์นค่า รหัสไปรษณีย์</summary>
        public static string GetZipCode(string amphur, string City) {
            GetPostInfo();

            // One match returns its code; several return the one whose PostStationName equals the
            // city name, or else the first; none returns an empty string.
            List<ZipcodeInfo> result = postInfos.Where(c => c.City == City && c.Amphur == amphur).ToList();

            if (result.Count == 1)
                return result.FirstOrDefault().Zipcode.ToString();
            else if (result.Count > 1) {
                // Compares station names with the city value, not with amphur.
                var subResult = result.Where(c => c.PostStationName == City).ToList();
                if (subResult.Count == 1)
                    return subResult.First().Zipcode.ToString();
                else
                    return result.First().Zipcode.ToString();
            }
            else {
                return "";
            }
        }

        /// <summary>รับค่า รหัสไปรษณีย์ แล้วรีเทิร์น ที่ทำการไปรษณีย์</summary>
        public static string GetPostStation(int zipCode) {
            GetPostInfo();
            return postInfos.FirstOrDefault(c => c.Zipcode == zipCode)?.PostStationName.ToString();
        }
    }
}
