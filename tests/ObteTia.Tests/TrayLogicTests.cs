using ObteTia.Helpers;
using Xunit;

namespace ObteTia.Tests
{
    /// <summary>
    /// The tray program's logic that touches no WPF type, run under Mono.
    /// </summary>
    public class TrayLogicTests
    {
        [Theory]
        [InlineData("a@b.example; c@d.example", true)]
        [InlineData("a@b.example", true)]
        [InlineData("a@b.example, nope", false)]
        [InlineData("nope", false)]
        public void HandleValidations_is_valid_only_when_every_address_is(string addresses, bool valid)
        {
            Assert.Equal(valid, CommonHelper.HandleValidations(addresses).IsValid);
        }
    }
}
