/// <summary>
/// Signature of a parameterless check that returns true or false.
/// </summary>
public delegate bool KismetEvaluation();
