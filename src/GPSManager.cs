/*
 * Tracks the device location, chooses a landmark target, and reports how far away it is and in
 * which direction. StartLocationServiceRoutine begins a chain of coroutines: StartLocationService
 * waits for and starts the location service, GetCountry reverse-geocodes the first fix through the
 * Google Geocoding API, SetCountryTarget picks the nearest target in that country, and UpdateGPS
 * then polls coordinates every updateTime seconds. The static flags IsGPSRunning and
 * IsGPSTargetSelected are read by other components. GetDistance and GetAngle use the latest
 * coordinates, and Update fires Utils.OnGPSTargetCloseEvent once when the target comes within
 * Utils.criteriaDistance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;

public class GPSManager : MonoBehaviour
{
    [Header("Data")]
    private double latitude;
    private double longitude;

    /// <summary>
    /// These flags are static, so they outlive any instance and other components read them through
    /// the class. StopAllGPSRoutines is what clears isGPSRunning.
    /// </summary>
    private static bool isGPSRunning = false;

    public static bool IsGPSRunning { get { return isGPSRunning; } }

    private Coroutine GPSRoutine;

    [Header("Target")]
    [SerializeField]
    public ShowcaseGPS[] GPSTargets;
    /// <summary>
    /// This stays null until SetCountryTarget finds a target, and every reader in this class checks
    /// isGPSTargetSelected before using it.
    /// </summary>
    private ShowcaseGPS curShowcaseTarget;

    private static bool isGPSTargetSelected;

    public static bool IsGPSTargetSelected { get { return isGPSTargetSelected; } }

    private Coroutine countryFindRoutine;

    public bool isShowDebug;

    /// <summary>
    /// Seconds between coordinate reads in UpdateGPS.
    /// </summary>
    [Header("Calculate")]
    public float updateTime = 0.05f;
    private double pi = 3.14159265358979323846;

    /// <summary>
    /// Null means the country is not yet resolved. NothingSelected means the lookup found no usable
    /// country, or no target in it.
    /// </summary>
    private CountryType curCountry = CountryType.Null;

    private void Awake()
    {
        Debug.Log("AWAKE GPS MANAGER");

        // Keeps the manager alive across scene loads. The close handlers below and
        // OnApplicationQuit destroy it explicitly.
        DontDestroyOnLoad(this);
        DontDestroyOnLoad(this.gameObject);


        Input.compass.enabled = true;

        // These handlers are anonymous delegates. Each one stops location updates and destroys
        // both this component and its GameObject; the target-close handler also stores 1 under
        // wasDistanceClosedPrefsKey.
        Utils.OnGPSTargetCloseEvent += delegate
        {
            Utils.SetPlayerPrefs(Utils.wasDistanceClosedPrefsKey, 1);
            Debug.Log("OnGPSTargetCloseEvent!");
            StopAllGPSRoutines();
            Destroy(this);
            Destroy(this.gameObject);
        };

        Utils.OnGPSAllCloseEvent += delegate
        {
            Debug.Log("GPS EVENT ALL CLOSE!");
            StopAllGPSRoutines();
            Destroy(this);
            Destroy(this.gameObject);
        };

    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Both flags must be set, because curShowcaseTarget is valid only once a target has been
        // selected.
        if(isGPSRunning == false) return;
        if(isGPSTargetSelected == false) return;
        if(GetDistance() <= Utils.criteriaDistance)
        {
            // Unity defers Destroy in the handler to the end of the frame, so the flag is still
            // set after Invoke. The flag keeps the event to one firing.
            if(!Utils.isGPSTargetCloseEventCalled)
            {
                Debug.Log("GPS INVOKE IN GPS MANAGER");
                Utils.OnGPSTargetCloseEvent.Invoke();
                Utils.isGPSTargetCloseEventCalled = true;
            }
        }
    }

    void StopAllGPSRoutines()
    {
        isGPSRunning = false;
        // Clearing isGPSRunning ends UpdateGPS's loop. StopAllCoroutines also halts any pending
        // location start or country lookup on this behaviour.
        StopAllCoroutines();
        Input.location.Stop();
    }

    void OnApplicationQuit()
    {
        isGPSRunning = false;
        StopAllGPSRoutines();
        Destroy(this);
    }

    public double GetDistance()
    {
        // Returns -1 when no target is set. Otherwise it uses the last stored coordinates, even if
        // the location service has stopped.
        if (isGPSTargetSelected == false)
            return -1;

        double distance = Distance(latitude, longitude, curShowcaseTarget.targetLatitude, curShowcaseTarget.targetLongitude);

        return distance;
    }

    public bool GetDistanceCloseEnough()
    {
        if(isGPSTargetSelected == false || isGPSRunning == false) 
        {
            return false;
        }

        double distance = Distance(latitude, longitude, curShowcaseTarget.targetLatitude, curShowcaseTarget.targetLongitude);

        return (distance <= Utils.criteriaDistance) ? true : false;    
    }

    public float GetAngle()
    {
        // Returns -1 in that case. GPSIndicatorControl checks both static flags before using the
        // result.
        if (isGPSRunning == false || isGPSTargetSelected == false)
            return -1.0f;


        return (float)CalculateHeading(latitude, longitude, curShowcaseTarget.targetLatitude, curShowcaseTarget.targetLongitude);
    }

    public double Distance(double lat1, double lon1, double lat2, double lon2)
    {
        

        // Uses the spherical law of cosines. The central angle in degrees is scaled by 6 × 1.1515
        // × 1.609344 × 10000, about 111,189 per degree, so points 0.01° apart give about 1,112.
        // GPSIndicatorControl displays the result as metres.
        double theta = lon1 - lon2;
        double dist =
            System.Math.Sin(Deg2Rad(lat1)) * System.Math.Sin(Deg2Rad(lat2)) +
            System.Math.Cos(Deg2Rad(lat1)) * System.Math.Cos(Deg2Rad(lat2)) * System.Math.Cos(Deg2Rad(theta)); 

        dist = System.Math.Acos(dist);
        dist = Rad2Deg(dist);
        dist = dist * 6 * 1.1515;

        dist *= 1.609344;
        dist *= 10000;

        return dist;  
    }

    public double CalculateHeading(double lat1, double long1, double lat2, double long2)
    {
        double lat1_r = lat1 * pi / 180f;
        double long1_r = long1 * pi / 180f;
        double lat2_r = lat2 * pi / 180f;
        double long2_r = long2 * pi / 180f;

        
        // A zero east-west term means the target is due north (0) or due south (180); the same
        // point also gives 180.
        if (System.Math.Cos(lat2_r) * System.Math.Sin(long2_r - long1_r) == 0)
        {
            if(lat2_r > lat1_r)
                return 0;
            else
                return 180;
        }

        // Computes the initial great-circle bearing, clockwise from north. A target due east on
        // the equator gives Atan2(sin Δlon, 0), which is 90.
        double dir = System.Math.Atan2(System.Math.Cos(lat2_r) * System.Math.Sin(long2_r - long1_r), System.Math.Sin(lat2_r) * System.Math.Cos(lat1_r) - System.Math.Sin(lat1_r) * System.Math.Cos(lat2_r) * System.Math.Cos(long2_r - long1_r));
        
        // Adding 360 before % 360 turns Atan2's range of (-180, 180] degrees into [0, 360). For
        // example, -90 becomes 270.
        return (dir * 180 / pi + 360) % 360;
    }

    private double Deg2Rad(double deg) {
        return (deg * pi / 180.0);
    }

    private double Rad2Deg(double rad) {
        return (rad * 180.0 / pi);
    }

    void GetCountry()
    {
        // If a lookup is already in flight this call does nothing, so repeated calls never start a
        // second request.
        if(countryFindRoutine != null)
        {
            return;
        } 
        
        // InvariantCulture keeps a period as the decimal separator even on devices whose locale
        // uses a comma.
        string path = "https://maps.googleapis.com/maps/api/geocode/json?latlng=" + latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "&language=en&key=%20YOUR_GOOGLE_MAPS_API_KEY";
        countryFindRoutine = StartCoroutine(GetCountry(path));
        Debug.Log("GetCountry start");
    }

    void SetCountryTarget(CountryType countryType)
    {
        // Null retries the lookup, NothingSelected stops tracking, and any real country selects
        // its nearest target.
        if(countryType == CountryType.Null)
        {
            GetCountry();
        }
        else if(countryType == CountryType.NothingSelected)
        {
            StopAllGPSRoutines();
        }
        else
        {
            curShowcaseTarget = GetNearestTargetGPSByCountry(countryType);
            if (curShowcaseTarget != null)
            {
                isGPSTargetSelected = true;
                Debug.Log("GPS Target Selected");
            }
            else
            {
                // With no target in the country, the selection is cleared and tracking stops.
                isGPSTargetSelected = false;
                StopAllGPSRoutines();
            }
        }
    }

    ShowcaseGPS GetNearestTargetGPSByCountry(CountryType countryType)
    {
        int length = GPSTargets.Length;

        List<ShowcaseGPS> gpsCertainCountry = new List<ShowcaseGPS>();
        // indexList maps each filtered entry back to its slot in GPSTargets.
        List<int> indexList = new List<int>();
        for (int i = 0; i < length; i++)
        {
            if (GPSTargets[i].countryType == countryType)
            {
                gpsCertainCountry.Add(GPSTargets[i]);
                indexList.Add(i);
            }
        }

        if (gpsCertainCountry.Count == 0)
        {
            Debug.LogError("There's no gps data in this country. Check GPSTargets.");
            curCountry = CountryType.NothingSelected;
            return null;
        }
        else if (gpsCertainCountry.Count > 1)
        {
            int minIndex = 0;
            length = gpsCertainCountry.Count;

            double minDist = Distance(gpsCertainCountry[minIndex].targetLatitude, gpsCertainCountry[minIndex].targetLongitude, latitude, longitude);

            for (int i = 1; i < length; i++)
            {
                double dist = Distance(gpsCertainCountry[i].targetLatitude, gpsCertainCountry[i].targetLongitude, latitude, longitude);

                // Using <= lets a later entry win ties. For example, distances 5, 3, 3 pick the
                // third entry.
                if (dist <= minDist)
                {
                    minIndex = i;
                    minDist = dist;
                }
            }

            return GPSTargets[indexList[minIndex]];
        }

        return GPSTargets[indexList[0]];
    }

    public void StartLocationServiceRoutine()
    {
        // GPSRoutine is overwritten whenever the chain restarts or moves on to UpdateGPS, so it
        // holds only the latest coroutine.
        GPSRoutine = StartCoroutine(StartLocationService());
    }

    IEnumerator StartLocationService()
    {
        latitude = 37.553644;
        longitude = 126.92554;


        WaitUntil waitUntilLocationEnabled = new WaitUntil(()=>Input.location.isEnabledByUser);
        yield return waitUntilLocationEnabled;
        Debug.Log("Location Enabled, Wait for running\t");

        // Start(5, 5) asks for 5 m accuracy and an update after every 5 m of movement.
        Input.location.Start(5, 5);
        Debug.Log("Location Start");

        int maxWait = 20;


        // Waits up to about 20 s for initialization; if the service then isn't running (it failed
        // or timed out), it starts over and waits for location again.
        while(Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            Debug.Log(Input.location.status);
            maxWait--;
            if(maxWait == 1)
            {
                Debug.Log("Timed out");
            }
        }

        if(Input.location.status != LocationServiceStatus.Running)
        {
            GPSRoutine = StartCoroutine(StartLocationService());
            yield break;
        }
        
        // Start is called again once the service is running. The coordinates from lastData then
        // feed the first country lookup.
        Input.location.Start(5, 5);

        Debug.Log("GPS IN");
        isGPSRunning = true;

        latitude = Input.location.lastData.latitude;
        longitude = Input.location.lastData.longitude;

        // GetCountry runs asynchronously, so UpdateGPS starts right away and keeps the coordinates
        // fresh while the lookup is pending.
        GetCountry();
        
        GPSRoutine = StartCoroutine(UpdateGPS(updateTime));
    }

    IEnumerator UpdateGPS(float time)
    {
        WaitForSeconds updateTerm = new WaitForSeconds(time);

        while(isGPSRunning)
        {
            // While the user has location switched off, the loop waits one frame at a time and
            // leaves the coordinates unchanged.
            if(Input.location.isEnabledByUser == false)
            {
                yield return null;
            }
            else
            {
                latitude = Input.location.lastData.latitude;
                longitude = Input.location.lastData.longitude;


                yield return updateTerm;
            }
        }

        Debug.Log("GPSRoutine is null");
        // Execution reaches here only after isGPSRunning is cleared; StopAllCoroutines ends the
        // loop without reaching this line.
        GPSRoutine = null;
    }

    IEnumerator GetCountry(string path)
    {
        UnityWebRequest www = UnityWebRequest.Get(path);

        yield return www.SendWebRequest();

        // On a network or HTTP error, countryFindRoutine is cleared first so the guard in
        // GetCountry() lets an immediate retry through with the latest coordinates.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            curCountry = CountryType.Null;
            countryFindRoutine = null;
            GetCountry();
            yield break;
        }
        else
        {
            JsonData jsonData = JsonMapper.ToObject(www.downloadHandler.text);
            var lengthOut = jsonData["results"].Count;

            string short_name = "FR";
            int lengthIn = 0;
            int lengthInTypes = 0;


            
            // Walks results, then address_components, then types, and stops at the first component
            // whose type contains "country", taking its short_name.
            for(int i=0; i < lengthOut; i++)
            {
                lengthIn = jsonData["results"][i]["address_components"].Count;

                for(int j=0; j < lengthIn; j++)
                {
                    lengthInTypes = jsonData["results"][i]["address_components"][j]["types"].Count;

                    for(int k=0; k < lengthInTypes; k++)
                    {
                        string typeString = jsonData["results"][i]["address_components"][j]["types"][k].ToString();
                        if(typeString.Contains("country"))
                        {
                            short_name = jsonData["results"][i]["address_components"][j]["short_name"].ToString();

                            countryFindRoutine = null;

                            // Only these four codes map to a country. Any other code has no
                            // landmark, so tracking stops as for a country without targets.
                            if(short_name == "FR")
                            {
                                curCountry = CountryType.France;
                            }
                            else if(short_name == "DE")
                            {
                                curCountry = CountryType.Germany;
                            }
                            else if(short_name == "ES")
                            {
                                curCountry = CountryType.Spain;
                            }
                            else if(short_name == "KR")
                            {
                                curCountry = CountryType.Korea;
                            }
                            else
                            {
                                curCountry = CountryType.NothingSelected;
                            }
                            SetCountryTarget(curCountry);
                            countryFindRoutine = null;
                            yield break;
                        }
                    }
                }
            }
        }
        // Reached when no component names a country, including when the result list is empty.
        // Tracking then ends through the target-close event, fired once, which also destroys this
        // manager.
        countryFindRoutine = null;
        curCountry = CountryType.NothingSelected;

        if(!Utils.isGPSTargetCloseEventCalled)
        {
            Utils.OnGPSTargetCloseEvent.Invoke();
            Utils.isGPSTargetCloseEventCalled = true;
        } 
    }

    void OnGUI()
    {
        // Checking the selection first guarantees curShowcaseTarget is non-null in the labels
        // below.
        if(!isGPSTargetSelected) return;

        if(!isShowDebug) return;

        GUILayout.BeginVertical();
        GUILayout.Space(300);
        GUILayout.Label($"<size=50><color=red>  CurTarget: {curShowcaseTarget.targetName} \n  CurDistance: {Distance(curShowcaseTarget.targetLatitude, curShowcaseTarget.targetLongitude, latitude, longitude):F2}  CurAngle: {GetAngle()}</color></size>");
        GUILayout.Label($"<size=50><color=red>  curLat: {latitude} \n  curLong: {longitude}</color></size>");
        GUILayout.Label($"<size=50><color=red>  isRunning: {isGPSRunning} \n  isTarget: {isGPSTargetSelected}</color></size>");
        GUILayout.EndVertical();
    }
}
