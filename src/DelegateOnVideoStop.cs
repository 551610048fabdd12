/// <summary>
/// A parameterless void callback; any method taking nothing and returning void fits it.
/// </summary>
public delegate void DelegateOnVideoStop();
