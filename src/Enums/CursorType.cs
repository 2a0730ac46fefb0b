namespace CydeTra.Enums
{
    /// <summary>
    /// The type of a group of packs; a group whose type is not set is Unknown.
    /// </summary>
    public enum CursorType
    {
        Unknown
    }
}
