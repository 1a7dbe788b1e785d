/// <summary>
/// Values of RpcWitnessWords.type.
/// </summary>
public enum WitnessWordsType
{
    /// <summary>
    /// Words from a witness who follows me.
    /// </summary>
    Witness = 1,
}
