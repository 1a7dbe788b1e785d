using UnityEngine;

/// <summary>
/// An item kept in a SpatialItemContainer: a unique id and a position.
/// </summary>
public abstract class SpatialBased
{
    public abstract uint ID { get; }
    public abstract Vector2 Position { get; }
}
