namespace UpdateCom.EnumAndTemplateSelector
{
    /// <summary>
    /// Which buttons a MessageDialog shows.
    /// </summary>
    public enum ExMessageBoxButton
    {
        Left,
        Right,
        Both
    }

    /// <summary>
    /// The icon a MessageDialog shows.
    /// </summary>
    public enum ExMessageBoxImage
    {
        Hook,
        Question,
        Warning
    }

    /// <summary>
    /// The button that closed a MessageDialog; None when it was closed another way.
    /// </summary>
    public enum ExMessageBoxResult
    {
        None,
        Left,
        Right
    }
}
