/// <summary>
/// Signature of a parameterless callback that returns nothing.
/// </summary>
public delegate void KismetTaskEvent();
