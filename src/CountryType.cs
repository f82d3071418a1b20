/// <summary>
/// Lists selectable countries, with NothingSelected at -1 and Null at 999, outside the listed
/// range.
/// </summary>
[System.Serializable]
public enum CountryType
{
    NothingSelected = -1,
    France,
    Spain,
    Germany,
    Korea,
    Null = 999
}
