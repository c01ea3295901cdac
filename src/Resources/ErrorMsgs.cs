using System.Resources;

namespace F3507gAPI.Resources
{
    /// <summary>
    /// The error messages in ErrorMsgs.resx, one for every name of the Errors enum.
    /// </summary>
    internal class ErrorMsgs
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("F3507gAPI.Resources.ErrorMsgs", typeof(ErrorMsgs).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
