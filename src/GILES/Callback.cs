namespace GILES
{
    /// <summary>
    /// Listener without arguments (dialog cancel, level loaded or cleared, undo stack changes).
    /// </summary>
    public delegate void Callback();

    /// <summary>
    /// Listener with one argument (the chosen path, the changed selection...).
    /// </summary>
    public delegate void Callback<T>(T value);
}
