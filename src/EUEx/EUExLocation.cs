/*
 * Provides device location and reverse geocoding to script code. openLocation reads the position
 * once from a Geolocator kept in a field, which closeLocation drops so the next call builds a new
 * one. getAddress sends a request to the Google geocoding JSON endpoint and returns at once.
 * ResponseCallback later deserializes the reply into Location and PlacemarkContent and dispatches
 * either the first formatted address or error 1120211.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using Windows.ApplicationModel.Core;
using Windows.Devices.Geolocation;

namespace TelmeTia.EUEx {
    public class EUExLocation : EUExBase {
        private const String OnChangeCB = "uexLocation.onChange";
        private const String GetAddressCB = "uexLocation.cbGetAddress";
        private const String ErrorCB = "uexWidgetOne.cbError";
        private Geolocator geolocator;

        /// <summary>
        /// Reports one position per call rather than subscribing to changes. Any failure, such as
        /// denied access, is swallowed and no callback is sent.
        /// </summary>
        public async void openLocation(String inParameters) {
            try {
                if (geolocator == null) {
                    geolocator = new Geolocator();
                }
                Geoposition position = await geolocator.GetGeopositionAsync();
                Geocoordinate coordinate = position.Coordinate;
                // The callback arguments are latitude first, then longitude.
                Object[] param = { coordinate.Latitude, coordinate.Longitude };
                ScriptCallback callback = new ScriptCallback(OnChangeCB, param, false);
                DispatchEUExCallback(callback);
            } catch (Exception) {
                //没处理
            }
        }
        /// <summary>
        /// Requires exactly two parameters and silently returns on any other count. The first is
        /// named longitude and the second latitude, and they go into latlng in that order.
        /// </summary>
        public void getAddress(String inParameters) {
            String[] parameters = GetParameters(inParameters);
            if (parameters.Length != 2) {
                return;
            }
            String longitude = parameters[0];
            String latitude = parameters[1];
            try {
                if (String.IsNullOrEmpty(longitude) || String.IsNullOrEmpty(latitude)) {
                    Object[] param = { "", EUExErrCode.ERRCODE_1120201, EUExErrCode.ERRCODE_DESCRIPT_1120201 };
                    ScriptCallback callback = new ScriptCallback(ErrorCB, param, false);
                    DispatchEUExCallback(callback);
                    return;
                }
                // The query asks for results in simplified Chinese.
                String rqStr = "http://maps.google.com/maps/api/geocode/json?language=zh-CN&sensor=false&latlng=" + longitude + "," + latitude;
                HttpWebRequest request = WebRequest.Create(rqStr) as HttpWebRequest;
                request.Method = "GET";
                // BeginGetResponse returns immediately, so this method never reports the address
                // itself; ResponseCallback does.
                request.BeginGetResponse(ResponseCallback, request);
            } catch (Exception) { }
        }


        public void closeLocation(String inParameters) {
            try {
                geolocator = null;
            } catch (Exception) {
                //没处理
            }
        }

        /// <summary>
        /// Receives the request back through AsyncState. Network failures, unreadable JSON and an
        /// "OK" reply with an empty results array all throw and end in the same error callback.
        /// </summary>
        void ResponseCallback(IAsyncResult result) {
            try {
                HttpWebRequest request = result.AsyncState as HttpWebRequest;
                using System.Net.WebResponse response = request.EndGetResponse(result);

                using Stream streamResult = response.GetResponseStream();
                using StreamReader streamReader = new StreamReader(streamResult);
                String jsonString = streamReader.ReadToEnd();

                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(Location));
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
                Location location = (Location)serializer.ReadObject(stream);

                if (location.status == "OK") {
                    Object[] param = { 0, EUExConstants.Constant_CallbackDataType_Text, location.results[0].formatted_address };
                    ScriptCallback callback = new ScriptCallback(GetAddressCB, param, false);
                    DispatchEUExCallback(callback);
                } else {
                    Object[] param = { 0, EUExErrCode.ERRCODE_1120211, EUExErrCode.ERRCODE_DESCRIPT_1120211 };
                    ScriptCallback callback = new ScriptCallback(ErrorCB, param, false);
                    DispatchEUExCallback(callback);
                }
            } catch (Exception) {
                Object[] param = { 0, EUExErrCode.ERRCODE_1120211, EUExErrCode.ERRCODE_DESCRIPT_1120211 };
                ScriptCallback callback = new ScriptCallback(ErrorCB, param, false);
                DispatchEUExCallback(callback);
            }
        }
    }

    /// <summary>
    /// The property names are lower-case so that DataContractJsonSerializer matches them to the
    /// JSON keys. JSON fields without a matching property are ignored.
    /// </summary>
    public class PlacemarkContent {

        public String formatted_address { get; set; }
    }


    public class Location {
        public String status { get; set; }


        public PlacemarkContent[] results { get; set; }
    }
}
