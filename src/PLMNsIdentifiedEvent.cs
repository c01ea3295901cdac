namespace F3507gAPI
{
	/// <summary>
	/// Defines the method that will handle the event
	/// </summary>
	public delegate void PLMNSIdentifiedEventhandler(object sender, PLMNsIdentifiedEventArgs e);

	/// <summary>
	/// Defines the event and contains needed data
	/// </summary>
	public partial class PLMNsIdentifiedEventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public PLMNsIdentifiedEventArgs ()
		{
		}
	}
}
