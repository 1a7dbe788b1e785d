/*
 * Records the screen size the first time the class is used, so NativeWidth and NativeHeight keep
 * that size even after SetResolution changes the screen.
 */
using UnityEngine;

public static class ScreenResolution {

	private static int m_NativeWidth;
	private static int m_NativeHeight;
	
	static ScreenResolution()
	{
		m_NativeWidth = Screen.width;
		m_NativeHeight = Screen.height;
		Debug.Log(string.Format("Native Resolution:{0}x{1}",  m_NativeWidth,  m_NativeHeight));
	}

	public static void SetResolution(int width, int height)
	{
		Screen.SetResolution(width, height, Screen.fullScreen);
		Debug.Log(string.Format("Set Resolution:{0}x{1}",  width,  height));
	}

	public static int NativeWidth
	{
		get{return m_NativeWidth;}
	}
	
	public static int NativeHeight
	{
		get{return m_NativeHeight;}
	}
	
	public static float NativeDPI
	{
		// Clamps the reported DPI to 50..500, so a reported 0 becomes 50.
		get{return Mathf.Clamp(Screen.dpi, 50, 500);}
	}
}
