/// <summary>
/// Callback signature that receives the Entity being destroyed.
/// </summary>
public delegate void OnDestroyEntityDelegate(Entity entity);
