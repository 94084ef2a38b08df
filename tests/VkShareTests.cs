/*
 * Runs VK sharing against VkStub on a local port: a wrong password must fail sign-in and leave
 * posting refused, and the right one lets WhenPosted put the quote on the stub's wall. A second
 * test reads saved VK accounts from an XML section in which a comment comes before the account
 * element.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Kindler.Config;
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
                // The ampersand must reach the wall intact, so the message has to be URL-encoded
                // in the form body.
                Assert.True(await api.WhenPosted("A quote & its book"));

                Assert.Equal(new[] { "A quote & its book" }, vk.Wall);
            }
        }

        [Fact]
        public void SavedAccountsAreReadPastAComment()
        {
            var config = new XmlDocument();
            config.LoadXml("<webAccounts><vk><!-- saved --><accountData login=\"reader\" password=\"secret\" /></vk></webAccounts>");

            var section = new WebAccountsConfigSection(config.DocumentElement);

            Assert.Equal("secret", section.VK.Single(account => account.Key == "reader").Value);
        }
    }
}
