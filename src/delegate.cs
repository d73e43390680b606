/// <summary>
/// The bool result is handed back to whoever invoked the move-end callback.
/// </summary>
public delegate bool CardPartsMoveEnd( UnityEngine.Vector2 screenPos, CardParts parts );

/// <summary>
/// The bool result goes back to the caller that ran the setup.
/// </summary>
public delegate bool RenderDataSetupFunc( RenderData rd );
