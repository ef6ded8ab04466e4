/*
 * Maps a category image URL sent by the server to the file name of an icon bundled with the app.
 * GetEmbeddedIconsFilename first handles fixed marker words, then extracts the categoryId query
 * value and picks an environment from the URL's host prefix. It hands the id to that environment's
 * table, with IsForDownline choosing the _team or _personal suffix. Ids of 8 and below map
 * directly by number; higher ids use per-environment tables in which different ids lead to the
 * same file. The STG and PROD tables are identical.
 */
using System;

namespace ZennoRel.Portable.Helpers
{
    public static class MessageIconsHelper
    {
        /// <summary>
        /// Returns the text between ?categoryId= and &amp;categoryImageType=; for
        /// "...?categoryId=12&amp;categoryImageType=1" that is "12". If the type key comes before
        /// the id key, the length is negative and Substring throws ArgumentOutOfRangeException.
        /// </summary>
        static string GetCategoryId(string imageUrl)
        {
            string categoryId = string.Empty;
            const string categoryKey = "?categoryId=";
            const string imageTypeKey = "&categoryImageType=";//2 == Downline

            if (imageUrl.Contains("no_messages"))
                return categoryId;

            // If either key is missing, IndexOf returns -1 and Substring throws; a parent
            // category's fixed icon name never gets here.
            int startIndex = imageUrl.IndexOf(categoryKey) + categoryKey.Length;
            int endIndex = imageUrl.IndexOf(imageTypeKey);
            categoryId = imageUrl.Substring(startIndex, endIndex - startIndex);

            return categoryId;
        }

        /// <summary>
        /// Takes everything after &amp;categoryImageType= up to the end of the string, so only a
        /// URL ending in exactly "2" counts. "...&amp;categoryImageType=2" is true, while
        /// "...&amp;categoryImageType=1", or anything with more text after the 2, is false.
        /// </summary>
        static bool IsForDownline(string imageUrl)
        {
            string imageType = string.Empty;
            const string imageTypeKey = "&categoryImageType=";//2 == Downline

            if (imageUrl.Contains("no_messages"))
                return false;

            int startIndex = imageUrl.IndexOf(imageTypeKey) + imageTypeKey.Length;
            int endIndex = imageUrl.Length;
            imageType = imageUrl.Substring(startIndex, endIndex - startIndex);

            if (imageType == "2")
                return true;

            return false;
        }

        /// <summary>
        /// Compares the lower-cased URL against two fixed host prefixes, returning QA or STG; any
        /// other URL, including an unknown host, falls back to PROD.
        /// </summary>
        static string GetEnvironment(string imageUrl)
        {
            if (imageUrl.ToLower().StartsWith("https://messaging.qa4.pulse-api.example"))
                return "QA";
            else if (imageUrl.ToLower().StartsWith("https://messaging.stg.pulse-api.example"))
                return "STG";
            return "PROD";
        }

        /// <summary>
        /// Convert.ToInt16 throws FormatException on a non-numeric id and OverflowException outside
        /// the short range, and an id above 8 that the switch does not list returns an empty
        /// string. Example: "24" with isForDownline true gives "a280_cat_PRO14_QA24_team.png".
        /// </summary>
        static string MappingIconQA(string categoryid,bool isForDownline)
        {
            string imageiosname = string.Empty;
            string suffix = "_personal.png";
            if(isForDownline){
                suffix = "_team.png";
            }
            if(Convert.ToInt16(categoryid) <= 8)
            {
                imageiosname = "a280_cat_" + categoryid + suffix;
            }
            else{
                switch(categoryid)
                {
                    case "16" :
                        imageiosname = "a280_cat_PRO9_QA16" + suffix;
                        break;
                    case "24" :
                        imageiosname = "a280_cat_PRO14_QA24" + suffix;
                        break;
                    case "22" :
                        imageiosname = "a280_cat_PROD15_QA22" + suffix;
                        break;
                    case "23" :
                         imageiosname = "a280_cat_PRO16_QA23" + suffix;
                        break;
                    case "19" :
                         imageiosname = "a280_cat_PRO12_QA19" + suffix;
                        break;
                    case "20" :
                         imageiosname = "a280_cat_PRO13_QA20" + suffix;
                        break;

                }

            }
            return imageiosname;
        }

