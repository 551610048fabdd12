/// <summary>
/// Another parameterless void callback, with the same shape as DelegateOnHelpPress but a separate
/// type.
/// </summary>
public delegate void DelegateOnInfoBtnPress();
