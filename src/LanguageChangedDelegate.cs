/// <summary>
/// A callback that takes no arguments and returns nothing to its caller.
/// </summary>
public delegate void LanguageChangedDelegate();