          /// <summary>
          /// Same rule as the QA table but keyed by this environment's ids: "14" here yields the
          /// same file that "24" yields under QA. An id of "3" that is not for downline gives
          /// "a280_cat_3_personal.png".
          /// </summary>
          static string MappingIconPROD(string categoryid,bool isForDownline)
        {
            string imageiosname = string.Empty;
            string suffix = "_personal.png";

            if(isForDownline){
                suffix = "_team.png";
            }
            if(Convert.ToInt16(categoryid) <= 8)
            {
                imageiosname = "a280_cat_" + categoryid + suffix;
            }
            else{
                switch(categoryid)
                {
                    case "9":
                        imageiosname = "a280_cat_PRO9_QA16" + suffix;
                        break;
                    case "14" :
                        imageiosname = "a280_cat_PRO14_QA24" + suffix;
                        break;
                    case "15" :
                        imageiosname = "a280_cat_PROD15_QA22" + suffix;
                        break;
                    case "16" :
                         imageiosname = "a280_cat_PRO16_QA23" + suffix;
                        break;
                    case "12" :
                        imageiosname = "a280_cat_PRO12_QA19" + suffix;
                        break;
                    case "13" :
                        imageiosname = "a280_cat_PRO13_QA20" + suffix;
                        break;

                }

            }
            return imageiosname;
        }

           /// <summary>
           /// Matches the PROD table case for case.
           /// </summary>
           static string MappingIconSTG(string categoryid,bool isForDownline)
        {
            string imageiosname = string.Empty;
            string suffix = "_personal.png";
            if(isForDownline){
                suffix = "_team.png";
            }
            if(Convert.ToInt16(categoryid) <= 8)
            {
                imageiosname = "a280_cat_" + categoryid + suffix;
            }
            else{
                switch(categoryid)
                {
                    case "9":
                        imageiosname = "a280_cat_PRO9_QA16" + suffix;
                        break;
                    case "14" :
                        imageiosname = "a280_cat_PRO14_QA24" + suffix;
                        break;
                    case "15" :
                        imageiosname = "a280_cat_PROD15_QA22" + suffix;
                        break;
                    case "16" :
                         imageiosname = "a280_cat_PRO16_QA23" + suffix;
                        break;
                    case "12" :
                        imageiosname = "a280_cat_PRO12_QA19" + suffix;
                        break;
                    case "13" :
                        imageiosname = "a280_cat_PRO13_QA20" + suffix;
                        break;

                }

            }
            return imageiosname;
        }
        /// <summary>
        /// Marker words are tested in this order and the first match wins, so a URL containing
        /// several gets the icon of the earliest check.
        /// </summary>
        public static string GetEmbeddedIconsFilename(this string categoryImageUrlFromServer)
        {
            string imageiosname = "a280_cat_1_personal.png";

            if (categoryImageUrlFromServer.Contains("no_messages"))
                return "a280_no_messages_blue.png";

            if (categoryImageUrlFromServer.Contains("last_message"))
                return "a280_last_message.png";

            if (categoryImageUrlFromServer.Contains("filters_applied"))
                return "a280_filters_applied.png";

            // A parent category passes its fixed icon name instead of a URL and keeps it.
            if (categoryImageUrlFromServer.Contains("a280_category_all"))
                return "a280_category_all";

            string categoryId = GetCategoryId(categoryImageUrlFromServer);

            // Returns the default for an empty id, such as "?categoryId=&categoryImageType=1";
            // this also keeps Convert.ToInt16 from being given an empty string.
            if (string.IsNullOrEmpty(categoryId))
            {
                return imageiosname;
            }


            // Trace: a PROD URL with "?categoryId=14&categoryImageType=2" gives id "14" and
            // IsForDownline true, so the result is "a280_cat_PRO14_QA24_team.png". IsForDownline
            // parses the URL a second time for this.
            switch (GetEnvironment(categoryImageUrlFromServer))
            {
                case "QA":
                imageiosname = MappingIconQA(categoryId, IsForDownline(categoryImageUrlFromServer));
                    break;
                case "STG":
                imageiosname = MappingIconSTG(categoryId, IsForDownline(categoryImageUrlFromServer));
                break;
                default:
                imageiosname = MappingIconPROD(categoryId, IsForDownline(categoryImageUrlFromServer));
                    break;
            }

            return imageiosname;
        }
    }
}
