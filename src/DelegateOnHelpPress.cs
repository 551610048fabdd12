/// <summary>
/// A callback that takes no arguments and returns nothing; no shown code invokes it.
/// </summary>
public delegate void DelegateOnHelpPress();
