using System;
using System.Threading.Tasks;
using Kindler.Stubs;
using Kindler.Web;
using Kindler.Web.VK;
using Xunit;

namespace Kindler.Tests
{
    public class VkShareTests
    {
        [Fact]
        public async Task SignInThenPostTheQuoteOnTheWall()
        {
            using (var vk = new VkStub("http://127.0.0.1:38517/", "reader@example.org", "right password"))
            {
                var api = WebServicesHolder._vkAPI;

                Assert.False(await api.AuthAsync("reader@example.org", "wrong password", VkAuthAccessOptions.wall));
                Assert.False(api.IsAuthorized);
                await Assert.ThrowsAsync<InvalidOperationException>(() => api.WhenPosted("Too early"));

                Assert.True(await api.AuthAsync("reader@example.org", "right password", VkAuthAccessOptions.wall));
                Assert.True(await api.WhenPosted("A quote & its book"));

                Assert.Equal(new[] { "A quote & its book" }, vk.Wall);
            }
        }
    }
}
