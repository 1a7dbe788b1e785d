using System;

/// <summary>
/// One answer of the IP region service: {"code":0,"data":{"country":..,"country_id":..,"region":..,"region_id":..}}.
/// </summary>
[Serializable]
public class RegionInfoResponse
{
    public int code;
    public RegionInfo data;
}

[Serializable]
public class RegionInfo
{
    public string country;
    public string country_id;
    public string region;
    public string region_id;
}
