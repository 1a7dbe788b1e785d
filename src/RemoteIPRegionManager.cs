/*
 * Looks up a region string for an IP address through a web query. Results are cached per IP, and
 * callers asking for the same IP while a lookup runs are batched together. Acquire answers from
 * the cache at once; otherwise it queues the callback and, for the first caller only, starts the
 * DownloadRegion coroutine on the lazily created Inst object. The coroutine parses the JSON reply
 * and swaps in local country and province names through FilterRegionInfo. It then stores the
 * joined string and calls the queued callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RemoteIPRegionManager : MonoBehaviour {
	public static string s_queryCmd = "http://ip.taobao.com/service/getIpInfo.php?ip=";
	private const int s_MaxTryCount = 3;
	
	/// <summary>
	/// Joined "country region" text per IP, filled only from replies whose code is 0.
	/// </summary>
	private Dictionary<string, string> m_Cache = new Dictionary<string, string>();
	/// <summary>
	/// Callbacks waiting per IP; an entry exists only while that IP's download coroutine runs.
	/// </summary>
	private Dictionary<string, List<Delegates.ObjectCallback<string>>> m_Pending = new Dictionary<string, List<Delegates.ObjectCallback<string>>>();

	public static RemoteIPRegionManager Inst
	{
		get
		{
			// Creates a persistent host object on first access, so no scene setup is needed.
			if(_inst == null)
			{
				GameObject root = new GameObject("RemoteIPRegionManager");
				DontDestroyOnLoad(root);
				_inst = root.AddComponent<RemoteIPRegionManager>();
			}
			return _inst;
		}
	}
	private static RemoteIPRegionManager _inst;

	private Dictionary<string, string> m_CountryMap;
	private Dictionary<string, string> m_ProvinceMap;
	private bool m_InitRegionMap;
	private void InitRegionMap()
	{
		if(m_InitRegionMap)
			return;
		
		m_CountryMap = new Dictionary<string, string>();
		m_ProvinceMap = new Dictionary<string, string>();
		
		// Rows with Type 1 go to countries and Type 2 to provinces; other types are ignored, and
		// Dictionary.Add throws if an id repeats within one map.
		foreach( RegionMapInfo row in LocalResources.RegionMap)
		{
			if(row.Type == 1)
				m_CountryMap.Add(row.Id, row.Name);
			else if(row.Type == 2)
				m_ProvinceMap.Add(row.Id, row.Name);
		}
		m_InitRegionMap = true;
	}
	private RegionInfo FilterRegionInfo(RegionInfo info)
	{
		if(!m_InitRegionMap)
			InitRegionMap();
		
		// Names are replaced only for known ids; unknown ids keep the names from the reply.
		if(m_CountryMap.ContainsKey(info.country_id))
			info.country = m_CountryMap[info.country_id];
		if(m_ProvinceMap.ContainsKey(info.region_id))
			info.region = m_ProvinceMap[info.region_id];
		return info;
	}

	private IEnumerator DownloadRegion(string ip)
	{
		string url =  s_queryCmd + ip;
		using (WWW www = new WWW(url))
		{
			yield return www;

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogWarning("RemoteIPRegionManager:" + www.error);
			}
			else
			{
				string json = www.text;
				if(json != null)
				{
					RegionInfoResponse response = JsonUtility.FromJson<RegionInfoResponse>(json);
					if(response.code == 0)
					{
						response.data = FilterRegionInfo(response.data);
						// For a country name A and region name B the cached text is "A B".
						m_Cache[ip] = response.data.country + " " + response.data.region;
					}
					// Callbacks run only when code is 0, so on any other code they are cleared
					// without a reply.
					List<Delegates.ObjectCallback<string>> callbacks = m_Pending[ip];
					for(int i = 0; i < callbacks.Count; ++i)
					{
						if(response.code == 0)
							callbacks[i](m_Cache[ip]);
					}
					callbacks.Clear();
				}
			}
			// Runs on every path, including errors, so the next Acquire for this IP starts a fresh
			// download.
			m_Pending.Remove(ip);
		}
	}
	
	public void Acquire(string ip, Delegates.ObjectCallback<string> onComplete)
	{
		if(m_Cache.ContainsKey(ip))
		{
			onComplete(m_Cache[ip]);
		}
		else if(m_Pending.ContainsKey(ip))
		{
			m_Pending[ip].Add(onComplete);
		}
		else
		{
			List<Delegates.ObjectCallback<string>> callbacks = new List<Delegates.ObjectCallback<string>>();
			callbacks.Add(onComplete);
			m_Pending.Add(ip, callbacks);
			StartCoroutine(DownloadRegion(ip));
		}
	}
}
