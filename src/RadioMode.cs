namespace F3507gAPI
{
    /// <summary>
    /// Radio modes
    /// </summary>
    public enum RadioMode
    {
        ThreeGPreferred = 0,

        TwoG = 1,

        ThreeG = 2
    }
}
