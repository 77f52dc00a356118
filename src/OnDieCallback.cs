/// <summary>
/// Callback signature that receives the Alive entity that died.
/// </summary>
public delegate void OnDieDelegate(Alive entity);
