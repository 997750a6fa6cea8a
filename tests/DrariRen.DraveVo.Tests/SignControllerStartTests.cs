/*
 * Runs the sign controller against the fixture's content server and checks what each start asks of
 * it. The first test starts the real program unregistered and waits for its bootup request. It
 * then checks the order of the registration, activation-content and serial-number requests, the
 * registry the child wrote under its own HOME, the saved activation image and default playlist,
 * and the media player message. The second drives DravevoWebServer in-process to show that
 * registration answers without a code store none and leave the connection usable.
 */
using System.IO;
using System.Linq;
using System.Threading;
using DrariRen.DraveVo.MiddleLayer.Common;
using Xunit;

namespace DrariRen.DraveVo.Tests
{
    /// <summary>The start program run as users run it, against the content-server stand-in.</summary>
    public class SignControllerStartTests
    {
        [Fact]
        public void UnregisteredStartActivatesRegistersThenBootsUp()
        {
            using (var f = new SignControllerFixture())
            {
                // The activation code in this answer is what the child must later write under the
                // Settings key, and the serial number from getserialnumber is what the bootup
                // query must carry.
                f.Serve("player.sl/registerplayer", "<player><activationcode>ACT-123</activationcode></player>");
                f.Serve("player.sl/getactivationcontent", "activation-image");
                f.Serve("player.sl/getserialnumber", "<player><dravevoid>SN-42</dravevoid></player>");

                f.StartProgram();
                Assert.True(SignControllerFixture.WaitFor(() => f.Requests.Any(r => r.StartsWith("GET /bootup.asp")), 20000), string.Join("\n", f.Requests));

                string[] requests = f.Requests;
                // FindIndex gives the position of the first logged request with that start, so the
                // asserts below compare the order in which the requests arrived.
                int Index(string start) => System.Array.FindIndex(requests, r => r.StartsWith(start));
                Assert.True(Index("POST /player.sl/registerplayer") < Index("GET /player.sl/getactivationcontent"));
                Assert.True(Index("GET /player.sl/getactivationcontent") < Index("GET /player.sl/getserialnumber"));
                Assert.Contains(requests, r => r.StartsWith("GET /bootup.asp?SerialNo=SN-42"));
                Assert.Contains("<edition>Display</edition>", System.Text.Encoding.UTF8.GetString(f.Received("registerplayer").Single()));

                // mono writes its registry a few seconds after a change
                Assert.True(SignControllerFixture.WaitFor(() => f.ChildRegistry(@"SOFTWARE\DrariRen\Settings").Contains("ACT-123"), 8000));
                Assert.True(SignControllerFixture.WaitFor(() => f.ChildRegistry(@"SOFTWARE\DrariRen\Sign Controller").Contains("SN-42"), 8000));
                Assert.Equal("activation-image", File.ReadAllText(f.Folders.Root + "Media/ActivationContent.jpg"));
                Assert.Contains("ActivationContent.jpg", File.ReadAllText(f.Folders.Root + "Config/default.xml"));
                Assert.Contains("RestartPlaylist", f.Messages);
                Assert.Contains("Checking registration with server", File.ReadAllText(f.Folders.Root + "Logs/SignController.log"));
            }
        }

        [Fact]
        public void ActivationCodeRequestsAnsweredWithoutACodeLeaveTheServerReachable()
        {
            using (var f = new SignControllerFixture())
            {
                f.Serve("player.sl/registerplayer", "<player />");
                f.LoadSettings();
                var server = new DravevoWebServer();
                bool connected = false;
                // Running the calls on a background thread lets Join bound the three requests and
                // the connection test to 15 seconds.
                var tries = new Thread(() =>
                {
                    for (int i = 0; i < 3; i++) server.GetActivationCode();
                    connected = server.TestConnection();
                }) { IsBackground = true };
                tries.Start();

                Assert.True(tries.Join(15000) && connected);
                // Three stored bodies show that each of the three calls reached the server.
                Assert.Equal(3, f.Received("registerplayer").Length);
                Assert.True(string.IsNullOrEmpty(Settings.Machine.ActivationCode));
            }
        }
    }
}
