/// <summary>
/// Nests delegate types for callbacks taking nothing, a float, int or uint, or one or two generic
/// values.
/// </summary>
public class Delegates
{
	public delegate void FloatCallback(float v);
	public delegate void IntCallback(int v);
	public delegate void ObjectCallback<T>(T v);
	public delegate void ObjectCallback2<T1, T2>(T1 v1, T2 v2);
	public delegate void UIntCallback(uint v);
	public delegate void VoidCallback();
}
