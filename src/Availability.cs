namespace F3507gAPI
{
    public enum Availability
    {
        Unknown = 0,
        Available,
        Current,
        Forbidden
    };   // Availablity
}
