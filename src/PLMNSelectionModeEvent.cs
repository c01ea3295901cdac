namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void PLMNSelectionModeEventhandler(object sender, PLMNSelectionModeEventArgs e);
}
