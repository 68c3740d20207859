using SelleLin;
using Xunit;

namespace Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Harness_RS232_roundtrip()
        {
            using var pty = new Pty();
            pty.On("ping\n", "pong\n");
            Ui.Run(async () =>
            {
                var com = new clsCom(new clsComConnect { ConnectString = pty.Path, comType = ComUtil.eComTypes.RS232, BPS = 9600 });
                Assert.True(await com.Open());
                com.WriteLn("ping");
                Assert.Equal("pong", await com.ReadLn());
                MessageBox.Show("hello box");
                await com.Close();
            });
            Assert.Contains("hello box", Ui.Messages);
        }
    }
}
