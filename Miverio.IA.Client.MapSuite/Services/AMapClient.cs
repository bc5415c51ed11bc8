/*
 * Wraps HTTP calls to the map web service. Each method builds a query URL from the address in the
 * amapservice app setting plus KEY, fetches the text through HttpHelper, and parses it either with
 * JObject or into a response model through JsonConvert. A static constructor creates the single
 * Instance and calls Init, which loads the city-code and province lists through RegionHelper;
 * GetInputTipsAsync reads CityCodeList, so it relies on that load. The route calls and the
 * radius-based reverse geocoding come in async and blocking pairs that build the same URLs. Only a
 * few methods catch errors and return null; the rest let request and parse exceptions reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Miverio.IA.Client.MapSuite.Models.AMapResponses;
using Telerik.Windows.Controls.Map;
using Miverio.IA.Client.MapSuite.Models;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Client.MapSuite.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Miverio.IA.Client.MapSuite.Services
{
    /// <summary>
    /// 高德地图客户端
    /// 用于获取高德地图服务器数据
    /// </summary>
    public class AMapClient
    {
        /// <summary>
        /// 高德KEY
        /// </summary>
        readonly private string KEY = "YOUR_AMAP_KEY";

        /// <summary>
        /// 高德服务地址（设置 amapservice）
        /// </summary>
        static readonly string ServiceAddress = ConfigurationManager.AppSettings["amapservice"];

        static AMapClient()
        {
            // The static constructor runs once, before the type is first used, so Instance arrives
            // with its lists already loaded. An exception thrown by Init here surfaces as a
            // TypeInitializationException on every later use of the type.
            Instance = new AMapClient();
            Instance.Init();
        }

        public static AMapClient Instance { get; private set; }


        /// <summary>
        /// 城市代码列表
        /// </summary>
        public List<CityCodeModel> CityCodeList { get; set; }

        /// <summary>
        /// 省份与城市关系表
        /// </summary>
        public List<ProvinceModel> ProvinceCityList { get; set; }

        public void Init()
        {
            // 初始化城市代码列表
            this.CityCodeList = RegionHelper.GetCityCodeModelList();
            // Calling Init again assigns new lists in place of the old ones rather than merging
            // into them.
            this.ProvinceCityList = RegionHelper.GetProvinceCityModelList();
        }

        /// <summary>
        /// 逆地理编码，经纬度转地址
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public async Task<string> ParseLocationToAddressAsync(Location location)
        {
            // Longitude comes first, each value with six decimals; for example, 116.4 and 39.9
            // become location=116.400000,39.900000.
            string url = $"{ServiceAddress}/v3/geocode/regeo?output=json&location={location.Longitude:F6},{location.Latitude:F6}&key={KEY}";
            string jsonStr = await HttpHelper.GetDataAsync(url, "UTF-8");

            // JObject.Parse throws on text that is not a JSON object, and nothing here catches it,
            // so the exception reaches the caller.
            JObject jObject = JObject.Parse(jsonStr);
            if (jObject != null)
            {
                // Only infocode 10000 counts as success. Any other code, or a regeocode value that
                // is not an object, leads to the null at the end.
                if (jObject["infocode"].ToString() == "10000")
                {
                    if (jObject["regeocode"] is JObject jObject_regeo)
                    {
                        // A JSON null in formatted_address gives an empty string rather than null.
                        return jObject_regeo["formatted_address"].ToString();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 逆地理编码，经纬度转地址
        /// </summary>
        /// <param name="location"></param>
        /// <returns>
        /// 结果为空时，返回null
        /// 结果中，"地址描述"在左侧，"详细地址"在右侧
        /// </returns>
        public async Task<Tuple<string,string>> ReverseGeocodingAsync(Location location)
        {
            // Builds the same regeo query as the single-result overload, without a radius.
            string url = $"{ServiceAddress}/v3/geocode/regeo?output=json&location={location.Longitude:F6},{location.Latitude:F6}&key={KEY}";
            string jsonStr = await HttpHelper.GetDataAsync(url, "UTF-8");

            JObject jObject = JObject.Parse(jsonStr);
            if (jObject != null)
            {
                if (jObject["infocode"].ToString() == "10000")
                {
                    // Each part starts empty, so a key missing from addressComponent adds nothing
                    // to the search key built below.
                    string formatted_address = string.Empty;
                    string building = string.Empty;
                    string province = string.Empty;
                    string city = string.Empty;
                    string district = string.Empty;
                    string township = string.Empty;
                    string street = string.Empty;
                    string streetNumber = string.Empty;

                    // 获取格式化的地址
                    JObject jObject_regeo = jObject["regeocode"] as JObject;
                    if (jObject_regeo != null)
                    {
                        formatted_address = jObject_regeo["formatted_address"].ToString();
                    }

                    if (jObject_regeo.ContainsKey("addressComponent"))
                    {
                        if (jObject_regeo["addressComponent"] is JObject jObject_addressComponent)
                        {
                            if (jObject_addressComponent.ContainsKey("building"))
                            {
                                var jObject_building = jObject_addressComponent["building"] as JObject;
                                if (jObject_building?.ContainsKey("name") == true)
                                {
                                    // When the service sends an empty array, ToString gives "[]",
                                    // and Replace turns that into an empty name.
                                    building = jObject_building["name"]?.ToString().Replace("[]","");
                                }
                            }
                            
                            if (jObject_addressComponent.ContainsKey("province"))
                            {
                                province = jObject_addressComponent["province"]?.ToString();
                            }
                            if(jObject_addressComponent.ContainsKey("city"))
                            {
                                city = jObject_addressComponent["city"]?.ToString();
                            }
                            if(jObject_addressComponent.ContainsKey("district"))
                            {
                                district = jObject_addressComponent["district"]?.ToString();
                            }
                            if(jObject_addressComponent.ContainsKey("township"))
                            {
                                township = jObject_addressComponent["township"]?.ToString();
                            }

                            if(jObject_addressComponent.ContainsKey("streetNumber"))
                            {
                                if(jObject_addressComponent["streetNumber"] is JObject jObject_streetNumber)
                                {
                                    // Street and number feed the trimming below; if the
                                    // streetNumber key is absent, both stay empty.
                                    street = jObject_streetNumber["street"]?.ToString();
                                    streetNumber = jObject_streetNumber["number"]?.ToString();
                                }
                            }

                            // Joins the administrative parts and strips any "[]" left by empty
                            // arrays, then looks for that prefix in the formatted address. For
                            // example, province "P", city "[]", district "D" and township "T" give
                            // the search key "PDT".
                            var searchKey = (province + city + district + township).Replace("[]","");
                            var index = formatted_address.IndexOf(searchKey);
                            // If the prefix is not found, building keeps the name taken from the
                            // building object.
                            if (index>=0)
                            {
                                // Continuing the example, "PDTRoad5Tower" leaves "Road5Tower",
                                // with street "Road" and number "5".
                                var address = formatted_address.Substring(index+searchKey.Length);
                                if(!string.IsNullOrEmpty(address))
                                {
                                    building = address;
                                    // Both searches run on the remainder held in building, so a
                                    // found number overrides the street cut. In the example, the
                                    // street cut gives "5Tower" and the number cut gives "Tower".
                                    // An empty street or number matches at index 0 and keeps the
                                    // whole remainder.
                                    index = building.IndexOf(street);
                                    if(index>=0)
                                    {
                                        address = building.Substring(index + street.Length);
                                    }
                                    index = building.IndexOf(streetNumber);
                                    if (index >= 0)
                                    {
                                        address = building.Substring(index + streetNumber.Length);
                                    }
                                    // If nothing follows the number, the uncut remainder, such as
                                    // "Road5", stays as the detail.
                                    if(!string.IsNullOrEmpty(address))
                                    {
                                        building = address;
                                    }
                                }
                            }
                        }
                    }

                    // The left item is the full formatted address; the right item is the building
                    // name or the tail of the address after the street and number.
                    return Tuple.Create(formatted_address, building);
                }
            }

            return null;
        }

        /// <summary>
        /// 逆地理编码，经纬度转地址
        /// </summary>
        /// <param name="location"></param>
        /// <param name="radius">搜索半径</param>
        /// <returns></returns>
        public async Task<AMapLocationResponse> ParseLocationToAddressAsync(Location location, int? radius = 5000)
        {
            // radius defaults to 5000, and passing null leaves the parameter off the query. A call
            // with only a location binds to the string-returning overload, because that overload
            // needs no default arguments.
            string url = $"{ServiceAddress}/v3/geocode/regeo?output=json&location={location.Longitude:F6},{location.Latitude:F6}&key={KEY}";
            if (radius.HasValue)
                url += $"&radius={radius}";

            try
            {
                // Any failure, whether in the request or in deserialization, is logged and turned
                // into null, unlike the two JObject-based methods above.
                string jsonStr = await HttpHelper.GetDataAsync(url, "UTF-8");

                return JsonConvert.DeserializeObject<AMapLocationResponse>(jsonStr);
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
                return null;
            }
        }

        /// <summary>
        /// 逆地理编码，经纬度转地址
        /// </summary>
        /// <param name="location"></param>
        /// <param name="radius">搜索半径</param>
        /// <returns></returns>
        public AMapLocationResponse ParseLocationToAddress(Location location, int? radius = 5000)
        {
            string url = $"{ServiceAddress}/v3/geocode/regeo?output=json&location={location.Longitude:F6},{location.Latitude:F6}&key={KEY}";
            if (radius.HasValue)
                url += $"&radius={radius}";

            try
            {
                // Synchronous twin of the overload above, with the same URL and the same logging
                // on failure; GetData is called without the encoding argument.
                string jsonStr = HttpHelper.GetData(url);

                return JsonConvert.DeserializeObject<AMapLocationResponse>(jsonStr);
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
            return null;
        }

        #region 行政区域查询
        /// <summary>
        /// 行政区域查询
        /// 通过此API功能，可以实现行政区信息查询，获得包括行政区边界、行政区中心点坐标、下属行政区等。此API相当于一个行政区数据库功能。
        /// </summary>
        /// <param name="keywords">规则：只支持单个关键词语搜索关键词支持：行政区名称、citycode、adcode。例如，规划学院、010、110000如需使用多关键词搜索，建议使用POI搜索服务</param>
        /// <returns></returns>
        public async Task<AMapDistrictResponse> GetDistrictResponse(string keywords)
        {
            // keywords goes into the query exactly as given. The request and the deserialization
            // are not guarded, so their exceptions reach the caller.
            string url = string.Format(ServiceAddress + "/v3/config/district?keywords={0}&key={1}&subdistrict=0", keywords, KEY);
            string responseStr = await HttpHelper.GetDataAsync(url, "UTF-8");

            AMapDistrictResponse response = JsonConvert.DeserializeObject<AMapDistrictResponse>(responseStr);

            return response;
        }
        #endregion

        /// <summary>
        /// 地点搜索V5接口
        /// https://lbs.amap.com/api/webservice/summary
        /// </summary>
        /// <param name="keywords">搜索关键词</param>
        /// <param name="showphoto">是否返回图片</param>
        /// <returns></returns>
        public async Task<AMapPoisPlaceResponse> SearchPlaceByKeywordsAsync(string keywords, bool showphoto = false)
        {
            // Always asks for the first page of 25 results; the overloads that take categories
            // send no paging parameters.
            string url = string.Format(ServiceAddress + "/v5/place/text?keywords={0}&key={1}&page_size=25&page_num=1", keywords, KEY);
            if (showphoto)
            {
                url += "&show_fields=photos";
            }
            string responseStr = await HttpHelper.GetDataAsync(url, "UTF-8");

            AMapPoisPlaceResponse response = JsonConvert.DeserializeObject<
                AMapPoisPlaceResponse>(responseStr);
            return response;
        }

        /// <summary>
        /// 地点搜索V5接口
        /// https://lbs.amap.com/api/webservice/summary
        /// </summary>
        /// <param name="keywords">搜索关键词</param>
        /// <param name="categories">POI分类Codes，range:000000~010000</param>
        /// <param name="showphoto">是否返回图片</param>
        /// <returns></returns>
        public async Task<AMapPoisPlaceResponse> SearchPlaceByKeywordsAsync(string keywords, List<int> categories, bool showphoto = false)
        {
            StringBuilder types = new StringBuilder();
            // categories?.Count lets a null list skip the loop. For example, [50000, 60100]
            // becomes "50000|60100" once the trailing bar is trimmed. Codes are written as ints,
            // so a code with leading zeros loses them.
            for (int i = 0; i < categories?.Count; i++)
            {
                types.Append(categories[i]).Append("|");
            }
            string typesStr = types.ToString().TrimEnd(new char[] { '|' });
            string url = string.Format(ServiceAddress + "/v5/place/text?keywords={0}&key={1}", keywords, KEY);
            // An empty or null list adds no types filter at all.
            if (!string.IsNullOrEmpty(typesStr))
            {
                url += "&types=" + typesStr;
            }
            if (showphoto)
            {
                url += "&show_fields=photos";
            }
            string responseStr = await HttpHelper.GetDataAsync(url, "UTF-8");

            AMapPoisPlaceResponse response = JsonConvert.DeserializeObject<
                AMapPoisPlaceResponse>(responseStr);
            return response;
        }

        /// <summary>
        /// 地点搜索V5接口
        /// https://lbs.amap.com/api/webservice/summary
        /// </summary>
        /// <param name="keywords">搜索关键词</param>
        /// <param name="categories">POI分类Codes，range:000000~010000</param>
        /// <param name="region">需要返回的字段
        /// region=XXXXX:XXXXX(经纬度) 
        /// 按经纬度查询</param>
        /// <param name="showphoto">是否返回图片</param>
        /// <returns></returns>
        public async Task<AMapPoisPlaceResponse> SearchPlaceByKeywordsAsync(string keywords, List<int> categories, string region, bool showphoto = false)
        {
            StringBuilder types = new StringBuilder();
            for (int i = 0; i < categories?.Count; i++)
            {
                types.Append(categories[i]).Append("|");
            }
            string typesStr = types.ToString().TrimEnd(new char[] { '|' });
            // Unlike the first overload, this query carries no page size or page number.
            string url = string.Format(ServiceAddress + "/v5/place/text?keywords={0}&key={1}", keywords, KEY);
            if (!string.IsNullOrEmpty(typesStr))
            {
                url += "&types=" + typesStr;
            }
            // region is appended word for word with no separator added, so its text has to begin
            // with the parameter delimiter and name.
            if (!string.IsNullOrEmpty(region))
            {
                url += region;
            }
            if (showphoto)
            {
                url += "&show_fields=photos";
            }
            string responseStr = await HttpHelper.GetDataAsync(url, "UTF-8");

            AMapPoisPlaceResponse response = JsonConvert.DeserializeObject<
                AMapPoisPlaceResponse>(responseStr);
            return response;
        }

        /// <summary>
        /// 地点搜索V5接口
        /// https://lbs.amap.com/api/webservice/summary
        /// </summary>
        /// <param name="keywords">搜索关键词</param>
        /// <param name="region">需要返回的字段
        /// region=XXXXX:XXXXX(经纬度) 
        /// 按经纬度查询</param>
        /// <param name="showphoto">是否返回图片</param>
        /// <returns></returns>
        public async Task<AMapPoisPlaceResponse> SearchPlaceByKeywordsAsync(string keywords, string region, bool showphoto = false)
        {
            // Same paging as the keyword-only overload, with region appended word for word as in
            // the overload above.
            string url = string.Format(ServiceAddress + "/v5/place/text?keywords={0}&key={1}&page_size=25&page_num=1", keywords, KEY);
            if (!string.IsNullOrEmpty(region))
            {
                url += region;
            }
            if (showphoto)
            {
                url += "&show_fields=photos";
            }
            string responseStr = await HttpHelper.GetDataAsync(url, "UTF-8");

            AMapPoisPlaceResponse response = JsonConvert.DeserializeObject<
                AMapPoisPlaceResponse>(responseStr);
            return response;
        }

        /// <summary>
        /// 获取高德API-地图搜索提示
        /// </summary>
        /// <param name="keywords"></param>
        /// <param name="city">支持传入城市名、adcode和citycode</param>
        /// <returns></returns>
        public async Task<AMapInputTipsResponse> GetInputTipsAsync(string keywords, string city = null)
        {
            // keywords is inserted without encoding. The response is suggestions for partial
            // input, parsed into AMapInputTipsResponse.
            string url = $"{ServiceAddress}/v3/assistant/inputtips?keywords={keywords}&key={KEY}";
            if (!string.IsNullOrEmpty(city))
            {
                // The city filter, with citylimit=true, is added only when the value equals an
                // adcode or citycode in CityCodeList. A city given by name finds no match, and the
                // query goes out unfiltered.
                if (CityCodeList.Find(t => t.adcode == city || t.citycode == city) != null)
                {
                    url += $"&city={city}&citylimit=true";
                }
            }

            string responseStr = await HttpHelper.GetDataAsync(url, "UTF-8");

            AMapInputTipsResponse response;
            // Only deserialization is guarded: a failed request throws out of the method, while
            // unparsable text is logged and returns null.
            try
            {
                response = JsonConvert.DeserializeObject<AMapInputTipsResponse>(responseStr);
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
                return null;
            }
            return response;
        }

        /// <summary>
        /// 驾车路径规划V5接口
        /// https://lbs.amap.com/api/webservice/guide/api/newroute
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public async Task<AMapDrivingWalkingResponse> GetDrivingRouteAsync(Location start, Location end)
        {
            // Both points are written as longitude,latitude with six decimals, the same layout as
            // the reverse-geocoding queries.
            string origin = $"{start.Longitude:F6},{start.Latitude:F6}";
            string destination = $"{end.Longitude:F6},{end.Latitude:F6}";

            // Every route query asks for show_fields=polyline, and the result is deserialized
            // directly, with no status check or error handling.
            string url = $"{ServiceAddress}/v5/direction/driving?origin={origin}&destination={destination}&output=json&key={KEY}&show_fields=polyline";
            string responseStr = await HttpHelper.GetDataAsync(url, "UTF-8");

            return JsonConvert.DeserializeObject<
                AMapDrivingWalkingResponse>(responseStr);
        }

        /// <summary>
        /// 步行路径规划V5接口
        /// https://lbs.amap.com/api/webservice/guide/api/newroute
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public async Task<AMapDrivingWalkingResponse> GetWalkingRouteAsync(Location start, Location end)
        {
            string origin = $"{start.Longitude:F6},{start.Latitude:F6}";
            string destination = $"{end.Longitude:F6},{end.Latitude:F6}";

            // Walking results are parsed into the same AMapDrivingWalkingResponse model as
            // driving.
            string url = $"{ServiceAddress}/v5/direction/walking?origin={origin}&destination={destination}&output=json&key={KEY}&show_fields=polyline";
            string responseStr = await HttpHelper.GetDataAsync(url, "UTF-8");

            return JsonConvert.DeserializeObject<
                AMapDrivingWalkingResponse>(responseStr);
        }

        /// <summary>
        /// 骑行路径规划V5接口
        /// https://lbs.amap.com/api/webservice/guide/api/newroute
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public async Task<AMapDrivingWalkingResponse> GetBicyclingRouteAsync(Location start, Location end)
        {
            string origin = $"{start.Longitude:F6},{start.Latitude:F6}";
            string destination = $"{end.Longitude:F6},{end.Latitude:F6}";

            // Cycling also shares the AMapDrivingWalkingResponse model, so callers read all three
            // modes the same way.
            string url = $"{ServiceAddress}/v5/direction/bicycling?origin={origin}&destination={destination}&output=json&key={KEY}&show_fields=polyline";
            string responseStr = await HttpHelper.GetDataAsync(url, "UTF-8");

            return JsonConvert.DeserializeObject<
                AMapDrivingWalkingResponse>(responseStr);
        }

        /// <summary>
        /// 公交路径规划V5接口
        /// https://lbs.amap.com/api/webservice/guide/api/newroute
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="city1">起点城市编码。</param>
        /// <param name="city2">终点城市编码</param>
        /// <returns></returns>
        public async Task<AMapIntegratedResponse> GetBusRouteAsync(Location start, Location end, string city1, string city2)
        {
            string origin = $"{start.Longitude:F6},{start.Latitude:F6}";
            string destination = $"{end.Longitude:F6},{end.Latitude:F6}";
            // city1 and city2 are placed into the query as given. Transit is the only mode that
            // needs them, and the only one that returns AMapIntegratedResponse.
            string url = string.Format(ServiceAddress + "/v5/direction/transit/integrated?origin={0}&destination={1}&output=json&key={2}&show_fields=polyline&city1={3}&city2={4}",
                origin, destination, KEY, city1, city2);
            string responseStr = await HttpHelper.GetDataAsync(url, "UTF-8");

            return JsonConvert.DeserializeObject<
                AMapIntegratedResponse>(responseStr);
        }

        /// <summary>
        /// 驾车路径规划V5接口
        /// https://lbs.amap.com/api/webservice/guide/api/newroute
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public AMapDrivingWalkingResponse GetDrivingRoute(Location start, Location end)
        {
            string origin = $"{start.Longitude:F6},{start.Latitude:F6}";
            string destination = $"{end.Longitude:F6},{end.Latitude:F6}";

            string url = $"{ServiceAddress}/v5/direction/driving?origin={origin}&destination={destination}&output=json&key={KEY}&show_fields=polyline";
            // Blocking counterpart of GetDrivingRouteAsync, with an identical URL; exceptions from
            // the request or the parse are not caught.
            string responseStr = HttpHelper.GetData(url);

            return JsonConvert.DeserializeObject<
                AMapDrivingWalkingResponse>(responseStr);

        }

        /// <summary>
        /// 步行路径规划V5接口
        /// https://lbs.amap.com/api/webservice/guide/api/newroute
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public AMapDrivingWalkingResponse GetWalkingRoute(Location start, Location end)
        {
            string origin = $"{start.Longitude:F6},{start.Latitude:F6}";
            string destination = $"{end.Longitude:F6},{end.Latitude:F6}";

            string url = $"{ServiceAddress}/v5/direction/walking?origin={origin}&destination={destination}&output=json&key={KEY}&show_fields=polyline";
            // Blocking version of the walking query, fetched through GetData without an encoding
            // argument.
            string responseStr = HttpHelper.GetData(url);

            return JsonConvert.DeserializeObject<
                AMapDrivingWalkingResponse>(responseStr);
        }

        /// <summary>
        /// 骑行路径规划V5接口
        /// https://lbs.amap.com/api/webservice/guide/api/newroute
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public AMapDrivingWalkingResponse GetBicyclingRoute(Location start, Location end)
        {
            string origin = $"{start.Longitude:F6},{start.Latitude:F6}";
            string destination = $"{end.Longitude:F6},{end.Latitude:F6}";

            string url = $"{ServiceAddress}/v5/direction/bicycling?origin={origin}&destination={destination}&output=json&key={KEY}&show_fields=polyline";
            // Blocking version of the cycling query, with the same URL as the async method.
            string responseStr = HttpHelper.GetData(url);

            return JsonConvert.DeserializeObject<
                AMapDrivingWalkingResponse>(responseStr);
        }

        /// <summary>
        /// 公交路径规划V5接口
        /// https://lbs.amap.com/api/webservice/guide/api/newroute
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="city1">起点城市编码。</param>
        /// <param name="city2">终点城市编码</param>
        /// <returns></returns>
        public AMapIntegratedResponse GetBusRoute(Location start, Location end, string city1, string city2)
        {
            string origin = $"{start.Longitude:F6},{start.Latitude:F6}";
            string destination = $"{end.Longitude:F6},{end.Latitude:F6}";
            string url = string.Format(ServiceAddress + "/v5/direction/transit/integrated?origin={0}&destination={1}&output=json&key={2}&show_fields=polyline&city1={3}&city2={4}",
                origin, destination, KEY, city1, city2);
            // Blocking version of the transit query, with city1 and city2 passed through
            // unchanged.
            string responseStr = HttpHelper.GetData(url);

            return JsonConvert.DeserializeObject<
                AMapIntegratedResponse>(responseStr);
        }

        /// <summary>
        /// IP定位获取高德API响应
        /// https://lbs.amap.com/api/webservice/guide/api/ipconfig
        /// </summary>
        public async Task<AMapIPAddressResponse> GetIpAddress()
        {
            // Sends only the key, with no coordinates or address, and parses the reply without
            // catching errors.
            string url = $"{ServiceAddress}/v3/ip?key={KEY}";
            string responseStr = await HttpHelper.GetDataAsync(url, "UTF-8");

            return JsonConvert.DeserializeObject<
               AMapIPAddressResponse>(responseStr);
        }
    }
}
