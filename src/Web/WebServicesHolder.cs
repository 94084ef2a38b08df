using Kindler.Web.VK;

namespace Kindler.Web
{
    /// <summary>
    /// Holds one shared VK_API instance, created when the class is first used.
    /// </summary>
    public static class WebServicesHolder
    {
        public static readonly VK_API _vkAPI = new VK_API("YOUR_VK_APP_ID", "YOUR_VK_APP_SECRET", "5.40");
    }
}
