/*
 * Reverse-geocodes a latitude and longitude with the Google Geocoding API and logs the short_name
 * of the first address component whose type contains "country".
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using System;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

public class JsonParser : MonoBehaviour
{
    public double lat1, long1;

    public void GetGeolocationData()
    {
        GetGeolocationData(lat1, long1);
    }

    /// <summary>
    /// Invariant culture keeps '.' as the decimal separator, so 37.5 is not written as "37,5" on
    /// comma locales.
    /// </summary>
    public void GetGeolocationData(double latitude, double longitude)
    {
        //country를 통해 영어로 반환
        string path = "https://maps.googleapis.com/maps/api/geocode/json?latlng="+latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)+","+longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)+"&language=en&key=%20YOUR_GOOGLE_API_KEY";

        StartCoroutine(GetText(path));
    }
    IEnumerator GetText(string path)
    {
        UnityWebRequest www = UnityWebRequest.Get(path);
        yield return www.SendWebRequest();

        // On a network or HTTP error only the message is logged, and nothing is parsed.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            JsonData itemData = JsonMapper.ToObject(www.downloadHandler.text);
            int resultsCount = itemData["results"].Count;
            // The loops walk results, then address_components, then types; yield break ends the
            // coroutine at the first match, so at most one code is logged.
            for(int i = 0; i < resultsCount; i++)
            {
                int addrComp = itemData["results"][i]["address_components"].Count;
                for (int j = 0; j < addrComp; j++)
                {
                    int ctTypesComp = itemData["results"][i]["address_components"][j]["types"].Count;
                    for (int k = 0; k < ctTypesComp; k++)
                    {
                        string dataContent = itemData["results"][i]["address_components"][j]["types"][k].ToString();
                        if(dataContent.Contains("country"))
                        {
                            string countryCode = itemData["results"][i]["address_components"][j]["short_name"].ToString();
                            Debug.Log(countryCode);
                            yield break;
                        }
                    }
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Space runs a lookup with the inspector values lat1 and long1.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            GetGeolocationData();
        }
    }
}
