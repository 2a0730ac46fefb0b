namespace CydeTra.Enums
{
    /// <summary>
    /// This enum lists the languages available in the app.
    /// </summary>
    public enum Languages
    {
        English,

        Russian,

        Spanish,

        French,

        China,

        Hindi,

        Arabian,

        Poland,
        
        Ukraine,
        
        Germany
    }
}
