using UnityEngine;

[System.Serializable]
public class ShowcaseGPS
{
    [SerializeField]
	public CountryType countryType; //국가, 언어 
    public string targetName; //랜드 마크 명
    public double targetLatitude;
    public double targetLongitude;
}
