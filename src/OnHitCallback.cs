/// <summary>
/// Callback signature for a hit on an Alive entity, with amount and source entity type.
/// </summary>
public delegate void OnHitDelegate(Alive entity, int damange, ETYPE source);
